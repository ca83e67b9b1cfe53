using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the proxy tunnel entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: the settings the built connector's view (EmbeddedProxyTunnelView) reads: the tunnel's host and
/// port, the local host and port, the proxy's host and port, user and password.
/// </summary>
[EditorForTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor))]
public class ProxyTunnelConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Box boxLocalPort;
    [Builder.Object] private readonly Box boxPort;
    [Builder.Object] private readonly Box boxProxyPort;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtLocalHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtProxyHost;
    [Builder.Object] private readonly Entry txtUsername;

    private readonly PortSelectorButton portSelector = new PortSelectorButton(0);
    private readonly PortSelectorButton localPortSelector = new PortSelectorButton(0);
    private readonly PortSelectorButton proxyPortSelector = new PortSelectorButton(0);

    public ProxyTunnelConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.boxPort.Add(this.portSelector);
        this.boxLocalPort.Add(this.localPortSelector);
        this.boxProxyPort.Add(this.proxyPortSelector);

        this.txtHost.Text = connection.ProxyTunnel.Host ?? string.Empty;
        this.portSelector.Port = connection.ProxyTunnel.Port;
        this.txtLocalHost.Text = connection.ProxyTunnel.LocalHost ?? string.Empty;
        this.localPortSelector.Port = connection.ProxyTunnel.LocalPort;
        this.txtProxyHost.Text = connection.ProxyTunnel.ProxyHost ?? string.Empty;
        this.proxyPortSelector.Port = connection.ProxyTunnel.ProxyPort;
        this.txtUsername.Text = connection.ProxyTunnel.Username ?? string.Empty;
        this.txtPassword.Text = connection.ProxyTunnel.Password ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.ProxyTunnel.Host = this.txtHost.Text;
        connectionToSave.ProxyTunnel.Port = this.portSelector.Port;
        connectionToSave.ProxyTunnel.LocalHost = this.txtLocalHost.Text;
        connectionToSave.ProxyTunnel.LocalPort = this.localPortSelector.Port;
        connectionToSave.ProxyTunnel.ProxyHost = this.txtProxyHost.Text;
        connectionToSave.ProxyTunnel.ProxyPort = this.proxyPortSelector.Port;
        connectionToSave.ProxyTunnel.Username = this.txtUsername.Text;
        connectionToSave.ProxyTunnel.Password = this.txtPassword.Text;
        return true;
    }
}
