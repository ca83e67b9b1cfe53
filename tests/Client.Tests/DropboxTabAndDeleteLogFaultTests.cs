using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The Dropbox data source page that checked the stored file name instead of the one typed, and the delete
/// logs dialog whose date controls stayed editable after another delete choice disabled their box.
/// </summary>
public class DropboxTabAndDeleteLogFaultTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void TheDropboxPageAcceptsTheFileNameTypedForANewSource()
    {
        var source = new DropBoxConnectionDataSource { Name = "Team box", Email = "alice@example.com" };

        var (accepted, stored) = StartedProgram.OnMain(() =>
        {
            var page = new DropBoxConnectionTabViewController(source);
            _ = page.View;
            Outlet<NSTextField>(page, "txtFilename").StringValue = "vault.rdm";
            return (page.OnBeforeOKClick(), source.FileName);
        });

        Assert.Equal((true, "vault.rdm"), (accepted, stored));
    }

    [Fact]
    public void TheDeleteLogDatesAreDisabledWhenDeleteAllIsChosenAfterTheDateBox()
    {
        var enabled = StartedProgram.OnMain(() =>
        {
            var dialog = new DeleteLogViewController(new List<string>()) { DialogHost = new Host() };
            _ = dialog.View;
            var chkDate = Outlet<NSButton>(dialog, "chkDate");
            Choose(dialog, 2);
            chkDate.State = NSCellStateValue.On;
            typeof(DeleteLogViewController).GetMethod("chkDateActivated", Private)!.Invoke(dialog, new object[] { chkDate, EventArgs.Empty });
            Choose(dialog, 0);
            return (Outlet<NSPopUpButton>(dialog, "cbDate").Enabled, Outlet<NSDatePicker>(dialog, "dpMin").Enabled, Outlet<NSDatePicker>(dialog, "dpMax").Enabled);
        });

        Assert.Equal((false, false, false), enabled);
    }

    static T Outlet<T>(NSObject owner, string name) => (T)owner.GetType().GetProperty(name, Private)!.GetValue(owner);

    /// <summary>Clicks the delete choice radio button of the given tag (0 all, 1 selection, 2 custom).</summary>
    static void Choose(DeleteLogViewController dialog, int tag) =>
        typeof(DeleteLogViewController).GetMethod("rbChanged", Private)!.Invoke(dialog, new object[] { new NSButton { Tag = tag } });

    sealed class Host : IDialogHost
    {
        public event Action DialogWillClose { add { } remove { } }
        public Func<bool> BeforeCancelClick { set { } }
        public Func<bool> BeforeOKClick { set { } }
        public Func<bool> BeforeOtherClick { set { } }
        public NSButton CancelButton { get; } = new NSButton();
        public NSButton OKButton { get; } = new NSButton();
        public NSButton OtherButton { get; } = new NSButton();
        public bool OtherButtonVisible { get; set; }
        public void Close() { }
        public void Close(System.Windows.Forms.DialogResult result) { }
    }
}
