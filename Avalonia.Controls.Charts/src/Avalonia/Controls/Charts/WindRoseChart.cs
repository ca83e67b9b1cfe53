/*
 * Draws a wind rose: each item from ItemsSource supplies a direction, a speed category and a
 * value. Items with a finite positive value are grouped by direction into equal-angle sectors, and
 * their values are stacked outward from the centre in speed order. Render reads all items again on
 * every pass. The legend list of speed categories is cached and rebuilt only after
 * InvalidateLegendItems marks it dirty. _hiddenSeries is shared by both paths: Render leaves
 * hidden speeds out of the sector totals, and the legend dims their entries. Collection-change
 * notifications from the source mark the legend dirty, replay the animation and repaint.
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
/// Represents a wind rose chart with directional speed distribution.
/// </summary>
public class WindRoseChart : ChartBase
{
    /// <summary>
    /// Speed categories switched off through the legend; Render leaves them out of sector stacks
    /// and totals, and EnsureLegendItems marks their entries not visible.
    /// </summary>
    private readonly HashSet<string> _hiddenSeries = new(StringComparer.Ordinal);
    /// <summary>
    /// Cached legend entries, cleared and refilled in place by EnsureLegendItems so the same list
    /// instance is returned each time.
    /// </summary>
    private readonly List<ChartLegendItem> _legendItems = new();
    /// <summary>
    /// Starts dirty so the first legend query builds the item list; InvalidateLegendItems sets it
    /// again whenever the source, SpeedPath or ValuePath changes.
    /// </summary>
    private bool _legendItemsDirty = true;

    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<WindRoseChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="DirectionPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> DirectionPathProperty =
        AvaloniaProperty.Register<WindRoseChart, string?>(nameof(DirectionPath));

    /// <summary>
    /// Defines the <see cref="SpeedPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> SpeedPathProperty =
        AvaloniaProperty.Register<WindRoseChart, string?>(nameof(SpeedPath));

    /// <summary>
    /// Defines the <see cref="ValuePath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<WindRoseChart, string?>(nameof(ValuePath));

    /// <summary>
    /// Defines the <see cref="StartAngle"/> property.
    /// </summary>
    public static readonly StyledProperty<double> StartAngleProperty =
        AvaloniaProperty.Register<WindRoseChart, double>(nameof(StartAngle), -90);

    /// <summary>
    /// Changing any data or path property repaints the chart, but only ItemsSource, SpeedPath and
    /// ValuePath changes rebuild the cached legend items.
    /// </summary>
    static WindRoseChart()
    {
        AffectsRender<WindRoseChart>(
            ItemsSourceProperty,
            DirectionPathProperty,
            ValuePathProperty,
            SpeedPathProperty,
            StartAngleProperty);

        ItemsSourceProperty.Changed.AddClassHandler<WindRoseChart>(
            (x, e) => x.HandleItemsSourceChanged(e));

        SpeedPathProperty.Changed.AddClassHandler<WindRoseChart>(
            (x, _) => x.InvalidateLegendItems());

        ValuePathProperty.Changed.AddClassHandler<WindRoseChart>(
            (x, _) => x.InvalidateLegendItems());
    }

    /// <summary>
    /// Gets or sets the data source.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the wind direction.
    /// </summary>
    public string? DirectionPath
    {
        get => GetValue(DirectionPathProperty);
        set => SetValue(DirectionPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the wind speed category.
    /// </summary>
    public string? SpeedPath
    {
        get => GetValue(SpeedPathProperty);
        set => SetValue(SpeedPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the value represented by each wind rose segment.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the starting angle in degrees, where -90 places the first direction at the top.
    /// </summary>
    public double StartAngle
    {
        get => GetValue(StartAngleProperty);
        set => SetValue(StartAngleProperty, value);
    }

    /// <inheritdoc/>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new WindRoseChartAutomationPeer(this);
    }

    private void HandleItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        InvalidateLegendItems();
        // Passes the old and new sources, with the handler, to the base subscription helper, so
        // later collection edits reach OnSourceCollectionChanged.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnSourceCollectionChanged);
        ReplayAnimation();
    }

    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateLegendItems();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Passes null as the old source, so only the current ItemsSource is handed to the helper
        // when live subscriptions are attached again.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnSourceCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // The current source is released before the base detach runs, mirroring the attach order
        // in reverse.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <inheritdoc/>
    public override void ReplayAnimation()
    {
        base.ReplayAnimation();
    }

    /// <inheritdoc/>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Works in local coordinates from the control size; a zero-sized control draws nothing,
        // not even the title.
        var b = new Rect(Bounds.Size);
        if (b.Width <= 0 || b.Height <= 0)
            return;

        DrawTitle(context, b);

        // The title is still drawn when there is no source.
        if (ItemsSource == null) return;

        // Returns the plot area left after the title and legend are placed, and outputs the
        // rectangle reserved for the legend.
        var n = GetPlotBoundsWithTitleAndLegend(b, out var legend);

        var directions = new List<WindRoseSector>();
        var dictionary = new Dictionary<string, int>(StringComparer.Ordinal);
        // Items with a null direction all share one sector, created the first time one is seen.
        int? nullDirectionIndex = null;

        var speeds = new HashSet<string>();
        var maxTotal = 0.0;

        foreach (var item in ItemsSource)
        {
            var dir = PropertyAccessor.GetPropertyValue<string>(item, DirectionPath);
            var speed = PropertyAccessor.GetPropertyValue<string>(item, SpeedPath);
            var val = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

            // Skipped items add nothing, so a direction whose values are all zero, negative or
            // non-finite gets no sector and no label.
            if (!double.IsFinite(val) || val <= 0) continue;

            // The speed is recorded before the hidden check, so hidden categories keep their
            // colour slot and indices stay aligned with the legend, which also lists hidden
            // categories.
            speeds.Add(speed!);

            int index;
            if (dir == null)
            {
                if (nullDirectionIndex == null)
                {
                    nullDirectionIndex = directions.Count;
                    directions.Add(new WindRoseSector(null));
                }
                index = nullDirectionIndex.Value;
            }
            else if (!dictionary.TryGetValue(dir, out index))
            {
                // Sectors take the order in which their directions are first met in the source,
                // and that order fixes their angular position.
                index = directions.Count;
                dictionary[dir] = index;
                directions.Add(new WindRoseSector(dir));
            }

            var d = directions[index];
            if (speed == null || !_hiddenSeries.Contains(speed))
            {
                d.Samples.Add(new WindRoseSample(dir, speed, val));
                d.Total += val;
            }
            
            // maxTotal becomes the largest visible total over all sectors; each segment's length
            // is scaled against it, so the longest stack reaches radius r.
            if (d.Total > maxTotal) maxTotal = d.Total;
        }

        if (directions.Count == 0) return;
        // If every sample is hidden, all totals stay 0; using 1 avoids a division by zero, and
        // each sector then draws only its label.
        if (maxTotal == 0) maxTotal = 1;

        var center = new Point(n.Left + n.Width / 2, n.Top + n.Height / 2);
        // Keeps 40 units of margin inside the plot area so the direction labels, placed at r + 20,
        // fit.
        var r = Math.Min(n.Width, n.Height) / 2 - 40;
        // For example, 8 directions give 45° sectors; with StartAngle -90 the first spans -90° to
        // -45° and its label sits at -67.5°. Angles grow clockwise on screen because Y points
        // down.
        var angleStep = 360.0 / directions.Count;
        var angle = StartAngle;
        var typeface = CachedTypeface;
        var foreground = GetEffectiveLabelForeground();

        // Speeds are ordered the same way as the legend, so the index used for colours matches the
        // legend entries. A null speed takes the index after all named speeds, so it shifts none.
        var sortedSpeeds = speeds.OrderBy(x => x).ToList();
        var speedIndexMap = new Dictionary<string, int>(sortedSpeeds.Count);
        int? nullSpeedIndex = null;
        // OrderBy places null before any string, so a null speed is usually at i = 0. Named speeds
        // after it take i - 1 so they stay 0-based. Example: [null, "calm", "gale"] maps calm→0
        // and gale→1, and then null→2.
        for (var i = 0; i < sortedSpeeds.Count; i++)
        {
            var speed = sortedSpeeds[i];
            if (speed == null)
                nullSpeedIndex = i;
            else
                speedIndexMap[speed] = nullSpeedIndex == null ? i : i - 1;
        }
        if (nullSpeedIndex != null) nullSpeedIndex = speedIndexMap.Count;
        int GetSpeedIndex(string? speed) =>
            speed == null ? (nullSpeedIndex ?? 0) : (speedIndexMap.TryGetValue(speed, out var idx) ? idx : 0);

        foreach (var d in directions)
        {
            var currentR = 0.0;
            
            var sortedSegments = d.Samples;
            // Sorts the sector's samples in place by colour index, so the innermost ring is the
            // first legend category.
            sortedSegments.Sort((a, b) => GetSpeedIndex(a.Speed).CompareTo(GetSpeedIndex(b.Speed)));

            foreach (var seg in sortedSegments)
            {
                // Length is proportional to the value against the longest stack, e.g. value 5,
                // maxTotal 20 and r 100 give 25, then scaled by AnimationProgress.
                var barLen = (seg.Value / maxTotal) * r;
                barLen *= AnimationProgress;

                // Uses the same index as the legend's SeriesIndex, so segment colours match the
                // legend markers.
                var brush = GetSeriesBrush(GetSpeedIndex(seg.Speed));
                DrawSector(context, center, currentR, currentR + barLen, angle, angleStep, brush);
                
                currentR += barLen;
            }

            var labelRadius = r + 20;
            var midAngle = (angle + angleStep / 2) * Math.PI / 180;
            // The shared null-direction sector is labelled "?".
            var text = FormattedTextCache.GetFormattedText(d.Direction ?? "?", 11, foreground, typeface);
            
            var pos = new Point(
                center.X + labelRadius * Math.Cos(midAngle) - text.Width / 2,
                center.Y + labelRadius * Math.Sin(midAngle) - text.Height / 2);
                
            context.DrawText(text, pos);

            // Advances one full step even when the sector drew no segments, so every direction
            // keeps its slot.
            angle += angleStep;
        }

        if (legend.Width > 0 && legend.Height > 0)
            DrawLegendContent(context, legend);
    }

    #region Legend infrastructure

    /// <inheritdoc/>
    protected override IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        return EnsureLegendItems();
    }

    private List<ChartLegendItem> EnsureLegendItems()
    {
        // Returns the cached list until InvalidateLegendItems sets the flag again.
        if (!_legendItemsDirty)
            return _legendItems;

        _legendItems.Clear();

        if (ItemsSource == null)
        {
            _legendItemsDirty = false;
            return _legendItems;
        }

        // Collects each distinct non-null speed among items Render would also draw. A null speed
        // gets no entry, although Render still colours it with the index after the last named
        // speed.
        var speedSet = new HashSet<string>(StringComparer.Ordinal);
        foreach (var item in ItemsSource)
        {
            var val = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            if (!double.IsFinite(val) || val <= 0) continue;

            var speed = PropertyAccessor.GetPropertyValue<string>(item, SpeedPath);
            if (speed != null)
                speedSet.Add(speed);
        }

        // Sorted with the same OrderBy as Render, so the position here equals Render's colour
        // index for that speed.
        var sorted = speedSet.OrderBy(x => x).ToList();

        for (var index = 0; index < sorted.Count; index++)
        {
            var speedCategory = sorted[index];
            _legendItems.Add(new ChartLegendItem
            {
                Text = speedCategory,
                Fill = GetSeriesBrush(index),
                Stroke = Brushes.Transparent,
                MarkerShape = LegendMarkerShape.Rectangle,
                SeriesIndex = index,
                IsVisible = !_hiddenSeries.Contains(speedCategory),
                ToggleAction = () => ToggleSeriesVisibility(speedCategory)
            });
        }

        _legendItemsDirty = false;
        return _legendItems;
    }

    /// <inheritdoc/>
    protected override Size MeasureLegendContent(Size availableSize)
    {
        var legendItems = EnsureLegendItems();
        if (legendItems.Count == 0)
            return new Size(0, 0);

        // Legend typefaces and foregrounds are resolved once at the chart level
        // rather than per-item lookup.
        var typeface = CachedTypeface;
        var foreground = GetEffectiveLabelForeground();

        // A legend above or below the plot is capped at 220 wide; at the sides it may use the
        // whole available width. 40 is then taken off for padding.
        var maxAvailableWidth = LegendPosition == LegendPosition.Top || LegendPosition == LegendPosition.Bottom
            ? Math.Min(220, availableSize.Width)
            : availableSize.Width;
        var rowWidth = Math.Max(0, maxAvailableWidth - 40);

        if (rowWidth <= 0)
            return new Size(0, 0);

        var currentRowWidth = 0.0;
        var widestRowWidth = 0.0;
        var lineCount = 1;

        foreach (var item in legendItems)
        {
            var itemText = FormattedTextCache.GetFormattedText(
                item.Text ?? string.Empty,
                11,
                foreground,
                typeface);
            // 12 for the marker, 4 of spacing, then the label text.
            var itemWidth = 16 + itemText.Width;
            var gap = currentRowWidth > 0 ? 20 : 0;

            // Wraps when the next item plus its 20 gap would overflow. Example: rowWidth 180 and
            // item widths 60, 70, 80 give rows of 150 and 80, so the result is 150 wide and 2 × 20
            // + 10 = 50 high.
            if (currentRowWidth > 0 && currentRowWidth + gap + itemWidth > rowWidth)
            {
                widestRowWidth = Math.Max(widestRowWidth, currentRowWidth);
                lineCount++;
                // A new row starts without a gap. An item wider than rowWidth still takes a row by
                // itself, and the returned width is clamped to rowWidth.
                currentRowWidth = itemWidth;
                continue;
            }

            currentRowWidth += itemWidth + gap;
        }

        widestRowWidth = Math.Max(widestRowWidth, currentRowWidth);

        var height = lineCount * 20 + 10;
        return new Size(Math.Min(rowWidth, widestRowWidth), height);
    }

    /// <inheritdoc/>
    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        var legendItems = EnsureLegendItems();
        if (legendItems.Count == 0 || legendBounds.Width <= 0 || legendBounds.Height <= 0)
            return;

        // Legend typefaces and foregrounds are resolved once at the chart level
        // rather than per-item lookup.
        var typeface = CachedTypeface;
        var foreground = GetEffectiveLabelForeground();
        // Wraps against the actual legend width, so lines may split differently from
        // MeasureLegendContent, which subtracted 40.
        var availableWidth = Math.Max(0, legendBounds.Width);
        var lines = new List<List<(ChartLegendItem Item, FormattedText Text, double Width)>>();
        var currentLine = new List<(ChartLegendItem Item, FormattedText Text, double Width)>();
        var currentWidth = 0.0;

        foreach (var item in legendItems)
        {
            var itemText = FormattedTextCache.GetFormattedText(
                item.Text ?? string.Empty,
                11,
                foreground,
                typeface);
            var itemWidth = 16 + itemText.Width;
            var gap = currentLine.Count > 0 ? 20 : 0;

            if (currentLine.Count > 0 && currentWidth + gap + itemWidth > availableWidth)
            {
                lines.Add(currentLine);
                currentLine = new List<(ChartLegendItem Item, FormattedText Text, double Width)>();
                currentWidth = 0;
                // Resetting gap keeps the first item of a new line from carrying the 20 spacing.
                gap = 0;
            }

            currentLine.Add((item, itemText, itemWidth));
            currentWidth += itemWidth + gap;
        }

        if (currentLine.Count > 0)
            lines.Add(currentLine);

        var totalHeight = lines.Count * 20.0;
        // Centres the block of 20-high lines vertically, and each line is centred horizontally
        // below; when content is taller or wider than the bounds, it starts at the top or left
        // edge.
        var topY = legendBounds.Y + Math.Max(0, (legendBounds.Height - totalHeight) / 2);

        for (var lineIndex = 0; lineIndex < lines.Count; lineIndex++)
        {
            var line = lines[lineIndex];
            var lineWidth = line.Sum(item => item.Width) + (line.Count - 1) * 20.0;
            var left = legendBounds.X + Math.Max(0, (legendBounds.Width - lineWidth) / 2);
            var y = topY + lineIndex * 20.0;

            foreach (var entry in line)
            {
                // The clickable area covers the marker and text width but only the 12-unit marker
                // height.
                var hitRect = new Rect(left, y, entry.Width, 12);
                AddLegendHitRegion(hitRect, entry.Item, entry.Item.SeriesIndex);

                var seriesBrush = entry.Item.Fill ?? GetSeriesBrush(entry.Item.SeriesIndex);
                var markerBrush = seriesBrush;
                var legendText = entry.Text;

                // Hidden categories stay listed but are drawn at half opacity; only solid-colour
                // markers are dimmed, while other brushes keep full strength.
                if (!entry.Item.IsVisible)
                {
                    if (seriesBrush is ISolidColorBrush)
                        markerBrush = SolidBrushCache.GetBrushWithOpacity(seriesBrush, 0.5);
                    legendText = FormattedTextCache.GetFormattedText(
                        entry.Item.Text ?? string.Empty,
                        11,
                        SolidBrushCache.GetBrushOrFallback(foreground, 0.5, Colors.Black),
                        typeface);
                }

                context.DrawRectangle(
                    markerBrush,
                    null,
                    new Rect(left, y, 12, 12));
                context.DrawText(
                    legendText,
                    new Point(left + 12 + 4, y - 1));
                left += entry.Width + 20;
            }
        }
    }

    #endregion

    #region Drawing helpers

    private void DrawSector(DrawingContext context, Point center, double innerR, double outerR, double startAngle, double sweepAngle, IBrush brush)
    {
        // A zero-length segment (zero value or animation at its start) draws nothing.
        if (outerR <= innerR) return;
        
        // Clamp sweep angle to avoid drawing artifacts when it's basically a full circle
        sweepAngle = Math.Min(sweepAngle, 359.99);
        
        var startRad = startAngle * Math.PI / 180.0;
        var endRad = (startAngle + sweepAngle) * Math.PI / 180.0;
        
        var geo = new StreamGeometry();
        using (var ctx = geo.Open())
        {
            var p1 = new Point(center.X + innerR * Math.Cos(startRad), center.Y + innerR * Math.Sin(startRad));
            var p2 = new Point(center.X + outerR * Math.Cos(startRad), center.Y + outerR * Math.Sin(startRad));
            var p3 = new Point(center.X + outerR * Math.Cos(endRad), center.Y + outerR * Math.Sin(endRad));
            var p4 = new Point(center.X + innerR * Math.Cos(endRad), center.Y + innerR * Math.Sin(endRad));
            
            // Outline: out along the start ray, clockwise along the outer arc, in along the end
            // ray, then back counter-clockwise along the inner arc.
            ctx.BeginFigure(p1, true);
            ctx.LineTo(p2);
            // The large-arc flag is needed once a sector spans more than half the circle, as with
            // one or two directions.
            ctx.ArcTo(p3, new Size(outerR, outerR), 0, sweepAngle > 180, SweepDirection.Clockwise);
            ctx.LineTo(p4);
            
            // For the innermost segment innerR is 0, so p1 and p4 are both the centre and closing
            // the figure forms a plain pie slice.
            if (innerR > 0)
            {
                ctx.ArcTo(p1, new Size(innerR, innerR), 0, sweepAngle > 180, SweepDirection.CounterClockwise);
            }
            
            ctx.EndFigure(true);
        }
        
        // The thin white outline separates stacked segments and neighbouring sectors.
        context.DrawGeometry(brush, PenCache.GetPen(Brushes.White, 0.5, null, PenLineCap.Flat, PenLineJoin.Miter), geo);
    }

    private readonly struct WindRoseSample(string? direction, string? speed, double value)
    {
        public string? Direction { get; } = direction;
        public string? Speed { get; } = speed;
        public double Value { get; } = value;
    }

    /// <summary>
    /// One direction's wedge; Total sums only the visible samples and feeds maxTotal.
    /// </summary>
    private sealed class WindRoseSector(string? direction)
    {
        public string? Direction { get; } = direction;
        public List<WindRoseSample> Samples { get; } = [];
        public double Total { get; set; }
    }

    private void ToggleSeriesVisibility(string seriesCategory)
    {
        // HashSet.Add returns false when the category is already present, so one call hides it and
        // the next shows it again.
        if (!_hiddenSeries.Add(seriesCategory))
            _hiddenSeries.Remove(seriesCategory);

        // Rebuilding the legend refreshes each entry's IsVisible flag.
        InvalidateLegendItems();
        ReplayAnimation();
    }

    /// <inheritdoc/>
    protected override void InvalidateLegendItems()
    {
        base.InvalidateLegendItems();
        // Only sets the flag; the list is rebuilt lazily on the next legend query.
        _legendItemsDirty = true;
    }

    #endregion
}
