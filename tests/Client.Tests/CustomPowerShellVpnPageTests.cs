using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;

namespace Client.Tests;

/// <summary>
/// 021's custom PowerShell VPN page, opened as the VPN page opens it (the settings-view factory by descriptor) in the
/// started program; the test reads back what it saved.
/// </summary>
public class CustomPowerShellVpnPageTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheCustomPowerShellVpnPageWantsALinkedEntryAndKeepsOnlyTheScriptsOfScriptSteps()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        (entry.VPN.EmbeddedConnectScript, entry.VPN.EmbeddedDisconnectScript) = ("Connect-Vpn", "Disconnect-Vpn");
        entry.VPN.CustomPowerShellVPNDisconnectMode = CustomPowerShellVPNMode.Linked;
        // its view's tabs come from its nib, so the page is used without it; the mode flags are set as its mode observer sets them
        var page = Assert.IsType<CustomPowerShellVPNSettingsViewController>(Open(new CustomPowerShellVPNTypeDescriptor(), entry));
        StartedProgram.OnMain(() =>
        {
            _ = page.ValueForKey(new NSString("powerShellScripts"));
            page.SetValueForKey(NSNumber.FromBoolean(true), new NSString("isPowerShellConnectModeSelected"));
        });

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(("Connect-Vpn", "", Guid.Empty.ToString()), (entry.VPN.EmbeddedConnectScript, entry.VPN.EmbeddedDisconnectScript, entry.VPN.CustomPowerShellVPNConnectLinkID));

        StartedProgram.OnMain(() => page.SetValueForKey(NSNumber.FromBoolean(true), new NSString("isPowerShellDisconnectModeSelected")));
        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
    }

    static BaseSettingsViewController Open(object descriptor, Connection entry) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        return created;
    });
}
