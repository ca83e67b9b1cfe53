using System;
using System.Globalization;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Layout helpers shared by the distribution charts.
/// </summary>
internal static class ChartLayoutHelper
{
    /// <summary>Rounds the rectangle's edges to whole pixels, so lines along them stay crisp.</summary>
    public static Rect SnapToPixels(Rect rect)
    {
        var left = Math.Round(rect.Left);
        var top = Math.Round(rect.Top);
        return new Rect(left, top, Math.Max(0, Math.Round(rect.Right) - left), Math.Max(0, Math.Round(rect.Bottom) - top));
    }

    /// <summary>
    /// Draws a value axis along the plot's left edge: the axis line and five labelled ticks from
    /// minimum at the bottom to maximum at the top.
    /// </summary>
    public static void DrawYAxis(DrawingContext context, Rect plot, double minimum, double maximum, IBrush foreground, Typeface typeface)
    {
        if (plot.Width <= 0 || plot.Height <= 0 || !double.IsFinite(minimum) || !double.IsFinite(maximum))
            return;

        var pen = PenCache.GetPen(foreground, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawLine(pen, plot.TopLeft, plot.BottomLeft);
        const int ticks = 4;
        for (var i = 0; i <= ticks; i++)
        {
            var value = minimum + (maximum - minimum) * i / ticks;
            var y = plot.Bottom - plot.Height * i / ticks;
            context.DrawLine(pen, new Point(plot.Left, y), new Point(plot.Left + 4, y));
            var text = FormattedTextCache.GetFormattedText(value.ToString("G4", CultureInfo.CurrentCulture), 10, foreground, typeface);
            context.DrawText(text, new Point(plot.Left + 6, y - text.Height / 2));
        }
    }
}
