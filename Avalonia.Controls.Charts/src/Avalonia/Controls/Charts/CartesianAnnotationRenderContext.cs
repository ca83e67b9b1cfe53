using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Carries the coordinate transformation information needed to render a cartesian annotation.
/// </summary>
public readonly record struct CartesianAnnotationRenderContext(
    Rect ChartArea,
    double MinX,
    double MaxX,
    double MinY,
    double MaxY,
    bool UsesContinuousHorizontalAxis,
    Func<double, double>? NormalizeContinuousX = null,
    Func<double, double>? NormalizeY = null)
{
    private const double Epsilon = 1e-9;

    /// <summary>
    /// A range within Epsilon of zero is replaced by 1.0, so a single-valued axis does not divide
    /// by zero.
    /// </summary>
    private double DataRangeX => Math.Abs(MaxX - MinX) > Epsilon ? MaxX - MinX : 1.0;
    private double DataRangeY => Math.Abs(MaxY - MinY) > Epsilon ? MaxY - MinY : 1.0;
    /// <summary>
    /// Categories MinX through MaxX inclusive share the width equally. MinX 0, MaxX 4 and a width
    /// of 500 give five 100-pixel slots.
    /// </summary>
    private double CategoryWidth => ChartArea.Width / Math.Max(1.0, MaxX - MinX + 1.0);

    /// <summary>
    /// Converts a data X-coordinate to a pixel position.
    /// </summary>
    public double DataXToPixel(double value)
    {
        if (UsesContinuousHorizontalAxis)
        {
            // A supplied normalizer replaces the linear mapping; 0 maps to the left edge and 1 to
            // the right.
            var normalized = NormalizeContinuousX?.Invoke(value) ?? (value - MinX) / DataRangeX;
            return ChartArea.Left + normalized * ChartArea.Width;
        }

        // Adding 0.5 centres the point in its slot, so value 2 maps to Left + 250 in that example.
        return ChartArea.Left + (value - MinX + 0.5) * CategoryWidth;
    }

    /// <summary>
    /// Converts a data Y-coordinate to a pixel position.
    /// </summary>
    public double DataYToPixel(double value)
    {
        var normalized = NormalizeY?.Invoke(value) ?? (value - MinY) / DataRangeY;
        // Normalized 0 is the bottom edge because pixel Y grows downward.
        return ChartArea.Bottom - normalized * ChartArea.Height;
    }

    /// <summary>
    /// Converts a data X-interval to a pixel width.
    /// </summary>
    [Obsolete("Use DeltaXToPixelsAt(origin, value) for non-linear axes; this overload uses the current axis midpoint.")]
    public double DeltaXToPixels(double value)
    {
        if (UsesContinuousHorizontalAxis)
            return DeltaXToPixelsAt(MinX + DataRangeX / 2.0, value);

        return value * CategoryWidth;
    }

    /// <summary>
    /// Converts a data X-interval to a pixel width at a specific origin on the current axis.
    /// </summary>
    public double DeltaXToPixelsAt(double origin, double value)
    {
        if (UsesContinuousHorizontalAxis)
            return DataXToPixel(origin + value) - DataXToPixel(origin);

        return value * CategoryWidth;
    }

    /// <summary>
    /// Converts a data Y-interval to a pixel height.
    /// </summary>
    [Obsolete("Use DeltaYToPixelsAt(origin, value) for non-linear axes; this overload uses the current axis midpoint.")]
    public double DeltaYToPixels(double value)
    {
        if (NormalizeY != null)
            return DeltaYToPixelsAt(MinY + DataRangeY / 2.0, value);

        return value / DataRangeY * ChartArea.Height;
    }

    /// <summary>
    /// Converts a data Y-interval to a pixel height at a specific origin on the current axis.
    /// </summary>
    public double DeltaYToPixelsAt(double origin, double value)
    {
        if (NormalizeY != null)
            return DataYToPixel(origin) - DataYToPixel(origin + value);

        return value / DataRangeY * ChartArea.Height;
    }
}
