/*
 * Specializes the settings window for data entry items. The base window receives Normal override
 * mode and false for the three default-account flags, and the only override supplies a data entry
 * general view built from the engine, entry, edit mode and group.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.DataEntrySettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionDataEntrySettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionDataEntrySettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {

        }

        /// <summary>
        /// Like the contact and document windows, this passes the entry's group instead of the
        /// IsNew flag that the group and root windows pass.
        /// </summary>
        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            return new DataEntryGeneralSettingsView(Engine, Connection, this.ConnectionEditMode,
                Connection.Group);
        }
    }
}
