using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

/// <summary>
/// Caches solid color brushes that are cheap to reuse but otherwise allocate
/// during every frame. The cache is bounded.
/// </summary>
internal static class SolidBrushCache
{
    /// <summary>
    /// When full, about half the entries are evicted before a new brush is added.
    /// </summary>
    private const int MaximumBrushCount = 300;
    private static readonly Dictionary<(Color Color, double Opacity), SolidColorBrush> Brushes = new();

    public static int CachedCount => Brushes.Count;

    public static SolidColorBrush GetSolidBrush(Color color, double opacity = 1)
    {
        // Clamped before building the key, so out-of-range opacities share one entry. Example: 1.4
        // and 1 both map to 1.
        opacity = Math.Clamp(opacity, 0, 1);
        var key = (color, opacity);
        if (!Brushes.TryGetValue(key, out var brush))
        {
            if (Brushes.Count >= MaximumBrushCount)
                CacheTrimmer.TrimHalf(Brushes);

            brush = new SolidColorBrush(color, opacity);
            Brushes[key] = brush;
        }

        return brush;
    }

    /// <summary>
    /// Applies an opacity multiplier without disposing the input brush. Only color brushes
    /// are coerced into cached <see cref="SolidColorBrush"/> instances; gradient and other
    /// retained brush values keep their native identity.
    /// </summary>
    public static IBrush GetBrushWithOpacity(IBrush? brush, double opacityMultiplier)
    {
        // A solid brush becomes a cached brush with multiplied opacity; any other brush is
        // returned as is, with opacity ignored, and null becomes Transparent.
        var solidBrush = brush as ISolidColorBrush;
        return solidBrush is not null
            ? GetSolidBrush(solidBrush.Color, solidBrush.Opacity * opacityMultiplier)
            : brush ?? Avalonia.Media.Brushes.Transparent;
    }

    public static IBrush GetBrushOrFallback(IBrush? brush, double opacity, Color fallbackColor)
    {
        // Only a non-solid or null brush takes the fallback color.
        return brush is ISolidColorBrush
            ? GetBrushWithOpacity(brush, opacity)
            : GetSolidBrush(fallbackColor, opacity);
    }

    public static Color GetEffectiveColor(IBrush? brush, Color fallback)
    {
        if (brush is not ISolidColorBrush solidBrush)
            return fallback;

        var color = solidBrush.Color;
        var opacity = Math.Clamp(solidBrush.Opacity, 0, 1);
        // Folds brush opacity into alpha. Example: alpha 200 at opacity 0.5 gives 100. Opacities
        // of 0.999 or more leave the color unchanged.
        return opacity >= 0.999
            ? color
            : Color.FromArgb((byte)Math.Round(color.A * opacity), color.R, color.G, color.B);
    }

    public static void ClearBrushes()
    {
        Brushes.Clear();
    }
}
