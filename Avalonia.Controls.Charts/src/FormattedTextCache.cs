/*
 * Builds FormattedText for chart labels and keeps each one in a static dictionary keyed by text,
 * font size, brush and typeface, so repeated requests return the same layout object. The cache is
 * emptied whenever Application.Current differs from the application seen last. Once it holds 500
 * entries, half of them are removed before a new one is added.
 */
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Media;

/// <summary>
/// Reuses <see cref="FormattedText"/> layout objects keyed by display text, font size,
/// foreground and typeface. The cache is cleared when the application instance changes.
/// </summary>
internal static class FormattedTextCache
{
    private const int MaximumLayoutCount = 500;
    private static Application? cachedApplication;
    private static readonly Dictionary<(string Text, double FontSize, IBrush Foreground, Typeface Typeface), FormattedText> Layouts = new();

    public static int CachedCount => Layouts.Count;

    public static FormattedText GetFormattedText(string? text, double fontSize, IBrush foreground, Typeface typeface)
    {
        // Null and empty text share one cache entry.
        var displayText = text ?? string.Empty;

        var currentApplication = Application.Current;
        if (!ReferenceEquals(cachedApplication, currentApplication))
        {
            Layouts.Clear();
            cachedApplication = currentApplication;
        }

        var key = (displayText, fontSize, foreground, typeface);
        if (!Layouts.TryGetValue(key, out var formattedText))
        {
            if (Layouts.Count >= MaximumLayoutCount)
                CacheTrimmer.TrimHalf(Layouts);

            // The culture is read only at creation, so a cached layout is reused even after
            // CurrentCulture changes.
            formattedText = new FormattedText(
                displayText,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSize,
                foreground);
            Layouts[key] = formattedText;
        }

        return formattedText;
    }

    public static void ClearTexts()
    {
        Layouts.Clear();
        cachedApplication = Application.Current;
    }
}
