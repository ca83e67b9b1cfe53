using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Charts;
using Avalonia.Media;

/// <summary>
/// One pixel column of a dense series: whether it holds data, its centre X, the top and bottom Y
/// of its values and of its boxes, and the running mean of its medians over its box count.
/// </summary>
internal struct Bucket
{
    public bool HasData;
    public double CenterX;
    public double ValueTopY;
    public double ValueBottomY;
    public double BoxTopY;
    public double BoxBottomY;
    public double MedianY;
    public int BoxCount;
}

internal static partial class SeriesRenderer
{
    /// <summary>
    /// Draws the series types that have no drawing of their own through their dense-data paths.
    /// Returns false when none applies.
    /// </summary>
    public static bool DrawSeries(in SeriesRenderContext context, CartesianSeries series)
    {
        var chart = context.Chart;
        var categoryWidth = context.PlotArea.Width / Math.Max(1, context.GetEffectiveCategoryCount(GetItemCount(series, 0)));
        var isCategoryAxis = !chart.CanPlotContinuous(series);
        switch (series)
        {
            case StackedBarSeries stacked:
                var stack = chart.Series.OfType<StackedBarSeries>().Where(s => s.IsVisible && s.StackGroup == stacked.StackGroup).ToList();
                return DrawStackedBarGroup(in context, stacked, stack, stack.IndexOf(stacked), categoryWidth, categoryWidth * stacked.BarWidth);
            case Stacked100PercentBarSeries stacked100:
                return DrawStacked100PercentBarSeries(in context, stacked100);
            case RangeBarSeries rangeBar:
                return DrawRangeBarItems(in context, rangeBar, categoryWidth, categoryWidth * rangeBar.BarWidth);
            case ErrorBarSeries errorBar:
                return DrawErrorBarSeries(in context, errorBar, isCategoryAxis);
            case BoxPlotSeries boxPlot:
                return DrawBoxPlotSeries(in context, boxPlot, categoryWidth, categoryWidth * boxPlot.BoxWidth);
            case WaterfallSeries waterfall:
                return DrawWaterfallSeries(in context, waterfall);
            case VarianceSeries variance:
                return DrawVarianceSeries(in context, variance);
            case LollipopSeries lollipop:
                return DrawLollipopSeries(in context, lollipop);
            case BubbleSeries bubble:
                return BrushFactory(in context, bubble);
            case StreamGraphSeries streamGraph:
                return DrawStreamGraphSeries(in context, streamGraph);
            default:
                return false;
        }
    }

    /// <summary>
    /// Draws each visible point as a marker (a plain dot when the series shows no markers) with
    /// its label and hit region.
    /// </summary>
    public static void DrawPointMarkers(in SeriesRenderContext context, CartesianSeries series, List<CartesianChart.ChartPoint>? points = null, bool plainDots = true)
    {
        var chart = context.Chart;
        points ??= chart.ResolveSeriesPoints(context.PlotArea, series, context.Categories, context.AxisMin, context.AxisMax, context.CategoryMap, context.MinX, context.MaxX, true, false, false);
        var interactive = chart.HasSeriesPointerInteractions(series);
        var dc = context.DrawingContext;
        using var clip = ChartBase.PushAnimatedClip(dc, context.PlotArea, series.AnimationProgress, true, chart.GetSeriesMarkerPadding(series));
        foreach (var point in points)
        {
            if (!double.IsFinite(point.Point.X) || !double.IsFinite(point.Point.Y))
                continue;

            if (series.ShowMarkers)
                chart.DrawSeriesMarker(dc, point.Point, series, series.MarkerFill ?? context.FillBrush, series.MarkerStroke ?? context.StrokeBrush ?? context.FillBrush, null, point.Item, series.StrokeDashStyle);
            else if (plainDots)
                dc.DrawEllipse(chart.ResolvePointBrush(point.Item, series.PointBrushPath, context.FillBrush), null, point.Point, series.MarkerSize / 2, series.MarkerSize / 2);
            if (series.ShowLabels)
                chart.DrawSeriesDataLabel(dc, point.Point, point.Category, point.Value, series);
            if (interactive)
            {
                var size = Math.Max(30, series.MarkerSize);
                chart.HitRegions.Add(new DataPointHitRegion(new Rect(point.Point.X - size / 2, point.Point.Y - size / 2, size, size), series, point.Index, point.Category, point.Value, point.Item));
            }
        }
    }

    /// <summary>The dense path of a spline area: the filled spline and its outline.</summary>
    public static bool DrawSplineAreaSeries(in SeriesRenderContext context, SplineAreaSeries series)
    {
        if (!CanUseFastLinePath(in context, series) ||
            !TryBuildSeriesLinePoints(in context, series, out List<Point> points, out int sourceCount))
        {
            return false;
        }

        if (points.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        var fill = SolidBrushCache.GetBrushWithOpacity(context.FillBrush, series.FillOpacity);
        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(fill, null, CreateSplineArea(points, context.PlotArea.Bottom, series.SplineTension));
            if (series.StrokeThickness > 0)
            {
                var pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);
                context.DrawingContext.DrawGeometry(null, pen, CreateSpline(points, series.SplineTension));
            }
        }

        RecordDiagnostics(context.Chart, sourceCount, points.Count, 2);
        return true;
    }

    /// <summary>
    /// Whether a series' dense-data path may draw it: nothing per point (markers, labels, cached
    /// animation values, point brushes, highlight or selection) is needed, and there are more
    /// than 1000 categories. Pointer interactions are allowed only when asked for.
    /// </summary>
    private static bool CanUseDenseDataPath(in SeriesRenderContext context, CartesianSeries series, bool allowInteractions)
    {
        if (context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            series.AnimationProgress < 1.0 ||
            series.ShowMarkers ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            (!allowInteractions && context.Chart.HasSeriesPointerInteractions(series)))
        {
            return false;
        }

        return context.GetEffectiveCategoryCount(GetItemCount(series, 0)) > 1000.0;
    }

    /// <summary>Maps values to pixel Y in the context's plot area.</summary>
    private static AxisNormalizer CreateAxisNormalizer(in SeriesRenderContext context) =>
        new AxisNormalizer(context.Chart, context.AxisMin, context.AxisMax, context.PlotArea.Bottom, context.PlotArea.Height);
}
