/*
 * Draws a Pareto chart. Items from ItemsSource are read through getters built from LabelPath and
 * ValuePath, sorted by value in descending order, and drawn as bars scaled to the largest value,
 * with an optional line showing each item's running share of the total. The sorted data, its total
 * and its maximum are cached between renders. They are rebuilt only after a dirty flag is set by a
 * change to the source, to its collection, or to either path. Render does the rest in order:
 * title, data refresh, bars, hit regions, labels, the cumulative line, then the axes. When
 * animation is enabled, bar heights and line percentages are multiplied by the eased progress from
 * the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Pareto chart combining bar chart with cumulative percentage line.
/// </summary>
public class ParetoChart : HighlightableChartBase
{
    private static readonly Color DefaultBarColor = Color.Parse("#1976D2");
    private static readonly Color DefaultLineColor = Color.Parse("#F44336");

    /// <summary>
    /// Item type that the two getters below were built for; when an item of another type appears,
    /// both getters are rebuilt for it.
    /// </summary>
    private Type? _cachedItemType;
    private Func<object, string>? _cachedLabelGetter;
    private Func<object, double>? _cachedValueGetter;
    /// <summary>
    /// Items sorted by value in descending order; it and the total and maximum below are valid only
    /// while _isDataCacheDirty is false.
    /// </summary>
    private List<(string label, double value)>? _cachedOrderedData;
    private double _cachedTotal;
    private double _cachedMaxValue;
    /// <summary>
    /// Starts true so that the first Render builds the data cache.
    /// </summary>
    private bool _isDataCacheDirty = true;

    public ParetoChart()
    {
    }

    /// <summary>
    /// Marks the sorted data as stale and drops the getters, so the next Render reads the items
    /// again using the current paths.
    /// </summary>
    private void ClearReflectionCache()
    {
        _isDataCacheDirty = true;
        _cachedItemType = null;
        _cachedLabelGetter = null;
        _cachedValueGetter = null;
    }

    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Moves the collection-changed handler from the old source to the new one, so that later
        // edits to the new collection also refresh the chart.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsCollectionChanged);
        ClearReflectionCache();
        ReplayAnimation();
    }

    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Adding or removing items does not change the ItemsSource property, so the redraw is
        // requested here.
        ClearReflectionCache();
        ReplayAnimation();
        InvalidateVisual();
    }

    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ParetoChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<ParetoChart, string?>(nameof(ValuePath));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<ParetoChart, string?>(nameof(LabelPath));

    public static readonly StyledProperty<bool> ShowCumulativeLineProperty =
        AvaloniaProperty.Register<ParetoChart, bool>(nameof(ShowCumulativeLine), defaultValue: true);

    public static readonly StyledProperty<IBrush?> BarBrushProperty =
        AvaloniaProperty.Register<ParetoChart, IBrush?>(nameof(BarBrush));

    public static readonly StyledProperty<IBrush?> LineBrushProperty =
        AvaloniaProperty.Register<ParetoChart, IBrush?>(nameof(LineBrush));

    public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<ParetoChart, double>(nameof(BarWidth), defaultValue: 0.7);

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    public bool ShowCumulativeLine
    {
        get => GetValue(ShowCumulativeLineProperty);
        set => SetValue(ShowCumulativeLineProperty, value);
    }

    /// <summary>
    /// Gets or sets the color for bars. Optional - uses a default blue if not set.
    /// </summary>
    public IBrush? BarBrush
    {
        get => GetValue(BarBrushProperty);
        set => SetValue(BarBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the color for the cumulative line. Optional - uses a default red if not set.
    /// </summary>
    public IBrush? LineBrush
    {
        get => GetValue(LineBrushProperty);
        set => SetValue(LineBrushProperty, value);
    }

    public double BarWidth
    {
        get => GetValue(BarWidthProperty);
        set => SetValue(BarWidthProperty, value);
    }

    static ParetoChart()
    {
        // A change to any of these properties triggers a redraw; only source and path changes also
        // clear the data cache below.
        AffectsRender<ParetoChart>(ItemsSourceProperty, ValuePathProperty, LabelPathProperty, ShowCumulativeLineProperty, BarBrushProperty, LineBrushProperty, BarWidthProperty);

        ItemsSourceProperty.Changed.AddClassHandler<ParetoChart>((x, e) => x.OnItemsSourceChanged(e));
        ValuePathProperty.Changed.AddClassHandler<ParetoChart>((x, _) => x.ClearReflectionCache());
        LabelPathProperty.Changed.AddClassHandler<ParetoChart>((x, _) => x.ClearReflectionCache());
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Subscribes to the current source again and clears the cache, so the data is reread from
        // the collection as it stands now.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsCollectionChanged);
        ClearReflectionCache();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes from the current source so its collection events no longer reach this
        // chart.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new ParetoChartAutomationPeer(this);
    }

    public override void Render(DrawingContext context)
    {
        using var renderScope = BeginRenderDiagnosticsScope(context);

        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // Hit regions are rebuilt on every render; clearing them before the early returns keeps
        // regions from earlier data from surviving.
        HitRegions.Clear();

        if (ItemsSource == null)
        {
            return;
        }

        // Sorting and aggregation run only when the cache is dirty. For example, values 3, 10, 5
        // become 10, 5, 3, with a total of 18 and a maximum of 10.
        if (_isDataCacheDirty || _cachedOrderedData == null)
        {
            _cachedOrderedData = GetOrderedDataPoints()
                .OrderByDescending(i => i.value)
                .ToList();

            if (_cachedOrderedData.Count > 0)
            {
                _cachedTotal = _cachedOrderedData.Sum(i => i.value);
                _cachedMaxValue = _cachedOrderedData.Max(i => i.value);
            }
            else
            {
                _cachedTotal = 0;
                _cachedMaxValue = 0;
            }
            _isDataCacheDirty = false;
        }

        var data = _cachedOrderedData;
        if (data.Count == 0)
        {
            return;
        }

        double titleHeight = MeasureTitleHeight();
        int labelHeight = 25;
        // Reserves 50 px on the left, 30 px on the right and 10 px under the title, and ends the
        // plot 35 px above the bottom to leave room for category labels.
        var plotArea = new Rect(50, titleHeight + 10, bounds.Width - 80, bounds.Height - titleHeight - labelHeight - 20);

        double total = _cachedTotal;
        // With a zero total there is no share to compute for the cumulative line, so nothing
        // further is drawn.
        if (total == 0)
        {
            return;
        }

        double maxValue = _cachedMaxValue;
        // Each item gets an equal slot, and BarWidth is the fraction of that slot the bar fills.
        // For example, 400 px shared by 4 items gives 100 px slots and, at 0.7, 70 px bars.
        double barWidth = plotArea.Width / data.Count;
        double actualBarWidth = barWidth * BarWidth;

        var barBrush = BarBrush ?? SolidBrushCache.GetSolidBrush(DefaultBarColor, 1);
        bool showLine = ShowCumulativeLine;
        var lineBrush = showLine
            ? LineBrush ?? SolidBrushCache.GetSolidBrush(DefaultLineColor, 1)
            : null;
        // The pen exists only when the line is shown; lineBrush is always non-null in that case,
        // which is what the null-forgiving operator relies on.
        var linePen = showLine
            ? PenCache.GetPen(lineBrush!, 2, null, PenLineCap.Flat, PenLineJoin.Miter)
            : null;

        bool hitRegionsEnabled = IsInteractive();
        double easedProgress = EasedProgress;
        HitRegions.Clear();

        PointBuffer.Clear();
        var points = PointBuffer;
        double cumulative = 0;

        for (int i = 0; i < data.Count; i++)
        {
            var (label, value) = data[i];
            // Centres the bar in its slot: with a 100 px slot and a 70 px bar, the bar starts 15
            // px into the slot.
            double x = plotArea.Left + i * barWidth + (barWidth - actualBarWidth) / 2;

            // Heights are relative to the largest value, so the first bar fills the plot height;
            // with a maximum of 10, a value of 5 reaches half the height.
            double barHeight = (value / maxValue) * plotArea.Height;
            if (IsAnimationEnabled)
            {
                barHeight *= easedProgress;
            }

            double y = plotArea.Bottom - barHeight;

            var bb = barBrush;
            if (IsHighlightEnabled && IsHighlightActive)
            {
                // Highlighting is looked up by the item's position in sorted order, not its
                // position in the source.
                bb = GetHighlightBrush(bb, this, i);
            }

            var barRect = new Rect(x, y, actualBarWidth, barHeight);
            context.DrawRectangle(bb, null, barRect);

            if (hitRegionsEnabled)
            {
                // The hit region uses the item's index in sorted order when the label is null, and
                // carries the (label, value) pair as its data.
                HitRegions.Add(new DataPointHitRegion(
                    barRect, this, i, label ?? i.ToString(), value, (object)(label, value), null));
            }

            if (showLine)
            {
                cumulative += value;
                // Running share of the total. For values 10, 5, 3 (total 18), the points sit at
                // about 0.56, 0.83 and 1.0 of the plot height.
                double percentage = cumulative / total;

                if (IsAnimationEnabled)
                {
                    percentage *= easedProgress;
                }

                double lineY = plotArea.Bottom - (percentage * plotArea.Height);
                // Each point is placed over the centre of its bar's slot.
                points.Add(new Point(plotArea.Left + (i + 0.5) * barWidth, lineY));
            }

            if (!string.IsNullOrEmpty(label))
            {
                // Labels are centred under each slot, 5 px below the plot area; an empty label
                // draws nothing.
                DrawLabel(context, label, plotArea.Left + (i + 0.5) * barWidth, plotArea.Bottom + 5);
            }
        }

        // Needs at least two points, so a single item shows neither the line nor its dots; the
        // dots are drawn after the segments so they sit on top of them.
        if (showLine && points.Count >= 2)
        {
            for (int i = 1; i < points.Count; i++)
            {
                context.DrawLine(linePen!, points[i - 1], points[i]);
            }

            foreach (var point in points)
            {
                context.DrawEllipse(lineBrush!, null, point, 4, 4);
            }
        }

        DrawAxes(context, plotArea, maxValue);
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    /// <summary>
    /// Draws the left, bottom and right edges of the plot area with a 1 px pen in the label
    /// foreground colour.
    /// </summary>
    private void DrawAxes(DrawingContext context, Rect area, double maxValue)
    {
        var pen = PenCache.GetPen(GetEffectiveLabelForeground(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawLine(pen, new Point(area.Left, area.Top), new Point(area.Left, area.Bottom));
        context.DrawLine(pen, new Point(area.Left, area.Bottom), new Point(area.Right, area.Bottom));
        context.DrawLine(pen, new Point(area.Right, area.Top), new Point(area.Right, area.Bottom));
    }

    private void DrawLabel(DrawingContext context, string label, double x, double y)
    {
        var text = FormattedTextCache.GetFormattedText(label, 10, GetEffectiveLabelForeground(), CachedTypeface);
        // Shifts the text left by half its width so it is centred on x.
        context.DrawText(text, new Point(x - text.Width / 2, y));
    }

    /// <summary>
    /// Lazily yields items in source order, skipping nulls; Render does the sorting. Getters are
    /// cached per item type, so a collection that alternates between types rebuilds them at each
    /// switch. When a getter is null, the value is read through PropertyAccessor.GetPropertyValue
    /// instead, and a null label becomes an empty string.
    /// </summary>
    private IEnumerable<(string label, double value)> GetOrderedDataPoints()
    {
        if (ItemsSource == null)
        {
            yield break;
        }

        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            var type = item.GetType();
            if (_cachedItemType != type)
            {
                _cachedItemType = type;
                _cachedLabelGetter = PropertyAccessor.CreateGetter<string>(type, LabelPath ?? string.Empty);
                _cachedValueGetter = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
            }

            var label = _cachedLabelGetter != null
                ? _cachedLabelGetter(item)
                : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);

            var value = _cachedValueGetter != null
                ? _cachedValueGetter(item)
                : PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

            yield return (label ?? string.Empty, value);
        }
    }
}
