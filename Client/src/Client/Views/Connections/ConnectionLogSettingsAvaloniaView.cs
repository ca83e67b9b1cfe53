/*
 * Builds the log settings panel: the constructor creates a ConnectionLogPanelViewModel bound to
 * the engine and passes it, with the connection and edit method, to the shared base panel view
 * without further setup.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Views.Connections.ConnectionSettings;

namespace Client.Views.Connections
{
    public class ConnectionLogSettingsAvaloniaView : BaseAvaloniaConnectionPanelView<ConnectionLogPanelViewModel>
    {
        public ConnectionLogSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod)
            : base(engine, connection, connectionEditMethod, new ConnectionLogPanelViewModel(engine))
        {
        }
    }
}
