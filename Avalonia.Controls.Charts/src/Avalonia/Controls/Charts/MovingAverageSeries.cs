/*
 * Computes and draws a moving-average line over a linked source series or over this series' own
 * data, using the type and period set in styled properties. Two caches feed it. The first is a
 * list of calculated points, keyed by a hash of the source points plus the period and type, and
 * kept in a finite-only form for drawing and a full form for point enumeration. The second is a
 * pair of buffers for a plain numeric ItemsSource: the averages and a snapshot of the source,
 * updated in place for simple and weighted averages when only a range of values changed.
 * RenderSeries tries the buffer-based line first and otherwise projects, decimates and draws the
 * cached points with markers, labels and hit regions. RenderFinancialOverlay draws the same points
 * on a financial chart by turning categories into dates, and a full or incremental buffer refresh
 * clears the point caches so both stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A series that plots a moving average of its source data.
/// </summary>
public class MovingAverageSeries : CartesianSeries, IFinancialChartOverlaySeries, IFinancialChartOverlayBoundsProvider
{
    /// <summary>
    /// Moving-average values for the numeric-list path, one entry per source item including
    /// non-finite ones, recomputed fully or over a changed range.
    /// </summary>
    private readonly List<double> _financialDoubleBuffer = new();
    /// <summary>
    /// Snapshot of the numeric source the buffer was last computed from, compared with the live
    /// list to find what changed.
    /// </summary>
    private readonly List<double> _financialAuxiliaryBuffer = new();
    /// <summary>
    /// Period and type the financial buffers were computed with; -1 means no buffer, so any valid
    /// Period differs and forces a full recompute.
    /// </summary>
    private int _cachedPeriod = -1;
    private MovingAverageType _cachedMovingAverageType;
    /// <summary>
    /// Calculated points without non-finite values, used for drawing; null until built or after
    /// invalidation.
    /// </summary>
    private List<MovingAveragePoint>? _cachedData;
    /// <summary>
    /// Calculated points including non-finite values, returned by the point enumerators so there is
    /// one point per calculated value.
    /// </summary>
    private List<MovingAveragePoint>? _cachedFinancialData;
    /// <summary>
    /// Key of the point caches: source hash, count, period and type when they were filled;
    /// _cacheSourceCount is also written by FullFinancialRefresh and feeds render diagnostics.
    /// </summary>
    private int _cacheHashCode;
    private int _cacheSourceCount;
    private int _cachePeriod;
    private MovingAverageType _cacheMovingAverageType;
    /// <summary>
    /// _hasCachedData means the financial buffers are filled; _hasCacheMetadata means the
    /// point-cache key fields hold a valid key.
    /// </summary>
    private bool _hasCachedData;
    private bool _hasCacheMetadata;

    /// <summary>
    /// Defines the <see cref="MovingAverageType"/> property.
    /// </summary>
    public static readonly StyledProperty<MovingAverageType> MovingAverageTypeProperty =
        AvaloniaProperty.Register<MovingAverageSeries, MovingAverageType>(
            nameof(MovingAverageType), MovingAverageType.Simple);

    /// <summary>
    /// Defines the <see cref="Period"/> property.
    /// </summary>
    public static readonly StyledProperty<int> PeriodProperty =
        AvaloniaProperty.Register<MovingAverageSeries, int>(nameof(Period), 14);

    /// <summary>
    /// Defines the <see cref="SourceSeries"/> property.
    /// </summary>
    public static readonly StyledProperty<CartesianSeries?> SourceSeriesProperty =
        AvaloniaProperty.Register<MovingAverageSeries, CartesianSeries?>(nameof(SourceSeries));

    static MovingAverageSeries()
    {
        // Changing the type, period or source series redraws the chart.
        AffectsRender<MovingAverageSeries>(MovingAverageTypeProperty, PeriodProperty, SourceSeriesProperty);
    }

    /// <summary>
    /// Gets or sets the type of moving average to calculate.
    /// </summary>
    public MovingAverageType MovingAverageType
    {
        get => GetValue(MovingAverageTypeProperty);
        set => SetValue(MovingAverageTypeProperty, value);
    }

    /// <summary>
    /// Gets or sets the number of periods to use for calculation.
    /// </summary>
    public int Period
    {
        get => GetValue(PeriodProperty);
        set => SetValue(PeriodProperty, value);
    }

    /// <summary>
    /// Gets or sets the source data series used to compute the moving average.
    /// When null, uses the series's own data points.
    /// </summary>
    public CartesianSeries? SourceSeries
    {
        get => GetValue(SourceSeriesProperty);
        set => SetValue(SourceSeriesProperty, value);
    }

    protected internal override bool SupportsContinuousHorizontalAxis
    {
        // Follows the linked source series; with none linked, a continuous axis is allowed.
        get => SourceSeries?.SupportsContinuousHorizontalAxis ?? true;
    }

    /// <inheritdoc />
    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Line;

    /// <summary>
    /// Computes moving-average points for the given source data.
    /// </summary>
    public List<CartesianDataPoint> CalculateMovingAverage(IReadOnlyList<CartesianDataPoint> sourceData)
    {
        // Uses the current Period and type and bypasses the caches; non-finite results are
        // dropped, so the output can be shorter than the input and its positions no longer match
        // input indexes.
        return CalculateMovingAverage(sourceData.Select(point => new MovingAveragePoint(point.Category, point.Value))
                .ToList())
            .Select(point => new CartesianDataPoint(point.Category, point.Value))
            .ToList();
    }

    private List<MovingAveragePoint> CalculateMovingAverage(
        IReadOnlyList<CartesianDataPointWithItem> sourceData)
    {
        return CalculateMovingAverage(sourceData.Select(point =>
            new MovingAveragePoint(point.Category, point.Value, point.DataItem)).ToList());
    }

    private List<MovingAveragePoint> CalculateMovingAverage(List<MovingAveragePoint> sourceData)
    {
        // Values come back aligned with the input by index, so sourceData[index] supplies the
        // category and data item of each result; this assumes no more values are returned than
        // were given.
        var values = MovingAverageCalculator.Calculate(sourceData.Select(point => point.Value).ToList(), Period, MovingAverageType);
        var points = new List<MovingAveragePoint>();

        for (var index = 0; index < values.Count; index++)
        {
            if (!double.IsFinite(values[index]))
                continue;

            points.Add(new MovingAveragePoint(sourceData[index].Category, values[index], sourceData[index].DataItem));
        }

        return points;
    }

    public override IEnumerable<CartesianDataPoint> GetDataPoints()
    {
        // Enumerates the full cached form, non-finite values included, so each calculated value
        // yields one point.
        foreach (var point in GetCachedData(true))
            yield return new CartesianDataPoint(point.Category, point.Value);
    }

    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var point in GetCachedData(true))
            yield return new CartesianDataPointWithItem(point.Category, point.Value, point.DataItem);
    }

    private List<MovingAveragePoint> GetCachedData(bool includeNonFinitePoints = false)
    {
        // A period of zero or less, or an empty source, yields an empty list without touching the
        // cache key. The source is enumerated on every call; only the average computation is
        // cached.
        if (Period <= 0)
            return new List<MovingAveragePoint>();

        var sourcePoints = GetSourceDataPoints();
        if (sourcePoints.Count == 0)
            return new List<MovingAveragePoint>();

        // The hash covers the count and each point's category, value and data item, so editing any
        // of them changes the key. Example: changing Period from 14 to 20 with identical data
        // still clears both lists because _cachePeriod differs.
        var sourceHashCode = CreateSourceHashCode(sourcePoints);
        if (!_hasCacheMetadata ||
            _cacheHashCode != sourceHashCode ||
            _cacheSourceCount != sourcePoints.Count ||
            _cachePeriod != Period ||
            _cacheMovingAverageType != MovingAverageType)
        {
            _cachedData = null;
            _cachedFinancialData = null;
            _cacheHashCode = sourceHashCode;
            _cacheSourceCount = sourcePoints.Count;
            _cachePeriod = Period;
            _cacheMovingAverageType = MovingAverageType;
            _hasCacheMetadata = true;
        }

        // The two forms are cached separately, so building one does not fill the other.
        var cachedData = includeNonFinitePoints ? _cachedFinancialData : _cachedData;
        if (cachedData != null)
            return cachedData;

        var values = MovingAverageCalculator.Calculate(
            sourcePoints.Select(point => point.Value).ToList(),
            Period,
            MovingAverageType);
        var points = new List<MovingAveragePoint>();
        for (var index = 0; index < values.Count; index++)
        {
            // Non-finite values are kept only when the full form is requested.
            if (!double.IsFinite(values[index]) && !includeNonFinitePoints)
                continue;

            points.Add(new MovingAveragePoint(
                sourcePoints[index].Category,
                values[index],
                sourcePoints[index].DataItem));
        }

        if (includeNonFinitePoints)
            _cachedFinancialData = points;
        else
            _cachedData = points;

        return points;
    }

    /// <summary>
    /// Gives figures only for the numeric-list path and returns false otherwise, with count 0.
    /// Count includes non-finite entries, while min and max cover finite ones only; if none is
    /// finite, hasValue stays false and min and max keep their MaxValue and MinValue starting
    /// values. With includeStats false only the count is filled.
    /// </summary>
    internal bool TryGetValueRange(bool includeStats, out int count, out double min, out double max, out bool hasValue)
    {
        count = 0;
        min = double.MaxValue;
        max = double.MinValue;
        hasValue = false;

        // Refreshes the buffers first so the range reflects the current source.
        if (!RefreshFinancialBuffers())
            return false;

        count = _financialDoubleBuffer.Count;
        if (!includeStats)
            return true;

        foreach (var value in _financialDoubleBuffer)
        {
            if (!double.IsFinite(value))
                continue;

            min = Math.Min(min, value);
            max = Math.Max(max, value);
            hasValue = true;
        }

        return true;
    }

    private bool TryGetFinancialSource(out IList source)
    {
        // The numeric-list path applies only with no source series, no category path, and an IList
        // ItemsSource whose first item ChartPointMath.HasNumericFirstItem accepts.
        if (SourceSeries == null && string.IsNullOrEmpty(CategoryPath) && ItemsSource is IList itemsSource && ChartPointMath.HasNumericFirstItem(itemsSource))
        {
            source = itemsSource;
            return true;
        }

        source = Array.Empty<double>();
        return false;
    }

    private bool RefreshFinancialBuffers()
    {
        // Leaving the numeric path drops both buffers, so a later return starts with a full
        // recompute.
        if (Period <= 0 || !TryGetFinancialSource(out var source))
        {
            ResetFinancialBuffers();
            return false;
        }

        // For Incremental, DetermineFinancialRefreshMode has already written the changed range
        // into the buffer, so only the point caches are cleared; None leaves everything as it is.
        var refreshMode = DetermineFinancialRefreshMode(source);
        if (refreshMode == CacheStatus.FullRecompute)
        {
            FullFinancialRefresh(source);
        }
        else if (refreshMode == CacheStatus.Incremental)
        {
            InvalidateCachedData();
        }

        // True for every mode, including no change, since the buffers now match the source.
        return true;
    }

    private CacheStatus DetermineFinancialRefreshMode(IList source)
    {
        // Any change in length, period or type forces a full recompute. Example: appending one
        // item to a 100-item list gives 101 against 100 buffered entries and takes the full path;
        // only same-length edits reach the diff below.
        if (!_hasCachedData ||
            _financialDoubleBuffer.Count != source.Count ||
            _financialAuxiliaryBuffer.Count != source.Count ||
            _cachedPeriod != Period ||
            _cachedMovingAverageType != MovingAverageType)
        {
            return CacheStatus.FullRecompute;
        }

        // Types other than simple and weighted have no range update, so any difference from the
        // snapshot means recomputing everything.
        if (MovingAverageType is not (MovingAverageType.Simple or MovingAverageType.Weighted))
        {
            if (!SourceCache.ListDiffers(source, _financialAuxiliaryBuffer))
                return CacheStatus.None;

            return CacheStatus.FullRecompute;
        }

        // UpdateAndDiff compares the current source with the snapshot and writes the changed
        // entries into it. A change it cannot express as a single range asks for a full refresh.
        var changes = SourceCache.UpdateAndDiff(source, _financialAuxiliaryBuffer);
        if (changes.RequiresFullRecompute)
            return CacheStatus.FullRecompute;

        if (!changes.HasChanges)
            return CacheStatus.None;

        // Only the changed range is recomputed in place in _financialDoubleBuffer.
        if (MovingAverageType == MovingAverageType.Simple)
        {
            // Passes the first and last changed indexes so the calculator updates the affected
            // entries of the existing buffer rather than rebuilding it.
            MovingAverageCalculator.ComputeSimpleRange(source, Period, changes.FirstChangedIndex, changes.LastChangedIndex, _financialDoubleBuffer);
            return CacheStatus.Incremental;
        }

        MovingAverageCalculator.ComputeWeightedRange(source, Period, changes.FirstChangedIndex, changes.LastChangedIndex, _financialDoubleBuffer);
        return CacheStatus.Incremental;
    }

    private void FullFinancialRefresh(IList source)
    {
        // Rebuilds the averages and the source snapshot together, then records period, type and
        // count so later calls to DetermineFinancialRefreshMode can detect changes.
        MovingAverageCalculator.CalculateFromSeries(source, Period, MovingAverageType, _financialDoubleBuffer);
        SourceCache.CopyIntoTarget(source, _financialAuxiliaryBuffer);
        _cachedPeriod = Period;
        _cachedMovingAverageType = MovingAverageType;
        _hasCachedData = true;
        _cacheSourceCount = source.Count;

        // The point caches were built from the earlier data and must be rebuilt.
        InvalidateCachedData();
    }

    private void ResetFinancialBuffers()
    {
        _financialDoubleBuffer.Clear();
        _financialAuxiliaryBuffer.Clear();
        // -1 never equals a valid Period, so the next refresh is full.
        _cachedPeriod = -1;
        _hasCachedData = false;
    }

    private void InvalidateCachedData()
    {
        _cachedData = null;
        _cachedFinancialData = null;
        // Clearing the key flag makes the next GetCachedData store a fresh key even when the hash
        // still matches.
        _hasCacheMetadata = false;
    }

    /// <summary>
    /// HashCode combines values in order, so reordering points changes the result; category and
    /// data item contribute through their own GetHashCode.
    /// </summary>
    private static int CreateSourceHashCode(IReadOnlyList<CartesianDataPointWithItem> sourcePoints)
    {
        var hash = new HashCode();
        hash.Add(sourcePoints.Count);

        foreach (var point in sourcePoints)
        {
            hash.Add(point.Category);
            hash.Add(point.Value);
            hash.Add(point.DataItem);
        }

        return hash.ToHashCode();
    }

    private List<CartesianDataPointWithItem> GetSourceDataPoints()
    {
        // A source series set to this series itself is ignored; otherwise GetDataPointsWithItems
        // would call back into this series' own moving average without end.
        if (SourceSeries is { } sourceSeries && sourceSeries != this)
            return sourceSeries.GetDataPointsWithItems().ToList();

        // base.GetDataPointsWithItems reads this series' own items rather than the moving-average
        // override.
        return base.GetDataPointsWithItems().ToList();
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        // When the numeric-list buffers apply and SeriesRenderer.DrawCartesianLine reports
        // success, that draw is the whole render; otherwise the point-based path below runs.
        if (TryFastAppendFinancialLine(in context))
            return;

        var chart = context.Chart;
        var dc = context.DrawingContext;
        var plotArea = context.PlotArea;
        var categoryMap = context.CategoryMap;

        var strokeBrush = context.StrokeBrush;

        // Use GetCachedData() instead of GetDataPointsWithItems() for optimized rendering
        var movingAverageData = GetCachedData();

        // Check if we have continuous horizontal axis
        var useContinuousAxis = chart.IsContinuousHorizontalAxis(this);
        // Fewer than two points cannot form a line; on a category axis a non-positive category
        // count also stops drawing.
        var categoryCount = context.GetEffectiveCategoryCount(movingAverageData.Count);
        if (movingAverageData.Count < 2 || (!useContinuousAxis && categoryCount <= 0))
            return;

        // Calculate all positions first (separate from rendering)
        var geometryData = new List<(MovingAveragePoint Item, Point Point, int Index)>();
        var markerData = new List<(MovingAveragePoint Item, Point Point, int Index)>();
        (MovingAveragePoint Item, Point Point, int Index)? previousContinuousPoint = null;
        var continuousMergeX = double.NaN;
        var continuousMergeY = false;
        for (var index = 0; index < movingAverageData.Count; index++)
        {
            var item = movingAverageData[index];
            var category = item.Category;
            var value = item.Value;

            double positionRatio = 0;
            double x;
            if (useContinuousAxis)
            {
                // Points whose category cannot be placed on the axis are skipped on both axis
                // kinds.
                if (!chart.TryGetContinuousPosition(category, categoryMap, context.MinX, context.MaxX, useContinuousAxis, out positionRatio))
                    continue;
                x = plotArea.Left + chart.HorizontalValueToNormalizedPosition(positionRatio, context.MinX, context.MaxX) * plotArea.Width;
            }
            else
            {
                if (!chart.TryGetCartesianXPosition(plotArea, category, categoryMap, context.MinX, context.MaxX, useContinuousAxis, out x))
                    continue;
            }
            var y = plotArea.Bottom - chart.ValueToNormalizedPosition(value, context.AxisMin, context.AxisMax) * plotArea.Height;

            var point = new Point(x, y);
            var pointData = (item, point, index);
            // On a continuous axis AddContinuousLinePoint decides how the point joins the line,
            // carrying the previous point and merge state between iterations by ref. Markers then
            // get their own position lookup, so a point can have a marker without a line vertex or
            // the reverse.
            if (useContinuousAxis)
                CartesianChart.AddContinuousLinePoint(geometryData, pointData, positionRatio, context.MinX, context.MaxX, ref previousContinuousPoint, ref continuousMergeX, ref continuousMergeY);
            else
                geometryData.Add(pointData);

            // Store marker data separately for rendering markers later
            if (chart.TryGetCartesianXPosition(plotArea, category, categoryMap, context.MinX, context.MaxX, useContinuousAxis, out x))
                markerData.Add((item, new Point(x, y), index));
        }

        // Decimate the line geometry
        if (!HasCachedPoints)
        {
            // Decimation against the plot width runs only when HasCachedPoints is false, and it
            // thins only the line vertices; markers and hit regions still use every entry of
            // markerData.
            geometryData = CartesianChart.DecimatePoints(geometryData, plotArea.Width, p => p.Point.X, p => p.Point.Y);
        }

        if (geometryData.Count < 2)
            return;

        // Render the line as a single merged path, or per-segment for gradient/highlight support.
        var dashStyle = StrokeDashStyle;
        var sameSeriesHighlight = IsHighlightEnabled && chart.HasHoveredPoint(this);
        // Per-segment drawing is needed when a brush path colours points or a hovered point dims
        // the others; otherwise one path with one pen is drawn.
        var usePerSegmentRendering = !string.IsNullOrEmpty(PointBrushPath) || sameSeriesHighlight;

        // Skip labels and hit regions for large point counts
        var usePerformanceMarkers = markerData.Count > 1000;

        // Render diagnostics
        if (chart.AreRenderDiagnosticsEnabled)
        {
            chart.RecordRenderSourceDataPoints(_cacheSourceCount);
            chart.RecordRenderedDataPoints(geometryData.Count);
            chart.RecordDecimatedDataPoints(_cacheSourceCount, geometryData.Count);
            // One geometry per segment in per-segment mode, so 50 vertices record 49, otherwise
            // one path.
            chart.RecordRenderGeometry(usePerSegmentRendering ? Math.Max(1, geometryData.Count - 1) : 1);
        }

        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, chart.IsZoomed, 0))
        {
            if (usePerSegmentRendering)
            {
                for (var i = 1; i < geometryData.Count; i++)
                {
                    var previous = geometryData[i - 1];
                    var current = geometryData[i];
                    // Each segment takes the brush of its end point's data item.
                    var coloredBrush = GetPointBrush(current.Item.DataItem, strokeBrush) ?? strokeBrush;
                    var pen = PenCache.GetPen(coloredBrush, StrokeThickness, dashStyle,
                        StrokeLineCap, StrokeLineJoin);

                    // While a point in this series is hovered, segments ending at any other point
                    // are drawn at 30% opacity.
                    using (sameSeriesHighlight && !chart.IsDataPointHovered(this, current.Index) ? dc.PushOpacity(0.3) : default)
                    {
                        dc.DrawLine(pen, previous.Point, current.Point);
                    }
                }
            }
            else
            {
                // Single-pen continuous polyline.
                var pen = PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle,
                    StrokeLineCap, StrokeLineJoin);

                var lineGeometry = new StreamGeometry();
                using (var geometryContext = lineGeometry.Open())
                {
                    // The figure is unfilled and left open, so the line is only stroked and not
                    // closed back to its start.
                    geometryContext.BeginFigure(geometryData[0].Point, false);
                    for (var i = 1; i < geometryData.Count; i++)
                    {
                        geometryContext.LineTo(geometryData[i].Point, true);
                    }
                    geometryContext.EndFigure(false);
                    dc.DrawGeometry(null, pen, lineGeometry);
                }
            }
        }

        // Render markers and labels separately
        if (ShowMarkers || ShowLabels)
        {
            var visibleMarkerPadding = chart.CalculateMarkerPadding();
            // Markers get a separate clip that is passed the chart's marker padding, unlike the
            // line clip.
            using var markerClip = ChartBase.PushAnimatedClip(
                dc, plotArea, AnimationProgress, true, visibleMarkerPadding);
            foreach (var (item, point, index) in markerData)
            {
                using (sameSeriesHighlight && !chart.IsDataPointHovered(this, index)
                           ? dc.PushOpacity(0.3)
                           : default)
                {
                    if (ShowMarkers)
                    {
                        chart.DrawSeriesMarker(
                            dc, point, this, strokeBrush, strokeBrush,
                            MarkerSize, item.DataItem, dashStyle);
                    }

                    // usePerformanceMarkers is set once markerData holds more than 1000 points;
                    // markers are still drawn, but labels and the hit regions below are not.
                    if (ShowLabels && !usePerformanceMarkers)
                    {
                        chart.DrawSeriesLabel(dc, point, item.Category, item.Value, this);
                    }
                }
            }
        }

        // Add interaction regions if hover is enabled (skip for performance mode)
        if (!usePerformanceMarkers && chart.HasSeriesPointerInteractions(this))
        {
            // Hit squares are at least 30 units wide: MarkerSize 8 gives a 30 by 30 box from X-15
            // to X+15, while MarkerSize 40 gives 40.
            var hitSize = Math.Max(30, MarkerSize);
            foreach (var (item, point, index) in markerData)
            {
                var hitBounds = new Rect(point.X - hitSize / 2, point.Y - hitSize / 2, hitSize, hitSize);
                // The index is the point's position in the finite-only cached list.
                chart.HitRegions.Add(new DataPointHitRegion(hitBounds, this, index, item.Category, item.Value, item.DataItem));
            }
        }
    }

    /// <summary>
    /// Refreshing here keeps TryGetValueRange and the drawn line based on the same buffers.
    /// </summary>
    private bool TryFastAppendFinancialLine(in SeriesRenderContext context)
    {
        if (!RefreshFinancialBuffers())
            return false;

        return SeriesRenderer.DrawCartesianLine(in context, this, _financialDoubleBuffer,
            _financialDoubleBuffer.Count);
    }

    /// <summary>
    /// Renders this <see cref="MovingAverageSeries"/> as an overlay on a financial chart,
    /// including its line, markers, labels and hit regions.
    /// </summary>
    /// <param name="context">The immutable financial overlay render context.</param>
    public void RenderFinancialOverlay(in FinancialOverlayRenderContext context)
    {
        // Uses the finite-only points; a point is skipped when its category cannot be turned into
        // a date or the context cannot project it.
        var movingAverageData = GetCachedData();
        if (movingAverageData.Count < 2)
            return;

        // Project each calculated point to a screen position on the financial chart.
        var geometryData = new List<(MovingAveragePoint Item, Point Point, int Index)>();
        for (var index = 0; index < movingAverageData.Count; index++)
        {
            var item = movingAverageData[index];
            if (!TryGetFinancialOverlayDateTime(item.Category, out var dateTime))
                continue;
            if (!context.TryValueToPoint(dateTime, item.Value, out var point))
                continue;

            geometryData.Add((item, point, index));
        }

        if (geometryData.Count < 2)
            return;

        // As in RenderSeries, decimation runs only when HasCachedPoints is false.
        if (!HasCachedPoints)
        {
            geometryData = CartesianChart.DecimatePoints(geometryData, context.PlotArea.Width,
                p => p.Point.X, p => p.Point.Y);
        }

        var dc = context.DrawingContext;
        var chart = context.Chart;
        var strokeBrush = context.StrokeBrush;
        var dashStyle = StrokeDashStyle;
        var sameSeriesHighlight = IsHighlightEnabled && chart.HasHoveredPoint(this);
        var usePerSegmentRendering = !string.IsNullOrEmpty(PointBrushPath) || sameSeriesHighlight;

        // Here the 1000-point threshold counts the decimated line points, and markers and labels
        // below are drawn only at those points.
        var usePerformanceMarkers = geometryData.Count > 1000;

        if (chart.AreRenderDiagnosticsEnabled)
        {
            chart.RecordRenderSourceDataPoints(_cacheSourceCount);
            chart.RecordRenderedDataPoints(geometryData.Count);
            chart.RecordDecimatedDataPoints(_cacheSourceCount, geometryData.Count);
            chart.RecordRenderGeometry(usePerSegmentRendering ? Math.Max(1, geometryData.Count - 1) : 1);
        }

        // The line clip passes false where RenderSeries passes the chart's zoom state.
        using (ChartBase.PushAnimatedClip(dc, context.PlotArea, AnimationProgress, false, 0))
        {
            if (usePerSegmentRendering)
            {
                for (var i = 1; i < geometryData.Count; i++)
                {
                    var previous = geometryData[i - 1];
                    var current = geometryData[i];
                    var coloredBrush = GetPointBrush(current.Item.DataItem, strokeBrush) ?? strokeBrush;
                    var pen = PenCache.GetPen(coloredBrush, StrokeThickness, dashStyle,
                        StrokeLineCap, StrokeLineJoin);

                    using (sameSeriesHighlight && !chart.IsDataPointHovered(this, current.Index)
                               ? dc.PushOpacity(0.3)
                               : default)
                    {
                        dc.DrawLine(pen, previous.Point, current.Point);
                    }
                }
            }
            else
            {
                var pen = PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle,
                    StrokeLineCap, StrokeLineJoin);

                var lineGeometry = new StreamGeometry();
                using (var geometryContext = lineGeometry.Open())
                {
                    geometryContext.BeginFigure(geometryData[0].Point, false);
                    for (var i = 1; i < geometryData.Count; i++)
                    {
                        geometryContext.LineTo(geometryData[i].Point, true);
                    }
                    geometryContext.EndFigure(false);
                    dc.DrawGeometry(null, pen, lineGeometry);
                }
            }
        }

        if (ShowMarkers || ShowLabels)
        {
            foreach (var pointData in geometryData)
            {
                var item = pointData.Item;
                var point = pointData.Point;
                var originalIndex = pointData.Index;

                using (sameSeriesHighlight && !chart.IsDataPointHovered(this, originalIndex)
                           ? dc.PushOpacity(0.3)
                           : default)
                {
                    if (ShowMarkers)
                    {
                        chart.DrawSeriesMarker(
                            dc, point, this, strokeBrush, strokeBrush,
                            MarkerSize, item.DataItem, dashStyle);
                    }

                    if (ShowLabels && !usePerformanceMarkers)
                    {
                        chart.DrawSeriesDataLabel(dc, point, item.Category, item.Value, this);
                    }
                }
            }
        }

        if (!usePerformanceMarkers && chart.HasSeriesPointerInteractions(this))
        {
            var hitSize = Math.Max(30, MarkerSize);
            foreach (var pointData in geometryData)
            {
                var item = pointData.Item;
                var point = pointData.Point;
                // Index refers to the finite-only cached list, the same index given to
                // IsDataPointHovered above.
                var originalIndex = pointData.Index;
                var hitBounds = new Rect(point.X - hitSize / 2, point.Y - hitSize / 2, hitSize, hitSize);
                chart.HitRegions.Add(new DataPointHitRegion(
                    hitBounds, this, originalIndex, item.Category, item.Value, item.DataItem));
            }
        }
    }

    /// <summary>
    /// Accepts DateTime as is, DateTimeOffset converted to its UTC time, and non-empty strings that
    /// DateTime.TryParse accepts under the current culture; anything else, null included, fails.
    /// </summary>
    private static bool TryGetFinancialOverlayDateTime(object? category, out DateTime dateTime)
    {
        switch (category)
        {
            case DateTime value:
                dateTime = value;
                return true;
            case DateTimeOffset value:
                dateTime = value.UtcDateTime;
                return true;
            case string { Length: > 0 } value when DateTime.TryParse(value, out var parsed):
                dateTime = parsed;
                return true;
            default:
                dateTime = default;
                return false;
        }
    }

    /// <summary>
    /// Returns the finite moving-average values whose dates are among the visible dates.
    /// </summary>
    /// <param name="visibleDates">The visible dates of the financial chart.</param>
    public IEnumerable<double> GetFinancialOverlayValues(IReadOnlyCollection<DateTime> visibleDates)
    {
        // With no visible dates nothing can match, so enumeration ends before the cache is read.
        if (visibleDates.Count == 0)
            yield break;

        foreach (var point in GetCachedData())
        {
            if (!double.IsFinite(point.Value))
                continue;
            if (!TryGetFinancialOverlayDateTime(point.Category, out var dateTime))
                continue;
            // Matches need equal ticks; DateTime equality ignores Kind, so a converted UTC time
            // matches any date with the same ticks.
            if (!visibleDates.Contains(dateTime))
                continue;

            yield return point.Value;
        }
    }

    /// <summary>
    /// Resolves per-point brush from a data item using <see cref="PointBrushPath"/>.
    /// </summary>
    private IBrush? GetPointBrush(object? dataItem, IBrush? fallback)
    {
        if (dataItem == null || string.IsNullOrEmpty(PointBrushPath))
            return fallback; // Use the series fallback when no point override applies

        // A null from the property lookup also falls back.
        return PropertyAccessor.GetPropertyValue<IBrush>(dataItem, PointBrushPath) ?? fallback;
    }

    /// <summary>
    /// Carries the source data item so per-point brushes, markers and hit regions can read it.
    /// </summary>
    private readonly record struct MovingAveragePoint(object? Category, double Value, object? DataItem = null);

    void IFinancialChartOverlaySeries.RenderFinancialOverlay(in FinancialOverlayRenderContext context)
    {
        // Forwards to the public method so both entry points draw the same way.
        RenderFinancialOverlay(context);
    }
}
