using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;

namespace Client.Tests;

public class DialogTests
{
    [Fact]
    public void FileConflictPromptRecordsTheButtonThatClosedIt()
    {
        var cases = new (Func<DialogHost, NSButton> button, FileMovingAction action, DialogResult result)[]
        {
            (host => host.OKButton, FileMovingAction.Replace, DialogResult.OK),
            (host => host.OtherButton, FileMovingAction.Stop, DialogResult.No),
            (host => host.CancelButton, FileMovingAction.Skip, DialogResult.Cancel),
        };
        foreach (var (button, action, result) in cases)
        {
            var controller = new SkipStopReplaceViewController("report.txt", true);
            var host = new DialogHost(controller);
            var closed = false;
            host.DialogWillClose += () => closed = true;

            button(host).PerformClick();

            Assert.True(closed);
            Assert.Equal(action, controller.Action);
            Assert.Equal(result, host.Result);
        }
    }
}
