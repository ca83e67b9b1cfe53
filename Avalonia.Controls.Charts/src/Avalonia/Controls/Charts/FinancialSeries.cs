using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Base class for open-high-low-close series. Items are <see cref="FinancialPoint"/> values or
/// objects with Date, Open, High, Low and Close members; CategoryPath, when set, names the label.
/// </summary>
public abstract class FinancialSeries : CartesianSeries
{
    public static readonly StyledProperty<IBrush?> UpFillProperty =
        AvaloniaProperty.Register<FinancialSeries, IBrush?>(nameof(UpFill));

    public static readonly StyledProperty<IBrush?> DownFillProperty =
        AvaloniaProperty.Register<FinancialSeries, IBrush?>(nameof(DownFill));

    public static readonly StyledProperty<IBrush?> UpStrokeProperty =
        AvaloniaProperty.Register<FinancialSeries, IBrush?>(nameof(UpStroke));

    public static readonly StyledProperty<IBrush?> DownStrokeProperty =
        AvaloniaProperty.Register<FinancialSeries, IBrush?>(nameof(DownStroke));

    static FinancialSeries()
    {
        AffectsRender<FinancialSeries>(UpFillProperty, DownFillProperty, UpStrokeProperty, DownStrokeProperty);
    }

    /// <summary>Gets or sets the fill of a period that closed at or above its open.</summary>
    public IBrush? UpFill { get => GetValue(UpFillProperty); set => SetValue(UpFillProperty, value); }

    /// <summary>Gets or sets the fill of a period that closed below its open.</summary>
    public IBrush? DownFill { get => GetValue(DownFillProperty); set => SetValue(DownFillProperty, value); }

    public IBrush? UpStroke { get => GetValue(UpStrokeProperty); set => SetValue(UpStrokeProperty, value); }

    public IBrush? DownStroke { get => GetValue(DownStrokeProperty); set => SetValue(DownStrokeProperty, value); }

    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Candlestick;

    /// <summary>The prices of every item, in source order.</summary>
    public IEnumerable<FinancialPoint> GetFinancialPoints()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            if (item is FinancialPoint point)
            {
                yield return point;
                continue;
            }

            yield return new FinancialPoint
            {
                Date = item == null ? default : PropertyAccessor.GetPropertyValue<DateTime>(item, "Date"),
                Open = item == null ? double.NaN : PropertyAccessor.GetDoubleValue(item, "Open"),
                High = item == null ? double.NaN : PropertyAccessor.GetDoubleValue(item, "High"),
                Low = item == null ? double.NaN : PropertyAccessor.GetDoubleValue(item, "Low"),
                Close = item == null ? double.NaN : PropertyAccessor.GetDoubleValue(item, "Close"),
                Label = string.IsNullOrEmpty(CategoryPath) || item == null ? null : GetCategory(item)?.ToString(),
                DataItem = item
            };
        }
    }

    /// <summary>The closes, by date: what a line through the series would plot.</summary>
    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var point in GetFinancialPoints())
            yield return new CartesianDataPointWithItem(point.Date, point.Close, point.DataItem);
    }

    /// <summary>Fills the list with the finite points and reports their lowest low and highest high.</summary>
    protected void CollectFinancialPoints(List<FinancialPoint> points, bool includeNonFinite, out double minimum, out double maximum)
    {
        points.Clear();
        minimum = double.PositiveInfinity;
        maximum = double.NegativeInfinity;
        foreach (var point in GetFinancialPoints())
        {
            if (!point.HasFiniteValues)
            {
                if (includeNonFinite)
                    points.Add(point);
                continue;
            }

            points.Add(point);
            minimum = Math.Min(minimum, Math.Min(point.Low, Math.Min(point.Open, point.Close)));
            maximum = Math.Max(maximum, Math.Max(point.High, Math.Max(point.Open, point.Close)));
        }
    }

    /// <summary>
    /// Draws the series in place of the chart's own plot; a series that does so returns true.
    /// </summary>
    public virtual bool TryRenderExclusive(DrawingContext context, Rect plotArea) => false;

    /// <summary>Draws each period's high-low wick and open-close body at its date.</summary>
    public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var plot = context.PlotArea;
        var points = new List<FinancialPoint>();
        CollectFinancialPoints(points, false, out _, out _);
        if (points.Count == 0)
            return;

        var slot = plot.Width / Math.Max(1, context.GetEffectiveCategoryCount(points.Count));
        var interactive = chart.HasSeriesPointerInteractions(this);
        double axisMin = context.AxisMin, axisMax = context.AxisMax;
        double Y(double v) => plot.Bottom - chart.ValueToNormalizedPosition(v, axisMin, axisMax) * plot.Height;
        using var clip = context.DrawingContext.PushClip(plot);
        for (var i = 0; i < points.Count; i++)
        {
            var point = points[i];
            if (!chart.TryGetScreenX(plot, point.Date, context.CategoryMap, context.MinX, context.MaxX, chart.CanPlotContinuous(this), out var x))
                continue;

            var up = point.IsBullish;
            var fill = (up ? UpFill : DownFill) ?? Fill ?? context.FillBrush;
            var stroke = (up ? UpStroke : DownStroke) ?? Stroke ?? fill;
            var pen = PenCache.GetPen(stroke, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
            var halfWidth = Math.Max(1, slot * 0.35);
            double open = Y(point.Open), close = Y(point.Close), high = Y(point.High), low = Y(point.Low);
            context.DrawingContext.DrawLine(pen, new Point(x, high), new Point(x, low));
            var body = new Rect(x - halfWidth, Math.Min(open, close), 2 * halfWidth, Math.Max(1, Math.Abs(open - close)));
            context.DrawingContext.DrawRectangle(fill, pen, body);
            if (interactive)
                chart.HitRegions.Add(new DataPointHitRegion(new Rect(x - halfWidth, high, 2 * halfWidth, Math.Max(1, low - high)), this, i, point.Label ?? (object)point.Date, point.Close, point.DataItem));
        }
    }
}
