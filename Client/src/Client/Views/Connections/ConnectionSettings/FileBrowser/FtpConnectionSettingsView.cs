using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser;

/// <summary>
/// Settings page for the FTP entries (the FTP kind and the built-in FTP client). No part holds a GTK page for them, only
/// the macOS controllers, so this is their plainest page: the FTP settings the other file-transfer pages edit (host,
/// port, user, password and its prompt, starting folder, hidden files), loaded on construction and written back in
/// SaveInConnection.
/// </summary>
[EditorForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
[EditorForTypeDescriptor(typeof(NativeFtpConnectionTypeDescriptor))]
public class FtpConnectionSettingsView : BaseConnectionSettingsView
{
    private const int DEFAULT_PORT = 21;

    [Builder.Object] private readonly Box boxPortSelector;
    [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
    [Builder.Object] private readonly CheckButton chkShowHiddenFiles;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtStartingLocation;
    [Builder.Object] private readonly Entry txtUsername;

    private readonly PortSelectorButton portSelectorButton = new PortSelectorButton(DEFAULT_PORT);

    public FtpConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.boxPortSelector.Add(this.portSelectorButton);

        this.txtHost.Text = connection.Ftp.Host ?? string.Empty;
        this.portSelectorButton.Port = connection.Ftp.Port;
        this.txtUsername.Text = connection.Ftp.UserName ?? string.Empty;
        this.txtPassword.Text = connection.Ftp.Password ?? string.Empty;
        this.chkAlwaysAskPassword.Active = connection.Ftp.AlwaysAskForPassword;
        this.txtStartingLocation.Text = connection.Ftp.Directory ?? string.Empty;
        this.chkShowHiddenFiles.Active = connection.Ftp.ShowHiddenFiles;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // As the other file-transfer pages: the host is required unless a host repository gives it.
        if (string.IsNullOrWhiteSpace(this.txtHost.Text) && !this.UseHostRepository)
        {
            UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
            return false;
        }

        connectionToSave.Ftp.Host = this.txtHost.Text;
        connectionToSave.Ftp.Port = this.portSelectorButton.Port;
        connectionToSave.Ftp.UserName = this.txtUsername.Text;
        connectionToSave.Ftp.Password = this.txtPassword.Text;
        connectionToSave.Ftp.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active;
        connectionToSave.Ftp.Directory = this.txtStartingLocation.Text;
        connectionToSave.Ftp.ShowHiddenFiles = this.chkShowHiddenFiles.Active;
        return true;
    }
}
