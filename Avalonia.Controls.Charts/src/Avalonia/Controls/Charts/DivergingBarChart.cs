/*
 * Draws a horizontal bar per item, growing right of a central axis for values at or above Baseline
 * and left for values below it. Items flow from ItemsSource through ExtractDataPoints, which
 * builds getters for ValuePath and LabelPath per item type, into a list that is cached until
 * _pendingDataSync is set again. Changes to ItemsSource, ValuePath or LabelPath, collection change
 * events and subscription attach all call InvalidateProjectionCaches, so the next Render reads the
 * source again. Render scales every bar against the largest absolute deviation, records hit
 * regions and draws labels and values. A small automation peer reports the chart's Title as its
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A diverging bar chart that visualizes positive and negative values from a baseline.
/// Perfect for showing high/low, above/below comparisons.
/// </summary>
public class DivergingBarChart : HighlightableChartBase
{
    /// <summary>
    /// Starts true so the first Render extracts data. InvalidateProjectionCaches sets it back to
    /// true, and Render clears it after each extraction.
    /// </summary>
    private bool _pendingDataSync = true;

#pragma warning disable IL2100
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<DivergingBarChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<DivergingBarChart, string?>(nameof(ValuePath));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<DivergingBarChart, string?>(nameof(LabelPath));

    public static readonly StyledProperty<double> BaselineProperty =
        AvaloniaProperty.Register<DivergingBarChart, double>(nameof(Baseline), 0);

    public static readonly StyledProperty<IBrush?> PositiveBrushProperty =
        AvaloniaProperty.Register<DivergingBarChart, IBrush?>(nameof(PositiveBrush));

    public static readonly StyledProperty<IBrush?> NegativeBrushProperty =
        AvaloniaProperty.Register<DivergingBarChart, IBrush?>(nameof(NegativeBrush));

    /// <summary>
    /// The default of 0.7 makes a bar fill 70% of its row. Render multiplies the row height by this
    /// value without clamping it.
    /// </summary>
    public static readonly StyledProperty<double> BarHeightProperty =
        AvaloniaProperty.Register<DivergingBarChart, double>(nameof(BarHeight), 0.7);

    public static readonly StyledProperty<bool> ShowValuesProperty =
        AvaloniaProperty.Register<DivergingBarChart, bool>(nameof(ShowValues), true);
#pragma warning restore IL2100

    static DivergingBarChart()
    {
        AffectsRender<DivergingBarChart>(
            ItemsSourceProperty, ValuePathProperty, LabelPathProperty,
            BaselineProperty, PositiveBrushProperty, NegativeBrushProperty,
            BarHeightProperty, ShowValuesProperty);

        // Swapping sources moves the collection-changed subscription from the old collection to
        // the new one. It also drops the cached getters, because the new items may be of another
        // type, and replays the entry animation.
        ItemsSourceProperty.Changed.AddClassHandler<DivergingBarChart>((x, e) =>
        {
            x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnItemsSourceCollectionChanged);
            x.InvalidateProjectionCaches();
            x.ReplayAnimation();
        });

        // Path changes only drop the caches. The AffectsRender registration above is what
        // schedules the redraw.
        ValuePathProperty.Changed.AddClassHandler<DivergingBarChart>((x, _) => x.InvalidateProjectionCaches());
        LabelPathProperty.Changed.AddClassHandler<DivergingBarChart>((x, _) => x.InvalidateProjectionCaches());
    }

    /// <summary>
    /// Any change to the source collection, whatever its kind, causes the whole list to be
    /// extracted again on the next render.
    /// </summary>
    private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateProjectionCaches();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Subscribes to the current ItemsSource, passing null as the old source, and invalidates the
    /// caches. Changes made while the chart was detached raised no event here, so the cached list
    /// may be stale.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
        InvalidateProjectionCaches();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Drops the subscription on the current source so that a detached chart stops reacting to
        // its collection events.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);

        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer() => new DivergingBarChartAutomationPeer(this);

    /// <summary>
    /// Gets or sets the data source.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for values.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for labels.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the baseline value from which to diverge.
    /// </summary>
    public double Baseline
    {
        get => GetValue(BaselineProperty);
        set => SetValue(BaselineProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush for positive values.
    /// </summary>
    public IBrush? PositiveBrush
    {
        get => GetValue(PositiveBrushProperty);
        set => SetValue(PositiveBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush for negative values.
    /// </summary>
    public IBrush? NegativeBrush
    {
        get => GetValue(NegativeBrushProperty);
        set => SetValue(NegativeBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the height of bars as a fraction of category height (0-1).
    /// </summary>
    public double BarHeight
    {
        get => GetValue(BarHeightProperty);
        set => SetValue(BarHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show values on bars.
    /// </summary>
    public bool ShowValues
    {
        get => GetValue(ShowValuesProperty);
        set => SetValue(ShowValuesProperty, value);
    }

    /// <summary>
    /// Snapshot of (label, value) pairs used by Render. The two getters below are valid only for
    /// _cachedSourceItemType.
    /// </summary>
    private List<(string label, double value)>? _cachedDataPoints;
    private Func<object, double>? _cachedValueAccessor;
    private Func<object, string?>? _cachedLabelAccessor;
    private Type? _cachedSourceItemType;

    /// <summary>
    /// Fallback colours used when PositiveBrush or NegativeBrush is null.
    /// </summary>
    private static readonly Color s_defaultPositiveColor = Color.Parse("#4CAF50");
    private static readonly Color s_defaultNegativeColor = Color.Parse("#F44336");

    public override void Render(DrawingContext context)
    {
        using var _ = BeginRenderDiagnosticsScope(context);
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
            DrawTitle(context, bounds);

        // Cleared before the null-source return, so regions from an earlier source do not survive
        // once ItemsSource is removed.
        HitRegions.Clear();
        if (ItemsSource == null) return;

        if (_pendingDataSync || _cachedDataPoints == null)
        {
            _cachedDataPoints = ExtractDataPoints().ToList();
            _pendingDataSync = false;
        }

        var data = _cachedDataPoints;
        // Returning on an empty list also keeps data.Max below from throwing on an empty sequence.
        if (data.Count == 0) return;

        HitRegions.Clear();

        double titleOffset = MeasureTitleHeight();
        // Reserves 100 px on the left for labels, which are drawn at x = 5. For example, a 400×300
        // control with a 20 px title gives a plot area with left 100, top 30, width 280 and height
        // 250.
        int labelMargin = 100;
        var chartBounds = new Rect(labelMargin, titleOffset + 10,
                                   bounds.Width - labelMargin - 20,
                                   bounds.Height - titleOffset - 30);

        // Calculate max deviation from baseline
        double maxDeviation = data.Max(d => Math.Abs(d.value - Baseline));
        // If every value equals Baseline, the deviation is 0. Using 1 instead avoids a division by
        // zero, so every bar gets zero width.
        if (maxDeviation == 0) maxDeviation = 1;

        // Rows split the height evenly. For example, 250 px over 5 items gives 50 px rows and 35
        // px bars at the default BarHeight.
        double barRowHeight = chartBounds.Height / data.Count;
        double barHeight = barRowHeight * BarHeight;

        // Center line position
        double centerX = chartBounds.Left + chartBounds.Width / 2;

        // Get brushes
        var positiveBrush = PositiveBrush ?? SolidBrushCache.GetSolidBrush(s_defaultPositiveColor, 1);
        var negativeBrush = NegativeBrush ?? SolidBrushCache.GetSolidBrush(s_defaultNegativeColor, 1);

        // Draw center line
        var centerPen = PenCache.GetPen(Foreground ?? Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawLine(centerPen,
            new Point(centerX, chartBounds.Top),
            new Point(centerX, chartBounds.Bottom));

        double progress = EasedProgress;

        for (int i = 0; i < data.Count; i++)
        {
            var (label, value) = data[i];
            // Centres the bar in its row. For a 50 px row with a 35 px bar, the bar starts 7.5 px
            // below the row's top edge.
            double y = chartBounds.Top + i * barRowHeight + (barRowHeight - barHeight) / 2;

            double deviation = value - Baseline;
            // A value exactly on Baseline counts as positive, so it takes the positive brush with
            // zero width.
            bool isPositive = deviation >= 0;

            // Each half of the plot keeps 10 px spare. For example, a 280 px width gives 130 px
            // per side; with maxDeviation 20, a deviation of -5 gives a 32.5 px bar.
            double barWidth = Math.Abs(deviation) / maxDeviation * (chartBounds.Width / 2 - 10);

            // Apply animation
            double animatedWidth = IsAnimationEnabled ? barWidth * progress : barWidth;

            var brush = isPositive ? positiveBrush : negativeBrush;
            if (IsHighlightEnabled && IsHighlightActive)
                brush = GetHighlightBrush(brush, this, i);

            // Negative bars start left of centre by their animated width, so during animation they
            // grow leftward from the axis.
            double barX = isPositive ? centerX : centerX - animatedWidth;
            context.DrawRectangle(brush, null,
                new Rect(barX, y, animatedWidth, barHeight), 3, 3);

            // Record hit-test region
            var barRect = new Rect(barX, y, animatedWidth, barHeight);
            // The hit region matches the drawn rectangle, including its current animated width.
            // The index i counts extracted items, not source positions.
            if (IsInteractive())
                HitRegions.Add(new DataPointHitRegion(barRect, this, i, label, value, null, null));

            // Draw label
            if (!string.IsNullOrEmpty(label))
            {
                var labelText = FormattedTextCache.GetFormattedText(
                    label,
                    11,
                    GetEffectiveLabelForeground(),
                    CachedTypeface);
                // Labels are vertically centred on the bar inside the left margin.
                context.DrawText(labelText, new Point(5, y + (barHeight - labelText.Height) / 2));
            }

            // Draw value
            if (ShowValues && AnimationProgress >= 0.8)
            {
                // Values appear only once AnimationProgress reaches 0.8, a check on the raw
                // progress rather than the eased one. They are formatted with one decimal place in
                // white so they show on the bar.
                var valueText = FormattedTextCache.GetFormattedText(
                    value.ToString("N1"),
                    10,
                    Brushes.White,
                    CachedTypeface);

                // On a positive bar the value is right-aligned 5 px inside the outer end. On a
                // negative bar it sits 5 px from the left end, which is also the outer end.
                double valueX = isPositive ? barX + animatedWidth - valueText.Width - 5 : barX + 5;
                // The value is left out when the bar is not wider than the text plus 10 px of
                // padding.
                if (animatedWidth > valueText.Width + 10)
                {
                    context.DrawText(valueText, new Point(valueX, y + (barHeight - valueText.Height) / 2));
                }
            }
        }
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var titleText = FormattedTextCache.GetFormattedText(
            Title!,
            16,
            GetEffectiveLabelForeground(),
            CachedBoldTypeface);
        // Centres the title horizontally, 5 px from the top.
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    /// <summary>
    /// Clearing the type along with the getters forces ExtractDataPoints to build new getters for
    /// the current paths on its next run.
    /// </summary>
    private void InvalidateProjectionCaches()
    {
        _pendingDataSync = true;
        _cachedSourceItemType = null;
        _cachedValueAccessor = null;
        _cachedLabelAccessor = null;
    }

    /// <summary>
    /// Yields items lazily and skips null items, so indexes in the result can differ from indexes
    /// in the source.
    /// </summary>
    private IEnumerable<(string label, double value)> ExtractDataPoints()
    {
        if (ItemsSource == null) yield break;

        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            var runtimeType = item.GetType();
            // Getters are rebuilt whenever an item's runtime type differs from the previous item's
            // type. A source whose item types alternate rebuilds them at each switch.
            if (!ReferenceEquals(_cachedSourceItemType, runtimeType))
            {
                _cachedSourceItemType = runtimeType;
                _cachedValueAccessor = PropertyAccessor.CreateGetter<double>(runtimeType, ValuePath ?? string.Empty);
                _cachedLabelAccessor = PropertyAccessor.CreateGetter<string?>(runtimeType, LabelPath ?? string.Empty);
            }

            double value = double.NaN;
            // When no getter could be built for the value, it falls back to
            // PropertyAccessor.GetPropertyValue for each item. InvokeOrDefault is given NaN as its
            // default.
            if (_cachedValueAccessor != null)
            {
                value = PropertyAccessor.InvokeOrDefault(
                    _cachedValueAccessor,
                    item,
                    $"reading diverging bar value from '{runtimeType.Name}'",
                    double.NaN);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            string? label = _cachedLabelAccessor == null
                ? PropertyAccessor.GetPropertyValue<string?>(item, LabelPath)
                : _cachedLabelAccessor(item);

            // The label may still be null. Render skips null or empty labels when drawing.
            yield return (label!, value);
        }
    }
}

/// <summary>
/// Automation peer for DivergingBarChart.
/// Exposes chart metadata for screen readers and automation tools.
/// </summary>
internal class DivergingBarChartAutomationPeer : ChartAutomationPeer
{
    internal DivergingBarChartAutomationPeer(DivergingBarChart owner) : base(owner)
    {
    }

    protected override string GetClassNameCore() => "DivergingBarChart";

    protected override AutomationControlType GetAutomationControlTypeCore()
        => AutomationControlType.Custom;

    /// <summary>
    /// Uses the chart's Title as the accessible name when it is set, otherwise the base peer's
    /// name.
    /// </summary>
    protected override string? GetNameCore()
        => string.IsNullOrEmpty(((DivergingBarChart)Owner).Title) ? base.GetNameCore() : ((DivergingBarChart)Owner).Title;

    protected override string? GetHelpTextCore()
        => "Diverging bar chart comparing values against a baseline";
}
