/*
 * Specializes the settings window for the root entry by giving it the vault settings title and a
 * root general view.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.RootSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Data;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionRootSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionRootSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor,
            Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod,
            bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal,
                connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {
            // This runs in the constructor body after the base constructor has finished, so this
            // title replaces any title set during base construction.
            this.Title = UIResources.gbVaultSettings;
        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            // Takes the same arguments as the group window's view, with IsNew in place of a group
            // path.
            return new RootGeneralSettingsView(Engine, this.Connection, this.ConnectionEditMode, this.IsNew);
        }
    }
}
