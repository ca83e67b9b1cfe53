using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Tests;

public class BaseLayerTests
{
    class Model : NSObject
    {
        string name = "first";

        [Export("name")]
        public string Name
        {
            get => name;
            set { WillChangeValue("name"); name = value; DidChangeValue("name"); }
        }
    }

    [Fact]
    public void ObservationsRunOnChangeAndEndWithRelease()
    {
        var controller = new BaseViewController();
        var model = new Model();
        var seen = new List<string>();
        var simpleCalls = 0;
        ObservingHandler.ObserveValueEventHandler handler = (keyPath, ofObject, change) => seen.Add(change[NSObject.ChangeNewKey]?.ToString());
        controller.ObservingHandler.StartObserving(model, "name", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, handler);
        controller.ObservingHandler.StartObserving(model, "name", NSKeyValueObservingOptions.New, () => simpleCalls++);

        model.Name = "second";
        controller.ObservingHandler.StopObserving(model, "name", handler);
        model.Name = "third";

        Assert.Equal(new[] { "first", "second" }, seen);
        Assert.Equal(2, simpleCalls);

        Assert.True(controller.Release());
        model.Name = "fourth";
        Assert.Equal(2, simpleCalls);
        Assert.False(controller.Release());
    }

    [Fact]
    public void PanelsTakeWindowsFiltersAndAnswerOnlyAConfirmedChoice()
    {
        Assert.Equal(new[] { "pem", "pfx" }, DialogHelper.GetAllowedFileTypes(new[] { "PEM files (*.pem)|*.pem", "PFX files (*.pfx)|*.pfx" }));
        Assert.Equal(new[] { "eml", "emlx" }, DialogHelper.GetAllowedFileTypes(new[] { "Email files (*.eml;*.emlx)|*.eml;*.emlx" }));
        Assert.Equal(new[] { "kdbx", "trp" }, DialogHelper.GetAllowedFileTypes(new[] { "kdbx", "*.trp" }));
        Assert.Null(DialogHelper.GetAllowedFileTypes(Array.Empty<string>()));
        Assert.Null(DialogHelper.GetAllowedFileTypes(new[] { "All files|*.*" }));

        // No user answers the panels here: they are cancelled, and nothing is chosen.
        var opened = false;
        DialogHelper.ShowOpenPanel(new[] { "kdbx" }, false, files => opened = true, asynchronous: false);
        Assert.False(opened);
        Assert.Null(DialogHelper.ShowSavePanel(new[] { "log" }, "report.log", true, true));
    }

    [Fact]
    public void AlertAnswersTheButtonThatClosedIt()
    {
        // The alert stand-in answers with its first button.
        Assert.Equal(System.Windows.Forms.DialogResult.OK, DialogHelper.RunAlert(NSAlertStyle.Warning, "Delete?", "Delete", "Cancel"));
        Assert.True(DialogHelper.ShowQuestion("Delete?"));
    }

    [Fact]
    public void WindowControllerAnnouncesItsWindowAndReleasesOnce()
    {
        var controller = new BaseWindowController("ErrorWindow");
        var shown = 0;
        controller.OnWindowShown += (s, e) => shown++;

        controller.ShowWindow(null);

        Assert.Equal(1, shown);
        Assert.True(controller.Release());
        Assert.False(controller.Release());
    }

    [Fact]
    public void ColoursAndDatesConvertTheWayEntriesStoreThem()
    {
        Assert.Equal("#FF8000", NSColor.FromRgb(255, 128, 0).ToHexString());

        var local = new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Local);
        var date = local.ToNSDate();
        Assert.Equal(local, date.ToDateTime());
        Assert.Equal(local.ToUniversalTime(), date.ToDateTimeUtc());
    }
}
