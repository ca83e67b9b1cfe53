/*
 * Computes a moving average over the target series and draws it as a line. When the series is one
 * of six exact line-style types and its ItemsSource is an IList with a numeric first item,
 * averages come straight from that list, and a copy of the raw values is kept so later checks can
 * spot edits. For simple and weighted averages, those checks recompute only the affected outputs.
 * Otherwise the series' data points are read and averaged by Value on every compute. Compute,
 * UsesCustomBounds, GetValuesForBounds and Render all share the same caches, and the last two run
 * Compute only when the recorded revision is stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Base class for moving average technical indicators.
    /// </summary>
    public abstract class MovingAverageIndicatorBase : ChartTechnicalIndicator
    {
        /// <summary>
        /// Defaults to 14; a value of zero or less clears every cache in EnsureCurrent, so nothing
        /// is drawn and no bounds are reported.
        /// </summary>
        public static readonly StyledProperty<int> PeriodProperty =
            AvaloniaProperty.Register<MovingAverageIndicatorBase, int>(nameof(Period), 14);

        /// <summary>
        /// Points handed to RenderIndicatorLine: X is the item index on the numeric path and the
        /// source category otherwise, with non-finite averages left out.
        /// </summary>
        private readonly List<IndicatorPoint> _indicatorPoints = new();
        /// <summary>
        /// Filled only on the data-point path, in step with _sourcePriceCache, so index i of each
        /// refers to the same source point.
        /// </summary>
        private readonly List<CartesianDataPoint> _sourceDataPointCache = new();
        private readonly List<double> _sourcePriceCache = new();
        /// <summary>
        /// One entry per source item, NaN where no full window of finite values exists yet.
        /// </summary>
        private readonly List<double> _averageCache = new();
        /// <summary>
        /// Reused output buffer for the dense render path, so each frame can skip allocating a new
        /// point list.
        /// </summary>
        private readonly List<Point> _renderPointCache = new();
        /// <summary>
        /// Raw numeric values as of the last full compute or incremental update, compared against
        /// the live list to find edits.
        /// </summary>
        private readonly List<double> _incrementalPriceCache = new();
        /// <summary>
        /// Period and type that _averageCache was built with; -1 never equals a valid Period, so it
        /// forces a full recompute.
        /// </summary>
        private int _computedPeriod = -1;
        private MovingAverageType _computedType;
        private bool _usesNumericSource;
        /// <summary>
        /// False after an incremental update, or when a large numeric set skipped eager point
        /// building, so Render knows to rebuild _indicatorPoints.
        /// </summary>
        private bool _indicatorPointsCurrent;
        /// <summary>
        /// Revision stamp shared with MarkComputed and IsComputedCurrent; -1 means nothing has been
        /// computed yet.
        /// </summary>
        private int _computedRevision = -1;

        protected abstract MovingAverageType AverageType { get; }

        public int Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            // A new period invalidates every average, and _computedPeriod no longer matches, so
            // the next evaluation does a full recompute.
            if (change.Property == PeriodProperty)
            {
                MarkDataDirty();
                NotifyChartChanged(true);
            }
        }

        /// <inheritdoc/>
        public sealed override void Compute()
        {
            EnsureCurrent();
            // Recording the revision lets EnsureComputed skip the work until the data is marked
            // dirty again.
            MarkComputed(ref _computedRevision);
        }

        private void EnsureComputed()
        {
            if (!IsComputedCurrent(_computedRevision))
            {
                Compute();
            }
        }

        /// <inheritdoc/>
        internal override bool UsesCustomBounds()
        {
            if (!TryGetNumericValueSource(out var source))
            {
                return false;
            }

            // The evaluation has side effects: for simple and weighted averages it writes edited
            // values into _incrementalPriceCache and patches _averageCache in place.
            var change = EvaluateNumericSourceChange(source);
            if (change == CacheStatus.FullRecompute)
            {
                // The full rebuild is left to the next Compute; true reports that the averages
                // will change.
                MarkDataDirty();
                return true;
            }

            // With no change or a patch already applied, the caches match the source, so the
            // revision is stamped and no Compute follows.
            MarkComputed(ref _computedRevision);
            if (change == CacheStatus.Incremental)
            {
                _indicatorPointsCurrent = false;
                return true;
            }

            return false;
        }

        private void EnsureCurrent()
        {
            // The calculator throws on a period of zero or less, so this guard clears state
            // instead of computing.
            if (TargetSeries == null || Period <= 0)
            {
                ClearAverageState();
                _incrementalPriceCache.Clear();
                return;
            }

            if (TryGetNumericValueSource(out var source))
            {
                EnsureCurrentFromNumericData(source);
                return;
            }

            // The data-point path keeps no change tracking and rebuilds from scratch on every
            // call.
            ClearAverageState();
            _incrementalPriceCache.Clear();

            foreach (var point in TargetSeries.GetDataPoints())
            {
                _sourceDataPointCache.Add(point);
                _sourcePriceCache.Add(point.Value);
            }

            // An empty series leaves all caches empty, so Render draws nothing.
            if (_sourceDataPointCache.Count == 0)
            {
                return;
            }

            MovingAverageCalculator.CalculateInto(_sourcePriceCache, Period, AverageType, _averageCache);
            BuildIndicatorPointsWithSourceCategories();
        }

        /// <summary>
        /// Leaves _incrementalPriceCache alone, so callers clear it separately; resetting
        /// _computedPeriod to -1 makes the next numeric evaluation a full recompute.
        /// </summary>
        private void ClearAverageState()
        {
            _indicatorPoints.Clear();
            _sourceDataPointCache.Clear();
            _sourcePriceCache.Clear();
            _averageCache.Clear();
            _usesNumericSource = false;
            _indicatorPointsCurrent = false;
            _computedPeriod = -1;
        }

        private CacheStatus EvaluateNumericSourceChange(IList source)
        {
            // Any mismatch forces a rebuild. For example, appending one item to a 100-item list
            // gives 101 against 100, so appends always recompute in full.
            if (_averageCache.Count != source.Count ||
                _computedPeriod != Period ||
                _computedType != AverageType ||
                _incrementalPriceCache.Count != source.Count)
            {
                return CacheStatus.FullRecompute;
            }

            // Exponential and triangular averages have no range update, so any differing value
            // means a full recompute; ListDiffers compares without writing to the cache.
            if (AverageType != MovingAverageType.Simple && AverageType != MovingAverageType.Weighted)
            {
                return SourceCache.ListDiffers(source, _incrementalPriceCache)
                    ? CacheStatus.FullRecompute
                    : CacheStatus.None;
            }

            // Finds the first and last edited index and copies the new values into the cache, so
            // the next call compares against them.
            var change = SourceCache.UpdateAndDiff(source, _incrementalPriceCache);
            if (change.RequiresFullRecompute)
            {
                return CacheStatus.FullRecompute;
            }

            if (!change.HasChanges)
            {
                return CacheStatus.None;
            }

            if (AverageType == MovingAverageType.Simple)
            {
                // With period 5 and only item 20 edited, outputs 20 through 24 are recomputed,
                // which are the windows that contain item 20.
                UpdateSimpleRange(source, change.FirstChangedIndex, change.LastChangedIndex);
                return CacheStatus.Incremental;
            }

            if (AverageType == MovingAverageType.Weighted)
            {
                UpdateWeightedRange(source, change.FirstChangedIndex, change.LastChangedIndex);
                return CacheStatus.Incremental;
            }

            return CacheStatus.FullRecompute;
        }

        private void UpdateSimpleRange(IList source, int firstChangedIndex, int lastChangedIndex)
        {
            MovingAverageCalculator.ComputeSimpleRange(source, Period, firstChangedIndex, lastChangedIndex, _averageCache);
        }

        private void UpdateWeightedRange(IList source, int firstChangedIndex, int lastChangedIndex)
        {
            MovingAverageCalculator.ComputeWeightedRange(source, Period, firstChangedIndex, lastChangedIndex, _averageCache);
        }

        protected internal override IEnumerable<double> GetValuesForBounds()
        {
            EnsureComputed();
            // Non-finite warm-up slots are skipped so NaN never reaches the axis range.
            foreach (var value in _averageCache)
            {
                if (double.IsFinite(value))
                {
                    yield return value;
                }
            }
        }

        /// <inheritdoc/>
        public sealed override void Render(DrawingContext context, Rect plotArea)
        {
            if (TargetSeries?.OwnerChart is not CartesianChart)
                return;

            EnsureComputed();
            // Dense numeric data is drawn straight from _averageCache; the point list below is
            // built only when that path declines.
            if (TryRenderOptimizedNumericIndicator(context, plotArea))
            {
                return;
            }

            // Points may be stale after an incremental patch, or never built for large sets.
            RebuildVisibleIndicatorPoints();

            RenderIndicatorLine(context, plotArea, _indicatorPoints);
        }

        private bool TryGetNumericValueSource(out IList source)
        {
            var series = TargetSeries;
            if (series != null && SupportsNumericValueCalculation(series) &&
                series.ItemsSource is IList list &&
                ChartPointMath.HasNumericFirstItem(list))
            {
                source = list;
                return true;
            }

            // An empty array keeps the out value non-null on failure.
            source = Array.Empty<double>();
            return false;
        }

        private static bool SupportsNumericValueCalculation(CartesianSeries series)
        {
            // Exact type checks, so a subclass of any of these series takes the data-point path
            // instead.
            return series.GetType() == typeof(LineSeries) ||
                   series.GetType() == typeof(AreaSeries) ||
                   series.GetType() == typeof(ScatterLineSeries) ||
                   series.GetType() == typeof(SplineSeries) ||
                   series.GetType() == typeof(SplineAreaSeries) ||
                   series.GetType() == typeof(StepLineSeries);
        }

        private void EnsureCurrentFromNumericData(IList source)
        {
            // Categories are not used on this path, so the data-point caches are dropped.
            _sourceDataPointCache.Clear();
            _sourcePriceCache.Clear();
            _usesNumericSource = true;

            var mode = EvaluateNumericSourceChange(source);
            if (mode == CacheStatus.None)
            {
                return;
            }

            // The averages were already patched during evaluation; only the point list is stale.
            if (mode == CacheStatus.Incremental)
            {
                _indicatorPointsCurrent = false;
                return;
            }

            _indicatorPoints.Clear();
            _averageCache.Clear();
            _indicatorPointsCurrent = false;

            MovingAverageCalculator.CalculateFromSeries(source, Period, AverageType, _averageCache);
            // The raw copy, period and type recorded here are what the next evaluation compares
            // against.
            SourceCache.CopyIntoTarget(source, _incrementalPriceCache);
            _computedPeriod = Period;
            _computedType = AverageType;

            // Above 1000 averages the points are built lazily in Render, which may never need them
            // if the dense path draws the line.
            if (_averageCache.Count <= 1000)
            {
                BuildIndicatorPointsWithIndexValues();
            }
        }

        private void RebuildVisibleIndicatorPoints()
        {
            if (_indicatorPointsCurrent)
            {
                return;
            }

            if (_usesNumericSource)
            {
                BuildIndicatorPointsWithIndexValues();
                return;
            }

            BuildIndicatorPointsWithSourceCategories();
        }

        private void BuildIndicatorPointsWithIndexValues()
        {
            _indicatorPoints.Clear();
            for (var i = 0; i < _averageCache.Count; i++)
            {
                var value = _averageCache[i];
                if (double.IsFinite(value))
                {
                    // The X value is the item index; with period 14 the first point lands at index
                    // 13, because earlier slots are NaN.
                    _indicatorPoints.Add(new IndicatorPoint(i, value, null));
                }
            }

            _indicatorPointsCurrent = true;
        }

        private void BuildIndicatorPointsWithSourceCategories()
        {
            _indicatorPoints.Clear();
            // The minimum guards against the two caches having different lengths.
            var count = Math.Min(_sourceDataPointCache.Count, _averageCache.Count);
            for (var i = 0; i < count; i++)
            {
                var value = _averageCache[i];
                if (double.IsFinite(value))
                {
                    _indicatorPoints.Add(new IndicatorPoint(_sourceDataPointCache[i].Category, value, null));
                }
            }

            _indicatorPointsCurrent = true;
        }

        private bool TryRenderOptimizedNumericIndicator(DrawingContext context, Rect plotArea)
        {
            // Requires the numeric path, at least two averages, and data dense for the plot width
            // as judged by ChartPointMath.IsDataDense.
            if (!_usesNumericSource ||
                _averageCache.Count < 2 ||
                !ChartPointMath.IsDataDense(_averageCache.Count, plotArea.Width, 1.0))
            {
                return false;
            }

            if (TargetSeries?.OwnerChart is not CartesianChart chart)
            {
                return false;
            }

            var layout = GetIndicatorRenderLayout(chart);
            if (layout.UsesContinuousX)
            {
                return false;
            }

            // An explicit X range is inclusive: XMin 0 and XMax 99 give 100 categories. Otherwise
            // the count comes from the categories. Either way the count is at least 1, so
            // slotWidth never divides by zero.
            var categoryCount = layout.XMax > layout.XMin
                ? Math.Max(1, layout.XMax - layout.XMin + 1)
                : Math.Max(1, CartesianChart.GetPointCount(layout.Categories, layout.XMax));
            if (categoryCount <= 0)
            {
                return false;
            }

            var slotWidth = plotArea.Width / categoryCount;
            // Builds the reduced line into the reused _renderPointCache, mapping each average
            // through the chart's vertical axis within the effective Y range.
            var points = ChartPointMath.BuildMinMaxLinePoints(
                _averageCache,
                _renderPointCache,
                plotArea.Width,
                plotArea.Left,
                plotArea.Bottom,
                plotArea.Height,
                slotWidth,
                layout.XMin,
                layout.EffectiveMinY,
                layout.EffectiveMaxY,
                1.0,
                value => chart.ValueToAxisPosition(layout.VerticalAxis, value, layout.EffectiveMinY, layout.EffectiveMaxY));

            if (points == null || points.Count < 2)
            {
                return false;
            }

            // Falls back to blue when no stroke is set; PenCache supplies a pen for the given
            // stroke settings.
            var strokeBrush = Stroke ?? Brushes.Blue;
            var pen = PenCache.GetPen(strokeBrush, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
            var geometry = new StreamGeometry();
            using (var geometryContext = geometry.Open())
            {
                // A single unfilled, open figure through every reduced point.
                geometryContext.BeginFigure(points[0], false);
                for (var i = 1; i < points.Count; i++)
                {
                    geometryContext.LineTo(points[i]);
                }

                geometryContext.EndFigure(false);
            }

            context.DrawGeometry(null, pen, geometry);
            if (chart.AreRenderDiagnosticsEnabled)
            {
                // Records how many averages were reduced to how many drawn points, as one
                // geometry.
                chart.RecordRenderSourceDataPoints(_averageCache.Count);
                chart.RecordRenderedDataPoints(points.Count);
                chart.RecordDecimatedDataPoints(_averageCache.Count, points.Count);
                chart.RecordRenderGeometry(1);
            }

            return true;
        }
    }
}
