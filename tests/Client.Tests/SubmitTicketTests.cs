using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Help > Submit a ticket, through its menu item's handler: the shared core reads the keyboard through GDK (Control held
/// skips the window), which the start sets up on this machine's display, so the ticket window opens.
/// </summary>
public class SubmitTicketTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void SubmitATicketOpensTheTicketWindow()
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: RDMOSendSupportMessageViewController } dialog)
            {
                shown = true;
                typeof(DialogWindowController).GetMethod("butDefaultCancel_Click", Private)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => typeof(MainMenuManager).GetMethod("mnuEmailSupport_Click", Private)!.Invoke(GlobalManager.MainMenuManager, new object[] { null, EventArgs.Empty }));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.True(shown);
    }

    [Fact]
    public void TheTicketKeepsAStoredCompanyAndNameAsTheyWereWhenSavedAgain()
    {
        var saved = StartedProgram.OnMain(() =>
        {
            var page = new RDMOSendSupportMessageViewController();
            page.LoadInControls(new Daldevel.RemoteDesktopManager.Business.EmailInfo { CompanyName = "Acme / Jo" });
            return page.SaveFromControls().CompanyName;
        });

        Assert.Equal("Acme / Jo", saved);
    }
}
