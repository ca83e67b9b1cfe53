/*
 * Maps a bullet marker style and nesting level to a glyph string. The style picks a glyph array,
 * and the level indexes into it after clamping. Negative levels use the first entry, and levels
 * past the end reuse the last, for example Square at level 3 gives index 1. Styles not listed use
 * the disc glyphs.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// Glyphs used for bullet-style list markers, by nesting level.
/// </summary>
internal static class MarkerGlyphs
{
    public static string GetMarkerText(TextMarkerStyle markerStyle, int level)
    {
        var glyphs = markerStyle switch
        {
            TextMarkerStyle.Disc => s_discGlyphs,
            TextMarkerStyle.Circle => s_circleGlyphs,
            TextMarkerStyle.Square => s_squareGlyphs,
            TextMarkerStyle.Box => s_boxGlyphs,
            _ => s_discGlyphs,
        };

        var index = System.Math.Max(0, level);

        if (index >= glyphs.Length)
        {
            index = glyphs.Length - 1;
        }

        return glyphs[index];
    }

    private static readonly string[] s_discGlyphs = { "•", "◦", "▪", "▫" };
    private static readonly string[] s_circleGlyphs = { "◦", "○", "◯" };
    private static readonly string[] s_squareGlyphs = { "▪", "▫" };
    private static readonly string[] s_boxGlyphs = { "□", "☐", "☑", "☒" };
}
