/*
 * Draws a scatter series whose points can be joined by straight segments, along with markers,
 * labels and pointer hit regions. RenderSeries first lets SeriesRenderer.DrawScatterLine draw the
 * series and stops if it did. Otherwise it collects point coordinates from the chart and draws the
 * segments, either with one shared pen or with a per-segment pen whose brush comes from
 * PointBrushPath. It then records diagnostics and draws markers, labels and hit regions from a
 * second collection that carries per-point data. Once there are more than 1000 points, labels and
 * hit regions are dropped, while markers are still drawn.
 */
using System;
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A Cartesian scatter plot series with optional line connections between points.
/// Combines the visualization of scatter points with connecting lines.
/// </summary>
public class ScatterLineSeries : CartesianSeries
{
    /// <summary>
    /// Defines the <see cref="ShowLines"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLinesProperty =
        AvaloniaProperty.Register<ScatterLineSeries, bool>(nameof(ShowLines), defaultValue: true);

    /// <inheritdoc />
    protected internal override bool SupportsContinuousHorizontalAxis => true;

    /// <summary>
    /// Markers default to on for this series, and toggling ShowLines triggers a redraw.
    /// </summary>
    static ScatterLineSeries()
    {
        ShowMarkersProperty.OverrideDefaultValue<ScatterLineSeries>(true);
        AffectsRender<ScatterLineSeries>(ShowLinesProperty);
    }

    /// <summary>
    /// Gets or sets whether to show lines connecting the points.
    /// </summary>
    public bool ShowLines
    {
        get => GetValue(ShowLinesProperty);
        set => SetValue(ShowLinesProperty, value);
    }

    /// <inheritdoc />
    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Line;
    }

    /// <inheritdoc />
    public override void RenderSeries(in SeriesRenderContext context)
    {
        var plotArea = context.PlotArea;
        var categories = context.Categories;
        var categoryMap = context.CategoryMap;
        var axisMin = context.AxisMin;
        var axisMax = context.AxisMax;
        var defaultBrush = context.FillBrush;
        var strokeBrush = context.StrokeBrush;
        var minCategoryIndex = context.MinX;
        var maxCategoryIndex = context.MaxX;
        var dc = context.DrawingContext;
        var chart = context.Chart;

        var areRenderDiagnosticsEnabled = chart.AreRenderDiagnosticsEnabled;
        // A true result means the renderer already drew the whole series, so the code below is
        // skipped.
        if (SeriesRenderer.DrawScatterLine(in context, this))
        {
            return;
        }

        // Collect the point coordinates once for the connecting lines.
        var point0Coordinates = chart.CollectPointRenderInputs(plotArea, this, categories, axisMin, axisMax, categoryMap, minCategoryIndex, maxCategoryIndex);
        // With no coordinates nothing is drawn; the chart's point input buffer is reset before
        // returning.
        if (point0Coordinates.Count == 0)
        {
            chart.ResetPointRenderInputsBuffer();
            return;
        }

        // A non-empty PointBrushPath switches the lines to per-segment brushes, which need the
        // segment inputs with their per-item data collected below.
        var usePointBrushPath = !string.IsNullOrEmpty(PointBrushPath);
        var hasCustomStyleFunction = chart.HasCustomStrokeThicknessFunction(this);
        List<CartesianChart.ChartPoint>? usedRenderedCoordinates = null;
        var segmentCoordinates = usePointBrushPath ? chart.CollectSegmentPointInputs(plotArea, this, categories, axisMin, axisMax, categoryMap, minCategoryIndex, maxCategoryIndex) : null;
        // Draw connecting lines
        if (ShowLines && point0Coordinates.Count >= 2)
        {
            // Get dash style for line rendering
            var dashStyle = StrokeDashStyle;
            // The clip follows AnimationProgress and is disposed when the line block ends, before
            // the markers are drawn under their own clip.
            using var renderScope = ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, chart.IsZoomed, 0);
            if (usePointBrushPath)
            {
                // Segment i runs from point i-1 to point i and takes its brush from point i; for
                // example, three points give two segments, coloured by points 1 and 2.
                for (var i = 1; i < segmentCoordinates!.Count; i++)
                {
                    var p0 = segmentCoordinates[i - 1].Coordinate;
                    var p1 = segmentCoordinates[i].Coordinate;
                    // A NaN or infinite endpoint skips only that segment, leaving a gap instead of
                    // ending the line.
                    if (!IsFinitePoint(p0) || !IsFinitePoint(p1)) continue;
                    var segmentPen = PenCache.GetPen(
                        chart.GetPointStrokeBrush(segmentCoordinates[i].PointData, PointBrushPath, strokeBrush),
                        StrokeThickness,
                        dashStyle,
                        StrokeLineCap,
                        StrokeLineJoin);
                    dc.DrawLine(segmentPen, p0, p1);
                }
            }
            else
            {
                // Without per-point brushes, a single cached pen is shared by every segment.
                var linePen = PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);
                for (var i = 1; i < point0Coordinates.Count; i++)
                {
                    var p0 = point0Coordinates[i - 1];
                    var p1 = point0Coordinates[i];
                    if (!IsFinitePoint(p0) || !IsFinitePoint(p1)) continue;
                    dc.DrawLine(linePen, p0, p1);
                }
            }
        }

        if (areRenderDiagnosticsEnabled)
        {
            // Segments are counted as points minus one; for example, 5 points with markers shown
            // give 4 + 5 = 9, and Math.Max(1, …) keeps the recorded count at least 1.
            var segmentCount = ShowLines && point0Coordinates.Count >= 2
                ? Math.Max(0, (segmentCoordinates?.Count ?? point0Coordinates.Count) - 1)
                : 0;
            var markerCount = ShowMarkers ? point0Coordinates.Count : 0;
            chart.RecordSeriesGeometry(point0Coordinates.Count, Math.Max(1, segmentCount + markerCount));
        }

        int? totalMarkerCount = null;
        if (hasCustomStyleFunction)
        {
            // The count is requested with a limit of 1001, just above the 1000 threshold tested
            // next.
            totalMarkerCount = chart.GetRenderableMarkerCount(this, categoryMap, minCategoryIndex, maxCategoryIndex, 1001);
            // With a custom style function, more than 1000 markers and markers hidden, nothing
            // further is drawn.
            if (totalMarkerCount > 1000 && !ShowMarkers)
            {
                return;
            }
        }

        // Draw markers with per-point style support
        var effectiveCategoryCount = hasCustomStyleFunction
            ? totalMarkerCount!.Value
            : context.GetEffectiveCategoryCount(ChartBase.GetKnownEnumerableCount(ItemsSource));
        // Over 1000 points, labels and hit regions are suppressed while markers may still be
        // drawn; for example, 1500 points with ShowLabels on draws markers only.
        var capLabels = effectiveCategoryCount > 1000;
        var shouldRenderLabels = ShowLabels && !capLabels;
        var shouldRenderHitRegions = !capLabels && chart.HasSeriesPointerInteractions(this);

        // Skip marker iteration entirely if nothing would be rendered
        if (capLabels && !ShowMarkers)
        {
            return;
        }
        // Skips the marker pass when markers are hidden and there are neither labels nor hit
        // regions to produce.
        if (!ShowMarkers && !shouldRenderLabels && !shouldRenderHitRegions)
        {
            return;
        }

        // Markers are clipped with the series pixel offset, unlike the line clip, which uses
        // offset 0.
        var markerOffset = chart.GetSeriesOffsetPixels(this);
        using var markerScope = ChartBase.PushAnimatedClip(
            dc,
            plotArea,
            AnimationProgress,
            true,
            markerOffset);

        // Coordinates for markers, labels and hit regions come from this collection, which carries
        // each point's data, index, category and display value.
        usedRenderedCoordinates ??= chart.CollectRenderedPointInputs(plotArea, this, categories, axisMin, axisMax, categoryMap, minCategoryIndex, maxCategoryIndex, true, false, false);
        foreach (var point in usedRenderedCoordinates)
        {
            var coord = point.Coordinate;
            if (!IsFinitePoint(coord)) continue;

            if (ShowMarkers)
            {
                var dashStyle = StrokeDashStyle;
                context.Chart.DrawSeriesMarker(dc, coord, this,
                    defaultBrush, strokeBrush, pointData: point.PointData, dashStyle: dashStyle);
            }

            if (shouldRenderLabels)
            {
                context.Chart.DrawDataPointLabel(dc, coord, point.GroupCategory, point.DisplayValue, this);
            }

            if (shouldRenderHitRegions)
            {
                // Hit squares are at least 30 pixels wide and centred on the point; with
                // MarkerSize 8 the square spans coord ± 15.
                var hitSize = Math.Max(30, MarkerSize);
                var hitRect = new Rect(
                    coord.X - hitSize / 2,
                    coord.Y - hitSize / 2,
                    hitSize,
                    hitSize);
                context.Chart.HitRegions.Add(new DataPointHitRegion(hitRect, this, point.DataIndex, point.GroupCategory, point.DisplayValue, point.PointData));
            }
        }
    }

    /// <summary>
    /// True only when both coordinates are neither NaN nor infinite.
    /// </summary>
    private static bool IsFinitePoint(Point point)
    {
        return double.IsFinite(point.X) && double.IsFinite(point.Y);
    }
}
