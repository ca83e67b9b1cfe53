using System.Reflection;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The credential override's user-name-only mode, the HashiCorp Vault account page's keep-in-memory
/// setting, and the multi-vault search's session-type combo cleared by its binding.
/// </summary>
public class CredentialOverrideHashiCorpAndSearchComboFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheUserNameOnlyOverrideKeepsTheTypedUserNameOnOK()
    {
        var (userName, domain) = StartedProgram.OnMain(() =>
        {
            var tab = new CredentialOverrideTabViewController(false);
            tab.CredentialOverrideDataModel.OverrideCredential = true;
            tab.SetValueForKey(new EnumValueModel(new EnumValue(typeof(CredentialSourceMode), nameof(CredentialSourceMode.ManualUserName), nameof(CredentialSourceMode.ManualUserName))), new NSString("selectedCredentialSourceMode"));
            (tab.CredentialOverrideDataModel.UserName, tab.CredentialOverrideDataModel.Domain) = ("admin", "corp");
            Assert.True(tab.OnBeforeOKClick());
            return (tab.CredentialOverrideDataModel.UserName, tab.CredentialOverrideDataModel.Domain);
        });

        Assert.Equal(("admin", "corp"), (userName, domain));
    }

    [Fact]
    public void TheHashiCorpAccountPageSavesKeepInMemoryForAUserNameAndPasswordSignIn()
    {
        var saved = StartedProgram.OnMain(() =>
        {
            var page = new HashiCorpMyAccountSettingsViewController(EngineCurrencyManager.CurrentUIEngine);
            var settings = typeof(HashiCorpMyAccountSettingsViewController);
            settings.GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(page, new object[]
            {
                new DataSourceUserSettings { HashiCorpVaultAuthenticationMethod = HashiCorpVaultAuthenticationMethod.UserPassword, HashiCorpVaultUsername = "vault" },
            });
            page.SetValueForKey(NSNumber.FromBoolean(true), new NSString("keepInMemory"));

            var target = new DataSourceUserSettings();
            settings.GetMethod("SaveSettings", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(page, new object[] { target });
            return target.HashiCorpVaultKeepPasswordInMemory;
        });

        Assert.True(saved);
    }

    [Fact]
    public void TheSessionTypeComboClearedByItsBindingDoesNotThrow()
    {
        var thrown = StartedProgram.OnMain(() =>
        {
            var types = new[] { ConnectionType.RDPConfigured, ConnectionType.SSHShell };
            var item = new MultiVaultSearchItemComboEnumViewController(types, types[0], null);
            return Record.Exception(() => item.SetValueForKey(null, new NSString("comboSelectedValue")));
        });

        Assert.Null(thrown);
    }
}
