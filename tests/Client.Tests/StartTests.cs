using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Tests;

/// <summary>
/// The macOS start: its client registers the application's services through the three initializers before the
/// application runs (Main itself stops here at its first Objective-C message: this machine has no libobjc).
/// </summary>
public class StartTests
{
    [Fact]
    public void TheStartRegistersTheServicesTheApplicationRunsOn()
    {
        var client = new global::RemoteDesktopManager.Client();
        typeof(global::RemoteDesktopManager.Client).GetMethod("OnRegisterServices", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(client, null);

        Assert.IsType<UIService>(Kernel.UIService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.TemplateService>(Kernel.TemplateService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.ApplicationService>(Kernel.ApplicationService);
        Assert.True(Kernel.RegistrationService.IsFreeEdition);
    }
}
