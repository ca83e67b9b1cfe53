/*
 * Draws one legend marker inside the given bounds, choosing a small picture by the item's
 * MarkerShape. Each shape resolves its brushes through a fallback chain, from secondary to primary
 * brushes to the caller's fallback. It then passes them through ApplyOpacity, which changes only
 * solid colour brushes and only when opacity is below 1. Pens come from PenCache, with a thin 1 to
 * 2 width.
 */
using System;
using Avalonia;
using Avalonia.Controls.Charts;
using Avalonia.Media;

/// <summary>
/// Draws legend markers using geometry primitives that reflect the underlying chart style.
/// </summary>
internal static class LegendMarkerRenderer
{
    /// <summary>
    /// The default opacity of 1 leaves every brush as given.
    /// </summary>
    public static void DrawMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity = 1)
    {
        var fillBrush = ApplyOpacity(item.Fill ?? fallback, opacity);
        // Stroke does not fall back, so a null Stroke makes CreatePen return null and Rectangle
        // and Circle markers are drawn without an outline.
        var strokeBrush = ApplyOpacityOrNull(item.Stroke, opacity);

        switch (item.MarkerShape)
        {
            case LegendMarkerShape.Rectangle:
                // Uses a corner radius of 2 on both axes.
                context.DrawRectangle(fillBrush, CreatePen(strokeBrush), bounds, 2, 2);
                break;
            case LegendMarkerShape.Circle:
                var center = new Point(bounds.Center.X, bounds.Center.Y);
                // The radii are half the width and height, so the ellipse fills the bounds
                // exactly.
                context.DrawEllipse(fillBrush, CreatePen(strokeBrush), center, bounds.Width / 2, bounds.Height / 2);
                break;
            case LegendMarkerShape.Line:
                // Line markers prefer Stroke, then Fill, then the fallback.
                DrawLineMarker(context, bounds, ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity));
                break;
            case LegendMarkerShape.Candlestick:
                DrawCandlestickMarker(context, bounds, item, fallback, opacity);
                break;
            case LegendMarkerShape.Band:
                DrawBandMarker(context, bounds, item, fallback, opacity);
                break;
            case LegendMarkerShape.Radar:
                DrawRadarMarker(context, bounds, item, fallback, opacity);
                break;
            case LegendMarkerShape.Ohlc:
                DrawOhlcMarker(context, bounds, item, fallback, opacity);
                break;
            case LegendMarkerShape.PointAndFigure:
                DrawPointAndFigureMarker(context, bounds, item, fallback, opacity);
                break;
            default:
                // Shapes not handled above draw the same rounded rectangle as Rectangle.
                context.DrawRectangle(fillBrush, CreatePen(strokeBrush), bounds, 2, 2);
                break;
        }
    }

    private static void DrawLineMarker(DrawingContext context, Rect bounds, IBrush stroke)
    {
        // Draws a 2-wide line across the full width at the vertical centre.
        var pen = PenCache.GetPen(stroke, 2, null, PenLineCap.Flat, PenLineJoin.Miter);
        double midY = bounds.Center.Y;
        context.DrawLine(pen, new Point(bounds.Left, midY), new Point(bounds.Right, midY));
    }

    private static void DrawCandlestickMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity)
    {
        var fillBrush = ApplyOpacity(item.Fill ?? fallback, opacity);
        var strokeBrush = ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity);
        var secondaryBrush = ApplyOpacity(item.SecondaryFill ?? item.Fill ?? fallback, opacity);
        // Falls back through SecondaryFill, Stroke and Fill, so an item with only Fill draws both
        // halves alike.
        var secondaryStroke = ApplyOpacity(item.SecondaryStroke ?? item.SecondaryFill ?? item.Stroke ?? item.Fill ?? fallback, opacity);

        var upRect = new Rect(bounds.Left, bounds.Top, bounds.Width / 2, bounds.Height);
        // The right half takes the remaining width, so the two halves tile the bounds even for odd
        // widths.
        var downRect = new Rect(upRect.Right, bounds.Top, bounds.Width - upRect.Width, bounds.Height);

        context.DrawRectangle(fillBrush, CreatePen(strokeBrush), upRect, 2, 2);
        context.DrawRectangle(secondaryBrush, CreatePen(secondaryStroke), downRect, 2, 2);
    }

    private static void DrawBandMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity)
    {
        var fillBrush = ApplyOpacity(item.Fill ?? fallback, opacity);
        var strokeBrush = ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity);
        var edgeBrush = ApplyOpacity(item.SecondaryStroke ?? item.Stroke ?? item.Fill ?? fallback, opacity);

        context.DrawRectangle(fillBrush, null, bounds, 2, 2);

        var pen = PenCache.GetPen(strokeBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        var edgePen = PenCache.GetPen(edgeBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        // Insets each line by a quarter of the height, at least 2. A height of 12 puts the lines
        // at top+3 and bottom-3; a height of 6 uses 2.
        double topY = bounds.Top + Math.Max(2, bounds.Height * 0.25);
        double bottomY = bounds.Bottom - Math.Max(2, bounds.Height * 0.25);

        context.DrawLine(pen, new Point(bounds.Left, topY), new Point(bounds.Right, topY));
        context.DrawLine(edgePen, new Point(bounds.Left, bottomY), new Point(bounds.Right, bottomY));
    }

    private static void DrawRadarMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity)
    {
        var fillBrush = ApplyOpacity(item.Fill ?? fallback, opacity);
        var strokeBrush = ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity);
        var geometry = new StreamGeometry();
        var center = bounds.Center;
        // Gives a radius of 45% of the shorter side, leaving a small margin inside the bounds.
        double radius = Math.Min(bounds.Width, bounds.Height) * 0.45;

        using (var ctx = geometry.Open())
        {
            for (int i = 0; i < 5; i++)
            {
                // Starts at -π/2, which is straight up because screen y grows downward. The five
                // vertices are 72 degrees apart and closed into a filled pentagon.
                double angle = (-Math.PI / 2) + (Math.PI * 2 * i / 5.0);
                var point = new Point(center.X + Math.Cos(angle) * radius, center.Y + Math.Sin(angle) * radius);
                if (i == 0)
                    ctx.BeginFigure(point, true);
                else
                    ctx.LineTo(point);
            }

            ctx.EndFigure(true);
        }

        context.DrawGeometry(fillBrush, PenCache.GetPen(strokeBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter), geometry);
    }

    private static void DrawOhlcMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity)
    {
        var strokeBrush = ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity);
        var blackBrush = ApplyOpacity(item.SecondaryStroke ?? item.SecondaryFill ?? item.Stroke ?? item.Fill ?? fallback, opacity);
        double top = bounds.Top + 1;
        double bottom = bounds.Bottom - 1;
        double xOpen = bounds.Left + (bounds.Width * 0.32);
        double xClose = bounds.Left + (bounds.Width * 0.68);
        // Each tick is 14% of the width, at least 1.5; a width of 12 gives 1.68.
        double halfTick = Math.Max(1.5, bounds.Width * 0.14);
        // The first bar opens low and closes high (rising), and the second opens high and closes
        // low (falling), drawn at 32% and 68% of the width.
        double openY = bounds.Bottom - (bounds.Height * 0.28);
        double closeY = bounds.Top + (bounds.Height * 0.28);
        double downOpenY = bounds.Top + (bounds.Height * 0.34);
        double downCloseY = bounds.Bottom - (bounds.Height * 0.34);

        var colorPen = PenCache.GetPen(strokeBrush, 1.25, null, PenLineCap.Flat, PenLineJoin.Miter);
        var blackPen = PenCache.GetPen(blackBrush, 1.25, null, PenLineCap.Flat, PenLineJoin.Miter);

        DrawOhlcBar(context, xOpen, top, bottom, openY, closeY, colorPen, halfTick);
        DrawOhlcBar(context, xClose, top, bottom, downOpenY, downCloseY, blackPen, halfTick);
    }

    private static void DrawOhlcBar(
        DrawingContext context,
        double x,
        double top,
        double bottom,
        double openY,
        double closeY,
        Pen pen,
        double halfTick)
    {
        // Draws the full-height stem, an open tick to the left and a close tick to the right.
        context.DrawLine(pen, new Point(x, top), new Point(x, bottom));
        context.DrawLine(pen, new Point(x - halfTick, openY), new Point(x, openY));
        context.DrawLine(pen, new Point(x, closeY), new Point(x + halfTick, closeY));
    }

    private static void DrawPointAndFigureMarker(DrawingContext context, Rect bounds, ChartLegendItem item, IBrush fallback, double opacity)
    {
        var strokeBrush = ApplyOpacity(item.Stroke ?? item.Fill ?? fallback, opacity);
        var circleBrush = ApplyOpacity(item.SecondaryStroke ?? item.SecondaryFill ?? item.Stroke ?? item.Fill ?? fallback, opacity);
        // Both boxes are 42% of the width (at least 2) and inset by 1; a width of 12 gives 5.04.
        // The X sits in the left box and the circle in the right one.
        var boxBounds = new Rect(
            bounds.Left + 1,
            bounds.Top + 1,
            Math.Max(2, bounds.Width * 0.42),
            Math.Max(2, bounds.Height - 2));
        var circleBounds = new Rect(
            bounds.Right - Math.Max(2, bounds.Width * 0.42) - 1,
            bounds.Top + 1,
            Math.Max(2, bounds.Width * 0.42),
            Math.Max(2, bounds.Height - 2));

        var crossPen = PenCache.GetPen(strokeBrush, 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);
        var circlePen = PenCache.GetPen(circleBrush, 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);

        context.DrawLine(crossPen, boxBounds.TopLeft, boxBounds.BottomRight);
        context.DrawLine(crossPen, new Point(boxBounds.Right, boxBounds.Top), new Point(boxBounds.Left, boxBounds.Bottom));
        context.DrawEllipse(null, circlePen, circleBounds.Center, circleBounds.Width / 2, circleBounds.Height / 2);
    }

    private static Pen? CreatePen(IBrush? brush)
    {
        // A null brush yields no pen, which the draw calls take as no outline.
        if (brush == null)
            return null;

        return PenCache.GetPen(brush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
    }

    private static IBrush ApplyOpacity(IBrush brush, double opacity)
    {
        if (opacity >= 1)
            return brush;

        // Only solid colour brushes get an opacity-adjusted copy from SolidBrushCache; other brush
        // kinds are returned as given.
        return brush is ISolidColorBrush ? SolidBrushCache.GetBrushWithOpacity(brush, opacity) : brush;
    }

    private static IBrush? ApplyOpacityOrNull(IBrush? brush, double opacity)
    {
        // Keeps null as null, so a missing stroke stays without an outline.
        if (brush == null)
            return null;

        return ApplyOpacity(brush, opacity);
    }
}
