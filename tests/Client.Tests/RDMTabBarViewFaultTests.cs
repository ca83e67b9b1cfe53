using Client.Controls;

namespace Client.Tests;

public class RDMTabBarViewFaultTests
{
    // An empty tab list must not leave the removed tab selected.
    [Fact]
    public void EmptyingTheTabsClearsTheSelection()
    {
        var bar = new RDMTabBarView();
        bar.Items = new List<RDMTabBarItem> { new RDMTabBarItem(new AppKit.NSImage()), new RDMTabBarItem(new AppKit.NSImage()) };
        Assert.NotNull(bar.SelectedTabBarItem);

        bar.Items = new List<RDMTabBarItem>();
        Assert.Null(bar.SelectedTabBarItem);
    }
}
