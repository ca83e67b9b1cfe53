using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser;

/// <summary>
/// Settings page for the WebDAV entries. No part holds a GTK page for them, only the macOS controllers, so this is their
/// plainest page: the WebDAV settings the built connector (EmbeddedWebDavConnector) reads: host, port, SSL, user,
/// password and its prompt.
/// </summary>
[EditorForTypeDescriptor(typeof(WebDavConnectionTypeDescriptor))]
public class WebDavConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Box boxPort;
    [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
    [Builder.Object] private readonly CheckButton chkUseSsl;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;

    private readonly PortSelectorButton portSelector = new PortSelectorButton(0);

    public WebDavConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.boxPort.Add(this.portSelector);

        this.txtHost.Text = connection.WebDav.Host ?? string.Empty;
        this.portSelector.Port = connection.WebDav.Port;
        this.chkUseSsl.Active = connection.WebDav.UseSsl;
        this.txtUsername.Text = connection.WebDav.UserName ?? string.Empty;
        this.txtPassword.Text = connection.WebDav.Password ?? string.Empty;
        this.chkAlwaysAskPassword.Active = connection.WebDav.AlwaysAskForPassword;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.WebDav.Host = this.txtHost.Text;
        connectionToSave.WebDav.Port = this.portSelector.Port;
        connectionToSave.WebDav.UseSsl = this.chkUseSsl.Active;
        connectionToSave.WebDav.UserName = this.txtUsername.Text;
        connectionToSave.WebDav.Password = this.txtPassword.Text;
        connectionToSave.WebDav.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active;
        return true;
    }
}
