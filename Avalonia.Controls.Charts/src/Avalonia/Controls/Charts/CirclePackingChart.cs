/*
 * Draws a hierarchy of bound items as nested circles. Render reserves a title band, and
 * BuildHierarchy turns ItemsSource into a CircleNode tree through ReadNodeFromItem. PackCircles
 * then lays out each level inside its parent's circle, producing a flat list of PlacedCircle,
 * which Render draws shallowest first, adding hit regions and labels. Compiled getters for each
 * item type live in _metadataCache, which is cleared by any change to a path property.
 * Collection-change subscriptions follow ItemsSource and the live-subscription attach and detach
 * hooks, and each change replays the animation and redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class CirclePackingChart : ChartBase
{
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<CirclePackingChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<CirclePackingChart, string?>(nameof(ValuePath));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<CirclePackingChart, string?>(nameof(LabelPath));

    public static readonly StyledProperty<string?> ChildrenPathProperty =
        AvaloniaProperty.Register<CirclePackingChart, string?>(nameof(ChildrenPath));

    /// <summary>
    /// Subtracted from a radius once when a level is packed and once more when the inner radius is
    /// passed to the next level, so children sit two paddings inside their parent's edge.
    /// </summary>
    public static readonly StyledProperty<double> CirclePaddingProperty =
        AvaloniaProperty.Register<CirclePackingChart, double>(nameof(CirclePadding), defaultValue: 3);

    static CirclePackingChart()
    {
        AffectsRender<CirclePackingChart>(ItemsSourceProperty, ValuePathProperty, LabelPathProperty, ChildrenPathProperty, CirclePaddingProperty);
        ItemsSourceProperty.Changed.AddClassHandler<CirclePackingChart>((x, e) => x.OnItemsSourceChanged(e));
        // Getters compiled for the old paths would read the wrong members, so every path change
        // empties the per-type cache.
        ValuePathProperty.Changed.AddClassHandler<CirclePackingChart>((x, _) => x.InvalidatePropertyPathMetadataCache());
        LabelPathProperty.Changed.AddClassHandler<CirclePackingChart>((x, _) => x.InvalidatePropertyPathMetadataCache());
        ChildrenPathProperty.Changed.AddClassHandler<CirclePackingChart>((x, _) => x.InvalidatePropertyPathMetadataCache());
    }

    public override void ReplayAnimation()
    {
        if (IsAnimationEnabled)
            base.ReplayAnimation();
    }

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

    public string? ChildrenPath
    {
        get => GetValue(ChildrenPathProperty);
        set => SetValue(ChildrenPathProperty, value);
    }

    public double CirclePadding
    {
        get => GetValue(CirclePaddingProperty);
        set => SetValue(CirclePaddingProperty, value);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CirclePackingChartAutomationPeer(this);
    }

    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Moves the change subscription from the old collection to the new one, so edits to a
        // replaced collection no longer trigger redraws.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsCollectionChanged);
        ReplayAnimation();
    }

    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Mirrors the attach hook in reverse order: it unsubscribes from the current ItemsSource
        // first, then lets the base detach.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        // A zero-sized control draws nothing, not even the title.
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
            DrawTitle(context, bounds);

        // Cleared before the null check, so regions from an earlier source don't outlive a source
        // set to null.
        HitRegions.Clear();
        if (ItemsSource == null) return;

        // Reserve space for title
        var titleHeight = MeasureTitleHeight();
        // Keeps a 10-unit margin left, right and bottom, and starts below the title; for a 400x300
        // control with a 20-high title, the plot is (10,20,380,270), the centre is (200,155) and
        // maxRadius is 270/2-10 = 125.
        var plotArea = new Rect(10, titleHeight, bounds.Width - 20, bounds.Height - titleHeight - 10);

        var centerX = plotArea.Left + plotArea.Width / 2;
        var centerY = plotArea.Top + plotArea.Height / 2;
        // Can be zero or negative on very small controls; PackCircles then returns without output.
        var maxRadius = Math.Min(plotArea.Width, plotArea.Height) / 2 - 10;

        // Build hierarchy
        var items = BuildHierarchy();
        if (items.Count == 0) return;

        // Pack circles
        var packed = new List<PlacedCircle>();
        PackCircles(items, centerX, centerY, maxRadius, 0, packed);

        // Render circles
        HitRegions.Clear();
        // OrderBy is stable and ascending, so parents are drawn before and under their children,
        // and circles of the same depth keep their packing order.
        foreach (var circle in packed.OrderBy(c => c.Depth))
        {
            // Colour comes from nesting depth, not from the item, so all circles on one level
            // share a series brush.
            var brush = GetSeriesBrush(circle.Depth);
            if (brush is ISolidColorBrush)
            {
                var baseColor = SolidBrushCache.GetEffectiveColor(brush, Colors.Transparent);
                // Alpha fades by 40 per level from 200 and is floored at 50, then scaled by the
                // brush's own alpha: an opaque depth-2 circle gets 120, and depth 4 and beyond get
                // 50.
                byte alpha = (byte)Math.Round(Math.Max(50, 200 - circle.Depth * 40) * baseColor.A / 255.0);
                brush = SolidBrushCache.GetSolidBrush(Color.FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B), 1);
            }

            var pen = PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            var radius = circle.Radius;
            // Only the drawn radius grows with the animation; the hit region below uses the full
            // radius from the start.
            if (IsAnimationEnabled)
            {
                var eased = EasedProgress;
                radius *= eased;
            }

            context.DrawEllipse(brush, pen, new Point(circle.X, circle.Y), radius, radius);

            // The hit region is the circle's square bounding box.
            var bounds2 = new Rect(circle.X - circle.Radius, circle.Y - circle.Radius,
                circle.Radius * 2, circle.Radius * 2);
            if (IsInteractive())
            {
                // The region index is its position in HitRegions, which follows the drawing order.
                HitRegions.Add(new DataPointHitRegion(
                    bounds2,
                    null,
                    HitRegions.Count,
                    circle.Label,
                    circle.Value,
                    null));
            }

            // Draw label if circle is leaf or large enough
            if (!string.IsNullOrEmpty(circle.Label) && (circle.IsLeaf || circle.Radius > 30))
            {
                var typeface = CachedTypeface;
                // Font size is 0.3 of the radius, clamped to 8..12: radius 20 gives 8, radius 35
                // gives 10.5, and radius 50 gives 12.
                var fontSize = Math.Max(8, Math.Min(12, circle.Radius * 0.3));
                var ft = FormattedTextCache.GetFormattedText(circle.Label!, fontSize,
                    circle.IsLeaf ? Brushes.White : GetEffectiveLabelForeground(), typeface);
                // A label wider than 90% of the diameter is skipped, not truncated.
                if (ft.Width < circle.Radius * 1.8)
                    context.DrawText(ft, new Point(circle.X - ft.Width / 2, circle.Y - ft.Height / 2));
            }
        }
    }

    /// <summary>
    /// Appends nothing when the list is empty, the values sum to zero or less, or the radius
    /// doesn't exceed the padding. A single node fills the padded circle. Several nodes get equal
    /// slots on a ring, and every node recurses into its own circle one level deeper.
    /// </summary>
    private void PackCircles(List<CircleNode> nodes, double cx, double cy, double radius, int level, List<PlacedCircle> output)
    {
        if (nodes == null || nodes.Count == 0) return;

        var total = nodes.Sum(n => n.Value);
        if (total <= 0) return;

        var pad = CirclePadding;
        var availRadius = radius - pad;
        if (availRadius <= 0) return;

        if (nodes.Count == 1)
        {
            var node = nodes[0];
            var circle = new PlacedCircle
            {
                X = cx,
                Y = cy,
                Radius = availRadius,
                Label = node.Label,
                Value = node.Value,
                Depth = level,
                IsLeaf = node.Children.Count == 0
            };
            output.Add(circle);
            if (node.Children.Count > 0)
            {
                PackCircles(node.Children, cx, cy, availRadius - pad, level + 1, output);
            }
            return;
        }

        // Use angular sector approach for radius of each child circle.
        var angleStep = 2 * Math.PI / nodes.Count;
        // -π/2 is the top with y pointing down, so increasing angles place children clockwise.
        var startAngle = -Math.PI / 2;
        // This is the largest radius for n equal circles touching in a ring inside availRadius
        // (centre spacing 2d·sin(π/n) = 2r with d = R−r). For n=2 it gives R/2, and for n=6 it
        // gives R/3 on a ring at 2R/3.
        var mergeRadius = availRadius / (1 + 1 / Math.Sin(Math.PI / nodes.Count));
        var distFromCenter = availRadius - mergeRadius;

        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            var fraction = node.Value / total;
            // Scales the slot radius by the square root of the share against an equal share,
            // capped at the slot. With values 3 and 1, the radii are min(√1.5, 1)·r = r and √0.5·r
            // ≈ 0.71r; a zero value yields radius 0 but is still output.
            var childRadius = mergeRadius * Math.Sqrt(fraction * nodes.Count);
            childRadius = Math.Min(childRadius, mergeRadius);

            var childX = cx + distFromCenter * Math.Cos(startAngle);
            var childY = cy + distFromCenter * Math.Sin(startAngle);

            var circle = new PlacedCircle
            {
                X = childX,
                Y = childY,
                Radius = childRadius,
                Label = node.Label,
                Value = node.Value,
                Depth = level,
                IsLeaf = node.Children.Count == 0
            };
            output.Add(circle);

            if (node.Children.Count > 0)
            {
                PackCircles(node.Children, childX, childY, childRadius - pad, level + 1, output);
            }

            startAngle += angleStep;
        }
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var ft = FormattedTextCache.GetFormattedText(Title!, 14, GetEffectiveLabelForeground(), CachedBoldTypeface);
        // Centred horizontally, 3 units from the top, in bold at size 14.
        context.DrawText(ft, new Point((bounds.Width - ft.Width) / 2, 3));
    }

    private List<CircleNode> BuildHierarchy()
    {
        var items = new List<CircleNode>();
        // Top-level null items become empty zero-value nodes, while null children are skipped in
        // ReadNodeFromItem.
        if (ItemsSource == null) return items;

        // Recursive functions to build the hierarchy
        foreach (var item in ItemsSource)
        {
            var node = ReadNodeFromItem(item);
            if (node != null) items.Add(node);
        }
        return items;
    }

    /// <summary>
    /// Keyed by runtime type and holding the label, value and children getters; a null getter sends
    /// that read to PropertyAccessor.GetPropertyValue each time.
    /// </summary>
    private readonly Dictionary<Type, (Func<object, string?>?, Func<object, double>?, Func<object, IEnumerable?>?)> _metadataCache = new();

    private void InvalidatePropertyPathMetadataCache()
    {
        _metadataCache.Clear();
    }

    private CircleNode? ReadNodeFromItem(object? item)
    {
        // A new reference-equality set per top-level item tracks only the current ancestor path,
        // and items whose Equals overrides match aren't mistaken for each other.
        return ReadNodeFromItem(item, new HashSet<object>(ReferenceEqualityComparer.Instance));
    }

    private CircleNode? ReadNodeFromItem(object? item, HashSet<object> visiting)
    {
        if (item == null) return new CircleNode();
        // An item already on the path forms a cycle, so null is returned and the caller drops it.
        if (!visiting.Add(item)) return null;

        var itemType = item.GetType();
        if (!_metadataCache.TryGetValue(itemType, out var metadata))
        {
            var compiledLabel = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
            var compiledValue = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
            var compiledChildren = PropertyAccessor.CreateGetter<IEnumerable>(itemType, ChildrenPath ?? string.Empty);
            metadata = (compiledLabel, compiledValue, compiledChildren);
            _metadataCache[itemType] = metadata;
        }

        var label = metadata.Item1 != null
            ? metadata.Item1(item)
            : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);

        var value = 0.0;
        if (metadata.Item2 != null)
            value = PropertyAccessor.InvokeOrDefault<double>(metadata.Item2, item, $"reading circle packing value from '{itemType.Name}'", 0);
        else
            value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

        var childrenEnumerable = metadata.Item3 != null
            ? metadata.Item3(item)
            : PropertyAccessor.GetPropertyValue<IEnumerable>(item, ChildrenPath);
        var children = new List<CircleNode>();
        if (childrenEnumerable is IEnumerable childEnum)
        {
            foreach (var c in childEnum)
            {
                if (c == null) continue;
                var cHierarchy = ReadNodeFromItem(c, visiting);
                if (cHierarchy != null) children.Add(cHierarchy);
            }
        }

        // If value is 0 but children exist, sum children
        if (value <= 0 && children.Count > 0)
            value = children.Sum(c => c.Value);

        // Leaving the path here means an object shared by two parents is read in both places; only
        // true cycles are cut. Since children are built first, a parent with value zero or less
        // takes the sum of its children's values, which may be derived themselves.
        visiting.Remove(item);
        return new CircleNode { Label = label, Value = value, Children = children };
    }

    private class CircleNode
    {
        public string? Label { get; set; }
        public double Value { get; set; }
        public List<CircleNode> Children { get; set; } = new();
    }

    /// <summary>
    /// Depth drives the drawing order, brush and alpha; IsLeaf selects white labels and allows
    /// labels on small circles.
    /// </summary>
    private class PlacedCircle
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Radius { get; set; }
        public string? Label { get; set; }
        public double Value { get; set; }
        public int Depth { get; set; }
        public bool IsLeaf { get; set; }
    }
}
