/*
 * Specializes the settings window for group entries. The base window receives Normal override mode
 * and false for the three default-account flags. The general page is a group view built from the
 * engine, entry, edit mode and the IsNew flag.
 */
using Client.Utils;

using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.GroupSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionGroupSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionGroupSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor,
            Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod,
            bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal,
                connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {
        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            // Passes the inherited IsNew value where the contact, document and data entry windows
            // pass the group path.
            return new GroupGeneralSettingsView(Engine, Connection, this.ConnectionEditMode, this.IsNew);
        }
    }
}
