/*
 * Draws a slope chart in which each non-null item from ItemsSource becomes one line. The line runs
 * from its start value on the left edge of the chart area to its end value on the right edge, on a
 * vertical scale shared by all items. Changes to the source, to the path properties or to the
 * bound collection mark a cache of extracted points and per-type getters as stale. Render rebuilds
 * that cache lazily, derives min, max and range, and lays out the chart area and column labels. It
 * then draws each line, its markers and labels inside a clip that widens with AnimationProgress.
 * Tooltip hit regions are cleared on every render and re-added only near the end of the animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Utilities;

namespace Avalonia.Controls.Charts
{
    public class SlopeChart : HighlightableAxisGridChartBase
    {
        /// <summary>
        /// Starts true so the first Render builds the point list. Reset to true by
        /// InvalidateDataCache and back to false by Render once the list is rebuilt.
        /// </summary>
        private bool _cacheInvalid = true;
        /// <summary>
        /// Runtime type of the last item that getters were built for. GetDataPoints rebuilds all
        /// three getters whenever an item's type differs from this.
        /// </summary>
        private Type? _cachedItemType;
        private Func<object, string>? _cachedLabelFunc;
        private Func<object, double>? _cachedStartFunc;
        private Func<object, double>? _cachedEndFunc;
        /// <summary>
        /// Points extracted by the last rebuild. Min, max and range below are only updated when
        /// this list is non-empty.
        /// </summary>
        private List<(string Label, double StartValue, double EndValue)>? _cachedDataPoints;
        private double _cachedMin;
        private double _cachedMax;
        /// <summary>
        /// Never zero after a rebuild: a zero spread is stored as 1 so the Y mapping in Render
        /// never divides by zero.
        /// </summary>
        private double _cachedRange;

        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<SlopeChart, IEnumerable?>(nameof(ItemsSource));

        public static readonly StyledProperty<string?> LabelPathProperty =
            AvaloniaProperty.Register<SlopeChart, string?>(nameof(LabelPath));

        public static readonly StyledProperty<string?> StartValuePathProperty =
            AvaloniaProperty.Register<SlopeChart, string?>(nameof(StartValuePath));

        public static readonly StyledProperty<string?> EndValuePathProperty =
            AvaloniaProperty.Register<SlopeChart, string?>(nameof(EndValuePath));

        public static readonly StyledProperty<string?> StartLabelProperty =
            AvaloniaProperty.Register<SlopeChart, string?>(nameof(StartLabel), "Before");

        public static readonly StyledProperty<string?> EndLabelProperty =
            AvaloniaProperty.Register<SlopeChart, string?>(nameof(EndLabel), "After");

        public static readonly StyledProperty<double> MarkerSizeProperty =
            AvaloniaProperty.Register<SlopeChart, double>(nameof(MarkerSize), 8);

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<SlopeChart, double>(nameof(StrokeThickness), 2);

        public static readonly StyledProperty<bool> ShowLabelsProperty =
            AvaloniaProperty.Register<SlopeChart, bool>(nameof(ShowLabels), true);

        public static readonly StyledProperty<bool> IsCurvedProperty =
            AvaloniaProperty.Register<SlopeChart, bool>(nameof(IsCurved), false);

        public static readonly StyledProperty<bool> ShowGridLinesProperty =
            AvaloniaProperty.Register<SlopeChart, bool>(nameof(ShowGridLines), false);

        public static readonly StyledProperty<bool> ShowXAxisProperty =
            AvaloniaProperty.Register<SlopeChart, bool>(nameof(ShowXAxis), false);

        static SlopeChart()
        {
            AffectsRender<SlopeChart>(
                ItemsSourceProperty,
                LabelPathProperty,
                StartValuePathProperty,
                EndValuePathProperty,
                StartLabelProperty,
                EndLabelProperty,
                MarkerSizeProperty,
                StrokeThicknessProperty,
                ShowLabelsProperty,
                IsCurvedProperty,
                ShowGridLinesProperty,
                ShowXAxisProperty);

            // A new source moves the collection-changed subscription from the old collection to
            // the new one, discards the cached points and getters, and restarts the animation.
            ItemsSourceProperty.Changed.AddClassHandler<SlopeChart>((x, e) =>
            {
                x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnItemsSourceCollectionChanged);
                x.InvalidateDataCache();
                x.ReplayAnimation();
            });

            // The getters depend on the paths, so a path change only invalidates the cache; unlike
            // a source change it does not replay the animation.
            LabelPathProperty.Changed.AddClassHandler<SlopeChart>((x, e) => x.InvalidateDataCache());
            StartValuePathProperty.Changed.AddClassHandler<SlopeChart>((x, e) => x.InvalidateDataCache());
            EndValuePathProperty.Changed.AddClassHandler<SlopeChart>((x, e) => x.InvalidateDataCache());
        }

        /// <summary>
        /// Leaves _cachedDataPoints in place; Render rebuilds it because _cacheInvalid is set.
        /// Clearing the item type forces GetDataPoints to rebuild getters from the current paths.
        /// </summary>
        private void InvalidateDataCache()
        {
            _cacheInvalid = true;
            _cachedItemType = null;
            _cachedLabelFunc = null;
            _cachedStartFunc = null;
            _cachedEndFunc = null;
        }

        /// <summary>
        /// A mutation inside the collection changes no registered property, so AffectsRender never
        /// fires for it. The visual must therefore be invalidated explicitly here.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateDataCache();
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <summary>
        /// Subscribes to the current source from scratch (old value null) and invalidates, so
        /// points read before attaching are not reused.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
            InvalidateDataCache();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes from the current source before the base class finishes detaching.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SlopeChartAutomationPeer(this);
        }

        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? LabelPath
        {
            get => GetValue(LabelPathProperty);
            set => SetValue(LabelPathProperty, value);
        }

        public string? StartValuePath
        {
            get => GetValue(StartValuePathProperty);
            set => SetValue(StartValuePathProperty, value);
        }

        public string? EndValuePath
        {
            get => GetValue(EndValuePathProperty);
            set => SetValue(EndValuePathProperty, value);
        }

        public string? StartLabel
        {
            get => GetValue(StartLabelProperty);
            set => SetValue(StartLabelProperty, value);
        }

        public string? EndLabel
        {
            get => GetValue(EndLabelProperty);
            set => SetValue(EndLabelProperty, value);
        }

        public double MarkerSize
        {
            get => GetValue(MarkerSizeProperty);
            set => SetValue(MarkerSizeProperty, value);
        }

        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public bool ShowLabels
        {
            get => GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        public bool IsCurved
        {
            get => GetValue(IsCurvedProperty);
            set => SetValue(IsCurvedProperty, value);
        }

        public bool ShowGridLines
        {
            get => GetValue(ShowGridLinesProperty);
            set => SetValue(ShowGridLinesProperty, value);
        }

        public bool ShowXAxis
        {
            get => GetValue(ShowXAxisProperty);
            set => SetValue(ShowXAxisProperty, value);
        }

        public override void Render(DrawingContext context)
        {
            using var perfScope = BeginRenderDiagnosticsScope(context);
            RecordRenderSourceDataPoints(ItemsSource);
            base.Render(context);
            var bounds = new Rect(Bounds.Size);
            // A zero or negative size returns after the base render, before the cache is touched,
            // so no points are extracted for an invisible control.
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            if (ItemsSource == null)
            {
                // With no source, stale hit regions are removed so earlier tooltips stop
                // responding.
                HitRegions.Clear();
                return;
            }

            // Collect data points with caching
            List<(string Label, double StartValue, double EndValue)> dataPoints;
            double min, max, range;
            
            // Example: items (A, 10, 30) and (B, 20, 5) give min 5, max 30, range 25. If every
            // start and end value were 7, the range would be 0 and is stored as 1, placing every
            // marker on the bottom edge.
            if (_cacheInvalid || _cachedDataPoints == null)
            {
                _cachedDataPoints = GetDataPoints().ToList();
                if (_cachedDataPoints.Count > 0)
                {
                    var minVal = double.MaxValue;
                    var maxVal = double.MinValue;
                    foreach (var (_, start, end) in _cachedDataPoints)
                    {
                        if (start < minVal) minVal = start;
                        if (start > maxVal) maxVal = start;
                        if (end < minVal) minVal = end;
                        if (end > maxVal) maxVal = end;
                    }
                    _cachedMin = minVal;
                    _cachedMax = maxVal;
                    var rng = maxVal - minVal;
                    _cachedRange = rng == 0 ? 1 : rng;
                }
                _cacheInvalid = false;
            }
            
            // Cleared every frame; entries are re-added only in the loop below, and only once
            // AnimationProgress reaches 0.9.
            HitRegions.Clear();
            
            dataPoints = _cachedDataPoints;
            // An empty list returns here with no hit regions. Any min and max left over from
            // earlier non-empty data are not used.
            if (dataPoints == null || dataPoints.Count == 0) return;
            min = _cachedMin;
            max = _cachedMax;
            range = _cachedRange;

            var titleHeight = MeasureTitleHeight();

            // Layout variables
            var labelWidth = ShowLabels ? 80 : 0;
            var markerRadius = MarkerSize / 2;

            // Calculate available height for chart area
            // Reserve space for:
            // - Top margin only for lines (10) OR - Label Baseline (30 for header text)
            // - Bottom margin only for lines (10) OR - Label BaseLine (20 for header text)

            var topMargin = ShowXAxis ? titleHeight + 10 : titleHeight + 30; // Space for header labels
            // With titleHeight 0 and ShowXAxis off, the top margin is 30 and the bottom margin 20.
            // A 300-high control then gets a chart area from y 30 to 280, 250 high.
            var bottomMargin = ShowXAxis ? 40 : 20; // Space for axis labels
            var markerHalfWidth = markerRadius + 2;
            // Horizontal example: width 400, labels on (80) and MarkerSize 8 give markerHalfWidth
            // 6, left 80+20+6 = 106 and width 400-160-40-12 = 188. The right edge is then at 294,
            // leaving the same 106 on the right for end labels.
            var chartArea = new Rect(
                labelWidth + 20 + markerHalfWidth,
                topMargin, // Always reserve space for start/end labels
                bounds.Width - labelWidth * 2 - 40 - markerHalfWidth * 2,
                bounds.Height - topMargin - bottomMargin);

            var effectiveMin = min;
            var effectiveMax = max;
            var effectiveRange = range;

            // Draw base axis lines only if ShowXAxis is enabled
            if (ShowXAxis)
            {
                var axisPen = AxisPen;

                // Draw horizontal axis
                context.DrawLine(axisPen,
                    new Point(chartArea.Left, chartArea.Bottom),
                    new Point(chartArea.Right, chartArea.Bottom));

                // Labels below axis
                DrawColumnLabel(context, StartLabel ?? "Start", chartArea.Left, chartArea.Bottom + 10);
                // Column labels are centred on the left and right edges of the chart area, 10
                // below the axis.
                DrawColumnLabel(context, EndLabel ?? "End", chartArea.Right, chartArea.Bottom + 10);
            }
            else
            {
                // Labels above when no axis
                DrawColumnLabel(context, StartLabel ?? "Start", chartArea.Left, chartArea.Top - 20);
                // Without the axis the column labels sit 20 above the chart area, inside the 30
                // reserved by the top margin.
                DrawColumnLabel(context, EndLabel ?? "End", chartArea.Right, chartArea.Top - 20);
            }

            // Draw vertical grid lines only if enabled
            if (ShowGridLines)
            {
                var gridPen = GridPen;
                // Each grid line sits on a column edge and extends 10 past the top and bottom of
                // the chart area.
                context.DrawLine(gridPen,
                    new Point(chartArea.Left, chartArea.Top - 10),
                    new Point(chartArea.Left, chartArea.Bottom + 10));
                context.DrawLine(gridPen,
                    new Point(chartArea.Right, chartArea.Top - 10),
                    new Point(chartArea.Right, chartArea.Bottom + 10));
            }

            // Animation: Clip lines to grow from left to right
            // markerRadius padding prevents endpoint markers from being clipped at the starting line.
            var clipWidth = chartArea.Width * AnimationProgress;

            // The clip widens with AnimationProgress. It starts at the left edge so start-side labels
            // stay visible, reaches the right edge once the animation completes so end-side labels
            // appear, and is padded by 30 above and below so markers near the edges stay visible.
            var clipRight = AnimationProgress >= 1 ? bounds.Width : chartArea.Left + clipWidth + markerRadius;
            // The clip starts at x 0, so its width equals clipRight. With the example layout,
            // MarkerSize 8 and progress 0.5, clipRight is 106 + 94 + 4 = 204. At progress 1 the
            // whole control width is used so the end labels show.
            using (context.PushClip(new Rect(0, chartArea.Top - 30, clipRight, chartArea.Height + 60)))
            {
                for (int i = 0; i < dataPoints.Count; i++)
                {
                    var point = dataPoints[i];

                    // The brush is picked by item position, so colours follow the order of
                    // ItemsSource.
                    var color = GetSeriesBrush(i);
                    if (IsHighlightEnabled && IsHighlightActive)
                    {
                        color = GetHighlightBrush(color, this, i);
                    }

                    var linePen = PenCache.GetPen(color, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

                    // Calculate Y positions
                    var startY = chartArea.Bottom - ((point.StartValue - effectiveMin) / effectiveRange * chartArea.Height);
                    var endY = chartArea.Bottom - ((point.EndValue - effectiveMin) / effectiveRange * chartArea.Height);

                    var startPoint = new Point(chartArea.Left, startY);
                    var endPoint = new Point(chartArea.Right, endY);

                    if (IsCurved)
                    {
                        // Draw curved slope line
                        var geometry = new Avalonia.Media.StreamGeometry();
                        using (var ctx = geometry.Open())
                        {
                            ctx.BeginFigure(startPoint, false);

                            // S-curve
                            var cp1 = new Point(chartArea.Left + chartArea.Width * 0.5, startY);
                            var cp2 = new Point(chartArea.Left + chartArea.Width * 0.5, endY);

                            ctx.CubicBezierTo(cp1, cp2, endPoint);
                            ctx.EndFigure(false);
                        }

                        context.DrawGeometry(null, linePen, geometry);
                    }
                    else
                    {
                        // Draw slope line
                        context.DrawLine(linePen, startPoint, endPoint);
                    }

                    // Draw markers
                    context.DrawEllipse(color, null, startPoint, MarkerSize / 2, MarkerSize / 2);
                    context.DrawEllipse(color, null, endPoint, MarkerSize / 2, MarkerSize / 2);

                    // Register hit regions for tooltips (once the animation is nearly complete)
                    if (AnimationProgress >= 0.9)
                    {
                        // Hit boxes are square and centred on each marker, and at least 30 wide
                        // even when markers are smaller.
                        var markerHitSize = Math.Max(MarkerSize, 30.0);

                        // Start point hit region
                        var startHitBounds = new Rect(
                            startPoint.X - markerHitSize / 2,
                            startPoint.Y - markerHitSize / 2,
                            markerHitSize,
                            markerHitSize);

                        if (IsInteractive())
                        {
                            // Each item owns two consecutive indices: 2i for its start point and
                            // 2i + 1 for its end point.
                            HitRegions.Add(new DataPointHitRegion(startHitBounds, this,
                                i * 2,
                                point.Label,
                                point.StartValue));
                        }

                        // End point hit region
                        var endHitBounds = new Rect(
                            endPoint.X - markerHitSize / 2,
                            endPoint.Y - markerHitSize / 2,
                            markerHitSize,
                            markerHitSize);

                        if (IsInteractive())
                        {
                            HitRegions.Add(new DataPointHitRegion(endHitBounds, this,
                                i * 2 + 1,
                                point.Label,
                                point.EndValue));
                        }
                    }

                    // Draw labels
                    if (ShowLabels && !string.IsNullOrEmpty(point.Label))
                    {
                        // Labels sit 10 outside the chart edges, vertically centred on each
                        // marker. The start label is right-aligned so it ends at that x, and the
                        // end label begins there. Items whose label is empty, including null
                        // labels, get none.
                        DrawLineLabel(context, point.Label, chartArea.Left - 10, startY, true, color);
                        DrawLineLabel(context, point.Label, chartArea.Right + 10, endY, false, color);
                    }
                }
            }
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // 16-point bold title, centred horizontally and drawn 5 from the top.
            var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
        }

        private void DrawColumnLabel(DrawingContext context, string text, double x, double y)
        {
            var formattedText = FormattedTextCache.GetFormattedText(text, 12, GetEffectiveLabelForeground(), CachedBoldTypeface);
            // Centres the text horizontally on x; y is its top edge.
            context.DrawText(formattedText, new Point(x - formattedText.Width / 2, y));
        }

        private void DrawLineLabel(DrawingContext context, string text, double x, double y, bool alignRight, IBrush? color)
        {
            var formattedText = FormattedTextCache.GetFormattedText(text, 10, color, CachedTypeface);
            // When alignRight is true, the text ends at x instead of starting there.
            var textX = alignRight ? x - formattedText.Width : x;
            context.DrawText(formattedText, new Point(textX, y - formattedText.Height / 2));
        }

        /// <summary>
        /// Lazily yields (label, start, end) for each non-null item, skipping nulls. Getters are
        /// built per runtime type and reused while consecutive items share that type, so a sequence
        /// alternating between two types rebuilds them at each switch. A null path is passed to
        /// CreateGetter as an empty string. When a getter comes back null, the value is read with
        /// GetPropertyValue using the path as given. A null label becomes an empty string.
        /// </summary>
        private IEnumerable<(string Label, double StartValue, double EndValue)> GetDataPoints()
        {
            if (ItemsSource == null) yield break;

            foreach (var item in ItemsSource)
            {
                if (item == null) continue;
                
                var type = item.GetType();
                if (_cachedItemType != type)
                {
                    _cachedItemType = type;
                    _cachedLabelFunc = PropertyAccessor.CreateGetter<string>(type, LabelPath ?? string.Empty);
                    _cachedStartFunc = PropertyAccessor.CreateGetter<double>(type, StartValuePath ?? string.Empty);
                    _cachedEndFunc = PropertyAccessor.CreateGetter<double>(type, EndValuePath ?? string.Empty);
                }
                
                var label = _cachedLabelFunc != null ? _cachedLabelFunc(item) : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
                var start = _cachedStartFunc != null ? _cachedStartFunc(item) : PropertyAccessor.GetPropertyValue<double>(item, StartValuePath);
                var end = _cachedEndFunc != null ? _cachedEndFunc(item) : PropertyAccessor.GetPropertyValue<double>(item, EndValuePath);

                yield return (label ?? string.Empty, start, end);
            }
        }
    }
}
