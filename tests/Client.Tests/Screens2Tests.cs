using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Client.Tests;

/// <summary>
/// 021's macOS screens brought in for issue 38, opened in the started program by the step that opens them.
/// </summary>
public class Screens2Tests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheOffBoardingPromptHandsOnTheVaultTheUserNamed()
    {
        var user = new UserEntity();
        user.UserSecurity.Name = "jdoe";
        IOffboardingResult result = null;
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: OffBoardingViewController screen } dialog)
            {
                shown = true;
                screen.VaultName = "Departed vault";
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            result = Kernel.UIService.ShowOffBoardingPrompt(user, true);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.True(shown);
        Assert.Equal((false, true, "Departed vault"), (result.Canceled, result.TransferVault, result.VaultName));
    }
}
