/*
 * Draws a Marimekko chart: each non-null item in ItemsSource becomes a column whose width is its
 * share of the total width and whose height is split among its named segments by value. Render
 * binds getters for the item and segment types, builds pooled row buffers, collects distinct
 * segment names in first-seen order and then draws columns, labels, hit regions and the legend.
 * The legend is built from those same segment names, so segment brushes and legend markers share
 * one index per name. Legend entries toggle segments in a hidden set that both the column layout
 * and the legend read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Media;
using Avalonia.Data;
using Avalonia;
using Avalonia.Controls.Charts;
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

public class MekkoChart : ChartBase
{
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<MekkoChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string> CategoryPathProperty =
        AvaloniaProperty.Register<MekkoChart, string>(nameof(CategoryPath));

    public static readonly StyledProperty<string> WidthPathProperty =
        AvaloniaProperty.Register<MekkoChart, string>(nameof(WidthPath));

    public static readonly StyledProperty<string> SegmentsPathProperty =
        AvaloniaProperty.Register<MekkoChart, string>(nameof(SegmentsPath));

    public static readonly StyledProperty<double> ColumnGapProperty =
        AvaloniaProperty.Register<MekkoChart, double>(nameof(ColumnGap), 2);

    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<MekkoChart, bool>(nameof(ShowLabels), true);
    public static readonly StyledProperty<bool> ShowPercentagesProperty =
        AvaloniaProperty.Register<MekkoChart, bool>(nameof(ShowPercentages), true);
    /// <summary>
    /// Registers render invalidation for every chart property and wires path and source changes to
    /// clear the cached getters and the legend.
    /// </summary>
    static MekkoChart()
    {
        AffectsRender<MekkoChart>(ItemsSourceProperty, CategoryPathProperty, WidthPathProperty, SegmentsPathProperty, ColumnGapProperty, ShowLabelsProperty, ShowPercentagesProperty);
        
        // A new source moves the CollectionChanged subscription from the old value to the new one
        // and marks the legend stale, because segment names come from the data.
        ItemsSourceProperty.Changed.AddClassHandler<MekkoChart>((x, e) =>
        {
            x.InvalidateLegendItems();
            x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnSourceCollectionChanged);
            x.ReplayAnimation();
        });
        
        // Category and width paths only feed column drawing, so they clear the cached getters but
        // leave the legend alone.
        CategoryPathProperty.Changed.AddClassHandler<MekkoChart>((x, _) => x.InvalidateRenderBindingCaches());
        WidthPathProperty.Changed.AddClassHandler<MekkoChart>((x, _) => x.InvalidateRenderBindingCaches());
        // The segments path decides which names exist, so it clears the cached getters and also
        // marks the legend stale.
        SegmentsPathProperty.Changed.AddClassHandler<MekkoChart>((x, _) =>
        {
            x.InvalidateRenderBindingCaches();
            x.InvalidateLegendItems();
        });
    }

    protected override AutomationPeer OnCreateAutomationPeer() => new MekkoChartAutomationPeer(this);

    /// <summary>
    /// Any change inside the bound collection can add or remove segment names, so the legend is
    /// rebuilt and the intro animation restarts.
    /// </summary>
    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateLegendItems();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Clearing the item type forces the next enumeration to rebuild the three item getters from
    /// the current paths. Segment-level caches are keyed only by type and fixed property names, so
    /// path changes leave them alone.
    /// </summary>
    private void InvalidateRenderBindingCaches()
    {
        _boundItemType = null;
        _boundCategoryGetter = null;
        _boundWidthGetter = null;
        _boundSegmentsGetter = null;
        _boundCategoryOperation = string.Empty;
        _boundWidthOperation = string.Empty;
        _boundSegmentsOperation = string.Empty;
    }

    /// <summary>
    /// Subscribes to the current source and drops cached getters so the first render after
    /// attaching reads with fresh bindings.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnSourceCollectionChanged);
        InvalidateRenderBindingCaches();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Unsubscribes from the current source before the base detach runs, mirroring the attach
    /// order.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string CategoryPath
    {
        get => GetValue(CategoryPathProperty);
        set => SetValue(CategoryPathProperty, value);
    }

    public string WidthPath
    {
        get => GetValue(WidthPathProperty);
        set => SetValue(WidthPathProperty, value);
    }

    public string SegmentsPath
    {
        get => GetValue(SegmentsPathProperty);
        set => SetValue(SegmentsPathProperty, value);
    }

    public double ColumnGap
    {
        get => GetValue(ColumnGapProperty);
        set => SetValue(ColumnGapProperty, value);
    }

    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    public bool ShowPercentages
    {
        get => GetValue(ShowPercentagesProperty);
        set => SetValue(ShowPercentagesProperty, value);
    }

    /// <summary>
    /// The item type the category, width and segments getters were built for; a different runtime
    /// type triggers a rebind.
    /// </summary>
    private Type? _boundItemType;
    private Func<object, string>? _boundCategoryGetter;
    private Func<object, double>? _boundWidthGetter;
    private Func<object, object>? _boundSegmentsGetter;
    /// <summary>
    /// The segment element type that the Name and Value getters in ReadSegment were built for.
    /// </summary>
    private Type? _boundSegmentItemType;
    private Func<object, string>? _boundSegmentNameGetter;
    private Func<object, double>? _boundSegmentValueGetter;
    /// <summary>
    /// The segment collection type that the typed reader was created for; null reader means the
    /// per-item path is used.
    /// </summary>
    private Type? _boundSegmentsType;
    private ISegmentReader? _boundTypedSegmentAppender;
    /// <summary>
    /// Distinct segment names in first-seen order across all rows; the position of a name is its
    /// brush index. The set beside it rejects duplicates with ordinal comparison.
    /// </summary>
    private readonly List<string> _renderSegmentNames = new();
    private readonly HashSet<string> _renderSegmentNameSet = new(StringComparer.Ordinal);
    private readonly List<MekkoRenderItem> _renderItems = new();
    /// <summary>
    /// One reusable segment list per row position. A render row holds a reference to its list, so
    /// rows stay valid only until the next BuildRenderItems call.
    /// </summary>
    private readonly List<List<MekkoRenderSegment>> _renderSegmentBuffers = new();
    /// <summary>
    /// Name-to-index lookup rebuilt on each render from the ordered names, so brush lookup per
    /// segment avoids a list search.
    /// </summary>
    private readonly Dictionary<string, int> _segmentIndexSnapshot = new(StringComparer.Ordinal);
    private string _boundCategoryOperation = string.Empty;
    private string _boundWidthOperation = string.Empty;
    private string _boundSegmentsOperation = string.Empty;
    private string _boundSegmentNameOperation = string.Empty;
    private string _boundSegmentValueOperation = string.Empty;
    /// <summary>
    /// Names of segments switched off through the legend, compared ordinally; hidden names are
    /// skipped when columns are sized and drawn.
    /// </summary>
    private readonly HashSet<string> _hiddenSegments = new(StringComparer.Ordinal);
    private readonly List<ChartLegendItem> _legendItems = new();
    /// <summary>
    /// Starts dirty so the first legend request builds the list; InvalidateLegendItems sets it
    /// again.
    /// </summary>
    private bool _legendDirty = true;

    protected override IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        return EnsureLegendItems();
    }

    /// <summary>
    /// Returns the cached legend unless marked dirty, otherwise rebuilds one entry per distinct
    /// segment name. Rebuilding enumerates the whole source through GetSegments.
    /// </summary>
    private List<ChartLegendItem> EnsureLegendItems()
    {
        if (!_legendDirty)
        {
            return _legendItems;
        }

        _legendItems.Clear();
        var segments = GetSegments();
        for (var legendIndex = 0; legendIndex < segments.Count; legendIndex++)
        {
            var segmentName = segments[legendIndex];
            // The brush index is the name's position, matching the index Render gets from the
            // snapshot, so marker and column colors agree for the same data. The toggle closure
            // captures the name, not the index.
            _legendItems.Add(new ChartLegendItem
            {
                Text = segmentName,
                Fill = GetSeriesBrush(legendIndex),
                SeriesIndex = legendIndex,
                IsVisible = !_hiddenSegments.Contains(segmentName),
                Source = segmentName,
                ToggleAction = () => ToggleSegment(segmentName)
            });
        }

        _legendDirty = false;
        return _legendItems;
    }

    /// <summary>
    /// Draws in order title, columns, legend; exits early on empty bounds, no source, no rows or no
    /// positive widths. When the plot area is too small only the legend is drawn; when no width is
    /// positive nothing after the title is drawn.
    /// </summary>
    public override void Render(DrawingContext context)
    {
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

        // Hit regions from the previous frame are cleared before any early exit so stale tooltips
        // are not left behind.
        HitRegions.Clear();
        if (ItemsSource == null)
        {
            return;
        }

        var rows = BuildRenderItems();
        if (rows.Count == 0)
        {
            return;
        }

        // Rebuilds the ordered segment names from the freshly built rows so brush indexes reflect
        // the current data.
        PopulateRenderSegments(rows);

        var contentBounds = GetPlotBoundsWithTitleAndLegend(bounds, out var legendBounds);
        // Reserves 40 units below the plot for the category label and the width-percentage line
        // when labels are shown.
        var labelSpace = ShowLabels ? 40.0 : 0.0;
        // Insets the plot by 10 on each side and removes label space from the height. Example:
        // content 400 by 300 with labels gives a plot at +10,+10 sized 380 by 240.
        var plotRect = new Rect(
            contentBounds.X + 10,
            contentBounds.Y + 10,
            Math.Max(0, contentBounds.Width - 20),
            Math.Max(0, contentBounds.Height - labelSpace - 20));

        if (plotRect.Width <= 0 || plotRect.Height <= 0)
        {
            if (legendBounds.Width > 0 && legendBounds.Height > 0)
            {
                DrawLegendContent(context, legendBounds);
            }
            return;
        }

        // Only finite, positive widths count toward the total; other rows still get a loop pass
        // but are skipped because their computed column width is not positive.
        var totalWidth = 0.0;
        for (var i = 0; i < rows.Count; i++)
        {
            var value = rows[i].Width;
            if (double.IsFinite(value) && value > 0)
            {
                totalWidth += value;
            }
        }

        if (totalWidth <= 0)
        {
            return;
        }

        var typeface = CachedTypeface;
        var labelForeground = GetEffectiveLabelForeground();
        _segmentIndexSnapshot.Clear();
        for (var segmentIndex = 0; segmentIndex < _renderSegmentNames.Count; segmentIndex++)
        {
            _segmentIndexSnapshot[_renderSegmentNames[segmentIndex]] = segmentIndex;
        }

        var borderPen = PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter);

        var x = plotRect.Left;
        HitRegions.Clear();
        // Tooltips are registered only once the animation is more than half done and the chart
        // reports itself as interactive.
        var showTooltips = AnimationProgress > 0.5 && IsInteractive();
        // The reveal clip grows left to right with AnimationProgress and is tall enough to include
        // the labels under the plot.
        var clipWidth = plotRect.Width * AnimationProgress;
        using var animClip = context.PushClip(new Rect(plotRect.Left, plotRect.Top, clipWidth, plotRect.Height + labelSpace));
        for (var columnIndex = 0; columnIndex < rows.Count; columnIndex++)
        {
            var row = rows[columnIndex];
            var columnWidthValue = row.Width;
            // Each column gets its share of the plot width minus the gap. Example: widths 30 and
            // 70, plot width 380, gap 2 give columns of 112 and 264, and x advances by 114, so the
            // last column ends at 380.
            var columnWidth = columnWidthValue / totalWidth * plotRect.Width - ColumnGap;
            // A row whose width is zero, negative or not finite is skipped without moving x, so it
            // takes no space.
            if (!double.IsFinite(columnWidth) || columnWidth <= 0)
            {
                continue;
            }

            var segments = row.Segments;
            // The first pass sums visible, finite, positive values, so hiding a segment makes the
            // rest fill the whole column height and their percentages are recomputed among the
            // visible ones.
            var segmentTotal = 0.0;
            for (var i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                if (_hiddenSegments.Contains(segment.Name) || !double.IsFinite(segment.Value) || segment.Value <= 0)
                {
                    continue;
                }

                segmentTotal += segment.Value;
            }

            // A column with no visible value still keeps its horizontal slot but draws nothing.
            if (segmentTotal <= 0)
            {
                x += columnWidth + ColumnGap;
                continue;
            }

            var y = plotRect.Top;
            var rowSegmentIndex = 0;

            for (var segmentRowIndex = 0; segmentRowIndex < segments.Count; segmentRowIndex++)
            {
                var segment = segments[segmentRowIndex];
                if (_hiddenSegments.Contains(segment.Name) || !double.IsFinite(segment.Value) || segment.Value <= 0)
                {
                    continue;
                }

                var segmentValue = segment.Value;
                // Heights are proportional to the visible total. Example: values 1 and 3 in a
                // 240-high plot give heights 60 and 180, labelled 25% and 75%.
                var height = segmentValue / segmentTotal * plotRect.Height;
                // Names missing from the snapshot fall back to their visible position within the
                // column for the brush index.
                var globalIndex = _segmentIndexSnapshot.TryGetValue(segment.Name, out var cachedIndex) ? cachedIndex : -1;
                if (globalIndex < 0)
                {
                    globalIndex = rowSegmentIndex;
                }
                var brush = GetSeriesBrush(globalIndex);
                var segmentRect = new Rect(x, y, columnWidth, height);
                context.DrawRectangle(brush, borderPen, segmentRect);

                if (showTooltips)
                {
                    var tip = row.Category + " - " + segment.Name;
                    // The index stored with the region is the segment's visible position within
                    // this column, not its legend index.
                    HitRegions.Add(new DataPointHitRegion(segmentRect, this, rowSegmentIndex, tip, segment.Value, segment.Name));
                }

                // Percentages are attempted only on segments taller than 15 and columns wider than
                // 30, then drawn only if the text fits with 4 units of width and 2 of height to
                // spare.
                if (ShowPercentages && height > 15 && columnWidth > 30)
                {
                    var pct = (segmentValue / segmentTotal * 100).ToString("F0") + "%";
                    var contrast = GetContrastBrush(brush);
                    var pctFormatted = FormattedTextCache.GetFormattedText(pct, 10, contrast, typeface);
                    if (pctFormatted.Width < columnWidth - 4 && pctFormatted.Height < height - 2)
                    {
                        context.DrawText(pctFormatted, new Point(x + (columnWidth - pctFormatted.Width) / 2, y + (height - pctFormatted.Height) / 2));
                    }
                }

                y += height;
                rowSegmentIndex++;
            }

            // The category label is centered under the column and pinned to the column's left edge
            // when it is wider than the column.
            if (ShowLabels && !string.IsNullOrEmpty(row.Category))
            {
                var formatted = FormattedTextCache.GetFormattedText(row.Category, 10, labelForeground, typeface);
                var labelX = x + (columnWidth - formatted.Width) / 2;
                if (labelX < x)
                {
                    labelX = x;
                }
                context.DrawText(formatted, new Point(labelX, plotRect.Bottom + 5));
            }

            // The second label line shows the row's share of the total width, 13 units below the
            // category line.
            if (ShowLabels)
            {
                var widthText = FormattedTextCache.GetFormattedText((columnWidthValue / totalWidth * 100).ToString("F0") + "%", 9, labelForeground, typeface);
                context.DrawText(widthText, new Point(x + (columnWidth - widthText.Width) / 2, plotRect.Bottom + 18));
            }

            x += columnWidth + ColumnGap;
        }

        if (legendBounds.Width > 0 && legendBounds.Height > 0)
        {
            DrawLegendContent(context, legendBounds);
        }
    }

    /// <summary>
    /// Predicts the legend size by wrapping entries as DrawLegendContent does. Top or bottom
    /// legends are limited to 220 wide, and 20 is kept for padding. Example: limit 200 and items
    /// 56, 76, 96 wide give rows 56+20+76=152 and 96, so the size is 152 by 2*20+10=50.
    /// </summary>
    protected override Size MeasureLegendContent(Size availableSize)
    {
        var legendItems = EnsureLegendItems();
        if (legendItems.Count == 0)
        {
            return default;
        }

        var typeface = CachedTypeface;
        var foreground = GetEffectiveLabelForeground();
        var isHorizontal = LegendPosition == LegendPosition.Top || LegendPosition == LegendPosition.Bottom;
        var maxWidth = isHorizontal
            ? Math.Min(220, availableSize.Width)
            : availableSize.Width;
        var contentMaxWidth = Math.Max(0, maxWidth - 20);
        if (contentMaxWidth <= 0)
        {
            return default;
        }

        var rowWidth = 0.0;
        var rowCount = 1;
        var measuredWidth = 0.0;
        for (var legendItemIndex = 0; legendItemIndex < legendItems.Count; legendItemIndex++)
        {
            var item = legendItems[legendItemIndex];
            var label = item.Text ?? string.Empty;
            var formattedLabel = FormattedTextCache.GetFormattedText(label, 10, foreground, typeface);
            var itemWidth = 16 + formattedLabel.Width;
            var spacing = rowWidth > 0 ? 20.0 : 0.0;

            // An item that does not fit opens a new row; the first item of a row is never wrapped,
            // so one wide item can exceed the limit until the final clamp.
            if (rowWidth > 0 && rowWidth + spacing + itemWidth > contentMaxWidth)
            {
                measuredWidth = Math.Max(measuredWidth, rowWidth);
                rowCount++;
                rowWidth = itemWidth;
                continue;
            }

            rowWidth += itemWidth + spacing;
        }

        measuredWidth = Math.Max(measuredWidth, rowWidth);

        var measuredHeight = rowCount * 20.0 + 10.0;

        return new Size(Math.Min(contentMaxWidth, measuredWidth), measuredHeight);
    }

    /// <summary>
    /// Wraps entries into lines that fit the legend width, centers the block vertically and each
    /// line horizontally, and records a hit region per entry. Each entry is a 12-unit marker, 4
    /// units of space and the label, with 20 between entries and 20 per line.
    /// </summary>
    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        var legendItems = EnsureLegendItems();
        if (legendItems.Count == 0 || legendBounds.Width <= 0 || legendBounds.Height <= 0)
        {
            return;
        }

        var typeface = CachedTypeface;
        var foreground = GetEffectiveLabelForeground();
        var maxLineWidth = Math.Max(0, legendBounds.Width);
        var lines = new List<List<(ChartLegendItem Item, FormattedText Formatted, IBrush Brush, double ItemWidth)>>();
        var line = new List<(ChartLegendItem Item, FormattedText Formatted, IBrush Brush, double ItemWidth)>();
        var lineWidth = 0.0;

        for (var legendItemIndex = 0; legendItemIndex < legendItems.Count; legendItemIndex++)
        {
            var item = legendItems[legendItemIndex];
            var label = item.Text ?? string.Empty;
            var formattedLabel = FormattedTextCache.GetFormattedText(label, 10, foreground, typeface);
            var itemWidth = 16 + formattedLabel.Width;
            var spacing = line.Count > 0 ? 20.0 : 0.0;

            // When a line wraps, the spacing is reset so the moved item starts the new line with
            // no leading gap.
            if (line.Count > 0 && lineWidth + spacing + itemWidth > maxLineWidth)
            {
                lines.Add(line);
                line = new();
                lineWidth = 0.0;
                spacing = 0.0;
            }

            line.Add((item, formattedLabel, item.Fill ?? GetSeriesBrush(legendItemIndex), itemWidth));
            lineWidth += itemWidth + spacing;
        }

        if (line.Count > 0)
        {
            lines.Add(line);
        }

        var rows = lines.Count;
        var totalHeight = rows * 20.0;
        var top = legendBounds.Y + Math.Max(0, (legendBounds.Height - totalHeight) / 2);

        for (var lineIndex = 0; lineIndex < lines.Count; lineIndex++)
        {
            var itemsInLine = lines[lineIndex];
            var lineTotalWidth = itemsInLine.Sum(item => item.ItemWidth) + (itemsInLine.Count - 1) * 20.0;
            var x = legendBounds.X + Math.Max(0, (legendBounds.Width - lineTotalWidth) / 2);
            var y = top + lineIndex * 20.0;

            foreach (var (item, formattedLabel, brush, itemWidth) in itemsInLine)
            {
                var markerRect = new Rect(x, y, 12, 12);
                AddLegendHitRegion(new Rect(x, y, itemWidth, 20), item, item.SeriesIndex);
                var legendBrush = brush;
                var legendText = formattedLabel;
                // Hidden entries are drawn muted: solid markers at half opacity and the label
                // re-formatted with a half-opacity foreground.
                if (!item.IsVisible)
                {
                    if (legendBrush is ISolidColorBrush)
                    {
                        legendBrush = SolidBrushCache.GetBrushWithOpacity(legendBrush, 0.5);
                    }

                    var mutedText = SolidBrushCache.GetBrushOrFallback(foreground, 0.5, Colors.Black);
                    legendText = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 10, mutedText, typeface);
                }

                context.DrawRectangle(legendBrush, null, markerRect);
                context.DrawText(legendText, new Point(x + 12 + 4, y));
                x += itemWidth + 20.0;
            }
        }
    }

    /// <summary>
    /// Centers the title horizontally 5 units from the top in bold 16-point text.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var titleText = FormattedTextCache.GetFormattedText(Title, 16, GetEffectiveLabelForeground(), typeface);
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    /// <summary>
    /// Lazily yields one tuple per non-null item with a new segment list each time, so it can feed
    /// legend building without touching the pooled render buffers. It shares the cached getters
    /// with BuildRenderItems and rebinds whenever the item type changes.
    /// </summary>
    internal IEnumerable<(string Category, double Width, List<(string Name, double Value)> Segments)> EnumerateRenderItems()
    {
        if (ItemsSource == null)
        {
            yield break;
        }

        foreach (var item in ItemsSource)
        {
            if (item == null)
            {
                continue;
            }

            var itemType = item.GetType();
            if (_boundItemType != itemType)
            {
                _boundItemType = itemType;
                _boundCategoryGetter = PropertyAccessor.CreateGetter<string>(itemType, CategoryPath ?? string.Empty);
                _boundWidthGetter = PropertyAccessor.CreateGetter<double>(itemType, WidthPath ?? string.Empty);
                _boundSegmentsGetter = PropertyAccessor.CreateGetter<object>(itemType, SegmentsPath ?? string.Empty);
                _boundCategoryOperation = "reading mekko category from '" + itemType.Name + "'";
                _boundWidthOperation = "reading mekko width from '" + itemType.Name + "'";
                _boundSegmentsOperation = "reading mekko segments from '" + itemType.Name + "'";
            }

            // The cached getter is invoked with a description of the operation and a null default;
            // if no getter was built, the value is read by path. A null category becomes an empty
            // string on yield.
            var category = _boundCategoryGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundCategoryGetter, item, _boundCategoryOperation, null)
                : PropertyAccessor.GetPropertyValue<string>(item, CategoryPath);

            var width = _boundWidthGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundWidthGetter, item, _boundWidthOperation, 0.0)
                : PropertyAccessor.GetPropertyValue<double>(item, WidthPath);

            var segments = _boundSegmentsGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundSegmentsGetter, item, _boundSegmentsOperation, null)
                : PropertyAccessor.GetPropertyValue<object>(item, SegmentsPath);

            var buffer = new List<(string Name, double Value)>();
            // A segments value that is not enumerable leaves the list empty, yet the row is still
            // yielded with its category and width.
            if (segments is IEnumerable enumerable)
            {
                // The typed reader is tried first; when it declines, each non-null element is read
                // through the cached Name and Value getters.
                if (TryPopulateTypedSegments(segments, buffer))
                {
                    yield return (category ?? string.Empty, width, buffer);
                    continue;
                }

                foreach (var segmentItem in enumerable)
                {
                    if (segmentItem == null)
                    {
                        continue;
                    }

                    var (name, value) = ReadSegment(segmentItem);
                    buffer.Add((name, value));
                }
            }

            yield return (category ?? string.Empty, width, buffer);
        }
    }

    /// <summary>
    /// Fills the reused row list from the source with the same binding rules as
    /// EnumerateRenderItems, but writes segments into pooled lists by row position. Null items are
    /// skipped without taking a buffer slot.
    /// </summary>
    private List<MekkoRenderItem> BuildRenderItems()
    {
        _renderItems.Clear();
        if (ItemsSource == null)
        {
            return _renderItems;
        }

        var index = 0;
        foreach (var item in ItemsSource)
        {
            if (item == null)
            {
                continue;
            }

            var itemType = item.GetType();
            if (_boundItemType != itemType)
            {
                _boundItemType = itemType;
                _boundCategoryGetter = PropertyAccessor.CreateGetter<string>(itemType, CategoryPath ?? string.Empty);
                _boundWidthGetter = PropertyAccessor.CreateGetter<double>(itemType, WidthPath ?? string.Empty);
                _boundSegmentsGetter = PropertyAccessor.CreateGetter<object>(itemType, SegmentsPath ?? string.Empty);
                _boundCategoryOperation = "reading mekko category from '" + itemType.Name + "'";
                _boundWidthOperation = "reading mekko width from '" + itemType.Name + "'";
                _boundSegmentsOperation = "reading mekko segments from '" + itemType.Name + "'";
            }

            var category = _boundCategoryGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundCategoryGetter, item, _boundCategoryOperation, null)
                : PropertyAccessor.GetPropertyValue<string>(item, CategoryPath);

            var width = _boundWidthGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundWidthGetter, item, _boundWidthOperation, 0.0)
                : PropertyAccessor.GetPropertyValue<double>(item, WidthPath);

            var segments = _boundSegmentsGetter != null
                ? PropertyAccessor.InvokeOrDefault(_boundSegmentsGetter, item, _boundSegmentsOperation, null)
                : PropertyAccessor.GetPropertyValue<object>(item, SegmentsPath);

            var bufferIndex = index++;
            var buffer = GetRenderSegmentBuffer(bufferIndex);
            buffer.Clear();

            if (segments is IEnumerable renderSegments)
            {
                if (TryPopulateTypedSegments(segments, buffer))
                {
                    _renderItems.Add(new MekkoRenderItem(category ?? string.Empty, width, buffer));
                    continue;
                }

                foreach (var segmentItem in renderSegments)
                {
                    if (segmentItem == null)
                    {
                        continue;
                    }

                    var (name, value) = ReadSegment(segmentItem);
                    buffer.Add(new MekkoRenderSegment(name, value));
                }
            }

            _renderItems.Add(new MekkoRenderItem(category ?? string.Empty, width, buffer));
        }

        return _renderItems;
    }

    /// <summary>
    /// Grows the pool until the index exists, so buffers are allocated once per row position and
    /// reused on later renders.
    /// </summary>
    private List<MekkoRenderSegment> GetRenderSegmentBuffer(int index)
    {
        while (_renderSegmentBuffers.Count <= index)
        {
            _renderSegmentBuffers.Add(new List<MekkoRenderSegment>());
        }
        return _renderSegmentBuffers[index];
    }

    /// <summary>
    /// Picks or reuses a typed reader for the collection's runtime type and lets it append tuples;
    /// false means the caller must read elements one by one.
    /// </summary>
    private bool TryPopulateTypedSegments(object collection, List<(string Name, double Value)> segments)
    {
        var collectionType = collection.GetType();
        if (_boundSegmentsType != collectionType)
        {
            _boundSegmentsType = collectionType;
            _boundTypedSegmentAppender = CreateTypedSegmentAppender(collectionType);
        }

        return _boundTypedSegmentAppender?.TryReadTuples(collection, segments) == true;
    }

    /// <summary>
    /// Same as the tuple overload but appends render segments; both overloads share the cached
    /// collection type and reader.
    /// </summary>
    private bool TryPopulateTypedSegments(object collection, List<MekkoRenderSegment> segments)
    {
        var collectionType = collection.GetType();
        if (_boundSegmentsType != collectionType)
        {
            _boundSegmentsType = collectionType;
            _boundTypedSegmentAppender = CreateTypedSegmentAppender(collectionType);
        }

        return _boundTypedSegmentAppender?.TryReadSegments(collection, segments) == true;
    }

    [UnconditionalSuppressMessage("AOT", "IL3050", Justification = "Typed segment readers are used only when dynamic code is available; AOT falls back to the object data-binding path.")]
    private static ISegmentReader? CreateTypedSegmentAppender(Type collectionType)
    {
        if (!RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        var segmentType = GetEnumerableElementType(collectionType);
        if (segmentType == null)
        {
            return null;
        }

        try
        {
            return (ISegmentReader?)Activator.CreateInstance(typeof(SegmentReader<>).MakeGenericType(segmentType));
        }
        catch (Exception ex)
        {
            PropertyAccessor.ReportWarning("creating mekko segment reader for '" + collectionType.Name + "'", ex);
            return null;
        }
    }

    [UnconditionalSuppressMessage("Trimming", "IL2070", Justification = "Uses reflection on runtime collection interfaces for optional data-binding acceleration; failure falls back to the object path.")]
    private static Type? GetEnumerableElementType(Type valueType)
    {
        if (valueType.IsArray)
        {
            return valueType.GetElementType();
        }

        if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
        {
            return valueType.GetGenericArguments()[0];
        }

        foreach (var interfaceType in valueType.GetInterfaces())
        {
            if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return interfaceType.GetGenericArguments()[0];
            }
        }

        return null;
    }

    /// <summary>
    /// Refreshes the ordered segment names by enumerating the whole source; with no source the list
    /// is emptied.
    /// </summary>
    private List<string> GetSegments()
    {
        if (ItemsSource == null)
        {
            _renderSegmentNames.Clear();
            return _renderSegmentNames;
        }

        PopulateRenderSegments(EnumerateRenderItems());
        return _renderSegmentNames;
    }

    /// <summary>
    /// Rebuilds the ordered distinct names from render rows; the first occurrence of a name fixes
    /// its position and brush index.
    /// </summary>
    private void PopulateRenderSegments(IReadOnlyList<MekkoRenderItem> rows)
    {
        _renderSegmentNames.Clear();
        _renderSegmentNameSet.Clear();

        for (var rowIndex = 0; rowIndex < rows.Count; rowIndex++)
        {
            var segments = rows[rowIndex].Segments;
            for (var segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
            {
                var name = segments[segmentIndex].Name;
                if (_renderSegmentNameSet.Add(name))
                {
                    _renderSegmentNames.Add(name);
                }
            }
        }
    }

    /// <summary>
    /// Same name collection as the row overload, but over lazily enumerated tuples, so it drives
    /// the enumeration of the source.
    /// </summary>
    private void PopulateRenderSegments(IEnumerable<(string Category, double Width, List<(string Name, double Value)> Segments)> items)
    {
        _renderSegmentNames.Clear();
        _renderSegmentNameSet.Clear();

        foreach (var item in items)
        {
            var segments = item.Segments;
            for (var segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
            {
                var name = segments[segmentIndex].Name;
                if (_renderSegmentNameSet.Add(name))
                {
                    _renderSegmentNames.Add(name);
                }
            }
        }
    }

    /// <summary>
    /// Reads a segment through the fixed properties Name and Value, rebuilding the getters only
    /// when the element type changes; a null name becomes empty.
    /// </summary>
    private (string Name, double Value) ReadSegment(object item)
    {
        var itemType = item.GetType();
        if (_boundSegmentItemType != itemType)
        {
            _boundSegmentItemType = itemType;
            _boundSegmentNameGetter = PropertyAccessor.CreateGetter<string>(itemType, "Name");
            _boundSegmentValueGetter = PropertyAccessor.CreateGetter<double>(itemType, "Value");
            _boundSegmentNameOperation = "reading mekko segment name from '" + itemType.Name + "'";
            _boundSegmentValueOperation = "reading mekko segment value from '" + itemType.Name + "'";
        }

        var name = _boundSegmentNameGetter != null
            ? PropertyAccessor.InvokeOrDefault(_boundSegmentNameGetter, item, _boundSegmentNameOperation, null)
            : PropertyAccessor.GetPropertyValue<string>(item, "Name");

        var value = _boundSegmentValueGetter != null
            ? PropertyAccessor.InvokeOrDefault(_boundSegmentValueGetter, item, _boundSegmentValueOperation, 0.0)
            : PropertyAccessor.GetPropertyValue<double>(item, "Value");

        return (name ?? string.Empty, value);
    }

    /// <summary>
    /// Adds the name to the hidden set, or removes it if already present, then rebuilds the legend
    /// and restarts the animation.
    /// </summary>
    private void ToggleSegment(string segmentName)
    {
        if (!_hiddenSegments.Add(segmentName))
        {
            _hiddenSegments.Remove(segmentName);
        }

        InvalidateLegendItems();
        ReplayAnimation();
    }

    /// <summary>
    /// Keeps the base invalidation and also marks the local legend cache so the next request
    /// rebuilds it.
    /// </summary>
    protected override void InvalidateLegendItems()
    {
        base.InvalidateLegendItems();
        _legendDirty = true;
    }

    /// <summary>
    /// One column to draw: its category text, raw width and a reference to a pooled segment list.
    /// </summary>
    private readonly record struct MekkoRenderItem(string Category, double Width, List<MekkoRenderSegment> Segments);

    private readonly record struct MekkoRenderSegment(string Name, double Value);

    /// <summary>
    /// Appends segments from a collection whose element type is known; returning false before
    /// adding anything tells the caller to fall back to per-element reads.
    /// </summary>
    private interface ISegmentReader
    {
        bool TryReadTuples(object collection, List<(string Name, double Value)> destination);
        bool TryReadSegments(object collection, List<MekkoRenderSegment> destination);
    }

    /// <summary>
    /// Typed reader for one segment type; the compiled Name and Value getters are static, so they
    /// are built once per segment type and shared by every chart.
    /// </summary>
    private sealed class SegmentReader<TSegment> : ISegmentReader
    {
        private static readonly Func<TSegment, string?> NameGetter = PropertyAccessor.CompileStringGetter<TSegment>("Name");
        private static readonly Func<TSegment, double> ValueGetter = PropertyAccessor.CompileDoubleGetter<TSegment>("Value");

        /// <summary>
        /// Declines when either getter is missing or the collection is not an IEnumerable of the
        /// segment type; otherwise appends every non-null element and reports success.
        /// </summary>
        public bool TryReadTuples(object collection, List<(string Name, double Value)> destination)
        {
            if (NameGetter == null || ValueGetter == null || collection is not IEnumerable<TSegment> segments)
            {
                return false;
            }

            foreach (var segment in segments)
            {
                if (segment == null)
                {
                    continue;
                }

                destination.Add((NameGetter(segment) ?? string.Empty, ValueGetter(segment)));
            }

            return true;
        }

        /// <summary>
        /// Same checks and loop as TryReadTuples, producing render segments for the pooled buffers.
        /// </summary>
        public bool TryReadSegments(object collection, List<MekkoRenderSegment> destination)
        {
            if (NameGetter == null || ValueGetter == null || collection is not IEnumerable<TSegment> typedSegments)
            {
                return false;
            }

            foreach (var segment in typedSegments)
            {
                if (segment == null)
                {
                    continue;
                }

                destination.Add(new MekkoRenderSegment(NameGetter(segment) ?? string.Empty, ValueGetter(segment)));
            }

            return true;
        }
    }

}
