using System;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Draws a colored band (region) on the chart. The band is defined by a value range
/// and an orientation.
/// </summary>
public class BandAnnotation : ChartAnnotation
{
    /// <summary>Defines the lower boundary of the band in data coordinates.</summary>
    public static readonly StyledProperty<double> FromValueProperty =
        AvaloniaProperty.Register<BandAnnotation, double>(nameof(FromValue), 0.0);

    /// <summary>Defines the upper boundary of the band in data coordinates.</summary>
    public static readonly StyledProperty<double> ToValueProperty =
        AvaloniaProperty.Register<BandAnnotation, double>(nameof(ToValue), 0.0);

    /// <summary>Defines the fill brush of the band.</summary>
    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<BandAnnotation, IBrush?>(nameof(Fill));

    /// <summary>Defines whether the band spans horizontally (Y-axis band) or vertically (X-axis band).</summary>
    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<BandAnnotation, Orientation>(nameof(Orientation), Orientation.Horizontal);

    /// <summary>Defines an optional label text shown inside the band.</summary>
    public static readonly StyledProperty<string?> LabelProperty =
        AvaloniaProperty.Register<BandAnnotation, string?>(nameof(Label));

    /// <summary>Gets or sets the lower boundary of the band in data coordinates.</summary>
    public double FromValue
    {
        get => GetValue(FromValueProperty);
        set => SetValue(FromValueProperty, value);
    }

    /// <summary>Gets or sets the upper boundary of the band in data coordinates.</summary>
    public double ToValue
    {
        get => GetValue(ToValueProperty);
        set => SetValue(ToValueProperty, value);
    }

    /// <summary>Gets or sets the fill brush of the band.</summary>
    public IBrush? Fill
    {
        get => GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    /// <summary>Gets or sets whether the band spans horizontally (Y-axis band) or vertically (X-axis band).</summary>
    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    /// <summary>Gets or sets an optional label text shown inside the band.</summary>
    public string? Label
    {
        get => GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    /// <inheritdoc />
    public override bool IsBandAnnotation => true;

    /// <inheritdoc />
    protected internal override void Render(DrawingContext context, CartesianAnnotationRenderContext renderContext)
    {
        // Without a fill nothing is drawn, not even the outline or the label.
        if (!IsVisible || Fill == null)
            return;

        var chartArea = renderContext.ChartArea;

        // A zero or negative thickness draws no outline.
        var pen = StrokeThickness > 0 ? PenCache.GetPen(Stroke, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null;

        Rect bandRect;
        if (Orientation == Orientation.Horizontal)
        {
            // Horizontal band: spans Y range, full width
            var y1 = renderContext.DataYToPixel(FromValue);
            var y2 = renderContext.DataYToPixel(ToValue);
            // Clamping keeps the band inside the chart area, and a range wholly outside collapses
            // to a zero-height strip at the nearer edge. With a top of 10 and a bottom of 210, a
            // pixel value of -50 becomes 10.
            y1 = Math.Max(chartArea.Top, Math.Min(chartArea.Bottom, y1));
            y2 = Math.Max(chartArea.Top, Math.Min(chartArea.Bottom, y2));
            // Pixel Y grows downward, so the larger value gives the smaller Y. Sorting also
            // accepts FromValue above ToValue.
            var top = Math.Min(y1, y2);
            var bottom = Math.Max(y1, y2);
            bandRect = new Rect(chartArea.Left, top, chartArea.Width, bottom - top);
        }
        else
        {
            // Vertical band: spans X range, full height
            var x1 = renderContext.DataXToPixel(FromValue);
            var x2 = renderContext.DataXToPixel(ToValue);
            // Same clamping as the horizontal case, against the left and right edges.
            x1 = Math.Max(chartArea.Left, Math.Min(chartArea.Right, x1));
            x2 = Math.Max(chartArea.Left, Math.Min(chartArea.Right, x2));
            // Sorting accepts FromValue greater than ToValue.
            var left = Math.Min(x1, x2);
            var right = Math.Max(x1, x2);
            bandRect = new Rect(left, chartArea.Top, right - left, chartArea.Height);
        }

        context.DrawRectangle(Fill, pen, bandRect);

        // Draw label if present
        if (!string.IsNullOrEmpty(Label))
        {
            var text = FormattedTextCache.GetFormattedText(Label, FontSize, Foreground ?? Stroke ?? Brushes.Gray, ChartAnnotation.DefaultTypeface);
            // Placed 5 pixels in from the band's right edge and 3 below its top. It is drawn even
            // when clamping leaves the band empty.
            context.DrawText(text, new Point(bandRect.Right - text.Width - 5, bandRect.Top + 3));
        }
    }
}
