using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Text shortened to the width a control has for it.
/// </summary>
public static partial class Extensions
{
    /// <summary>
    /// The text as is when it fits in width with the font; otherwise its longest start that fits
    /// once followed by an ellipsis.
    /// </summary>
    public static string TruncateToWidth(this string value, nfloat width, NSFont font)
    {
        if (string.IsNullOrEmpty(value) || value.GetStringSize(font).Width <= width)
        {
            return value;
        }

        const string ellipsis = "\u2026";
        var length = value.Length - 1;
        while (length > 0 && (value.Substring(0, length) + ellipsis).GetStringSize(font).Width > width)
        {
            length--;
        }

        return value.Substring(0, length) + ellipsis;
    }
}
