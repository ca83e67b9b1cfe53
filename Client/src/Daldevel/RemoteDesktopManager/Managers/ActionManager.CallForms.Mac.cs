// Members of ActionManager moved whole from ActionManager.CallForms.cs and ActionManager.CallForms.Shared.cs: the
// macOS program's forms, handing on to 024's one-argument members. The Linux program builds these members from
// ActionManager.ImportAndBrowse.cs, ActionManager.ChangeAndCopy.cs, ActionManager.CopyHostName.Shared.cs and ActionManager.DataSourceAndAccount.cs (CanViewPasswordHistory from
// ActionManager.Gtk.cs) instead, so this piece is the macOS program's only.
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static bool CanCopyUserName(Connection currentConnection, ConnectionEngine engine) => CanCopyUserName(currentConnection);

        public static bool CanCopyDomain(Connection currentConnection, ConnectionEngine engine) => CanCopyDomain(currentConnection);

        /// <summary>
        /// Picks a contact (of the type, unless Generic) and selects its row in the combo box, whose
        /// second column holds the entries.
        /// </summary>
        public static void BrowseContacts(Gtk.ComboBox cbContacts, bool allowAdd = true, Connection[] connections = null, ContactConnectionType contactConnectionType = ContactConnectionType.Generic)
        {
            if (cbContacts?.Model is not Gtk.ListStore store)
            {
                return;
            }

            connections ??= EngineCurrencyManager.DataSourceEngine.Contacts.Concat(EngineCurrencyManager.GlobalEngine.Contacts).ToArray();
            if (contactConnectionType != ContactConnectionType.Generic)
            {
                connections = connections.Where(connection => connection.MetaInformation.ContactType == contactConnectionType).ToArray();
            }

            Connection selectedEntry = BrowseContacts(connections);
            if (selectedEntry == null)
            {
                return;
            }

            store.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Connection entry || entry.ID != selectedEntry.ID)
                {
                    return false;
                }

                cbContacts.SetActiveIter(iter);
                return true;
            });
        }

        public static void BrowseContacts(Gtk.ComboBox cbContacts, ContactConnectionType contactConnectionType, bool allowAdd = true, Connection[] connections = null)
            => BrowseContacts(cbContacts, allowAdd, connections, contactConnectionType);

        public static void EditMyPersonalPrivateKey(ConnectionEngine engine) => EditMyPersonalPrivateKey();

        public static bool CanCopyPassword(Connection currentConnection, ConnectionEngine engine) => CanCopyPassword(currentConnection);

        public static bool CanCopySerial(Connection currentConnection, ConnectionEngine engine) => CanCopySerial(currentConnection);

        public static bool CanViewPassword(Connection currentConnection, ConnectionEngine engine) => CanViewPassword(currentConnection);

        public static bool CanViewPasswordHistory(ConnectionEngine engine, Connection connection) => CanViewPasswordHistory(connection);
    }
}
