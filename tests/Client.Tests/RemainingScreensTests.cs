using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The last of 021's and 043's macOS screens brought in, opened as the program opens them (the settings-view factory
/// finds a kind's editor by its descriptor), in the started program; each test reads back what the screen saved.
/// </summary>
public class RemainingScreensTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheBrarovanPamEditorRefusesNoServerThenWritesItsSettingsIntoTheEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.DaldevelPAM;
        var editor = StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new BRAROVANPamCredentialResolverConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        });
        Assert.IsType<CredentialResolverBRAROVANPamSettingsViewController>(editor);

        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));
        StartedProgram.OnMain(() =>
        {
            var credentials = editor.ConnectionModel.Credentials;
            (credentials.DPSServer, credentials.DPSUsername) = ("https://pam.example", "admin");
            (credentials.DPSPamAlwaysPromptWithList, credentials.AllowOTPRetrieval) = (true, true);
        });

        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal(("https://pam.example", "admin", true, true), (entry.Credentials.DPSServer, entry.Credentials.DPSUsername, entry.Credentials.DPSPamAlwaysPromptWithList, entry.Credentials.AllowOTPRetrieval));
    }

    [Fact]
    public void TheGatewayVpnPageSavesThePickedGatewaysID()
    {
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        var gateway = new DaldevelGateway { ID = Guid.NewGuid(), Name = "Main" };
        var page = StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.DaldevelGatewayVPNTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            // what the gateway popup's selectedObject binding writes when the user picks a row
            var row = (Foundation.NSObject)Activator.CreateInstance(created.GetType().GetNestedType("GatewayModel", System.Reflection.BindingFlags.NonPublic)!, gateway)!;
            created.SetValueForKey(row, new Foundation.NSString("selectedGateway"));
            ((VPNSettingsViewController)created).SaveConnectionFromControls(entry);
            return created;
        });

        Assert.IsType<DaldevelGatewayVPNSettingsViewController>(page);
        Assert.Equal(gateway.ID.ToString(), entry.VPN.DaldevelGatewayID);
    }
}
