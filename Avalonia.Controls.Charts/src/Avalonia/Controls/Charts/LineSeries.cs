using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a line series with path geometry segments and continuous areas.
/// </summary>
public class LineSeries : CartesianSeries
{
    /// <summary>
/// Gets a value indicating whether continuous numeric horizontal axes are supported.
/// </summary>
protected internal override bool SupportsContinuousHorizontalAxis => true;

/// <summary>
/// Retrieves the marker shape used for line legend item marker.
/// </summary>
public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Line;

    /// <summary>
/// Records drawing commands based on the isolated rendered plot area bounds.
/// </summary>
public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var plotArea = context.PlotArea;
        var categories = context.Categories;
        var categoryMap = context.CategoryMap;
        var axisMin = context.AxisMin;
        var axisMax = context.AxisMax;
        var strokeBrush = context.StrokeBrush;
        var minX = context.MinX;
        var maxX = context.MaxX;
        var dc = context.DrawingContext;
        
        var categoricalHorizontalAxis = chart.IsCategoricalHorizontalAxis(this);
        
        // When the shared renderer handles the line it draws everything itself, so markers, labels
        // and hit regions below are skipped too.
        if (SeriesRenderer.DrawLineSeries(context, this))
            return;

        var points = chart.ResolveSeriesPoints(plotArea, this, categories, axisMin, axisMax, categoryMap, minX, maxX);

        // One point cannot form a segment; the primitive is still counted so the diagnostics stay
        // consistent.
        if (points.Count < 2)
        {
            chart.CountRenderedPrimitive();
            if (points.Count == 0)
                return;
        }

        // Check if we need to use multi-colored rendering
        bool isMultiColored = !string.IsNullOrEmpty(PointBrushPath);
        List<CartesianChart.ChartPoint>? markerResolvedPoints = null;
        List<CartesianChart.ChartPoint>? geometryResolvedPoints = null;
        #pragma warning disable CS8632

        // Add path-wide dash style support
        var dashStyle = StrokeDashStyle;

        // Create pen with LineCap and LineJoin settings
        var pen = PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);

        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, chart.IsZoomed, 0))
        {

        // Per-point brushes need the source item of each point, so the line is drawn as separate
        // segments, each coloured by the brush of its end point.
        if (isMultiColored)
        {
            // Resolve colors per point
            if (geometryResolvedPoints == null)
            {
                geometryResolvedPoints = chart.ResolveSeriesPointsWithItems(plotArea, this, categories, axisMin, axisMax, categoryMap, minX, maxX);
            }

            Point? lastPoint = null;

            foreach (var rp in geometryResolvedPoints)
            {
                var currentPoint = rp.Point;
                // A NaN value breaks the line: the next valid point starts a new run instead of
                // joining across the gap.
                if (double.IsNaN(currentPoint.Y))
                {
                    lastPoint = null;
                    continue;
                }

                if (lastPoint != null)
                {
                    var segmentBrush = chart.ResolveItemBrush(rp.Item, PointBrushPath, strokeBrush);
                    var segmentPen = PenCache.GetPen(segmentBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);
                    dc.DrawLine(segmentPen, lastPoint.Value, currentPoint);
                }

                lastPoint = currentPoint;
            }
        }
        else
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                bool figureOpen = false;
                // A single geometry with one figure per unbroken run of points lets the whole line
                // be stroked in one draw call.
                for (int i = 0; i < points.Count; i++)
                {
                    var point = points[i];
                    if (double.IsNaN(point.Y))
                    {
                        // Break line at NaN
                        if (figureOpen)
                        {
                            ctx.EndFigure(false);
                            figureOpen = false;
                        }
                        continue;
                    }

                    if (!figureOpen)
                    {
                        ctx.BeginFigure(point, false);
                        figureOpen = true;
                    }
                    else
                    {
                        ctx.LineTo(point, isStroked: true);
                    }
                }

                if (figureOpen)
                {
                    ctx.EndFigure(false);
                }
            }

            if (points.Count >= 2)
                dc.DrawGeometry(null, pen, geometry);
        }
        }

        // Diagnostic: count for render diagnostics
        if (chart.AreRenderDiagnosticsEnabled && points.Count >= 2)
            chart.RecordDiagnosticCounts(points.Count, isMultiColored ? Math.Max(1, (geometryResolvedPoints?.Count ?? points.Count) - 1) : 1);

        // Estimate the visible point count to pick the level of detail
        int? visibleRoughCountForHit = null;
        if (categoricalHorizontalAxis)
        {
            // The estimate is capped at 1001, just enough to tell whether more than 1000
            // categories are visible without counting them all.
            visibleRoughCountForHit = chart.EstimateVisibleHitRegionCategoryCount(this, categoryMap, minX, maxX, 1001);
            if (visibleRoughCountForHit > 1000 && !ShowMarkers)
                return;
        }

        double effectiveRoughCount = categoricalHorizontalAxis
            ? visibleRoughCountForHit!.Value
            : context.GetEffectiveCategoryCount(ChartBase.GetKnownEnumerableCount(ItemsSource));

        // With more than 1000 items in the visible range, skip individual data labels and hit regions,
        // and skip the whole pass when markers are off.
        if (effectiveRoughCount > 1000 && !ShowMarkers)
            return;

        // Above 1000 visible points, labels and hit regions are dropped and only markers, if
        // enabled, are still drawn.
        bool isHighLod = effectiveRoughCount > 1000;
        bool drawCategoryValueMarkerLabels = ShowLabels && !isHighLod;
        bool drawHitRegions = !isHighLod && chart.HasSeriesPointerInteractions(this);

        if (!ShowMarkers && !drawCategoryValueMarkerLabels && !drawHitRegions)
            return;

        var markerClipPadding = chart.GetMarkerClipPadding(this);

        // The marker clip is padded so markers on the plot edge are not cut off, unlike the line
        // clip, which has no padding.
        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, true, markerClipPadding))
        {
            if (markerResolvedPoints == null)
            {
                // We need value-aware resolution for markers/labels/hit-regions even if we only have basic points for the line
                markerResolvedPoints = chart.ResolveSeriesPointsWithItems(plotArea, this, categories, axisMin, axisMax, categoryMap, minX, maxX, true, false, false);
            }

            foreach (var rp in markerResolvedPoints)
            {
                var point = rp.Point;
                if (double.IsNaN(point.Y))
                    continue;

                // Draw marker if enabled
                if (ShowMarkers)
                {
                    chart.DrawSeriesMarker(dc, point, this, strokeBrush, strokeBrush, null, rp.Item, dashStyle, null);
                }

                // Draw label if enabled
                if (drawCategoryValueMarkerLabels)
                {
                    chart.DrawLabel(dc, point, rp.Category, rp.Value, this);
                }

                // Add hit region for line point if enabled
                if (drawHitRegions)
                {
                    // Line point hit region: larger hit area around the point
                    var hitSize = Math.Max(30.0, MarkerSize);
                    var pointHitRect = new Rect(
                        point.X - hitSize / 2,
                        point.Y - hitSize / 2,
                        hitSize,
                        hitSize);
                    var dataHit = new DataPointHitRegion(pointHitRect, this, rp.Index, rp.Category, rp.Value, rp.Item, null);
                    chart.HitRegions.Add(dataHit);

                    // Add persistent selection indicator for selected point
                    if (IsSelectionEnabled && SelectedIndex == rp.Index)
                    {
                        // Red is the fallback when no selection brush is set; the highlight is
                        // drawn only while hit regions are drawn.
                        var selBrush = SelectionBrush ?? Brushes.Red;
                        var selStroke = SelectionStroke != null ? PenCache.GetPen(SelectionStroke, SelectionStrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter) : null;

                        // Draw selection highlight around the entire line point
                        dc.DrawEllipse(selBrush, selStroke, point, 5.0, 5.0);
                    }
                }
            }
        }
        #pragma warning restore CS8632
    }
}
