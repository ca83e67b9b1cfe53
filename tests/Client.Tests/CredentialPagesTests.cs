using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The credential entries' pages (Bitwarden, the password server, 1Password, password list, Dashlane, the Hub, CyberArk), opened in
/// the started program as the entry editor opens them: the settings-view factory finds the page by its descriptor,
/// and the page's view is loaded as the editor shows it.
/// </summary>
public class CredentialPagesTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheBitwardenPageFollowsTheHostModeItWritesIntoTheEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.Bitwarden;
        var page = Assert.IsType<BitWardenCredentialSettingsViewController>(Open(new BitwardenCredentialResolverConnectionTypeDescriptor(), entry));

        var shown = StartedProgram.OnMain(() =>
        {
            var credentials = page.ConnectionModel.Credentials;
            credentials.CurrentBitWardenHostMode = credentials.AvailableBitWardenHostsModes.ToManagedArray<Client.Scaffolds.EnumValueModel>().Single(m => m.Value == (int)BitwardenHostMode.Custom);
            return ((NSNumber)page.ValueForKey(new NSString("isCustomUrl"))).BoolValue;
        });

        Assert.Equal(BitwardenHostMode.Custom, entry.Credentials.BitwardenHostMode);
        Assert.False(shown);
    }

    [Fact]
    public void TheServerPageRefusesAnEntryWithoutServerAndDropsTheEntryPickedWhenTheListIsShown()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.DPS;
        var page = Assert.IsType<DPSCredentialsSettingViewController>(Open(new DPSCredentialResolverConnectionTypeDescriptor(), entry));

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));

        StartedProgram.OnMain(() =>
        {
            var credentials = page.ConnectionModel.Credentials;
            (credentials.DPSServer, credentials.DPSRepositoryName, credentials.DPSRepositoryID) = ("https://vault.example", "Main", Guid.NewGuid().ToString());
            (credentials.DPSCredentialId, credentials.DPSCredentialName, credentials.DPSAlwaysPromptWithList) = ("c1", "Admin", true);
        });

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(("", ""), (entry.Credentials.DPSCredentialId, entry.Credentials.DPSCredentialName));
    }

    [Fact]
    public void TheOnePasswordPageGivesAWebEntryItsUuidOnOk()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.OnePassword;
        entry.Credentials.OnePasswordMode = OnePasswordModeType.Web;
        var page = Assert.IsType<OnePasswordCredentialSettingsViewController>(Open(new OnePasswordCredentialResolverConnectionTypeDescriptor(), entry, c => c.LoadConnectionInControls(entry)));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.False(string.IsNullOrEmpty(entry.Credentials.OnePasswordUuid));
    }

    [Fact]
    public void ThePasswordListPageSavesTheEntriesItLoaded()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.PasswordList;
        entry.Credentials.PasswordList = new[] { new PasswordListItem { User = "alice", Description = "db" }, new PasswordListItem { User = "bob", Description = "web" } };
        var page = Assert.IsType<PasswordListCredentialSettingsViewController>(Open(new PasswordListResolverConnectionTypeDescriptor(), entry, c => _ = c.View));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(new[] { "alice", "bob" }, entry.Credentials.PasswordList.Select(i => i.User));
    }

    [Fact]
    public void TheDashlanePageDropsTheEntrysOwnLoginWhenTheAccountSettingsServe()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.Dashlane;
        (entry.Credentials.DashlaneUsername, entry.Credentials.DashlanePassword, entry.Credentials.DashlaneUKI) = ("alice", "secret", "device-1");
        (entry.Credentials.DashlaneUseMyAccountSettings, entry.Credentials.DashlaneAlwaysPromptWithList) = (true, true);
        var page = Assert.IsType<DashlaneCredentialSettingsViewController>(Open(new DashlaneCredentialResolverConnectionTypeDescriptor(), entry));

        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(("", "", ""), (entry.Credentials.DashlaneUsername, entry.Credentials.DashlanePassword, entry.Credentials.DashlaneUKI));
    }

    [Fact]
    public void TheHubPageRefusesOkWithoutAnEntryAndDropsTheEntryWhenTheListIsShown()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.Hub;
        var page = Assert.IsType<DaldevelHubCredentialSettingViewController>(Open(new DaldevelHubCredentialResolverConnectionTypeDescriptor(), entry, c => c.LoadConnectionInControls(entry)));

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));

        StartedProgram.OnMain(() => (page.ConnectionModel.Credentials.DaldevelHubEntryID, page.ConnectionModel.Credentials.DaldevelHubEntryName, page.ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList) = (Guid.NewGuid().ToString(), "Admin", true));
        Assert.True(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal(("", ""), (entry.Credentials.DaldevelHubEntryID, entry.Credentials.DaldevelHubEntryName));
    }

    [Fact]
    public void TheCyberArkPageKeepsItsEntryBehindTheSiteLicence()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.CyberArk;
        (entry.Credentials.CyberArkUrl, entry.Credentials.CyberArkUsername, entry.Credentials.CyberArkPassword) = ("https://vault.example", "alice", "secret");
        (entry.Credentials.CyberArkAlwaysPromptWithList, entry.Credentials.CyberArkSafeName) = (true, "Main");
        var page = Assert.IsType<CyberArkCredentialSettingsViewController>(Open(new CyberArkCredentialResolverConnectionTypeDescriptor(), entry, c => c.LoadConnectionInControls(entry)));

        Assert.False(StartedProgram.OnMain(page.OnBeforeOKClick));
        Assert.Equal("Main", entry.Credentials.CyberArkSafeName);
    }

    /// <summary>As the entry editor opens a page: its model, then the entry in its controls and its view (a page that
    /// loads the entry from its own ViewDidLoad, or needs no view for its job, is shown as it needs).</summary>
    static BaseSettingsViewController Open(object descriptor, Connection entry, Action<BaseSettingsViewController> show = null) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
        (show ?? (c => { c.LoadConnectionInControls(entry); _ = c.View; }))(created);
        return created;
    });
}
