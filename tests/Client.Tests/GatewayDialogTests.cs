using System.Reflection;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The SSH gateway dialog (what the gateway list's Edit button opens): it edits a copy of the gateway, and OK writes
/// the credentials chosen in it into that copy.
/// </summary>
public class GatewayDialogTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void OkWritesTheChosenCredentialsIntoTheEditedCopy()
    {
        var gateway = new SSHGateway { Host = "gateway.test", Port = 22, Username = "old" };
        var dialog = new SSHGatewayConfigurationViewController(new Connection(), gateway);
        _ = dialog.View;

        var selector = (CredentialSelector)typeof(SSHGatewayConfigurationViewController)
            .GetProperty("credentialSelector", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(dialog)!;
        selector.LoadCredentialModeInfo(new CredentialModeInfo { CredentialSource = CredentialSourceMode.Credential, UserName = "admin", Password = "secret" });

        Assert.True(dialog.OnBeforeOKClick());
        var saved = dialog.Gateway.SSHGateway;
        Assert.NotSame(gateway, saved);
        Assert.Equal(("gateway.test", "admin", "secret"), (saved.Host, saved.Username, saved.Password));
        Assert.Equal("old", gateway.Username);
    }
}
