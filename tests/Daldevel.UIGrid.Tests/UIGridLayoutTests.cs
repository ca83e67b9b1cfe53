using AppKit;
using Daldevel.UIGrid;

namespace Daldevel.UIGrid.Tests;

public class UIGridLayoutTests
{
    static UIRow AddStandardRow(UIBox box) => box.CreateStandardRow(new UILabelCell("Name", 100), new UITextFieldCell(200));

    [Fact]
    public void MinimumSizeAddsRowsBoxPaddingAndDropsHiddenRows()
    {
        var grid = new UIGrid("test");
        var box = grid.CreateBox("General");
        AddStandardRow(box);
        var hidden = AddStandardRow(box);

        // Two 32-point rows, 2 x 15 of box padding, 10 for the title, 20 above and below the box;
        // the 300-point rows plus 2 x 20 inside the box and 2 x 20 around it.
        Assert.Equal(new CoreGraphics.CGSize(380, 144), grid.GetMinimumSize());
        Assert.Equal(340, (double)grid.GetMinimumSize(excludeWidthPadding: true).Width);

        grid.EmbedUnder(new NSView());
        hidden.Visible = false;
        Assert.Equal(112, (double)grid.GetMinimumSize().Height);
    }

    [Fact]
    public void HiddenBoxCountsOnlyWhenAskedAndUntitledBoxesHaveNoPadding()
    {
        var grid = new UIGrid("test");
        AddStandardRow(grid.CreateBox());
        var second = grid.CreateBox();
        AddStandardRow(second);
        second.Visible = false;

        // One untitled box: its row and its own 2 x 15, no grid padding.
        Assert.Equal(new CoreGraphics.CGSize(340, 62 + 8), grid.GetMinimumSize());
        Assert.Equal(62 + 8 + 62, (double)grid.GetMinimumSize(includeHeightOfHidden: true).Height);
    }

    [Fact]
    public void TabViewAddsTabChromeToItsLargestGrid()
    {
        var tabs = new UITabView("tabs");
        AddStandardRow(tabs.AddTab("One").TabGrid.CreateBox());
        var second = tabs.AddTab("Two").TabGrid.CreateBox();
        AddStandardRow(second);
        AddStandardRow(second);

        Assert.Equal(new CoreGraphics.CGSize(340 + 15, 94 + 40), tabs.GetMinimumSize());
    }
}
