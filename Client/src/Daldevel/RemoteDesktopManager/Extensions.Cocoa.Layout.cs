using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Layout helpers of the macOS windows: the size a text takes in a font, and a whole outline shown expanded.
/// </summary>
public static partial class Extensions
{
    public static CGSize GetStringSize(this string value, NSFont font)
    {
        return new NSString(value ?? string.Empty).StringSize(new NSStringAttributes { Font = font });
    }

    public static void ExpandAll(NSOutlineView outlineView)
    {
        // A null item stands for the root, so every item is expanded with its children.
        outlineView?.ExpandItem(null, true);
    }
}
