using System.Reflection;
using Daldevel.Ipc.Server;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace RemoteDesktopManager.Tests;

[Collection("Kernel services")]
public class PasswordVaultManagerIpcTests
{
    [Fact]
    public void TheCommunicatorReachesTheListenerOverTheLocalPipe()
    {
        // the listener's channel name reads the edition
        ServiceContainer.Register(typeof(IRegistrationService), DispatchProxy.Create<IRegistrationService, SecretServerSoapTests.Recorder>());
        PasswordVaultManagerCredentialListener.OnGetItems += () => "<Items><Item/></Items>";
        PasswordVaultManagerCredentialListener.OnGetItemData += id => "data of " + id;
        using var server = IpcServerFactory.CreateLocalOnly(new PasswordVaultManagerCredentialListener(),
            new NamedPipeIpcServerOptions(PasswordVaultManagerCredentialListener.PipeName, true));

        Assert.Equal("<Items><Item/></Items>", PasswordVaultManagerCredentialCommunicator.Proxy.GetItems());
        Assert.Equal("data of 42", PasswordVaultManagerCredentialCommunicator.Proxy.GetItemData("42"));
    }
}
