/*
 * Draws a Venn diagram of up to three circles from a source of VennItem values. Items are filtered
 * into normalizedItems whenever the source or its collection changes. At render time the
 * single-set items place circles in setLayout, and every kept item becomes the intersection of the
 * circles named in its Sets. Regions are drawn unselected first and selected on top, scaled and
 * faded by the animation progress. When the chart is interactive, each region is added to
 * HitRegions under its index in normalizedItems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a 2D Venn diagram chart.
/// </summary>
public partial class VennDiagramChart : SelectablePlotAreaBackgroundChartBase
{
    /// <summary>
    /// Kept items in source order. Their positions here are the data-point indices used for
    /// selection and hit regions, so the indices shift when filtering drops an item.
    /// </summary>
    private readonly List<VennItem> normalizedItems = new List<VennItem>();
    /// <summary>
    /// Region data, rebuilt on every render pass by DrawVennRegions.
    /// </summary>
    private readonly List<VennRegionRenderData> regionsData = new List<VennRegionRenderData>();
    /// <summary>
    /// Circle center and radius per set name, refilled by CalculateLayout on each render. A set
    /// with no single-set item gets no entry.
    /// </summary>
    private Dictionary<string, (Point Center, double Radius)> setLayout = new Dictionary<string, (Point, double)>();
    
    private IEnumerable<VennItem>? _itemsSource;
    public static readonly DirectProperty<VennDiagramChart, IEnumerable<VennItem>?> ItemsSourceProperty =
        AvaloniaProperty.RegisterDirect<VennDiagramChart, IEnumerable<VennItem>?>(
            nameof(ItemsSource),
            o => o.ItemsSource,
            (o, v) => o.ItemsSource = v,
            defaultBindingMode: BindingMode.OneWay);

    public IEnumerable<VennItem>? ItemsSource
    {
        get => _itemsSource;
        set
        {
            var oldValue = _itemsSource;
            // The old source is passed so its change handler can be removed before the handler is
            // attached to the new one.
            UpdateCollectionChangedSubscription(oldValue, value, OnCollectionChanged);
            SetAndRaise(ItemsSourceProperty, ref _itemsSource, value);
            // Runs after SetAndRaise because NormalizeItems reads ItemsSource, which only then
            // returns the new value.
            NormalizeItems();
            ReplayAnimation();
            InvalidateVisual();
        }
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Passing null as the old value only attaches to the current source, then refilters so
        // normalizedItems matches its contents.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        NormalizeItems();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Detaches the handler from the current source before the base class finishes detaching.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        NormalizeItems();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Keeps the items that can be drawn: a finite, non-negative value and sets that all have
    /// visible names.
    /// </summary>
    private void NormalizeItems()
    {
        normalizedItems.Clear();
        if (ItemsSource == null)
        {
            return;
        }

        foreach (var item in ItemsSource)
        {
            // Null items, NaN or infinite values, negative values and items whose Sets fail
            // AreRegionTopicsMeaningful are dropped. A value of zero is kept.
            if (item != null && double.IsFinite(item.Value) && item.Value >= 0 && AreRegionTopicsMeaningful(item.Sets))
            {
                normalizedItems.Add(item);
            }
        }
    }

    private static bool AreRegionTopicsMeaningful(IList<string> topics)
    {
        // A null or empty Sets list means the item belongs to no circle, so it is rejected, and so
        // is any blank set name.
        if (topics == null || topics.Count == 0)
        {
            return false;
        }

        for (int index = 0; index < topics.Count; index++)
        {
            if (string.IsNullOrWhiteSpace(topics[index]))
            {
                return false;
            }
        }

        return true;
    }

    static VennDiagramChart()
    {
        AffectsRender<VennDiagramChart>(ItemsSourceProperty);
    }

    /// <inheritdoc/>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Hit regions are cleared first, so a zero-size or empty chart keeps none from the last
        // pass.
        HitRegions.Clear();
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        // The title is drawn even when no item survives filtering.
        DrawTitle(context, bounds);

        if (normalizedItems.Count == 0)
        {
            return;
        }

        var plotBounds = GetPlotBoundsWithTitle(bounds);
        DrawPlotAreaBackground(context, plotBounds);
        CalculateLayout(plotBounds);
        DrawVennRegions(context);
    }

    private void CalculateLayout(Rect rect)
    {
        setLayout.Clear();
        
        // Filter to only single-set items for the base circles
        var singleSetItems = new List<VennItem>();
        // Only single-set items make circles; intersection items are later drawn from those
        // circles.
        for (int i = 0; i < normalizedItems.Count; i++)
        {
            var item = normalizedItems[i];
            if (item.Sets.Count == 1)
            {
                singleSetItems.Add(item);
            }
        }

        if (singleSetItems.Count == 0)
        {
            return;
        }

        double radius;
        var centerX = rect.Left + rect.Width / 2.0;
        var centerY = rect.Top + rect.Height / 2.0;
        var diameter = Math.Min(rect.Width, rect.Height);
        // Radius is a quarter of the smaller side, so a 400×300 plot gives a radius of 75 around
        // the plot midpoint.
        radius = diameter / 4.0;

        if (singleSetItems.Count == 1)
        {
            setLayout[singleSetItems[0].Sets[0]] = (new Point(centerX, centerY), radius);
        }
        else if (singleSetItems.Count == 2)
        {
            // Each of the two circles shifts half a radius, so with radius 75 the centers are 75
            // apart and the circles overlap.
            var offset = radius * 0.5;
            setLayout[singleSetItems[0].Sets[0]] = (new Point(centerX - offset, centerY), radius);
            setLayout[singleSetItems[1].Sets[0]] = (new Point(centerX + offset, centerY), radius);
        }
        else if (singleSetItems.Count >= 3)
        {
            // With radius 75 the offset is 45: the first circle sits 45 above center and the other
            // two sit 45 left and right and 30 below. Single-set items past the third get no
            // circle, and a repeated set name overwrites the earlier entry.
            var offset = radius * 0.6;
            setLayout[singleSetItems[0].Sets[0]] = (new Point(centerX, centerY - offset), radius);
            setLayout[singleSetItems[1].Sets[0]] = (new Point(centerX - offset, centerY + offset / 1.5), radius);
            setLayout[singleSetItems[2].Sets[0]] = (new Point(centerX + offset, centerY + offset / 1.5), radius);
        }
    }

    private void DrawVennRegions(DrawingContext context)
    {
        if (setLayout.Count == 0 || normalizedItems.Count == 0)
        {
            return;
        }

        var setGeometries = new Dictionary<string, Geometry>();
        foreach (var kvp in setLayout)
        {
            Geometry geometry = new EllipseGeometry(new Rect(kvp.Value.Center.X - kvp.Value.Radius, kvp.Value.Center.Y - kvp.Value.Radius, kvp.Value.Radius * 2, kvp.Value.Radius * 2));
            setGeometries[kvp.Key] = geometry;
        }

        // With animation on, a progress of 0.4 gives opacity 0.4 and scale 0.7. Scale runs from
        // 0.5 at the start to 1 at the end.
        var opacity = IsAnimationEnabled ? AnimationProgress : 1.0;
        var growth = opacity;
        var scale = IsAnimationEnabled ? 0.5 + (0.5 * opacity) : 1.0;

        var sortedItems = new List<(VennItem Item, int Index)>(normalizedItems.Count);
        for (int i = 0; i < normalizedItems.Count; i++)
        {
            sortedItems.Add((normalizedItems[i], i));
        }

        // Ordering by set count draws single circles before intersections, so overlap regions are
        // painted on top. pair.Index keeps each item's position in normalizedItems.
        sortedItems.Sort((left, right) => left.Item.Sets.Count.CompareTo(right.Item.Sets.Count));

        regionsData.Clear();
        foreach (var pair in sortedItems)
        {
            var item = pair.Item;
            var i = pair.Index;
            Geometry? regionGeometry = null;
            
            // Set names without a circle are skipped. An item naming one placed and one unplaced
            // set is drawn as the whole placed circle, and an item with no placed set gets no
            // region.
            foreach (var set in item.Sets)
            {
                if (setGeometries.TryGetValue(set, out var setGeo))
                {
                    if (regionGeometry == null)
                    {
                        regionGeometry = setGeo;
                    }
                    else
                    {
                        regionGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, regionGeometry, setGeo);
                    }
                }
            }

            if (regionGeometry != null)
            {
                var bounds = regionGeometry.Bounds;
                var center = bounds.Center;
                
                // An item's own Fill takes precedence over the default brush.
                var brush = item.Fill ?? GetDefaultBrush(item);
                regionsData.Add(new VennRegionRenderData(regionGeometry, item, i, center, brush));
            }
        }

        // Two passes are used so selected regions are painted last and their selection stroke is
        // not covered by neighbours.
        foreach (var region in regionsData)
        {
            if (!IsDataPointSelected(region.Index))
            {
                RenderRegion(context, region, growth, scale);
            }
        }

        foreach (var region in regionsData)
        {
            if (IsDataPointSelected(region.Index))
            {
                RenderRegion(context, region, growth, scale);
            }
        }

        foreach (var region in regionsData)
        {
            if (IsInteractive())
            {
                // Hit regions use the unscaled geometry and its bounding box, not the animated
                // scale.
                HitRegions.Add(new DataPointHitRegion(region.Geometry.Bounds, this, region.Index, region.Item.Name, region.Item.Value, region.Item, region.Geometry));
            }
        }
    }

    private void RenderRegion(DrawingContext context, VennRegionRenderData region, double growth, double scale)
    {
        var fill = region.Brush;
        // Every region gets a 1-pixel white outline unless it is selected and SelectionStroke is
        // set.
        var stroke = PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        
        if (IsDataPointSelected(region.Index))
        {
            fill = SelectionBrush ?? fill;
            if (SelectionStroke != null)
            {
                stroke = PenCache.GetPen(SelectionStroke, SelectionStrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            }
        }

        // The transform moves the region center to the origin, scales, and moves it back, so the
        // region grows in place around its bounds center.
        using (context.PushOpacity(growth))
        using (context.PushTransform(Matrix.CreateTranslation(-region.Center.X, -region.Center.Y) *
                                    Matrix.CreateScale(scale, scale) *
                                    Matrix.CreateTranslation(region.Center.X, region.Center.Y)))
        {
            context.DrawGeometry(fill, stroke, region.Geometry);

            if (!string.IsNullOrEmpty(region.Item.Name))
            {
                var text = FormattedTextCache.GetFormattedText(region.Item.Name, 12, Brushes.Black, CachedTypeface);
                var labelPosition = region.Center;

                // Labels are pushed away from the control's center, not the plot's. A region
                // within 0.1 of that center on both axes keeps its label at its own center.
                if (Math.Abs(region.Center.X - base.Bounds.Width / 2) > 0.1 || Math.Abs(region.Center.Y - base.Bounds.Height / 2) > 0.1)
                {
                    if (region.Item.Sets.Count == 1)
                    {
                        // In a 400×400 control, a circle centered at (200, 155) lies 45 above
                        // center, so its label moves 24.75 further up to y 130.25. Regions of
                        // three or more sets keep their center.
                        labelPosition = region.Center + (region.Center - new Point(base.Bounds.Width / 2, base.Bounds.Height / 2)) * 0.55;
                    }
                    else if (region.Item.Sets.Count == 2)
                    {
                        labelPosition = region.Center + (region.Center - new Point(base.Bounds.Width / 2, base.Bounds.Height / 2)) * 0.3;
                    }
                }

                // Subtracting half the text size centers the label on labelPosition.
                context.DrawText(text, new Point(labelPosition.X - (text.Width / 2), labelPosition.Y - (text.Height / 2)));
            }
        }
    }

    private IBrush GetDefaultBrush(VennItem item)
    {
        if (item.Sets.Count == 1)
        {
            var setName = item.Sets[0];
            // A hash of the set name, not its position, picks the series brush, so a set keeps its
            // color when items are reordered.
            var index = GetHashedIndex(setName);
            return GetSeriesBrush(index);
        }

        // Every intersection region defaults to the same cached gray brush.
        return SolidBrushCache.GetSolidBrush(Colors.Gray, 0.5);
    }

    private static int GetHashedIndex(string s)
    {
        // Overflow wraps here. For "A" the hash is 17×31+65 = 592, which gives index 2.
        unchecked
        {
            int hash = 17;
            for (int i = 0; i < s.Length; i++)
            {
                hash = hash * 31 + s[i];
            }
            // Clearing the sign bit keeps a wrapped negative hash non-negative, so the result is
            // always 0 to 9.
            return (hash & 0x7FFFFFFF) % 10;
        }
    }

    /// <summary>
    /// Center is the bounds center of Geometry and serves as both the scaling origin and the label
    /// anchor. Index is the item's position in normalizedItems.
    /// </summary>
    private readonly record struct VennRegionRenderData(Geometry Geometry, VennItem Item, int Index, Point Center, IBrush Brush);
}
