/*
 * Draws a mosaic chart from ItemsSource by reading a group, a sub-group and a value from each item
 * through the three path properties. Each group becomes a column whose width is its share of the
 * total value, and each column is split top to bottom into sub-group cells sized by their share of
 * that group. Assigning a new ItemsSource or receiving a change notification from the source
 * restarts the growth animation and redraws. The live-collection hooks attach and detach that
 * notification subscription. Brushes are picked by a sub-group's first-appearance index across all
 * items, so a sub-group keeps one colour in every column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A mosaic chart that displays categorical data as nested rectangles.
/// The size of each rectangle is proportional to the value it represents.
/// </summary>
public class MosaicChart : ChartBase
{
    public static readonly DirectProperty<MosaicChart, IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.RegisterDirect<MosaicChart, IEnumerable?>(
            nameof(ItemsSource),
            o => o.ItemsSource,
            (o, v) => o.ItemsSource = v);

    public static readonly StyledProperty<string?> GroupPathProperty =
        AvaloniaProperty.Register<MosaicChart, string?>(nameof(GroupPath));

    public static readonly StyledProperty<string?> SubGroupPathProperty =
        AvaloniaProperty.Register<MosaicChart, string?>(nameof(SubGroupPath));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<MosaicChart, string?>(nameof(ValuePath));

    static MosaicChart()
    {
        AffectsRender<MosaicChart>(ItemsSourceProperty, GroupPathProperty, SubGroupPathProperty, ValuePathProperty);
    }

    protected override global::Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        => new MosaicChartAutomationPeer(this);

    private IEnumerable? _itemsSource;
    public IEnumerable? ItemsSource
    {
        get => _itemsSource;
        set
        {
            // The subscription moves from the old source to the new one before SetAndRaise
            // overwrites _itemsSource, because the old reference is still needed to unsubscribe.
            UpdateCollectionChangedSubscription(_itemsSource, value, OnItemsSourceCollectionChangedHandler);
            SetAndRaise(ItemsSourceProperty, ref _itemsSource, value);
            ReplayAnimation();
            InvalidateVisual();
        }
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // A null old source makes this a pure subscribe to the current source.
        UpdateCollectionChangedSubscription(null, _itemsSource, OnItemsSourceCollectionChangedHandler);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // A null new source makes this a pure unsubscribe, done before the base class runs its own
        // detach.
        UpdateCollectionChangedSubscription(_itemsSource, null, OnItemsSourceCollectionChangedHandler);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnItemsSourceCollectionChangedHandler(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ReplayAnimation();
        InvalidateVisual();
    }

    public string? GroupPath
    {
        get => GetValue(GroupPathProperty);
        set => SetValue(GroupPathProperty, value);
    }

    public string? SubGroupPath
    {
        get => GetValue(SubGroupPathProperty);
        set => SetValue(SubGroupPathProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        if (Bounds.Width <= 0 || Bounds.Height <= 0)
            return;

        var totalBounds = new Rect(Bounds.Size);
        DrawTitle(context, totalBounds);

        if (ItemsSource == null)
            return;

        var plotBounds = GetPlotBoundsWithTitle(totalBounds);

        // Prepare data
        var items = new List<(string group, string subGroup, double value)>();
        foreach (var item in ItemsSource)
        {
            // Items whose group or sub-group resolves to null are pooled under "Unknown" rather
            // than dropped.
            var group = PropertyAccessor.GetPropertyValue<string>(item, GroupPath) ?? "Unknown";
            var subGroup = PropertyAccessor.GetPropertyValue<string>(item, SubGroupPath) ?? "Unknown";
            var val = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            // NaN, infinite and negative values are skipped. Zero values are kept but add no area.
            if (!double.IsFinite(val) || val < 0)
                continue;

            items.Add((group.ToString()!, subGroup.ToString()!, val));
        }

        if (items.Count == 0)
            return;

        // GroupBy keeps first-appearance order, so columns run left to right in the order their
        // groups first occur.
        var groups = items.GroupBy(d => d.group).ToList();
        double totalValue = items.Sum(d => d.value);

        // When every value is zero there is no area to share out, and this also guards the
        // divisions below.
        if (totalValue == 0)
            return;

        // Distinct sub-group names in first-appearance order. The position of a name in this list
        // is the series index used for its brush.
        var legendItems = items.Select(d => d.subGroup).Distinct().ToList();

        // Animate growth
        double progress = IsAnimationEnabled ? EasedProgress : 1.0;

        double currentX = plotBounds.Left;
        foreach (var group in groups)
        {
            double groupValue = group.Sum(d => d.value);
            // A group whose items are all zero is skipped and does not advance currentX.
            if (groupValue <= 0) continue;

            // Example: groups totalling 30 and 10 in a 400-wide plot get widths 300 and 100.
            double groupWidth = (groupValue / totalValue) * plotBounds.Width;
            // Only the drawn size is scaled by progress. currentX still advances by the full
            // groupWidth, so each column grows from its final left edge.
            double animatedWidth = groupWidth * progress;

            var subGroups = group.GroupBy(d => d.subGroup).ToList();

            double currentY = plotBounds.Top;
            foreach (var subGroup in subGroups)
            {
                double subValue = subGroup.Sum(d => d.value);
                // Height is relative to the group, not the grand total: a sub-group of 10 in a
                // group of 30 on a 300-high plot gets 100.
                double subHeight = (subValue / groupValue) * plotBounds.Height;
                double animatedHeight = subHeight * progress;

                var rect = new Rect(currentX, currentY, animatedWidth, animatedHeight);
                int seriesIndex = legendItems.IndexOf(subGroup.Key);
                var brush = GetSeriesBrush(seriesIndex);

                context.DrawRectangle(brush, PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter), rect);

                // Only draw label if rect is large enough and progress is high-ish
                if (animatedHeight > 20 && animatedWidth > 40 && progress > 0.7)
                {
                    // Maps progress 0.7 to 1.0 onto opacity 0 to 1, for example 0.85 gives 0.5.
                    var labelOpacity = (progress - 0.7) / 0.3;
                    var contrastBrush = GetContrastBrush(brush);
                    // Only solid brushes are faded. Any other contrast brush is drawn at full
                    // opacity.
                    if (contrastBrush is ISolidColorBrush) contrastBrush = SolidBrushCache.GetBrushWithOpacity(contrastBrush, labelOpacity);

                    var text = FormattedTextCache.GetFormattedText(subGroup.Key, 10, contrastBrush, CachedTypeface);
                    context.DrawText(text, new Point(currentX + 4, currentY + 2));
                }

                // Advances by the full, unanimated height, so cells stay anchored at their final
                // tops while growing.
                currentY += subHeight;
            }

            currentX += groupWidth;
        }
    }
}
