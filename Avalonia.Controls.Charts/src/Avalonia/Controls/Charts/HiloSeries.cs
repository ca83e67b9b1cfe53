using System.Collections.Generic;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A vertical line from the low to the high value of each category.
/// </summary>
public class HiloSeries : CartesianSeries
{
    private readonly CachedPathReader _highReader = new();
    private readonly CachedPathReader _lowReader = new();

    public static readonly StyledProperty<string?> HighPathProperty =
        AvaloniaProperty.Register<HiloSeries, string?>(nameof(HighPath));

    public static readonly StyledProperty<string?> LowPathProperty =
        AvaloniaProperty.Register<HiloSeries, string?>(nameof(LowPath));

    static HiloSeries()
    {
        AffectsRender<HiloSeries>(HighPathProperty, LowPathProperty);
    }

    public string? HighPath { get => GetValue(HighPathProperty); set => SetValue(HighPathProperty, value); }
    public string? LowPath { get => GetValue(LowPathProperty); set => SetValue(LowPathProperty, value); }

    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Line;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == HighPathProperty)
            _highReader.ClearCache();
        else if (change.Property == LowPathProperty)
            _lowReader.ClearCache();
    }

    internal void ReadHiloValues(object item, out double high, out double low)
    {
        high = _highReader.ReadDouble(item, HighPath);
        low = _lowReader.ReadDouble(item, LowPath);
    }

    public IEnumerable<HiloDataPoint> GetHiloDataPoints()
    {
        if (ItemsSource == null)
            yield break;

        var index = 0;
        foreach (var item in ItemsSource)
        {
            ReadHiloValues(item, out var high, out var low);
            yield return new HiloDataPoint(string.IsNullOrEmpty(CategoryPath) ? index : GetCategory(item), high, low, item);
            index++;
        }
    }

    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var point in GetHiloDataPoints())
            yield return new CartesianDataPointWithItem(point.Category, ExtractValueOrFallback(point.DataItem, point.High), point.DataItem);
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var plot = context.PlotArea;
        var continuous = chart.CanPlotContinuous(this);
        var pen = PenCache.GetPen(context.StrokeBrush ?? context.FillBrush, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
        var interactive = chart.HasSeriesPointerInteractions(this);
        using var clip = context.DrawingContext.PushClip(plot);
        var index = 0;
        foreach (var point in GetHiloDataPoints())
        {
            if (double.IsFinite(point.High) && double.IsFinite(point.Low)
                && chart.TryGetScreenX(plot, point.Category, context.CategoryMap, context.MinX, context.MaxX, continuous, out var x))
            {
                var high = plot.Bottom - chart.ValueToNormalizedPosition(point.High, context.AxisMin, context.AxisMax) * plot.Height;
                var low = plot.Bottom - chart.ValueToNormalizedPosition(point.Low, context.AxisMin, context.AxisMax) * plot.Height;
                context.DrawingContext.DrawLine(pen, new Point(x, high), new Point(x, low));
                if (interactive)
                    chart.HitRegions.Add(new DataPointHitRegion(new Rect(x - 10, System.Math.Min(high, low), 20, System.Math.Max(1, System.Math.Abs(low - high))), this, index, point.Category, point.High, point.DataItem));
            }

            index++;
        }
    }
}
