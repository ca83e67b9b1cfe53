/*
 * Default page size and margins, plus two guards that swap unusable numbers for fallbacks.
 */
using Avalonia.Controls.Documents;

internal static class PageMetrics
{
    internal static readonly double A4Width = PageSizes.A4.Width;
    internal static readonly double A4Height = PageSizes.A4.Height;
    internal static readonly double DefaultMargin = PageSizes.Millimeters(20);
    internal static readonly double DefaultBandDistance = PageBandPolicy.DefaultDistance;

    /// <summary>
    /// Returns the value only when the flag is set, the value is not null, it is finite and it is
    /// greater than 1. For example, (true, 0.5, 10) gives 10 and (true, 300, 10) gives 300.
    /// </summary>
    internal static double ResolveEnabledValue(bool hasValue, double? value, double fallback)
    {
        if (!hasValue || value is null)
            return fallback;

        var size = value.Value;
        return double.IsFinite(size) && size > 1
            ? size
            : fallback;
    }

    /// <summary>
    /// NaN, infinite or negative values become DefaultMargin. Zero is kept as zero.
    /// </summary>
    internal static double Sanitize(double value)
    {
        return double.IsFinite(value) && value >= 0
            ? value
            : DefaultMargin;
    }
}
