/*
 * Draws a dumbbell chart in which each item of a bound collection becomes one category with a low
 * marker and a high marker joined by a connector line. Items are read through property paths by a
 * lazy enumerator. The results are cached in a list together with their overall minimum and
 * maximum, which Render rebuilds only after that cache has been invalidated. Changes to
 * ItemsSource, to any of the three paths, or to the collection contents clear the cache and the
 * accessors and restart the entry animation. Render then lays the categories out horizontally or
 * vertically, animates the markers, and records hit regions for interaction. A small automation
 * peer exposes the chart's title as its accessible name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Dumbbell chart control that visualizes two values per category (range).
    /// </summary>
    public class DumbbellChart : HighlightableChartBase
    {
        /// <summary>
        /// Hides the base ItemsSource property with a chart-specific registration, so the change
        /// handler below reacts to this property rather than the inherited one.
        /// </summary>
        public static readonly new StyledProperty<IEnumerable> ItemsSourceProperty =
            AvaloniaProperty.Register<DumbbellChart, IEnumerable>(nameof(ItemsSource));

        public static readonly StyledProperty<string> LowValuePathProperty =
            AvaloniaProperty.Register<DumbbellChart, string>(nameof(LowValuePath));

        public static readonly StyledProperty<string> HighValuePathProperty =
            AvaloniaProperty.Register<DumbbellChart, string>(nameof(HighValuePath));

        public static readonly StyledProperty<string> LabelPathProperty =
            AvaloniaProperty.Register<DumbbellChart, string>(nameof(LabelPath));

        public static readonly StyledProperty<IBrush> LowBrushProperty =
            AvaloniaProperty.Register<DumbbellChart, IBrush>(nameof(LowBrush));

        public static readonly StyledProperty<IBrush> HighBrushProperty =
            AvaloniaProperty.Register<DumbbellChart, IBrush>(nameof(HighBrush));

        public static readonly StyledProperty<IBrush> ConnectorBrushProperty =
            AvaloniaProperty.Register<DumbbellChart, IBrush>(nameof(ConnectorBrush));

        /// <summary>
        /// The default marker diameter is 12 device-independent units. It also sets the hit-region
        /// thickness and the extra margin past each end of the connector.
        /// </summary>
        public static readonly StyledProperty<double> MarkerSizeProperty =
            AvaloniaProperty.Register<DumbbellChart, double>(nameof(MarkerSize), 12);

        public static readonly StyledProperty<double> ConnectorThicknessProperty =
            AvaloniaProperty.Register<DumbbellChart, double>(nameof(ConnectorThickness), 3);

        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<DumbbellChart, Orientation>(nameof(Orientation), Orientation.Horizontal);

        static DumbbellChart()
        {
            // Any of these properties changing schedules a repaint. Only ItemsSource and the three
            // path properties also drop the cached data, through the class handlers below.
            AffectsRender<DumbbellChart>(ItemsSourceProperty, LowValuePathProperty,
                HighValuePathProperty, LabelPathProperty, LowBrushProperty,
                HighBrushProperty, ConnectorBrushProperty, MarkerSizeProperty,
                ConnectorThicknessProperty, OrientationProperty);

            AvaloniaObjectExtensions.AddClassHandler<DumbbellChart>(ItemsSourceProperty.Changed, (x, e) =>
            {
                x.HandleItemsSourceChanged(e);
            });

            // A new path can name a different member, so the compiled getters and cached points
            // are discarded. The next Render then re-reads every item.
            AvaloniaObjectExtensions.AddClassHandler<DumbbellChart>(LowValuePathProperty.Changed, (x, _) => x.ClearReflectionCache());
            AvaloniaObjectExtensions.AddClassHandler<DumbbellChart>(HighValuePathProperty.Changed, (x, _) => x.ClearReflectionCache());
            AvaloniaObjectExtensions.AddClassHandler<DumbbellChart>(LabelPathProperty.Changed, (x, _) => x.ClearReflectionCache());
        }

        /// <summary>
        /// Resetting _itemType to null forces GetItems to build new accessors on the first item it
        /// sees. Setting _dataCacheValid to false makes Render rebuild _cachedDataPoints and the
        /// min and max.
        /// </summary>
        private void ClearReflectionCache()
        {
            _dataCacheValid = false;
            _itemType = null;
            _labelAccessor = null;
            _lowValueAccessor = null;
            _highValueAccessor = null;
        }

        private void HandleItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Moves the CollectionChanged subscription from the old source to the new one, so
            // edits to a replaced collection no longer reach this chart.
            UpdateCollectionChangedSubscription(
                e.OldValue,
                e.NewValue,
                OnItemsChanged);
            ClearReflectionCache();
            ReplayAnimation();
        }

        private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ClearReflectionCache();
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <summary>
        /// The base is called first on attach, and last on detach below. This keeps the chart's own
        /// subscription to the current ItemsSource nested inside whatever the base class sets up.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsChanged);
            ClearReflectionCache();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DumbbellChartAutomationPeer(this);
        }

        public new IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? LowValuePath
        {
            get => GetValue(LowValuePathProperty);
            set => SetValue(LowValuePathProperty, value);
        }

        public string? HighValuePath
        {
            get => GetValue(HighValuePathProperty);
            set => SetValue(HighValuePathProperty, value);
        }

        public string? LabelPath
        {
            get => GetValue(LabelPathProperty);
            set => SetValue(LabelPathProperty, value);
        }

        public IBrush? LowBrush
        {
            get => GetValue(LowBrushProperty);
            set => SetValue(LowBrushProperty, value);
        }

        public IBrush? HighBrush
        {
            get => GetValue(HighBrushProperty);
            set => SetValue(HighBrushProperty, value);
        }

        public IBrush? ConnectorBrush
        {
            get => GetValue(ConnectorBrushProperty);
            set => SetValue(ConnectorBrushProperty, value);
        }

        public double MarkerSize
        {
            get => GetValue(MarkerSizeProperty);
            set => SetValue(MarkerSizeProperty, value);
        }

        public double ConnectorThickness
        {
            get => GetValue(ConnectorThicknessProperty);
            set => SetValue(ConnectorThicknessProperty, value);
        }

        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Fallback colors for the low marker, the high marker and the connector, used when the
        /// matching brush property is null.
        /// </summary>
        private static readonly Color s_blue = Color.Parse("#2196F3");
        private static readonly Color s_green = Color.Parse("#4CAF50");
        private static readonly Color s_gray = Color.Parse("#9E9E9E");

        public override void Render(DrawingContext context)
        {
            using var renderScope = BeginRenderDiagnosticsScope(context);
            // Data-point diagnostics are recorded before the size and null checks, so they are
            // counted even when nothing ends up drawn.
            RecordRenderSourceDataPoints(ItemsSource);
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            if (!string.IsNullOrEmpty(Title))
                DrawTitle(context, bounds);

            // Hit regions are emptied before the null-source return, so a chart whose source was
            // removed stops reporting old points.
            HitRegions.Clear();
            if (ItemsSource == null) return;

            // Rebuilds the point list only when the cache was invalidated. Repaints caused by
            // highlight changes or animation frames reuse the materialized list.
            if (!_dataCacheValid || _cachedDataPoints == null)
            {
                _cachedDataPoints = GetItems().ToList();
                if (_cachedDataPoints.Count > 0)
                {
                    var dataMin = double.MaxValue;
                    var dataMax = double.MinValue;
                    // Both low and high feed the minimum and the maximum, so an item whose low
                    // exceeds its high still fits inside the scale. For example, pairs (20, 40)
                    // and (60, 10) give a min of 10 and a max of 60.
                    foreach (var (_, low, high) in _cachedDataPoints)
                    {
                        if (low < dataMin) dataMin = low;
                        if (high < dataMin) dataMin = high;
                        if (low > dataMax) dataMax = low;
                        if (high > dataMax) dataMax = high;
                    }
                    _cachedMin = dataMin;
                    _cachedMax = dataMax;
                }

                _dataCacheValid = true;
            }

            var items = _cachedDataPoints;
            // With no items, _cachedMin and _cachedMax keep their previous values. Returning here
            // keeps those stale values from being used.
            if (items.Count == 0) return;

            var titleHeight = MeasureTitleHeight();
            // The 80-unit left pad holds category labels in horizontal mode. The plot also leaves
            // 30 units on the right and 30 below, and starts 10 units under the title.
            var leftPad = 80;
            var plotRect = new Rect(leftPad, titleHeight + 10, bounds.Width - leftPad - 30, bounds.Height - titleHeight - 30);

            var min = _cachedMin;
            var max = _cachedMax;
            var range = max - min;
            // When every value is equal, the range would be zero and the division below would
            // fail. The code substitutes 10% of the magnitude, with at least 1. For example, all
            // values of 50 give a range of 5, and all values of 0 give a range of 1.
            if (range == 0) range = Math.Max(1, Math.Abs(max) * 0.1);

            var lowBrush = LowBrush ?? SolidBrushCache.GetSolidBrush(s_blue, 1);
            var highBrush = HighBrush ?? SolidBrushCache.GetSolidBrush(s_green, 1);
            var connectorBrush = ConnectorBrush ?? SolidBrushCache.GetSolidBrush(s_gray, 1);
            var connectorPen = PenCache.GetPen(connectorBrush, ConnectorThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

            // Clear hit regions
            HitRegions.Clear();

            bool isHorizontal = Orientation == Orientation.Horizontal;

            if (isHorizontal)
            {
                // Each category gets an equal horizontal band, and its dumbbell sits at the band's
                // center. For example, a height of 300 with 3 items gives bands of 100, centered
                // at Top + 50, Top + 150 and Top + 250.
                var catHeight = plotRect.Height / items.Count;
                for (int i = 0; i < items.Count; i++)
                {
                    var (label, low, high) = items[i];
                    var y = plotRect.Top + (i + 0.5) * catHeight;
                    // Maps a value linearly onto the plot width. For example, with a min of 10, a
                    // range of 40 and a width of 400, a low value of 20 lands at Left + 100.
                    var xLow = plotRect.Left + (low - min) / range * plotRect.Width;
                    var xHigh = plotRect.Left + (high - min) / range * plotRect.Width;

                    IBrush itemLowBrush = lowBrush;
                    IBrush itemHighBrush = highBrush;
                    Pen itemConnectorPen = connectorPen;
                    // When highlighting is active, each item's brushes come from GetHighlightBrush
                    // using its index. A new pen is fetched from PenCache for the highlighted
                    // connector brush instead of reusing the shared pen.
                    if (IsHighlightEnabled && IsHighlightActive)
                    {
                        itemLowBrush = GetHighlightBrush(lowBrush, this, i);
                        itemHighBrush = GetHighlightBrush(highBrush, this, i);
                        itemConnectorPen = PenCache.GetPen(GetHighlightBrush(connectorBrush, this, i), ConnectorThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                    }

                    // The connector grows from the low end toward the high end as
                    // AnimationProgress goes from 0 to 1. The low marker's diameter scales with
                    // the same progress.
                    var animatedXHigh = xLow + (xHigh - xLow) * AnimationProgress;
                    var animatedAlpha = AnimationProgress;

                    context.DrawLine(itemConnectorPen, new Point(xLow, y), new Point(animatedXHigh, y));

                    var lowSize = MarkerSize * animatedAlpha;
                    context.DrawEllipse(itemLowBrush, null, new Point(xLow, y), lowSize / 2, lowSize / 2);

                    // The high marker appears only after 30% of the animation and grows to full
                    // size over the remaining 70%. For example, a progress of 0.65 gives (0.65 -
                    // 0.3) / 0.7 = 0.5, which is half the MarkerSize.
                    if (AnimationProgress > 0.3)
                    {
                        var highProgress = (AnimationProgress - 0.3) / 0.7;
                        var highSize = MarkerSize * highProgress;
                        context.DrawEllipse(itemHighBrush, null, new Point(animatedXHigh, y), highSize / 2, highSize / 2);
                    }

                    // The hit box spans the currently drawn connector and extends half a marker
                    // past each end. Using Min and Max keeps the width positive when high lies
                    // left of low.
                    var hitLeft = Math.Min(xLow, animatedXHigh) - MarkerSize / 2;
                    var hitRight = Math.Max(xLow, animatedXHigh) + MarkerSize / 2;
                    var hitRegion = new Rect(hitLeft, y - MarkerSize / 2, hitRight - hitLeft, MarkerSize);
                    if (IsInteractive())
                        HitRegions.Add(new DataPointHitRegion(hitRegion, this, i, label, high, null, null));

                    if (!string.IsNullOrEmpty(label))
                    {
                        var labelText = FormattedTextCache.GetFormattedText(label, 10, GetEffectiveLabelForeground(), CachedTypeface);
                        // Labels are placed in the left pad at x = 5 and centered vertically on
                        // the category's row.
                        context.DrawText(labelText, new Point(5, y - labelText.Height / 2));
                    }
                }
            }
            else
            {
                var catWidth = plotRect.Width / items.Count;
                // Vertical mode reserves 20 units at the bottom of the plot for category labels.
                // Values are mapped inside the remaining renderRect.
                var xAxisHeight = 20;
                var renderRect = new Rect(plotRect.Left, plotRect.Top, plotRect.Width, plotRect.Height - xAxisHeight);

                for (int i = 0; i < items.Count; i++)
                {
                    var (label, low, high) = items[i];
                    var x = renderRect.Left + (i + 0.5) * catWidth;
                    // Screen y grows downward, so values are subtracted from the bottom. The
                    // minimum sits at renderRect.Bottom and the maximum at renderRect.Top.
                    var yLow = renderRect.Bottom - (low - min) / range * renderRect.Height;
                    var yHigh = renderRect.Bottom - (high - min) / range * renderRect.Height;

                    IBrush itemLowBrush = lowBrush;
                    IBrush itemHighBrush = highBrush;
                    Pen itemConnectorPen = connectorPen;
                    if (IsHighlightEnabled && IsHighlightActive)
                    {
                        itemLowBrush = GetHighlightBrush(lowBrush, this, i);
                        itemHighBrush = GetHighlightBrush(highBrush, this, i);
                        itemConnectorPen = PenCache.GetPen(GetHighlightBrush(connectorBrush, this, i), ConnectorThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                    }

                    var animatedYHigh = yLow + (yHigh - yLow) * AnimationProgress;
                    var animatedAlpha = AnimationProgress;

                    context.DrawLine(itemConnectorPen, new Point(x, yLow), new Point(x, animatedYHigh));

                    var lowSize = MarkerSize * animatedAlpha;
                    context.DrawEllipse(itemLowBrush, null, new Point(x, yLow), lowSize / 2, lowSize / 2);

                    if (AnimationProgress > 0.3)
                    {
                        var highProgress = (AnimationProgress - 0.3) / 0.7;
                        var highSize = MarkerSize * highProgress;
                        context.DrawEllipse(itemHighBrush, null, new Point(x, animatedYHigh), highSize / 2, highSize / 2);
                    }

                    // This mirrors the horizontal hit box on the other axis: it is MarkerSize wide
                    // and spans the drawn connector plus half a marker at each end.
                    var hitTop = Math.Min(yLow, animatedYHigh) - MarkerSize / 2;
                    var hitBottom = Math.Max(yLow, animatedYHigh) + MarkerSize / 2;
                    var hitRegion = new Rect(x - MarkerSize / 2, hitTop, MarkerSize, hitBottom - hitTop);
                    if (IsInteractive())
                        HitRegions.Add(new DataPointHitRegion(hitRegion, this, i, label, high, null, null));

                    if (!string.IsNullOrEmpty(label))
                    {
                        var labelText = FormattedTextCache.GetFormattedText(label, 10, GetEffectiveLabelForeground(), CachedTypeface);
                        // The label is centered under the category column, 2 units below the top
                        // of the reserved axis strip.
                        context.DrawText(labelText, new Point(x - labelText.Width / 2, plotRect.Bottom - xAxisHeight + 2));
                    }
                }
            }
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // The title is drawn bold at size 16, centered horizontally and 5 units from the top.
            var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
        }

        private bool _dataCacheValid = false;
        private Type? _itemType;
        private Func<object, string>? _labelAccessor;
        private Func<object, double>? _lowValueAccessor;
        private Func<object, double>? _highValueAccessor;
        /// <summary>
        /// These hold the materialized (label, low, high) tuples plus the overall minimum and
        /// maximum. They are valid only while _dataCacheValid is true.
        /// </summary>
        private List<(string label, double low, double high)>? _cachedDataPoints;
        private double _cachedMin;
        private double _cachedMax;

        /// <summary>
        /// This is a lazy iterator that Render materializes with ToList. Null items are skipped, so
        /// item indices in hit regions count only non-null entries.
        /// </summary>
        private IEnumerable<(string label, double low, double high)> GetItems()
        {
            if (ItemsSource is null) yield break;

            foreach (var item in ItemsSource)
            {
                if (item is null) continue;

                var itemType = item.GetType();
                // Accessors are compiled once per item type and rebuilt whenever the type differs
                // from the previous item. A collection that alternates between types therefore
                // recreates them at each change.
                if (_itemType != itemType)
                {
                    _itemType = itemType;
                    // A null path is passed to CreateGetter as an empty string.
                    _labelAccessor = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
                    _lowValueAccessor = PropertyAccessor.CreateGetter<double>(itemType, LowValuePath ?? string.Empty);
                    _highValueAccessor = PropertyAccessor.CreateGetter<double>(itemType, HighValuePath ?? string.Empty);
                }

                // When a getter could not be created, the value is read through
                // PropertyAccessor.GetPropertyValue with the raw path instead.
                var label = _labelAccessor is not null
                    ? _labelAccessor(item)
                    : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
                var low = _lowValueAccessor is not null
                    ? _lowValueAccessor(item)
                    : (double)PropertyAccessor.GetPropertyValue<double>(item, LowValuePath);
                var high = _highValueAccessor is not null
                    ? _highValueAccessor(item)
                    : (double)PropertyAccessor.GetPropertyValue<double>(item, HighValuePath);
                // A null label becomes an empty string, and Render skips drawing text for it.
                yield return (label ?? string.Empty, low, high);
            }
        }
    }
}

/// <summary>
/// Exposes the chart to automation clients as a custom control named after the chart class.
/// </summary>
internal class DumbbellChartAutomationPeer : ChartAutomationPeer
{
    internal DumbbellChartAutomationPeer(DumbbellChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;

    protected override string GetClassNameCore() => nameof(DumbbellChart);

    protected override string? GetNameCore()
    {
        var chart = (DumbbellChart)Owner;
        // Uses the chart's Title as the accessible name when one is set, and otherwise falls back
        // to the base peer's name.
        return !string.IsNullOrEmpty(chart.Title) ? chart.Title : base.GetNameCore();
    }

    protected override string? GetHelpTextCore() => "Dumbbell chart showing range between two values";
}
