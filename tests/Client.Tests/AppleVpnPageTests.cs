using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Client.Tests;

/// <summary>
/// The Apple VPN page, opened as the VPN editor opens it (the settings-view factory by the VPN kind), in the started
/// program.
/// </summary>
public class AppleVpnPageTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheAppleVpnPageResetClearsTheServiceAndCredentialsButKeepsTheMethod()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        (entry.VPN.AppleVPNName, entry.VPN.UserName, entry.VPN.AppleVPNMethod) = ("Office", "alice", AppleVPNMethod.AppleScript);
        var page = Assert.IsType<AppleVPNSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new AppleVPNTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            return created;
        }));

        StartedProgram.OnMain(page.SetToDefault);

        Assert.Equal(("", "", AppleVPNMethod.AppleScript), (entry.VPN.AppleVPNName, entry.VPN.UserName, entry.VPN.AppleVPNMethod));
    }
}
