using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Pages opened in the started program as the program opens them: the RDP override tab (what the override dialog's
/// factory builds for an RDP entry) with the gateway sheet its Credentials button opens, the SSH tunnel editor and the
/// native SSH VPN page that embeds it, and the script dashboard page (what the settings-view factory builds for their
/// descriptors).
/// </summary>
public class RdpOverrideTunnelAndScriptDashboardPagesTests : IClassFixture<StartedProgram>
{
    /// <summary>
    /// Runs the action the user starts, answering each dialog it opens with the given step (then OK).
    /// </summary>
    static void WithDialogs(Action action, Action<BaseViewController> step)
    {
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: BaseViewController content } dialog)
            {
                step(content);
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(action);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    [Fact]
    public void TheRdpOverridesGatewaySheetWritesTheGatewayCredentialsIntoTheOverride()
    {
        var connectionOverride = new BaseConnectionOverride();
        var tab = Assert.IsType<RemoteDesktopOverrideTabViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.OverrideSettingsView.CreateController(new RDPConnectionTypeDescriptor());
            created.ConnectionOverride = connectionOverride;
            _ = created.View;
            return created;
        }));

        // The user presses Credentials and, in the gateway sheet's credential editor, types the gateway's account.
        WithDialogs(() => tab.PerformSelector(new ObjCRuntime.Selector("butCredentialsClick:"), null, 0), sheet =>
        {
            var editor = (CredentialOverrideTabViewController)typeof(RDPGatewayOverrideViewController)
                .GetField("credentialOverrideTabViewController", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Assert.IsType<RDPGatewayOverrideViewController>(sheet))!;
            (editor.CredentialOverrideDataModel.UserName, editor.CredentialOverrideDataModel.Domain, editor.CredentialOverrideDataModel.Password) = ("gwuser", "corp", "secret");
        });

        Assert.Equal(("gwuser", "corp", "secret"), (connectionOverride.GatewayUserName, connectionOverride.GatewayDomain, connectionOverride.GatewayPassword));
    }

    [Fact]
    public void TheSshTunnelPageWantsARemoteHostAndSavesItsOneForward()
    {
        var entry = new Connection { ConnectionType = ConnectionType.SSHTunnel };
        (entry.Terminal.Host, entry.Terminal.PortForwards) = ("ssh.example", []);
        var page = Assert.IsType<SshTerminalTunnelConnectionSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new NativeSshTunnelConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));
        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));

        // The user types the remote host in the page's remote port field (bound to portForward.destination).
        StartedProgram.OnMain(() => page.SetValueForKeyPath(new NSString("db.example"), new NSString("portForward.destination")));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        var forward = Assert.Single(entry.Terminal.PortForwards);
        Assert.Equal(("localhost", 3390, "db.example", 3389), (forward.Source, forward.SourcePort, forward.Destination, forward.DestinationPort));
    }

    [Fact]
    public void TheNativeSshVpnPageSavesTheTunnelItsEmbeddedEditorTakes()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        entry.Terminal.Host = "ssh.example";
        var page = Assert.IsType<SSHNativeVPNSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new NativeSshVPNTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            // its nib's tab view, with the settings and advanced tabs the page fills
            var tabs = new AppKit.NSTabView();
            tabs.Add(new AppKit.NSTabViewItem { View = new AppKit.NSView() });
            tabs.Add(new AppKit.NSTabViewItem { View = new AppKit.NSView() });
            created.GetType().GetProperty("tvVPN", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(created, tabs);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));
        var tunnel = (SshTerminalTunnelConnectionSettingsViewController)typeof(SSHNativeVPNSettingsViewController)
            .GetField("_vpnTerminalAccount", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(page)!;

        StartedProgram.OnMain(() => tunnel.SetValueForKeyPath(new NSString("db.example"), new NSString("portForward.destination")));
        StartedProgram.OnMain(() => page.SaveConnectionFromControls(entry));

        Assert.True(tunnel.IsVpn);
        Assert.Equal(("db.example", PortForwardMode.Local), (Assert.Single(entry.Terminal.PortForwards).Destination, entry.Terminal.PortForwards[0].Mode));
    }

    [Fact]
    public void TheScriptDashboardPageStoresTheSharedScriptsConfirmedInItsBrowseDialog()
    {
        var entry = new Connection { ConnectionType = ConnectionType.ScriptDashboard };
        entry.ScriptDashboard.SharedScriptsIDs = [Guid.NewGuid().ToString()];
        var page = Assert.IsType<ScriptDashboardConnectionSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new ScriptDashboardConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));

        // The user presses the shared scripts' browse button and confirms; without a registration the picker's
        // tree lists no entry (the licence check stays in force), so none is checked.
        WithDialogs(() => typeof(ScriptDashboardConnectionSettingsViewController).GetMethod("BrowseSharedEntries", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(page, new object[] { null, EventArgs.Empty }), dialog => Assert.IsType<SelectConnectionsWithCheckBoxViewController>(dialog));

        Assert.Empty(entry.ScriptDashboard.SharedScriptsIDs);
    }
}
