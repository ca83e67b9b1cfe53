/*
 * Shows contact details for a connection, view-only, inside the dialog's box. When the
 * connection's meta information has a ContactLinkID, the connection found by that ID supplies the
 * details instead of the connection itself.
 */
using Client.Helpers;
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class ConnectionViewContactWindow : BaseModalDialog
    {
        [Builder.Object] private Box box;

        public ConnectionViewContactWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }
        private ConnectionViewContactWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ConnectionViewContactWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();
            Connection = connection;

            if (!string.IsNullOrEmpty(Connection.MetaInformation.ContactLinkID))
            {
                // The view is built in Create mode and switched to view-only just below, before it
                // is added to the box.
                freInformationContact = new ContactSettingsView(Engine, Engine.FindConnection(Connection.MetaInformation.ContactLinkID), ConnectionEditMode.Create);
            }
            else
            {
                freInformationContact = new ContactSettingsView(Engine, Connection, ConnectionEditMode.Create);
            }

            freInformationContact.SetViewOnly();
            box.Add(freInformationContact);
        }

        /// <summary>
        /// Keeps the connection that was passed in, even when the details shown come from the
        /// linked contact.
        /// </summary>
        public Connection Connection { get; private set; }
        private readonly ContactSettingsView freInformationContact;
    }
}
