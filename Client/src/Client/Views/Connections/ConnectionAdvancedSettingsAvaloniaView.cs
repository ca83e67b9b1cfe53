/*
 * Builds the advanced-settings panel for a connection. The constructor creates a
 * ConnectionAdvancedPanelViewModel for the engine and sets isUsernameFormatOnly on it before the
 * base constructor receives it. It then passes the view model, with the connection and edit
 * method, to the shared base panel view.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Views.Connections.ConnectionSettings;

namespace Client.Views.Connections
{
    public class ConnectionAdvancedSettingsAvaloniaView : BaseAvaloniaConnectionPanelView<ConnectionAdvancedPanelViewModel>
    {
        public ConnectionAdvancedSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod, bool isUsernameFormatOnly = false)
            : base(engine, connection, connectionEditMethod, new ConnectionAdvancedPanelViewModel(engine)
            {
                IsUsernameFormatOnly = isUsernameFormatOnly,
            })
        {
        }
    }
}
