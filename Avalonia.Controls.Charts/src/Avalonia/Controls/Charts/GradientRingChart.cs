/*
 * Reads label/value pairs from ItemsSource through property-path getters and draws one concentric
 * ring per item, with item 0 outermost and the last item innermost. Each ring is a faint
 * full-circle track plus a gradient arc that starts at the top and runs clockwise, its length set
 * by value divided by MaxValue. Extracted items stay cached until ItemsSource, LabelPath,
 * ValuePath or the observed collection changes. Arc geometries are cached per ring only once
 * animation has finished, keyed by the ring layout. Each render rebuilds the hit regions, draws
 * value labels after all rings, and draws a wrapping legend bar below the rings.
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
///     Radial chart that renders each data point as its own concentric ring with a
///     gradient stroke and semi-transparent background (Apple Activity rings style).
/// </summary>
public class GradientRingChart : ChartBase
{
    /// <summary>
    ///     Identifies the ItemsSource property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<GradientRingChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    ///     Identifies the LabelPath property.
    /// </summary>
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<GradientRingChart, string?>(nameof(LabelPath));

    /// <summary>
    ///     Identifies the ValuePath property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<GradientRingChart, string?>(nameof(ValuePath));

    /// <summary>
    ///     Identifies the MaxValue property.
    /// </summary>
    public static readonly StyledProperty<double> MaxValueProperty =
        AvaloniaProperty.Register<GradientRingChart, double>(nameof(MaxValue), 100d);

    /// <summary>
    ///     Identifies the RingThickness property.
    /// </summary>
    public static readonly StyledProperty<double> RingThicknessProperty =
        AvaloniaProperty.Register<GradientRingChart, double>(nameof(RingThickness), 15d);

    /// <summary>
    ///     Identifies the RingGap property.
    /// </summary>
    public static readonly StyledProperty<double> RingGapProperty =
        AvaloniaProperty.Register<GradientRingChart, double>(nameof(RingGap), 8d);

    /// <summary>
    ///     Identifies the ShowLabels property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<GradientRingChart, bool>(nameof(ShowLabels), true);

    /// <summary>
    ///     Identifies the ShowValues property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowValuesProperty =
        AvaloniaProperty.Register<GradientRingChart, bool>(nameof(ShowValues), true);

    /// <summary>
    /// Ring index i uses pair i % 6, so the seventh item (index 6) repeats the first pair. The End
    /// colour also tints the glow pass and the legend swatch.
    /// </summary>
    private static readonly (Color Start, Color End)[] GradientColorPairs =
    {
        (Color.FromRgb(100, 180, 255), Color.FromRgb(25, 80, 180)),
        (Color.FromRgb(255, 120, 100), Color.FromRgb(180, 30, 30)),
        (Color.FromRgb(120, 220, 140), Color.FromRgb(20, 100, 40)),
        (Color.FromRgb(255, 220, 100), Color.FromRgb(230, 140, 0)),
        (Color.FromRgb(200, 140, 230), Color.FromRgb(90, 30, 140)),
        (Color.FromRgb(100, 230, 210), Color.FromRgb(0, 120, 100)),
    };

    /// <summary>
    /// Together with the two getters, this holds compiled accessors for the item type last seen.
    /// They are rebuilt whenever an item's runtime type differs from the previous item's type.
    /// </summary>
    private Type? _itemTypeCache;
    private Func<object, string>? _labelGetter;
    private Func<object, double>? _valueGetter;
    /// <summary>
    /// Reused across renders until the dirty flag is set by a source, path or collection change.
    /// </summary>
    private List<RingDataPoint>? _extractedItems;
    private bool _extractionCacheDirty = true;
    /// <summary>
    /// Describes the layout that the entries in _cachedArcGeometries were built for. A differing
    /// key in SyncCachedRingGeometry discards them.
    /// </summary>
    private RingGeometryCacheKey _cachedRingGeometryKey;
    private bool _cachedRingGeometriesAreDirty = true;
    /// <summary>
    /// One gradient brush per colour pair, shared by every ring that maps to that pair. It is
    /// emptied by InvalidateRenderCache.
    /// </summary>
    private readonly Dictionary<(Color, Color), LinearGradientBrush> _strokeBrushCache = new();
    /// <summary>
    /// Indexed by item (ring) index. A null entry means the arc is not built yet or its fraction is
    /// zero.
    /// </summary>
    private readonly List<StreamGeometry?> _cachedArcGeometries = new();
    /// <summary>
    /// Reused between renders to avoid allocating a list each frame. Render fills it with (value,
    /// fraction) for rings whose arc is visible.
    /// </summary>
    private readonly List<(double, double)> _valueLabelPairsScratch = new();

    /// <summary>
    ///     Gets or sets the data source for the chart.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    ///     Gets or sets the property path used to retrieve the label/name for each ring.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    ///     Gets or sets the property path used to retrieve the numeric value for each ring.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    ///     Gets or sets the maximum value used to determine what fraction of the ring is filled.
    ///     A ring filled completely represents a value equal to MaxValue.
    /// </summary>
    public double MaxValue
    {
        get => GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    /// <summary>
    ///     Gets or sets the thickness (stroke width) of each ring.
    /// </summary>
    public double RingThickness
    {
        get => GetValue(RingThicknessProperty);
        set => SetValue(RingThicknessProperty, value);
    }

    /// <summary>
    ///     Gets or sets the gap between adjacent concentric rings (and between the innermost ring and the center).
    /// </summary>
    public double RingGap
    {
        get => GetValue(RingGapProperty);
        set => SetValue(RingGapProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether data point labels are rendered in a legend-style bar below the rings.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether the numeric value is rendered next to each ring's end arc.
    /// </summary>
    public bool ShowValues
    {
        get => GetValue(ShowValuesProperty);
        set => SetValue(ShowValuesProperty, value);
    }

    /// <summary>
    /// Every listed property forces a redraw. ItemsSource additionally moves the collection
    /// subscription, and both paths drop the cached getters and extracted items.
    /// </summary>
    static GradientRingChart()
    {
        // Affects render
        AffectsRender<GradientRingChart>(
            ItemsSourceProperty,
            LabelPathProperty,
            ValuePathProperty,
            MaxValueProperty,
            RingThicknessProperty,
            RingGapProperty,
            ShowLabelsProperty,
            ShowValuesProperty);

        // Property changed handlers
        ItemsSourceProperty.Changed.AddClassHandler<GradientRingChart>((x, e) => x.OnItemsSourceChanged(e));
        LabelPathProperty.Changed.AddClassHandler<GradientRingChart>((x, _) => x.OnBindingPropertyChanged());
        ValuePathProperty.Changed.AddClassHandler<GradientRingChart>((x, _) => x.OnBindingPropertyChanged());
    }

    /// <summary>
    /// Moves the collection-changed handler from the old source to the new one before clearing
    /// caches, so later edits to the new collection trigger redraws.
    /// </summary>
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(
            e.OldValue as IEnumerable, e.NewValue as IEnumerable,
            OnItemsCollectionChanged);
        OnBindingPropertyChanged();
        ReplayAnimation();
    }

    /// <summary>
    /// A collection edit raises no property change, so this clears the caches, replays the
    /// animation and requests the redraw itself.
    /// </summary>
    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnBindingPropertyChanged();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Clears the type cache together with the getters, so GetOrderedGradientItems rebuilds
    /// accessors for the current paths. Geometry is also dropped because item count and values may
    /// now differ.
    /// </summary>
    private void OnBindingPropertyChanged()
    {
        _extractionCacheDirty = true;
        _itemTypeCache = null;
        _labelGetter = null;
        _valueGetter = null;
        InvalidateCachedGeometry();
    }

    /// <summary>
    /// Subscribes with a null old value, then invalidates, because the collection may have changed
    /// while the subscription was detached.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(
            null, ItemsSource,
            OnItemsCollectionChanged);
        OnBindingPropertyChanged();
        InvalidateVisual();
    }

    /// <summary>
    /// Unsubscribes from the current source before the base class finishes detaching.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(
            ItemsSource, null,
            OnItemsCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new GradientRingChartPeer(this);
    }

    /// <summary>
    /// Brushes and arc geometries are rebuilt lazily on the next render.
    /// </summary>
    protected override void InvalidateRenderCache()
    {
        base.InvalidateRenderCache();
        _strokeBrushCache.Clear();
        InvalidateCachedGeometry();
    }

    public override void Render(DrawingContext context)
    {
        using var renderScopeDrawingContext = BeginRenderDiagnosticsScope(context);
        
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        var b = new Rect(Bounds.Size);
        var titleH = MeasureTitleHeight();

        if (!string.IsNullOrEmpty(Title))
            DrawTitle(context, b);

        // Extraction runs at most once per invalidation. Later renders reuse the same list.
        if (_extractionCacheDirty || _extractedItems == null)
        {
            _extractedItems = GetOrderedGradientItems().ToList();
            _extractionCacheDirty = false;
        }
        var items = _extractedItems;

        // Cleared before the empty-data return, so no stale regions stay after the items are
        // removed.
        HitRegions.Clear();
        if (items.Count == 0) return;

        var labelsHeight = ShowLabels ? EstimateLabelBarHeight(b.Width, items) : 0;

        // The ring area starts 20 below the title and ends above the legend bar, whose height is
        // estimated before any drawing.
        var topY = titleH + 20.0;
        var availH = b.Height - topY - labelsHeight;
        var availW = b.Width;

        if (availH <= 0 || availW <= 0) return;

        var center = new Point(b.Width / 2.0, topY + availH / 2.0);
        // Keeps a 10-unit margin. A resulting radius of 10 or less draws nothing.
        var outerRadius = Math.Min(availW, availH) / 2.0 - 10.0;
        if (outerRadius <= 10) return;

        // Compute total radial band width, then scale down ring thickness/gap to fit
        var n = items.Count;
        // Thickness and gap are scaled only when they overflow. Example: n=4, thickness 15, gap 8
        // gives 60+24=84. With outerRadius 100 the band is 80, so scale is 80/84≈0.952,
        // thickness≈14.29, gap≈7.62, and innermostRadius is exactly 20.
        var totalBandWidth = n * RingThickness + (n - 1) * RingGap;
        var availableBand = outerRadius - 20.0;
        double scale = 1.0;
        if (totalBandWidth > availableBand)
            scale = availableBand / totalBandWidth;

        var thickness = RingThickness * scale;
        var gap = RingGap * scale;
        var inner = n * thickness + (n - 1) * gap;
        var innermostRadius = outerRadius - inner;

        var innermost = innermostRadius;
        var valueLabelPairs = ShowValues ? _valueLabelPairsScratch : null;
        valueLabelPairs?.Clear();

        var slivBounds = new Rect(0, topY, b.Width, availH);
        var valueLabelRadiusBase = outerRadius + 14;

        // Cached arcs are used only when progress is final, because during animation each frame
        // has a different fraction.
        var isAtFinalState = !IsAnimationEnabled || AnimationProgress >= 1.0;
        if (isAtFinalState)
        {
            SyncCachedRingGeometry(new RingGeometryCacheKey(center.X, center.Y, innermostRadius, thickness, gap, MaxValue, n));
        }
        HitRegions.Clear();
        // Hit regions are recorded only when IsInteractive() returns true.
        var recordHits = IsInteractive();
        var easedAnimationProgress = IsAnimationEnabled ? EasedProgress : 1.0;

        // Draw rings from the innermost (last item) to the outermost (item 0).
        for (int ringIndex = n - 1; ringIndex >= 0; ringIndex--)
        {
            var item = items[ringIndex];
            var zipIndex = n - 1 - ringIndex; // 0 = innermost, n-1 = outermost
            // Using the example above, zipIndex 0 gives 20+7.14=27.14. zipIndex 3 gives
            // 20+3×21.9+7.14≈92.86, whose outer edge 92.86+7.14 reaches outerRadius 100.
            var pathRadius = innermost + zipIndex * (thickness + gap) + thickness / 2.0;
            // Value 75 with MaxValue 100 gives 0.75 times eased progress. Value 150 clamps to 1. A
            // MaxValue of 0 or less gives 0, so only the track is drawn.
            var fraction = MaxValue > 0
                ? Math.Clamp(item.Value / MaxValue, 0, 1) * easedAnimationProgress
                : 0;
            // A null result makes DrawRing build a fresh arc, which happens on every animation
            // frame.
            StreamGeometry? arcGeometry = isAtFinalState
                ? GetOrCreateArcGeometry(ringIndex, center, pathRadius, fraction)
                : null;
            DrawRing(context, center, pathRadius, thickness, fraction, ringIndex, arcGeometry);

            // Labels are collected only for rings that draw an arc.
            if (valueLabelPairs != null && fraction > 0)
            {
                valueLabelPairs.Add((item.Value, fraction));
            }

            if (recordHits)
            {
                // The region is the bounding square of the ring's outer edge, so it also contains
                // every ring inside it. Inserting at 0 while counting down leaves the list in item
                // order, with index 0 first.
                var hitRangeX = center.X - pathRadius - thickness / 2.0;
                var hitRangeY = center.Y - pathRadius - thickness / 2.0;
                var hitRangeSize = (pathRadius + thickness / 2.0) * 2;
                var hitRange = new Rect(
                    hitRangeX,
                    hitRangeY,
                    hitRangeSize,
                    hitRangeSize);
                HitRegions.Insert(0, new DataPointHitRegion(
                    hitRange, null, ringIndex, item.Label, item.Value,
                    null, null));
            }
        }

        // Draw value labels after all rings, so later strokes don't overdraw them
        if (valueLabelPairs != null)
        {
            // Every label sits on the same radius, outerRadius+14, at the angle where its ring's
            // arc ends.
            foreach (var (value, fraction) in valueLabelPairs)
            {
                DrawValueLabel(context, slivBounds, center, valueLabelRadiusBase, value, fraction);
            }
        }

        if (ShowLabels)
        {
            DrawLabelsBar(context, b, items, labelsHeight);
        }

        if (AreRenderDiagnosticsEnabled)
        {
            RecordRenderedDataPoints(items.Count);
            // Counts three draws per ring (track, arc, glow), one per value label, two per legend
            // entry (swatch and text) and one for the title.
            RecordRenderGeometry(
                items.Count * 3 +
                (valueLabelPairs?.Count ?? 0) +
                (ShowLabels ? items.Count * 2 : 0) +
                (!string.IsNullOrEmpty(Title) ? 1 : 0));
        }
    }

    private void InvalidateCachedGeometry()
    {
        _cachedRingGeometriesAreDirty = true;
        _cachedArcGeometries.Clear();
    }

    /// <summary>
    /// Record-struct equality compares every key field. Any layout change resizes the cache to
    /// ItemCount null slots, and GetOrCreateArcGeometry relies on that size for its index.
    /// </summary>
    private void SyncCachedRingGeometry(RingGeometryCacheKey key)
    {
        if (_cachedRingGeometriesAreDirty || key != _cachedRingGeometryKey)
        {
            _cachedRingGeometryKey = key;
            _cachedRingGeometriesAreDirty = false;
            _cachedArcGeometries.Clear();
            for (int i = 0; i < key.ItemCount; i++)
                _cachedArcGeometries.Add(null);
        }
    }

    /// <summary>
    /// Requires SyncCachedRingGeometry to have run for the current item count. Zero fractions
    /// return null without filling the slot.
    /// </summary>
    private StreamGeometry? GetOrCreateArcGeometry(int ringIndex, Point center, double pathRadius, double fraction)
    {
        if (fraction <= 0)
            return null;

        var cached = _cachedArcGeometries[ringIndex];
        if (cached != null)
            return cached;

        var arc = CreateArcGeometry(center, pathRadius, fraction);
        _cachedArcGeometries[ringIndex] = arc;
        return arc;
    }

    /// <summary>
    /// Predicts the legend height with the same text, spacing and 24-unit rows as DrawLabelsBar.
    /// Example: width 400 leaves 360, and three labels of 150 give 150, then 332, then 514&gt;360.
    /// That wraps to 2 rows, so the height is 2×24+20=68.
    /// </summary>
    private double EstimateLabelBarHeight(double width, List<RingDataPoint> items)
    {
        var typeface = CachedTypeface;
        var horzSpace = 32.0;
        var swatchDiameter = 10.0;
        var swatchGap = 8.0;
        var lineHeightPerRow = 24.0;
        var availableWidth = width - 40.0;
        var currentRowWidth = 0.0;
        var rowCount = 1;

        for (int i = 0; i < items.Count; i++)
        {
            var ft = FormattedTextCache.GetFormattedText($"{items[i].Label} ({items[i].Value:F0})", 11, GetEffectiveLabelForeground(), typeface);
            var itemW = swatchDiameter + swatchGap + ft.Width;
            // The 32-unit spacing is added before the fit test. A wrap then restarts the row at
            // the item's own width.
            if (i > 0)
                currentRowWidth += horzSpace;
            if (currentRowWidth + itemW > availableWidth)
            {
                rowCount++;
                currentRowWidth = itemW;
            }
            else
            {
                currentRowWidth += itemW;
            }
        }

        return rowCount * lineHeightPerRow + 20.0;
    }

    /// <summary>
    /// Wraps legend entries into rows, centres each row horizontally and the whole block vertically
    /// inside barHeight at the bottom of the bounds.
    /// </summary>
    private void DrawLabelsBar(DrawingContext context, Rect bounds, List<RingDataPoint> items, double barHeight)
    {
        var typeface = CachedTypeface;
        var labelBrush = GetLabelBrush();
        var horzSpace = 32.0;
        var swatchDiameter = 10.0;
        var swatchGap = 8.0;
        var lineHeightPerRow = 24.0;
        var horizontalPadding = 40.0;
        var availableWidth = bounds.Width - horizontalPadding;
        var fontSize = 11;

        // Pre-format all labels and compute their widths
        var formattedLabels = new List<FormattedText>();
        var itemWidths = new List<double>();
        for (int i = 0; i < items.Count; i++)
        {
            var ft = FormattedTextCache.GetFormattedText($"{items[i].Label} ({items[i].Value:F0})", fontSize, labelBrush, typeface);
            formattedLabels.Add(ft);
            itemWidths.Add(swatchDiameter + swatchGap + ft.Width);
        }

        // Lay out items into rows: each row fits items horizontally, then wraps.
        var rows = new List<List<int>>();
        var currentRow = new List<int>();
        var currentRowWidth = 0.0;

        for (int i = 0; i < items.Count; i++)
        {
            var itemW = itemWidths[i] + (currentRow.Count > 0 ? horzSpace : 0);
            if (currentRow.Count > 0 && currentRowWidth + itemW > availableWidth)
            {
                rows.Add(currentRow);
                currentRow = new List<int> { i };
                currentRowWidth = itemWidths[i];
            }
            else
            {
                currentRow.Add(i);
                currentRowWidth += itemW;
            }
        }
        if (currentRow.Count > 0) rows.Add(currentRow);

        // Vertically center the whole block within barHeight below the rings area
        var totalBlockHeight = rows.Count * lineHeightPerRow;
        // Example: barHeight 68 with 2 rows (block height 48) starts 10 below the top of the bar.
        var startY = bounds.Height - barHeight + (barHeight - totalBlockHeight) / 2.0;

        for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
        {
            var row = rows[rowIndex];
            var rowW = 0.0;
            foreach (var idx in row) rowW += itemWidths[idx];
            rowW += (row.Count - 1) * horzSpace;

            // A 332-wide row in 400 starts at 34. Rows wider than the bounds start at 10.
            var startX = Math.Max(10, (bounds.Width - rowW) / 2.0);
            var rowY = startY + rowIndex * lineHeightPerRow;

            for (int colIndex = 0; colIndex < row.Count; colIndex++)
            {
                var idx = row[colIndex];
                // Takes the End colour of the same pair as ring idx, so each swatch matches its
                // ring's darker end.
                var (_, color) = GetColorPair(idx);

                // Legend swatch: solid colored dot
                var swatchBrush = SolidBrushCache.GetSolidBrush(color, 1);
                context.DrawEllipse(swatchBrush, null, new Point(startX + swatchDiameter / 2.0, rowY + swatchDiameter / 2.0), swatchDiameter / 2, swatchDiameter / 2);

                // Label
                context.DrawText(formattedLabels[idx], new Point(startX + swatchDiameter + swatchGap, rowY - 1));

                startX += itemWidths[idx] + horzSpace;
            }
        }
    }

    /// <summary>
    /// The track uses flat caps over the full circle. The arc uses round caps, which reach half a
    /// thickness past each end, and is then covered by a glow pass 6 units wider in the End colour
    /// at alpha 40.
    /// </summary>
    private void DrawRing(DrawingContext context, Point center, double radius, double thickness, double fraction, int index, StreamGeometry? cachedArcGeometry)
    {
        // Background circle (faint track)
        var bgPen = PenCache.GetPen(GetRingTrackBrush(), thickness, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawEllipse(null, bgPen, center, radius, radius);

        // Zero-fraction rings show only the track.
        if (fraction <= 0) return;

        var colorPair = GetColorPair(index);
        // The passed geometry is null during animation, so a new arc is built for that frame.
        var progressGeometry = cachedArcGeometry ?? CreateArcGeometry(center, radius, fraction);

        // Main gradient stroke
        var strokeKey = (colorPair.Start, colorPair.End);
        if (!_strokeBrushCache.TryGetValue(strokeKey, out var strokeBrush))
        {
            // Relative points 0,0 to 1,1 span each arc's own bounds, so the gradient fits every
            // ring; the brush is cached per colour pair and cleared in
            // InvalidateRenderCache.
            strokeBrush = new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(1, 1, RelativeUnit.Relative)
            };
            strokeBrush.GradientStops.Add(new GradientStop(colorPair.Start, 0));
            strokeBrush.GradientStops.Add(new GradientStop(colorPair.End, 1));
            _strokeBrushCache[strokeKey] = strokeBrush;
        }

        // Pens come from PenCache, keyed by brush, thickness and caps, so rings that share a
        // colour pair and thickness share a pen.
        var pen = PenCache.GetPen(strokeBrush, thickness, null, PenLineCap.Round, PenLineJoin.Miter);
        context.DrawGeometry(null, pen, progressGeometry);

        // Soft outer glow: slightly thicker, low-opacity tinted pass.
        var glowStrokeBrush = SolidBrushCache.GetSolidBrush(Color.FromArgb(40, colorPair.End.R, colorPair.End.G, colorPair.End.B), 1);
        var glowPen = PenCache.GetPen(glowStrokeBrush, thickness + 6, null, PenLineCap.Round, PenLineJoin.Miter);
        context.DrawGeometry(null, glowPen, progressGeometry);
    }

    /// <summary>
    /// Builds an open, unfilled arc figure that starts at the top and runs clockwise. With screen y
    /// pointing down, fraction 0.25 ends at angle 0, the point (center.X+radius, center.Y).
    /// </summary>
    private StreamGeometry CreateArcGeometry(Point center, double radius, double fraction)
    {
        var geom = new StreamGeometry();
        using (var sgc = geom.Open())
        {
            // Cap fraction at just under 1.0 to avoid degenerate arc (identical start/end points)
            fraction = Math.Min(fraction, 0.9999);

            // Start at top (-90°), sweep clockwise by fraction of full circle
            var startAngle = -Math.PI / 2.0;
            var sweepAngle = fraction * 2.0 * Math.PI;
            var endAngle = startAngle + sweepAngle;

            var start = new Point(
                center.X + radius * Math.Cos(startAngle),
                center.Y + radius * Math.Sin(startAngle));
            var end = new Point(
                center.X + radius * Math.Cos(endAngle),
                center.Y + radius * Math.Sin(endAngle));

            // The arc segment between two points takes the shorter way unless flagged. Fraction
            // 0.75 (a 270° sweep) therefore needs the large-arc flag.
            bool isLargeArc = fraction > 0.5;

            sgc.BeginFigure(start, isFilled: false);
            sgc.ArcTo(end, new Size(radius, radius), 0, isLargeArc, SweepDirection.Clockwise);
            sgc.EndFigure(isClosed: false);
        }

        return geom;
    }

    /// <summary>
    /// Centres the value text on the circle of radius radiusBase, at the angle where the arc ends.
    /// It then clamps the text to stay 4 units inside the ring area. Fraction 0.25 gives angle 0,
    /// which centres the label at center.X+radiusBase at the same height as the center.
    /// </summary>
    private void DrawValueLabel(DrawingContext context, Rect bounds, Point center, double radiusBase, double value, double fraction)
    {
        var typeface = CachedBoldTypeface;
        var fg = GetLabelBrush();
        var formatted = FormattedTextCache.GetFormattedText($"{value:F0}", 12, fg, typeface);

        var angle = -Math.PI / 2.0 + fraction * 2.0 * Math.PI;
        var pos = new Point(
            center.X + radiusBase * Math.Cos(angle) - formatted.Width / 2.0,
            center.Y + radiusBase * Math.Sin(angle) - formatted.Height / 2.0);

        // Clamp to bounds
        pos = new Point(
            PropertyAccessor.ClampToRange(pos.X, bounds.Left + 4, bounds.Right - formatted.Width - 4),
            PropertyAccessor.ClampToRange(pos.Y, bounds.Top + 4, bounds.Bottom - formatted.Height - 4));

        context.DrawText(formatted, pos);
    }

    /// <summary>
    /// The modulo lets any non-negative index map to a pair.
    /// </summary>
    private static (Color Start, Color End) GetColorPair(int index)
    {
        return GradientColorPairs[index % GradientColorPairs.Length];
    }

    /// <summary>
    /// Lazily yields items in source order without sorting, skipping null entries. A missing path
    /// is passed to CreateGetter as an empty string.
    /// </summary>
    private IEnumerable<RingDataPoint> GetOrderedGradientItems()
    {
        if (ItemsSource is null) yield break;
        foreach (var item in ItemsSource)
        {
            if (item is null) continue;

            var itemType = item.GetType();
            if (_itemTypeCache != itemType)
            {
                _itemTypeCache = itemType;
                _labelGetter = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
                _valueGetter = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
            }

            // When no getter was built, each item falls back to a per-call property lookup.
            var label = _labelGetter is not null
                ? _labelGetter(item)
                : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
            var value = _valueGetter is not null
                ? _valueGetter(item)
                : PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

            yield return new RingDataPoint()
            {
                Label = label ?? string.Empty,
                Value = value,
            };
        }
    }

    /// <summary>
    /// Draws the title at size 14 bold, centred at y=5. Render separately places the rings 20 below
    /// the measured title height.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var formatted = FormattedTextCache.GetFormattedText(Title, 14, GetLabelBrush(), CachedBoldTypeface);
        context.DrawText(formatted, new Point((bounds.Width - formatted.Width) / 2.0, 5));
    }

    /// <summary>
    /// Track colours for dark and light themes, chosen by GetRingTrackBrush.
    /// </summary>
    private static readonly Avalonia.Media.Color CoolTrackDarkValue =
        Avalonia.Media.Color.FromRgb(50, 50, 50);
    private static readonly Avalonia.Media.Color CoolTrackLightValue =
        Avalonia.Media.Color.FromRgb(230, 230, 230);

    private IBrush GetRingTrackBrush()
    {
        return IsDarkMode()
            ? SolidBrushCache.GetSolidBrush(CoolTrackDarkValue, 1)
            : SolidBrushCache.GetSolidBrush(CoolTrackLightValue, 1);
    }

    private IBrush GetLabelBrush()
    {
        return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
    }

    /// <summary>
    /// Holds one extracted item, with a label that is never null and the raw, unclamped value.
    /// </summary>
    private class RingDataPoint
    {
        public string Label { get; set; } = "";

        public double Value { get; set; }
    }

    /// <summary>
    /// Holds every input that fixes the arc shapes apart from item values. Value changes reach the
    /// cache through OnBindingPropertyChanged instead.
    /// </summary>
    private readonly record struct RingGeometryCacheKey(
        double CenterX,
        double CenterY,
        double StartRadius,
        double Thickness,
        double Gap,
        double MaxValue2,
        int ItemCount);
}
