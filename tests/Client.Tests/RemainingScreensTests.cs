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
}
