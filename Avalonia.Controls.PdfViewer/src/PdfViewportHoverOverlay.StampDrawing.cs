using Avalonia.Controls;
using Avalonia.Media;

internal static class ThemeBrushes
{
    /// <summary>Looks up a keyed brush resource, falling back to <paramref name="fallback"/> when absent.</summary>
    public static IBrush FindBrushResource(Avalonia.StyledElement element, string key, IBrush fallback)
    {
        // Resolves against the element's current theme variant, so light and dark resources can
        // differ.
        if (element.TryFindResource(key, element.ActualThemeVariant, out var value) && value is IBrush brush)
        {
            return brush;
        }

        return fallback;
    }
}
