using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The credential selector (here in the SSH gateway dialog) hands back on OK the vault entry and list value it loaded.
/// </summary>
public class CredentialSelectorFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void OkKeepsTheLoadedRepositoryEntryAndItsListValue()
    {
        var id = Guid.NewGuid().ToString();
        var dialog = new SSHGatewayConfigurationViewController(new Connection(), new SSHGateway { Host = "gateway.test" });
        _ = dialog.View;
        var selector = (CredentialSelector)typeof(SSHGatewayConfigurationViewController)
            .GetProperty("credentialSelector", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(dialog)!;
        selector.LoadCredentialModeInfo(new CredentialModeInfo { CredentialSource = CredentialSourceMode.CredentialRepository, CredentialConnectionID = id, CredentialDynamicValue = "row-7", CredentialDynamicDescription = "Row 7" });

        Assert.True(dialog.OnBeforeOKClick());
        var saved = dialog.Gateway.SSHGateway;
        Assert.Equal((id, "row-7", "Row 7"), (saved.CredentialConnectionID, saved.CredentialDynamicValue, saved.CredentialDynamicDescription));
    }
}
