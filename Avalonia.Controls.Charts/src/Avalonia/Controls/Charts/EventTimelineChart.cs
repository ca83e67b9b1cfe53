/*
 * Draws data items as dated events on one axis, either placed horizontally in proportion to their
 * dates or stacked vertically at equal spacing. A change to the source collection or to any path
 * property marks a cached snapshot stale and drops the per-type accessor delegates. The next
 * Render rebuilds that snapshot by reading date, label, description and color from each element,
 * dropping elements with no usable date and sorting the rest by date. Render then draws markers,
 * connectors and text, and records hit regions for tooltips while the chart is interactive. Color
 * strings are parsed once and memoised in a size-limited dictionary.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Layout;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A timeline chart for displaying events along a time axis
/// </summary>
public class EventTimelineChart : GridLineChartBase
{
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<EventTimelineChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> DatePathProperty =
        AvaloniaProperty.Register<EventTimelineChart, string?>(nameof(DatePath));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<EventTimelineChart, string?>(nameof(LabelPath));

    public static readonly StyledProperty<string?> DescriptionPathProperty =
        AvaloniaProperty.Register<EventTimelineChart, string?>(nameof(DescriptionPath));

    public static readonly StyledProperty<string?> BrushPathProperty =
        AvaloniaProperty.Register<EventTimelineChart, string?>(nameof(BrushPath));

    public static readonly StyledProperty<double> MarkerSizeProperty =
        AvaloniaProperty.Register<EventTimelineChart, double>(nameof(MarkerSize), 12);

    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<EventTimelineChart, double>(nameof(StrokeThickness), 2);

    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<EventTimelineChart, Orientation>(nameof(Orientation), Orientation.Horizontal);

    /// <summary>
    /// Immutable per-element snapshot; Color keeps the raw string read through BrushPath and is
    /// only turned into a Color by ParseColor at draw time.
    /// </summary>
    private sealed record TimelineItemData(DateTime Date, string? Label, string? Description, string? Color);

    /// <summary>
    /// Starts true so the first Render that has a source builds the snapshot;
    /// OnMappingPropertyChanged is what sets it back to true.
    /// </summary>
    private bool _isStale = true;
    private readonly List<TimelineItemData> _items = new();
    private Dictionary<string, Color> _parsedColors = new Dictionary<string, Color>();
    private const int MaxParsedColorCacheSize = 200;
    /// <summary>
    /// Earliest and latest dates of the sorted snapshot, or default when it is empty; the
    /// horizontal layout maps dates linearly between them.
    /// </summary>
    private DateTime _minDate;
    private DateTime _maxDate;

    static EventTimelineChart()
    {
        // Every listed property triggers a redraw, but only the source and the four path
        // properties also get the handlers below that rebuild the snapshot; MarkerSize,
        // StrokeThickness and Orientation only change how the existing snapshot is drawn.
        AffectsRender<EventTimelineChart>(
            ItemsSourceProperty,
            DatePathProperty,
            LabelPathProperty,
            DescriptionPathProperty,
            BrushPathProperty,
            MarkerSizeProperty,
            StrokeThicknessProperty,
            OrientationProperty);

        // A new ItemsSource also needs its collection-changed subscription moved, so it has its
        // own handler rather than the plain mapping one.
        ItemsSourceProperty.Changed.AddClassHandler<EventTimelineChart>((x, e) => x.OnItemsSourceChanged(e));

        DatePathProperty.Changed.AddClassHandler<EventTimelineChart>((x, _) => x.OnMappingPropertyChanged());

        LabelPathProperty.Changed.AddClassHandler<EventTimelineChart>((x, _) => x.OnMappingPropertyChanged());

        DescriptionPathProperty.Changed.AddClassHandler<EventTimelineChart>((x, _) => x.OnMappingPropertyChanged());

        BrushPathProperty.Changed.AddClassHandler<EventTimelineChart>((x, _) => x.OnMappingPropertyChanged());
    }

    /// <inheritdoc />
    protected override Avalonia.Automation.Peers.AutomationPeer? OnCreateAutomationPeer()
    {
        return new EventTimelineChartAutomationPeer(this);
    }

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? DatePath
    {
        get => GetValue(DatePathProperty);
        set => SetValue(DatePathProperty, value);
    }

    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    public string? DescriptionPath
    {
        get => GetValue(DescriptionPathProperty);
        set => SetValue(DescriptionPathProperty, value);
    }

    public string? BrushPath
    {
        get => GetValue(BrushPathProperty);
        set => SetValue(BrushPathProperty, value);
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

    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    // Cached reflection/accessor delegates — rebuilt inside EnumerateItems when element type changes.
    // Eliminates per-element PropertyInfo.GetValue boxing and reflection overhead.
    private Type? _cachedItemType;
    private Func<object, DateTime>? _cachedDateAccessor;
    private Func<object, string>? _cachedLabelAccessor;
    private Func<object, string>? _cachedDescriptionAccessor;
    private Func<object, string>? _cachedBrushAccessor;

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = Bounds;
        var rect = new Rect(bounds.Size);

        if (rect.Width <= 0 || rect.Height <= 0)
            return;

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, rect);
        }

        // Cleared before the null-source return so regions from a previous source are not left
        // behind when nothing is drawn.
        HitRegions.Clear();

        if (ItemsSource == null)
            return;

        // Does nothing unless the snapshot is stale, so repeated renders such as animation frames
        // reuse the sorted items.
        UpdateItems();

        if (_items.Count == 0)
            return;

        var titleHeight = MeasureTitleHeight();
        var padding = 20;
        var typeface = CachedTypeface;
        var labelBrush = GetEffectiveLabelForeground();

        HitRegions.Clear();

        if (Orientation == Orientation.Horizontal)
        {
            // Horizontal timeline
            var marginX = 60;
            // Leaves 60 px on each side and 50 px above and below; with a width of 400 the axis
            // runs from x = 60 to x = 340, giving a width of 280.
            var timelineRect = new Rect(marginX, titleHeight + 50,
                rect.Width - 2 * marginX, rect.Height - titleHeight - 100);

            var timelineY = timelineRect.Top + timelineRect.Height / 2;

            // Draw main timeline axis
            var axisPen = PenCache.GetPen(GetEffectiveGridLineBrush(), StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            context.DrawLine(axisPen, new Point(timelineRect.Left, timelineY), new Point(timelineRect.Right, timelineY));

            // Calculate time range
            var dateRange = _maxDate - _minDate;
            var totalDays = dateRange.TotalDays;
            // When every event has the same date the range is zero; forcing 1 day puts them all at
            // the left end of the axis.
            if (totalDays == 0) totalDays = 1; // Avoid division by zero

            // Draw events along the timeline (with staggered entrance: each event's stem and
            // marker grow in using a phased progress)
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];

                // Example: a range from Jan 1 to Jan 11 is 10 days, so an event on Jan 6 lands at
                // 5 / 10 * 280 = 140, giving x = 200 with Left = 60.
                var x = timelineRect.Left + (item.Date - _minDate).TotalDays / totalDays * timelineRect.Width;
                // Even indices go above the axis and odd ones below, so neighbouring events
                // alternate sides.
                var isEven = i % 2 == 0;

                IBrush brush = string.IsNullOrEmpty(item.Color)
                    ? GetSeriesBrush(i)
                    : SolidBrushCache.GetSolidBrush(ParseColor(item.Color), 1.0);

                var markerColor = SolidBrushCache.GetEffectiveColor(brush, Colors.Blue);

                // Phased entrance: each event covers a sliding 50% window of the animation
                // so later events start animating while earlier ones are still settling.
                double phase0 = (double)i / _items.Count * 0.5;
                // With 4 items phase0 is 0, 0.125, 0.25 and 0.375; at AnimationProgress 0.5 the
                // last item has (0.5 - 0.375) / 0.625 = 0.2, and every item reaches 1 when
                // AnimationProgress reaches 1.
                double localProgress = Math.Clamp((AnimationProgress - phase0) / (1.0 - phase0), 0, 1);

                // Skipping here also skips the hit region, so events that have not started
                // appearing cannot be hovered.
                if (localProgress < 0.01)
                    continue;

                var connectorPen = PenCache.GetPen(SolidBrushCache.GetSolidBrush(markerColor, 1.0), 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);

                // Draw connector line from timeline to marker (grows from the axis outward)
                var markerOffset = 30 * localProgress;
                // The stem grows from 0 to 30 px with the local progress, upward for even indices
                // and downward for odd ones.
                var markerY = isEven ? timelineY - markerOffset : timelineY + markerOffset;
                context.DrawLine(connectorPen, new Point(x, timelineY), new Point(x, markerY));

                // Draw marker on the axis (scales up from 0)
                var markerSize = MarkerSize * localProgress;
                context.DrawEllipse(
                    SolidBrushCache.GetSolidBrush(markerColor, 1.0),
                    PenCache.GetPen(Brushes.White, 2, null, PenLineCap.Flat, PenLineJoin.Miter),
                    new Point(x, timelineY),
                    markerSize / 2,
                    markerSize / 2);

                // Hit region — full marker bounds so tooltip shows from first frame
                var markerHitSize = Math.Max(MarkerSize, 20);
                // Sized from MarkerSize rather than the animated size and kept at least 20 px,
                // centred on the marker's point on the axis.
                var markerHitBounds = new Rect(x - markerHitSize / 2, timelineY - markerHitSize / 2, markerHitSize, markerHitSize);
                // Tooltip text is the label, or the short date when there is no label.
                if (IsInteractive())
                    HitRegions.Add(new DataPointHitRegion(markerHitBounds, null, i, item.Label ?? item.Date.ToString("MMM d"), 0, item, null));

                // Labels appear once the marker is mostly visible
                if (localProgress > 0.6)
                {
                    // Text is anchored at the full 30 px offset, not the animated one, so labels
                    // do not slide while the stem grows.
                    var labelY = isEven ? timelineY - 30 : timelineY + 30;

                    // Date above/below the event — clamped horizontally inside the chart.
                    var dateText = FormattedTextCache.GetFormattedText(item.Date.ToString("MMM d"), 9,
                        labelBrush, typeface);
                    var dateX = PropertyAccessor.ClampToRange(x - dateText.Width / 2, 2, rect.Width - dateText.Width - 2);
                    context.DrawText(dateText, new Point(dateX, isEven ? labelY - dateText.Height - 2 : labelY + 2));

                    if (!string.IsNullOrEmpty(item.Label))
                    {
                        var semiBoldTypeface = CachedSemiBoldTypeface;
                        var labelText = FormattedTextCache.GetFormattedText(item.Label, 11, SolidBrushCache.GetSolidBrush(markerColor, 1.0), semiBoldTypeface);
                        var labelX = PropertyAccessor.ClampToRange(x - labelText.Width / 2, 2, rect.Width - labelText.Width - 2);
                        // The label is stacked beyond the date text with a 4 px gap: above it for
                        // even events and below it for odd ones.
                        context.DrawText(labelText, new Point(labelX,
                            isEven ? labelY - dateText.Height - labelText.Height - 4 : labelY + dateText.Height + 4));
                    }
                }
            }
        }
        else
        {
            // Vertical timeline
            var timelineRect = new Rect(padding + 80, titleHeight + 20,
                rect.Width - 2 * padding - 80, rect.Height - titleHeight - 40);

            // The axis sits at padding + 80 = 100 px from the left, leaving the column between
            // padding and the axis for the date text.
            var timelineX = timelineRect.Left;

            // Draw main timeline axis
            var axisPen = PenCache.GetPen(GetEffectiveGridLineBrush(), StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            context.DrawLine(axisPen, new Point(timelineX, timelineRect.Top), new Point(timelineX, timelineRect.Bottom));

            // Vertical placement ignores the actual dates: each item gets an equal slice and sits
            // at its centre, so a 300 px height with 3 items puts them at Top + 50, 150 and 250.
            var spacing = timelineRect.Height / _items.Count;

            // Draw events along the timeline
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];

                var y = timelineRect.Top + (i + 0.5) * spacing;

                IBrush brush = string.IsNullOrEmpty(item.Color)
                    ? GetSeriesBrush(i)
                    : SolidBrushCache.GetSolidBrush(ParseColor(item.Color), 1.0);

                // Unlike the horizontal branch this keeps the brush itself rather than extracting
                // a Color.
                var markerColor = brush;

                context.DrawEllipse(
                    markerColor,
                    PenCache.GetPen(Brushes.White, 2, null, PenLineCap.Flat, PenLineJoin.Miter),
                    new Point(timelineX, y),
                    MarkerSize / 2,
                    MarkerSize / 2);

                // Boost the hit bounds to a minimum of 20×20 so small markers are still
                // reliably hittable.
                var regionHitSize = Math.Max(MarkerSize, 20);
                var hitBounds = new Rect(
                    timelineX - regionHitSize / 2,
                    y - regionHitSize / 2,
                    regionHitSize,
                    regionHitSize);
                if (IsInteractive())
                    HitRegions.Add(new DataPointHitRegion(hitBounds, null, i, item.Label ?? item.Date.ToString("MMM d"), 0, item, null));

                // Draw horizontal line extending right from marker (solid stroke)
                IBrush lineBrush = markerColor is ISolidColorBrush
                    ? SolidBrushCache.GetBrushWithOpacity(markerColor, 1.0)
                    : SolidBrushCache.GetSolidBrush(Colors.Blue, 1.0);
                // A short tick from the marker's right edge to 20 px right of the axis; brushes
                // that are not solid colors draw the tick in blue.
                context.DrawLine(
                    PenCache.GetPen(lineBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter),
                    new Point(timelineX + MarkerSize / 2, y),
                    new Point(timelineX + 20, y));

                // Draw date (left side)
                var dateText = FormattedTextCache.GetFormattedText(item.Date.ToString("MMM d, yyyy"), 10, labelBrush, typeface);
                context.DrawText(dateText, new Point(padding, y - dateText.Height / 2));

                // Draw label
                if (!string.IsNullOrEmpty(item.Label))
                {
                    var semiBoldTypeface = CachedSemiBoldTypeface;
                    var labelText = FormattedTextCache.GetFormattedText(item.Label, 12, GetEffectiveLabelForeground(), semiBoldTypeface);
                    // Label and description share the column 25 px right of the axis; the label is
                    // centred on the row and the description starts 8 px below its centre.
                    context.DrawText(labelText, new Point(timelineX + 25, y - labelText.Height / 2));
                }

                // Draw description
                if (!string.IsNullOrEmpty(item.Description))
                {
                    var descText = FormattedTextCache.GetFormattedText(item.Description, 10, labelBrush, typeface);
                    context.DrawText(descText, new Point(timelineX + 25, y + 8));
                }
            }
        }
    }

    /// <summary>
    /// Moves the collection-changed handler from the old collection to the new one so edits to the
    /// new source rebuild the snapshot.
    /// </summary>
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        OnMappingPropertyChanged();
    }

    /// <summary>
    /// Subscribes to the current source with null as the old value, then forces a rebuild and
    /// redraw.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        OnMappingPropertyChanged();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes from the current source before the base class finishes detaching.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        => OnMappingPropertyChanged();

    /// <summary>
    /// Clearing the accessors forces EnumerateItems to rebuild them against the current paths;
    /// ReplayAnimation restarts the entrance so each data change animates in again.
    /// </summary>
    private void OnMappingPropertyChanged()
    {
        _isStale = true;
        _cachedItemType = null;
        _cachedDateAccessor = null;
        _cachedLabelAccessor = null;
        _cachedDescriptionAccessor = null;
        _cachedBrushAccessor = null;
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Rebuilds the per-element rendering cache: one immutable <see cref="TimelineItemData"/>
    /// snapshot per source element, sorted by date, plus the resulting date range.
    /// </summary>
    private void UpdateItems()
    {
        if (!_isStale)
            return;

        _items.Clear();
        // OrderBy is a stable sort, so events with equal dates keep their source order; the first
        // and last entries then give the date range.
        _items.AddRange(EnumerateItems().OrderBy(i => i.Date));

        if (_items.Count > 0)
        {
            _minDate = _items[0].Date;
            _maxDate = _items[_items.Count - 1].Date;
        }
        else
        {
            _minDate = default;
            _maxDate = default;
        }

        _isStale = false;
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var title = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), typeface);
        // Centred horizontally, 5 px from the top, bold at size 16.
        context.DrawText(title, new Point((bounds.Width - title.Width) / 2, 5));
    }


    private Color ParseColor(string color)
    {
        if (!_parsedColors.TryGetValue(color, out var parsed))
        {
            // The whole dictionary is emptied instead of evicting single entries; it holds at most
            // 201 entries, since a new string arriving at 201 clears it before being added.
            if (_parsedColors.Count > MaxParsedColorCacheSize)
                _parsedColors.Clear();
            // An unrecognised string falls back to blue, so Render never fails on it.
            _parsedColors[color] = parsed = Color.TryParse(color, out var c) ? c : Colors.Blue;
        }

        return parsed;
    }

    /// <summary>
    /// Lazily yields one snapshot per non-null element. Accessors are rebuilt whenever an element's
    /// type differs from the previous element's, with null paths passed as empty strings. When the
    /// date accessor is null the date is looked up by path for each element; the label, description
    /// and color work the same way with their own paths. Only the date read goes through
    /// InvokeOrDefault, which falls back to default; the other three accessors are called directly.
    /// </summary>
    private IEnumerable<TimelineItemData> EnumerateItems()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            if (item == null)
                continue;

            var itemType = item.GetType();
            if (_cachedItemType != itemType)
            {
                _cachedItemType = itemType;
                _cachedDateAccessor = PropertyAccessor.CreateGetter<DateTime>(itemType, DatePath ?? string.Empty);
                _cachedLabelAccessor = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
                _cachedDescriptionAccessor = PropertyAccessor.CreateGetter<string>(itemType, DescriptionPath ?? string.Empty);
                _cachedBrushAccessor = PropertyAccessor.CreateGetter<string>(itemType, BrushPath ?? string.Empty);
            }

            DateTime dateTime;
            if (_cachedDateAccessor != null)
            {
                dateTime = PropertyAccessor.InvokeOrDefault<DateTime>(_cachedDateAccessor, item, $"reading event timeline date from '{itemType.Name}'", default);
            }
            else
            {
                dateTime = PropertyAccessor.GetPropertyValue<DateTime>(item, DatePath);
            }

            var label = _cachedLabelAccessor is not null ? _cachedLabelAccessor(item) : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
            var description = _cachedDescriptionAccessor is not null ? _cachedDescriptionAccessor(item) : PropertyAccessor.GetPropertyValue<string>(item, DescriptionPath);
            var color = _cachedBrushAccessor is not null ? _cachedBrushAccessor(item) : PropertyAccessor.GetPropertyValue<string>(item, BrushPath);

            // A default DateTime means the date could not be read, so the element is dropped even
            // when it has a label or description.
            if (dateTime == default)
                continue;

            yield return new TimelineItemData(dateTime, label, description, color);
        }
    }
}
