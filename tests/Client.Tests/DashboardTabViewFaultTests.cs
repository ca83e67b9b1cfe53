using AppKit;

namespace Client.Tests;

/// <summary>
/// The dashboard's tab strip (DashboardTabView): a click on a page's button shows that page.
/// </summary>
public class DashboardTabViewFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void ClickingTheSecondTabShowsItsPageAndCallsItsHandler()
    {
        var calls = 0;
        var second = new NSView();
        var (shown, hidden) = StartedProgram.OnMain(() =>
        {
            var tabs = new DashboardTabView();
            tabs.AddTabPage(new NSView(), "One", null, NSColor.Red);
            tabs.AddTabPage(second, "Two", null, NSColor.Blue, onSelected: () => calls++);
            tabs.Subviews[0].Subviews.OfType<NSButton>().Last().PerformClick();
            var pages = All(tabs).OfType<NSTabView>().Single();
            return (pages.Selected?.View, pages.Hidden);
        });

        Assert.Equal((second, false, 1), (shown, hidden, calls));
    }

    static IEnumerable<NSView> All(NSView view) => view.Subviews.SelectMany(All).Prepend(view);
}
