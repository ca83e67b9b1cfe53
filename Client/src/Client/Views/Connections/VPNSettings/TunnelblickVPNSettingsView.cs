using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the Tunnelblick VPN. No part holds a GTK page for it, only the macOS controllers, so this is its
/// plainest page: what the built opener (VPNTunnelblickOpener) reads of the entry: the configuration, and the user and
/// password it fills in when asked to.
/// </summary>
[EditorForTypeDescriptor(typeof(TunnelblickVPNTypeDescriptor))]
public class TunnelblickVPNSettingsView : BaseVPNSettingsView
{
    [Builder.Object] private readonly CheckButton chkAutofillCredentials;
    [Builder.Object] private readonly Entry txtConfiguration;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;

    public TunnelblickVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
    }

    public override VPNApplication Application => VPNApplication.Tunnelblick;

    public override void LoadInControls(Connection connection)
    {
        this.txtConfiguration.Text = connection.VPN.TunnelblickConfiguration ?? string.Empty;
        this.chkAutofillCredentials.Active = connection.VPN.AutofillCredentials;
        this.txtUsername.Text = connection.VPN.UserName ?? string.Empty;
        this.txtPassword.Text = connection.VPN.Password ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.VPN.TunnelblickConfiguration = this.txtConfiguration.Text;
        connectionToSave.VPN.AutofillCredentials = this.chkAutofillCredentials.Active;
        connectionToSave.VPN.UserName = this.txtUsername.Text;
        connectionToSave.VPN.Password = this.txtPassword.Text;
        return true;
    }
}
