using Avalonia;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Controls.Charts;

/// <summary>
/// 矢量图形渲染辅助类，用于在数据密集时快速绘制线图、柱图、区域图等系列
/// </summary>
internal static partial class SeriesRenderer
{
    /// <summary>
    /// Maps a data value to a pixel coordinate along one axis. The value is first turned into a
    /// fraction of the axis range, and that fraction is then measured from origin by span pixels in
    /// the negative direction, so larger values get smaller coordinates. On a vertical axis that
    /// means higher on the screen. The bucketing methods obtain one normalizer per call and reuse
    /// it for every value, instead of building one per value as NormalizeValue does.
    /// </summary>
    private readonly struct AxisNormalizer
    {
        /// <summary>
        /// Used only for non-linear scales, where Normalize asks the chart for the fraction instead
        /// of computing it.
        /// </summary>
        private readonly CartesianChart chart;
        private readonly double axisMin;
        private readonly double axisMax;
        private readonly double range;
        private readonly double origin;
        private readonly double span;
        /// <summary>
        /// Read once in the constructor, so Normalize never queries the chart's scale type again
        /// for the lifetime of this value.
        /// </summary>
        private readonly bool isLinear;

        public AxisNormalizer(CartesianChart chart, double axisMin, double axisMax, double origin, double span)
        {
            this.chart = chart;
            this.axisMin = axisMin;
            this.axisMax = axisMax;
            // Can be zero (a collapsed axis) or negative (axisMax below axisMin); Normalize guards
            // only the zero case, and a negative range simply flips the direction.
            range = axisMax - axisMin;
            this.origin = origin;
            this.span = span;
            isLinear = chart.IsLinearScale();
        }

        public double Normalize(double value)
        {
            // Linear case: fraction = (value - axisMin) / range, so axis 0..200 and value 50 give
            // 0.25. A range smaller than double.Epsilon in magnitude maps every value to 0.5, the
            // middle of the axis, instead of dividing by zero. Non-linear scales delegate the
            // fraction to ValueToNormalizedPosition with the same bounds.
            double normalized = isLinear ? Math.Abs(range) < double.Epsilon ? 0.5 : (value - axisMin) / range : chart.ValueToNormalizedPosition(value, axisMin, axisMax);
            // Example: origin 500, span 400 and fraction 0.25 give 500 - 100 = 400. Values off the
            // axis give fractions outside 0..1 and so coordinates beyond origin or origin - span;
            // callers check only that results are finite, not that they are in range.
            return origin - normalized * span;
        }
    }

    /// <summary>
    /// Default bar colours for DrawVarianceSeries, used only when the series has no PositiveBrush
    /// or NegativeBrush of its own.
    /// </summary>
    private static readonly Color VariancePositiveColor = Color.Parse("#4CAF50");

    private static readonly Color VarianceNegativeColor = Color.Parse("#F44336");

    /// <summary>
    /// Default colours for waterfall groups whose running total ends at or above (increase) or
    /// below (decrease) where the group started, used only when the series brushes are null.
    /// </summary>
    private static readonly Color WaterfallIncreaseColor = Color.Parse("#4CAF50");

    private static readonly Color WaterfallDecreaseColor = Color.Parse("#F44336");

    private static readonly Color AccentColor = Color.Parse("#2196F3");

    /// <summary>
    /// Draws a LineSeries as one stroked open polyline. It requires CanUseFastLinePath to pass and
    /// the items to convert into screen points through TryBuildSeriesLinePoints. If either fails it
    /// returns false having drawn nothing, otherwise it returns true. The points live in the
    /// chart's shared seriesPoints list, so they must be consumed in this call before any other
    /// method refills it.
    /// </summary>
    public static bool DrawLineSeries(in SeriesRenderContext context, LineSeries series)
    {
        if (!CanUseFastLinePath(in context, series) ||
            !TryBuildSeriesLinePoints(in context, series, out var points, out int sourceCount))
        {
            return false;
        }

        // Fewer than two points cannot form a segment, and CreatePolyline reads points[0]
        // unconditionally. The call still reports success and counts one primitive, so the series
        // counts as handled with nothing drawn.
        if (points.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        // The pen is taken from PenCache with brush, thickness, dash style, line cap and line
        // join, rather than built here on every frame.
        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        // Pushes an animated clip over the plot area, passing the series' AnimationProgress, the
        // chart's zoom state and zero padding. Disposing the state at the end of the using block
        // pops the clip after the geometry is drawn.
        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(null, pen, CreatePolyline(points));
        }

        // Reports the item count against the number of points actually emitted, plus one geometry.
        // RecordDiagnostics does nothing when diagnostics are switched off.
        RecordDiagnostics(context.Chart, sourceCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Draws a generic CartesianSeries as a min/max-reduced polyline from an IList whose count the
    /// caller passes in. Unlike the other line paths it builds points with BuildMinMaxLinePoints,
    /// not TryBuildSeriesLinePoints, so it repeats the shared checks itself: an empty plot area,
    /// hover or selection state, cached points, a per-point brush path or fewer than two items all
    /// return false before any work.
    /// </summary>
    public static bool DrawCartesianLine(in SeriesRenderContext context, CartesianSeries series, IList items, int itemCount)
    {
        Rect plotArea = context.PlotArea;
        if (!CanUseFastLinePath(in context, series) ||
            plotArea.Width <= 0.0 ||
            plotArea.Height <= 0.0 ||
            context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            items.Count < 2)
        {
            return false;
        }

        // The effective category count sets the horizontal scale; a value of zero or below would
        // make categoryWidth infinite or negative, so it returns false.
        double categoryCount = context.GetEffectiveCategoryCount(itemCount);
        if (categoryCount <= 0.0)
        {
            return false;
        }

        double categoryWidth = plotArea.Width / categoryCount;
        // Reuses the chart's seriesPoints buffer. Clearing it first keeps points left by an
        // earlier series out of this polyline.
        List<Point> points = context.Chart.seriesPoints;
        points.Clear();
        // The trailing arguments are a scale factor of 1.0 and a value normalizer that is null on
        // linear axes. A null result or fewer than two points means the items could not be reduced
        // to a line, and the method returns false having drawn nothing.
        List<Point>? built = ChartPointMath.BuildMinMaxLinePoints(items, points, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, context.AxisMin, context.AxisMax, 1.0, CreateValueNormalizer(context.Chart, context.AxisMin, context.AxisMax));
        if (built == null ||
            built.Count < 2)
        {
            return false;
        }

        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, plotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(null, pen, CreatePolyline(points));
        }

        // The caller's itemCount, not items.Count, is reported as the source count.
        RecordDiagnostics(context.Chart, itemCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Same flow as DrawLineSeries for a ScatterLineSeries, but only when ShowLines is set; with
    /// lines switched off it returns false at once.
    /// </summary>
    public static bool DrawScatterLine(in SeriesRenderContext context, ScatterLineSeries series)
    {
        if (!series.ShowLines ||
            !CanUseFastLinePath(in context, series) ||
            !TryBuildSeriesLinePoints(in context, series, out List<Point> points, out int sourceCount))
        {
            return false;
        }

        if (points.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(null, pen, CreatePolyline(points));
        }

        RecordDiagnostics(context.Chart, sourceCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Same gating and point building as DrawLineSeries, but consecutive points are joined by cubic
    /// Bezier segments from CreateSpline using the series' SplineTension.
    /// </summary>
    public static bool DrawSplineSeries(in SeriesRenderContext context, SplineSeries series)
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

        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(null, pen, CreateSpline(points, series.SplineTension));
        }

        RecordDiagnostics(context.Chart, sourceCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Same gating and point building as DrawLineSeries, but the points are joined by horizontal
    /// and vertical steps from CreateStepLine in the series' StepMode.
    /// </summary>
    public static bool DrawStepLineSeries(in SeriesRenderContext context, StepLineSeries series)
    {
        if (!CanUseFastLinePath(in context, series) ||
            !TryBuildSeriesLinePoints(in context, series, out var points, out int sourceCount))
        {
            return false;
        }

        if (points.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(null, pen, CreateStepLine(points, series.StepMode));
        }

        RecordDiagnostics(context.Chart, sourceCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Draws a StreamGraphSeries as one filled shape mirrored about the plot area's vertical centre
    /// line. It must pass both the general CanUseFastPath gate and the line gate before points are
    /// built. The line points are collapsed to one point per x and then mirrored by
    /// CreateStreamShape into an upper and a lower edge.
    /// </summary>
    public static bool DrawStreamGraphSeries(in SeriesRenderContext context, StreamGraphSeries series)
    {
        if (!CanUseFastPath(in context, series) ||
            !CanUseFastLinePath(in context, series) ||
            !TryBuildSeriesLinePoints(in context, series, out var points, out int sourceCount))
        {
            return false;
        }

        if (points.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        // Fill opacity is applied through SolidBrushCache. The outline pen is null, so there is no
        // stroke at all, when StrokeThickness is zero or less.
        IBrush fill = SolidBrushCache.GetBrushWithOpacity(context.FillBrush, series.FillOpacity);
        Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;
        // Collapses into the chart's secondaryPoints buffer. That buffer must be a different list
        // from seriesPoints, which holds the source points, because CollapseDuplicateX clears its
        // result list before it reads the input.
        IReadOnlyList<Point> collapsed = CollapseDuplicateX(points, context.Chart.secondaryPoints);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(fill, pen, CreateStreamShape(collapsed, context.PlotArea));
        }

        // Diagnostics report the point count before duplicate x values were collapsed.
        RecordDiagnostics(context.Chart, sourceCount, points.Count, 1);
        return true;
    }

    /// <summary>
    /// Draws a dense BarSeries as at most two geometries, one for each of the two rectangle lists
    /// that TryBuildRangeRects fills (named positive and negative here), both with FillBrush and
    /// the same pen. Each category slot is split into VisibleRowCount sub-slots and this series
    /// takes sub-slot seriesIndex, so series drawn side by side do not overlap. Returns false
    /// without drawing if CanUseFastBarPath fails, ItemsSource is not a list or its first item is
    /// not numeric.
    /// </summary>
    public static bool DrawBarSeries(in SeriesRenderContext context, BarSeries series, int seriesIndex)
    {
        if (!CanUseFastBarPath(in context, series) ||
            series.ItemsSource is not IList items ||
            !ChartPointMath.HasNumericFirstItem(items))
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        double categoryCount = context.GetEffectiveCategoryCount(items.Count);
        if (categoryCount <= 0.0)
        {
            return false;
        }

        double categoryWidth = plotArea.Width / categoryCount;
        // VisibleRowCount is the number of sub-slots per category; a value of zero or below falls
        // back to one.
        int barCount = context.Chart.VisibleRowCount > 0 ? context.Chart.VisibleRowCount : 1;
        // Example: categoryWidth 0.5 px, BarWidth 0.8 and two sub-slots give barWidth 0.2 px per
        // series.
        double barWidth = categoryWidth * series.BarWidth / barCount;
        // Layout uses the nominal barWidth; only the width actually drawn passes through
        // NormalizeBarWidth.
        double drawnWidth = BarSeries.NormalizeBarWidth(barWidth);
        double barShift = seriesIndex * barWidth;
        // Centres the whole set of sub-slots in the category, then shifts to this series'
        // sub-slot. Continuing the example, (0.5 - 0.4) / 2 = 0.05, and seriesIndex 1 adds 0.2 for
        // an offset of 0.25 px.
        double barOffset = (categoryWidth - barWidth * barCount) / 2.0 + barShift;
        var chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;
        List<Rect> positiveRects = context.Chart.segmentBounds;
        List<Rect> negativeRects = context.Chart.columnBounds;
        // The baseline is zero clamped into the axis range: an axis of 10..50 puts it at 10 and an
        // axis of -50..-10 puts it at -10, so bars always start at a visible level.
        double baselineValue = Math.Max(axisMin, Math.Min(axisMax, 0.0));
        // Pixel y of the baseline, measured up from the plot bottom by the normalized fraction of
        // the plot height.
        double baselineY = plotArea.Bottom - chart.ValueToNormalizedPosition(baselineValue, axisMin, axisMax) * plotArea.Height;
        // Fails when the items cannot be read as numbers; nothing has been drawn yet at this
        // point.
        if (!ChartPointMath.TryBuildRangeRects(items, positiveRects, negativeRects, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, axisMin, axisMax, baselineValue, baselineY, barOffset, drawnWidth, 1.0, CreateValueNormalizer(chart, axisMin, axisMax)))
        {
            return false;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

        // A plain clip to the plot area with no animation, since CanUseFastBarPath already
        // requires AnimationProgress of 1.
        using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
        {
            if (positiveRects.Count > 0)
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(positiveRects));
            }

            if (negativeRects.Count > 0)
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(negativeRects));
            }
        }

        // Counts only the geometries actually drawn, from 0 to 2.
        int geometryCount = 0;
        if (positiveRects.Count > 0) geometryCount++;
        if (negativeRects.Count > 0) geometryCount++;
        RecordDiagnostics(context.Chart, items.Count, positiveRects.Count + negativeRects.Count, geometryCount);
        return true;
    }

    /// <summary>
    /// Draws an overplotted ScatterSeries by grouping markers per pixel cell and drawing one marker
    /// per occupied cell. Any labelled, interactive, highlighted, selectable, cached or
    /// per-point-brushed configuration returns false up front. The grouping is only used when
    /// IsOverplottedForRect judges the markers too dense for the plot area.
    /// </summary>
    public static bool DrawScatterSeries(in SeriesRenderContext context, ScatterSeries series)
    {
        if (!series.ShowMarkers ||
            context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            context.Chart.IsSelectionHighlightable() ||
            context.Chart.HasSeriesPointerInteractions(series) ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            series.ItemsSource is not IList items ||
            !ChartPointMath.HasNumericFirstItem(items))
        {
            return false;
        }

        int itemCount = items.Count;
        // The double category count is clamped to 0..int.MaxValue before the int cast, because a
        // double outside that range does not convert to a usable count. Both the density test and
        // TryGroupMarkerPoints must succeed, or false is returned.
        if (!ChartPointMath.IsOverplottedForRect((int)Math.Min(int.MaxValue, Math.Max(0.0, context.GetEffectiveCategoryCount(itemCount))), context.PlotArea, series.MarkerSize) ||
            !TryGroupMarkerPoints(in context, series, series.MarkerSize, out List<PointInfo>? points))
        {
            return false;
        }

        // Every point was grouped away or filtered out: report success with one primitive and draw
        // nothing.
        if (points.Count == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        // Series-level Fill and Stroke override the context brush. The stroke falls back to the
        // context fill brush, not the context stroke brush.
        IBrush fill = series.Fill ?? context.FillBrush;
        IBrush stroke = series.Stroke ?? context.FillBrush;
        // The chart's marker padding widens the animated clip; the zoom argument is passed as true
        // on this path.
        double clipPadding = context.Chart.GetSeriesMarkerPadding(series);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, true, clipPadding))
        {
            // TryDrawSimpleMarkers draws circles and squares straight onto the drawing context.
            // When it returns false (another shape, or a size that is not positive and finite)
            // every point goes through the chart's general DrawSeriesMarker instead.
            if (!TryDrawSimpleMarkers(in context, series, points, fill, stroke, series.MarkerSize, dashStyle, series.MarkerShape))
            {
                foreach (PointInfo point in points)
                {
                    context.Chart.DrawSeriesMarker(context.DrawingContext, new Point(point.X, point.Y), series, fill, stroke, null, null, dashStyle, null);
                }
            }
        }

        // One geometry per marker is reported, since each marker is a separate draw call.
        RecordDiagnostics(context.Chart, itemCount, points.Count, points.Count);
        return true;
    }

    /// <summary>
    /// Draws an overplotted BubbleSeries with every bubble at the same size, so a SizePath, hover
    /// or selection state, cached points, labels, interactions or a per-point brush all return
    /// false. Points are grouped per pixel through TryGroupMarkerPoints. When that cannot read the
    /// items as numbers, GroupPointsByPixel works from the series' category/value data points
    /// instead.
    /// </summary>
    public static bool BrushFactory(in SeriesRenderContext context, BubbleSeries series)
    {
        if (!string.IsNullOrEmpty(series.SizePath) ||
            context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            !series.ShowMarkers ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            context.Chart.HasSeriesPointerInteractions(series) ||
            !string.IsNullOrEmpty(series.PointBrushPath))
        {
            return false;
        }

        // An ItemsSource that is not a list counts as zero items for the density test.
        int itemCount = series.ItemsSource is IList list ? list.Count : 0;
        if (!ChartPointMath.IsOverplottedForRect((int)Math.Min(int.MaxValue, Math.Max(0.0, context.GetEffectiveCategoryCount(itemCount))), context.PlotArea, series.MinBubbleSize))
        {
            return false;
        }

        CartesianChart chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;
        if (!TryGroupMarkerPoints(in context, series, series.MinBubbleSize, out List<PointInfo> points))
        {
            // Fallback grouping from the series' data points, resolved through CategoryMap and the
            // visible x window, with the same cell size and a 0.5 offset.
            points = ChartPointMath.GroupPointsByPixel(series.GetDataPointsWithItems(), context.PlotArea, context.CategoryMap, axisMin, axisMax, context.MinX, context.MaxX, series.MinBubbleSize, 0.5, CreateValueNormalizer(chart, axisMin, axisMax));
        }

        if (points.Count == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        // MinBubbleSize is the base size when it is a positive finite number; otherwise 10 px is
        // used.
        double baseSize = double.IsFinite(series.MinBubbleSize) && series.MinBubbleSize > 0
            ? series.MinBubbleSize
            : 10.0;
        // Bubbles grow with the animation: base 8 and progress 0.5 give 4 px. A progress of 0
        // gives size 0, which like a non-finite product reverts to the full base size.
        double markerSize = baseSize * series.AnimationProgress;
        if (!double.IsFinite(markerSize) || markerSize <= 0)
        {
            markerSize = baseSize;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        double clipPadding = context.Chart.GetSeriesMarkerPadding(series);

        using (ChartBase.PushAnimatedClip(context.DrawingContext, context.PlotArea, series.AnimationProgress, true, clipPadding))
        {
            if (!TryDrawSimpleMarkers(in context, series, points, context.FillBrush, series.Stroke ?? context.FillBrush, markerSize, dashStyle, series.MarkerShape))
            {
                foreach (PointInfo point in points)
                {
                    context.Chart.DrawSeriesMarker(context.DrawingContext, new Point(point.X, point.Y), series, context.FillBrush, series.Stroke ?? context.FillBrush, markerSize, point.Series, dashStyle, series.MarkerShape);
                }
            }
        }

        RecordDiagnostics(context.Chart, itemCount, points.Count, points.Count);
        return true;
    }

    /// <summary>
    /// Same grouping flow as BrushFactory for a DotPlotSeries, with DotSize as the cell and marker
    /// size. Connector lines, labels, interactions, hover state, cached points or a per-point brush
    /// return false, as do data too sparse to be overplotted.
    /// </summary>
    public static bool DrawDotPlotSeries(in SeriesRenderContext context, DotPlotSeries series)
    {
        if (context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            !series.ShowMarkers ||
            series.ShowConnectorLines ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            context.Chart.HasSeriesPointerInteractions(series) ||
            !string.IsNullOrEmpty(series.PointBrushPath))
        {
            return false;
        }

        int itemCount = series.ItemsSource is IList list ? list.Count : 0;
        if (!ChartPointMath.IsOverplottedForRect((int)Math.Min(int.MaxValue, Math.Max(0.0, context.GetEffectiveCategoryCount(itemCount))), context.PlotArea, series.DotSize))
        {
            return false;
        }

        CartesianChart chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;
        if (!TryGroupMarkerPoints(in context, series, series.DotSize, out List<PointInfo> points))
        {
            points = ChartPointMath.GroupPointsByPixel(series.GetDataPointsWithItems(), context.PlotArea, context.CategoryMap, axisMin, axisMax, context.MinX, context.MaxX, series.DotSize, 0.5, CreateValueNormalizer(chart, axisMin, axisMax));
        }

        if (points.Count == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        if (!TryDrawSimpleMarkers(in context, series, points, context.FillBrush, series.Stroke ?? context.FillBrush, series.DotSize, dashStyle, series.MarkerShape))
        {
            foreach (PointInfo point in points)
            {
                context.Chart.DrawSeriesMarker(context.DrawingContext, new Point(point.X, point.Y), series, context.FillBrush, series.Stroke ?? context.FillBrush, series.DotSize, point.Series, dashStyle, series.MarkerShape);
            }
        }

        RecordDiagnostics(context.Chart, itemCount, points.Count, points.Count);
        return true;
    }

    /// <summary>
    /// Draws a dense vertical LollipopSeries as one geometry of stem rectangles and, when
    /// ShowMarkers is set, one marker per pixel group. Horizontal orientation, interactive or
    /// labelled settings, non-numeric items and 1000 categories or fewer return false.
    /// </summary>
    public static bool DrawLollipopSeries(in SeriesRenderContext context, LollipopSeries series)
    {
        if (series.Orientation != Avalonia.Layout.Orientation.Vertical ||
            context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            context.Chart.HasSeriesPointerInteractions(series) ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            series.ItemsSource is not IList items ||
            !ChartPointMath.HasNumericFirstItem(items))
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        double categoryCount = context.GetEffectiveCategoryCount(items.Count);
        if (categoryCount <= 1000.0)
        {
            return false;
        }

        double categoryWidth = plotArea.Width / categoryCount;
        // Stems are at least 1 px wide and centred in their slot. Example: categoryWidth 0.4 and
        // StemThickness 2 give an offset of (0.4 - 2) / 2 = -0.8, so the stem overhangs its slot
        // equally on both sides.
        double stemWidth = Math.Max(1.0, series.StemThickness);
        double stemOffset = (categoryWidth - stemWidth) / 2.0;
        List<Rect> stems = context.Chart.segmentBounds;
        CartesianChart chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;

        // Builds the stems into the chart's segmentBounds list; on failure nothing has been drawn
        // yet and false is returned.
        if (!ChartPointMath.TryBuildBarRects(items, stems, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, axisMin, axisMax, stemOffset, stemWidth, 1.0, CreateValueNormalizer(chart, axisMin, axisMax)))
        {
            return false;
        }

        int markerCount = 0;
        using (ChartBase.PushAnimatedClip(context.DrawingContext, plotArea, series.AnimationProgress, true, 0.0))
        {
            IBrush stemBrush = series.StemBrush ?? context.FillBrush;
            var stemGeometry = CreateRectangles(stems);
            // Stems are filled without a pen. StemBrush overrides FillBrush.
            context.DrawingContext.DrawGeometry(stemBrush, null, stemGeometry);

            if (series.ShowMarkers)
            {
                // Marker grouping writes to the chart's renderItems list, a different buffer from
                // the segmentBounds that hold the stems.
                if (!TryGroupMarkerPoints(in context, series, series.MarkerSize, out List<PointInfo> markers))
                {
                    markers = ChartPointMath.GroupPointsByPixel(series.GetDataPointsWithItems(), context.PlotArea, context.CategoryMap, axisMin, axisMax, context.MinX, context.MaxX, series.MarkerSize, 0.5, CreateValueNormalizer(chart, axisMin, axisMax));
                }
                DashStyle dashStyle = series.StrokeDashStyle;
                if (!TryDrawSimpleMarkers(in context, series, markers, context.FillBrush, series.Stroke ?? context.FillBrush, series.MarkerSize, dashStyle, series.MarkerShape))
                {
                    foreach (PointInfo marker in markers)
                    {
                        context.Chart.DrawSeriesMarker(context.DrawingContext, new Point(marker.X, marker.Y), series, context.FillBrush, series.Stroke ?? context.FillBrush, series.MarkerSize, marker.Series, dashStyle, series.MarkerShape);
                    }
                }
                markerCount = markers.Count;
            }
        }

        // The rendered count is stems plus markers; the geometry count is one for the stem
        // geometry plus one per marker.
        RecordDiagnostics(context.Chart, items.Count, stems.Count + markerCount, 1 + markerCount);
        return true;
    }

    /// <summary>
    /// Draws a dense VarianceSeries as bars measured from series.Baseline, plus a baseline line.
    /// The rectangles in the two lists TryBuildRangeRects fills are drawn with PositiveBrush and
    /// NegativeBrush respectively. Every gate, including a finished animation and no markers,
    /// labels or interactions, sits in one combined condition. Failing it, or having 1000
    /// categories or fewer, falls through to the final return false.
    /// </summary>
    public static bool DrawVarianceSeries(in SeriesRenderContext context, VarianceSeries series)
    {
        if (!context.Chart.HasHoveredOrSelectedPoint(series) &&
            !series.HasCachedPoints &&
            !(series.AnimationProgress < 1.0) &&
            !series.ShowMarkers &&
            !series.ShowLabels &&
            !series.IsHighlightEnabled &&
            !series.IsSelectionEnabled &&
            !context.Chart.HasSeriesPointerInteractions(series) &&
            string.IsNullOrEmpty(series.PointBrushPath) &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            Rect plotArea = context.PlotArea;
            double categoryCount = context.GetEffectiveCategoryCount(items.Count);
            if (categoryCount > 1000.0)
            {
                double categoryWidth = plotArea.Width / categoryCount;
                // Each bar takes BarWidth of its slot and is centred in it: categoryWidth 0.5 and
                // BarWidth 0.6 give barWidth 0.3 and offset 0.1. The drawn width is then raised to
                // at least 1 px.
                double barWidth = categoryWidth * series.BarWidth;
                double drawnWidth = Math.Max(1.0, barWidth);
                double barOffset = (categoryWidth - barWidth) / 2.0;
                double baselineValue = series.Baseline;
                CartesianChart chart = context.Chart;
                double axisMin = context.AxisMin;
                double axisMax = context.AxisMax;
                // Unlike DrawBarSeries, the baseline here is not clamped to the axis range, so it
                // can lie outside the plot area, where the clip below hides it.
                double baselineY = plotArea.Bottom - chart.ValueToNormalizedPosition(baselineValue, axisMin, axisMax) * plotArea.Height;
                List<Rect> positiveRects = context.Chart.segmentBounds;
                List<Rect> negativeRects = context.Chart.columnBounds;

                if (!ChartPointMath.TryBuildRangeRects(items, positiveRects, negativeRects, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, axisMin, axisMax, baselineValue, baselineY, barOffset, drawnWidth, 1.0, CreateValueNormalizer(chart, axisMin, axisMax)))
                {
                    return false;
                }

                DashStyle dashStyle = series.StrokeDashStyle;
                Pen? pen = series.StrokeThickness > 0 ? PenCache.GetPen(series.Stroke ?? context.StrokeBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;
                // The built-in colours are used only when the series has no brush of its own.
                IBrush positiveBrush = series.PositiveBrush ?? SolidBrushCache.GetSolidBrush(VariancePositiveColor, 1.0);
                IBrush negativeBrush = series.NegativeBrush ?? SolidBrushCache.GetSolidBrush(VarianceNegativeColor, 1.0);

                // Starts at one because the baseline line is drawn every time this branch is
                // reached.
                int geometryCount = 1;
                using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
                {

                    if (positiveRects.Count > 0)
                    {
                        context.DrawingContext.DrawGeometry(positiveBrush, pen, CreateRectangles(positiveRects));
                        geometryCount++;
                    }

                    if (negativeRects.Count > 0)
                    {
                        context.DrawingContext.DrawGeometry(negativeBrush, pen, CreateRectangles(negativeRects));
                        geometryCount++;
                    }

                    // The baseline pen is fixed: 1 px DimGray, flat caps, miter joins, no dash. It
                    // spans the full plot width at baselineY.
                    Pen baselinePen = PenCache.GetPen(Brushes.DimGray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
                    context.DrawingContext.DrawLine(baselinePen, new Point(plotArea.Left, baselineY), new Point(plotArea.Right, baselineY));
                }

                RecordDiagnostics(context.Chart, items.Count, positiveRects.Count + negativeRects.Count, geometryCount);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws a dense WaterfallSeries by merging runs of adjacent categories into one rectangle
    /// each. Every item is a change added to a running total. A group's rectangle spans the lowest
    /// to the highest running total reached inside it, and it counts as an increase when the group
    /// ends at or above where it started. Optional connectors join each group's end level to the
    /// next group's start. A TotalCategory, non-numeric items or 1000 categories or fewer return
    /// false.
    /// </summary>
    public static bool DrawWaterfallSeries(in SeriesRenderContext context, WaterfallSeries series)
    {
        if (CanUseFastPath(in context, series) &&
            string.IsNullOrEmpty(series.TotalCategory) &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            Rect plotArea = context.PlotArea;
            double categoryCount = context.GetEffectiveCategoryCount(items.Count);
            if (categoryCount <= 1000.0)
            {
                return false;
            }

            double categoryWidth = plotArea.Width / categoryCount;
            // Guards against a plot with no width, where the step computation below would divide
            // by zero.
            if (categoryWidth <= 0)
            {
                return false;
            }

            double barWidth = categoryWidth * series.BarWidth;
            double drawnWidth = Math.Max(1.0, barWidth);
            double barOffset = (categoryWidth - barWidth) / 2.0;
            // Aims at roughly one group per pixel: categoryWidth 0.25 px gives step 4, so each
            // rectangle covers four categories. Widths above 0.5 px give 0 or 1, which is raised
            // to 2, so this path always merges at least two categories.
            int step = (int)(1.0 / categoryWidth);

            if (step < 2)
            {
                step = 2;
            }

            // MinX is clamped to zero and the int cast then floors it. lastIndex reaches MinX plus
            // the number of categories across the plot width (plotArea.Width / categoryWidth
            // equals categoryCount), capped at the last item.
            int firstIndex = (int)Math.Max(0.0, context.MinX);
            int lastIndex = Math.Min(items.Count - 1, (int)(context.MinX + plotArea.Width / categoryWidth));

            if (firstIndex > lastIndex)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            // Items before the visible window still move the cumulative level, so they are summed
            // first. A single unreadable value abandons the fast path before anything is drawn.
            double runningTotal = 0.0;
            for (int index = 0; index < firstIndex; index++)
            {
                if (!ChartPointMath.TryGetNumber(items, index, out double value))
                {
                    return false;
                }

                runningTotal += value;
            }

            // Increase and decrease rectangles reuse the chart's segmentBounds and columnBounds
            // buffers, emptied here.
            List<Rect> increaseRects = context.Chart.segmentBounds;
            List<Rect> decreaseRects = context.Chart.columnBounds;
            increaseRects.Clear();
            decreaseRects.Clear();

            // Connector geometry is created only when ShowConnectorLines is set. The
            // null-conditional Open and the connectorContext null check keep the loop below the
            // same either way.
            StreamGeometry? connectors = series.ShowConnectorLines
                ? new StreamGeometry()
                : null;

            int connectorCount = 0;
            int groupCount = 0;
            double lastX = double.NaN;
            double lastY = double.NaN;

            using (StreamGeometryContext? connectorContext = connectors?.Open())
            {
                for (int groupStart = firstIndex; groupStart <= lastIndex; groupStart += step)
                {
                    // The last group may hold fewer than step categories.
                    int groupEnd = Math.Min(lastIndex, groupStart + step - 1);
                    // startTotal is the level before this group. min and max start there too, so
                    // the group's extent always includes its starting level.
                    double startTotal = runningTotal;
                    double minTotal = runningTotal;
                    double maxTotal = runningTotal;

                    for (int index = groupStart; index <= groupEnd; index++)
                    {
                        if (!ChartPointMath.TryGetNumber(items, index, out double value))
                        {
                            return false;
                        }

                        // Example: a start of 100 with changes +20, -50 and +10 gives totals 120,
                        // 70 and 80. So min is 70, max is 120 and the end is 80, and the rectangle
                        // spans 70..120. Ending below 100 makes it a decrease.
                        runningTotal += value;
                        if (runningTotal < minTotal)
                        {
                            minTotal = runningTotal;
                        }

                        if (runningTotal > maxTotal)
                        {
                            maxTotal = runningTotal;
                        }
                    }

                    // Each NormalizeValue call builds a new AxisNormalizer, four per group.
                    double startY = NormalizeValue(in context, startTotal);
                    double endY = NormalizeValue(in context, runningTotal);
                    double maxY = NormalizeValue(in context, maxTotal);
                    double minY = NormalizeValue(in context, minTotal);
                    double left = plotArea.Left + (groupStart - context.MinX) * categoryWidth + barOffset;
                    // Runs from the first category's bar offset to the end of the last category's
                    // bar: (groupEnd - groupStart) slots plus one drawn bar width, at least 1 px.
                    double width = Math.Max(1.0, (groupEnd - groupStart) * categoryWidth + drawnWidth);
                    if (!AreFinite(startY, endY, maxY, minY, left, width))
                    {
                        return false;
                    }

                    // Screen y grows downward, so the larger total has the smaller y. Taking the
                    // minimum gives the top edge, and a flat group still gets a 1 px tall
                    // rectangle.
                    double top = Math.Min(maxY, minY);
                    double height = Math.Max(1.0, Math.Abs(minY - maxY));
                    Rect rect = new Rect(left, top, width, height);

                    // A group with no net change counts as an increase.
                    if (runningTotal >= startTotal)
                    {
                        increaseRects.Add(rect);
                    }
                    else
                    {
                        decreaseRects.Add(rect);
                    }

                    // No connector before the first group. After that, a line runs from the
                    // previous group's right edge at its end level to this group's left edge at
                    // its start level. Because startTotal equals the previous group's final total,
                    // both ends share the same y and the connector is horizontal.
                    if (connectorContext != null && groupCount > 0 && AreFinite(lastX, lastY, left, startY))
                    {
                        CartesianChart.AppendLineFigure(connectorContext, new Point(lastX, lastY), new Point(left, startY));
                        connectorCount++;
                    }

                    lastX = left + width;
                    lastY = endY;
                    groupCount++;
                }
            }

            if (groupCount == 0)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            DashStyle dashStyle = series.StrokeDashStyle;
            // The outline defaults to black when the series has no Stroke of its own; zero
            // thickness means no outline.
            Pen? pen = series.StrokeThickness > 0.0
                ? PenCache.GetPen(series.Stroke ?? Brushes.Black, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin)
                : null;
            IBrush increaseBrush = series.PositiveBrush ?? SolidBrushCache.GetSolidBrush(WaterfallIncreaseColor, 1.0);
            IBrush decreaseBrush = series.NegativeBrush ?? SolidBrushCache.GetSolidBrush(WaterfallDecreaseColor, 1.0);

            int geometryCount = 0;
            using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
            {
                if (increaseRects.Count > 0)
                {
                    context.DrawingContext.DrawGeometry(increaseBrush, pen, CreateRectangles(increaseRects));
                    geometryCount++;
                }

                if (decreaseRects.Count > 0)
                {
                    context.DrawingContext.DrawGeometry(decreaseBrush, pen, CreateRectangles(decreaseRects));
                    geometryCount++;
                }

                if (connectors != null && connectorCount > 0)
                {
                    // Connectors use a fixed 1 px gray pen that keeps the series' dash style, caps
                    // and joins.
                    Pen connectorPen = PenCache.GetPen(Brushes.Gray, 1.0, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
                    context.DrawingContext.DrawGeometry(null, connectorPen, connectors);
                    geometryCount++;
                }
            }

            RecordDiagnostics(context.Chart, items.Count, increaseRects.Count + decreaseRects.Count, geometryCount);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws one layer of a dense stacked bar group. For each category, the layer runs from the sum
    /// of the earlier layers' values to that sum plus its own value. Categories are merged step at
    /// a time into one rectangle per group covering all those spans. Only non-negative values are
    /// accepted: a negative or unreadable value in this layer or any layer below clears the buffer
    /// and returns false. Layers above stackIndex are never read.
    /// </summary>
    public static bool DrawStackedBarGroup(in SeriesRenderContext context, StackedBarSeries series, IReadOnlyList<StackedBarSeries> stack, int stackIndex, double categoryWidth, double barWidth)
    {
        if (CanUseFastPath(in context, series) &&
            series.BarCornerRadius == default &&
            stackIndex >= 0 &&
            !(categoryWidth <= 0) &&
            !(barWidth <= 0) &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            if (context.GetEffectiveCategoryCount(items.Count) <= 1000.0)
            {
                return false;
            }

            // Collects this layer and every layer below it. Each must be a numeric list of the
            // same length as this one, because all are read at the same category position.
            IList[] stackItems = new IList[stackIndex + 1];
            for (int seriesIndex = 0; seriesIndex <= stackIndex; seriesIndex++)
            {
                if (stack[seriesIndex].ItemsSource is not IList other ||
                    other.Count != items.Count ||
                    !ChartPointMath.HasNumericFirstItem(other))
                {
                    return false;
                }

                stackItems[seriesIndex] = other;
            }

            Rect plotArea = context.PlotArea;
            double drawnWidth = Math.Max(1.0, barWidth);
            double barOffset = (categoryWidth - barWidth) / 2.0;
            int step = (int)(1.0 / categoryWidth);

            if (step < 2)
            {
                step = 2;
            }

            int firstIndex = (int)Math.Max(0.0, context.MinX);
            int lastIndex = Math.Min(items.Count - 1, (int)(context.MinX + plotArea.Width / categoryWidth));

            if (firstIndex > lastIndex)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            List<Rect> rects = context.Chart.segmentBounds;
            rects.Clear();

            for (int groupStart = firstIndex; groupStart <= lastIndex; groupStart += step)
            {
                int groupEnd = Math.Min(lastIndex, groupStart + step - 1);
                double top = double.PositiveInfinity;
                double bottom = double.NegativeInfinity;
                bool hasValue = false;
                for (int index = groupStart; index <= groupEnd; index++)
                {
                    // Example: layers below holding 3 and 4 and this layer holding 5 give a bar
                    // from value 7 to value 12.
                    double below = 0;
                    for (int seriesIndex = 0; seriesIndex < stackIndex; seriesIndex++)
                    {
                        if (!ChartPointMath.TryGetNumber(stackItems[seriesIndex], index, out double stackedValue) ||
                            stackedValue < 0)
                        {
                            // Clearing before returning leaves segmentBounds empty rather than
                            // partly filled.
                            rects.Clear();
                            return false;
                        }

                        below += stackedValue;
                    }

                    if (!ChartPointMath.TryGetNumber(items, index, out double value) ||
                        value < 0)
                    {
                        rects.Clear();
                        return false;
                    }

                    double startY = NormalizeValue(in context, below);
                    double endY = NormalizeValue(in context, below + value);
                    if (!double.IsFinite(startY) || !double.IsFinite(endY))
                    {
                        rects.Clear();
                        return false;
                    }

                    // Group extents are the union of the per-category spans, tracked in screen y.
                    top = Math.Min(top, Math.Min(startY, endY));
                    bottom = Math.Max(bottom, Math.Max(startY, endY));
                    hasValue = true;
                }

                // Only groups that read at least one category produce a rectangle; otherwise top
                // and bottom would still be the starting infinities.
                if (hasValue)
                {
                    double left = plotArea.Left + (groupStart - context.MinX) * categoryWidth + barOffset;
                    double width = Math.Max(1.0, (groupEnd - groupStart) * categoryWidth + drawnWidth);
                    double height = Math.Max(1.0, bottom - top);
                    if (!AreFinite(left, width, top, height))
                    {
                        rects.Clear();
                        return false;
                    }

                    rects.Add(new Rect(
                        left,
                        top,
                        width,
                        height));
                }
            }

            if (rects.Count == 0)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            DashStyle dashStyle = series.StrokeDashStyle;
            Pen? pen = series.StrokeThickness > 0.0
                ? PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin)
                : null;

            using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(rects));
            }

            RecordDiagnostics(context.Chart, items.Count, rects.Count, 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws bars for a stacked series from its own values against a fixed zero baseline, using the
    /// two lists TryBuildRangeRects fills. Both lists share FillBrush and one pen, and the values
    /// of the layers below are not added.
    /// </summary>
    private static bool DrawStackedBarRects(in SeriesRenderContext context, StackedBarSeries series, IList items, double categoryWidth, double barWidth)
    {
        Rect plotArea = context.PlotArea;
        double drawnWidth = Math.Max(1.0, barWidth);
        double barOffset = (categoryWidth - barWidth) / 2.0;
        double baselineValue = 0.0;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;
        CartesianChart chart = context.Chart;
        // The zero baseline is converted to pixels without clamping it into the axis range.
        double baselineY = plotArea.Bottom - chart.ValueToNormalizedPosition(baselineValue, axisMin, axisMax) * plotArea.Height;
        List<Rect> positiveRects = chart.segmentBounds;
        List<Rect> negativeRects = chart.columnBounds;

        if (!ChartPointMath.TryBuildRangeRects(items, positiveRects, negativeRects, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, axisMin, axisMax, baselineValue, baselineY, barOffset, drawnWidth, 1.0, CreateValueNormalizer(chart, axisMin, axisMax)))
        {
            return false;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

        using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
        {
            if (positiveRects.Count > 0)
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(positiveRects));
            }

            if (negativeRects.Count > 0)
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(negativeRects));
            }
        }

        int geometryCount = 0;
        if (positiveRects.Count > 0) geometryCount++;
        if (negativeRects.Count > 0) geometryCount++;

        RecordDiagnostics(chart, items.Count, positiveRects.Count + negativeRects.Count, geometryCount);
        return true;
    }

    /// <summary>
    /// Handles a 100% stacked bar series that is the only visible member of its StackGroup. A
    /// single layer's share of each category is then its whole value, so every visible category
    /// fills the full plot height. Once all visible values are confirmed positive, the whole plot
    /// area is drawn as one rectangle. A second visible member, 1000 categories or fewer, or a
    /// zero, negative or unreadable visible value returns false.
    /// </summary>
    public static bool DrawStacked100PercentBarSeries(in SeriesRenderContext context, Stacked100PercentBarSeries series)
    {
        if (CanUseFastPath(in context, series) &&
            series.BarCornerRadius == default &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            int stackCount = 0;
            // Counts visible 100% bar series that share this StackGroup; finding more than one
            // returns false at once.
            foreach (CartesianSeries candidate in context.Chart.Series)
            {
                if (candidate is Stacked100PercentBarSeries other &&
                    other.IsVisible &&
                    other.StackGroup == series.StackGroup)
                {
                    stackCount++;
                    if (stackCount > 1)
                    {
                        return false;
                    }
                }
            }

            double categoryCount = context.GetEffectiveCategoryCount(items.Count);
            if (categoryCount <= 1000.0)
            {
                return false;
            }

            int firstIndex = (int)Math.Max(0.0, context.MinX);
            // The visible window is categoryCount categories starting at MinX. MinX 10.5 and
            // categoryCount 2000 give indices 10 to floor(2009.5) = 2009, capped at the last item.
            int lastIndex = Math.Min(items.Count - 1, (int)Math.Floor(context.MinX + categoryCount - 1.0));

            if (firstIndex > lastIndex)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            // Zero is rejected as well as negatives, because a zero share would leave that
            // category empty rather than full.
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (!ChartPointMath.TryGetNumber(items, index, out double value) ||
                    value <= 0)
                {
                    return false;
                }
            }

            DashStyle dashStyle = series.StrokeDashStyle;
            Pen? pen = series.StrokeThickness > 0.0
                ? PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin)
                : null;

            using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(context.PlotArea))
            {
                // The plot area itself is the rectangle, filled with FillBrush and clipped to the
                // same bounds.
                context.DrawingContext.DrawRectangle(context.FillBrush, pen, context.PlotArea);
            }

            RecordDiagnostics(context.Chart, items.Count, 1, 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws one layer of a dense 100% stacked bar group. For each category all layers are summed,
    /// and this layer takes the slice from (earlier layers / total) to (earlier layers + own) /
    /// total of the plot height. That slice is measured directly in pixels, not through the axis.
    /// Categories are merged into groups of step as in DrawStackedBarGroup. A one-layer stack goes
    /// to DrawStacked100PercentBarSeries.
    /// </summary>
    public static bool DrawStacked100PercentBarGroup(in SeriesRenderContext context, Stacked100PercentBarSeries series, IReadOnlyList<Stacked100PercentBarSeries> stack, int stackIndex, double categoryWidth, double barWidth)
    {
        if (CanUseFastPath(in context, series) &&
            series.BarCornerRadius == default &&
            stackIndex >= 0 &&
            !(categoryWidth <= 0) &&
            !(barWidth <= 0) &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            if (context.GetEffectiveCategoryCount(items.Count) <= 1000.0)
            {
                return false;
            }

            if (stack.Count == 1)
            {
                return DrawStacked100PercentBarSeries(in context, series);
            }

            // Unlike DrawStackedBarGroup, every layer is read, including those above this one,
            // because the total depends on all of them.
            IList[] stackItems = new IList[stack.Count];
            for (int seriesIndex = 0; seriesIndex < stack.Count; seriesIndex++)
            {
                if (stack[seriesIndex].ItemsSource is not IList other ||
                    other.Count != items.Count ||
                    !ChartPointMath.HasNumericFirstItem(other))
                {
                    return false;
                }

                stackItems[seriesIndex] = other;
            }

            Rect plotArea = context.PlotArea;
            double drawnWidth = Math.Max(1.0, barWidth);
            double barOffset = (categoryWidth - barWidth) / 2.0;
            int step = (int)(1.0 / categoryWidth);

            if (step < 2)
            {
                step = 2;
            }

            int firstIndex = (int)Math.Max(0.0, context.MinX);
            int lastIndex = Math.Min(items.Count - 1, (int)(context.MinX + plotArea.Width / categoryWidth));

            if (firstIndex > lastIndex)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            List<Rect> rects = context.Chart.segmentBounds;
            rects.Clear();

            for (int groupStart = firstIndex; groupStart <= lastIndex; groupStart += step)
            {
                int groupEnd = Math.Min(lastIndex, groupStart + step - 1);
                double top = double.PositiveInfinity;
                double bottom = double.NegativeInfinity;
                bool hasValue = false;

                for (int index = groupStart; index <= groupEnd; index++)
                {
                    // Per category: total over all layers, the sum of the layers below this one,
                    // and this layer's own value.
                    double total = 0;
                    double below = 0;
                    double own = 0;
                    for (int seriesIndex = 0; seriesIndex < stackItems.Length; seriesIndex++)
                    {
                        if (!ChartPointMath.TryGetNumber(stackItems[seriesIndex], index, out double value) ||
                            value < 0)
                        {
                            rects.Clear();
                            return false;
                        }

                        total += value;
                        if (seriesIndex < stackIndex)
                        {
                            below += value;
                        }
                        else if (seriesIndex == stackIndex)
                        {
                            own = value;
                        }
                    }

                    // A category whose layers sum to zero has no share to draw and is skipped
                    // instead of dividing by zero.
                    if (total <= 0)
                    {
                        continue;
                    }

                    // Example: layers 2, 3 and 5, stackIndex 1, a 400 px plot with its bottom at
                    // 500. The total is 10, the layers below take 2/10 of 400 = 80 px and this
                    // layer 3/10 = 120 px, so the slice runs from y 420 up to y 300.
                    double belowHeight = (below / total) * plotArea.Height;
                    double ownHeight = (own / total) * plotArea.Height;
                    double startY = plotArea.Bottom - belowHeight;
                    double endY = startY - ownHeight;
                    if (!double.IsFinite(startY) || !double.IsFinite(endY))
                    {
                        rects.Clear();
                        return false;
                    }

                    top = Math.Min(top, Math.Min(endY, startY));
                    bottom = Math.Max(bottom, Math.Max(endY, startY));
                    hasValue = true;
                }

                if (hasValue)
                {
                    double left = plotArea.Left + (groupStart - context.MinX) * categoryWidth + barOffset;
                    double width = Math.Max(1.0, (groupEnd - groupStart) * categoryWidth + drawnWidth);
                    double height = Math.Max(1.0, bottom - top);
                    if (!AreFinite(left, width, top, height))
                    {
                        rects.Clear();
                        return false;
                    }

                    rects.Add(new Rect(
                        left,
                        top,
                        width,
                        height));
                }
            }

            if (rects.Count == 0)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            DashStyle dashStyle = series.StrokeDashStyle;
            Pen? pen = series.StrokeThickness > 0.0
                ? PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin)
                : null;

            using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
            {
                context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(rects));
            }

            RecordDiagnostics(context.Chart, items.Count, rects.Count, 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws one layer of a dense stacked area as a band. The band's lower edge is the sum of the
    /// layers below and its upper edge that sum plus this layer's value. Visible categories are
    /// folded into roughly pixel-wide buckets that keep the highest top and lowest bottom, and the
    /// bucket centres become the band's vertices. Negative or unreadable values return false.
    /// </summary>
    public static bool DrawStackedAreaGroup(in SeriesRenderContext context, StackedAreaSeries series, IReadOnlyList<StackedAreaSeries> stack, int stackIndex)
    {
        if (CanUseFastPath(in context, series) &&
            stackIndex >= 0 &&
            stackIndex < stack.Count &&
            series.ItemsSource is IList items &&
            ChartPointMath.HasNumericFirstItem(items))
        {
            double categoryCount = context.GetEffectiveCategoryCount(items.Count);
            if (categoryCount <= 1000.0)
            {
                return false;
            }

            // Only the layers strictly below are collected, and unlike the bar paths their lengths
            // may differ from this layer's.
            IList[] belowItems = new IList[stackIndex];
            for (int seriesIndex = 0; seriesIndex < belowItems.Length; seriesIndex++)
            {
                if (stack[seriesIndex].ItemsSource is not IList other ||
                    !ChartPointMath.HasNumericFirstItem(other))
                {
                    return false;
                }

                belowItems[seriesIndex] = other;
            }

            Rect plotArea = context.PlotArea;
            // One bucket per unit of plot width, rounded up: a width of 800.4 gives 801 buckets of
            // about 0.999 each.
            int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
            double bucketWidth = plotArea.Width / bucketCount;
            if (bucketWidth <= 0)
            {
                return false;
            }

            double categoryWidth = plotArea.Width / categoryCount;
            List<Bucket> buckets = context.Chart.pointGroups;
            // Resizes the chart's shared pointGroups list to bucketCount and zeroes every entry,
            // so no data from an earlier series survives.
            ResetBuckets(buckets, bucketCount);
            int renderedCount = 0;
            // Unpadded range: only the categories from MinX to MaxX, or all of them when MaxX is
            // not above MinX.
            GetVisibleIndexRange(items.Count, context.MinX, context.MaxX, false, out int firstIndex, out int lastIndex);

            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (!ChartPointMath.TryGetNumber(items, index, out double value) ||
                    value < 0)
                {
                    return false;
                }

                double below = 0;
                for (int seriesIndex = 0; seriesIndex < belowItems.Length; seriesIndex++)
                {
                    var other = belowItems[seriesIndex];
                    // Past the end of a shorter lower layer that layer adds nothing, rather than
                    // failing.
                    if (index < other.Count)
                    {
                        if (!ChartPointMath.TryGetNumber(other, index, out double otherValue) ||
                            otherValue < 0)
                        {
                            return false;
                        }

                        below += otherValue;
                    }
                }

                double top = below + value;
                if (!AreFinite(below, top, value))
                {
                    return false;
                }

                // Category centres sit half a slot in: index 10 with MinX 10 and categoryWidth 0.5
                // lands 0.25 px right of the plot's left edge.
                double x = plotArea.Left + (index - context.MinX + 0.5) * categoryWidth;
                double topY = NormalizeValue(in context, top);
                double bottomY = NormalizeValue(in context, below);
                if (AreFinite(x, topY, bottomY))
                {
                    // The uint cast turns a negative index into a large value, so one comparison
                    // catches both ends. An x at or past the right edge goes to the last bucket;
                    // anything else out of range goes to the first.
                    int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                    if ((uint)bucketIndex >= (uint)bucketCount)
                    {
                        bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                    }

                    // Bucket is a value type copied out of the list, so the changes below apply to
                    // the copy and must be written back with buckets[bucketIndex] = bucket.
                    Bucket bucket = buckets[bucketIndex];
                    if (!bucket.HasData)
                    {
                        bucket.HasData = true;
                        // The vertex x is the bucket's own centre, not the item's x, so the
                        // vertices are evenly spaced.
                        bucket.CenterX = plotArea.Left + (bucketIndex + 0.5) * bucketWidth;
                        bucket.ValueTopY = topY;
                        bucket.ValueBottomY = bottomY;
                    }
                    else
                    {
                        // Smaller y is higher on screen, so Min keeps the highest top and Max the
                        // lowest bottom seen in this column.
                        bucket.ValueTopY = Math.Min(bucket.ValueTopY, topY);
                        bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottomY);
                    }

                    buckets[bucketIndex] = bucket;
                    renderedCount++;
                }
            }

            // Upper and lower vertices go into two different shared buffers, both read by
            // CreateBand; they must not be the same list.
            List<Point> upperPoints = context.Chart.seriesPoints;
            var lowerPoints = context.Chart.secondaryPoints;
            upperPoints.Clear();
            lowerPoints.Clear();
            for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
            {
                Bucket bucket = buckets[bucketIndex];
                if (bucket.HasData)
                {
                    upperPoints.Add(new Point(bucket.CenterX, bucket.ValueTopY));
                    lowerPoints.Add(new Point(bucket.CenterX, bucket.ValueBottomY));
                }
            }

            // A band needs at least two columns of vertices.
            if (upperPoints.Count < 2)
            {
                context.Chart.CountRenderedPrimitive();
                return true;
            }

            IBrush fill = SolidBrushCache.GetBrushWithOpacity(context.FillBrush, series.FillOpacity);
            DashStyle dashStyle = series.StrokeDashStyle;
            Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

            using (ChartBase.PushAnimatedClip(context.DrawingContext, plotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
            {
                context.DrawingContext.DrawGeometry(fill, pen, CreateBand(upperPoints, lowerPoints));
            }

            // The rendered count is capped at the number of vertices actually drawn.
            RecordDiagnostics(context.Chart, items.Count, Math.Min(renderedCount, upperPoints.Count), 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A variant of DrawStackedAreaGroup for data points that are already resolved. The caller
    /// supplies a baseline per category index instead of this method reading the lower layers. More
    /// than 1000 data points are required. A non-finite or negative value, a non-finite baseline or
    /// sum, or kept points whose x goes backwards all return false.
    /// </summary>
    public static bool DrawStackedAreaDataPoints(in SeriesRenderContext context, StackedAreaSeries series, IReadOnlyList<CartesianDataPointWithItem> dataPoints, IReadOnlyDictionary<int, double> baselines)
    {
        if (!CanUseFastPath(in context, series) ||
            dataPoints.Count <= 1000)
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        double categoryCount = context.GetEffectiveCategoryCount(dataPoints.Count);
        if (categoryCount <= 0)
        {
            return false;
        }

        int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
        double bucketWidth = plotArea.Width / bucketCount;
        if (bucketWidth <= 0)
        {
            return false;
        }

        double categoryWidth = plotArea.Width / categoryCount;
        List<Bucket> buckets = context.Chart.pointGroups;
        ResetBuckets(buckets, bucketCount);
        int renderedCount = 0;
        double lastX = double.NegativeInfinity;

        for (int pointIndex = 0; pointIndex < dataPoints.Count; pointIndex++)
        {
            var dataPoint = dataPoints[pointIndex];
            // Unpacks category and value; the third component is not used.
            var (category, rawValue, _) = dataPoint;
            double value = rawValue;
            if (!double.IsFinite(value) || value < 0)
            {
                return false;
            }

            // Categories not found in CategoryMap get -1 and are skipped without failing.
            int categoryIndex = CartesianChart.TryGetCategoryIndex(category, context.CategoryMap, out int foundIndex) ? foundIndex : -1;
            if (categoryIndex >= 0)
            {
                // A category with no baseline entry stacks on zero.
                double below = baselines.GetValueOrDefault(categoryIndex, 0);
                if (!double.IsFinite(below))
                {
                    return false;
                }

                double top = below + value;
                if (!double.IsFinite(top))
                {
                    return false;
                }

                // With a zoom window (MaxX above MinX), categories outside it are skipped before
                // the ordering check, so off-screen points neither fail it nor move lastX.
                if (context.MaxX > context.MinX && (categoryIndex < context.MinX || categoryIndex > context.MaxX))
                {
                    continue;
                }

                double x = plotArea.Left + (categoryIndex - context.MinX + 0.5) * categoryWidth;
                // x must not go backwards across the kept points; any step back abandons the fast
                // path.
                if (x < lastX)
                {
                    return false;
                }

                lastX = x;
                double topY = NormalizeValue(in context, top);
                double bottomY = NormalizeValue(in context, below);
                if (!AreFinite(x, topY, bottomY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket.HasData = true;
                    bucket.CenterX = plotArea.Left + (bucketIndex + 0.5) * bucketWidth;
                    bucket.ValueTopY = topY;
                    bucket.ValueBottomY = bottomY;
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, topY);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottomY);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        List<Point> upperPoints = context.Chart.seriesPoints;
        List<Point> lowerPoints = context.Chart.secondaryPoints;
        upperPoints.Clear();
        lowerPoints.Clear();
        for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
        {
            Bucket bucket = buckets[bucketIndex];
            if (bucket.HasData)
            {
                upperPoints.Add(new Point(bucket.CenterX, bucket.ValueTopY));
                lowerPoints.Add(new Point(bucket.CenterX, bucket.ValueBottomY));
            }
        }

        if (upperPoints.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        IBrush fill = SolidBrushCache.GetBrushWithOpacity(context.FillBrush, series.FillOpacity);
        DashStyle dashStyle = series.StrokeDashStyle;
        Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

        using (ChartBase.PushAnimatedClip(context.DrawingContext, plotArea, series.AnimationProgress, context.Chart.IsZoomed, 0.0))
        {
            context.DrawingContext.DrawGeometry(fill, pen, CreateBand(upperPoints, lowerPoints));
        }

        // The source count is the ItemsSource length when that is a list, otherwise the data point
        // count.
        RecordDiagnostics(context.Chart, GetItemCount(series, dataPoints.Count), Math.Min(renderedCount, upperPoints.Count), 1);
        return true;
    }

    /// <summary>
    /// Entry point for pre-built range data points; DrawRangeBars runs with the indexed read
    /// disabled, so the category-mapped loop is used.
    /// </summary>
    public static bool DrawRangeBarSeries(in SeriesRenderContext context, RangeBarSeries series, IReadOnlyList<RangeDataPointWithItem> dataPoints, double categoryWidth, double barWidth)
    {
        return DrawRangeBars(in context, series, dataPoints, dataPoints.Count, categoryWidth, barWidth, false);
    }

    /// <summary>
    /// Entry point that tries to read items directly by list position first. The series' range data
    /// points are enumerated only when that indexed read is not possible.
    /// </summary>
    public static bool DrawRangeBarItems(in SeriesRenderContext context, RangeBarSeries series, double categoryWidth, double barWidth)
    {
        int itemCount = GetItemCount(series, 0);
        var dataPoints = series.GetRangeDataPointsWithItems();
        return DrawRangeBars(in context, series, dataPoints, itemCount, categoryWidth, barWidth, true);
    }

    /// <summary>
    /// Draws dense range bars as one rectangle per pixel bucket, covering all the min..max ranges
    /// whose category centre falls in that bucket. Data comes either straight from the item list by
    /// position, when allowed and TryGetIndexedItems agrees, or from data points looked up through
    /// CategoryMap. Rounded corners, no items, non-positive widths or 1000 categories or fewer
    /// return false.
    /// </summary>
    private static bool DrawRangeBars(in SeriesRenderContext context, RangeBarSeries series, IEnumerable<RangeDataPointWithItem> dataPoints, int itemCount, double categoryWidth, double barWidth, bool useIndexedItems)
    {
        if (!CanUseFastPath(in context, series) ||
            series.BarCornerRadius != default ||
            itemCount == 0 ||
            categoryWidth <= 0 ||
            barWidth <= 0)
        {
            return false;
        }

        if (context.GetEffectiveCategoryCount(itemCount) <= 1000.0)
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
        double bucketWidth = plotArea.Width / bucketCount;
        if (bucketWidth <= 0)
        {
            return false;
        }

        List<Bucket> buckets = context.Chart.pointGroups;
        ResetBuckets(buckets, bucketCount);
        int renderedCount = 0;
        bool usedIndexedItems = false;
        // One normalizer for the whole call, reused for every value below.
        var normalizer = CreateAxisNormalizer(in context);

        // On success itemCount is overwritten with the list length, which is also the count
        // reported to diagnostics later.
        if (useIndexedItems &&
            TryGetIndexedItems(in context, series, true, out var items, out int firstIndex, out int lastIndex, out itemCount))
        {
            usedIndexedItems = true;
            // The value readers are resolved from the first visible item and reused for every item
            // in the range.
            series.GetRangeCoordinates(items[firstIndex], out ValueReader minReader, out ValueReader maxReader);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                object item = items[index];
                double minValue = minReader.Read(item);
                double maxValue = maxReader.Read(item);
                if (!double.IsFinite(minValue) ||
                    !double.IsFinite(maxValue))
                {
                    // Items with a non-finite bound are skipped, not treated as failures.
                    continue;
                }

                double x = plotArea.Left + (index - context.MinX + 0.5) * categoryWidth;
                double minY = normalizer.Normalize(minValue);
                double maxY = normalizer.Normalize(maxValue);
                if (!AreFinite(x, minY, maxY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);

                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                // Either order of the two bounds is accepted; the smaller y becomes the top.
                double top = Math.Min(minY, maxY);
                double bottom = Math.Max(minY, maxY);
                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    // A new bucket is filled through an object initializer; the box-plot fields
                    // stay at their default values.
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = top,
                        ValueBottomY = bottom
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, top);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottom);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        // Runs only when the indexed read was not used. The buckets and count are reset before the
        // data points are enumerated.
        if (!usedIndexedItems)
        {
            ResetBuckets(buckets, bucketCount);
            renderedCount = 0;
            foreach (RangeDataPointWithItem dataPoint in dataPoints)
            {
                var (category, minValue, maxValue, _) = dataPoint;
                if (!double.IsFinite(minValue) ||
                    !double.IsFinite(maxValue))
                {
                    continue;
                }

                int categoryIndex = CartesianChart.TryGetCategoryIndex(category, context.CategoryMap, out int foundIndex) ? foundIndex : -1;
                // Categories missing from the map are skipped. When zoomed, the kept window is
                // widened by one category on each side of MinX..MaxX.
                if (categoryIndex < 0 ||
                    context.MaxX > context.MinX && (categoryIndex < context.MinX - 1 || categoryIndex > context.MaxX + 1))
                {
                    continue;
                }

                double x = plotArea.Left + (categoryIndex - context.MinX + 0.5) * categoryWidth;
                double minY = normalizer.Normalize(minValue);
                double maxY = normalizer.Normalize(maxValue);
                if (!AreFinite(x, minY, maxY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                double top = Math.Min(minY, maxY);
                double bottom = Math.Max(minY, maxY);
                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = top,
                        ValueBottomY = bottom
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, top);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottom);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        if (renderedCount == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        List<Rect> rects = context.Chart.segmentBounds;
        rects.Clear();
        // The bar is capped at one bucket width and then raised to at least 1 px. With buckets
        // about 1 px wide, both barWidth 0.3 and barWidth 5 draw 1 px.
        double drawnWidth = Math.Max(1.0, Math.Min(Math.Max(1.0, barWidth), bucketWidth));
        for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
        {
            Bucket bucket = buckets[bucketIndex];
            if (bucket.HasData)
            {
                rects.Add(new Rect(
                    bucket.CenterX - drawnWidth / 2,
                    bucket.ValueTopY,
                    drawnWidth,
                    Math.Max(1.0, bucket.ValueBottomY - bucket.ValueTopY)));
            }
        }

        if (rects.Count == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        Pen? pen = series.StrokeThickness > 0.0 ? PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

        using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(context.PlotArea))
        {
            context.DrawingContext.DrawGeometry(context.FillBrush, pen, CreateRectangles(rects));
        }

        // itemCount here is either the caller's count or the list length set by
        // TryGetIndexedItems.
        RecordDiagnostics(context.Chart, itemCount, Math.Min(renderedCount, rects.Count), 1);
        return true;
    }

    /// <summary>
    /// Entry point for pre-built area-range data points; DrawAreaRange runs with the indexed read
    /// disabled.
    /// </summary>
    public static bool DrawAreaRangeSeries(in SeriesRenderContext context, AreaRangeSeries series, IReadOnlyList<RangeDataPointWithItem> dataPoints, bool isCategoryAxis)
    {
        return DrawAreaRange(in context, series, dataPoints, dataPoints.Count, isCategoryAxis, false);
    }

    public static bool DrawAreaRangeItems(in SeriesRenderContext context, AreaRangeSeries series, bool isCategoryAxis)
    {
        int itemCount = GetItemCount(series, 0);
        var dataPoints = series.GetAreaRangeDataPointsWithItems();
        return DrawAreaRange(in context, series, dataPoints, itemCount, isCategoryAxis, true);
    }

    /// <summary>
    /// Draws a dense AreaRangeSeries on a value (not category) x axis as a filled band. The band
    /// runs between each bucket's highest maximum and lowest minimum, with optional edge lines.
    /// More than 1000 items are required. A minimum above its maximum, or x going backwards,
    /// returns false; non-finite values are skipped.
    /// </summary>
    private static bool DrawAreaRange(in SeriesRenderContext context, AreaRangeSeries series, IEnumerable<RangeDataPointWithItem> dataPoints, int itemCount, bool isCategoryAxis, bool useIndexedItems)
    {
        // CanUseFastAreaRangePath applies the dense-path gate and decides how pointer interactions
        // on this series are treated.
        if (!CanUseFastAreaRangePath(in context, series, itemCount) ||
            isCategoryAxis ||
            itemCount <= 1000)
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
        double bucketWidth = plotArea.Width / bucketCount;
        if (bucketWidth <= 0)
        {
            return false;
        }

        List<Bucket> buckets = context.Chart.pointGroups;
        ResetBuckets(buckets, bucketCount);
        double lastX = double.NegativeInfinity;
        int renderedCount = 0;
        bool usedIndexedItems = false;
        var normalizer = CreateAxisNormalizer(in context);

        if (useIndexedItems
            && TryGetIndexedItems(in context, series, false, out var items, out int firstIndex, out int lastIndex, out itemCount))
        {
            usedIndexedItems = true;
            // categoryWidth is computed from the list length that TryGetIndexedItems returned.
            double categoryWidth = plotArea.Width / context.GetEffectiveCategoryCount(itemCount);
            series.GetRangeValues(items[firstIndex], out ValueReader minReader, out ValueReader maxReader);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                object item = items[index];
                double minValue = minReader.Read(item);
                double maxValue = maxReader.Read(item);
                if (!double.IsFinite(minValue) ||
                    !double.IsFinite(maxValue))
                {
                    continue;
                }

                if (minValue > maxValue)
                {
                    return false;
                }

                double x = plotArea.Left + (index - context.MinX + 0.5) * categoryWidth;
                if (x < lastX)
                {
                    return false;
                }

                lastX = x;
                double upperY = normalizer.Normalize(maxValue);
                double lowerY = normalizer.Normalize(minValue);
                if (!AreFinite(x, upperY, lowerY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);

                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket.HasData = true;
                    bucket.CenterX = plotArea.Left + (bucketIndex + 0.5) * bucketWidth;
                    bucket.ValueTopY = upperY;
                    bucket.ValueBottomY = lowerY;
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, upperY);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, lowerY);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        if (!usedIndexedItems)
        {
            ResetBuckets(buckets, bucketCount);
            lastX = double.NegativeInfinity;
            renderedCount = 0;
            foreach (RangeDataPointWithItem dataPoint in dataPoints)
            {
                var (category, minValue, maxValue, _) = dataPoint;
                if (!double.IsFinite(minValue) ||
                    !double.IsFinite(maxValue))
                {
                    continue;
                }

                if (minValue > maxValue)
                {
                    return false;
                }

                // The fallback maps each category to a screen x through the chart. Points it
                // cannot place are skipped; the final true argument is passed through unchanged.
                if (!context.Chart.TryGetScreenX(plotArea, category, context.CategoryMap, context.MinX, context.MaxX, !isCategoryAxis, out double x, true))
                {
                    continue;
                }

                if (x < lastX)
                {
                    return false;
                }

                lastX = x;
                double upperY = normalizer.Normalize(maxValue);
                double lowerY = normalizer.Normalize(minValue);
                if (!AreFinite(x, upperY, lowerY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket.HasData = true;
                    bucket.CenterX = plotArea.Left + (bucketIndex + 0.5) * bucketWidth;
                    bucket.ValueTopY = upperY;
                    bucket.ValueBottomY = lowerY;
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, upperY);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, lowerY);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        List<Point> upperPoints = context.Chart.seriesPoints;
        var lowerPoints = context.Chart.secondaryPoints;
        upperPoints.Clear();
        lowerPoints.Clear();
        for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
        {
            Bucket bucket = buckets[bucketIndex];
            if (bucket.HasData)
            {
                upperPoints.Add(new Point(bucket.CenterX, bucket.ValueTopY));
                lowerPoints.Add(new Point(bucket.CenterX, bucket.ValueBottomY));
            }
        }

        if (upperPoints.Count < 2)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        IBrush fill = SolidBrushCache.GetBrushWithOpacity(context.FillBrush, series.FillOpacity);
        DashStyle dashStyle = series.StrokeDashStyle;
        // The edge pen depends on ShowLines, not on StrokeThickness.
        Pen? pen = series.ShowLines ? PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;

        int geometryCount = 1;
        using (DrawingContext.PushedState clip = context.DrawingContext.PushClip(plotArea))
        {
            // The band is filled without a pen. Its upper and lower edges are stroked separately
            // below, so the band's vertical closing sides get no line.
            context.DrawingContext.DrawGeometry(fill, null, CreateBand(upperPoints, lowerPoints));

            if (pen != null)
            {
                context.DrawingContext.DrawGeometry(null, pen, CreateBandEdges(upperPoints, lowerPoints));
                geometryCount++;
            }
        }

        RecordDiagnostics(context.Chart, itemCount, Math.Min(renderedCount, upperPoints.Count), geometryCount);
        return true;
    }

    /// <summary>
    /// Draws dense error bars as one vertical line plus top and bottom caps per pixel bucket. Each
    /// bar covers the value, value - LowError in Low mode and value + HighError in High mode. Items
    /// where none of the enabled error ends maps to a finite y are skipped. Markers, ErrorMode
    /// None, an unfinished animation or 1000 categories or fewer return false.
    /// </summary>
    public static bool DrawErrorBarSeries(in SeriesRenderContext context, ErrorBarSeries series, bool isCategoryAxis)
    {
        if (!CanUseFastPath(in context, series) ||
            series.ShowMarkers ||
            series.ErrorMode == ErrorBarMode.None ||
            series.AnimationProgress < 1.0)
        {
            return false;
        }

        int itemCount = series.ItemsSource is IList list ? list.Count : 0;
        double categoryCount = context.GetEffectiveCategoryCount(itemCount);
        if (categoryCount <= 1000.0)
        {
            return false;
        }

        // ErrorMode is a flags value; each side is enabled by its own bit, and both may be set.
        bool showLow = (series.ErrorMode & ErrorBarMode.Low) == ErrorBarMode.Low;
        bool showHigh = (series.ErrorMode & ErrorBarMode.High) == ErrorBarMode.High;
        // Caps extend CapWidth / 2 on each side of the bucket centre.
        double halfCap = series.CapWidth / 2.0;
        Rect plotArea = context.PlotArea;
        int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
        double bucketWidth = plotArea.Width / bucketCount;
        if (bucketWidth <= 0)
        {
            return false;
        }

        List<Bucket> buckets = context.Chart.pointGroups;
        ResetBuckets(buckets, bucketCount);
        int sourceCount = 0;
        int renderedCount = 0;
        bool usedIndexedItems = false;
        var normalizer = CreateAxisNormalizer(in context);

        // On a category axis the indexed read is not attempted and the series' error-bar data
        // points are used instead.
        if (!isCategoryAxis &&
            TryGetIndexedItems(in context, series, false, out var items, out int firstIndex, out int lastIndex, out itemCount))
        {
            usedIndexedItems = true;
            sourceCount = itemCount;
            double categoryWidth = plotArea.Width / categoryCount;
            series.GetErrorAccessors(items[firstIndex], out ValueReader valueReader, out ValueReader lowReader, out ValueReader highReader);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                object item = items[index];
                // Reads the value and both error sizes from the readers resolved for the first
                // visible item.
                series.GetErrorValues(item, in valueReader, in lowReader, in highReader, out double value, out double lowError, out double highError);
                if (!double.IsFinite(value) ||
                    !double.IsFinite(lowError) ||
                    !double.IsFinite(highError))
                {
                    continue;
                }

                double x = plotArea.Left + (index - context.MinX + 0.5) * categoryWidth;
                double valueY = normalizer.Normalize(value);
                if (!double.IsFinite(valueY))
                {
                    continue;
                }

                double top = valueY;
                double bottom = valueY;
                bool hasError = false;
                if (showLow)
                {
                    // The low error is subtracted from the value and the high error added: value
                    // 10 with LowError 2 and HighError 3 covers 8 to 13.
                    double lowY = normalizer.Normalize(value - lowError);
                    if (double.IsFinite(lowY))
                    {
                        top = Math.Min(top, lowY);
                        bottom = Math.Max(bottom, lowY);
                        hasError = true;
                    }
                }

                if (showHigh)
                {
                    double highY = normalizer.Normalize(value + highError);
                    if (double.IsFinite(highY))
                    {
                        top = Math.Min(top, highY);
                        bottom = Math.Max(bottom, highY);
                        hasError = true;
                    }
                }

                if (!hasError)
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);

                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = top,
                        ValueBottomY = bottom
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, top);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottom);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        if (!usedIndexedItems)
        {
            ResetBuckets(buckets, bucketCount);
            sourceCount = 0;
            renderedCount = 0;
            foreach (ErrorBarDataPoint point in series.GetErrorBarDataPoints())
            {
                // sourceCount counts every data point enumerated, including those skipped.
                sourceCount++;
                if (!double.IsFinite(point.Value) ||
                    !double.IsFinite(point.LowError) ||
                    !double.IsFinite(point.HighError) ||
                    !context.Chart.TryGetScreenX(plotArea, point.Category, context.CategoryMap, context.MinX, context.MaxX, !isCategoryAxis, out double x, true))
                {
                    continue;
                }

                double valueY = normalizer.Normalize(point.Value);
                if (!double.IsFinite(valueY))
                {
                    continue;
                }

                double top = valueY;
                double bottom = valueY;
                bool hasError = false;
                if (showLow)
                {
                    double lowY = normalizer.Normalize(point.Value - point.LowError);
                    if (double.IsFinite(lowY))
                    {
                        top = Math.Min(top, lowY);
                        bottom = Math.Max(bottom, lowY);
                        hasError = true;
                    }
                }

                if (showHigh)
                {
                    double highY = normalizer.Normalize(point.Value + point.HighError);
                    if (double.IsFinite(highY))
                    {
                        top = Math.Min(top, highY);
                        bottom = Math.Max(bottom, highY);
                        hasError = true;
                    }
                }

                if (!hasError)
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);

                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = top,
                        ValueBottomY = bottom
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, top);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, bottom);
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        var geometry = new StreamGeometry();
        int barCount = 0;
        using (StreamGeometryContext geometryContext = geometry.Open())
        {
            for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
            {
                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    continue;
                }

                // Three figures per bucket: the vertical bar, then the cap at the top and the cap
                // at the bottom.
                CartesianChart.AppendLineFigure(geometryContext, new Point(bucket.CenterX, bucket.ValueTopY), new Point(bucket.CenterX, bucket.ValueBottomY));
                CartesianChart.AppendLineFigure(geometryContext, new Point(bucket.CenterX - halfCap, bucket.ValueTopY), new Point(bucket.CenterX + halfCap, bucket.ValueTopY));
                CartesianChart.AppendLineFigure(geometryContext, new Point(bucket.CenterX - halfCap, bucket.ValueBottomY), new Point(bucket.CenterX + halfCap, bucket.ValueBottomY));
                barCount++;
            }
        }

        if (barCount == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        Pen pen = PenCache.GetPen(context.StrokeBrush, series.StrokeThickness, series.StrokeDashStyle, series.StrokeLineCap, series.StrokeLineJoin);
        context.DrawingContext.DrawGeometry(null, pen, geometry);

        // Falls back to the enumerated count when no list length is known.
        RecordDiagnostics(context.Chart, itemCount > 0 ? itemCount : sourceCount, Math.Min(renderedCount, barCount), 1);
        return true;
    }

    /// <summary>
    /// Draws dense box plots as three geometries: whiskers with caps, box rectangles and median
    /// lines. In each pixel bucket the whiskers cover all min..max spans and the box all q1..q3
    /// spans. The median line sits at the running mean of the bucket's median y values. Markers,
    /// non-positive widths or 1000 categories or fewer return false.
    /// </summary>
    public static bool DrawBoxPlotSeries(in SeriesRenderContext context, BoxPlotSeries series, double categoryWidth, double boxWidth)
    {
        if (!CanUseFastPath(in context, series) ||
            series.ShowMarkers ||
            categoryWidth <= 0 ||
            boxWidth <= 0)
        {
            return false;
        }

        if (context.GetEffectiveCategoryCount(GetItemCount(series, 0)) <= 1000.0)
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        int bucketCount = Math.Max(1, (int)Math.Ceiling(plotArea.Width));
        double bucketWidth = plotArea.Width / bucketCount;
        if (bucketWidth <= 0)
        {
            return false;
        }

        List<Bucket> buckets = context.Chart.pointGroups;
        ResetBuckets(buckets, bucketCount);
        int renderedCount = 0;
        bool usedIndexedItems = false;
        var normalizer = CreateAxisNormalizer(in context);

        if (TryGetIndexedItems(in context, series, false, out var items, out int firstIndex, out int lastIndex, out int itemCount))
        {
            usedIndexedItems = true;
            // Five readers resolved from the first visible item are reused for every item in the
            // range.
            series.ReadBoxScaledValues(items[firstIndex], out ValueReader minReader, out ValueReader q1Reader, out ValueReader medianReader, out ValueReader q3Reader, out ValueReader maxReader);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                object item = items[index];
                double min = minReader.Read(item);
                double q1 = q1Reader.Read(item);
                double median = medianReader.Read(item);
                double q3 = q3Reader.Read(item);
                double max = maxReader.Read(item);
                if (!double.IsFinite(min) ||
                    !double.IsFinite(q1) ||
                    !double.IsFinite(median) ||
                    !double.IsFinite(q3) ||
                    !double.IsFinite(max))
                {
                    continue;
                }

                double x = plotArea.Left + (index - context.MinX + 0.5) * categoryWidth;
                double minY = normalizer.Normalize(min);
                double q1Y = normalizer.Normalize(q1);
                double medianY = normalizer.Normalize(median);
                double q3Y = normalizer.Normalize(q3);
                double maxY = normalizer.Normalize(max);
                if (!AreFinite(x, minY, q1Y, medianY, q3Y, maxY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                // Whisker and box extents are ordered by screen y, so inverted inputs still
                // produce a top above a bottom.
                double whiskerTop = Math.Min(minY, maxY);
                double whiskerBottom = Math.Max(minY, maxY);
                double boxTop = Math.Min(q1Y, q3Y);
                double boxBottom = Math.Max(q1Y, q3Y);
                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = whiskerTop,
                        ValueBottomY = whiskerBottom,
                        BoxTopY = boxTop,
                        BoxBottomY = boxBottom,
                        MedianY = medianY,
                        BoxCount = 1
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, whiskerTop);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, whiskerBottom);
                    bucket.BoxTopY = Math.Min(bucket.BoxTopY, boxTop);
                    bucket.BoxBottomY = Math.Max(bucket.BoxBottomY, boxBottom);
                    // Running mean of bucket medians: with BoxCount items averaged so far, the new
                    // median is weighted once. Example: MedianY 100 over 3 items plus 120 gives
                    // (300 + 120) / 4 = 105.
                    bucket.MedianY = ((bucket.MedianY * bucket.BoxCount) + medianY) / (bucket.BoxCount + 1);
                    bucket.BoxCount++;
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        // The fallback reads the series' box-plot data points and skips those without finite
        // values or without a mapped category inside the zoom window.
        if (!usedIndexedItems)
        {
            ResetBuckets(buckets, bucketCount);
            renderedCount = 0;
            foreach (BoxPlotDataPoint box in series.GetBoxPlotDataPoints())
            {
                if (!box.HasFiniteValues)
                {
                    continue;
                }

                int categoryIndex = CartesianChart.TryGetCategoryIndex(box.Category, context.CategoryMap, out int foundIndex) ? foundIndex : -1;
                if (categoryIndex < 0 ||
                    context.MaxX > context.MinX && (categoryIndex < context.MinX || categoryIndex > context.MaxX))
                {
                    continue;
                }

                double x = plotArea.Left + (categoryIndex - context.MinX + 0.5) * categoryWidth;
                double minY = normalizer.Normalize(box.Min);
                double q1Y = normalizer.Normalize(box.Q1);
                double medianY = normalizer.Normalize(box.Median);
                double q3Y = normalizer.Normalize(box.Q3);
                double maxY = normalizer.Normalize(box.Max);
                if (!AreFinite(x, minY, q1Y, medianY, q3Y, maxY))
                {
                    continue;
                }

                int bucketIndex = (int)Math.Floor((x - plotArea.Left) / bucketWidth);
                if ((uint)bucketIndex >= (uint)bucketCount)
                {
                    bucketIndex = x >= plotArea.Right ? bucketCount - 1 : 0;
                }

                double whiskerTop = Math.Min(minY, maxY);
                double whiskerBottom = Math.Max(minY, maxY);
                double boxTop = Math.Min(q1Y, q3Y);
                double boxBottom = Math.Max(q1Y, q3Y);
                Bucket bucket = buckets[bucketIndex];
                if (!bucket.HasData)
                {
                    bucket = new Bucket
                    {
                        HasData = true,
                        CenterX = plotArea.Left + bucketIndex * bucketWidth + bucketWidth / 2,
                        ValueTopY = whiskerTop,
                        ValueBottomY = whiskerBottom,
                        BoxTopY = boxTop,
                        BoxBottomY = boxBottom,
                        MedianY = medianY,
                        BoxCount = 1
                    };
                }
                else
                {
                    bucket.ValueTopY = Math.Min(bucket.ValueTopY, whiskerTop);
                    bucket.ValueBottomY = Math.Max(bucket.ValueBottomY, whiskerBottom);
                    bucket.BoxTopY = Math.Min(bucket.BoxTopY, boxTop);
                    bucket.BoxBottomY = Math.Max(bucket.BoxBottomY, boxBottom);
                    // Same running mean as the indexed branch; BoxCount must be incremented after
                    // the average is taken, or the weight would be off by one.
                    bucket.MedianY = ((bucket.MedianY * bucket.BoxCount) + medianY) / (bucket.BoxCount + 1);
                    bucket.BoxCount++;
                }

                buckets[bucketIndex] = bucket;
                renderedCount++;
            }
        }

        if (renderedCount == 0)
        {
            context.Chart.CountRenderedPrimitive();
            return true;
        }

        var whiskers = new StreamGeometry();
        List<Rect> boxes = context.Chart.segmentBounds;
        boxes.Clear();
        var medians = new StreamGeometry();
        // The box is capped at one bucket width and raised to at least 1 px, as for range bars.
        var drawnWidth = Math.Max(1.0, Math.Min(Math.Max(1.0, boxWidth), bucketWidth));
        // The cap half-width is 30 % of the drawn width, for example 0.3 px for a 1 px box.
        double halfCap = drawnWidth * 0.3;
        int boxCount = 0;
        using (StreamGeometryContext whiskerContext = whiskers.Open())
        {
            using (StreamGeometryContext medianContext = medians.Open())
            {
                for (int bucketIndex = 0; bucketIndex < buckets.Count; bucketIndex++)
                {
                    Bucket bucket = buckets[bucketIndex];
                    if (!bucket.HasData)
                    {
                        continue;
                    }

                    CartesianChart.AppendLineFigure(whiskerContext, new Point(bucket.CenterX, bucket.ValueTopY), new Point(bucket.CenterX, bucket.ValueBottomY));
                    CartesianChart.AppendLineFigure(whiskerContext, new Point(bucket.CenterX - halfCap, bucket.ValueTopY), new Point(bucket.CenterX + halfCap, bucket.ValueTopY));
                    CartesianChart.AppendLineFigure(whiskerContext, new Point(bucket.CenterX - halfCap, bucket.ValueBottomY), new Point(bucket.CenterX + halfCap, bucket.ValueBottomY));
                    boxes.Add(new Rect(bucket.CenterX - drawnWidth / 2, bucket.BoxTopY, drawnWidth, Math.Max(1.0, bucket.BoxBottomY - bucket.BoxTopY)));
                    CartesianChart.AppendLineFigure(medianContext, new Point(bucket.CenterX - drawnWidth / 2, bucket.MedianY), new Point(bucket.CenterX + drawnWidth / 2, bucket.MedianY));
                    boxCount++;
                }
            }
        }

        DashStyle dashStyle = series.StrokeDashStyle;
        Pen whiskerPen = PenCache.GetPen(context.StrokeBrush, series.WhiskerThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
        Pen boxPen = PenCache.GetPen(series.Stroke ?? context.FillBrush, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
        // The median pen is 2 px wide, DeepPink when MedianStroke is unset.
        Pen medianPen = PenCache.GetPen(series.MedianStroke ?? Brushes.DeepPink, 2, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);

        // Draw order is whiskers, then boxes over them, then medians on top. No clip is pushed on
        // this path.
        context.DrawingContext.DrawGeometry(null, whiskerPen, whiskers);
        context.DrawingContext.DrawGeometry(context.FillBrush, boxPen, CreateRectangles(boxes));
        context.DrawingContext.DrawGeometry(null, medianPen, medians);

        // Three geometries are reported whatever they contain.
        RecordDiagnostics(context.Chart, GetItemCount(series, renderedCount), Math.Min(renderedCount, boxCount), 3);
        return true;
    }

    /// <summary>
    /// Groups a series' numeric items into per-pixel marker positions in the chart's renderItems
    /// buffer through TryGroupIndexedPoints, which also uses the chart's cellIndices list. An
    /// ItemsSource that is not a list, or whose first item is not numeric, clears the buffer and
    /// returns false so the caller can switch to GroupPointsByPixel.
    /// </summary>
    private static bool TryGroupMarkerPoints(in SeriesRenderContext context, CartesianSeries series, double markerSize, out List<PointInfo> points)
    {
        points = context.Chart.renderItems;
        if (series.ItemsSource is not IList items || !ChartPointMath.HasNumericFirstItem(items))
        {
            points.Clear();
            return false;
        }

        return ChartPointMath.TryGroupIndexedPoints(items, points, context.Chart.cellIndices, context.PlotArea, context.AxisMin, context.AxisMax, context.MinX, context.MaxX, markerSize, 0.5, CreateValueNormalizer(context.Chart, context.AxisMin, context.AxisMax));
    }

    /// <summary>
    /// Draws each grouped point directly on the drawing context. The Circle shape is drawn as a
    /// circle and the other accepted shape values as size-by-size squares. Returns false, having
    /// drawn nothing, for shape values above 2 or a size that is not a positive finite number, so
    /// callers can use DrawSeriesMarker instead.
    /// </summary>
    private static bool TryDrawSimpleMarkers(in SeriesRenderContext context, CartesianSeries series, IReadOnlyList<PointInfo> points, IBrush fill, IBrush stroke, double size, IDashStyle dashStyle, MarkerShape shape)
    {
        // The unsigned cast makes a negative shape value compare as very large, so it is rejected
        // too.
        if ((uint)shape > 2u ||
            !double.IsFinite(size) ||
            size <= 0)
        {
            return false;
        }

        double radius = size / 2.0;
        IBrush markerFill = series.MarkerFill ?? fill;
        // Marker brushes override the ones passed in, and the stroke falls back to the fill if
        // both strokes are null.
        IBrush markerStroke = series.MarkerStroke ?? stroke ?? fill;
        // A NaN marker stroke thickness means the series' StrokeThickness is used; zero or less
        // draws no outline.
        double strokeThickness = double.IsNaN(series.MarkerStrokeThickness) ? series.StrokeThickness : series.MarkerStrokeThickness;
        Pen? pen = strokeThickness > 0 ? PenCache.GetPen(markerStroke, strokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin) : null;
        bool isZoomed = context.Chart.IsZoomed;
        Rect plotArea = context.PlotArea;
        foreach (PointInfo point in points)
        {
            Point center = new(point.X, point.Y);
            // When zoomed, points outside the plot area (beyond the chart's tolerance) are
            // skipped.
            if (isZoomed && !ChartBase.ContainsWithTolerance(plotArea, center))
            {
                continue;
            }

            if (shape == MarkerShape.Circle)
            {
                context.DrawingContext.DrawEllipse(markerFill, pen, center, radius, radius);
            }
            else
            {
                context.DrawingContext.DrawRectangle(markerFill, pen, new Rect(center.X - radius, center.Y - radius, size, size));
            }
        }

        return true;
    }

    /// <summary>
    /// Converts a series' items into screen points in the chart's seriesPoints buffer through
    /// ChartPointMath.TryBuildLinePoints. The buffer is cleared first, and sourceCount stays 0 on
    /// any failure. It rejects an empty plot area, hover or selection state, cached points, a
    /// per-point brush path, fewer than two items, and a first item that is not numeric; only the
    /// first item's type is checked here.
    /// </summary>
    private static bool TryBuildSeriesLinePoints(in SeriesRenderContext context, CartesianSeries series, out List<Point> points, out int sourceCount)
    {
        points = context.Chart.seriesPoints;
        points.Clear();
        sourceCount = 0;

        Rect plotArea = context.PlotArea;
        if (plotArea.Width <= 0 ||
            plotArea.Height <= 0 ||
            context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            series.ItemsSource is not IList items ||
            items.Count < 2 ||
            !ChartPointMath.IsNumeric(items[0]))
        {
            return false;
        }

        double categoryCount = context.GetEffectiveCategoryCount(items.Count);
        if (categoryCount <= 0)
        {
            return false;
        }

        double categoryWidth = plotArea.Width / categoryCount;
        CartesianChart chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;

        if (!ChartPointMath.TryBuildLinePoints(items, points, plotArea.Width, plotArea.Left, plotArea.Bottom, plotArea.Height, categoryWidth, context.MinX, axisMin, axisMax, 1.0, CreateValueNormalizer(chart, axisMin, axisMax)))
        {
            return false;
        }

        // Set only after a successful build, so callers see 0 on every failure path.
        sourceCount = items.Count;
        return true;
    }

    /// <summary>
    /// Gate shared by the line-type paths. Markers, labels, highlight, selection, a chart whose
    /// selection can be highlighted, or a per-point brush path disqualify the series. Otherwise
    /// more than 1000 effective categories are required, counting 0 items when ItemsSource is not a
    /// list.
    /// </summary>
    private static bool CanUseFastLinePath(in SeriesRenderContext context, CartesianSeries series)
    {
        if (series.ShowMarkers ||
            series.ShowLabels ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            context.Chart.IsSelectionHighlightable() ||
            !string.IsNullOrEmpty(series.PointBrushPath))
        {
            return false;
        }

        return context.GetEffectiveCategoryCount(GetItemCount(series, 0)) > 1000.0;
    }

    /// <summary>
    /// Bar gate, stricter than the line gate: it also excludes hover state, cached points, a
    /// running animation, ColorByPoint and rounded corners before requiring more than 1000
    /// categories.
    /// </summary>
    private static bool CanUseFastBarPath(in SeriesRenderContext context, BarSeries series)
    {
        if (context.Chart.HasHoveredOrSelectedPoint(series) ||
            series.HasCachedPoints ||
            series.AnimationProgress < 1.0 ||
            series.ShowMarkers ||
            series.ShowLabels ||
            series.ColorByPoint ||
            series.IsHighlightEnabled ||
            series.IsSelectionEnabled ||
            !string.IsNullOrEmpty(series.PointBrushPath) ||
            series.BarCornerRadius != default)
        {
            return false;
        }

        return context.GetEffectiveCategoryCount(GetItemCount(series, 0)) > 1000.0;
    }

    /// <summary>
    /// General gate for the dense paths: CanUseDenseDataPath with its third argument set to true.
    /// </summary>
    private static bool CanUseFastPath(in SeriesRenderContext context, CartesianSeries series)
    {
        return CanUseDenseDataPath(in context, series, true);
    }

    /// <summary>
    /// Passes true as the third argument to CanUseDenseDataPath only when the series has pointer
    /// interactions and there are 1000 categories or fewer; otherwise it passes false.
    /// </summary>
    private static bool CanUseFastAreaRangePath(in SeriesRenderContext context, AreaRangeSeries series, int itemCount)
    {
        bool allowInteractions = context.Chart.HasSeriesPointerInteractions(series) &&
            context.GetEffectiveCategoryCount(itemCount) <= 1000.0;
        return CanUseDenseDataPath(in context, series, allowInteractions);
    }

    /// <summary>
    /// Linear search of CategoryMap for a key whose ToString equals category under ordinal,
    /// case-sensitive comparison; a null key never matches a non-empty category. Returns the mapped
    /// index, or -1 when nothing matches and for a null or empty category. Cost grows with the size
    /// of the map.
    /// </summary>
    private static int FindCategoryIndex(in SeriesRenderContext context, string category)
    {
        if (string.IsNullOrEmpty(category))
        {
            return -1;
        }

        foreach (KeyValuePair<object, int> entry in context.CategoryMap)
        {
            if (string.Equals(entry.Key?.ToString(), category, StringComparison.Ordinal))
            {
                return entry.Value;
            }
        }

        return -1;
    }

    /// <summary>
    /// The ItemsSource length when it is a list, otherwise the caller's fallback.
    /// </summary>
    private static int GetItemCount(CartesianSeries series, int fallback)
    {
        return series.ItemsSource is not IList items
            ? fallback
            : items.Count;
    }

    /// <summary>
    /// Inclusive index range of visible items, optionally padded by one item on each side. Example:
    /// count 5000, minX 10.3 and maxX 20.7 give 9..22 padded and 10..21 unpadded. With no zoom
    /// window (maxX not above minX) the whole list is returned, and an empty list gives the empty
    /// range 0..-1.
    /// </summary>
    private static void GetVisibleIndexRange(int count, double minX, double maxX, bool padded, out int firstIndex, out int lastIndex)
    {
        if (count <= 0)
        {
            firstIndex = 0;
            lastIndex = -1;
            return;
        }

        // One extra item on each side when padded, so segments reaching just past the window edges
        // are kept.
        double padding = padded ? 1.0 : 0d;
        if (maxX > minX)
        {
            firstIndex = Math.Max(0, (int)Math.Floor(minX - padding));
            lastIndex = Math.Min(count - 1, (int)Math.Ceiling(maxX + padding));
            return;
        }

        firstIndex = 0;
        lastIndex = count - 1;
    }

    /// <summary>
    /// Decides whether items can be read directly by list position instead of through CategoryMap.
    /// The map must be empty, the list non-empty, and the first and last visible items must report
    /// category indices equal to their own positions. Only those two endpoints are checked. On
    /// success items is the source list and itemCount its length; on failure the outputs are an
    /// empty array, 0, -1 and 0.
    /// </summary>
    private static bool TryGetIndexedItems(in SeriesRenderContext context, CartesianSeries series, bool padded, out IList items, out int firstIndex, out int lastIndex, out int itemCount)
    {
        items = Array.Empty<object>();
        firstIndex = 0;
        lastIndex = -1;
        itemCount = 0;
        if (context.CategoryMap.Count != 0 ||
            series.ItemsSource is not IList source ||
            source.Count == 0)
        {
            return false;
        }

        GetVisibleIndexRange(source.Count, context.MinX, context.MaxX, padded, out firstIndex, out lastIndex);
        // An empty visible range, or an endpoint whose category index differs from its position,
        // means positions cannot stand in for categories.
        if (firstIndex > lastIndex ||
            !series.TryGetCategoryIndex(source[firstIndex], out int firstCategory) ||
            firstCategory != firstIndex ||
            !series.TryGetCategoryIndex(source[lastIndex], out int lastCategory) ||
            lastCategory != lastIndex)
        {
            return false;
        }

        items = source;
        itemCount = source.Count;
        return true;
    }

    /// <summary>
    /// Builds a new AxisNormalizer on every call, including a query of the chart's scale type; hot
    /// loops that call this repeatedly pay that cost each time.
    /// </summary>
    private static double NormalizeValue(in SeriesRenderContext context, double value)
    {
        return CreateAxisNormalizer(in context).Normalize(value);
    }

    /// <summary>
    /// Returns null for linear scales, so ChartPointMath receives no callback in that case.
    /// Otherwise it returns a closure that captures the chart and the axis bounds and forwards to
    /// ValueToNormalizedPosition.
    /// </summary>
    private static Func<double, double>? CreateValueNormalizer(CartesianChart chart, double axisMin, double axisMax)
    {
        return !chart.IsLinearScale()
            ? value => chart.ValueToNormalizedPosition(value, axisMin, axisMax)
            : null;
    }

    /// <summary>
    /// Makes the list exactly count entries long by trimming or padding, then sets every entry to
    /// default so HasData is false everywhere. Reusing the same list keeps its capacity from frame
    /// to frame.
    /// </summary>
    private static void ResetBuckets(List<Bucket> buckets, int count)
    {
        if (buckets.Count > count)
        {
            buckets.RemoveRange(count, buckets.Count - count);
        }

        while (buckets.Count < count)
        {
            buckets.Add(default);
        }

        for (int index = 0; index < buckets.Count; index++)
        {
            buckets[index] = default;
        }
    }

    /// <summary>
    /// True only if every argument is finite, meaning neither NaN nor infinity. The overloads below
    /// do the same for four, five and six values.
    /// </summary>
    private static bool AreFinite(double a, double b, double c)
    {
        return double.IsFinite(a) &&
            double.IsFinite(b) &&
            double.IsFinite(c);
    }

    private static bool AreFinite(double a, double b, double c, double d)
    {
        return double.IsFinite(a) &&
            double.IsFinite(b) &&
            double.IsFinite(c) &&
            double.IsFinite(d);
    }

    private static bool AreFinite(double a, double b, double c, double d, double e)
    {
        return double.IsFinite(a) &&
            double.IsFinite(b) &&
            double.IsFinite(c) &&
            double.IsFinite(d) &&
            double.IsFinite(e);
    }

    private static bool AreFinite(double a, double b, double c, double d, double e, double f)
    {
        return double.IsFinite(a) &&
            double.IsFinite(b) &&
            double.IsFinite(c) &&
            double.IsFinite(d) &&
            double.IsFinite(e) &&
            double.IsFinite(f);
    }

    /// <summary>
    /// One open, unfilled figure through all points in order.
    /// </summary>
    private static StreamGeometry CreatePolyline(IReadOnlyList<Point> points)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        // points[0] is read without a check; every caller in this class passes at least two
        // points.
        context.BeginFigure(points[0], false);
        for (int i = 1; i < points.Count; i++)
        {
            context.LineTo(points[i], true);
        }

        context.EndFigure(false);
        return geometry;
    }

    /// <summary>
    /// One cubic Bezier segment per pair of consecutive points, in a single open, unfilled figure;
    /// at least one point is required.
    /// </summary>
    private static StreamGeometry CreateSpline(IReadOnlyList<Point> points, double tension)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        context.BeginFigure(points[0], false);
        for (int i = 0; i < points.Count - 1; i++)
        {
            AddSplineSegment(context, points, i, tension);
        }

        context.EndFigure(false);
        return geometry;
    }

    /// <summary>
    /// Merges runs of adjacent points with exactly equal X into one point with the smallest Y, the
    /// one highest on screen. Only neighbouring duplicates merge: (1,50), (1,30), (2,40) becomes
    /// (1,30), (2,40). Writes into result, which it clears first and also returns, so result must
    /// not be the input list.
    /// </summary>
    private static IReadOnlyList<Point> CollapseDuplicateX(IReadOnlyList<Point> points, List<Point> result)
    {
        result.Clear();
        if (points.Count == 0)
        {
            return result;
        }

        double currentX = points[0].X;
        double currentY = points[0].Y;
        for (int i = 1; i < points.Count; i++)
        {
            Point p = points[i];
            // Exact equality, with no tolerance; x values that differ by rounding stay separate.
            if (p.X.Equals(currentX))
            {
                currentY = Math.Min(currentY, p.Y);
            }
            else
            {
                result.Add(new Point(currentX, currentY));
                currentX = p.X;
                currentY = p.Y;
            }
        }

        // The last run is written after the loop, since the loop writes a run only when the next x
        // differs.
        result.Add(new Point(currentX, currentY));
        return result;
    }

    /// <summary>
    /// Closed filled shape: from the baseline under the first point up to it, along the spline,
    /// then down to the baseline under the last point.
    /// </summary>
    private static StreamGeometry CreateSplineArea(IReadOnlyList<Point> points, double baselineY, double tension)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        context.BeginFigure(new Point(points[0].X, baselineY), true);
        context.LineTo(points[0], true);
        for (int i = 0; i < points.Count - 1; i++)
        {
            AddSplineSegment(context, points, i, tension);
        }

        context.LineTo(new Point(points[points.Count - 1].X, baselineY), true);
        context.EndFigure(true);
        return geometry;
    }

    /// <summary>
    /// Appends the Bezier from points[index] to points[index + 1]. At either end of the list the
    /// missing neighbour is replaced by the endpoint itself, which flattens the curve's tangent
    /// there.
    /// </summary>
    private static void AddSplineSegment(StreamGeometryContext context, IReadOnlyList<Point> points, int index, double tension)
    {
        Point previous = index > 0 ? points[index - 1] : points[index];
        Point start = points[index];
        Point end = points[index + 1];
        Point next = index < points.Count - 2 ? points[index + 2] : points[index + 1];

        // Control points from the neighbouring points, scaled by the tension
        Point control1 = new(start.X + ((end.X - previous.X) * tension), start.Y + ((end.Y - previous.Y) * tension));
        // Example with tension 0.25, previous (0,0), start (10,0), end (20,10) and next (30,10):
        // control1 is (15, 2.5) and control2 is (15, 7.5). A tension of 0 puts the controls on
        // start and end, giving a straight segment.
        Point control2 = new(end.X - ((next.X - start.X) * tension), end.Y - ((next.Y - start.Y) * tension));

        context.CubicBezierTo(control1, control2, end, true);
    }

    /// <summary>
    /// Joins consecutive points with axis-aligned steps in one open figure. For previous (0,10) and
    /// current (5,20): HorizontalFirst goes through (5,10), VerticalFirst through (0,20), and
    /// Center through (2.5,10) and (2.5,20). Any other mode value adds no segments.
    /// </summary>
    private static StreamGeometry CreateStepLine(
        IReadOnlyList<Point> points,
        StepLineMode mode)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        context.BeginFigure(points[0], false);
        for (int index = 1; index < points.Count; index++)
        {
            Point previous = points[index - 1];
            Point current = points[index];
            switch (mode)
            {
                case StepLineMode.HorizontalFirst:
                    context.LineTo(new Point(current.X, previous.Y), true);
                    context.LineTo(current, true);
                    break;
                case StepLineMode.VerticalFirst:
                    context.LineTo(new Point(previous.X, current.Y), true);
                    context.LineTo(current, true);
                    break;
                case StepLineMode.Center:
                    double middleX = (previous.X + current.X) / 2;
                    context.LineTo(new Point(middleX, previous.Y), true);
                    context.LineTo(new Point(middleX, current.Y), true);
                    context.LineTo(current, true);
                    break;
            }
        }

        context.EndFigure(false);
        return geometry;
    }

    /// <summary>
    /// Closed shape mirrored about the plot's vertical centre. Each point's height above the plot
    /// bottom is split evenly above and below the centre line. The figure starts at the plot bottom
    /// under the first x, runs along the upper edge left to right, then back along the lower edge.
    /// Example: bottom 500, top 100, centre 300; a point at y 400 is 100 thick and gives 250 and
    /// 350.
    /// </summary>
    private static StreamGeometry CreateStreamShape(IReadOnlyList<Point> points, Rect plotArea)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        // Centre of the plot area's vertical extent.
        double centerY = plotArea.Top + plotArea.Height / 2;
        context.BeginFigure(new Point(points[0].X, plotArea.Bottom), true);
        for (int index = 0; index < points.Count; index++)
        {
            context.LineTo(GetUpperStreamPoint(points[index], plotArea.Bottom, centerY), true);
        }

        for (int index = points.Count - 1; index >= 0; index--)
        {
            context.LineTo(GetLowerStreamPoint(points[index], plotArea.Bottom, centerY), true);
        }

        context.EndFigure(true);
        return geometry;
    }

    private static Point GetUpperStreamPoint(Point point, double bottom, double centerY)
    {
        // Height of the point above the plot bottom; half of it is placed above the centre line
        // here and half below it in GetLowerStreamPoint.
        double thickness = bottom - point.Y;
        return new(point.X, centerY - (thickness / 2));
    }

    private static Point GetLowerStreamPoint(Point point, double bottom, double centerY)
    {
        double thickness = bottom - point.Y;
        return new(point.X, centerY + (thickness / 2));
    }

    /// <summary>
    /// One closed quad figure per rectangle, all in a single geometry. With NonZero filling,
    /// overlapping rectangles stay filled instead of cancelling out as they would under EvenOdd.
    /// Every quad is appended in the same corner order, so they share one winding direction.
    /// </summary>
    private static StreamGeometry CreateRectangles(IReadOnlyList<Rect> rects)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        context.SetFillRule(FillRule.NonZero);
        for (int i = 0; i < rects.Count; i++)
        {
            AddRectangle(context, rects[i]);
        }

        return geometry;
    }

    /// <summary>
    /// Corners are passed clockwise on screen: top-left, top-right, bottom-right, bottom-left.
    /// </summary>
    private static void AddRectangle(StreamGeometryContext context, Rect rect)
    {
        Point topLeft = new(rect.Left, rect.Top);
        Point topRight = new(rect.Right, rect.Top);
        Point bottomRight = new(rect.Right, rect.Bottom);
        Point bottomLeft = new(rect.Left, rect.Bottom);
        CartesianChart.AppendQuadFigure(context, topLeft, topRight, bottomRight, bottomLeft);
    }

    /// <summary>
    /// Closed filled shape: from the baseline under the first point, through all points, down to
    /// the baseline under the last point. At least one point is required.
    /// </summary>
    private static StreamGeometry CreateArea(IReadOnlyList<Point> points, double baselineY)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        Point first = points[0];
        context.BeginFigure(new Point(first.X, baselineY), true);
        for (int i = 0; i < points.Count; i++)
        {
            context.LineTo(points[i], true);
        }

        Point last = points[points.Count - 1];
        context.LineTo(new Point(last.X, baselineY), true);
        context.EndFigure(true);
        return geometry;
    }

    /// <summary>
    /// Closed polygon along the upper points left to right, then back along the lower points right
    /// to left. It reads upperPoints[0], and callers pass two lists of equal length with at least
    /// two points each.
    /// </summary>
    private static StreamGeometry CreateBand(IReadOnlyList<Point> upperPoints, IReadOnlyList<Point> lowerPoints)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        context.BeginFigure(upperPoints[0], true);
        for (int i = 1; i < upperPoints.Count; i++)
        {
            context.LineTo(upperPoints[i], true);
        }

        for (int i = lowerPoints.Count - 1; i >= 0; i--)
        {
            context.LineTo(lowerPoints[i], true);
        }

        context.EndFigure(true);
        return geometry;
    }

    /// <summary>
    /// Strokes only the upper and lower edges, each segment as a separate two-point figure, leaving
    /// the band's ends open. lowerPoints must be at least as long as upperPoints.
    /// </summary>
    private static StreamGeometry CreateBandEdges(IReadOnlyList<Point> upperPoints, IReadOnlyList<Point> lowerPoints)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        for (int i = 1; i < upperPoints.Count; i++)
        {
            CartesianChart.AppendLineFigure(context, upperPoints[i - 1], upperPoints[i]);
            CartesianChart.AppendLineFigure(context, lowerPoints[i - 1], lowerPoints[i]);
        }

        return geometry;
    }

    /// <summary>
    /// Clips each segment to the rectangle on its own and emits it as a separate figure. Segments
    /// that miss the rectangle are dropped, so the result can be several disconnected pieces with
    /// no joins across gaps.
    /// </summary>
    private static StreamGeometry CreateClippedPolyline(IReadOnlyList<Point> points, Rect clip)
    {
        StreamGeometry geometry = new();
        using StreamGeometryContext context = geometry.Open();
        for (int i = 1; i < points.Count; i++)
        {
            Point p0 = points[i - 1];
            Point p1 = points[i];
            if (ChartBase.ClipSegmentToRect(clip, p0, p1, out Point clipped0, out Point clipped1))
            {
                context.BeginFigure(clipped0, false);
                context.LineTo(clipped1, true);
                context.EndFigure(false);
            }
        }

        return geometry;
    }

    /// <summary>
    /// Sends source count, rendered count, their difference as thinned-out points and the geometry
    /// count to the chart. It returns at once when diagnostics are disabled.
    /// </summary>
    private static void RecordDiagnostics(CartesianChart chart, int sourceCount, int renderedCount, int geometryCount)
    {
        if (!chart.AreRenderDiagnosticsEnabled)
        {
            return;
        }

        chart.RecordRenderSourceDataPoints(sourceCount);
        chart.RecordRenderedDataPoints(renderedCount);
        // Receives both counts, so the number of points dropped is worked out from source versus
        // rendered.
        chart.RecordDecimatedDataPoints(sourceCount, renderedCount);
        chart.RecordRenderGeometry(geometryCount);
    }
}
