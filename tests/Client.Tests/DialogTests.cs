using System.Reflection;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager;

namespace Client.Tests;

public class DialogTests
{
    [Fact]
    public void FileConflictPromptRecordsTheButtonThatClosedIt()
    {
        // The dialog window's three buttons run these actions (their nib isn't loaded here).
        var cases = new (string button, FileMovingAction action, DialogResult result)[]
        {
            ("butDefaultOK_Click", FileMovingAction.Replace, DialogResult.OK),
            ("butDefaultOther_Click", FileMovingAction.Stop, DialogResult.OK),
            ("butDefaultCancel_Click", FileMovingAction.Skip, DialogResult.Cancel),
        };
        foreach (var (button, action, result) in cases)
        {
            var controller = new SkipStopReplaceViewController("report.txt", true);
            var window = DialogHelper.GetDialogWindowForViewController(controller);

            typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { null });

            Assert.Equal(action, controller.Action);
            Assert.Equal(result, window.Result);
        }
    }
}
