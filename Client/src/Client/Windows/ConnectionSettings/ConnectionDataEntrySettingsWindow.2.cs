/*
 * Settings window for data-entry items. It overrides only the general-settings view and leaves
 * every other behaviour to BaseConnectionSettingsWindow.
 */
using Client.Interfaces;
using Client.ViewFactories;
using Client.Views.Connections;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ContactSettings;
using Client.Views.Connections.CredentialSettings;
using Client.Views.Connections.DataEntrySettings;
using Client.Views.Connections.DocumentSettings;
using Client.Views.Connections.GroupSettings;
using Client.Views.Connections.RootSettings;
using Client.Views.Connections.VPNSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Daldevel.RemoteDesktopManager.Configurations;

namespace Client.Windows.ConnectionSettings;

public sealed class ConnectionDataEntrySettingsWindow : BaseConnectionSettingsWindow
{
    /// <summary>
    /// Adds nothing to the base constructor; every argument is forwarded unchanged.
    /// </summary>
    public ConnectionDataEntrySettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {}

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        // As in the other entry windows, the view receives the connection's group rather than the
        // IsNew flag.
        return new DataEntryGeneralSettingsView(Connection, ConnectionEditMode, Connection.Group);
    }
}
