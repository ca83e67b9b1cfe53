/*
 * Builds the custom-variables settings panel. The constructor creates a
 * RootCustomVariablesPanelViewModel for the engine and passes it, with the connection and edit
 * method, to the shared base panel view, adding nothing else.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Views.Connections.ConnectionSettings;

namespace Client.Views.Connections
{
    public class ConnectionCustomVariablesSettingsAvaloniaView : BaseAvaloniaConnectionPanelView<RootCustomVariablesPanelViewModel>
    {
        public ConnectionCustomVariablesSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod)
            : base(engine, connection, connectionEditMethod, new RootCustomVariablesPanelViewModel(engine))
        {
        }
    }
}
