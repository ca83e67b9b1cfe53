/*
 * Draws scatter markers, optional labels and pointer hit regions along a continuous horizontal
 * axis. After letting SeriesRenderer.DrawScatterSeries handle the series, RenderSeries takes one
 * of two routes. When no custom style function or cached points exist and the points overplot the
 * plot area, it groups points by pixel and draws one marker per group. Otherwise it walks each
 * item, resolves empty values, maps category and value to pixels and draws it. Diagnostics counts
 * are recorded only when enabled.
 */
using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A Cartesian scatter plot series for rendering points along a continuous horizontal axis.
/// </summary>
public class ScatterSeries : CartesianSeries
{
    /// <inheritdoc />
    protected internal override bool SupportsContinuousHorizontalAxis => true;

    static ScatterSeries()
    {
        // Markers default to on for scatter series.
        ShowMarkersProperty.OverrideDefaultValue<ScatterSeries>(true);
    }

    /// <inheritdoc />
    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Circle;
    }

    /// <inheritdoc />
    public override void RenderSeries(in SeriesRenderContext context)
    {
        var plotArea = context.PlotArea;
        var categoryMap = context.CategoryMap;
        var axisMin = context.AxisMin;
        var axisMax = context.AxisMax;
        var defaultBrush = context.FillBrush;
        var minCategoryIndex = context.MinX;
        var maxCategoryIndex = context.MaxX;
        var dc = context.DrawingContext;
        var chart = context.Chart;
        var areRenderDiagnosticsEnabled = chart.AreRenderDiagnosticsEnabled;
        if (SeriesRenderer.DrawScatterSeries(in context, this))
        {
            return;
        }

        var hasCustomStyleFunction = chart.HasCustomStrokeThicknessFunction(this);
        var shouldRenderHitRegions = chart.HasSeriesPointerInteractions(this);
        // Only an IList source supplies a known count; any other source passes 0 into the
        // effective count.
        var dataSourceCount = ItemsSource is System.Collections.IList list ? list.Count : 0;
        // Clamps the effective count to the range 0 to int.MaxValue before it is used as a point
        // count.
        var effectiveCategoryCount = (int)Math.Min(int.MaxValue, Math.Max(0, context.GetEffectiveCategoryCount(dataSourceCount)));
        var markerOffset = chart.GetSeriesOffsetPixels(this);
        using var renderScope = ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, true, markerOffset);
        // Grouping is ruled out when a custom style function or cached points exist, since both
        // are handled point by point in the loop below.
        var canGroupPoints = !hasCustomStyleFunction && !HasCachedPoints;
        // dataPoints is enumerated by exactly one of the two routes below, never both.
        var dataPoints = GetDataPointsWithItems();
        if (canGroupPoints && ChartPointMath.IsOverplottedForRect(effectiveCategoryCount, plotArea, MarkerSize))
        {
            // Each assignment is one drawn position, standing in for every point that falls on it,
            // with its own item, value, index and series data.
            var assignments = ChartPointMath.GroupPointsByPixel(dataPoints, plotArea, categoryMap, axisMin, axisMax, minCategoryIndex, maxCategoryIndex, MarkerSize, 0.5, value => chart.ValueToNormalizedPosition(value, axisMin, axisMax));
            if (areRenderDiagnosticsEnabled)
            {
                chart.RecordRenderedDataPoints(assignments.Count);
                // Decimation is recorded as the effective count against the assignment count, for
                // example 50000 items grouped into 1200 assignments.
                chart.RecordDecimatedDataPoints(effectiveCategoryCount, assignments.Count);
                chart.RecordRenderGeometry(assignments.Count);
            }
            var assignmentDashStyle = StrokeDashStyle;
            foreach (var assignment in assignments)
            {
                var position = new Point(assignment.X, assignment.Y);
                // Fill and stroke do not depend on the assignment, so every grouped marker gets
                // the same colours.
                var fill = Fill ?? defaultBrush;
                var stroke = Stroke ?? defaultBrush;
                if (ShowMarkers)
                {
                    context.Chart.DrawSeriesMarker(dc, position, this, fill, stroke, pointData: assignment.Series, dashStyle: assignmentDashStyle);
                }

                if (ShowLabels)
                {
                    context.Chart.DrawDataPointLabel(dc, position, assignment.Item, assignment.Value, this);
                }

                if (shouldRenderHitRegions)
                {
                    // Here the hit square is exactly MarkerSize wide, with no minimum size.
                    var hitRect = new Rect(
                        assignment.X - MarkerSize / 2d,
                        assignment.Y - MarkerSize / 2d,
                        MarkerSize,
                        MarkerSize);
                    context.Chart.HitRegions.Add(new DataPointHitRegion(hitRect, this, assignment.Index, assignment.Item, assignment.Value, assignment.Series));
                }
            }
            return;
        }

        var dataPointIndex = 0;
        var renderedPointCount = 0;
        foreach (var (category, value, pointData) in dataPoints)
        {
            // Unresolvable empty values are skipped, but the index still advances so hit-region
            // indexes stay aligned with item positions.
            if (!CartesianChart.TryResolveEmptyPointValue(value, EmptyPointMode, out var resolvedValue))
            {
                dataPointIndex++;
                continue;
            }

            // Calculate X position
            if (!chart.TryGetCategoryCenterPosition(plotArea, category, categoryMap, minCategoryIndex, maxCategoryIndex, hasCustomStyleFunction, out var centerX, true))
            {
                dataPointIndex++;
                continue;
            }

            // Calculate Y position
            var normalized = chart.ValueToNormalizedPosition(resolvedValue, axisMin, axisMax);
            // Flips to screen coordinates: with Bottom 400, Height 300 and normalized 0.25,
            // centerY is 400 − 75 = 325.
            var centerY = plotArea.Bottom - (normalized * plotArea.Height);
            var position = new Point(centerX, centerY);

            // Get colors
            var fill = Fill ?? defaultBrush;
            var stroke = Stroke ?? defaultBrush;
            var dashStyle = StrokeDashStyle;

            // Draw marker
            if (ShowMarkers)
            {
                context.Chart.DrawSeriesMarker(dc, position, this, fill, stroke, pointData: pointData, dashStyle: dashStyle);
            }

            // Draw label
            if (ShowLabels)
            {
                context.Chart.DrawDataPointLabel(dc, position, category, resolvedValue, this);
            }

            // Add hit region
            if (shouldRenderHitRegions)
            {
                var hitRect = new Rect(
                    centerX - MarkerSize / 2,
                    centerY - MarkerSize / 2,
                    MarkerSize,
                    MarkerSize);
                context.Chart.HitRegions.Add(new DataPointHitRegion(hitRect, this, dataPointIndex, category, resolvedValue, pointData));
            }

            if (areRenderDiagnosticsEnabled)
            {
                // Counted only when diagnostics are enabled, since that is the only use of the
                // count.
                renderedPointCount++;
            }

            dataPointIndex++;
        }

        if (areRenderDiagnosticsEnabled)
        {
            chart.RecordRenderedDataPoints(renderedPointCount);
            chart.RecordRenderGeometry(renderedPointCount);
        }
    }
}
