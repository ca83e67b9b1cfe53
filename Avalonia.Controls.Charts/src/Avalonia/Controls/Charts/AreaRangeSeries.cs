using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A band filled between a low and a high value in each category.
/// </summary>
public class AreaRangeSeries : CartesianSeries
{
    private readonly CachedPathReader _lowReader = new();
    private readonly CachedPathReader _highReader = new();

    public static readonly StyledProperty<string?> LowPathProperty =
        AvaloniaProperty.Register<AreaRangeSeries, string?>(nameof(LowPath));

    public static readonly StyledProperty<string?> HighPathProperty =
        AvaloniaProperty.Register<AreaRangeSeries, string?>(nameof(HighPath));

    public static readonly StyledProperty<double> FillOpacityProperty =
        AreaSeries.FillOpacityProperty.AddOwner<AreaRangeSeries>();

    public static readonly StyledProperty<bool> ShowLinesProperty =
        AvaloniaProperty.Register<AreaRangeSeries, bool>(nameof(ShowLines), true);

    static AreaRangeSeries()
    {
        AffectsRender<AreaRangeSeries>(LowPathProperty, HighPathProperty, FillOpacityProperty, ShowLinesProperty);
    }

    public string? LowPath { get => GetValue(LowPathProperty); set => SetValue(LowPathProperty, value); }
    public string? HighPath { get => GetValue(HighPathProperty); set => SetValue(HighPathProperty, value); }
    public double FillOpacity { get => GetValue(FillOpacityProperty); set => SetValue(FillOpacityProperty, value); }

    /// <summary>Gets or sets whether the low and high edges are stroked.</summary>
    public bool ShowLines { get => GetValue(ShowLinesProperty); set => SetValue(ShowLinesProperty, value); }

    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Band;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == LowPathProperty)
            _lowReader.ClearCache();
        else if (change.Property == HighPathProperty)
            _highReader.ClearCache();
    }

    internal void GetRange(object item, out double high, out double low)
    {
        high = _highReader.ReadDouble(item, HighPath);
        low = _lowReader.ReadDouble(item, LowPath);
    }

    /// <summary>The cached readers themselves, so many items are read without resolving the paths again.</summary>
    internal void GetRangeValues(object item, out ValueReader low, out ValueReader high)
    {
        low = _lowReader.GetReader(item, LowPath);
        high = _highReader.GetReader(item, HighPath);
    }

    public IEnumerable<RangeDataPoint> GetAreaRangeDataPoints()
    {
        foreach (var point in GetAreaRangeDataPointsWithItems())
            yield return new RangeDataPoint(point.Category, point.Low, point.High);
    }

    public IEnumerable<RangeDataPointWithItem> GetAreaRangeDataPointsWithItems()
    {
        if (ItemsSource == null)
            yield break;

        var index = 0;
        foreach (var item in ItemsSource)
        {
            GetRange(item, out var high, out var low);
            yield return new RangeDataPointWithItem(string.IsNullOrEmpty(CategoryPath) ? index : GetCategory(item), low, high, item);
            index++;
        }
    }

    /// <summary>The middle of each range, where the series' markers and labels sit.</summary>
    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var point in GetAreaRangeDataPointsWithItems())
            yield return new CartesianDataPointWithItem(point.Category, ExtractValueOrFallback(point.DataItem, (point.Low + point.High) / 2), point.DataItem);
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var continuous = chart.CanPlotContinuous(this);
        if (SeriesRenderer.DrawAreaRangeItems(in context, this, !continuous))
            return;

        var plot = context.PlotArea;
        var upper = new List<Point>();
        var lower = new List<Point>();
        var index = 0;
        foreach (var point in GetAreaRangeDataPointsWithItems())
        {
            if (double.IsFinite(point.Low) && double.IsFinite(point.High)
                && chart.TryGetScreenX(plot, point.Category, context.CategoryMap, context.MinX, context.MaxX, continuous, out var x))
            {
                var top = plot.Bottom - chart.ValueToNormalizedPosition(point.High, context.AxisMin, context.AxisMax) * plot.Height;
                var bottom = plot.Bottom - chart.ValueToNormalizedPosition(point.Low, context.AxisMin, context.AxisMax) * plot.Height;
                upper.Add(new Point(x, top));
                lower.Add(new Point(x, bottom));
                if (chart.HasSeriesPointerInteractions(this))
                    chart.HitRegions.Add(new DataPointHitRegion(new Rect(x - 10, top, 20, System.Math.Max(1, bottom - top)), this, index, point.Category, point.High, point.DataItem));
            }

            index++;
        }

        if (upper.Count < 2)
            return;

        var band = new StreamGeometry();
        using (var bandContext = band.Open())
        {
            bandContext.BeginFigure(upper[0], true);
            for (var i = 1; i < upper.Count; i++)
                bandContext.LineTo(upper[i]);
            for (var i = lower.Count - 1; i >= 0; i--)
                bandContext.LineTo(lower[i]);
            bandContext.EndFigure(true);
        }

        var dc = context.DrawingContext;
        using (ChartBase.PushAnimatedClip(dc, plot, AnimationProgress, true, 0))
        {
            var pen = ShowLines && context.StrokeBrush != null ? PenCache.GetPen(context.StrokeBrush, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin) : null;
            dc.DrawGeometry(SolidBrushCache.GetBrushWithOpacity(context.FillBrush, FillOpacity), pen, band);
        }
    }
}
