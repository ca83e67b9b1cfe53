using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the custom PowerShell VPN. No part holds a GTK page for it, only the macOS controllers, so this is its
/// plainest page: what the built opener (VPNCustomPowerShellOpener) reads of the entry: the connect and disconnect
/// scripts, run as administrator.
/// </summary>
[EditorForTypeDescriptor(typeof(CustomPowerShellVPNTypeDescriptor))]
public class CustomPowerShellVPNSettingsView : BaseVPNSettingsView
{
    [Builder.Object] private readonly CheckButton chkRunAsAdministrator;
    [Builder.Object] private readonly TextView txtConnectScript;
    [Builder.Object] private readonly TextView txtDisconnectScript;

    public CustomPowerShellVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
    }

    public override VPNApplication Application => VPNApplication.CustomPowerShell;

    public override void LoadInControls(Connection connection)
    {
        this.txtConnectScript.Buffer.Text = connection.VPN.EmbeddedConnectScript ?? string.Empty;
        this.txtDisconnectScript.Buffer.Text = connection.VPN.EmbeddedDisconnectScript ?? string.Empty;
        this.chkRunAsAdministrator.Active = connection.VPN.RunAsAdministrator;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.VPN.EmbeddedConnectScript = this.txtConnectScript.Buffer.Text;
        connectionToSave.VPN.EmbeddedDisconnectScript = this.txtDisconnectScript.Buffer.Text;
        connectionToSave.VPN.RunAsAdministrator = this.chkRunAsAdministrator.Active;
        return true;
    }
}
