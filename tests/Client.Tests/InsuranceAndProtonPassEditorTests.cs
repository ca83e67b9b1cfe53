using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// 021's macOS insurance number and Proton Pass editors, opened in the started program as it opens them.
/// </summary>
public class InsuranceAndProtonPassEditorTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheInsuranceNumberEditorSavesTheCompanyAndAgentIntoTheEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        var editor = Assert.IsType<InsuranceNumberDataEntryViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new DataEntryInsuranceNumberConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));

        StartedProgram.OnMain(() =>
        {
            editor.ConnectionModel.DataEntry.InsuranceCompanyOwner = "Acme Insurance";
            editor.ConnectionModel.DataEntry.InsuranceAgentNameOwnerLinkID = "contact-1";
        });

        Assert.Equal(("Acme Insurance", "contact-1"), (entry.DataEntry.InsuranceCompanyOwner, entry.DataEntry.InsuranceAgentNameOwnerLinkID));
    }

    [Fact]
    public void TheProtonPassEditorsOkDropsTheFixedAccountWhenTheListIsAlwaysShown()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        var editor = Assert.IsType<ProtonPassCredentialSettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new ProtonPassCredentialResolverConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            return created;
        }));

        Assert.True(StartedProgram.OnMain(() =>
        {
            editor.ConnectionModel.Credentials.ProtonPassAccountId = "acc-1";
            editor.ConnectionModel.Credentials.ProtonPassAccountName = "Mail";
            editor.ConnectionModel.Credentials.ProtonPassAlwaysPromptWithList = true;
            return editor.OnBeforeOKClick();
        }));

        Assert.Equal(("", "", true), (entry.Credentials.ProtonPassAccountId, entry.Credentials.ProtonPassAccountName, entry.Credentials.ProtonPassAlwaysPromptWithList));
    }
}
