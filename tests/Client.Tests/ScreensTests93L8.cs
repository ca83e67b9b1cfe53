using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Tests;

/// <summary>Dialogs opened through UIService as the program opens them, in the started program.</summary>
public class ScreensTests93L8 : IClassFixture<StartedProgram>
{
    /// <summary>The alternate host picker closed with OK while no row is selected answers no host, as a cancel does.</summary>
    [Fact]
    public void TheAlternateHostPickerAnswersNoHostWhenOkIsPressedWithNoRowSelected()
    {
        var host = WhileShown<SelectFromListViewController, string>((dialog, _) => Press(dialog, "butDefaultOK_Click"),
            () => StartedProgram.OnMain(() => Kernel.UIService.ShowSelectFromAlternateHostList(new[] { "host1", "host2" }, false)));

        Assert.Equal(string.Empty, host);
    }

    /// <summary>The offline changes dialog offered with Go Offline shows that button; pressing it answers false.</summary>
    [Fact]
    public void TheOfflineChangesDialogShowsItsGoOfflineButton()
    {
        (bool hidden, string title) cancel = default;
        var synced = WhileShown<SyncOfflineChangesViewController, bool>((dialog, _) =>
        {
            cancel = (dialog.CancelButton.Hidden, dialog.CancelButton.Title);
            Press(dialog, "butDefaultCancel_Click");
        }, () => StartedProgram.OnMain(() => Kernel.UIService.ShowSyncOfflineChanges(new List<OfflineChange>(), true)));

        Assert.Equal((false, UIResources.butGoOffline), cancel);
        Assert.False(synced);
    }

    static TResult WhileShown<TScreen, TResult>(Action<DialogWindowController, TScreen> user, Func<TResult> action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: TScreen screen } dialog)
            {
                shown = true;
                user(dialog, screen);
            }
        });
        try
        {
            var result = action();
            Assert.True(shown);
            return result;
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
}
