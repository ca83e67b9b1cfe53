using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the SonicWall VPN. No part holds a GTK page for it, only the macOS controllers, so this is its plainest
/// page: what the built opener (VPNSonicWallOpener) reads of the entry: server, profile, user, password, domain and
/// realm.
/// </summary>
[EditorForTypeDescriptor(typeof(SonicWallVPNTypeDescriptor))]
public class SonicWallVPNSettingsView : BaseVPNSettingsView
{
    [Builder.Object] private readonly Entry txtDomain;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtProfile;
    [Builder.Object] private readonly Entry txtRealm;
    [Builder.Object] private readonly Entry txtServer;
    [Builder.Object] private readonly Entry txtUsername;

    public SonicWallVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
    }

    public override VPNApplication Application => VPNApplication.SonicWall;

    public override void LoadInControls(Connection connection)
    {
        this.txtServer.Text = connection.VPN.SonicServer ?? string.Empty;
        this.txtProfile.Text = connection.VPN.SonicProfile ?? string.Empty;
        this.txtUsername.Text = connection.VPN.SonicUserName ?? string.Empty;
        this.txtPassword.Text = connection.VPN.SonicPassword ?? string.Empty;
        this.txtDomain.Text = connection.VPN.SonicDomain ?? string.Empty;
        this.txtRealm.Text = connection.VPN.SonicRealm ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.VPN.SonicServer = this.txtServer.Text;
        connectionToSave.VPN.SonicProfile = this.txtProfile.Text;
        connectionToSave.VPN.SonicUserName = this.txtUsername.Text;
        connectionToSave.VPN.SonicPassword = this.txtPassword.Text;
        connectionToSave.VPN.SonicDomain = this.txtDomain.Text;
        connectionToSave.VPN.SonicRealm = this.txtRealm.Text;
        return true;
    }
}
