/*
 * Turns a Cartesian series into screen points inside a plot rectangle and draws its trendlines the
 * same way. X is either converted to a number (when CanPlotContinuous reports true, kept in a
 * variable named isCategorical) or replaced by its index in a category map. Y is blended with
 * cached animation values and empty values are resolved per the series' EmptyPointMode. When a
 * numeric X range is set, points outside it are trimmed but the neighbor that crosses each edge is
 * kept, and dense output is thinned to per-bucket minimum and maximum before drawing. Zoom is held
 * in four nullable X/Y overrides; zoom factors compare the zoomed span with the full axis span.
 */
namespace Avalonia.Controls.Charts;

using System.Diagnostics.CodeAnalysis;
using Avalonia.Media;

public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    /// <summary>
    /// These styled-property wrappers only read and write the trackball settings; the drawing that
    /// uses them is elsewhere.
    /// </summary>
    public TrackballMode TrackballMode
    {
        get => this.GetValue(TrackballModeProperty);
        set => this.SetValue(TrackballModeProperty, value);
    }

    public TrackballDisplayMode TrackballDisplayMode
    {
        get => this.GetValue(TrackballDisplayModeProperty);
        set => this.SetValue(TrackballDisplayModeProperty, value);
    }

    public IBrush? TrackballLineStroke
    {
        get => this.GetValue(TrackballLineStrokeProperty);
        set => this.SetValue(TrackballLineStrokeProperty, value);
    }

    public double TrackballLineStrokeThickness
    {
        get => this.GetValue(TrackballLineStrokeThicknessProperty);
        set => this.SetValue(TrackballLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// The previous trackball is disposed before a new one bound to this chart replaces it, so the
    /// method can be called repeatedly; on first use the null-conditional skips the dispose.
    /// </summary>
    private void InitializeTrackball()
    {
        Trackball?.Dispose();
        Trackball = new ChartTrackball(this);
    }

    internal ChartTrackball? Trackball2 => Trackball;

    /// <summary>
    /// A zero xAxisMinimum and xAxisMaximum (the defaults) mean no X range is set; category
    /// placement then falls back to xValues.Count slots, and range trimming is skipped.
    /// </summary>
    private void DrawTrendlines(DrawingContext trendlineContext, Rect bounds, CartesianSeries series, List<object> xValues, Dictionary<object, int>? xValueIndex, double yAxisMinimum, double yAxisMaximum, double xAxisMinimum = 0, double xAxisMaximum = 0)
    {
        if (series.Trendlines.Count == 0)
            return;

        // When this is true, X values are converted numerically; when false, each X is replaced by
        // its category index from xValueIndex.
        bool isCategorical = this.CanPlotContinuous(series);

        // seriesPoints is a buffer shared across calls, so it is cleared first to keep an earlier
        // series' points out of this fit; fitted results are stored on each trendline, not in this
        // buffer.
        seriesPoints.Clear();
        var points = seriesPoints;
        foreach (var (x, y) in series.GetDataPoints())
        {
            if (x is null)
                continue;

            double numericX;
            if (isCategorical)
            {
                if (!this.TryConvertHorizontalValue(x, out numericX))
                    continue;
            }
            else
            {
                if (!TryGetCategoryIndex(x, xValueIndex, out var categoryIndex))
                    continue;
                numericX = categoryIndex;
            }

            // Only X is tested for finiteness here; Y is passed to the fitting functions as it is.
            if (double.IsFinite(numericX))
                points.Add(new Point(numericX, y));
        }

        // A fit needs at least two samples, so a series with fewer draws no trendlines.
        if (points.Count < 2)
            return;

        // The hash of the count and every coordinate is the cache key stored in SampleCount: if
        // the same points arrive on the next render, the hash matches and the stored fit is reused
        // instead of refitted.
        var computedHash = new HashCode();
        computedHash.Add(points.Count);
        foreach (var p in points)
        {
            computedHash.Add(p.X);
            computedHash.Add(p.Y);
        }
        var pointsHashCode = computedHash.ToHashCode();

        foreach (var trendline in series.Trendlines)
        {
            if (!trendline.IsVisible)
                continue;

            List<Point> values;
            // The cache is used only when the trendline is not dirty, already has points, and the
            // sample hash is unchanged; any of these failing triggers a fresh fit.
            if (!trendline.IsDirty && trendline.Points != null && trendline.SampleCount == pointsHashCode)
            {
                values = trendline.Points;
            }
            else
            {
                // Select computed trendline based on type
                values = trendline.Type switch
                {
                    TrendlineType.Linear => TrendlineMath.FitLinear(points, trendline.ForwardForecast, trendline.BackwardForecast),
                    TrendlineType.Exponential => TrendlineMath.FitExponential(points, trendline.ForwardForecast, trendline.BackwardForecast),
                    TrendlineType.Logarithmic => TrendlineMath.FitLogarithmic(points, trendline.ForwardForecast, trendline.BackwardForecast),
                    TrendlineType.Power => TrendlineMath.FitPower(points, trendline.ForwardForecast, trendline.BackwardForecast),
                    TrendlineType.Polynomial => TrendlineMath.FitPolynomial(points, trendline.PolynomialOrder, trendline.ForwardForecast, trendline.BackwardForecast),
                    TrendlineType.MovingAverage => TrendlineMath.MovingAverage(points, trendline.Period),
                    _ => new List<Point>()
                };
                // The fit, its key and the cleared dirty flag are stored together so the next call
                // can take the cached branch.
                trendline.Points = values;
                trendline.SampleCount = pointsHashCode;
                trendline.IsDirty = false;
            }

            // A line needs two points; this also covers the empty list returned for an unknown
            // type.
            if (values.Count < 2)
                continue;

            var segments = new List<(Point Value, Point Screen)>(values.Count);
            (Point Value, Point Screen)? lastSegment = null;
            double minSegmentX = double.NaN;
            bool hasInvalidSegments = false;

            foreach (var plotPoint in values)
            {
                // Numeric X uses its normalized axis position; a category index is centered in its
                // slot. Example: width 300, range 0 to 2 gives 3 slots of 100, so index 1 lands at
                // Left + 1.5 × 100 = Left + 150.
                var xScreen = isCategorical
                    ? bounds.Left + (HorizontalValueToNormalizedPosition(plotPoint.X, xAxisMinimum, xAxisMaximum) * bounds.Width)
                    : bounds.Left + ((plotPoint.X - xAxisMinimum + 0.5) * (bounds.Width / (xAxisMaximum > xAxisMinimum ? Math.Max(1d, xAxisMaximum - xAxisMinimum + 1d) : Math.Max(1, xValues.Count))));
                // Normalized Y is subtracted from Bottom because screen Y grows downward.
                var yScreen = bounds.Bottom - (ValueToNormalizedPosition(plotPoint.Y, yAxisMinimum, yAxisMaximum) * bounds.Height);

                var segment = (plotPoint, new Point(xScreen, yScreen));
                // With a range set, points outside it are dropped except the neighbors whose
                // segment crosses into the range, so the line still reaches the plot edges.
                if (xAxisMaximum > xAxisMinimum)
                    AddWithDecimation(segments, segment, plotPoint.X, xAxisMinimum, xAxisMaximum, ref lastSegment, ref minSegmentX, ref hasInvalidSegments);
                else
                    segments.Add(segment);
            }

            // Thinning buckets by screen X and keeps the extreme screen Y per bucket; when the
            // data is not dense it returns the same list unchanged.
            var screenPoints = Decimate(
                segments,
                bounds.Width,
                point => point.Screen.X,
                point => point.Screen.Y);

            if (screenPoints.Count < 2)
                continue;

            var trendlineGeometry = new StreamGeometry();
            var hasTrendlineSegments = false;
            using (var geometryContext = trendlineGeometry.Open())
            {
                // A non-finite point ends the open figure, so the line shows a gap there and the
                // next finite point begins a new figure.
                var figureOpen = false;
                foreach (var (_, screen) in screenPoints)
                {
                    if (!double.IsFinite(screen.X) || !double.IsFinite(screen.Y))
                    {
                        if (figureOpen)
                        {
                            geometryContext.EndFigure(false);
                            figureOpen = false;
                        }
                        continue;
                    }

                    // BeginFigure only places the start; hasTrendlineSegments is set on LineTo, so
                    // figures made of a single isolated point do not count as drawable.
                    if (!figureOpen)
                    {
                        geometryContext.BeginFigure(screen, false);
                        figureOpen = true;
                        continue;
                    }

                    geometryContext.LineTo(screen);
                    hasTrendlineSegments = true;
                }

                if (figureOpen)
                    geometryContext.EndFigure(false);
            }

            if (!hasTrendlineSegments)
                continue;

            var dashStyle = trendline.StrokeDashStyle;
            // A trendline with no Stroke falls back to black; the remaining pen settings come from
            // the trendline as they are.
            var strokeBrush = trendline.Stroke ?? Brushes.Black;
            var trendlinePen = PenCache.GetPen(
                strokeBrush,
                trendline.StrokeThickness,
                dashStyle,
                trendline.StrokeLineCap,
                trendline.StrokeLineJoin);

            // A null brush means the geometry is only stroked, never filled.
            trendlineContext.DrawGeometry(null, trendlinePen, trendlineGeometry);
        }
    }
    #region zooming

    public bool IsZoomEnabled
    {
        get => this.GetValue(IsZoomEnabledProperty);
        set => this.SetValue(IsZoomEnabledProperty, value);
    }

    public bool IsPanEnabled
    {
        get => this.GetValue(IsPanEnabledProperty);
        set => this.SetValue(IsPanEnabledProperty, value);
    }

    public Charts.ZoomMode ZoomMode
    {
        get => this.GetValue(ZoomModeProperty);
        set => this.SetValue(ZoomModeProperty, value);
    }

    public double ZoomSensitivity
    {
        get => this.GetValue(ZoomSensitivityProperty);
        set => this.SetValue(ZoomSensitivityProperty, value);
    }

    public bool ShowRangeSelector
    {
        get => this.GetValue(ShowRangeSelectorProperty);
        set => this.SetValue(ShowRangeSelectorProperty, value);
    }

    /// <summary>
    /// Any one of the four overrides being set counts as zoomed, even if the others are null.
    /// </summary>
    public bool IsZoomed => this.MinXOverride.HasValue || this.MaxXOverride.HasValue || this.MinYOverride.HasValue || this.MaxYOverride.HasValue;

    /// <summary>
    /// The value is kept in the IsZoomResetPending field; the private setter goes through
    /// SetAndRaise so a change raises the CanGoBackZoomProperty notification.
    /// </summary>
    public bool CanGoBackZoom
    {
        get => this.IsZoomResetPending;
        private set => SetAndRaise(CanGoBackZoomProperty, ref this.IsZoomResetPending, value);
    }

    /// <summary>
    /// This is a plain CLR property with a default of 20, not an Avalonia property, so it cannot be
    /// styled or bound.
    /// </summary>
    public int ZoomHistoryLimit { get; set; } = 20;

    public event EventHandler<ChartZoomEventArgs>? ZoomChanged;
    public event EventHandler<ChartZoomResetEventArgs>? ZoomReset;

    /// <summary>
    /// NaN, infinities and negative numbers all become 0; for example -3 gives 0 and 2.5 stays 2.5.
    /// The owner argument is ignored.
    /// </summary>
    private static double CoerceNonNegative(AvaloniaObject _, double value) =>
        double.IsFinite(value) && value >= 0 ? value : 0d;

    /// <summary>
    /// ZoomMode is tested as flags, so a value that contains both the X and the Y bits enables both
    /// axes.
    /// </summary>
    private bool CanZoomX => (this.ZoomMode & Charts.ZoomMode.X) == Charts.ZoomMode.X;
    private bool CanZoomY => (this.ZoomMode & Charts.ZoomMode.Y) == Charts.ZoomMode.Y;

    /// <summary>
    /// Each of these setters writes its override, then resyncs the range selectors and requests an
    /// update; the Get methods below only read the same overrides.
    /// </summary>
    internal double? ZoomStartX
    {
        get => this.MinXOverride;
        set
        {
            this.MinXOverride = value;
            this.SyncRangeSelectors();
            this.RequestUpdate();
        }
    }
    internal double? ZoomEndX
    {
        get => this.MaxXOverride;
        set
        {
            this.MaxXOverride = value;
            this.SyncRangeSelectors();
            this.RequestUpdate();
        }
    }
    internal double? ZoomStartY
    {
        get => this.MinYOverride;
        set
        {
            this.MinYOverride = value;
            this.SyncRangeSelectors();
            this.RequestUpdate();
        }
    }
    internal double? ZoomEndY
    {
        get => this.MaxYOverride;
        set
        {
            this.MaxYOverride = value;
            this.SyncRangeSelectors();
            this.RequestUpdate();
        }
    }

    internal double? GetZoomStartX() => this.MinXOverride;
    internal double? GetZoomEndX() => this.MaxXOverride;
    internal double? GetZoomStartY() => this.MinYOverride;
    internal double? GetZoomEndY() => this.MaxYOverride;

    /// <summary>
    /// A factor of 1 means no zoom on that axis; data bounds are recomputed each time the property
    /// is read.
    /// </summary>
    public double ZoomFactorX => this.ComputeZoomFactorX(this.CaptureZoomState());

    public double ZoomFactorY => this.ComputeZoomFactorY(this.CaptureZoomState());

    private ViewSnapshot CaptureZoomState() => new(this.MinXOverride, this.MaxXOverride, this.MinYOverride, this.MaxYOverride);

    /// <summary>
    /// Returns early when there is no zoom and no history; when the data bounds are stacked nothing
    /// is reset at all, including the history.
    /// </summary>
    private void ResetZoom2()
    {
        if (!this.IsZoomed && this.zoomHistory.Count == 0)
            return;
        if (this.ComputeDataBounds().IsStacked)
            return;

        // The state is captured before the overrides are cleared so the ZoomChanged notification
        // receives the old view and a null new view.
        var previousState = this.CaptureZoomState();
        // The overrides are assigned directly rather than through the ZoomStart/ZoomEnd setters,
        // so SyncRangeSelectors and RequestUpdate are not called from here.
        this.MinXOverride = null;
        this.MaxXOverride = null;
        this.MinYOverride = null;
        this.MaxYOverride = null;
        this.zoomHistory.Clear();
        this.CanGoBackZoom = false;
        this.RaiseZoomChanged(previousState, null);
    }

    /// <summary>
    /// Calculates the zoom factor for the given axis.
    /// </summary>
    /// <param name="zoomState">Zoom state used for the calculation.</param>
    /// <param name="axis">Axis to calculate for. When it matches neither axis the larger factor is returned.</param>
    private double GetZoomFactorForAxis(ViewSnapshot zoomState, ChartAxis? axis = null)
    {
        // Axes are compared by reference; a null axis matches a null HorizontalAxis or
        // VerticalAxis and otherwise falls through to the larger of both factors.
        if (axis == this.HorizontalAxis)
            return this.ComputeZoomFactorX(zoomState);

        if (axis == this.VerticalAxis)
            return this.ComputeZoomFactorY(zoomState);

        return Math.Max(this.ComputeZoomFactorX(zoomState), this.ComputeZoomFactorY(zoomState));
    }

    private double ComputeZoomFactorX(ViewSnapshot zoomState)
    {
        var bounds = this.ComputeDataBounds();
        var (xAxisMinimum, xAxisMaximum, _) = this.GetDataRange(bounds);

        // Both X ends must be set; a zoom with only one end gives a factor of 1.
        if (!zoomState.MinX.HasValue || !zoomState.MaxX.HasValue)
            return 1d;

        // On a numeric axis the factor is the inverse of the zoomed width in normalized units; for
        // example ends at 0.25 and 0.75 give width 0.5 and factor 2.
        if (this.IsHorizontalNumeric())
        {
            var start = HorizontalValueToNormalizedPosition(zoomState.MinX.Value, xAxisMinimum, xAxisMaximum);
            var end = HorizontalValueToNormalizedPosition(zoomState.MaxX.Value, xAxisMinimum, xAxisMaximum);
            var width = Math.Abs(end - start);
            return width > 0 ? 1d / width : 1d;
        }

        // On a category axis the factor is full range divided by zoomed range; for example axis 0
        // to 100 zoomed to 20 to 45 gives 100 / 25 = 4. An empty axis range falls back to the
        // point count, at least 1, and a reversed zoom range gives 1.
        var axisRange = xAxisMaximum - xAxisMinimum;
        if (axisRange <= 0)
            axisRange = Math.Max(1, GetPointCount(bounds.Items, bounds.Padding));

        if (axisRange <= 0)
            return 1d;

        var range = zoomState.MaxX.Value - zoomState.MinX.Value;
        return range > 0 ? axisRange / range : 1d;
    }

    private double ComputeZoomFactorY(ViewSnapshot zoomState)
    {
        if (!zoomState.MinY.HasValue || !zoomState.MaxY.HasValue)
            return 1d;

        var bounds = this.ComputeDataBounds();
        var (yAxisMinimum, yAxisMaximum, _) = this.GetVerticalRange(bounds.Minimum, bounds.Maximum);
        var start = this.ValueToAxisPosition(this.VerticalAxis, zoomState.MinY.Value, yAxisMinimum, yAxisMaximum);
        var end = this.ValueToAxisPosition(this.VerticalAxis, zoomState.MaxY.Value, yAxisMinimum, yAxisMaximum);
        // The absolute value makes the order of the two ends irrelevant; for example positions 0.1
        // and 0.35 give 0.25 and a factor of 4.
        var range = Math.Abs(end - start);
        return range > 0 ? 1d / range : 1d;
    }
    #endregion

    /// <summary>
    /// When the series plots continuously and isBarSeries is set, the out-of-range test is turned
    /// off and range trimming with edge neighbors is used instead; skipYClip only decides whether
    /// the result is then thinned.
    /// </summary>
    internal List<ResolvedCartesianPoint> CreatePlotPoints(Rect bounds, CartesianSeries series, List<object> xValues, double yAxisMinimum, double yAxisMaximum, Dictionary<object, int>? xValueIndex = null, double xAxisMinimum = 0, double xAxisMaximum = 0, bool rejectXOutOfRange = true, bool isBarSeries = false, bool skipYClip = false)
    {
        // This flag is true when CanPlotContinuous is true, so X is converted numerically rather
        // than looked up as a category.
        var isCategorical = this.CanPlotContinuous(series);
        this.ApplyZoomToRanges(isCategorical, ref xAxisMinimum, ref xAxisMaximum);
        var applyXRange = isCategorical && isBarSeries;

        // Build the category-to-index lookup once for the point loop.
        if (!isCategorical && xValueIndex == null)
            xValueIndex = this.GetCategoryMap(xValues);

        var emptyPointMode = series.EmptyPointMode;

        // Gap / Zero mode — single pass ────────────────────
        if (emptyPointMode == EmptyPointMode.Zero || emptyPointMode == EmptyPointMode.Gap)
        {
            // The initial capacity is at least 16 and at most 10,000; for example 50 values
            // reserve 50 and a million reserve 10,000, and the list still grows past that.
            var capacity = Math.Min(Math.Max(xValues.Count, 16), 10_000);
            var points = new List<ResolvedCartesianPoint>(capacity);
            // The slot counter advances on rejected rows too, so DataPointIndex remains the row's
            // position in the series; rows 0, 1 and 2 with row 1 rejected yield indices 0 and 2.
            int slotIndex = 0;
            ResolvedCartesianPoint? lastCandidate = null;
            double lastCandidateX = double.NaN;
            bool hasLastCandidate = false;

            foreach (var (pointX, yValue, pointItem) in series.GetDataPointsWithItems())
            {
                if (!this.TryGetPlotValue(pointX, xValueIndex, xAxisMinimum, xAxisMaximum, isCategorical, out var xPixel, rejectXOutOfRange && !applyXRange))
                {
                    slotIndex++;
                    continue;
                }

                // Infinity is turned into NaN, and ToScreenPoint maps NaN to a NaN screen Y, so it
                // shows as a gap; in Zero mode NaN is plotted at 0, while in Gap mode it stays
                // NaN.
                var plottedYValue = this.GetAnimatedValue(series, pointX, yValue);
                if (double.IsInfinity(plottedYValue))
                    plottedYValue = double.NaN;
                else if (double.IsNaN(plottedYValue) && emptyPointMode == EmptyPointMode.Zero)
                    plottedYValue = 0d;

                var point = new ResolvedCartesianPoint(
                    slotIndex++,
                    pointX,
                    yValue,
                    plottedYValue,
                    pointItem,
                    xPixel,
                    this.ToScreenPoint(bounds, xValueIndex, yAxisMinimum, yAxisMaximum, xAxisMinimum, xAxisMaximum, isCategorical, xPixel, plottedYValue));

                if (applyXRange)
                    AddWithDecimation(points, point, xPixel, xAxisMinimum, xAxisMaximum, ref lastCandidate, ref lastCandidateX, ref hasLastCandidate);
                else
                    points.Add(point);
            }

            // Thinning runs only for continuous series with skipYClip set and no cached values to
            // animate from, so points are not thinned while they are blended from cached values.
            if (applyXRange && skipYClip && !series.HasCachedPoints)
            {
                var viewportWidth = bounds.Width;
                points = Decimate(
                    points,
                    viewportWidth,
                    p => p.ScreenPoint.X,
                    p => p.ScreenPoint.Y);
            }

            return points;
        }

        // Interpolate / Average mode — resolve empty points from their neighbors ────
        {
            // This branch handles every mode except Zero and Gap, so the Zero case in the switch
            // below is not reached from this path.
            var capacity = Math.Min(Math.Max(xValues.Count, 16), 10_000);
            var tempList = new List<RawPlotPoint>(capacity);
            var points = new List<ResolvedCartesianPoint>(capacity);
            // The row index counts rejected rows as well, matching slotIndex in the single-pass
            // branch.
            var index = 0;

            // First pass: collect the rows that have a valid X position.
            RawPlotPoint? lastRawCandidate = null;
            double lastRawCandidateX = double.NaN;
            bool hasLastRawCandidate = false;

            foreach (var (pointX, yValue, pointItem) in series.GetDataPointsWithItems())
            {
                if (this.TryGetPlotValue(pointX, xValueIndex, xAxisMinimum, xAxisMaximum, isCategorical, out var xPixel, rejectXOutOfRange && !applyXRange))
                {
                    // The animated Y is stored as the effective value that the second pass tests
                    // and fills; the raw Y is kept beside it for the result.
                    var raw = new RawPlotPoint(index, pointX, yValue, this.GetAnimatedValue(series, pointX, yValue), pointItem, xPixel);
                    if (applyXRange)
                        AddWithDecimation(tempList, raw, xPixel, xAxisMinimum, xAxisMaximum, ref lastRawCandidate, ref lastRawCandidateX, ref hasLastRawCandidate);
                    else
                        tempList.Add(raw);
                }
                index++;
            }

            // Handle Infinity first, then NaN according to the series' empty-point mode.
            for (int i = 0; i < tempList.Count; i++)
            {
                var current = tempList[i];
                var currentValue = current.EffectiveValue;

                // Infinity is not treated as empty: it becomes NaN and is kept, so it plots as a
                // gap in every mode.
                if (double.IsInfinity(currentValue))
                    currentValue = double.NaN;
                else if (double.IsNaN(currentValue))
                {
                    switch (emptyPointMode)
                    {
                        case EmptyPointMode.Interpolate:
                            // Drop the empty point so the line connects its neighbors.
                            continue;

                        case EmptyPointMode.Zero:
                            currentValue = 0;
                            break;

                        // Neighbors are searched only among the rows that were collected, and only
                        // finite original values count, so filled values are never used; for
                        // example 2, NaN, NaN, 8 fills both empty rows with (2 + 8) / 2 = 5.
                        case EmptyPointMode.Average:
                            // Find nearest valid neighbors (skipping NaN/Infinity)
                            double? prevValid = null, nextValid = null;

                            for (int p = i - 1; p >= 0; p--)
                            {
                                if (double.IsFinite(tempList[p].EffectiveValue))
                                {
                                    prevValid = tempList[p].EffectiveValue;
                                    break;
                                }
                            }
                            for (int n = i + 1; n < tempList.Count; n++)
                            {
                                if (double.IsFinite(tempList[n].EffectiveValue))
                                {
                                    nextValid = tempList[n].EffectiveValue;
                                    break;
                                }
                            }

                            if (prevValid.HasValue && nextValid.HasValue)
                                currentValue = (prevValid.Value + nextValid.Value) / 2;
                            else if (prevValid.HasValue)
                                currentValue = prevValid.Value;
                            else if (nextValid.HasValue)
                                currentValue = nextValid.Value;
                            else
                                currentValue = 0; // all neighbors invalid — fall back to zero

                            break;
                    }
                }

                // AxisValue is the X already projected by TryGetPlotValue, either the numeric X or
                // the category index.
                var xAfterPixel = current.AxisValue;

                var plotPoint = new ResolvedCartesianPoint(
                    current.DataPointIndex,
                    current.Category,
                    current.Value,
                    currentValue,
                    current.DataItem,
                    xAfterPixel,
                    this.ToScreenPoint(bounds, xValueIndex, yAxisMinimum, yAxisMaximum, xAxisMinimum, xAxisMaximum, isCategorical, xAfterPixel, currentValue));
                points.Add(plotPoint);
            }

            if (applyXRange && skipYClip && !series.HasCachedPoints)
            {
                points = Decimate(
                    points,
                    bounds.Width,
                    p => p.ScreenPoint.X,
                    p => p.ScreenPoint.Y);
            }

            return points;
        }
    }

    /// <summary>
    /// For category series the result is the number of entries in the index map, or 0 without a
    /// map, regardless of the series data; for continuous series it counts points inside the range
    /// and returns as soon as the count reaches limit.
    /// </summary>
    internal int CountPointsInRange(CartesianSeries series, Dictionary<object, int>? xValueIndex, double xAxisMinimum, double xAxisMaximum, int limit)
    {
        var isCategorical = this.CanPlotContinuous(series);
        if (!isCategorical)
            return xValueIndex?.Count ?? 0;

        this.ApplyZoomToRanges(isCategorical, ref xAxisMinimum, ref xAxisMaximum);

        var count = 0;

        foreach (var (pointX, _) in series.GetDataPoints())
        {
            if (this.TryGetPlotValue(pointX, xValueIndex, xAxisMinimum, xAxisMaximum, isCategorical, out _, rejectXOutOfRange: true))
            {
                count++;
                if (count >= limit)
                    return count;
            }
        }

        return count;
    }

    /// <summary>
    /// Continuous series get range trimming with edge neighbors and thinning; category series
    /// instead have out-of-range indices rejected outright and are not thinned.
    /// </summary>
    internal List<ResolvedCartesianPoint> CreateSeriesPlotPoints(Rect bounds, CartesianSeries series, List<object> xValues, double yAxisMinimum, double yAxisMaximum, Dictionary<object, int>? xValueIndex = null, double xAxisMinimum = 0, double xAxisMaximum = 0)
    {
        var isCategorical = this.CanPlotContinuous(series);
        return this.CreatePlotPoints(bounds, series, xValues, yAxisMinimum, yAxisMaximum, xValueIndex, xAxisMinimum, xAxisMaximum, rejectXOutOfRange: !isCategorical, isBarSeries: isCategorical, skipYClip: isCategorical);
    }

    /// <summary>
    /// Returns the Y value blended from its cached value by the series' animation progress.
    /// </summary>
    private double GetAnimatedValue(CartesianSeries series, object? x, double yValue)
    {
        // Linear blend from the cached value: previous 10, new 20 and progress 0.25 give 12.5; a
        // null X or one absent from the cache returns the raw Y.
        if (series.HasCachedPoints && x != null && series.CachedValues.TryGetValue(x, out var previousValue))
            return previousValue + ((yValue - previousValue) * series.AnimationProgress);

        return yValue;
    }

    /// <summary>
    /// X follows the same slot rule as the trendline path, but the fallback slot count comes from
    /// the category map rather than the xValues list.
    /// </summary>
    private Point ToScreenPoint(Rect bounds, Dictionary<object, int>? xValueIndex, double yAxisMinimum, double yAxisMaximum, double xAxisMinimum, double xAxisMaximum, bool isCategorical, double xPixel, double yValue)
    {
        var xScreen = isCategorical
            ? bounds.Left + (HorizontalValueToNormalizedPosition(xPixel, xAxisMinimum, xAxisMaximum) * bounds.Width)
            : bounds.Left + ((xPixel - xAxisMinimum + 0.5) * (bounds.Width / GetCategorySpan(xValueIndex, xAxisMinimum, xAxisMaximum)));
        var yScreen = double.IsFinite(yValue)
            ? bounds.Bottom - (ValueToNormalizedPosition(yValue, yAxisMinimum, yAxisMaximum) * bounds.Height)
            : double.NaN;

        return new Point(xScreen, yScreen);
    }

    /// <summary>
    /// Returns the number of category slots in the visible X range.
    /// </summary>
    private static double GetCategorySpan(Dictionary<object, int>? xValueIndex, double xAxisMinimum, double xAxisMaximum)
    {
        // The range is inclusive: minimum 2 and maximum 5 give 4 slots. Without a range it uses
        // the category count, at least 1, so slot width never divides by zero.
        if (xAxisMaximum > xAxisMinimum)
            return Math.Max(1d, xAxisMaximum - xAxisMinimum + 1d);

        return Math.Max(1, xValueIndex?.Count ?? 0);
    }

    /// <summary>
    /// Fills an unset continuous X range from the zoom state or the data bounds.
    /// </summary>
    private void ApplyZoomToRanges(bool isCategorical, ref double xAxisMinimum, ref double xAxisMaximum)
    {
        // Only a continuous series with no range set is changed; each end takes its zoom override
        // when present and otherwise the default range from the data bounds.
        if (isCategorical && xAxisMaximum <= xAxisMinimum)
        {
            var bounds = this.ComputeDataBounds();
            var (defaultMin, defaultMax, _) = this.GetHorizontalRange(bounds.Spacing, bounds.Padding);
            xAxisMinimum = this.MinXOverride ?? defaultMin;
            xAxisMaximum = this.MaxXOverride ?? defaultMax;
        }
    }

    /// <summary>
    /// Returns the absolute X screen position for a data point.
    /// </summary>
    /// <returns>True if the point is visible and has a valid X position.</returns>
    internal bool TryGetScreenX(Rect bounds, object? xValue, Dictionary<object, int>? xValueIndex, double xAxisMinimum, double xAxisMaximum, bool isCategorical, out double screenX, bool rejectXOutOfRange = true)
    {
        screenX = 0;
        if (!this.TryGetPlotValue(xValue, xValueIndex, xAxisMinimum, xAxisMaximum, isCategorical, out var numericX, rejectXOutOfRange))
            return false;

        if (isCategorical)
        {
            screenX = bounds.Left + (HorizontalValueToNormalizedPosition(numericX, xAxisMinimum, xAxisMaximum) * bounds.Width);
            return true;
        }

        // Same slot mapping as GetCategorySpan: each index is centered in a slot of width
        // bounds.Width divided by the slot count.
        var pointCount = xAxisMaximum > xAxisMinimum ? Math.Max(1d, xAxisMaximum - xAxisMinimum + 1d) : Math.Max(1, xValueIndex?.Count ?? 0);
        var slotWidth = bounds.Width / pointCount;

        screenX = bounds.Left + ((numericX - xAxisMinimum + 0.5) * slotWidth);
        return true;
    }

    /// <summary>
    /// Returns the projected X value for a data point.
    /// </summary>
    /// <returns>True if the point has a valid X value and, when requested, lies in the X range.</returns>
    internal bool TryGetPlotValue(object? xValue, Dictionary<object, int>? xValueIndex, double xAxisMinimum, double xAxisMaximum, bool isCategorical, out double numericX, bool rejectXOutOfRange = true)
    {
        numericX = double.NaN;
        if (isCategorical)
        {
            if (!this.TryConvertHorizontalValue(xValue, out numericX))
                return false;
        }
        else
        {
            if (!TryGetCategoryIndex(xValue, xValueIndex, out var categoryIndex))
                return false;
            numericX = categoryIndex;
        }

        // The check is inclusive at both ends and is skipped when no range is set, so an unset
        // range accepts every X that converted.
        if (rejectXOutOfRange && xAxisMaximum > xAxisMinimum && (numericX < xAxisMinimum || numericX > xAxisMaximum))
            return false;

        return true;
    }

    /// <summary>
    /// Resolves the category index of an X value.
    /// </summary>
    internal static bool TryGetCategoryIndex(object? pointX, Dictionary<object, int>? xValueIndex, out int index)
    {
        // A non-empty map is authoritative: a null or unknown key fails even if it looks like a
        // number. With no map, or an empty one, X must itself be a whole-number index.
        if (xValueIndex is { Count: > 0 })
        {
            if (pointX is not null && xValueIndex.TryGetValue(pointX, out index))
                return true;
            index = -1;
            return false;
        }

        return TryConvertToIndex(pointX, out index);
    }

    /// <summary>
    /// Returns true when X is a finite, non-negative whole number that fits in an int.
    /// </summary>
    internal static bool TryConvertToIndex(object? raw, out int value)
    {
        // Only int, long, double, float and decimal are accepted; any other type, such as short or
        // string, fails. Negative or too-large values fail as well.
        switch (raw)
        {
            case int i:
                if (i >= 0)
                {
                    value = i;
                    return true;
                }
                break;

            case long l when l >= 0 && l <= int.MaxValue:
                value = (int)l;
                return true;

            // The fraction test is effectively exact equality: 3.0 gives 3 and true, while 3.5
            // gives false but leaves value set to the truncated 3 rather than -1.
            case double d when double.IsFinite(d) && d >= 0 && d <= int.MaxValue:
                value = (int)d;
                return Math.Abs(d - value) < double.Epsilon;

            case float f when float.IsFinite(f) && f >= 0 && f <= int.MaxValue:
                value = (int)f;
                return Math.Abs(f - value) < float.Epsilon;

            case decimal m when m >= 0 && m <= int.MaxValue:
                value = (int)m;
                return m == value;

            default:
                break;
        }

        value = -1;
        return false;
    }

    /// <summary>
    /// Returns true when the value collection has already been encoded to zero-based category indices.
    /// </summary>
    private static bool IsIndexSequence(List<object> values)
    {
        // Every element must convert to its own position; [0, 1, 2] passes, [1, 2, 3] fails, and
        // an empty list returns true.
        for (int i = 0; i < values.Count; i++)
        {
            if (!TryConvertToIndex(values[i], out var raw) || raw != i)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps the neighboring point outside a numeric X range so stroked series still draw into the clipped viewport.
    /// </summary>
    internal static void AddWithDecimation<T>(List<T> points, T point, double x, double minimum, double maximum, ref T? lastCandidate, ref double lastCandidateX, ref bool hasLastCandidate) where T : struct
    {
        // lastCandidate is the previous point seen, whether or not it was added. With no valid
        // range every point is added. Example with range 10 to 20 and X values 5, 8, 12, 25, 30: 8
        // is added as the entry neighbor with 12, then 25 as the exit neighbor, giving 8, 12, 25.
        if (maximum <= minimum)
        {
            points.Add(point);
            lastCandidate = point;
            lastCandidateX = x;
            hasLastCandidate = true;
            return;
        }

        var isVisible = IsWithinRange(x, minimum, maximum);
        // A segment from the previous point is tested so that a jump from one side of the range to
        // the other still keeps both ends, even when neither lies inside.
        var isCrossingViewport = hasLastCandidate && SegmentOverlapsRange(lastCandidateX, x, minimum, maximum);

        if (isVisible)
        {
            // When entering the range, the outside point before it is added first so the stroke
            // begins at the edge.
            if (hasLastCandidate && !IsWithinRange(lastCandidateX, minimum, maximum))
                AddIfChanged(points, lastCandidate!.Value);

            AddIfChanged(points, point);
        }
        else if (isCrossingViewport)
        {
            // AddIfChanged skips the previous point when it was already appended as the last
            // visible point, so the exit neighbor is not duplicated.
            AddIfChanged(points, lastCandidate!.Value);
            AddIfChanged(points, point);
        }

        lastCandidate = point;
        lastCandidateX = x;
        hasLastCandidate = true;
    }

    /// <summary>
    /// Non-finite values are never in range, so a NaN X is skipped but still becomes the last
    /// candidate.
    /// </summary>
    private static bool IsWithinRange(double value, double minimum, double maximum) =>
        double.IsFinite(value) && value >= minimum && value <= maximum;

    private static bool SegmentOverlapsRange(double start, double end, double minimum, double maximum)
    {
        if (!double.IsFinite(start) || !double.IsFinite(end))
            return false;

        var segmentMinimum = Math.Min(start, end);
        var segmentMaximum = Math.Max(start, end);
        return segmentMinimum <= maximum && segmentMaximum >= minimum;
    }

    private static void AddIfChanged<T>(List<T> points, T point) where T : struct
    {
        // Default struct equality is used, so consecutive identical points, including repeated
        // data rows, collapse into one.
        if (points.Count == 0 || !EqualityComparer<T>.Default.Equals(points[points.Count - 1], point))
            points.Add(point);
    }

    /// <summary>
    /// Thins a dense series to the minimum and maximum values per horizontal bucket.
    /// </summary>
    internal static List<T> Decimate<T>(List<T> points, double viewportWidth, Func<T, double> xSelector, params Func<T, double>[] valueSelectors)
    {
        // When no thinning applies, the same list instance is returned; otherwise a new list keeps
        // the chosen points in their original order.
        if (!ComputeDecimationIndices(points, viewportWidth, xSelector, valueSelectors, out var indices))
            return points;

        var result = new List<T>(indices.Count);
        foreach (var index in indices)
            result.Add(points[index]);

        return result;
    }

    /// <summary>
    /// Thins a dense series like <see cref="Decimate{T}"/>, writing into the given list.
    /// </summary>
    internal static List<T> DecimateInto<T>(List<T> points, double viewportWidth, Func<T, double> xSelector, List<T> target, params Func<T, double>[] valueSelectors)
    {
        // When no thinning applies, the source list is returned and target is left untouched, so
        // callers must use the return value.
        if (!ComputeDecimationIndices(points, viewportWidth, xSelector, valueSelectors, out var indices))
            return points;

        target.Clear();
        foreach (var index in indices)
            target.Add(points[index]);

        return target;
    }

    private static bool ComputeDecimationIndices<T>(List<T> points, double viewportWidth, Func<T, double> xSelector, Func<T, double>[] valueSelectors, [NotNullWhen(true)] out SortedSet<int>? indices)
    {
        // Thinning is skipped when ChartPointMath.IsDataDense reports the data as not dense, and
        // for two points or fewer.
        if (!ChartPointMath.IsDataDense(points.Count, viewportWidth, 2d) || points.Count <= 2)
        {
            indices = null;
            return false;
        }

        // The X range is taken from finite values only; if none exist or all share one X, no
        // thinning happens.
        var minimumX = double.PositiveInfinity;
        var maximumX = double.NegativeInfinity;
        for (int i = 0; i < points.Count; i++)
        {
            var x = xSelector(points[i]);
            if (double.IsFinite(x))
            {
                minimumX = Math.Min(minimumX, x);
                maximumX = Math.Max(maximumX, x);
            }
        }

        if (!double.IsFinite(minimumX) || !double.IsFinite(maximumX) || maximumX <= minimumX)
        {
            indices = null;
            return false;
        }

        // Two buckets per pixel of width, at least two; for example width 400 gives 800 buckets,
        // and 800 or more points are needed before anything is thinned.
        var bucketCount = Math.Max(2, (int)Math.Ceiling(viewportWidth * 2d));
        if (bucketCount >= points.Count)
        {
            indices = null;
            return false;
        }

        var minimumIndices = new int[bucketCount];
        var maximumIndices = new int[bucketCount];
        var minimumValues = new double[bucketCount];
        var maximumValues = new double[bucketCount];
        for (int bucket = 0; bucket < bucketCount; bucket++)
        {
            minimumIndices[bucket] = -1;
            maximumIndices[bucket] = -1;
            minimumValues[bucket] = double.PositiveInfinity;
            maximumValues[bucket] = double.NegativeInfinity;
        }

        // The first and last points are always kept so the thinned line spans the same X extent.
        indices = new SortedSet<int> { 0, points.Count - 1 };
        var rangeX = maximumX - minimumX;
        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            var x = xSelector(point);
            if (!double.IsFinite(x))
            {
                indices.Add(i);
                continue;
            }

            // X equal to the maximum computes to bucketCount and is clamped into the last bucket;
            // for example X 50 on 0 to 100 with 800 buckets falls in bucket 400.
            var bucket = (int)((x - minimumX) / rangeX * bucketCount);
            bucket = Math.Clamp(bucket, 0, bucketCount - 1);
            // All selectors share one minimum and maximum per bucket; a non-finite value keeps its
            // point so gaps survive, and continue skips only that selector.
            foreach (var valueSelector in valueSelectors)
            {
                var value = valueSelector(point);
                if (!double.IsFinite(value))
                {
                    indices.Add(i);
                    continue;
                }

                if (value < minimumValues[bucket])
                {
                    minimumValues[bucket] = value;
                    minimumIndices[bucket] = i;
                }

                if (value > maximumValues[bucket])
                {
                    maximumValues[bucket] = value;
                    maximumIndices[bucket] = i;
                }
            }
        }

        // Each bucket contributes at most two indices, its lowest and highest values, and empty
        // buckets contribute none.
        for (int bucket = 0; bucket < bucketCount; bucket++)
        {
            if (minimumIndices[bucket] >= 0)
                indices.Add(minimumIndices[bucket]);
            if (maximumIndices[bucket] >= 0)
                indices.Add(maximumIndices[bucket]);
        }

        // If thinning would keep every point anyway, the caller falls back to the original list.
        if (indices.Count >= points.Count)
        {
            indices = null;
            return false;
        }

        return true;
    }
    #region point reflections

    [UnconditionalSuppressMessage("Trimming", "IL2075", Justification = "Reflection is used to access properties on user-provided data items at runtime.")]
    internal double GetNumericPropertyValue(object? item, string accessor)
    {
        if (string.IsNullOrEmpty(accessor))
            return 1;

        return PropertyAccessor.GetPropertyValue<object>(item, accessor) switch
        {
            double d => d,
            int i => i,
            float f => f,
            decimal n => (double)n,
            _ => 1
        };
    }
    #endregion
}
