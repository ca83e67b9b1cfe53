/*
 * Edits settings for the native SSH VPN descriptor by placing an SSH tunnel connection settings
 * view inside this view and passing saving through to it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Utils;
using CoreConnection = Daldevel.RemoteDesktopManager.Business.Connection;
using static Daldevel.RemoteDesktopManager.ExtensionCommandLineEnum;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;
using Client.Utils;

namespace Client.Views.Connections.VPNSettings;

[EditorForTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
public class NativeSshVPNSettingsView : BaseVPNSettingsView
{
    private readonly Views.Connections.ConnectionSettings.SshTunnelConnectionSettingsView sshConnectionSettingsView;

    public override VPNApplication Application => VPNApplication.NamedSession;

    public NativeSshVPNSettingsView(ConnectionEngine engine, CoreConnection connection,
        ConnectionEditMode connectionEditMode)
        : base(engine, connection, connectionEditMode)
    {
        // The inner view is built from the same connection and edit mode, and adding it makes it
        // this view's visible content.
        sshConnectionSettingsView =
            new ConnectionSettings.SshTunnelConnectionSettingsView(Engine, connection, connectionEditMode);
        Add(sshConnectionSettingsView);
    }

    public override bool SaveInConnection(CoreConnection connectionToSave)
    {
        // The result of the inner view decides whether the save succeeds.
        return sshConnectionSettingsView.SaveInConnection(connectionToSave);
    }

    public override void LoadInControls(CoreConnection connection)
    {
        // Loading only marks the inner view as editing a VPN; the connection argument is not read
        // here.
        sshConnectionSettingsView.IsVpn = true;
    }
}
