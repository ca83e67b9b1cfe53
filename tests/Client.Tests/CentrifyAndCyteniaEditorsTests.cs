using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// More of 021's macOS screens, opened as the program opens them (the settings-view factory finds a credential kind's
/// editor by its descriptor), in the started program; each test reads back what the screen wrote into the entry.
/// </summary>
public class CentrifyAndCyteniaEditorsTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheCentrifyEditorWritesTheTenantIntoTheEntryAndStopsAtTheLicenceCheck()
    {
        var (editor, entry) = CredentialEditorFor<Client.CentrifyCredentialSettingsViewController>(new CentrifyCredentialResolverConnectionTypeDescriptor(), CredentialResolverConnectionType.Centrify);

        StartedProgram.OnMain(() => editor.ConnectionModel.Credentials.CentrifyTenantURL = "https://tenant.example");

        Assert.Equal("https://tenant.example", entry.Credentials.CentrifyTenantURL);
        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));
    }

    [Fact]
    public void TheCyteniaEditorSavesNoAccountWhenItPromptsWithTheList()
    {
        var (editor, entry) = CredentialEditorFor<CyteniaCredentialSettingsViewController>(new CyteniaCredentialResolverConnectionTypeDescriptor(), CredentialResolverConnectionType.Cytenia);
        StartedProgram.OnMain(() =>
        {
            var credentials = editor.ConnectionModel.Credentials;
            (credentials.CyteniaWorkspace, credentials.CyteniaAccountName, credentials.CyteniaAccountID) = ("https://workspace.example", "Admin", "42");
            credentials.CyteniaAlwaysPromptWithList = true;
        });

        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal(("https://workspace.example", "", ""), (entry.Credentials.CyteniaWorkspace, entry.Credentials.CyteniaAccountName, entry.Credentials.CyteniaAccountID));
    }

    static (TEditor, Connection) CredentialEditorFor<TEditor>(object descriptor, CredentialResolverConnectionType kind) where TEditor : BaseSettingsViewController
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = kind;
        var editor = StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        });
        return (Assert.IsType<TEditor>(editor), entry);
    }
}
