/*
 * Shows contact information for a connection in a view-only modal dialog. If the connection's meta
 * information holds a contact link ID, the linked connection is looked up in the current data
 * source engine and shown; otherwise the connection itself is shown. The contact view is made
 * view-only and placed inside the builder-supplied box.
 */
#nullable enable

using Client.Views.Connections.ContactSettings;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows
{
    public class ConnectionViewContactWindow : BaseModalDialog
    {
        /// <summary>
        /// Nullable because it is assigned only by Autoconnect, not by a constructor.
        /// </summary>
        [Gtk.Builder.Object]
        private Gtk.Box? box;

        private readonly ContactSettingsView freInformationContact;

        public ConnectionViewContactWindow(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionViewContactWindow(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionViewContactWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Connection = connection;

            if (!string.IsNullOrEmpty(Connection.MetaInformation.ContactLinkID))
            {
                // The link ID is looked up in the current data source engine, not in the
                // connection's own data source.
                freInformationContact = new ContactSettingsView(EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.MetaInformation.ContactLinkID), ConnectionEditMode.ContactView);
            }
            else
            {
                freInformationContact = new ContactSettingsView(Connection, ConnectionEditMode.ContactView);
            }

            freInformationContact.SetViewOnly();
            // The null-forgiving operator relies on Autoconnect having filled the box.
            box!.Add(freInformationContact);
        }

        /// <summary>
        /// Always the connection passed in, even when a linked contact is what is displayed.
        /// </summary>
        public Connection Connection { get; }
    }
}
