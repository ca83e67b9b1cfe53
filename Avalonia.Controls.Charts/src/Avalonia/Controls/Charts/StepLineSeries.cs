/*
 * Draws a series as a stepped line, joining each pair of consecutive points with two or three
 * axis-parallel segments chosen by StepMode. SeriesRenderer may draw the whole series first.
 * Otherwise the chart computes the points and the lines are drawn under an animated clip, with
 * PointBrushPath colouring each step when it is set. A second pass adds markers, labels and hit
 * regions. It stops when more than 1000 points are in view and markers are off, and at that
 * density it drops labels and hit testing even when markers are on.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Series that renders data as a stepped line chart.
/// </summary>
public class StepLineSeries : CartesianSeries
{
    /// <summary>
    /// Defines the <see cref="StepMode"/> property.
    /// </summary>
    public static readonly StyledProperty<StepLineMode> StepModeProperty =
        AvaloniaProperty.Register<StepLineSeries, StepLineMode>(
            nameof(StepMode),
            defaultValue: StepLineMode.HorizontalFirst);

    /// <summary>
    /// Gets or sets the step mode.
    /// </summary>
    public StepLineMode StepMode
    {
        get => GetValue(StepModeProperty);
        set => SetValue(StepModeProperty, value);
    }

    protected internal override bool SupportsContinuousHorizontalAxis => true;

    static StepLineSeries()
    {
        AffectsRender<StepLineSeries>(StepModeProperty);
    }

    /// <summary>
    /// The legend shows a line, which matches how the series itself is drawn.
    /// </summary>
    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Line;
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var plotArea = context.PlotArea;
        var categories = context.Categories;
        var axMin = context.AxisMin;
        var axMax = context.AxisMax;
        var catMap = context.CategoryMap;
        var strokeBrush = context.StrokeBrush;
        double stepMinX = context.MinX, stepMaxX = context.MaxX;
        var dc = context.DrawingContext;
        var chart = context.Chart;
        // This flag is read before the renderer call. Later it decides whether the point count
        // comes from the visible range or from the category count.
        bool isStepLTTB = chart.IsDownsamplingActive(this);
        if (SeriesRenderer.DrawStepLineSeries(in context, this))
            return;
        var points = chart.ComputeSeriesPoints(plotArea, this, categories, axMin, axMax, catMap, stepMinX, stepMaxX);

        // With fewer than two points no step can be drawn, so the diagnostics are reset and
        // nothing else renders, not even markers.
        if (points.Count < 2)
        {
            chart.ResetSeriesDiagnostics();
            return;
        }

        bool isMultiColored = !string.IsNullOrEmpty(PointBrushPath);
        var dashStyle = StrokeDashStyle;
        PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);

        // Both lists are filled only when needed: DrawLines fills the geometry points in
        // multi-colour mode, and the marker points are filled only if the second pass reaches
        // them.
        List<CartesianChart.ChartPoint>? markerLabelResolvedPoints = null;
        List<CartesianChart.ChartPoint>? geometryResolvedPoints = null;
        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, chart.IsZoomed, 0))
            DrawLines();

        if (chart.AreRenderDiagnosticsEnabled)
        {
            // Every segment draws two lines, or three in Center mode; for example, 5 points give 4
            // segments, which means 8 lines, or 12 in Center mode.
            int sourceRows = geometryResolvedPoints?.Count ?? points.Count;
            int segmentCount = Math.Max(0, sourceRows - 1);
            chart.RecordSeriesDiagnostics(sourceRows, segmentCount * (StepMode == StepLineMode.Center ? 3 : 2));
        }

        // When downsampling is active, counting stops at 1001, which is just enough to tell
        // whether more than 1000 points fall in the visible range.
        int? effectiveSize = default;
        if (isStepLTTB)
        {
            effectiveSize = chart.CountPointsInRange(this, catMap, stepMinX, stepMaxX, 1001);
            if (effectiveSize > 1000 && !ShowMarkers) return;
        }

        var animScale = chart.GetSeriesAnimationScale(this);
        // The marker pass uses its own clip with the series' animation scale, separate from the
        // clip around the lines.
        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, true, animScale))
        {
            double effectiveCount = isStepLTTB
                ? effectiveSize!.Value
                : context.GetEffectiveCategoryCount(ChartBase.GetKnownEnumerableCount(ItemsSource));
            if (effectiveCount > 1000 && !ShowMarkers)
                return;

            // Above 1000 points, labels and hit testing are dropped, but enabled markers are still
            // drawn.
            bool isHighDensity = effectiveCount > 1000;
            var renderLabels = ShowLabels && !isHighDensity;
            var enableHitTesting = !isHighDensity && chart.HasSeriesPointerInteractions(this);

            // When there is nothing to draw for each point, the point resolution below is skipped.
            if (!ShowMarkers && !renderLabels && !enableHitTesting)
                return;

            markerLabelResolvedPoints ??= chart.ResolveSeriesPoints(
                plotArea,
                this,
                categories,
                axMin,
                axMax,
                catMap,
                stepMinX,
                stepMaxX,
                true,
                false,
                false);

            foreach (var resolvedPoint in markerLabelResolvedPoints)
            {
                var p = resolvedPoint.Position;
                // Points with NaN or infinite coordinates get no marker, label or hit region.
                if (!IsValidPoint(p))
                    continue;

                if (ShowMarkers)
                {
                    chart.DrawSeriesMarker(dc, p, this, strokeBrush, strokeBrush, pointData: resolvedPoint.DataItem, dashStyle: dashStyle);
                }

                if (renderLabels)
                {
                    chart.DrawValueLabel(dc, p, resolvedPoint.Category, resolvedPoint.Value, this);
                }

                if (enableHitTesting)
                {
                    // Hit squares are at least 30 units wide, or MarkerSize when that is larger,
                    // and are centred on the point.
                    double hitSize = Math.Max(30, MarkerSize);
                    var hitRect = new Rect(p.X - hitSize / 2, p.Y - hitSize / 2, hitSize, hitSize);
                    chart.HitRegions.Add(new DataPointHitRegion(hitRect, this, resolvedPoint.DataIndex, resolvedPoint.Category, resolvedPoint.Value, resolvedPoint.DataItem));
                }
            }
        }

        return;

        static bool IsValidPoint(Point point)
        {
            return double.IsFinite(point.X) && double.IsFinite(point.Y);
        }

        // Draws one step for each pair of consecutive points. In multi-colour mode the resolved
        // geometry points replace the computed points, and each step takes the brush of its
        // destination point's item.
        void DrawLines()
        {
            int count = points.Count;
            if (isMultiColored)
            {
                geometryResolvedPoints ??= chart.ResolveGeometryPoints(
                    plotArea,
                    this,
                    categories,
                    axMin,
                    axMax,
                    catMap,
                    stepMinX,
                    stepMaxX);
                count = geometryResolvedPoints.Count;
            }

            for (int i = 0; i < count - 1; i++)
            {
                var p1 = isMultiColored ? geometryResolvedPoints![i].Position : points[i];
                var p2 = isMultiColored ? geometryResolvedPoints![i + 1].Position : points[i + 1];
                // A non-finite end point skips the whole step, which leaves a gap in the line.
                if (!IsValidPoint(p1) || !IsValidPoint(p2))
                    continue;

                var brush = strokeBrush;
                if (isMultiColored)
                {
                    var item = geometryResolvedPoints![i + 1].DataItem;
                    brush = chart.ResolvePointBrush(item, PointBrushPath, strokeBrush);
                }

                // Use stroke brush for the line
                var pen = PenCache.GetPen(brush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);

                switch (StepMode)
                {
                    case StepLineMode.HorizontalFirst:
                        // Step happens at the destination X (at p2.X)
                        // Go horizontal from p1 to p2.X, then vertical to p2.Y
                        var pH = new Point(p2.X, p1.Y);
                        dc.DrawLine(pen, p1, pH);
                        dc.DrawLine(pen, pH, p2);
                        break;

                    case StepLineMode.VerticalFirst:
                        // Step happens at the destination Y (at p2.Y)
                        // Go vertical from p1 to p2.Y, then horizontal to p2.X
                        var pV = new Point(p1.X, p2.Y);
                        dc.DrawLine(pen, p1, pV);
                        dc.DrawLine(pen, pV, p2);
                        break;

                    case StepLineMode.Center:
                        // Step happens at the midpoint (50%)
                        // Go horizontal to middle, vertical to target, horizontal to target X
                        double midX = (p1.X + p2.X) / 2;
                        var pM1 = new Point(midX, p1.Y);
                        var pM2 = new Point(midX, p2.Y);
                        dc.DrawLine(pen, p1, pM1);
                        dc.DrawLine(pen, pM1, pM2);
                        dc.DrawLine(pen, pM2, p2);
                        break;
                }
            }
        }
    }
}
