using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the proxy tunnel VPN. No part holds a GTK page for it, only the macOS controllers, so this is its
/// plainest page: the built opener (VPNProxyTunnelOpener) opens the entry as a proxy tunnel, so it edits what that
/// tunnel reads: the tunnel's host and port, the local host and port, the proxy's host and port, user and password.
/// </summary>
[EditorForTypeDescriptor(typeof(ProxyTunnelVPNTypeDescriptor))]
public class ProxyTunnelVPNSettingsView : BaseVPNSettingsView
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

    public ProxyTunnelVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
        this.boxPort.Add(this.portSelector);
        this.boxLocalPort.Add(this.localPortSelector);
        this.boxProxyPort.Add(this.proxyPortSelector);
    }

    public override VPNApplication Application => VPNApplication.ProxyTunnel;

    public override void LoadInControls(Connection connection)
    {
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
