using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// shares same UI as SshTunnel connections
/// </summary>
[EditorForTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
public class NativeSshVPNSettingsView : BaseVPNSettingsView
{
    /// <summary>
    /// Holds the embedded SSH tunnel editor, which does all loading and saving for this view.
    /// </summary>
    private readonly SshTunnelConnectionSettingsView sshConnectionSettingsView;
    
    public NativeSshVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
        // The SSH tunnel editor is created with the same connection and edit mode, and added as
        // this view's content.
        sshConnectionSettingsView = new SshTunnelConnectionSettingsView(engine, connection, connectionEditMode);
        Add(sshConnectionSettingsView);
    }
    
    public override VPNApplication Application => VPNApplication.LinkedProgram;

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // we need to save all value from the other view since we are in vpn context, we need to save all the content of the Ssh settings
        return sshConnectionSettingsView.SaveInConnection(connectionToSave);
    }

    // ReSharper disable once ArrangeMethodOrOperatorBody
    public override void LoadInControls(Connection connection)
    {
        /* If we don't set this as VPN, we'll save (from the wrong view) the usefilePath (no longer a thing in Vpn)
            * but it'll be Invisible here, since we can't check it off or on, it'll stay "engaged" and when we switch
            * back to a non VPN, we'll try to use filePath when we expect ItemPath
            * */
        sshConnectionSettingsView.IsVpn = true;
    }
}
