using System;
using System.Linq;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A column per category, grown from the value axis' baseline. Bar series of one chart share each
/// category side by side.
/// </summary>
public class BarSeries : CartesianSeries
{
    public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<BarSeries, double>(nameof(BarWidth), 0.8);

    public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
        AvaloniaProperty.Register<BarSeries, CornerRadius>(nameof(BarCornerRadius));

    public static readonly StyledProperty<bool> ColorByPointProperty =
        AvaloniaProperty.Register<BarSeries, bool>(nameof(ColorByPoint));

    static BarSeries()
    {
        AffectsRender<BarSeries>(BarWidthProperty, BarCornerRadiusProperty, ColorByPointProperty);
    }

    /// <summary>Gets or sets the share of the category width the bars fill, from 0 to 1.</summary>
    public double BarWidth { get => GetValue(BarWidthProperty); set => SetValue(BarWidthProperty, value); }

    public CornerRadius BarCornerRadius { get => GetValue(BarCornerRadiusProperty); set => SetValue(BarCornerRadiusProperty, value); }

    /// <summary>Gets or sets whether each bar takes the next palette brush instead of the series brush.</summary>
    public bool ColorByPoint { get => GetValue(ColorByPointProperty); set => SetValue(ColorByPointProperty, value); }

    /// <summary>Keeps a bar at least one pixel wide, so dense bars stay visible.</summary>
    internal static double NormalizeBarWidth(double width) => double.IsFinite(width) ? Math.Max(1, width) : 1;

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var group = chart.Series.Where(s => s.IsVisible && s is BarSeries or PictorialBarSeries).ToList();
        var barIndex = Math.Max(0, group.IndexOf(this));
        if (SeriesRenderer.DrawBarSeries(in context, this, barIndex))
            return;

        var plot = context.PlotArea;
        var points = chart.ResolveSeriesPointsWithItems(plot, this, context.Categories, context.AxisMin, context.AxisMax, context.CategoryMap, context.MinX, context.MaxX, true, true, false);
        if (points.Count == 0)
            return;

        var categoryWidth = plot.Width / Math.Max(1, context.GetEffectiveCategoryCount(points.Count));
        var barCount = Math.Max(1, group.Count);
        var barWidth = NormalizeBarWidth(categoryWidth * BarWidth / barCount);
        var baselineValue = Math.Clamp(0, Math.Min(context.AxisMin, context.AxisMax), Math.Max(context.AxisMin, context.AxisMax));
        var baseline = plot.Bottom - chart.ValueToNormalizedPosition(baselineValue, context.AxisMin, context.AxisMax) * plot.Height;
        var pen = StrokeThickness > 0 && Stroke != null ? PenCache.GetPen(Stroke, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin) : null;
        var interactive = chart.HasSeriesPointerInteractions(this);
        var dc = context.DrawingContext;
        using var clip = dc.PushClip(plot);
        foreach (var point in points)
        {
            var top = point.Point;
            if (!double.IsFinite(top.X) || !double.IsFinite(top.Y))
                continue;

            var height = (baseline - top.Y) * AnimationProgress;
            var left = top.X - categoryWidth * BarWidth / 2 + barIndex * categoryWidth * BarWidth / barCount;
            var rect = new Rect(left, Math.Min(baseline, baseline - height), barWidth, Math.Abs(height));
            IBrush brush = ColorByPoint ? chart.GetSeriesBrush(point.Index) : context.FillBrush;
            brush = chart.ResolvePointBrush(point.Item, PointBrushPath, brush);
            if (IsDataPointSelected(point.Index))
                brush = SelectionBrush ?? brush;
            if (IsHighlightEnabled)
                brush = SolidBrushCache.GetBrushWithOpacity(brush, chart.GetHighlightDimOpacity(this, point.Index));

            dc.DrawRectangle(brush, pen, new RoundedRect(rect, BarCornerRadius));
            if (ShowLabels)
                chart.DrawSeriesDataLabel(dc, new Point(rect.Center.X, rect.Top), point.Category, point.Value, this);
            if (interactive)
                chart.HitRegions.Add(new DataPointHitRegion(rect, this, point.Index, point.Category, point.Value, point.Item));
        }
    }
}
