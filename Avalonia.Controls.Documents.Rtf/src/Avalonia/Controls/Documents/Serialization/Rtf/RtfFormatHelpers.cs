/*
 * Maps underline styles to RTF underline control words and converts between twips and pixels, at
 * 1440 twips and 96 pixels per inch.
 */
using System;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Rtf;

internal static class RtfFormatHelpers
{
    /// <summary>
    /// Any style not listed falls back to the plain ul code.
    /// </summary>
    public static string UnderlineToRtfCode(UnderlineStyle style) => style switch
    {
        UnderlineStyle.Double => "uldb",
        UnderlineStyle.Dotted => "uld",
        UnderlineStyle.Dash => "uldash",
        UnderlineStyle.DashDotted => "uldashd",
        UnderlineStyle.DashDotDotted => "uldashdd",
        UnderlineStyle.Thick => "ulth",
        UnderlineStyle.Wavy => "ulwave",
        UnderlineStyle.Words => "ulw",
        _ => "ul",
    };

    /// <summary>
    /// 1440 twips is one inch, so it gives 96 pixels, and 720 twips gives 48.
    /// </summary>
    public static double TwipsToPixels(int twips) => twips / 1440.0 * 96.0;
    /// <summary>
    /// Rounds to the nearest whole twip, with midpoints going to even by default; for example, 1 px
    /// gives 15 twips.
    /// </summary>
    public static int PixelsToTwips(double px) => (int)Math.Round(px * 1440.0 / 96.0);
}
