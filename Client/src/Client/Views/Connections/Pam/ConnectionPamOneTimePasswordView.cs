/*
 * A PAM connection panel that hosts the one-time password view model through the shared Avalonia
 * panel base.
 */
using Client.Views.Connections.Pam.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Client.Views.Connections.DocumentSettings;

namespace Client.Views.Connections.Pam;

public class ConnectionPamOneTimePasswordView : BaseAvaloniaConnectionPanelView<ConnectionPamOneTimePasswordViewModel>
{
    /// <summary>
    /// A new view model is created for each panel, and all remaining behaviour comes from the base.
    /// </summary>
    public ConnectionPamOneTimePasswordView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod)
        : base(engine, connection, connectionEditMethod, new ConnectionPamOneTimePasswordViewModel())
    {
    }
}
