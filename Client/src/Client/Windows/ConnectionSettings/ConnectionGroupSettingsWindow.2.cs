/*
 * Settings window for groups. It overrides only the general-settings view.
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

public sealed class ConnectionGroupSettingsWindow : BaseConnectionSettingsWindow
{
    public ConnectionGroupSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {}

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        // Unlike the entry windows, the group view receives IsNew instead of a group path,
        // presumably so it can treat a new group differently from an existing one.
        return new GroupGeneralSettingsView(Connection, ConnectionEditMode, IsNew);
    }
}
