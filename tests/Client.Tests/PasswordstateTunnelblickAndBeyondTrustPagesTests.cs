using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;

namespace Client.Tests;

/// <summary>
/// 024's settings pages brought into the build, opened as the entry editor opens them (the settings-view factory finds
/// a kind's page by its descriptor), in the started program; each test reads back what the page wrote into the entry.
/// </summary>
public class PasswordstateTunnelblickAndBeyondTrustPagesTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void ThePasswordstateEditorWritesTheApiModeItShows()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.Passwordstate;
        var editor = Assert.IsType<PasswordstateCredentialSettingsViewController>(Open(new PasswordstateCredentialResolverConnectionTypeDescriptor(), entry));

        var shown = StartedProgram.OnMain(() =>
        {
            var credentials = editor.ConnectionModel.Credentials;
            credentials.PasswordstateApiMode = credentials.AvailablePasswordStateApiModes.ToManagedArray<Client.Scaffolds.EnumValueModel>().Single(m => m.Value == (int)PasswordStateApiMode.ApiKey);
            return credentials.PasswordstateApiMode.Value;
        });

        Assert.Equal((int)PasswordStateApiMode.ApiKey, shown);
        Assert.Equal(PasswordStateApiMode.ApiKey, entry.Credentials.PasswordstateAPIMode);
    }

    [Fact]
    public void TheTunnelblickVpnPageClearsTheCredentialsItDoesNotFillIn()
    {
        var entry = new Connection { ConnectionType = ConnectionType.VPN };
        var editor = Assert.IsType<TunnelblickVPNSettingsViewController>(Open(new TunnelblickVPNTypeDescriptor(), entry));
        StartedProgram.OnMain(() =>
        {
            var vpn = editor.ConnectionModel.VPN;
            (vpn.AutofillCredentials, vpn.UserName, vpn.Password) = (false, "alice", "secret");
            (vpn.AutofillPassphrase, vpn.Passphrase) = (true, "phrase");
        });

        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal(("", "", "phrase"), (entry.VPN.UserName, entry.VPN.Password, entry.VPN.Passphrase));
    }

    [Fact]
    public void TheBeyondTrustPageRefusesAHostWithoutSchemeAndKeepsAnHttpsOne()
    {
        var entry = new Connection { ConnectionType = ConnectionType.BeyondTrustPasswordSafe };
        (entry.BeyondTrustPasswordSafeConsole.AccountID, entry.BeyondTrustPasswordSafeConsole.SystemID) = ("7", "3");
        var editor = Assert.IsType<BeyondTrustPasswordSafeConnectionSettingsViewController>(Open(new BeyondTrustPasswordSafeConnectionTypeDescriptor(), entry));
        StartedProgram.OnMain(() => (editor.ConnectionModel.BeyondTrust.Host, editor.ConnectionModel.BeyondTrust.UserName, editor.ConnectionModel.BeyondTrust.ApplicationAPIKey) = ("vault.example", "admin", "key"));

        Assert.False(StartedProgram.OnMain(editor.OnBeforeOKClick));

        StartedProgram.OnMain(() => editor.ConnectionModel.BeyondTrust.Host = "https://vault.example");
        Assert.True(StartedProgram.OnMain(editor.OnBeforeOKClick));
        Assert.Equal("https://vault.example", entry.BeyondTrustPasswordSafeConsole.Host);
    }

    static BaseSettingsViewController Open(object descriptor, Connection entry) => StartedProgram.OnMain(() =>
    {
        var created = ViewControllerFactories.SettingsView.CreateController(descriptor);
        created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
        created.LoadConnectionInControls(entry);
        return created;
    });
}
