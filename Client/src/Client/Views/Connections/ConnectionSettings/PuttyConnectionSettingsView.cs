using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the PuTTY entries. No part holds a GTK page for them, only the macOS controllers, so this is their
/// plainest page: the PuTTY settings the built connector (EmbeddedPuttyConnector, through
/// DaldevelTerminalManager.FromPuttyConnection) reads: host, port, login name and password.
/// </summary>
[EditorForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
public class PuttyConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Box boxPort;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;

    private readonly PortSelectorButton portSelector = new PortSelectorButton(22);

    public PuttyConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.boxPort.Add(this.portSelector);

        this.txtHost.Text = connection.Putty.Host ?? string.Empty;
        this.portSelector.Port = connection.Putty.Port;
        this.txtUsername.Text = connection.Putty.LoginName ?? string.Empty;
        this.txtPassword.Text = connection.Putty.Password ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.Putty.Host = this.txtHost.Text;
        connectionToSave.Putty.Port = this.portSelector.Port;
        connectionToSave.Putty.LoginName = this.txtUsername.Text;
        connectionToSave.Putty.Password = this.txtPassword.Text;
        return true;
    }
}
