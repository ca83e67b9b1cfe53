/*
 * Supplies the connection recording settings panel by handing the shared Avalonia panel base a new
 * ConnectionRecordingPanelViewModel built from the engine, so the base does all loading, saving
 * and disposal.
 */
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections;

public class ConnectionRecordingSettingsAvaloniaView : BaseAvaloniaConnectionPanelView<ConnectionRecordingPanelViewModel>
{
    public ConnectionRecordingSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod)
        : base(engine, connection, connectionEditMethod, new ConnectionRecordingPanelViewModel(engine))
    {
    }
}
