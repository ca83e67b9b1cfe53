/*
 * Builds and draws a Point and Figure chart from the series' financial points. A price move of at
 * least one box extends the current column of X's (rising) or O's (falling), and a counter-move of
 * ReversalAmount boxes starts a new column in the other direction. TryRenderExclusive collects the
 * points, picks a box size that keeps the total box count under a cap, runs CalculatePfColumns,
 * and hands the resulting columns to DrawPfColumns. CalculatePfColumns threads one mutable
 * BuildState by ref through AddPendingMarker, AddBoxesForMove and AddCurrentColumn, and marks
 * month changes with one-character codes. Drawing switches between per-box glyphs with hit regions
 * and highlight brushes and batched stream geometry for many or small boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using global::Avalonia.Controls;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A vertical data series rendering a Point and Figure (P&amp;F) classic, non-timed OHLC chart.
    /// </summary>
    public class PointAndFigureSeries : FinancialSeries
    {
        /// <summary>
        /// Identifies the <see cref="BoxSize"/> property.
        /// </summary>
        public static readonly StyledProperty<double> BoxSizeProperty =
            AvaloniaProperty.Register<PointAndFigureSeries, double>(
                nameof(BoxSize), 1.0);

        /// <summary>
        /// Identifies the <see cref="ReversalAmount"/> property.
        /// </summary>
        public static readonly StyledProperty<int> ReversalAmountProperty =
            AvaloniaProperty.Register<PointAndFigureSeries, int>(
                nameof(ReversalAmount), 3);

        /// <summary>
        /// Identifies the <see cref="XBrush"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush> XBrushProperty =
            AvaloniaProperty.Register<PointAndFigureSeries, IBrush>(
                nameof(XBrush), Brushes.Green);

        /// <summary>
        /// Identifies the <see cref="OBrush"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush> OBrushProperty =
            AvaloniaProperty.Register<PointAndFigureSeries, IBrush>(
                nameof(OBrush), Brushes.Red);

        /// <summary>
        /// Cap on boxes generated across all columns in one calculation. It also sets a floor on
        /// the box size: the raw price range divided by this value.
        /// </summary>
        private const int MaxRenderedBoxes = 50000;
        /// <summary>
        /// Threshold on box or point count above which labels, hit regions and individually shaped
        /// X/O glyphs are skipped to keep rendering cheap.
        /// </summary>
        private const int MaxHitRegionBoxes = 1000;
        /// <summary>
        /// Number of times the box size may be doubled when the cap is still hit, so the box can
        /// grow to at most 16 times its starting size.
        /// </summary>
        private const int MaxBoxAutoDoublingSteps = 4;

        /// <summary>
        /// Kept as a field and handed to CollectFinancialPoints on every render, so the same list
        /// instance is reused between frames.
        /// </summary>
        private readonly List<FinancialPoint> _sourcePoints = new List<FinancialPoint>();

        static PointAndFigureSeries()
        {
            // Any change to box size, reversal or the X/O brushes redraws the series. Brush
            // changes also invalidate the owner's legend cache, because CreateLegendItem builds
            // its swatches from these brushes.
            AffectsRender<PointAndFigureSeries>(BoxSizeProperty, ReversalAmountProperty, XBrushProperty, OBrushProperty);
            XBrushProperty.Changed.AddClassHandler<PointAndFigureSeries>((s, e) => s.OwnerChart?.InvalidateLegendCache());
            OBrushProperty.Changed.AddClassHandler<PointAndFigureSeries>((s, e) => s.OwnerChart?.InvalidateLegendCache());
            // P&F glyphs are drawn only with strokes, so this series defaults to a thicker line
            // than the base series.
            StrokeThicknessProperty.OverrideDefaultValue<PointAndFigureSeries>(2.0);
        }

        /// <summary>
        /// Gets or sets the box size.
        /// </summary>
        public double BoxSize
        {
            // Values that are not finite or not positive make TryRenderExclusive draw nothing.
            // Values too small for the data's range are raised before the columns are built.
            get => GetValue(BoxSizeProperty);
            set => SetValue(BoxSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the reversal amount.
        /// </summary>
        public int ReversalAmount
        {
            // Values below 1 are treated as 1 when rendering. A reversal needs price to move this
            // many boxes against the current column.
            get => GetValue(ReversalAmountProperty);
            set => SetValue(ReversalAmountProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to draw X columns.
        /// </summary>
        public IBrush XBrush
        {
            // Only used when set on this series. Otherwise GetUpBrush walks the stroke and fill
            // properties before falling back to this property's default.
            get => GetValue(XBrushProperty);
            set => SetValue(XBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to draw O columns.
        /// </summary>
        public IBrush OBrush
        {
            // Same rule as XBrush: only an explicitly set value wins over the stroke and fill
            // fallbacks.
            get => GetValue(OBrushProperty);
            set => SetValue(OBrushProperty, value);
        }

        /// <summary>
        /// Gets the legend marker shape for this series.
        /// </summary>
        public override LegendMarkerShape GetMarkerShape()
        {
            return LegendMarkerShape.PointAndFigure;
        }

        /// <summary>
        /// Creates the legend item for this series.
        /// </summary>
        public override ChartLegendItem CreateLegendItem(int seriesIndex, IBrush? fallbackBrush)
        {
            // Uses the same brush resolution as drawing, so the legend's two colors match the X
            // and O columns on screen.
            var up = GetUpBrush(isUp: true);
            var down = GetUpBrush(isUp: false);
            return new ChartLegendItem
            {
                Text = Title ?? $"Series {seriesIndex + 1}",
                Fill = up,
                Stroke = up,
                SecondaryFill = down,
                SecondaryStroke = down,
                MarkerShape = GetMarkerShape(),
                SeriesIndex = seriesIndex,
                IsVisible = IsVisible,
                Source = this,
                ToggleAction = ToggleVisibilityAction
            };
        }

        /// <summary>
        /// Renders the P&amp;F series.
        /// </summary>
        public override void RenderSeries(in SeriesRenderContext context)
        {
            // The result is ignored; when TryRenderExclusive returns false, nothing is drawn for
            // this series.
            TryRenderExclusive(context.DrawingContext, context.PlotArea);
        }

        /// <summary>
        /// Renders the Point and Figure chart exclusively.
        /// </summary>
        public override bool TryRenderExclusive(DrawingContext context, Rect plotArea)
        {
            if (OwnerChart is null)
            {
                return false;
            }

            double boxSize = BoxSize;
            // A zero, negative, NaN or infinite box would make the box loops in AddBoxesForMove
            // never end or never run, so rendering stops here.
            if (!double.IsFinite(boxSize) || boxSize <= 0)
            {
                return false;
            }

            // Clamped so a reversal always needs at least one full box of counter-movement.
            int reversalAmount = Math.Max(1, ReversalAmount);
            List<FinancialPoint> sourcePoints = _sourcePoints;
            // The false argument and the meaning of rawMin and rawMax come from the base class.
            // Here they only supply the price range used to bound the box size.
            CollectFinancialPoints(sourcePoints, false, out double rawMin, out double rawMax);

            if (sourcePoints.Count == 0)
            {
                return false;
            }

            double rawRange = rawMax - rawMin;
            if (!double.IsFinite(rawRange))
            {
                return false;
            }

            // A flat series (range 0) keeps the requested box. Otherwise the box is raised to
            // range / MaxRenderedBoxes; for example a range of 1000 with a 0.01 box becomes 0.02.
            if (rawRange > 0)
            {
                double minBoxSizeToFitChart = rawRange / MaxRenderedBoxes;
                if (boxSize < minBoxSizeToFitChart)
                {
                    boxSize = minBoxSizeToFitChart;
                }
            }

            // Decided before calculation because per-box records (level, date, data item) cost
            // memory and are only kept when something needs them per box.
            bool storeBoxes = ShouldStoreBoxes(sourcePoints.Count);
            PfCalculationResult result = CalculatePfColumns(sourcePoints, boxSize, reversalAmount, storeBoxes);

            // The range-based floor cannot stop the cap being hit, since every reversal re-covers
            // old prices. Each retry doubles the box: 0.02 goes to 0.04, 0.08, 0.16, 0.32. If the
            // last attempt still overflows, its truncated columns are drawn as they are.
            for (int i = 0; i < MaxBoxAutoDoublingSteps && result.ExceededBoxLimit; i++)
            {
                boxSize *= 2;
                result = CalculatePfColumns(sourcePoints, boxSize, reversalAmount, storeBoxes);
            }

            List<PfColumn> columns = result.Columns;
            // Empty when no bar ever moved a full box away from the first close, because
            // AddCurrentColumn skips a column with no direction or no boxes.
            if (columns.Count == 0)
            {
                return false;
            }

            double minPrice = double.PositiveInfinity;
            double maxPrice = double.NegativeInfinity;
            // High and Low include each column's starting level, which lies one box beyond its
            // first drawn box.
            foreach (PfColumn col in columns)
            {
                minPrice = Math.Min(minPrice, col.Low);
                maxPrice = Math.Max(maxPrice, col.High);
            }

            // One extra box of padding above and below keeps the outer glyphs from touching the
            // plot edges.
            minPrice -= boxSize;
            maxPrice += boxSize;

            // The larger of the generated count and the counted boxes drives the label, hit-region
            // and glyph thresholds inside DrawPfColumns, and is reported as the rendered count.
            int renderedBoxCount = Math.Max(result.BoxCount, CountRenderableBoxes(columns));
            DrawPfColumns(context, plotArea, columns, minPrice, maxPrice, boxSize, renderedBoxCount);
            if (OwnerChart.AreRenderDiagnosticsEnabled)
            {
                OwnerChart.RecordRenderSourceDataPoints(sourcePoints.Count);
                OwnerChart.RecordRenderedDataPoints(renderedBoxCount);
                OwnerChart.RecordDecimatedDataPoints(sourcePoints.Count, renderedBoxCount);
                OwnerChart.RecordRenderGeometry(renderedBoxCount);
            }
            return true;
        }

        /// <summary>
        /// Returns true when anything needs per-box data. That covers markers, highlighting, or a
        /// per-point brush path at any size, and labels or pointer interactions only up to
        /// MaxHitRegionBoxes source points.
        /// </summary>
        private bool ShouldStoreBoxes(int sourcePointCount)
        {
            FinancialChart? fin = OwnerChart as FinancialChart;
            bool highlightEnabled = (fin != null && fin.IsHighlightEnabled) || IsHighlightEnabled;
            return ShowMarkers || (ShowLabels && sourcePointCount <= MaxHitRegionBoxes) || highlightEnabled || (OwnerChart?.HasSeriesPointerInteractions(this) == true && sourcePointCount <= MaxHitRegionBoxes) || !string.IsNullOrEmpty(PointBrushPath);
        }

        /// <summary>
        /// Walks the points once after the first. The first close, floored to the grid, is the
        /// starting level. With box 1 and reversal 3, a close of 10.4 starts at 10. A high of 12.7
        /// opens a rising column with boxes 11 and 12. A later low of 8.5 is at or below 12 - 3 =
        /// 9, so that column is saved and a falling one draws 11, 10 and 9.
        /// </summary>
        private PfCalculationResult CalculatePfColumns(List<FinancialPoint> points, double boxSize, int reversalAmount, bool storeBoxes)
        {
            BuildState state = default;
            state.StoreBoxes = storeBoxes;
            state.BoxSize = boxSize;
            state.Columns = new List<PfColumn>();

            if (points.Count == 0)
            {
                return new PfCalculationResult(state.Columns, 0, 0, false);
            }

            state.IsRising = null;
            // Only the first point's close seeds the level. Every later point contributes its high
            // and low.
            state.CurrentLevel = RoundToPriceBox(points[0].Close, state.BoxSize);
            state.ColHigh = state.CurrentLevel;
            state.ColLow = state.CurrentLevel;
            state.ColDate = points[0].Date;
            int currentMonth = points[0].Date.Month;
            state.PendingMarker = null;
            state.CurrentMarkers = new Dictionary<int, char>();
            state.CurrentBoxes = new List<PfBox>();
            state.CurrentBoxCount = 0;
            state.GeneratedBoxCount = 0;
            state.ExceededBoxLimit = false;

            for (int i = 1; i < points.Count && !state.ExceededBoxLimit; i++)
            {
                FinancialPoint point = points[i];
                // The code of the new month is held until the next box is added, so it lands on
                // the first box drawn after the month change rather than on a bar that moved
                // nothing.
                if (point.Date.Month != currentMonth)
                {
                    state.PendingMarker = GetMonthCode(point.Date.Month);
                    currentMonth = point.Date.Month;
                }

                double high = point.High;
                double low = point.Low;

                // No direction yet: the first bar reaching one full box above or below the
                // starting level decides whether the first column is X or O.
                if (!state.IsRising.HasValue)
                {
                    if (high >= state.CurrentLevel + state.BoxSize)
                    {
                        state.IsRising = true;
                        state.ColHigh = RoundToPriceBox(high, state.BoxSize);
                        state.ColDate = point.Date;
                        AddPendingMarker(ref state);
                        AddBoxesForMove(state.CurrentLevel, state.ColHigh, true, point, ref state);
                    }
                    else if (low <= state.CurrentLevel - state.BoxSize)
                    {
                        state.IsRising = false;
                        // Falling levels are rounded up to the grid, so a low counts only the
                        // boxes it has fully passed. With a box of 2, a low of 5.1 becomes 6.
                        state.ColLow = Math.Ceiling(low / state.BoxSize) * state.BoxSize;
                        state.ColDate = point.Date;
                        AddPendingMarker(ref state);
                        AddBoxesForMove(state.CurrentLevel, state.ColLow, false, point, ref state);
                    }
                }
                else if (state.IsRising.Value)
                {
                    // Extension is tested before reversal, so a bar that could do both keeps
                    // extending the current column.
                    if (high >= state.ColHigh + state.BoxSize)
                    {
                        double newHigh = RoundToPriceBox(high, state.BoxSize);
                        AddPendingMarker(ref state);
                        AddBoxesForMove(state.ColHigh, newHigh, true, point, ref state);
                        state.ColHigh = newHigh;
                    }
                    else if (low <= state.ColHigh - (state.BoxSize * reversalAmount))
                    {
                        // The finished column is copied because CurrentMarkers and CurrentBoxes
                        // are cleared and reused for the next column right after.
                        AddCurrentColumn(true, ref state);
                        state.IsRising = false;
                        state.CurrentMarkers.Clear();
                        state.CurrentBoxes.Clear();
                        state.CurrentBoxCount = 0;
                        // After a reversal the new column starts one box below the previous high,
                        // so its first box sits at ColHigh - BoxSize. The new column never
                        // repeats the level the old column ended on.
                        state.CurrentLevel = state.ColHigh;
                        state.ColLow = Math.Ceiling(low / state.BoxSize) * state.BoxSize;
                        state.ColDate = point.Date;
                        AddPendingMarker(ref state);
                        AddBoxesForMove(state.CurrentLevel, state.ColLow, false, point, ref state);
                    }
                }
                else if (low <= state.ColLow - state.BoxSize)
                {
                    // The falling column keeps extending by whole boxes. ColLow is updated after
                    // the boxes are added so AddBoxesForMove starts one box below the old low.
                    double newLow = Math.Ceiling(low / state.BoxSize) * state.BoxSize;
                    AddPendingMarker(ref state);
                    AddBoxesForMove(state.ColLow, newLow, false, point, ref state);
                    state.ColLow = newLow;
                }
                else if (high >= state.ColLow + (state.BoxSize * reversalAmount))
                {
                    // Mirror of the rising reversal: the finished O column is copied before the
                    // shared collections are cleared.
                    AddCurrentColumn(true, ref state);
                    state.IsRising = true;
                    state.CurrentMarkers.Clear();
                    state.CurrentBoxes.Clear();
                    state.CurrentBoxCount = 0;
                    // The new X column starts from the old low, so its first box sits one box
                    // above ColLow.
                    state.CurrentLevel = state.ColLow;
                    state.ColHigh = RoundToPriceBox(high, state.BoxSize);
                    state.ColDate = point.Date;
                    AddPendingMarker(ref state);
                    AddBoxesForMove(state.CurrentLevel, state.ColHigh, true, point, ref state);
                }
            }

            // The last column is stored without copying because its collections are not touched
            // after this point.
            AddCurrentColumn(false, ref state);
            return new PfCalculationResult(state.Columns, state.GeneratedBoxCount, points.Count, state.ExceededBoxLimit);
        }

        /// <summary>
        /// BoxCount is the total number of boxes generated over all columns. ExceededBoxLimit tells
        /// the caller to retry with a bigger box.
        /// </summary>
        private readonly record struct PfCalculationResult(List<PfColumn> Columns, int BoxCount, int SourceCount, bool ExceededBoxLimit);

        /// <summary>
        /// One finished column. CurrentLevel is the level the column starts from, not a box itself;
        /// the boxes run from one box past it to EndLevel. Markers and Boxes are null when empty or
        /// not stored.
        /// </summary>
        private struct PfColumn
        {
            public bool IsRising;
            public double CurrentLevel;
            public double EndLevel;
            public int BoxCount;
            public Dictionary<int, char>? Markers;
            public List<PfBox>? Boxes;
            public DateTime ColumnDate;

            public double High => Math.Max(CurrentLevel, EndLevel);
            public double Low => Math.Min(CurrentLevel, EndLevel);
        }

        /// <summary>
        /// BoxIndex is the box's position within its column and matches the keys of the column's
        /// Markers.
        /// </summary>
        private readonly struct PfBox
        {
            public int BoxIndex { get; init; }
            public double Level { get; init; }
            public DateTime Date { get; init; }
            public object? DataItem { get; init; }
        }

        /// <summary>
        /// A mutable struct passed by ref to the helper methods, so they all update the same
        /// calculation state without heap allocation.
        /// </summary>
        private struct BuildState
        {
            public bool? IsRising;
            public int CurrentBoxCount;
            public List<PfColumn> Columns;
            public double CurrentLevel;
            public double ColHigh;
            public double ColLow;
            public DateTime ColDate;
            public Dictionary<int, char> CurrentMarkers;
            public bool StoreBoxes;
            public List<PfBox> CurrentBoxes;
            public char? PendingMarker;
            public double BoxSize;
            public int GeneratedBoxCount;
            public bool ExceededBoxLimit;
        }

        /// <summary>
        /// Months 1 to 9 map to the digits '1' to '9', 10 to 'A', 11 to 'B', and every other value,
        /// which is 12 for a valid month, to 'C'.
        /// </summary>
        internal static char GetMonthCode(int month)
        {
            if (month <= 9)
            {
                return (char)(48 + month);
            }

            return month switch
            {
                10 => 'A',
                11 => 'B',
                _ => 'C',
            };
        }

        /// <summary>
        /// Skips a column with no direction or no boxes. copyCollections must be true whenever the
        /// caller will clear or reuse the state's marker and box collections afterwards.
        /// </summary>
        private static void AddCurrentColumn(bool copyCollections, ref BuildState state)
        {
            if (!state.IsRising.HasValue || state.CurrentBoxCount == 0)
            {
                return;
            }

            state.Columns.Add(new PfColumn
            {
                IsRising = state.IsRising.Value,
                CurrentLevel = state.CurrentLevel,
                EndLevel = state.IsRising.Value ? state.ColHigh : state.ColLow,
                BoxCount = state.CurrentBoxCount,
                ColumnDate = state.ColDate,
                Markers = state.CurrentMarkers.Count > 0
                    ? copyCollections
                        ? new Dictionary<int, char>(state.CurrentMarkers)
                        : state.CurrentMarkers
                    : null,
                Boxes = state.StoreBoxes
                    ? copyCollections
                        ? new List<PfBox>(state.CurrentBoxes)
                        : state.CurrentBoxes
                    : null
            });
        }

        /// <summary>
        /// The marker key is CurrentBoxCount, which is the index the next added box will get, so
        /// callers run this just before AddBoxesForMove.
        /// </summary>
        private static void AddPendingMarker(ref BuildState state)
        {
            if (!state.PendingMarker.HasValue)
            {
                return;
            }

            state.CurrentMarkers[state.CurrentBoxCount] = state.PendingMarker.Value;
            state.PendingMarker = null;
        }

        /// <summary>
        /// Adds one box per grid step strictly after startPrice up to endPrice. Rising moves step
        /// up and falling moves step down, with each box tagged by the point that caused the move.
        /// </summary>
        private static void AddBoxesForMove(double startPrice, double endPrice, bool rising, FinancialPoint point, ref BuildState state)
        {
            // Tolerance for floating-point drift. Repeated additions such as 1.0 + 0.1 + 0.1 + 0.1
            // can land a hair above 1.3, which would otherwise drop the final box. It is capped at
            // half a box so it never admits an extra one.
            double epsilon = Math.Min(0.001, state.BoxSize * 0.5);

            if (rising)
            {
                for (double p = startPrice + state.BoxSize; p <= endPrice + epsilon; p += state.BoxSize)
                {
                    // The cap is shared across all columns. Reaching it stops this move and,
                    // through the flag, the whole calculation loop.
                    if (state.GeneratedBoxCount >= MaxRenderedBoxes)
                    {
                        state.ExceededBoxLimit = true;
                        return;
                    }

                    if (state.StoreBoxes)
                    {
                        state.CurrentBoxes.Add(new PfBox { BoxIndex = state.CurrentBoxCount, Level = p, Date = point.Date, DataItem = point.DataItem });
                    }

                    state.CurrentBoxCount++;
                    state.GeneratedBoxCount++;
                }
            }
            else
            {
                for (double p = startPrice - state.BoxSize; p >= endPrice - epsilon; p -= state.BoxSize)
                {
                    if (state.GeneratedBoxCount >= MaxRenderedBoxes)
                    {
                        state.ExceededBoxLimit = true;
                        return;
                    }

                    if (state.StoreBoxes)
                    {
                        state.CurrentBoxes.Add(new PfBox { BoxIndex = state.CurrentBoxCount, Level = p, Date = point.Date, DataItem = point.DataItem });
                    }

                    state.CurrentBoxCount++;
                    state.GeneratedBoxCount++;
                }
            }
        }

        private static double RoundToPriceBox(double value, double boxSize)
        {
            // Floors to the box grid, so a rising high only counts the boxes it has fully reached;
            // a falling low is rounded up instead. With a box of 2, a value of 7.9 becomes 6 and
            // -0.5 becomes -2.
            return Math.Floor(value / boxSize) * boxSize;
        }

        /// <summary>
        /// Draws the axes, the price grid with labels, the column boundaries, then each column.
        /// Stored boxes are drawn one by one with per-point brushes, highlight and hit regions.
        /// Columns without stored boxes go into two shared stream geometries, one for X and one for
        /// O, stroked once at the end.
        /// </summary>
        private void DrawPfColumns(DrawingContext context, Rect plotArea, List<PfColumn> columns, double minPrice, double maxPrice, double boxSize, int renderedBoxCount)
        {
            if (OwnerChart is null)
            {
                return;
            }

            double range = maxPrice - minPrice;
            if (range <= 0)
            {
                return;
            }

            // Every column gets the same width, so the x position encodes column order, not time.
            double colWidth = plotArea.Width / columns.Count;
            // Pixel height of one box. For example a 200-pixel plot showing a range of 40 with box
            // 2 gives 10 pixels per box.
            double boxHeight = (boxSize / range) * plotArea.Height;

            IBrush gridBrush = (OwnerChart is IGridLineBrushChart grid ? grid.GridLineBrush : null) ?? Brushes.LightGray;
            Pen gridPen = PenCache.GetPen(gridBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);

            Pen axisPen = OwnerChart.AxisPen;
            IBrush labelForeground = OwnerChart.GetEffectiveLabelForeground();

            IImmutableSolidColorBrush markerBrush = Brushes.Black;
            Typeface typeface = OwnerChart.CachedTypeface;
            IBrush xBrush = GetUpBrush(isUp: true);
            IBrush oBrush = GetUpBrush(isUp: false);
            double effectiveStrokeThickness = Math.Max(0.0, StrokeThickness);

            FinancialChart? fin = OwnerChart as FinancialChart;
            bool highlightEnabled = (fin != null && fin.IsHighlightEnabled) || IsHighlightEnabled;

            // Only the left and bottom axis lines are drawn; the top and right edges rely on the
            // grid.
            context.DrawLine(axisPen, new Point(plotArea.Left, plotArea.Top), new Point(plotArea.Left, plotArea.Bottom));
            context.DrawLine(axisPen, new Point(plotArea.Left, plotArea.Bottom), new Point(plotArea.Right, plotArea.Bottom));

            double step = boxSize;
            double stepsCount = range / boxSize;
            double firstGridPrice = minPrice;
            // Up to 100 box steps, a grid line is drawn at every box. Beyond that the step comes
            // from NumericalAxis.CalculateNiceStep and the first line is aligned to a multiple of
            // it.
            if (stepsCount > 100)
            {
                step = NumericalAxis.CalculateNiceStep(range, 5);
                firstGridPrice = Math.Ceiling(minPrice / step) * step;
            }

            for (double price = firstGridPrice; price <= maxPrice; price += step)
            {
                double y = plotArea.Bottom - ((price - minPrice) / range) * plotArea.Height;
                context.DrawLine(gridPen, new Point(plotArea.Left, y), new Point(plotArea.Right, y));

                // With fewer than 20 box steps every line is labelled. Otherwise only prices
                // within 0.001 of a multiple of five steps are labelled: with box 1 and range 50,
                // the labels fall at 0, 5, 10 and so on. Labels are whole numbers to the left of
                // the plot.
                if (stepsCount < 20 || Math.Abs(price % (step * 5)) < 0.001)
                {
                    FormattedText text = FormattedTextCache.GetFormattedText(
                        price.ToString("F0"),
                        10,
                        labelForeground,
                        typeface);
                    context.DrawText(text, new Point(plotArea.Left - text.Width - 5, y - (text.Height / 2)));
                }
            }

            // Above 100 columns, boundary lines are thinned to about one per 12 pixels. With 600
            // columns on 1200 pixels, 1200 / 12 = 100 slots, so every 6th boundary is drawn.
            int xLabelStep = columns.Count > 100 ? Math.Max(1, (int)Math.Ceiling(columns.Count / Math.Max(1.0, plotArea.Width / 12.0))) : 1;

            for (int i = 0; i <= columns.Count; i += xLabelStep)
            {
                double x = plotArea.Left + (i * colWidth);
                context.DrawLine(gridPen, new Point(x, plotArea.Top), new Point(x, plotArea.Bottom));
            }

            // When the step does not divide the column count, the loop misses the right edge, so
            // it is drawn here. For example 601 columns with step 7 leave a remainder of 6.
            if (columns.Count % xLabelStep != 0)
            {
                context.DrawLine(gridPen, new Point(plotArea.Right, plotArea.Top), new Point(plotArea.Right, plotArea.Bottom));
            }

            // Runs across all columns in drawing order and gives each box the index used for hit
            // regions and highlight lookups.
            int globalBoxIndex = 0;
            // Above MaxHitRegionBoxes boxes, data labels and hit regions are both skipped.
            bool shouldDrawLabels = renderedBoxCount <= MaxHitRegionBoxes;
            bool shouldAddHitRegions = shouldDrawLabels && OwnerChart.HasSeriesPointerInteractions(this);

            // Created only when first needed, so a chart with no batched X or O columns allocates
            // no geometry.
            StreamGeometry? denseXGeometry = null;
            StreamGeometryContext? denseXContext = null;
            StreamGeometry? denseOGeometry = null;
            StreamGeometryContext? denseOContext = null;

            for (int i = 0; i < columns.Count; i++)
            {
                PfColumn col = columns[i];
                double xCenter = plotArea.Left + ((i + 0.5) * colWidth);
                double boxDrawSize = Math.Min(colWidth * 0.8, boxHeight * 0.8);

                // Stored boxes take the per-box path with custom brushes, highlight and hit
                // regions. Otherwise the column is batched.
                if (col.Boxes != null && col.Boxes.Count > 0)
                {
                    foreach (PfBox box in col.Boxes)
                    {
                        DrawBoxWithCoords(box, globalBoxIndex++);
                    }
                }
                else
                {
                    DrawPfColumnGeometry();
                    DrawPfColumnMarkers();

                    // Batched columns still advance the index by their box count, so indices stay
                    // aligned with the box order of the calculation.
                    globalBoxIndex += col.BoxCount;
                }

                if (shouldDrawLabels && ShowLabels)
                {
                    // Each column gets one data label, placed at the level of its last box.
                    double y = plotArea.Bottom - ((col.EndLevel - minPrice) / range) * plotArea.Height;
                    OwnerChart.DrawSeriesDataLabel(context, new Point(xCenter, y), col.ColumnDate, col.EndLevel, this);
                }

                void DrawPfColumnGeometry()
                {
                    if (effectiveStrokeThickness <= 0 || col.BoxCount <= 0)
                    {
                        return;
                    }

                    // Individual shapes are drawn only when the total box count is small and each
                    // box is at least 4 pixels in every direction. Otherwise each column collapses
                    // to one vertical line.
                    if (renderedBoxCount <= MaxHitRegionBoxes && boxDrawSize >= 4 && colWidth >= 4 && boxHeight >= 4)
                    {
                        if (col.IsRising)
                        {
                            denseXGeometry ??= new StreamGeometry();
                            denseXContext ??= denseXGeometry.Open();
                        }
                        else
                        {
                            denseOGeometry ??= new StreamGeometry();
                            denseOContext ??= denseOGeometry.Open();
                        }

                        StreamGeometryContext geometryContext = col.IsRising ? denseXContext! : denseOContext!;
                        for (int j = 0; j < col.BoxCount; j++)
                        {
                            // A box that carries a month code gets no glyph; the code is drawn in
                            // its place by DrawPfColumnMarkers.
                            if (col.Markers != null && col.Markers.ContainsKey(j))
                            {
                                continue;
                            }

                            // Box j sits j + 1 boxes away from the column's starting level, going
                            // up for X and down for O.
                            double boxLevel = col.CurrentLevel + ((col.IsRising ? boxSize : -boxSize) * (j + 1));
                            double y = plotArea.Bottom - ((boxLevel - minPrice) / range) * plotArea.Height;
                            if (!double.IsFinite(y))
                            {
                                continue;
                            }

                            Rect boxRect = new(xCenter - (boxDrawSize / 2.0), y - (boxDrawSize / 2.0), boxDrawSize, boxDrawSize);
                            if (col.IsRising)
                            {
                                CartesianChart.AppendLine(geometryContext, boxRect.TopLeft, boxRect.BottomRight);
                                CartesianChart.AppendLine(geometryContext, boxRect.TopRight, boxRect.BottomLeft);
                            }
                            else
                            {
                                AppendEllipse(geometryContext, boxRect);
                            }
                        }

                        return;
                    }

                    // The compact line runs from the first box to the last box. It ignores markers
                    // and always takes the series X or O brush.
                    double firstBoxLevel = col.CurrentLevel + (col.IsRising ? boxSize : -boxSize);
                    double yTop = plotArea.Bottom - ((firstBoxLevel - minPrice) / range) * plotArea.Height;
                    double yBottom = plotArea.Bottom - ((col.EndLevel - minPrice) / range) * plotArea.Height;

                    if (!double.IsFinite(yTop) || !double.IsFinite(yBottom))
                    {
                        return;
                    }

                    Point top = new(xCenter, Math.Min(yTop, yBottom));
                    Point bottom = new(xCenter, Math.Max(yTop, yBottom));
                    if (col.IsRising)
                    {
                        denseXGeometry ??= new StreamGeometry();
                        denseXContext ??= denseXGeometry.Open();
                        CartesianChart.AppendLine(denseXContext, top, bottom);
                    }
                    else
                    {
                        denseOGeometry ??= new StreamGeometry();
                        denseOContext ??= denseOGeometry.Open();
                        CartesianChart.AppendLine(denseOContext, top, bottom);
                    }
                }

                void DrawPfColumnMarkers()
                {
                    // Month codes are drawn only where boxes are at least 6 pixels, since the font
                    // size equals the box's drawn size.
                    if (col.Markers == null || boxDrawSize < 6 || colWidth < 4 || boxHeight < 4)
                    {
                        return;
                    }

                    foreach (KeyValuePair<int, char> marker in col.Markers)
                    {
                        int boxIdx = marker.Key;
                        char m = marker.Value;

                        // A key can equal BoxCount when the box cap stopped a move before its
                        // first box was added, so such keys are skipped.
                        if (boxIdx < 0 || boxIdx >= col.BoxCount)
                        {
                            continue;
                        }

                        double boxLevel = col.CurrentLevel + ((col.IsRising ? boxSize : -boxSize) * (boxIdx + 1));
                        double y = plotArea.Bottom - ((boxLevel - minPrice) / range) * plotArea.Height;
                        if (!double.IsFinite(y))
                        {
                            continue;
                        }

                        FormattedText text = FormattedTextCache.GetFormattedText(
                            m.ToString(),
                            boxDrawSize,
                            markerBrush,
                            typeface);
                        context.DrawText(text, new Point(xCenter - (text.Width / 2), y - (text.Height / 2)));
                    }
                }

                void DrawBoxWithCoords(PfBox box, int globalIndex)
                {
                    double y = plotArea.Bottom - ((box.Level - minPrice) / range) * plotArea.Height;
                    Rect rect = new(xCenter - (boxDrawSize / 2.0), y - (boxDrawSize / 2.0), boxDrawSize, boxDrawSize);

                    IBrush drawBrush = col.IsRising ? xBrush : oBrush;
                    // The brush is chosen in order: X or O color, then the per-item brush from
                    // PointBrushPath, then the highlight brush when highlighting is active.
                    if (!string.IsNullOrEmpty(PointBrushPath) && box.DataItem != null)
                    {
                        drawBrush = OwnerChart.ResolvePointBrush(box.DataItem, PointBrushPath, drawBrush);
                    }
                    if (highlightEnabled && OwnerChart.IsHighlightActive)
                    {
                        drawBrush = OwnerChart.GetHighlightBrush(drawBrush, this, globalIndex);
                    }

                    if (shouldAddHitRegions)
                    {
                        // The region carries the global index, date, level and data item, so
                        // pointer handling can map the hit back to this box.
                        OwnerChart?.HitRegions.Add(new DataPointHitRegion(rect, this, globalIndex, box.Date, box.Level, box.DataItem));
                    }

                    // A box with a month code gets the code instead of an X or O.
                    if (col.Markers == null || !col.Markers.ContainsKey(box.BoxIndex))
                    {
                        if (col.IsRising && effectiveStrokeThickness > 0)
                        {
                            Pen xPen = PenCache.GetPen(drawBrush, effectiveStrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
                            context.DrawLine(xPen, rect.TopLeft, rect.BottomRight);
                            context.DrawLine(xPen, rect.TopRight, rect.BottomLeft);
                        }
                        else if (effectiveStrokeThickness > 0)
                        {
                            Pen oPen = PenCache.GetPen(drawBrush, effectiveStrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
                            context.DrawEllipse(null, oPen, rect.Center, rect.Width / 2.0, rect.Height / 2.0);
                        }
                    }

                    // Called for every stored box, with the final brush as both fill and stroke.
                    OwnerChart.DrawSeriesMarker(
                        context,
                        rect.Center,
                        this,
                        drawBrush,
                        drawBrush,
                        size: null,
                        pointData: box.DataItem,
                        dashStyle: StrokeDashStyle);

                    if (col.Markers != null && col.Markers.TryGetValue(box.BoxIndex, out char m))
                    {
                        IBrush dBrush = (highlightEnabled && OwnerChart.IsHighlightActive) ? OwnerChart.GetHighlightBrush(markerBrush, this, globalIndex) : markerBrush;
                        FormattedText text = FormattedTextCache.GetFormattedText(
                            m.ToString(),
                            boxDrawSize,
                            dBrush,
                            typeface);
                        context.DrawText(text, new Point(rect.Center.X - (text.Width / 2), rect.Center.Y - (text.Height / 2)));
                    }

                }
            }

            // Each stream geometry context must be disposed to finish its geometry before the
            // geometry can be drawn.
            denseXContext?.Dispose();
            denseOContext?.Dispose();
            if (denseXGeometry is not null)
            {
                Pen xGeometryPen = PenCache.GetPen(xBrush, effectiveStrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
                context.DrawGeometry(null, xGeometryPen, denseXGeometry);
            }

            if (denseOGeometry is not null)
            {
                Pen oGeometryPen = PenCache.GetPen(oBrush, effectiveStrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
                context.DrawGeometry(null, oGeometryPen, denseOGeometry);
            }
        }

        /// <summary>
        /// Built from two half arcs, right to left and back, because a single arc whose start and
        /// end points coincide draws nothing. The figure is neither filled nor closed, so only the
        /// outline is stroked.
        /// </summary>
        private static void AppendEllipse(StreamGeometryContext context, Rect rect)
        {
            double radiusX = rect.Width / 2.0;
            double radiusY = rect.Height / 2.0;
            if (radiusX <= 0 || radiusY <= 0)
            {
                return;
            }

            Point center = rect.Center;
            Point right = new(center.X + radiusX, center.Y);
            Point left = new(center.X - radiusX, center.Y);
            Size size = new(radiusX, radiusY);
            context.BeginFigure(right, false);
            context.ArcTo(left, size, 0, false, SweepDirection.Clockwise);
            context.ArcTo(right, size, 0, false, SweepDirection.Clockwise);
            context.EndFigure(false);
        }

        /// <summary>
        /// Uses the stored box list where it exists and the column's counted boxes otherwise.
        /// </summary>
        private static int CountRenderableBoxes(List<PfColumn> columns)
        {
            int total = 0;
            foreach (PfColumn column in columns)
            {
                total += column.Boxes?.Count ?? column.BoxCount;
            }

            return total;
        }

        private IBrush GetUpBrush(bool isUp)
        {
            // XBrush and OBrush win only when set on this instance. IsSet ignores their default
            // values, which lets stroke or fill settings take over.
            IBrush? explicitBrush = isUp
                ? IsSet(XBrushProperty) ? XBrush : null
                : IsSet(OBrushProperty) ? OBrush : null;
            if (explicitBrush is not null)
            {
                return explicitBrush;
            }

            // Fallback order for X is UpStroke, Stroke, UpFill, Fill, then XBrush's default, then
            // green. O follows the same order with the Down variants, OBrush and red.
            return isUp
                ? UpStroke ?? Stroke ?? UpFill ?? Fill ?? XBrush ?? Brushes.Green
                : DownStroke ?? Stroke ?? DownFill ?? Fill ?? OBrush ?? Brushes.Red;
        }

    }
}
