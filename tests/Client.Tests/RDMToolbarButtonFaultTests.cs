using Client.Controls;
using Foundation;

namespace Client.Tests;

public class RDMToolbarButtonFaultTests
{
    // A window resize notice must reach the button's exported handler.
    [Fact]
    public void AWindowResizeNoticeMarksTheButtonForRedraw()
    {
        using var button = new RDMToolbarButton();
        button.NeedsDisplay = false;

        NSNotificationCenter.DefaultCenter.PostNotificationName(RDMToolbar.CWindowResizeNotification, null);

        Assert.True(button.NeedsDisplay);
    }
}
