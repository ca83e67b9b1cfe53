using System;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Draws a line from one data point to another with an arrow head at the end.
/// Useful for showing trends, flows, or directional indicators on a chart.
/// </summary>
public class ArrowLineAnnotation : ChartAnnotation
{
    /// <summary>
    /// The two wings of each head sit 30 degrees either side of the shaft, so the head spans 60
    /// degrees.
    /// </summary>
    private static readonly double ArrowOpen = Math.Cos(Math.PI / 6); // cos(30 degrees)
    private static readonly double ArrowSine = Math.Sin(Math.PI / 6); // sin(30 degrees)

    /// <summary>Defines the start X-coordinate in data values.</summary>
    public static readonly StyledProperty<double> X1Property =
        AvaloniaProperty.Register<ArrowLineAnnotation, double>(nameof(X1), 0.0);

    /// <summary>Defines the start Y-coordinate in data values.</summary>
    public static readonly StyledProperty<double> Y1Property =
        AvaloniaProperty.Register<ArrowLineAnnotation, double>(nameof(Y1), 0.0);

    /// <summary>Defines the end X-coordinate in data values (where the arrow head points).</summary>
    public static readonly StyledProperty<double> X2Property =
        AvaloniaProperty.Register<ArrowLineAnnotation, double>(nameof(X2), 0.0);

    /// <summary>Defines the end Y-coordinate in data values (where the arrow head points).</summary>
    public static readonly StyledProperty<double> Y2Property =
        AvaloniaProperty.Register<ArrowLineAnnotation, double>(nameof(Y2), 0.0);

    /// <summary>Defines whether an arrow head is drawn at the start point.</summary>
    public static readonly StyledProperty<bool> ShowStartArrowProperty =
        AvaloniaProperty.Register<ArrowLineAnnotation, bool>(nameof(ShowStartArrow), false);

    /// <summary>Defines whether an arrow head is drawn at the end point.</summary>
    public static readonly StyledProperty<bool> ShowEndArrowProperty =
        AvaloniaProperty.Register<ArrowLineAnnotation, bool>(nameof(ShowEndArrow), true);

    /// <summary>Defines the size of the arrow head in pixels.</summary>
    public static readonly StyledProperty<double> ArrowSizeProperty =
        AvaloniaProperty.Register<ArrowLineAnnotation, double>(nameof(ArrowSize), 8.0);

    /// <summary>Defines an optional label text displayed near the midpoint of the line.</summary>
    public static readonly StyledProperty<string?> LabelProperty =
        AvaloniaProperty.Register<ArrowLineAnnotation, string?>(nameof(Label));

    /// <summary>Gets or sets the start X-coordinate in data values.</summary>
    public double X1
    {
        get => GetValue(X1Property);
        set => SetValue(X1Property, value);
    }

    /// <summary>Gets or sets the start Y-coordinate in data values.</summary>
    public double Y1
    {
        get => GetValue(Y1Property);
        set => SetValue(Y1Property, value);
    }

    /// <summary>Gets or sets the end X-coordinate in data values (where the arrow head is drawn).</summary>
    public double X2
    {
        get => GetValue(X2Property);
        set => SetValue(X2Property, value);
    }

    /// <summary>Gets or sets the end Y-coordinate in data values (where the arrow head is drawn).</summary>
    public double Y2
    {
        get => GetValue(Y2Property);
        set => SetValue(Y2Property, value);
    }

    /// <summary>Gets or sets whether an arrow head is drawn at the start point.</summary>
    public bool ShowStartArrow
    {
        get => GetValue(ShowStartArrowProperty);
        set => SetValue(ShowStartArrowProperty, value);
    }

    /// <summary>Gets or sets whether an arrow head is drawn at the end point.</summary>
    public bool ShowEndArrow
    {
        get => GetValue(ShowEndArrowProperty);
        set => SetValue(ShowEndArrowProperty, value);
    }

    /// <summary>Gets or sets the size of the arrow head in pixels.</summary>
    public double ArrowSize
    {
        get => GetValue(ArrowSizeProperty);
        set => SetValue(ArrowSizeProperty, value);
    }

    /// <summary>Gets or sets an optional label text displayed near the midpoint of the line.</summary>
    public string? Label
    {
        get => GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    /// <inheritdoc />
    protected internal override void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext)
    {
        if (!IsVisible)
            return;

        var x1 = renderContext.DataXToPixel(X1);
        var y1 = renderContext.DataYToPixel(Y1);
        var x2 = renderContext.DataXToPixel(X2);
        var y2 = renderContext.DataYToPixel(Y2);

        // A flat cap keeps the shaft from extending past either endpoint, so it does not poke
        // beyond an arrow tip.
        var pen = PenCache.GetPen(Stroke, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

        var start = new Point(x1, y1);
        var end = new Point(x2, y2);

        // Draw the main line
        context.DrawLine(pen, start, end);

        // Calculate arrow direction
        var dx = x2 - x1;
        var dy = y2 - y1;
        var length = Math.Sqrt(dx * dx + dy * dy);
        // Below one pixel the direction is unreliable, and a zero length would divide by zero. The
        // line is still drawn, but the arrow heads and the label are skipped.
        if (length < 1.0)
            return;

        // (ux, uy) points from start toward end in pixels, where Y grows downward.
        var ux = dx / length;  // unit vector X
        var uy = dy / length;  // unit vector Y

        // Draw end arrow
        if (ShowEndArrow)
            DrawArrowHead(context, end, ux, uy, pen);

        // Draw start arrow (reverse direction)
        if (ShowStartArrow)
            DrawArrowHead(context, start, -ux, -uy, pen);

        // Draw label at midpoint
        if (!string.IsNullOrEmpty(Label))
        {
            var midX = (x1 + x2) / 2;
            var midY = (y1 + y2) / 2;
            // Falls back to the stroke brush, then gray, when no foreground is set.
            var text = FormattedTextCache.GetFormattedText(Label, FontSize, Foreground ?? Stroke ?? Brushes.Gray, ChartAnnotation.DefaultTypeface);
            // Centred horizontally on the midpoint, with the text's bottom 2 pixels above it.
            context.DrawText(text, new Point(midX - text.Width / 2, midY - text.Height - 2));
        }
    }

    /// <summary>
    /// Fills a triangle with its tip at tip and its back corners ArrowSize away against (ux, uy),
    /// turned 30 degrees each way. For ux = 1, uy = 0 and size 8, the corners are (tip.X - 6.93,
    /// tip.Y - 4) and (tip.X - 6.93, tip.Y + 4).
    /// </summary>
    private void DrawArrowHead(DrawingContext context, Point tip, double ux, double uy, Pen pen)
    {
        var size = ArrowSize;
        // Arrow head: a filled triangle with its tip at the given point
        var p1 = new Point(
            tip.X - size * (ux * ArrowOpen - uy * ArrowSine),
            tip.Y - size * (uy * ArrowOpen + ux * ArrowSine));
        var p2 = new Point(
            tip.X - size * (ux * ArrowOpen + uy * ArrowSine),
            tip.Y - size * (uy * ArrowOpen - ux * ArrowSine));

        var geom = new StreamGeometry();
        using (var ctx = geom.Open())
        {
            ctx.BeginFigure(tip, true);
            ctx.LineTo(p1);
            ctx.LineTo(p2);
            // Closing the figure joins the second corner back to the tip.
            ctx.EndFigure(true);
        }

        // Filled with the pen's brush and no outline, so the head matches the line colour.
        context.DrawGeometry(pen?.Brush, null, geom);
    }
}
