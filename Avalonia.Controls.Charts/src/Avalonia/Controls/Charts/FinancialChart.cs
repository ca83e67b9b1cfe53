/*
 * Draws candlestick and OHLC bar charts from the financial series in Series, with price and date
 * axes, grid, overlays and hit regions. Series and axes become logical children when added or
 * assigned, and any change to them, their properties or the axis invalidates the visual. Render
 * computes the plot area, then either hands the plot to a series that renders itself or merges
 * every visible financial series into one sorted, date-filtered list. Each unique date in that
 * list gets an equal-width horizontal slot, and a shared price scale is built from it. Grid and
 * axes are drawn first, then each series (batched when dense, per point otherwise), then overlay
 * series, then selection overlays. The _financialPoints and _wickPointResults buffers are reused
 * across series within a render pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Specialized financial chart for OHLC series such as candlestick and bar charts.
    /// </summary>
    public class FinancialChart : HighlightableAxisGridPlotAreaChartBase
    {
        /// <summary>
        /// Backing list for the Series content property. Every insert, remove or reset raises
        /// CollectionChanged, which attaches or detaches the series as a logical child and owner
        /// before the chart is invalidated.
        /// </summary>
        private readonly Avalonia.Collections.AvaloniaList<CartesianSeries> _series = new Avalonia.Collections.AvaloniaList<CartesianSeries>();
        /// <summary>
        /// Scratch buffer reused by Render. It holds the finite points of one series at a time and
        /// is cleared before each series is read, so nothing leaks from one series into the next.
        /// </summary>
        private readonly List<FinancialPoint> _financialPoints = new List<FinancialPoint>();
        /// <summary>
        /// Output buffer that ChartPointMath.TryBuildFinancialBars fills in both dense fast paths.
        /// Its contents are only meaningful inside the fast-path call that filled it, because the
        /// next fast-path call overwrites it.
        /// </summary>
        private readonly List<MetricSample> _wickPointResults = new List<MetricSample>();

        /// <summary>
        /// Date axis. When it is a DateTimeAxis, its Minimum and Maximum limit the drawn dates and
        /// its step settings choose where date labels go. Any other axis, or none, gives about five
        /// evenly spaced labels.
        /// </summary>
        public static readonly StyledProperty<ChartAxis?> HorizontalAxisProperty =
         AvaloniaProperty.Register<FinancialChart, ChartAxis?>(nameof(HorizontalAxis));

        /// <summary>
        /// Price axis. Its type picks the scale: a LogarithmicAxis supplies its own range, ticks
        /// and log positions, a NumericalAxis supplies a nice range and optional scale breaks, and
        /// anything else falls back to the built-in padded linear scale.
        /// </summary>
        public static readonly StyledProperty<ChartAxis?> VerticalAxisProperty =
            AvaloniaProperty.Register<FinancialChart, ChartAxis?>(nameof(VerticalAxis));

        /// <summary>
        /// Left margin in pixels reserved for price labels. CalculatePlotArea drops it to zero only
        /// when a vertical axis is set and hidden.
        /// </summary>
        private const double AxisLabelWidth = 50;
        /// <summary>
        /// Top margin in pixels used when a title is shown. Without a title the top margin is 10
        /// pixels.
        /// </summary>
        private const double AxisLabelHeight = 30;
        /// <summary>
        /// Fallback up colour, used by both candle and bar rendering when the series sets none of
        /// the matching up or general fill and stroke brushes.
        /// </summary>
        private static readonly Avalonia.Media.Color DefaultUpColor = Avalonia.Media.Color.FromRgb(76, 175, 80);
        /// <summary>
        /// Fallback down colour, used in the same brush fallback chains as DefaultUpColor.
        /// </summary>
        private static readonly Avalonia.Media.Color DefaultDownColor = Avalonia.Media.Color.FromRgb(244, 67, 54);

        /// <summary>
        /// Registers both axis properties as render-affecting, so replacing an axis redraws.
        /// Rewiring the axis itself is done separately in OnPropertyChanged.
        /// </summary>
        static FinancialChart()
        {
            AffectsRender<FinancialChart>(HorizontalAxisProperty, VerticalAxisProperty);
        }

        public FinancialChart()
        {
            // Subscribes in the constructor so series added from markup, before the chart is
            // attached anywhere, are still wired as logical children.
            _series.CollectionChanged += OnSeriesCollectionChanged;
        }

        /// <summary>
        /// Base handling runs first. For the two axis properties, the old axis is unhooked and the
        /// new one hooked through OnAxisPropertyChanged.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == HorizontalAxisProperty || change.Property == VerticalAxisProperty)
            {
                OnAxisPropertyChanged(change.OldValue, change.NewValue);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FinancialChartAutomationPeer(this);
        }

        public ChartAxis? HorizontalAxis
        {
            get => GetValue(HorizontalAxisProperty);
            set => SetValue(HorizontalAxisProperty, value);
        }

        public ChartAxis? VerticalAxis
        {
            get => GetValue(VerticalAxisProperty);
            set => SetValue(VerticalAxisProperty, value);
        }

        /// <summary>
        /// Marks Series as the XAML content property, so series declared as child elements in
        /// markup are added to this collection.
        /// </summary>
        [Content]
        public Avalonia.Collections.AvaloniaList<CartesianSeries> Series => _series;

        /// <summary>
        /// Handles every change to Series. A Reset event carries no OldItems, so every
        /// CartesianSeries currently in LogicalChildren is detached first. Then removed items are
        /// detached and added items attached, and the legend and visual are invalidated whatever
        /// the action.
        /// </summary>
        private void OnSeriesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // ToList takes a snapshot because DetachSeries removes each series from
                // LogicalChildren, and changing that collection while enumerating it directly
                // would throw.
                foreach (CartesianSeries series in LogicalChildren.OfType<CartesianSeries>().ToList())
                {
                    DetachSeries(series);
                }
            }

            if (e.OldItems != null)
            {
                foreach (CartesianSeries series in e.OldItems)
                {
                    DetachSeries(series);
                }
            }

            if (e.NewItems != null)
            {
                foreach (CartesianSeries series in e.NewItems)
                {
                    AttachSeries(series);
                }
            }

            InvalidateLegendItems();
            InvalidateVisual();
        }

        /// <summary>
        /// Wires a series into the chart: property changes trigger a redraw, OwnerChart points back
        /// here, and the series becomes a logical child so styles and resources reach it.
        /// DetachSeries reverses each of these steps.
        /// </summary>
        private void AttachSeries(CartesianSeries series)
        {
            series.PropertyChanged += OnSeriesPropertyChanged;
            series.OwnerChart = this;
            ((ISetLogicalParent)series).SetParent(this);
            LogicalChildren.Add(series);
        }

        /// <summary>
        /// Undoes AttachSeries. It is also used for every series found in LogicalChildren when the
        /// collection is reset.
        /// </summary>
        private void DetachSeries(CartesianSeries series)
        {
            series.PropertyChanged -= OnSeriesPropertyChanged;
            series.OwnerChart = null;
            ((ISetLogicalParent)series).SetParent(null);
            LogicalChildren.Remove(series);
        }

        /// <summary>
        /// Any property change on any attached series, with no filtering by property, invalidates
        /// both the legend and the visual.
        /// </summary>
        private void OnSeriesPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            InvalidateLegendItems();
            InvalidateVisual();
        }

        /// <summary>
        /// Gives the base chart the same _series list, so the base class's series enumeration sees
        /// what Render draws.
        /// </summary>
        protected override IEnumerable<ChartSeries> GetSeriesCore()
        {
            return _series;
        }

        /// <summary>
        /// Moves the AxisChanged subscription and logical parenting from the old axis to the new
        /// one. Either value may be null or not a ChartAxis, in which case that half is skipped,
        /// and the visual is always invalidated.
        /// </summary>
        private void OnAxisPropertyChanged(object? oldValue, object? newValue)
        {
            if (oldValue is ChartAxis oldAxis)
            {
                oldAxis.AxisChanged -= OnAxisChanged;
                if (oldAxis is ISetLogicalParent parent)
                {
                    parent.SetParent(null);
                }
                LogicalChildren.Remove(oldAxis);
            }

            if (newValue is ChartAxis newAxis)
            {
                newAxis.AxisChanged += OnAxisChanged;
                if (newAxis is ISetLogicalParent parent)
                {
                    parent.SetParent(this);
                }
                LogicalChildren.Add(newAxis);
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Any change raised by the current horizontal or vertical axis just schedules a redraw.
        /// </summary>
        private void OnAxisChanged(object? sender, EventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Draws the whole chart. The diagnostics scope is disposed when Render returns, whichever
        /// return path is taken, and the base class draws before anything here.
        /// </summary>
        public override void Render(DrawingContext context)
        {
            using var renderDiagnostics = BeginRenderDiagnosticsScope(context);
            base.Render(context);

            // Works in local coordinates starting at (0,0). A zero or negative size draws nothing
            // beyond what the base class drew.
            Rect bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            // The plot area is computed once and shared by the title check, grid, series, overlays
            // and clips below.
            Rect plotArea = CalculatePlotArea(bounds);

            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // The background goes under everything else, so it is drawn before the grid and
            // series.
            DrawPlotAreaBackground(context, plotArea);

            // First pass: visible FinancialSeries are offered exclusive rendering in _series
            // order, and other series types are ignored here.
            foreach (var series in _series)
            {
                if (!series.IsVisible)
                {
                    continue;
                }

                if (series is not FinancialSeries financialSeries)
                {
                    continue;
                }

                // A financial series that renders itself takes over the whole plot. The first
                // visible one that does so ends Render; only the selection overlays are drawn on
                // top, and the normal grid and series pass is skipped.
                if (!financialSeries.TryRenderExclusive(context, plotArea))
                {
                    continue;
                }

                using var clip = context.PushClip(plotArea.Inflate(20d));
                DrawFallbackSelectionOverlays(context);
                return;
            }

            // The price scale and the date slots are built from every visible financial series
            // together, so all series share one axis. Only the first point for each date gets a
            // slot.
            var allPoints = FilterFinancialPointsByDateRange(GetVisibleFinancialPoints());
            // With no in-range points nothing past the background and title is drawn: no grid,
            // axes, series or overlays.
            if (allPoints.Count == 0)
            {
                return;
            }

            var filteredPoints = FilterUniqueDates(allPoints);
            if (filteredPoints.Count == 0)
            {
                return;
            }

            // The price range uses Low and High of all in-range points, including duplicate dates,
            // plus any overlay values. This keeps every wick and overlay inside the scale.
            var priceValues = CollectFinancialPriceValues(allPoints, filteredPoints);
            // The returned min and max may be wider than the data because of padding or nice
            // rounding, and they are the bounds every Y conversion below uses.
            var (minPrice, maxPrice, priceStep) = CalculateFinancialPriceScale(
                priceValues.Min(),
                priceValues.Max());

            // The grid and axes are drawn before any series so candles and bars sit on top of
            // them.
            DrawFinancialGrid(
                context,
                plotArea,
                filteredPoints,
                minPrice,
                maxPrice,
                priceStep);

            // Maps each unique date to its horizontal slot. Series points whose date is not in the
            // map, for example outside the axis Minimum or Maximum, are not drawn.
            Dictionary<DateTime, int> dateIndexMap = new Dictionary<DateTime, int>(filteredPoints.Count);
            // filteredPoints holds unique dates in ascending order, so each date maps to exactly
            // one slot and slot order follows date order.
            for (int index = 0; index < filteredPoints.Count; index++)
            {
                dateIndexMap[filteredPoints[index].Date] = index;
            }

            // Second pass: draws each visible FinancialSeries into the shared slots and price
            // scale.
            foreach (var series in _series)
            {
                if (!series.IsVisible)
                {
                    continue;
                }

                if (series is not FinancialSeries financialSeries)
                {
                    continue;
                }

                // _financialPoints is a reused buffer, cleared for each series so no points carry
                // over from the series before.
                _financialPoints.Clear();
                // Only points with finite values go into the buffer. The per-series renderers
                // filter again by slot and by all four OHLC values.
                foreach (var point in financialSeries.GetFinancialPoints())
                {
                    if (point.HasFiniteValues)
                    {
                        _financialPoints.Add(point);
                    }
                }

                // A series whose points are all non-finite is skipped without drawing anything.
                if (_financialPoints.Count == 0)
                {
                    continue;
                }

                // CandlestickSeries is tested before OhlcSeries. A FinancialSeries of neither type
                // draws nothing in this pass, although its points still shaped the slots and the
                // price scale.
                if (series is CandlestickSeries candlestickSeries)
                {
                    RenderCandlestickSeries(
                        context,
                        plotArea,
                        candlestickSeries,
                        _financialPoints,
                        filteredPoints,
                        dateIndexMap,
                        minPrice,
                        maxPrice);
                    continue;
                }

                if (series is OhlcSeries ohlcSeries)
                {
                    RenderOhlcSeries(
                        context,
                        plotArea,
                        ohlcSeries,
                        _financialPoints,
                        filteredPoints,
                        dateIndexMap,
                        minPrice,
                        maxPrice);
                    continue;
                }

            }

            // Overlays are drawn after all candles and bars so they appear on top. Their fallback
            // brush uses the series' position in _series, so reordering series changes default
            // colours.
            for (var x = 0; x < _series.Count; x++)
            {
                var series = _series[x];
                if (!series.IsVisible)
                {
                    continue;
                }

                if (series is not IFinancialChartOverlaySeries overlaySeries)
                {
                    continue;
                }

                // Fill falls back to the palette brush for index x, and Stroke falls back to the
                // chosen fill.
                IBrush seriesBrush = series.Fill ?? GetSeriesBrush(x);
                IBrush seriesStroke = series.Stroke ?? seriesBrush;
                // The overlay context bundles the same slots, price range and brushes as the
                // candles, plus a Y converter closed over plotArea, minPrice and maxPrice, so
                // overlays place values exactly where the candles do.
                FinancialOverlayRenderContext overlayContext = new FinancialOverlayRenderContext(
                    this,
                    context,
                    plotArea,
                    filteredPoints,
                    dateIndexMap,
                    minPrice,
                    maxPrice,
                    seriesBrush,
                    seriesStroke,
                    x,
                    value => ConvertFinancialValueToY(
                        plotArea,
                        value,
                        minPrice,
                        maxPrice));

                // The clip is the plot area grown by 20 px on each side, so strokes and markers at
                // the edges are not cut off.
                using var clip = context.PushClip(plotArea.Inflate(20d));
                overlaySeries.RenderFinancialOverlay(overlayContext);
            }

            // Selection overlays are drawn last, above candles, bars and overlay series, inside
            // the same widened clip.
            using (context.PushClip(plotArea.Inflate(20d)))
            {
                DrawFallbackSelectionOverlays(context);
            }
        }

        /// <summary>
        /// Computes the plot rectangle from fixed margins. Example: a 400×300 control with no title
        /// and both axes visible gives left 50, top 10, width 400−20−50 = 330 and height 300−40−10
        /// = 250.
        /// </summary>
        private Rect CalculatePlotArea(Rect bounds)
        {
            // The axis-measure diagnostics only time this margin computation.
            long axisMeasureStarted = BeginAxisMeasureDiagnostics();
            // The left margin is reserved for price labels unless a vertical axis exists and is
            // hidden. A null axis counts as visible.
            double plotAreaLeft = (VerticalAxis?.IsVisible ?? true) ? AxisLabelWidth : 0;
            double plotAreaTop = string.IsNullOrEmpty(Title) ? 10 : AxisLabelHeight;
            // A fixed 20 px is taken off the width as the right margin. The vertical-axis margin
            // is taken off again below, so the width is never negative.
            double plotAreaWidth = bounds.Width - 20;
            // A 40 px bottom margin for date labels is reserved unless a horizontal axis is set
            // and hidden.
            double plotAreaHeight = bounds.Height -
                ((HorizontalAxis?.IsVisible ?? true) ? 40 : 0);
            RecordAxisMeasureElapsedSince(axisMeasureStarted);

            // Both sizes are clamped at zero, so a control smaller than its margins gives an empty
            // plot rather than a negative size.
            return new Rect(
                plotAreaLeft,
                plotAreaTop,
                Math.Max(0, plotAreaWidth - plotAreaLeft),
                Math.Max(0, plotAreaHeight - plotAreaTop));
        }

        /// <summary>
        /// Draws the title centred horizontally at y = 5 in the cached bold typeface at size 16.
        /// Title is assumed non-empty, which Render checks before calling.
        /// </summary>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            var formattedText = FormattedTextCache.GetFormattedText(
                Title!,
                16,
                GetEffectiveLabelForeground(),
                typeface);

            // A title wider than the control gives a negative X, so the text overflows both sides
            // equally.
            double titleX = (bounds.Width - formattedText.Width) / 2;
            context.DrawText(formattedText, new Point(titleX, 5));
        }

        /// <summary>
        /// Merges the finite points of every visible FinancialSeries into one new list. Render uses
        /// it to build the shared slots and price scale.
        /// </summary>
        private List<FinancialPoint> GetVisibleFinancialPoints()
        {
            var points = new List<FinancialPoint>();
            foreach (var series in _series)
            {
                if (!series.IsVisible)
                {
                    continue;
                }

                if (series is not FinancialSeries financialSeries)
                {
                    continue;
                }

                foreach (var point in financialSeries.GetFinancialPoints())
                {
                    if (point.HasFiniteValues)
                    {
                        points.Add(point);
                    }
                }
            }

            // Sorting by date lets FilterUniqueDates keep the first point for each date and lets
            // the tick search do a binary search. List.Sort is not stable, so which series wins a
            // shared date is not fixed.
            points.Sort((left, right) => left.Date.CompareTo(right.Date));
            return points;
        }

        /// <summary>
        /// Keeps the first point seen for each date and drops later ones. Because the input is
        /// sorted by date, the output is also sorted ascending with no repeated dates, which the
        /// slot map, FindPointIndex and the tick code all rely on.
        /// </summary>
        private static List<FinancialPoint> FilterUniqueDates(List<FinancialPoint> sorted)
        {
            var result = new List<FinancialPoint>();
            var seenDates = new HashSet<DateTime>();

            foreach (var point in sorted)
            {
                if (seenDates.Add(point.Date))
                {
                    result.Add(point);
                }
            }

            return result;
        }

        /// <summary>
        /// Collects every value the price scale must cover: finite Low and High of all in-range
        /// points, then the finite values that visible overlay-bounds providers report for the
        /// visible dates.
        /// </summary>
        private List<double> CollectFinancialPriceValues(List<FinancialPoint> allPoints, List<FinancialPoint> filteredPoints)
        {
            // Capacity allows for two values (Low and High) per point.
            var values = new List<double>(allPoints.Count * 2);
            foreach (var point in allPoints)
            {
                if (double.IsFinite(point.Low))
                {
                    values.Add(point.Low);
                }

                if (double.IsFinite(point.High))
                {
                    values.Add(point.High);
                }
            }

            // The set of dates that have a slot. It is handed to overlay providers so they report
            // only values for dates that will be drawn.
            var visibleDates = new HashSet<DateTime>();
            foreach (var point in filteredPoints)
            {
                visibleDates.Add(point.Date);
            }

            foreach (var series in _series)
            {
                if (!series.IsVisible)
                {
                    continue;
                }

                if (series is not IFinancialChartOverlayBoundsProvider overlayBoundsProvider)
                {
                    continue;
                }

                foreach (var value in overlayBoundsProvider.GetFinancialOverlayValues(visibleDates))
                {
                    if (double.IsFinite(value))
                    {
                        values.Add(value);
                    }
                }
            }

            // With no finite prices a default 0 to 100 range is used, so Min and Max in Render are
            // never called on an empty list.
            if (values.Count <= 0)
            {
                return new List<double>(2) { 0, 100 };
            }

            return values;
        }

        /// <summary>
        /// Applies DateTimeAxis Minimum and Maximum to the sorted points. When no limit applies,
        /// the same list instance comes back. Otherwise a new list is built in the same order, so
        /// it stays sorted.
        /// </summary>
        private List<FinancialPoint> FilterFinancialPointsByDateRange(List<FinancialPoint> sorted)
        {
            // Only a DateTimeAxis limits the dates. Either bound can be open, and both bounds are
            // inclusive.
            if (HorizontalAxis is not DateTimeAxis dateAxis ||
                sorted.Count == 0)
            {
                return sorted;
            }

            var minimum = dateAxis.Minimum;
            var maximum = dateAxis.Maximum;
            if (!minimum.HasValue && !maximum.HasValue)
            {
                return sorted;
            }

            var filtered = new List<FinancialPoint>(sorted.Count);
            foreach (var point in sorted)
            {
                if (minimum.HasValue && point.Date < minimum.Value)
                {
                    continue;
                }

                if (maximum.HasValue && point.Date > maximum.Value)
                {
                    continue;
                }

                filtered.Add(point);
            }

            return filtered;
        }

        /// <summary>
        /// Returns the price range and tick step. A LogarithmicAxis is tested first, then any
        /// NumericalAxis. Only with neither does the built-in scale below run. Example: prices 90
        /// to 110 give range 20, padding 1, and a scale of 89 to 111.
        /// </summary>
        private (double min, double max, double step) CalculateFinancialPriceScale(double minValue, double maxValue)
        {
            if (VerticalAxis is LogarithmicAxis prioritized)
            {
                return prioritized.GetLogRange(minValue, maxValue);
            }

            if (VerticalAxis is NumericalAxis numericalAxis)
            {
                return numericalAxis.GetNiceRange(minValue, maxValue);
            }

            var range = maxValue - minValue;
            // A flat series would give a zero range, so it is widened to 10% of the value's size,
            // or at least 1. Example: every price 50 gives range 5 and a scale of 49.75 to 50.25.
            if (range == 0)
            {
                range = Math.Max(1, Math.Abs(maxValue) * 0.1);
            }

            // Adds 5% padding above and below so extreme wicks do not touch the plot edges.
            minValue -= range * 0.05;
            maxValue += range * 0.05;

            // The step is chosen from the padded range, aiming for about five intervals.
            var step = NumericalAxis.CalculateNiceStep(maxValue - minValue, 5);
            return (minValue, maxValue, step);
        }

        /// <summary>
        /// Draws horizontal price grid lines, price labels and tick marks on the left, date ticks
        /// and labels along the bottom, and the two axis lines last. A null axis behaves as
        /// visible, with grid lines, labels and axis line on and tick marks off.
        /// </summary>
        private void DrawFinancialGrid(
            DrawingContext context,
            Rect plotArea,
            List<FinancialPoint> filteredPoints,
            double minPrice,
            double maxPrice,
            double priceStep)
        {
            var axisBrush = GetEffectiveAxisBrush();
            var labelForeground = GetEffectiveLabelForeground();
            var typeface = CachedTypeface;
            ChartAxis? verticalAxis = VerticalAxis;
            ChartAxis? horizontalAxis = HorizontalAxis;
            bool verticalAxisVisible = verticalAxis?.IsVisible ?? true;
            bool horizontalAxisVisible = horizontalAxis?.IsVisible ?? true;

            // Grid lines are only drawn at price ticks. No vertical grid lines are drawn for
            // dates.
            if (verticalAxisVisible &&
                (verticalAxis?.ShowGridLines ?? true))
            {
                var gridPen = PenCache.GetPen(
                    verticalAxis?.GridLineBrush ?? GetEffectiveGridLineBrush(),
                    verticalAxis?.GridLineStrokeThickness ?? 1d,
                    verticalAxis?.GridLineDashStyle,
                    verticalAxis?.GridLineCap ?? PenLineCap.Flat,
                    PenLineJoin.Miter);

                // Tick values are generated here and again for the labels below. The inputs are
                // the same, so grid lines and labels line up.
                foreach (double priceTick in GenerateFinancialTickValues(
                             minPrice,
                             maxPrice,
                             priceStep))
                {
                    double pixelY = ConvertFinancialValueToY(plotArea, priceTick, minPrice, maxPrice);
                    context.DrawLine(
                        gridPen,
                        new Point(plotArea.Left, pixelY),
                        new Point(plotArea.Right, pixelY));
                }
            }

            if (verticalAxisVisible)
            {
                // Tick marks are off by default when no vertical axis is set, and then take 5 px
                // length if the axis gives none.
                bool showVerticalTickLines = verticalAxis?.ShowTickLines ?? false;
                Pen? verticalTickPen = null;
                double verticalTickLength = 0d;
                if (showVerticalTickLines)
                {
                    verticalTickLength = verticalAxis?.TickLineLength ?? 5d;
                    verticalTickPen = PenCache.GetPen(
                        verticalAxis?.TickLineStroke ?? axisBrush,
                        verticalAxis?.TickLineStrokeThickness ?? 1d,
                        null,
                        PenLineCap.Flat,
                        PenLineJoin.Miter);
                }

                foreach (double priceTick in GenerateFinancialTickValues(
                             minPrice,
                             maxPrice,
                             priceStep))
                {
                    double pixelY = ConvertFinancialValueToY(plotArea, priceTick, minPrice, maxPrice);

                    if (showVerticalTickLines && verticalTickPen is not null)
                    {
                        context.DrawLine(
                            verticalTickPen,
                            new Point(plotArea.Left - verticalTickLength, pixelY),
                            new Point(plotArea.Left, pixelY));
                    }

                    if (verticalAxis?.ShowLabels ?? true)
                    {
                        IBrush tickBrush = verticalAxis?.LabelForeground ?? labelForeground;
                        double fontSize = verticalAxis?.LabelFontSize ?? 11;
                        // Without an axis, ticks show two decimals.
                        var label = verticalAxis?.FormatLabel(priceTick) ?? priceTick.ToString("F2");
                        // Gap between a label's right edge and the plot's left edge: the tick
                        // length plus 3 px when tick marks show, otherwise 5 px.
                        double labelOffset = showVerticalTickLines
                            ? verticalTickLength + 3
                            : 5;
                        var priceLabel = FormattedTextCache.GetFormattedText(
                            label,
                            fontSize,
                            tickBrush,
                            typeface);

                        // Labels are right-aligned against the plot's left edge and centred
                        // vertically on the tick's Y.
                        context.DrawText(
                            priceLabel,
                            new Point(
                                plotArea.Left - priceLabel.Width - labelOffset,
                                pixelY - priceLabel.Height / 2));
                    }
                }
            }

            if (filteredPoints.Count > 0 &&
                horizontalAxisVisible)
            {
                // Slot width for each unique date. It is the same value as candleWidth in the
                // series renderers, so date labels sit under their candles.
                double tickWidth = plotArea.Width / filteredPoints.Count;
                bool showHorizontalTickLines = horizontalAxis?.ShowTickLines ?? false;
                Pen? horizontalTickPen = null;
                double horizontalTickLength = 0d;
                if (showHorizontalTickLines)
                {
                    horizontalTickLength = horizontalAxis?.TickLineLength ?? 5d;
                    horizontalTickPen = PenCache.GetPen(
                        horizontalAxis?.TickLineStroke ?? axisBrush,
                        horizontalAxis?.TickLineStrokeThickness ?? 1d,
                        null,
                        PenLineCap.Flat,
                        PenLineJoin.Miter);
                }

                // The indices come back in ascending order, which the left-to-right overlap check
                // below depends on.
                List<int> tickIndices = GetFinancialTickIndices(filteredPoints, plotArea);
                // Labels are collected before drawing so earlier ones can still be removed when
                // the last label needs room.
                List<(double x, FormattedText label, double left, double right)> labels = new List<(double, FormattedText, double, double)>();

                foreach (int pointIndex in tickIndices)
                {
                    // Each point sits in the centre of its own equal-width slot. Example: a 500 px
                    // plot with 10 points gives 50 px slots, so index 2 is centred at Left + 125.
                    double pixelX = plotArea.Left + (pointIndex + 0.5) * tickWidth;

                    if (showHorizontalTickLines && horizontalTickPen is not null)
                    {
                        context.DrawLine(
                            horizontalTickPen,
                            new Point(pixelX, plotArea.Bottom),
                            new Point(pixelX, plotArea.Bottom + horizontalTickLength));
                    }

                    if (horizontalAxis?.ShowLabels ?? true)
                    {
                        IBrush tickBrush = horizontalAxis?.LabelForeground ?? labelForeground;
                        double fontSize = horizontalAxis?.LabelFontSize ?? 11;
                        var dateLabel = FormattedTextCache.GetFormattedText(
                            GetFinancialPointLabel(filteredPoints[pointIndex]),
                            fontSize,
                            tickBrush,
                            typeface);

                        double left = pixelX - dateLabel.Width / 2;
                        double right = pixelX + dateLabel.Width / 2;
                        // The last point's label is always kept. Earlier labels that would come
                        // within 5 px of it are removed from the end until it fits, so the final
                        // date is never hidden.
                        if (pointIndex == filteredPoints.Count - 1)
                        {
                            while (labels.Count > 0 && left < labels[labels.Count - 1].right + 5)
                            {
                                labels.RemoveAt(labels.Count - 1);
                            }
                            labels.Add((pixelX, dateLabel, left, right));
                        }
                        else if (labels.Count == 0 || left >= labels[labels.Count - 1].right + 5)
                        {
                            labels.Add((pixelX, dateLabel, left, right));
                        }
                    }
                }

                // Date labels sit below the plot bottom by the tick length plus 3 px, or by 5 px
                // without ticks.
                double dateLabelOffset = showHorizontalTickLines
                    ? horizontalTickLength + 3
                    : 5;
                foreach (var (x, dateLabel, left, right) in labels)
                {
                    context.DrawText(dateLabel, new Point(x - dateLabel.Width / 2, plotArea.Bottom + dateLabelOffset));
                }
            }

            // Axis lines are drawn after the grid and labels, so they lie over any grid line along
            // the same edge.
            bool drawVerticalAxisLine = verticalAxisVisible && (verticalAxis?.ShowAxisLine ?? true);
            bool drawHorizontalAxisLine = horizontalAxisVisible && (horizontalAxis?.ShowAxisLine ?? true);
            // Read here because the vertical line's end point depends on it even though the
            // horizontal line is drawn afterwards.
            double horizontalAroundThickness = horizontalAxis?.AxisLineStrokeThickness ?? 1d;

            if (drawVerticalAxisLine)
            {
                double verticalAroundThickness = verticalAxis?.AxisLineStrokeThickness ?? 1d;
                Pen verticalAroundPen = PenCache.GetPen(
                    verticalAxis?.AxisLineStroke ?? axisBrush,
                    verticalAroundThickness,
                    verticalAxis?.AxisLineDashStyle,
                    PenLineCap.Flat,
                    PenLineJoin.Miter);
                // When the horizontal axis line is drawn, the vertical line stops half its
                // thickness (rounded down) short of the bottom, so the two strokes do not stack at
                // the corner.
                double bottomAfterTransition = drawHorizontalAxisLine
                    ? plotArea.Bottom - Math.Floor(horizontalAroundThickness / 2d)
                    : plotArea.Bottom;

                // With effective scale breaks the vertical line is split into pieces with break
                // symbols. Otherwise it is one straight line.
                if (verticalAxis is NumericalAxis segmentedVerticalAxis &&
                    segmentedVerticalAxis.HasEffectiveScaleBreaks)
                {
                    RenderSegmentedVerticalAxisLine(
                        context,
                        x: plotArea.Left,
                        top: plotArea.Top,
                        bottom: bottomAfterTransition,
                        minValue: minPrice,
                        maxValue: maxPrice,
                        pen: verticalAroundPen,
                        completeAxis: segmentedVerticalAxis);
                }
                else
                {
                    context.DrawLine(
                        verticalAroundPen,
                        new Point(plotArea.Left, plotArea.Top),
                        new Point(plotArea.Left, bottomAfterTransition));
                }
            }

            if (drawHorizontalAxisLine)
            {
                Pen horizontalAroundPen = PenCache.GetPen(
                    horizontalAxis?.AxisLineStroke ?? axisBrush,
                    horizontalAroundThickness,
                    horizontalAxis?.AxisLineDashStyle,
                    PenLineCap.Flat,
                    PenLineJoin.Miter);
                // The horizontal axis line spans the full plot width along the bottom edge.
                context.DrawLine(
                    horizontalAroundPen,
                    new Point(plotArea.Left, plotArea.Bottom),
                    new Point(plotArea.Right, plotArea.Bottom));
            }
        }

        /// <summary>
        /// Picks which slot indices get date labels. Points must be sorted by date ascending and
        /// hold unique dates. A non-DateTimeAxis gets evenly spaced indices, and a DateTimeAxis
        /// gets indices found by stepping through the date span in major steps.
        /// </summary>
        private List<int> GetFinancialTickIndices(IReadOnlyList<FinancialPoint> points, Rect plotArea)
        {
            if (points.Count == 0)
            {
                return new List<int>();
            }

            if (HorizontalAxis is not DateTimeAxis dateAxis)
            {
                return GetUniformTickIndices(points.Count);
            }

            // The swap keeps first on or before last for the interval computation and the loop
            // bound.
            DateTime first = points[0].Date;
            DateTime last = points[points.Count - 1].Date;
            if (first > last)
            {
                (first, last) = (last, first);
            }

            // About one date tick per 110 pixels, with at least 2. Example: a 600 px plot area
            // gives floor(5.45) = 5 desired ticks.
            int desiredTicks = Math.Max(2, (int)Math.Floor(plotArea.Width / 110.0));
            // The interval is counted in the axis' major steps and chosen by the shared
            // CartesianChart helper from the span and desired tick count.
            int interval = CartesianChart.GetDateTimeLabelInterval(dateAxis, first, last, desiredTicks);
            SortedSet<int> tickIndices = new SortedSet<int>();
            DateTime tickDate = first;
            int selectedTickSafetyCounter = 0;
            int tickSafetyLimit = Math.Max(desiredTicks * 4, 32);
            // Stepping is capped at max(4 × desiredTicks, 32) iterations, and it also stops if
            // AddMajorSteps fails to move forward, so a zero interval or a very long date span
            // cannot loop without end.
            while (tickDate <= last && selectedTickSafetyCounter++ < tickSafetyLimit)
            {
                // A tick date that falls between points snaps to the next later point. The
                // SortedSet drops duplicates when several tick dates snap to the same point.
                int index = FindPointIndex(points, tickDate);
                if (index >= 0)
                {
                    tickIndices.Add(index);
                }

                DateTime next = dateAxis.AddMajorSteps(tickDate, interval);
                if (next <= tickDate)
                {
                    break;
                }
                tickDate = next;
            }

            // The first and last points are always in the set, so the range ends are always
            // candidates for a label and the count check below cannot fail.
            tickIndices.Add(0);
            tickIndices.Add(points.Count - 1);

            if (tickIndices.Count <= 0)
            {
                return GetUniformTickIndices(points.Count);
            }

            return tickIndices.ToList();
        }

        /// <summary>
        /// Returns evenly spaced indices with the last index always included. A count of 0 returns
        /// an empty list, and a count below 5 gives step 1 and every index.
        /// </summary>
        private static List<int> GetUniformTickIndices(int count)
        {
            var indices = new List<int>();
            // About five ticks spread evenly across the points. Example: count 12 gives step 2 and
            // indices 0,2,4,6,8,10, then 11 is added so the last point is included.
            int step = Math.Max(1, count / 5);
            for (int index = 0; index < count; index += step)
            {
                indices.Add(index);
            }

            if (count > 0 && indices[indices.Count - 1] != count - 1)
            {
                indices.Add(count - 1);
            }

            return indices;
        }

        /// <summary>
        /// Binary search over points sorted by date. Example: dates 1, 3, 5 and value 4 return
        /// index 2, and value 6 returns −1.
        /// </summary>
        private static int FindPointIndex(IReadOnlyList<FinancialPoint> points, DateTime value)
        {
            int left = 0;
            int right = points.Count - 1;
            int result = -1;
            while (left <= right)
            {
                int middle = left + (right - left) / 2;
                // This is a lower-bound search: it returns the first index whose Date is on or
                // after value, or -1 if every date is earlier. It relies on points being sorted by
                // Date ascending.
                if (points[middle].Date >= value)
                {
                    result = middle;
                    right = middle - 1;
                }
                else
                {
                    left = middle + 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a category object into label text the same way the date axis would. A
        /// FinancialPoint uses its own label rules, DateTime and DateTimeOffset go through the axis
        /// date format, and anything else uses the axis formatter, then ToString, then the empty
        /// string for null.
        /// </summary>
        internal string FormatCategoryLabel(object? category)
        {
            if (category is FinancialPoint point)
            {
                return GetFinancialPointLabel(point);
            }

            if (category is DateTimeOffset offset)
            {
                category = offset.UtcDateTime;
            }

            // The as-cast unboxes a boxed DateTime and yields null for any other type.
            var dateTime = category as DateTime?;
            if (dateTime.HasValue)
            {
                // DateTimeOffset is turned into its UTC DateTime so both kinds format alike. With
                // no horizontal axis the fallback is month/day.
                return HorizontalAxis?.FormatLabel(dateTime.Value) ?? dateTime.Value.ToString("MM/dd");
            }

            return HorizontalAxis?.FormatLabel(category) ?? category?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// A non-empty Label wins. Otherwise the date is formatted by the horizontal axis, or as
        /// month/day when no axis is set.
        /// </summary>
        private string GetFinancialPointLabel(FinancialPoint point)
        {
            if (!string.IsNullOrEmpty(point.Label))
            {
                return point.Label!;
            }

            return HorizontalAxis?.FormatLabel(point.Date) ?? point.Date.ToString("MM/dd");
        }

        private static object GetFinancialPointHitCategory(FinancialPoint point)
        {
            // Hit regions use the label as the category when there is one, otherwise the date, so
            // they line up with the axis text.
            return string.IsNullOrEmpty(point.Label)
                ? point.Date
                : point.Label!;
        }

        /// <summary>
        /// Returns the points of one series that have a slot and four finite OHLC values, ordered
        /// by slot. Points outside the date range have no slot and are dropped. Several points
        /// sharing a date land in the same slot and are drawn over each other.
        /// </summary>
        private static List<FinancialPoint> GetVisibleFinancialPointsForRendering(
            IEnumerable<FinancialPoint> financialPoints,
            IReadOnlyDictionary<DateTime, int> dateIndexMap)
        {
            var visiblePoints = new List<FinancialPoint>();
            foreach (var point in financialPoints)
            {
                if (dateIndexMap.ContainsKey(point.Date) && IsFiniteOhlc(point))
                {
                    visiblePoints.Add(point);
                }
            }

            // Points are put into slot order so drawing goes from left to right.
            visiblePoints.Sort((left, right) =>
                dateIndexMap[left.Date].CompareTo(dateIndexMap[right.Date]));
            return visiblePoints;
        }

        /// <summary>
        /// All four of Open, High, Low and Close must be finite, or the point is not drawn.
        /// </summary>
        private static bool IsFiniteOhlc(FinancialPoint point)
        {
            return double.IsFinite(point.Open) &&
                double.IsFinite(point.High) &&
                double.IsFinite(point.Low) &&
                double.IsFinite(point.Close);
        }

        /// <summary>
        /// Builds a drawable FinancialPoint from one aggregated sample so the per-point renderers
        /// can draw it. The returned point's Date is the sample timestamp the caller used to look
        /// up its slot.
        /// </summary>
        private static FinancialPoint CreateRepresentativeWickPoint(
            MetricSample result,
            IReadOnlyList<FinancialPoint> sourcePoints)
        {
            // The source point is clamped into range and then overwritten field by field with the
            // aggregated sample; FinancialPoint is assigned from the list, so if it is a struct
            // only the copy changes, and Index only picks which point supplies the Label and the
            // other fields left alone.
            FinancialPoint point = sourcePoints[Math.Clamp(result.Index, 0, sourcePoints.Count - 1)];
            // MetricSample fields are reused for OHLC here: X holds Open, Y holds High, Width
            // holds Low and Height holds Close. The fast paths below read them the same way, so
            // the mapping must stay in step with ChartPointMath.TryBuildFinancialBars.
            point.Open = result.X;
            point.High = result.Y;
            point.Low = result.Width;
            point.Close = result.Height;
            point.Date = result.Timestamp;
            point.DataItem = result.Tag;
            return point;
        }

        /// <summary>
        /// Returns the price values that get grid lines and labels. A LogarithmicAxis generates its
        /// own ticks, and ticks that fall strictly inside a collapsed scale break are left out.
        /// </summary>
        private IEnumerable<double> GenerateFinancialTickValues(double minValue, double maxValue, double step)
        {
            if (VerticalAxis is LogarithmicAxis logarithmicAxis)
            {
                return logarithmicAxis.GenerateTickValues(minValue, maxValue);
            }

            var values = new List<double>();
            // A step of zero or less would never advance the loop below, so a nice step is worked
            // out from the range instead.
            if (step <= 0)
            {
                step = NumericalAxis.CalculateNiceStep(maxValue - minValue, 5);
            }

            // Null when the vertical axis is not a NumericalAxis, in which case no tick is
            // skipped.
            List<NumericalAxis.EffectiveScaleBreak>? segments =
                (VerticalAxis as NumericalAxis)?.GetEffectiveScaleBreaks(minValue, maxValue);

            // The first tick is the lowest multiple of step at or above min. The 1% slack on the
            // upper bound keeps the last tick when repeated floating-point addition lands just
            // past max. Example: min 3.2, step 2 gives ticks 4, 6, 8, ...
            for (double value = Math.Ceiling(minValue / step) * step;
                 value <= maxValue + step * 0.01;
                 value += step)
            {
                bool insideGap = false;
                if (segments is not null)
                {
                    foreach (NumericalAxis.EffectiveScaleBreak segment in segments)
                    {
                        // The bounds are strict, so a tick exactly on a break's start or end is
                        // still drawn. Only ticks strictly inside a collapsed band are dropped.
                        if (value > segment.Start && value < segment.End)
                        {
                            insideGap = true;
                            break;
                        }
                    }
                }
                if (!insideGap)
                {
                    values.Add(value);
                }
            }

            return values;
        }

        /// <summary>
        /// Maps a price to a screen Y. Screen Y grows downward, so min lands on Bottom and max on
        /// Top. Example: plot top 10 and height 200 with range 0 to 100 puts 25 at 210 − 0.25 × 200
        /// = 160.
        /// </summary>
        private double ConvertFinancialValueToY(Rect plotArea, double value, double min, double max)
        {
            double normalized = ConvertFinancialValueToNormalizedPosition(value, min, max);
            return plotArea.Bottom - normalized * plotArea.Height;
        }

        /// <summary>
        /// Returns the price's position between 0 at min and 1 at max. The check order is a log
        /// axis first, then a NumericalAxis with scale breaks, then a plain linear mapping.
        /// </summary>
        private double ConvertFinancialValueToNormalizedPosition(double value, double min, double max)
        {
            if (VerticalAxis is LogarithmicAxis logarithmicAxis)
            {
                return logarithmicAxis.ValueToLogPosition(value, min, max);
            }

            if (VerticalAxis is NumericalAxis segmentedAxis &&
                segmentedAxis.HasEffectiveScaleBreaks)
            {
                return ComputeSegmentedNormalized(
                    value,
                    min,
                    max,
                    segmentedAxis.GetEffectiveScaleBreaks(min, max));
            }

            // A zero-width range would divide by zero, so every value is placed at mid-height.
            if (Math.Abs(max - min) < double.Epsilon)
            {
                return 0.5;
            }

            return (value - min) / (max - min);
        }

        private static double ComputeSegmentedNormalized(
            double value,
            double min,
            double max,
            IReadOnlyList<NumericalAxis.EffectiveScaleBreak> visibleSegments)
        {
            // The first pass totals the width of every break, which is the part of the range
            // removed from the drawn height.
            double totalCollapsedSpan = 0;
            double consumedCollapsedSpan = 0;
            foreach (NumericalAxis.EffectiveScaleBreak segment in visibleSegments)
            {
                totalCollapsedSpan += segment.End - segment.Start;
            }

            double distributedRangeSpan = max - min - totalCollapsedSpan;
            // If the breaks cover the whole range there is no span left to spread values over, so
            // every value is centred rather than divided by zero or a negative span.
            if (distributedRangeSpan <= double.Epsilon)
            {
                return 0.5;
            }

            // The second pass adds up the parts of each break that lie below value: all of a break
            // the value is at or above, or the part up to the value when it falls inside one.
            foreach (NumericalAxis.EffectiveScaleBreak segment in visibleSegments)
            {
                if (value >= segment.End)
                {
                    consumedCollapsedSpan += segment.End - segment.Start;
                }
                else if (value > segment.Start)
                {
                    consumedCollapsedSpan += value - segment.Start;
                }
            }

            // Values inside a break collapse to the break's start, and values above it shift down
            // by its full width. Example: min 0, max 100, one break 40..60 gives 80 distributed
            // units; 70 maps to (70-0-20)/80 = 0.625, and 50 maps to (50-10)/80 = 0.5, the same as
            // 40.
            return (value - min - consumedCollapsedSpan) / distributedRangeSpan;
        }

        /// <summary>
        /// Draws the vertical axis line from bottom to top in pieces separated by break symbols.
        /// With no breaks in range it draws one line, and with zero or negative height it draws
        /// nothing.
        /// </summary>
        private void RenderSegmentedVerticalAxisLine(
            DrawingContext context,
            double x,
            double top,
            double bottom,
            double minValue,
            double maxValue,
            Pen pen,
            NumericalAxis completeAxis)
        {
            // Breaks are asked for again for this exact range, so they match the ones the Y
            // mapping uses.
            List<NumericalAxis.EffectiveScaleBreak> segments = completeAxis.GetEffectiveScaleBreaks(minValue, maxValue);
            if (segments.Count == 0)
            {
                context.DrawLine(pen, new Point(x, top), new Point(x, bottom));
                return;
            }

            double plotHeight = bottom - top;
            if (plotHeight <= 0)
            {
                return;
            }

            double currentY = bottom;
            foreach (NumericalAxis.EffectiveScaleBreak segment in segments)
            {
                // Breaks lying wholly outside the visible price range are skipped. The axis line
                // is drawn upward from the bottom in pieces, with a break symbol at the Y of each
                // break's start; this assumes the breaks come ordered by ascending value.
                if (segment.End <= minValue || segment.Start >= maxValue)
                {
                    continue;
                }

                // The break's start is mapped through the same segmented normalisation as the
                // prices, so the symbol sits where the collapsed band begins.
                double normalized = ConvertFinancialValueToNormalizedPosition(segment.Start, minValue, maxValue);
                double topOfBand = bottom - normalized * plotHeight;

                // Nothing is drawn when the band top is not above the current Y, for example two
                // breaks that map to the same height.
                if (currentY > topOfBand)
                {
                    context.DrawLine(pen, new Point(x, currentY), new Point(x, topOfBand));
                }

                DrawAxisBreakSymbol(context, new Point(x, topOfBand), pen);
                currentY = topOfBand;
            }

            // The last piece runs from the highest break up to the top of the plot.
            if (currentY > top)
            {
                context.DrawLine(pen, new Point(x, currentY), new Point(x, top));
            }
        }

        /// <summary>
        /// Draws two parallel diagonal strokes, each 8 px wide and 8 px tall, centred on the break
        /// point, with the second 3 px lower than the first.
        /// </summary>
        private static void DrawAxisBreakSymbol(DrawingContext context, Point center, Pen pen)
        {
            context.DrawLine(
                pen,
                new Point(center.X - 4, center.Y + 4),
                new Point(center.X + 4, center.Y - 4));

            context.DrawLine(
                pen,
                new Point(center.X - 4, center.Y + 4 + 3),
                new Point(center.X + 4, center.Y - 4 + 3));
        }

        /// <summary>
        /// Dense candlestick fast path. It returns false when per-point drawing is needed or the
        /// bar builder declines, and the caller then draws representatives one by one. Otherwise
        /// all up wicks, down wicks, up bodies and down bodies go into four StreamGeometries drawn
        /// with at most four calls.
        /// </summary>
        private bool TryRenderWickPointCandlestickSeries(
            DrawingContext context,
            Rect plotArea,
            CandlestickSeries series,
            List<FinancialPoint> financialPoints,
            Dictionary<DateTime, int> dateIndexMap,
            double candleWidth,
            double bodyWidth,
            double minPrice,
            double maxPrice,
            out int renderedPointCount,
            out int renderedGeometryCount)
        {
            renderedPointCount = 0;
            renderedGeometryCount = 0;

            // The batched path only runs when nothing needs per-point drawing: no markers, labels,
            // selection, highlight or per-item brush. It then uses the aggregated bars that
            // TryBuildFinancialBars writes into _wickPointResults.
            if (!CanUseWickPointFastPath(series) ||
                !ChartPointMath.TryBuildFinancialBars(financialPoints, _wickPointResults, plotArea.Width, 1d))
            {
                return false;
            }

            // These fallback chains are the same as in ResolveCandlestickBrushes, so fast and
            // per-point candles colour alike.
            IBrush upFill = series.UpFill ?? series.Fill ?? SolidBrushCache.GetSolidBrush(DefaultUpColor, 1d);
            IBrush downFill = series.DownFill ?? series.Fill ?? SolidBrushCache.GetSolidBrush(DefaultDownColor, 1d);
            IBrush upStroke = series.UpStroke ?? series.Stroke ?? upFill;
            IBrush downStroke = series.DownStroke ?? series.Stroke ?? downFill;
            DashStyle dashStyle = series.StrokeDashStyle;
            Pen upWickPen = PenCache.GetPen(upStroke, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
            Pen downWickPen = PenCache.GetPen(downStroke, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);

            StreamGeometry upWickGeometry = new StreamGeometry();
            StreamGeometry downWickGeometry = new StreamGeometry();
            StreamGeometry upFillGeometry = new StreamGeometry();
            StreamGeometry downFillGeometry = new StreamGeometry();
            int upCount = 0;
            int downCount = 0;

            // The geometry contexts are disposed at the end of this block, which finishes the
            // geometries before DrawGeometry uses them below.
            using (StreamGeometryContext upWick = upWickGeometry.Open())
            using (StreamGeometryContext downWick = downWickGeometry.Open())
            using (StreamGeometryContext upFillContext = upFillGeometry.Open())
            using (StreamGeometryContext downFillContext = downFillGeometry.Open())
            {
                foreach (MetricSample result in _wickPointResults)
                {
                    // Samples marked not visible, and samples whose timestamp has no slot, are
                    // skipped.
                    if (!result.IsVisible || !dateIndexMap.TryGetValue(result.Timestamp, out int index))
                    {
                        continue;
                    }

                    // Same slot-centre formula as the grid labels, so candles line up with their
                    // dates.
                    double x = plotArea.Left + (index + 0.5) * candleWidth;
                    // Y values come from the reused sample fields: Y is High, Width is Low, X is
                    // Open and Height is Close.
                    double highY = ConvertFinancialValueToY(plotArea, result.Y, minPrice, maxPrice);
                    double lowY = ConvertFinancialValueToY(plotArea, result.Width, minPrice, maxPrice);
                    double openY = ConvertFinancialValueToY(plotArea, result.X, minPrice, maxPrice);
                    double closeY = ConvertFinancialValueToY(plotArea, result.Height, minPrice, maxPrice);
                    if (!AreCoordinatesFinite(x, highY, lowY, openY, closeY))
                    {
                        continue;
                    }

                    // Hit regions are only recorded when the series has pointer interactions. Here
                    // the category is always the sample timestamp, whereas the per-point path uses
                    // the label when there is one.
                    if (HasSeriesPointerInteractions(series))
                    {
                        double top = Math.Min(highY, lowY);
                        double height = Math.Abs(highY - lowY);
                        // Dense hit regions are at least 30 px wide so thin bars can still be
                        // clicked.
                        double hitWidth = Math.Max(bodyWidth, 30d);
                        HitRegions.Add(new DataPointHitRegion(
                            new Rect(x - hitWidth / 2d, top, hitWidth, Math.Max(height, 1d)),
                            series,
                            index,
                            result.Timestamp,
                            result.Height,
                            result.Tag));
                    }

                    // Up versus down is decided by Close >= Open (Height >= X), so a flat bar
                    // counts as up. This matches the Close >= Open test in RenderOhlcPoint.
                    StreamGeometryContext wickContext = result.Height >= result.X ? upWick : downWick;
                    StreamGeometryContext fillContext = result.Height >= result.X ? upFillContext : downFillContext;
                    CartesianChart.AddLineSegment(wickContext, new Point(x, highY), new Point(x, lowY));

                    // Bodies are at least 1 px tall so a doji (open equal to close) still shows.
                    Rect bodyRect = new Rect(
                        x - bodyWidth / 2d,
                        Math.Min(openY, closeY),
                        bodyWidth,
                        Math.Max(1d, Math.Abs(closeY - openY)));
                    AddRect(fillContext, bodyRect);

                    if (result.Height >= result.X)
                    {
                        upCount++;
                    }
                    else
                    {
                        downCount++;
                    }
                }
            }

            renderedPointCount = upCount + downCount;
            // When every aggregated sample was skipped this still returns true, so the caller does
            // not redraw through the fallback path.
            if (renderedPointCount == 0)
            {
                return true;
            }

            if (upCount > 0)
            {
                context.DrawGeometry(null, upWickPen, upWickGeometry);
                // The body is also stroked with the wick pen, which outlines it the same way as
                // the per-point path.
                context.DrawGeometry(upFill, upWickPen, upFillGeometry);
                renderedGeometryCount += 2;
            }

            if (downCount > 0)
            {
                context.DrawGeometry(null, downWickPen, downWickGeometry);
                context.DrawGeometry(downFill, downWickPen, downFillGeometry);
                renderedGeometryCount += 2;
            }

            return true;
        }

        /// <summary>
        /// Dense OHLC fast path. It works like the candlestick one but needs only two geometries,
        /// up and down, each bar adding a vertical high-low segment, an open tick to the left and a
        /// close tick to the right.
        /// </summary>
        private bool TryRenderWickPointOhlcSeries(
            DrawingContext context,
            Rect plotArea,
            OhlcSeries series,
            List<FinancialPoint> financialPoints,
            Dictionary<DateTime, int> dateIndexMap,
            double candleWidth,
            double tickWidth,
            double minPrice,
            double maxPrice,
            out int renderedPointCount,
            out int renderedGeometryCount)
        {
            renderedPointCount = 0;
            renderedGeometryCount = 0;

            if (!CanUseWickPointFastPath(series) ||
                !ChartPointMath.TryBuildFinancialBars(financialPoints, _wickPointResults, plotArea.Width, 1d))
            {
                return false;
            }

            IBrush upStroke = series.UpStroke ?? series.Stroke ?? SolidBrushCache.GetSolidBrush(DefaultUpColor, 1d);
            IBrush downStroke = series.DownStroke ?? series.Stroke ?? SolidBrushCache.GetSolidBrush(DefaultDownColor, 1d);
            DashStyle dashStyle = series.StrokeDashStyle;
            Pen upPen = PenCache.GetPen(upStroke, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
            Pen downPen = PenCache.GetPen(downStroke, series.StrokeThickness, dashStyle, series.StrokeLineCap, series.StrokeLineJoin);
            StreamGeometry upGeometry = new StreamGeometry();
            StreamGeometry downGeometry = new StreamGeometry();
            int upCount = 0;
            int downCount = 0;

            using (StreamGeometryContext upContext = upGeometry.Open())
            using (StreamGeometryContext downContext = downGeometry.Open())
            {
                foreach (MetricSample result in _wickPointResults)
                {
                    if (!result.IsVisible || !dateIndexMap.TryGetValue(result.Timestamp, out int index))
                    {
                        continue;
                    }

                    double x = plotArea.Left + (index + 0.5) * candleWidth;
                    double highY = ConvertFinancialValueToY(plotArea, result.Y, minPrice, maxPrice);
                    double lowY = ConvertFinancialValueToY(plotArea, result.Width, minPrice, maxPrice);
                    double openY = ConvertFinancialValueToY(plotArea, result.X, minPrice, maxPrice);
                    double closeY = ConvertFinancialValueToY(plotArea, result.Height, minPrice, maxPrice);
                    if (!AreCoordinatesFinite(x, highY, lowY, openY, closeY))
                    {
                        continue;
                    }

                    if (HasSeriesPointerInteractions(series))
                    {
                        double top = Math.Min(highY, lowY);
                        double height = Math.Abs(highY - lowY);
                        // The hit width is twice the tick width but at least 30 px.
                        double hitWidth = Math.Max(tickWidth * 2d, 30d);
                        HitRegions.Add(new DataPointHitRegion(
                            new Rect(x - hitWidth / 2d, top, hitWidth, Math.Max(height, 1d)),
                            series,
                            index,
                            result.Timestamp,
                            result.Height,
                            result.Tag));
                    }

                    StreamGeometryContext ohlcContext = result.Height >= result.X ? upContext : downContext;
                    CartesianChart.AddLineSegment(ohlcContext, new Point(x, highY), new Point(x, lowY));
                    CartesianChart.AddLineSegment(ohlcContext, new Point(x - tickWidth, openY), new Point(x, openY));
                    CartesianChart.AddLineSegment(ohlcContext, new Point(x, closeY), new Point(x + tickWidth, closeY));

                    if (result.Height >= result.X)
                    {
                        upCount++;
                    }
                    else
                    {
                        downCount++;
                    }
                }
            }

            renderedPointCount = upCount + downCount;
            // A pass where every sample was skipped still reports success, so the caller does not
            // fall back.
            if (renderedPointCount == 0)
            {
                return true;
            }

            if (upCount > 0)
            {
                context.DrawGeometry(null, upPen, upGeometry);
                renderedGeometryCount++;
            }

            if (downCount > 0)
            {
                context.DrawGeometry(null, downPen, downGeometry);
                renderedGeometryCount++;
            }

            return true;
        }

        /// <summary>
        /// The fast path is allowed only when no point needs individual treatment: no markers,
        /// labels, selection, highlight dimming or per-item brush binding.
        /// </summary>
        private bool CanUseWickPointFastPath(FinancialSeries series)
        {
            return !series.ShowMarkers &&
                !series.ShowLabels &&
                !series.IsSelectionEnabled &&
                !IsHighlightEnabledForSeries(series) &&
                string.IsNullOrEmpty(series.PointBrushPath);
        }

        /// <summary>
        /// Adds a closed quadrilateral using the rectangle's corners, going clockwise from the
        /// top-left.
        /// </summary>
        private static void AddRect(StreamGeometryContext context, Rect rect)
        {
            Point topLeft = new Point(rect.Left, rect.Top);
            Point topRight = new Point(rect.Right, rect.Top);
            Point bottomRight = new Point(rect.Right, rect.Bottom);
            Point bottomLeft = new Point(rect.Left, rect.Bottom);
            CartesianChart.AddQuadrilateral(context, topLeft, topRight, bottomRight, bottomLeft);
        }

        /// <summary>
        /// A non-finite coordinate, for example from a degenerate log scale, makes the sample
        /// skipped rather than drawn.
        /// </summary>
        private static bool AreCoordinatesFinite(double x, double highY, double lowY, double openY, double closeY)
        {
            return double.IsFinite(x) &&
                double.IsFinite(highY) &&
                double.IsFinite(lowY) &&
                double.IsFinite(openY) &&
                double.IsFinite(closeY);
        }

        /// <summary>
        /// Draws one candlestick series into the shared slots. Example: a 600 px plot with 20 slots
        /// gives 30 px slots, and CandleWidth 0.7 gives 21 px bodies. Dense, fully animated data
        /// takes the batched or representative path, and otherwise each point is drawn with
        /// animation.
        /// </summary>
        private void RenderCandlestickSeries(
            DrawingContext context,
            Rect plotArea,
            CandlestickSeries series,
            List<FinancialPoint> financialPoints,
            List<FinancialPoint> filteredPoints,
            Dictionary<DateTime, int> dateIndexMap,
            double minPrice,
            double maxPrice)
        {
            var candleWidth = plotArea.Width / filteredPoints.Count;
            var bodyWidth = candleWidth * series.CandleWidth;
            var dashStyle = series.StrokeDashStyle;
            // midPrice is the centre of the scale, which animated prices grow outward from.
            double priceRange = maxPrice - minPrice;
            double midPrice = minPrice + priceRange / 2;

            // Works on a slot-ordered copy. The buffer passed in belongs to Render and is not
            // changed here.
            List<FinancialPoint> visibleFinancialPoints =
                GetVisibleFinancialPointsForRendering(financialPoints, dateIndexMap);
            if (visibleFinancialPoints.Count == 0)
            {
                return;
            }

            bool collectDiagnostics = AreRenderDiagnosticsEnabled;
            // Decimation is only used once the entry animation has finished, when the series has
            // no cached points and the data is dense for the plot width. Otherwise each point is
            // drawn and animated on its own.
            if (!series.HasCachedPoints &&
                AnimationProgress >= 1 &&
                ChartPointMath.IsDataDenseForBars(visibleFinancialPoints.Count, plotArea.Width, 1d))
            {
                if (TryRenderWickPointCandlestickSeries(
                        context,
                        plotArea,
                        series,
                        visibleFinancialPoints,
                        dateIndexMap,
                        candleWidth,
                        bodyWidth,
                        minPrice,
                        maxPrice,
                        out int renderedPointCount,
                        out int renderedGeometryCount))
                {
                    if (collectDiagnostics)
                    {
                        RecordRenderedDataPoints(renderedPointCount);
                        // Records how many source points were reduced to how many drawn points.
                        RecordDecimatedDataPoints(visibleFinancialPoints.Count, renderedPointCount);
                        RecordRenderGeometry(renderedGeometryCount);
                    }
                    return;
                }

                // The fallback draws one representative point per aggregated sample through the
                // normal per-point code. Markers, labels and highlight still work, but without
                // animation.
                List<MetricSample> representativePoints =
                    ChartPointMath.ToFinancialBars(visibleFinancialPoints, plotArea.Width, 1d);
                int fallbackPointCount = 0;
                foreach (MetricSample representative in representativePoints)
                {
                    if (!representative.IsVisible ||
                        !dateIndexMap.TryGetValue(representative.Timestamp, out int index))
                    {
                        continue;
                    }

                    FinancialPoint representativePoint = CreateRepresentativeWickPoint(representative, visibleFinancialPoints);
                    RenderCandlestickPoint(representativePoint, index, animate: false);

                    if (collectDiagnostics)
                    {
                        fallbackPointCount++;
                    }
                }

                if (collectDiagnostics)
                {
                    RecordRenderedDataPoints(fallbackPointCount);
                    RecordDecimatedDataPoints(visibleFinancialPoints.Count, fallbackPointCount);
                    // Two geometries, wick and body, are counted for each representative candle.
                    RecordRenderGeometry(fallbackPointCount * 2);
                }
                return;
            }

            // The per-point path draws every visible point with the animation applied.
            int renderedCount = 0;
            foreach (FinancialPoint point in visibleFinancialPoints)
            {
                if (!dateIndexMap.TryGetValue(point.Date, out int index))
                {
                    continue;
                }

                RenderCandlestickPoint(point, index, animate: true);

                if (collectDiagnostics)
                {
                    renderedCount++;
                }
            }

            if (collectDiagnostics)
            {
                RecordRenderedDataPoints(renderedCount);
                RecordRenderGeometry(renderedCount * 2);
            }

            // Local function that closes over plotArea, candleWidth, bodyWidth, midPrice and the
            // price range, so the representative and per-point paths share one drawing routine.
            void RenderCandlestickPoint(FinancialPoint point, int index, bool animate)
            {
                double x = plotArea.Left + (index + 0.5) * candleWidth;

                (IBrush bodyBrush, IBrush wickBrush, bool hasPointOpacity) = ResolveCandlestickBrushes(
                    series,
                    point,
                    index);

                // While animating, every price grows outward from the middle of the scale.
                // Example: mid 100, High 120, progress 0.5 gives 110.
                double high = animate ? midPrice + (point.High - midPrice) * AnimationProgress : point.High;
                double low = animate ? midPrice + (point.Low - midPrice) * AnimationProgress : point.Low;
                double open = animate ? midPrice + (point.Open - midPrice) * AnimationProgress : point.Open;
                double close = animate ? midPrice + (point.Close - midPrice) * AnimationProgress : point.Close;

                double highY = ConvertFinancialValueToY(plotArea, high, minPrice, maxPrice);
                double lowY = ConvertFinancialValueToY(plotArea, low, minPrice, maxPrice);

                // This call ignores whether highlighting is enabled. The opacity is only pushed
                // when ResolveCandlestickBrushes could not dim a non-solid brush itself.
                double pointOpacity = GetHighlightDimOpacity((object)series, index);
                using var opacity = hasPointOpacity
                    ? context.PushOpacity(pointOpacity)
                    : default(DrawingContext.PushedState);

                // The wick pen also outlines the body rectangle below.
                Pen wickPen = PenCache.GetPen(
                    wickBrush,
                    series.StrokeThickness,
                    dashStyle,
                    series.StrokeLineCap,
                    series.StrokeLineJoin);
                context.DrawLine(wickPen, new Point(x, highY), new Point(x, lowY));

                double openY = ConvertFinancialValueToY(plotArea, open, minPrice, maxPrice);
                double closeY = ConvertFinancialValueToY(plotArea, close, minPrice, maxPrice);

                double bodyTop = Math.Min(openY, closeY);
                double bodyHeight = Math.Abs(closeY - openY);
                var bodyRect = new Rect(x - bodyWidth / 2, bodyTop, bodyWidth, Math.Max(1, bodyHeight));

                // Bodies are drawn after wicks, so the body covers the part of the wick between
                // open and close.
                context.DrawRectangle(bodyBrush, wickPen, bodyRect);

                // The marker is anchored at the close price.
                DrawSeriesMarker(
                    context,
                    new Point(x, closeY),
                    series,
                    bodyBrush,
                    wickBrush,
                    pointData: point.DataItem,
                    dashStyle: dashStyle);

                if (series.ShowLabels)
                {
                    DrawSeriesDataLabel(
                        context,
                        new Point(x, closeY),
                        point.Date,
                        point.Close,
                        series);
                }

                // The hit region covers the full high-low span at body width and is at least 1 px
                // tall.
                double hitTop = Math.Min(highY, lowY);
                double hitHeight = Math.Abs(highY - lowY);
                var hitRect = new Rect(x - bodyWidth / 2, hitTop, bodyWidth, Math.Max(hitHeight, 1));
                if (HasSeriesPointerInteractions(series))
                {
                    HitRegions.Add(new DataPointHitRegion(
                        hitRect,
                        series,
                        index,
                        GetFinancialPointHitCategory(point),
                        point.Close,
                        point.DataItem));
                }
            }
        }

        /// <summary>
        /// Chooses body and wick brushes for one candle: up or down by IsBullish, then a per-item
        /// brush if one is bound, then highlight dimming. The flag tells the caller to push an
        /// opacity layer.
        /// </summary>
        internal (IBrush bodyBrush, IBrush wickBrush, bool hasPointOpacity) ResolveCandlestickBrushes(
            CandlestickSeries series,
            FinancialPoint point,
            int pointIndex)
        {
            IBrush bullishFill = series.UpFill ?? series.Fill ?? SolidBrushCache.GetSolidBrush(DefaultUpColor, 1d);
            IBrush bearishFill = series.DownFill ?? series.Fill ?? SolidBrushCache.GetSolidBrush(DefaultDownColor, 1d);
            IBrush bullishStroke = series.UpStroke ?? series.Stroke ?? bullishFill;
            IBrush bearishStroke = series.DownStroke ?? series.Stroke ?? bearishFill;

            IBrush bodyBrush = point.IsBullish ? bullishFill : bearishFill;
            IBrush wickBrush = point.IsBullish ? bullishStroke : bearishStroke;

            // The per-item brush replaces both body and wick, so the up/down colouring is lost for
            // that point.
            if (!string.IsNullOrEmpty(series.PointBrushPath) &&
                point.DataItem is not null)
            {
                wickBrush = bodyBrush = ResolvePointBrush(
                    point.DataItem,
                    series.PointBrushPath,
                    bodyBrush);
            }

            // Dimming is only considered when highlighting is on for the chart or the series.
            // Otherwise opacity stays 1.
            double dimOpacity = IsHighlightEnabledForSeries(series)
                ? GetHighlightDimOpacity(series, pointIndex)
                : 1d;
            // Solid brushes are dimmed by swapping in a cached brush with lower opacity, which
            // avoids pushing an opacity layer. Other brushes return true so the caller pushes the
            // opacity.
            if (dimOpacity < 0.999)
            {
                if (bodyBrush is ISolidColorBrush solidBody &&
                    wickBrush is ISolidColorBrush solidWick)
                {
                    return (
                        SolidBrushCache.GetBrushWithOpacity(solidBody, dimOpacity),
                        SolidBrushCache.GetBrushWithOpacity(solidWick, dimOpacity),
                        false);
                }

                return (bodyBrush, wickBrush, true);
            }

            return (bodyBrush, wickBrush, false);
        }

        /// <summary>
        /// Draws one OHLC bar series. Unlike CandleWidth, TickWidth is an absolute pixel length for
        /// the open and close ticks, not a fraction of the slot.
        /// </summary>
        private void RenderOhlcSeries(
            DrawingContext context,
            Rect plotArea,
            OhlcSeries series,
            List<FinancialPoint> financialPoints,
            List<FinancialPoint> filteredPoints,
            Dictionary<DateTime, int> dateIndexMap,
            double minPrice,
            double maxPrice)
        {
            var tickWidth = series.TickWidth;
            var candleWidth = plotArea.Width / filteredPoints.Count;
            var dashStyle = series.StrokeDashStyle;

            // Default stroke colours are used when neither the up or down stroke nor the general
            // Stroke is set.
            IBrush upStroke = series.UpStroke ?? series.Stroke ?? SolidBrushCache.GetSolidBrush(DefaultUpColor, 1d);
            IBrush downStroke = series.DownStroke ?? series.Stroke ?? SolidBrushCache.GetSolidBrush(DefaultDownColor, 1d);

            // The animation origin is the middle of the price scale, as for candlesticks.
            double priceRange = maxPrice - minPrice;
            double midPrice = minPrice + priceRange / 2;

            List<FinancialPoint> visibleFinancialPoints =
                GetVisibleFinancialPointsForRendering(financialPoints, dateIndexMap);
            if (visibleFinancialPoints.Count == 0)
            {
                return;
            }

            bool collectDiagnostics = AreRenderDiagnosticsEnabled;
            if (!series.HasCachedPoints &&
                AnimationProgress >= 1 &&
                ChartPointMath.IsDataDenseForBars(visibleFinancialPoints.Count, plotArea.Width, 1d))
            {
                if (TryRenderWickPointOhlcSeries(
                        context,
                        plotArea,
                        series,
                        visibleFinancialPoints,
                        dateIndexMap,
                        candleWidth,
                        tickWidth,
                        minPrice,
                        maxPrice,
                        out int renderedPointCount,
                        out int renderedGeometryCount))
                {
                    if (collectDiagnostics)
                    {
                        RecordRenderedDataPoints(renderedPointCount);
                        RecordDecimatedDataPoints(visibleFinancialPoints.Count, renderedPointCount);
                        RecordRenderGeometry(renderedGeometryCount);
                    }
                    return;
                }

                List<MetricSample> representativePoints =
                    ChartPointMath.ToFinancialBars(visibleFinancialPoints, plotArea.Width, 1d);
                int fallbackPointCount = 0;
                foreach (MetricSample representative in representativePoints)
                {
                    if (!representative.IsVisible ||
                        !dateIndexMap.TryGetValue(representative.Timestamp, out int index))
                    {
                        continue;
                    }

                    FinancialPoint representativePoint = CreateRepresentativeWickPoint(representative, visibleFinancialPoints);
                    RenderOhlcPoint(representativePoint, index, animate: false);

                    if (collectDiagnostics)
                    {
                        fallbackPointCount++;
                    }
                }

                if (collectDiagnostics)
                {
                    RecordRenderedDataPoints(fallbackPointCount);
                    RecordDecimatedDataPoints(visibleFinancialPoints.Count, fallbackPointCount);
                    // Each OHLC point counts as three line geometries (high-low, open tick, close
                    // tick). Each candle counts as two (wick and body).
                    RecordRenderGeometry(fallbackPointCount * 3);
                }
                return;
            }

            int renderedCount = 0;
            foreach (FinancialPoint point in visibleFinancialPoints)
            {
                if (!dateIndexMap.TryGetValue(point.Date, out int index))
                {
                    continue;
                }

                RenderOhlcPoint(point, index, animate: true);

                if (collectDiagnostics)
                {
                    renderedCount++;
                }
            }

            if (collectDiagnostics)
            {
                RecordRenderedDataPoints(renderedCount);
                // Three line geometries are counted for each bar drawn per point.
                RecordRenderGeometry(renderedCount * 3);
            }

            // Local function shared by the representative and per-point OHLC paths. It closes over
            // the slot width, tick width, brushes and price range.
            void RenderOhlcPoint(FinancialPoint point, int index, bool animate)
            {
                double x = plotArea.Left + (index + 0.5) * candleWidth;
                // Up or down is decided by Close >= Open, so a flat bar uses the up stroke. A
                // bound per-item brush then overrides this choice.
                IBrush brush = point.Close >= point.Open ? upStroke : downStroke;

                if (!string.IsNullOrEmpty(series.PointBrushPath) &&
                    point.DataItem is not null)
                {
                    brush = ResolvePointBrush(
                        point.DataItem,
                        series.PointBrushPath,
                        brush);
                }

                double high = animate ? midPrice + (point.High - midPrice) * AnimationProgress : point.High;
                double low = animate ? midPrice + (point.Low - midPrice) * AnimationProgress : point.Low;
                double open = animate ? midPrice + (point.Open - midPrice) * AnimationProgress : point.Open;
                double close = animate ? midPrice + (point.Close - midPrice) * AnimationProgress : point.Close;

                // Dimming always pushes an opacity layer here, for solid and non-solid brushes
                // alike, rather than swapping brushes.
                double pointOpacity = IsHighlightEnabledForSeries(series)
                    ? GetHighlightDimOpacity(series, index)
                    : 1d;
                using var opacityScope = pointOpacity < 0.999
                    ? context.PushOpacity(pointOpacity)
                    : default(DrawingContext.PushedState);

                double highY = ConvertFinancialValueToY(plotArea, high, minPrice, maxPrice);
                double lowY = ConvertFinancialValueToY(plotArea, low, minPrice, maxPrice);
                Pen pen = PenCache.GetPen(
                    brush,
                    series.StrokeThickness,
                    dashStyle,
                    series.StrokeLineCap,
                    series.StrokeLineJoin);
                // The vertical high-low line is drawn first, then the open tick to the left and
                // the close tick to the right.
                context.DrawLine(pen, new Point(x, highY), new Point(x, lowY));

                double openY = ConvertFinancialValueToY(plotArea, open, minPrice, maxPrice);
                context.DrawLine(pen, new Point(x - tickWidth, openY), new Point(x, openY));

                double closeY = ConvertFinancialValueToY(plotArea, close, minPrice, maxPrice);
                context.DrawLine(pen, new Point(x, closeY), new Point(x + tickWidth, closeY));

                DrawSeriesMarker(
                    context,
                    new Point(x, closeY),
                    series,
                    brush,
                    brush,
                    pointData: point.DataItem,
                    dashStyle: dashStyle);

                if (series.ShowLabels)
                {
                    DrawSeriesDataLabel(
                        context,
                        new Point(x, closeY),
                        point.Date,
                        point.Close,
                        series);
                }

                double hitTop = Math.Min(highY, lowY);
                double hitHeight = Math.Abs(highY - lowY);
                // Per-point OHLC hit regions are at least 10 px wide. The dense path uses 30 px,
                // so hit sizes differ between the two paths.
                var hitWidth = Math.Max(tickWidth * 2, 10d);
                var hitRect = new Rect(x - hitWidth / 2, hitTop, hitWidth, Math.Max(hitHeight, 1));
                if (HasSeriesPointerInteractions(series))
                {
                    HitRegions.Add(new DataPointHitRegion(
                        hitRect,
                        series,
                        index,
                        GetFinancialPointHitCategory(point),
                        point.Close,
                        point.DataItem));
                }
            }
        }

        /// <summary>
        /// Highlighting applies to a series when it is enabled chart-wide or on that series.
        /// </summary>
        private bool IsHighlightEnabledForSeries(ChartSeries series)
        {
            return IsHighlightEnabled || series.IsHighlightEnabled;
        }
    }
}
