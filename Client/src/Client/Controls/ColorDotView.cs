/*
 * Draws a round dot of a chosen color for table cells, and can remove such a dot from a cell.
 */
using AppKit;
using CoreGraphics;

namespace Client.Controls;

public class ColorDotView : NSView
{
    public NSColor DotColor { get; set; } = NSColor.Gray;

    public static void RemoveColorDot(NSTableCellView view)
    {
        var existingDotView = FindColorDot(view);

        existingDotView?.RemoveFromSuperview();
    }

    /// <summary>
    /// Fills an oval fitted to the bounds, so a square frame gives a circle; the outline is stroked
    /// after the fill so it stays on top of it.
    /// </summary>
    public override void DrawRect(CGRect dirtyRect)
    {
        base.DrawRect(dirtyRect);

        this.DotColor.SetFill();

        var path = NSBezierPath.FromOvalInRect(this.Bounds);
        path.Fill();

        // Draws a border for both dark and light colors
        NSColor.Black.ColorWithAlphaComponent(0.15f).SetStroke();
        path.LineWidth = 0.5f;
        path.Stroke();
    }

    /// <summary>
    /// Checks only direct subviews and returns the first dot found, so RemoveColorDot removes at
    /// most one dot per call.
    /// </summary>
    private static ColorDotView? FindColorDot(NSTableCellView view)
    {
        foreach (var subview in view.Subviews)
        {
            if (subview is ColorDotView dotView)
            {
                return dotView;
            }
        }

        return null;
    }
}
