using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Tests;

/// <summary>
/// My Account Settings dialogs, run as a sheet as their callers run them; the test acts on the dialog
/// once its window becomes key, then cancels it.
/// </summary>
public class MyAccountSettingsTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void ThePleasantAccountDialogAllowsOkOnceTheMissingUserNameIsTyped()
    {
        var connection = new CredentialsConnection { PleasantPasswordServerWebUrl = "https://vault.example", PleasantPasswordServerPassword = "secret" };
        bool? before = null, after = null;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: PleasantPasswordServerMyAccountSettingsViewController page } dialog)
            {
                before = page.DialogHost.OKButton.Enabled;
                page.CredentialsConnectionModel.PleasantPasswordServerUserName = "alice";
                after = page.DialogHost.OKButton.Enabled;
                typeof(DialogWindowController).GetMethod("butDefaultCancel_Click", Private)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => DialogHelper.RunSheetForController(new PleasantPasswordServerMyAccountSettingsViewController(connection)));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.False(before);
        Assert.True(after);
    }
}
