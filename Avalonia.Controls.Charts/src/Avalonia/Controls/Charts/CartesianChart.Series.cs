using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// The members the series, indicators, the trackball and the shared renderer call on the chart:
/// point resolution, screen positions, reusable buffers and render diagnostics. Several of them
/// are the same operation under the names their callers use.
/// </summary>
public partial class CartesianChart
{
    /// <summary>
    /// A data point resolved to the screen: its index in the series, category, value, source item
    /// and position.
    /// </summary>
    public readonly struct ChartPoint
    {
        public ChartPoint(int index, object? category, double value, object? item, Point point)
        {
            Index = index;
            Category = category;
            Value = value;
            Item = item;
            Point = point;
        }

        internal ChartPoint(ResolvedCartesianPoint point)
            : this(point.DataPointIndex, point.Category, point.Value, point.DataItem, point.ScreenPoint)
        {
        }

        public int Index { get; }
        public object? Category { get; }
        public double Value { get; }
        public object? Item { get; }
        public Point Point { get; }

        public int DataIndex => Index;
        public object? DataItem => Item;
        public object? PointData => Item;
        public object? GroupCategory => Category;
        public double DisplayValue => Value;
        public Point Position => Point;
        public Point Coordinate => Point;
        public Point position => Point;
        public object? brushTag => Item;
        public object? tooltip => Category;
        public double label => Value;
        public int index => Index;
    }

    /// <summary>
    /// The categories and ranges of the data as last computed: the state that the trackball and
    /// the indicators lay themselves out against.
    /// </summary>
    internal readonly struct ChartRenderState
    {
        public ChartRenderState(DataBounds bounds, int visibleStartIndex, int visibleEndIndex)
        {
            Categories = bounds.Items;
            Minimum = bounds.Minimum;
            Maximum = bounds.Maximum;
            CachedHorizontalMinimum = bounds.Spacing;
            CachedHorizontalMaximum = bounds.Padding;
            VisibleStartIndex = visibleStartIndex;
            VisibleEndIndex = visibleEndIndex;
        }

        public List<object> Categories { get; }
        public double Minimum { get; }
        public double Maximum { get; }
        public double CachedHorizontalMinimum { get; }
        public double CachedHorizontalMaximum { get; }
        public int VisibleStartIndex { get; }
        public int VisibleEndIndex { get; }
    }

    #region Reusable buffers

    internal List<Point> PointsBuffer => seriesPoints;
    internal List<Point> BottomPointsBuffer => secondaryPoints;
    internal List<CartesianDataPointWithItem> HitDataBuffer => dataPointsWithItems;
    internal Dictionary<int, double> StackLowerSumsBuffer => columnWidths;

    /// <summary>Gets the number of bar series that share each category.</summary>
    internal int GroupedSeriesCount => VisibleRowCount;

    #endregion

    #region Point resolution

    internal List<Point> ResolveSeriesPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        GetSeriesPixelPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    /// <summary>The visible resolved points, for markers, labels and hit regions.</summary>
    internal List<ChartPoint> ResolveSeriesPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX, bool rejectXOutOfRange, bool isBarSeries, bool skipYClip) =>
        ToChartPoints(CreatePlotPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX, rejectXOutOfRange, isBarSeries, skipYClip));

    internal List<Point> ComputeSeriesPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        GetSeriesPixelPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    internal List<Point> GetCachedPixelPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        GetSeriesPixelPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    internal List<Point> CollectPointRenderInputs(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        GetSeriesPixelPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    /// <summary>The resolved points for a line's geometry, keeping the neighbours just outside the range.</summary>
    internal List<ChartPoint> ResolveSeriesPointsWithItems(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        ToChartPoints(CreateSeriesPlotPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX));

    internal List<ChartPoint> ResolveSeriesPointsWithItems(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX, bool rejectXOutOfRange, bool isBarSeries, bool skipYClip) =>
        ResolveSeriesPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX, rejectXOutOfRange, isBarSeries, skipYClip);

    internal List<ChartPoint> CreateSeriesPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX, bool rejectXOutOfRange, bool isBarSeries, bool skipYClip) =>
        ResolveSeriesPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX, rejectXOutOfRange, isBarSeries, skipYClip);

    internal List<ChartPoint> CollectRenderedPointInputs(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX, bool rejectXOutOfRange, bool isBarSeries, bool skipYClip) =>
        ResolveSeriesPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX, rejectXOutOfRange, isBarSeries, skipYClip);

    internal List<ChartPoint> GetCachedResolvedPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX, bool includeVisibleOnly, bool ignoreBarShiftWhenRequested, bool visitEachValueDataPoint) =>
        ResolveSeriesPoints(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX, includeVisibleOnly, ignoreBarShiftWhenRequested, visitEachValueDataPoint);

    internal List<ChartPoint> GetCachedGeometryResolvedPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        ResolveSeriesPointsWithItems(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    internal List<ChartPoint> ResolveGeometryPoints(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        ResolveSeriesPointsWithItems(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    internal List<ChartPoint> CollectSegmentPointInputs(Rect plotArea, CartesianSeries series, List<object> categories, double axisMin, double axisMax, Dictionary<object, int> categoryMap, double minX, double maxX) =>
        ResolveSeriesPointsWithItems(plotArea, series, categories, axisMin, axisMax, categoryMap, minX, maxX);

    private static List<ChartPoint> ToChartPoints(List<ResolvedCartesianPoint> points)
    {
        var result = new List<ChartPoint>(points.Count);
        foreach (var point in points)
            result.Add(new ChartPoint(point));
        return result;
    }

    /// <summary>The stacked area's points: one per category, the values of a category added up.</summary>
    internal IReadOnlyList<CartesianDataPointWithItem> GetRolledDataPoints(CartesianSeries series)
    {
        var rolled = new List<CartesianDataPointWithItem>();
        var index = new Dictionary<object, int>();
        foreach (var point in series.GetDataPointsWithItems())
        {
            if (point.Category == null || !double.IsFinite(point.Value))
                continue;
            if (index.TryGetValue(point.Category, out var i))
                rolled[i] = rolled[i] with { Value = rolled[i].Value + point.Value };
            else
            {
                index[point.Category] = rolled.Count;
                rolled.Add(point);
            }
        }

        return rolled;
    }

    internal IEnumerable<double> GetSeriesValues(CartesianSeries series) => series.GetDataPoints().Select(p => p.Value);

    internal static List<T> DecimatePoints<T>(List<T> points, double viewportWidth, Func<T, double> xSelector, params Func<T, double>[] valueSelectors) =>
        Decimate(points, viewportWidth, xSelector, valueSelectors);

    internal static List<T> DecimatePixelPointsByXY<T>(List<T> points, double viewportWidth, Func<T, double> xSelector, List<T> target, params Func<T, double>[] valueSelectors) =>
        DecimateInto(points, viewportWidth, xSelector, target, valueSelectors);

    internal static void AddContinuousLinePoint<T>(List<T> points, T point, double x, double minimum, double maximum, ref T? lastCandidate, ref double lastCandidateX, ref bool hasLastCandidate) where T : struct =>
        AddWithDecimation(points, point, x, minimum, maximum, ref lastCandidate, ref lastCandidateX, ref hasLastCandidate);

    internal static void AppendContinuousLineRenderPoint<T>(List<T> points, T point, double x, double minimum, double maximum, ref T? lastCandidate, ref double lastCandidateX, ref bool hasLastCandidate) where T : struct =>
        AddWithDecimation(points, point, x, minimum, maximum, ref lastCandidate, ref lastCandidateX, ref hasLastCandidate);

    internal static void AppendContinuousValuePixelSimplified<T>(List<T> points, T point, double x, double minimum, double maximum, ref T? lastCandidate, ref double lastCandidateX, ref bool hasLastCandidate) where T : struct =>
        AddWithDecimation(points, point, x, minimum, maximum, ref lastCandidate, ref lastCandidateX, ref hasLastCandidate);

    #endregion

    #region Horizontal positions

    /// <summary>Whether the series is plotted against a continuous (numeric or date) horizontal axis.</summary>
    internal bool IsContinuousHorizontalAxis(CartesianSeries series) => CanPlotContinuous(series);

    internal bool IsCategoricalHorizontalAxis(CartesianSeries series) => !CanPlotContinuous(series);

    internal bool UsesSparseVisibleDataSeries(CartesianSeries series) => CanPlotContinuous(series);

    internal bool IsDownsamplingActive(CartesianSeries series) => CanPlotContinuous(series);

    internal bool HasCustomStrokeThicknessFunction(CartesianSeries series) => CanPlotContinuous(series);

    internal bool UsesDateTimeHorizontalAxis() => IsHorizontalContinuous();

    internal bool TryGetContinuousPosition(object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double value) =>
        TryGetPlotValue(category, categoryMap, minX, maxX, continuous, out value, false);

    internal bool TryGetContinuousPlotX(object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double value, bool rejectXOutOfRange) =>
        TryGetPlotValue(category, categoryMap, minX, maxX, continuous, out value, rejectXOutOfRange);

    internal bool TryResolveContinuousCategoryValue(object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double value, bool rejectXOutOfRange) =>
        TryGetPlotValue(category, categoryMap, minX, maxX, continuous, out value, rejectXOutOfRange);

    internal bool TryGetCartesianXPosition(Rect plotArea, object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double x) =>
        TryGetScreenX(plotArea, category, categoryMap, minX, maxX, continuous, out x);

    internal bool TryGetPlotCenterX(Rect plotArea, object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double x, bool rejectXOutOfRange) =>
        TryGetScreenX(plotArea, category, categoryMap, minX, maxX, continuous, out x, rejectXOutOfRange);

    internal bool TryResolveCategoryX(Rect plotArea, object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double x, bool rejectXOutOfRange) =>
        TryGetScreenX(plotArea, category, categoryMap, minX, maxX, continuous, out x, rejectXOutOfRange);

    internal bool TryGetCategoryCenterPosition(Rect plotArea, object? category, Dictionary<object, int>? categoryMap, double minX, double maxX, bool continuous, out double x, bool rejectXOutOfRange) =>
        TryGetScreenX(plotArea, category, categoryMap, minX, maxX, continuous, out x, rejectXOutOfRange);

    internal Dictionary<object, int> CreateCategoryIndexMap(List<object> categories) => GetCategoryMap(categories);

    /// <summary>The number of categories up to the given maximum position.</summary>
    internal static int GetCategoryIndex(IReadOnlyList<object> categories, double maximum) => GetPointCount(categories, maximum);

    internal static double GetCategorySpan(IReadOnlyList<object> categories, double maximum) => GetPointCount(categories, maximum);

    internal static double GetUpperVisibleCategoryIndex(IReadOnlyList<object> categories, double maximum) => GetClampedMaxValue(categories, maximum);

    internal string GetFormattedCategory(object? category, double horizontalSpacing) =>
        category == null ? string.Empty : FormatLabelText(category, horizontalSpacing);

    /// <summary>The number of the series' points within the horizontal range, counting no further than limit.</summary>
    internal int GetCappedVisibleSeriesDataPointCount(CartesianSeries series, Dictionary<object, int>? categoryMap, double minX, double maxX, int limit) =>
        CountPointsInRange(series, categoryMap, minX, maxX, limit);

    internal int GetRenderableMarkerCount(CartesianSeries series, Dictionary<object, int>? categoryMap, double minX, double maxX, int limit) =>
        CountPointsInRange(series, categoryMap, minX, maxX, limit);

    internal int EstimateVisibleHitRegionCategoryCount(CartesianSeries series, Dictionary<object, int>? categoryMap, double minX, double maxX, int limit) =>
        CountPointsInRange(series, categoryMap, minX, maxX, limit);

    #endregion

    #region Ranges and zoom

    internal ChartRenderState ResolveCachedSeriesDataWindow()
    {
        var bounds = ComputeDataBounds();
        var last = Math.Max(0, bounds.Items.Count - 1);
        var start = MinXOverride is double min ? Math.Clamp((int)Math.Floor(min), 0, last) : 0;
        var end = MaxXOverride is double max ? Math.Clamp((int)Math.Ceiling(max), 0, last) : last;
        return new ChartRenderState(bounds, start, end);
    }

    internal (double min, double max, double step) GetSecondaryVisibleValueRange() => GetSecondaryNiceRange();

    /// <summary>The nice value range of the data between two category indexes.</summary>
    internal (double min, double max, double step) GetVisibleValueRange(int startIndex, int endIndex)
    {
        double min = double.PositiveInfinity, max = double.NegativeInfinity;
        foreach (var series in Series2)
        {
            if (!series.IsVisible || series.YAxisPosition == YAxisPosition.Secondary)
                continue;
            var i = 0;
            foreach (var point in series.GetDataPoints())
            {
                if (i >= startIndex && i <= endIndex && double.IsFinite(point.Value))
                {
                    min = Math.Min(min, point.Value);
                    max = Math.Max(max, point.Value);
                }
                i++;
            }
        }

        if (!double.IsFinite(min))
        {
            var bounds = ComputeDataBounds();
            (min, max) = (bounds.Minimum, bounds.Maximum);
        }

        return GetVerticalRange(min, max);
    }

    internal (double min, double max, double step) GetVisibleHorizontalRange(double dataMin, double dataMax) => GetHorizontalRange(dataMin, dataMax);

    internal double? GetVerticalMinimumOverride() => MinYOverride;

    internal double? GetVerticalMaximumOverride() => MaxYOverride;

    internal double? HorizontalMinimumOverride => MinXOverride;

    internal double? HorizontalMaximumOverride => MaxXOverride;

    /// <summary>The plot area of the last layout.</summary>
    internal Rect GetLastPlotBounds() => LastPlotBounds;

    internal double NormalizeValueToUnitRange(ChartAxis? axis, double value, double axisMin, double axisMax) => ValueToAxisPosition(axis, value, axisMin, axisMax);

    internal double GetNormalizedValue(ChartAxis? axis, double value, double axisMin, double axisMax) => ValueToAxisPosition(axis, value, axisMin, axisMax);

    internal static int GetDateTimeLabelInterval(DateTimeAxis axis, DateTime first, DateTime last, int desiredTicks) =>
        Math.Max(1, ComputeDateStepCount(axis, first, last, desiredTicks));

    #endregion

    #region Padding, brushes and labels

    internal double GetMarkerClipPadding(CartesianSeries series) => GetSeriesMarkerPadding(series);

    internal double GetSeriesOffsetPixels(CartesianSeries series) => GetSeriesMarkerPadding(series);

    internal double ComputeSparseMarkerDepthBiasPixels(CartesianSeries series) => GetSeriesMarkerPadding(series);

    internal double GetSeriesAnimationScale(CartesianSeries series) => GetSeriesMarkerPadding(series);

    internal IBrush ResolveItemBrush(object? item, string? path, IBrush fallback) => GetPointBrush(item, path, fallback) ?? fallback;

    internal IBrush GetSegmentPointBrush(object? item, string? path, IBrush fallback) => GetPointBrush(item, path, fallback) ?? fallback;

    internal IBrush GetPointStrokeBrush(object? item, string? path, IBrush fallback) => GetPointBrush(item, path, fallback) ?? fallback;

    internal override IBrush ResolvePointBrush(object? item, string? path, IBrush fallback) => GetPointBrush(item, path, fallback) ?? fallback;

    /// <summary>
    /// Whether the series needs its points drawn one by one: a point of it is hovered or selected.
    /// </summary>
    internal bool HasHoveredOrSelectedPoint(CartesianSeries series) => HasHoveredPoint(series) || series.SelectedIndexes.Count > 0;

    internal bool IsUsingGpuAcceleration(CartesianSeries series) => false;

    internal bool AreHitRegionsEnabled() => IsInteractive();

    internal double GetEffectiveMarkerStrokeThickness(CartesianSeries series) =>
        double.IsNaN(series.MarkerStrokeThickness) ? series.StrokeThickness : series.MarkerStrokeThickness;

    internal void DrawValueLabel(DrawingContext context, Point point, object? category, double value, CartesianSeries series) =>
        DrawSeriesDataLabel(context, point, category, value, series);

    internal void DrawLabel(DrawingContext context, Point point, object? category, double value, CartesianSeries series) =>
        DrawSeriesDataLabel(context, point, category, value, series);

    internal void DrawSeriesLabel(DrawingContext context, Point point, object? category, double value, CartesianSeries series) =>
        DrawSeriesDataLabel(context, point, category, value, series);

    internal void DrawDataPointLabel(DrawingContext context, Point point, object? category, double value, CartesianSeries series) =>
        DrawSeriesDataLabel(context, point, category, value, series);

    internal static bool BrushesAreEqual(IBrush? left, IBrush? right) =>
        ReferenceEquals(left, right)
        || (left is ISolidColorBrush a && right is ISolidColorBrush b && a.Color == b.Color && a.Opacity.Equals(b.Opacity));

    internal static bool TryResolveEmptyPointValue(double value, EmptyPointMode mode, out double resolved) =>
        TryNormalizeEmptyValue(value, mode, out resolved);

    #endregion

    #region Geometry helpers

    internal static Point Midpoint(Point a, Point b) => GetMidpoint(a, b);

    internal static void AppendLine(StreamGeometryContext context, Point start, Point end) => AppendLineFigure(context, start, end);

    internal static void AddLineSegment(StreamGeometryContext context, Point start, Point end) => AppendLineFigure(context, start, end);

    internal static void AppendQuad(StreamGeometryContext context, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft) =>
        AppendQuadFigure(context, topLeft, topRight, bottomRight, bottomLeft);

    internal static void AddQuadrilateral(StreamGeometryContext context, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft) =>
        AppendQuadFigure(context, topLeft, topRight, bottomRight, bottomLeft);

    /// <summary>A closed band whose top and bottom edges ease between their end heights.</summary>
    internal static void AddSmoothedQuadrilateralToGeometry(StreamGeometryContext context, Point topStart, Point topEnd, Point bottomEnd, Point bottomStart)
    {
        context.BeginFigure(topStart, true);
        AppendSmoothedEdge(context, topStart, topEnd);
        context.LineTo(bottomEnd);
        AppendSmoothedEdge(context, bottomEnd, bottomStart);
        context.EndFigure(true);
    }

    internal static void AddSmoothedLineToGeometry(StreamGeometryContext context, Point start, Point end)
    {
        context.BeginFigure(start, false);
        AppendSmoothedEdge(context, start, end);
        context.EndFigure(false);
    }

    private static void AppendSmoothedEdge(StreamGeometryContext context, Point start, Point end)
    {
        var midX = (start.X + end.X) / 2;
        context.CubicBezierTo(new Point(midX, start.Y), new Point(midX, end.Y), end);
    }

    internal static (BezierSegment LeftSegment, BezierSegment RightSegment, Point SplitPoint) SplitSplineSegment(Point start, Point control1, Point control2, Point end) =>
        SplitBezierSegment(start, control1, control2, end);

    internal static void AppendSplineSegment(StreamGeometryContext context, BezierSegment segment) => AppendBezierFigure(context, segment);

    internal static void AppendSplineFillSegment(StreamGeometryContext context, Point start, Point control1, Point control2, Point end, Point baseStart, Point baseEnd) =>
        AppendCurvedQuadFigure(context, start, control1, control2, end, baseStart, baseEnd);

    #endregion

    #region Notifications and diagnostics

    /// <summary>A series' items changed: the bounds, indicators and legend are computed again.</summary>
    internal void NotifyPointConfigurationChanged()
    {
        InvalidateLegendItems();
        RefreshAllIndicators();
    }

    /// <summary>An indicator's data changed: the bounds are computed again.</summary>
    internal void NotifyIndicatorDataChanged()
    {
        IsSecondaryRangeCached = false;
        CachedBounds = null;
        CachedAutoRange = null;
        RequestUpdate();
    }

    internal void ExportLegendSnapshotCache() => InvalidateLegendItems();

    internal void RecordDiagnosticCounts(int pointCount, int geometryCount)
    {
        RecordRenderSourceDataPoints(pointCount);
        RecordRenderedDataPoints(pointCount);
        RecordRenderGeometry(geometryCount);
    }

    internal void IncrementRenderDiagnosticsCounter(int pointCount, int geometryCount) => RecordDiagnosticCounts(pointCount, geometryCount);

    internal void RecordSeriesDiagnostics(int pointCount, int geometryCount) => RecordDiagnosticCounts(pointCount, geometryCount);

    internal void RecordSeriesGeometry(int pointCount, int geometryCount) => RecordDiagnosticCounts(pointCount, geometryCount);

    /// <summary>A series drew a single primitive, or too few points for more.</summary>
    internal void CountRenderedPrimitive() => RecordRenderGeometry(1);

    internal void IncrementSkippedSeriesRenderCounter() => ResetRenderDiagnostics();

    internal void ResetSeriesDiagnostics() => ResetRenderDiagnostics();

    internal void NotifyNoRenderablePoints() => ResetRenderDiagnostics();

    internal void ResetPointRenderInputsBuffer() => seriesPoints.Clear();

    #endregion
}
