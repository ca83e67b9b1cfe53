using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// Resolved latin font-family names for the package's theme.
/// A <c>&lt;w:rFonts w:asciiTheme="majorHAnsi"/&gt;</c> reference carries no literal
/// family, so the heading/title/caption style fonts never surface without resolving
/// the Office theme referenced by <c>mainDocumentPart/themePart</c>.
/// </summary>
internal sealed class FontResolver
{
    private FontResolver(string? minorFont, string? majorFont)
    {
        MinorFont = minorFont;
        MajorFont = majorFont;
    }

    /// <summary>Theme minor-font latin family (default rPr font), or <c>null</c>.</summary>
    public string? MinorFont { get; }

    /// <summary>Theme major-font latin family (headings), or <c>null</c>.</summary>
    public string? MajorFont { get; }

    public static FontResolver? FromThemePart(ThemePart? themePart)
    {
        var scheme = themePart?.Theme?.ThemeElements?.FontScheme;
        if (scheme == null)
            return null;

        var latin = Clean(scheme.MinorFont?.LatinFont?.Typeface?.Value);
        var heading = Clean(scheme.MajorFont?.LatinFont?.Typeface?.Value);
        // Returns null when neither family is set, so callers handle it like a missing theme part.
        return latin != null || heading != null ? new FontResolver(latin, heading) : null;
    }

    /// <summary>
    /// Family for a run-property <c>w:rFonts</c> block: the literal
    /// <c>w:ascii</c> first, else the theme slot the paired
    /// <c>w:asciiTheme</c>/<c>w:hAnsiTheme</c> references (major slots resolve
    /// to the major family, everything else to the minor family), else <c>w:hAnsi</c>.
    /// </summary>
    public static string? ResolveFontName(RunFonts? fonts, FontResolver? theme)
    {
        if (fonts == null)
            return null;

        var ascii = Clean(fonts.Ascii?.Value);
        if (ascii != null)
            return ascii;

        if (theme != null)
        {
            // A present asciiTheme wins even if hAnsiTheme names another slot; hAnsiTheme is read
            // only when asciiTheme is absent.
            var slot = fonts.AsciiTheme is { } asciiTheme ? asciiTheme.Value : fonts.HighAnsiTheme?.Value;
            if (slot is { } value)
            {
                // Only the four major slots map to the major family.
                var family = value == ThemeFontValues.MajorAscii
                                || value == ThemeFontValues.MajorHighAnsi
                                || value == ThemeFontValues.MajorEastAsia
                                || value == ThemeFontValues.MajorBidi
                    ? theme.MajorFont
                    : theme.MinorFont;
                // A theme missing this slot's family falls through to the literal hAnsi instead of
                // returning null.
                if (family != null)
                    return family;
            }
        }

        return Clean(fonts.HighAnsi?.Value);
    }

    /// <summary>
    /// Empty attribute values count as absent, so they never stop the fallback chain.
    /// </summary>
    private static string? Clean(string? value)
        => string.IsNullOrEmpty(value) ? null : value;
}
