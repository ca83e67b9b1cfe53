using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The credential data entry page, opened in the started program as the entry editor opens it (the settings-view
/// factory finds it by its descriptor), with its advanced web settings sheet.
/// </summary>
public class CredentialDataEntryPageTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheCredentialDataEntrysAdvancedSheetSavesTheFieldNamesIntoTheEntry()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        var page = Assert.IsType<CredentialDataEntrySettingsViewController>(StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new DataEntryCredentialConnectionTypeDescriptor());
            created.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            created.LoadConnectionInControls(entry);
            _ = created.View;
            return created;
        }));
        // The user, in the sheet the Advanced button opens: types the login field's name and confirms.
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: AdvancedSettingsViewController sheet } dialog)
            {
                (sheet.UserName, sheet.Submit) = ("login", "go");
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => page.PerformSelector(new ObjCRuntime.Selector("butAdvancedSettingsClick:"), null, 0));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.Equal(("login", "go"), (entry.DataEntry.UsernameHtmlElementName, entry.DataEntry.SubmitHtmlElementName));
    }
}
