/*
 * Draws an icicle chart. Items from ItemsSource are read through configurable label, value and
 * children paths into an IcicleItem tree and laid out one level per row when Vertical or per
 * column when Horizontal, with roots at the top or left. Each level splits its parent's span by
 * each child's value divided by the parent's own value, so children fill the parent only as far as
 * their values add up to it. Render rebuilds the tree on each pass, and DrawTiles recurses,
 * painting palette-colored tiles inset by TileGap and recording a hit region for each visible
 * tile. Getters built from the paths are cached per runtime type until a path changes.
 */
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents an item in an icicle chart.
    /// </summary>
    public class IcicleItem
    {
        public string? Label { get; set; }
        public double Value { get; set; }
        /// <summary>
        /// Starts as an empty list so DrawTiles and CalculateMaxDepth can read Count on leaves.
        /// </summary>
        public List<IcicleItem> Children { get; set; } = new List<IcicleItem>();
    }

    /// <summary>
    /// Represents an icicle chart for hierarchical data visualization.
    /// </summary>
    public class IcicleChart : ChartBase
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<IcicleChart, IEnumerable?>(nameof(ItemsSource), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<IcicleChart, string?>(nameof(ValuePath), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> LabelPathProperty =
            AvaloniaProperty.Register<IcicleChart, string?>(nameof(LabelPath), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> ChildrenPathProperty =
            AvaloniaProperty.Register<IcicleChart, string?>(nameof(ChildrenPath), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<IcicleChart, Orientation>(nameof(Orientation), Orientation.Vertical, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Subtracted from both the width and the height of every tile, leaving seams on their
        /// right and bottom edges. Positions still advance by the untrimmed size, so the layout
        /// does not shift.
        /// </summary>
        public static readonly StyledProperty<double> TileGapProperty =
            AvaloniaProperty.Register<IcicleChart, double>(nameof(TileGap), 1.0, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Getters keyed by runtime type and built from the paths in force when the type was first
        /// seen. A null getter in the tuple means each item falls back to
        /// PropertyAccessor.GetPropertyValue. The cache is cleared on any path change.
        /// </summary>
        readonly Dictionary<Type, (Func<object, string?> GetLabel, Func<object, double> GetValue, Func<object, IEnumerable?> GetChildren)> _accessors = new();

        static IcicleChart()
        {
            ItemsSourceProperty.Changed.AddClassHandler<IcicleChart>((x, e) => x.OnItemsChanged(e));
            ValuePathProperty.Changed.AddClassHandler<IcicleChart>((x, _) => x.InvalidateAccessorCache());
            LabelPathProperty.Changed.AddClassHandler<IcicleChart>((x, _) => x.InvalidateAccessorCache());
            ChildrenPathProperty.Changed.AddClassHandler<IcicleChart>((x, _) => x.InvalidateAccessorCache());
            // Orientation and TileGap also cause a redraw, since they change only the layout.
            AffectsRender<IcicleChart>(ItemsSourceProperty, ValuePathProperty, LabelPathProperty, ChildrenPathProperty, OrientationProperty, TileGapProperty);
        }

        /// <summary>
        /// Restarts the entrance animation only when animation is enabled, so callers need not
        /// check first.
        /// </summary>
        public override void ReplayAnimation()
        {
            if (IsAnimationEnabled)
            {
                base.ReplayAnimation();
            }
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

        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double TileGap
        {
            get => GetValue(TileGapProperty);
            set => SetValue(TileGapProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new IcicleChartAutomationPeer(this);
        }

        /// <summary>
        /// Moves the collection-changed subscription from the old source to the new one so the
        /// replaced collection stops triggering redraws.
        /// </summary>
        void OnItemsChanged(AvaloniaPropertyChangedEventArgs e)
        {
            UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, Items_CollectionChanged);
            ReplayAnimation();
        }

        void Items_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <summary>
        /// Subscribes after the base has attached, then replays and redraws in case the source
        /// changed while detached.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            UpdateCollectionChangedSubscription(null, ItemsSource, Items_CollectionChanged);
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <summary>
        /// Unsubscribes before the base detaches, the reverse of the attach order.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            UpdateCollectionChangedSubscription(ItemsSource, null, Items_CollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <summary>
        /// The depth axis is split evenly among levels, and the roots share the full span in
        /// proportion to their values' sum.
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

            // Cleared before any early return so stale regions from a previous pass cannot answer
            // hit tests.
            HitRegions.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            var titleHeight = MeasureTitleHeight();
            var chartBounds = new Rect(10, titleHeight, bounds.Width - 20, bounds.Height - titleHeight - 10);

            var rootItems = GetIcicleItems().ToList();
            if (rootItems.Count == 0)
            {
                return;
            }

            var maxDepth = CalculateMaxDepth(rootItems);
            if (maxDepth == 0)
            {
                maxDepth = 1;
            }

            // A total of zero or less would make every proportion undefined or negative, so
            // nothing is drawn.
            var totalValue = rootItems.Sum(i => i.Value);
            if (totalValue <= 0)
            {
                return;
            }

            var isVertical = Orientation == Orientation.Vertical;
            // The thickness of one level along the depth axis; a 300-pixel-high vertical chart
            // three levels deep gives 100-pixel rows.
            var tileSize = (isVertical ? chartBounds.Height : chartBounds.Width) / maxDepth;

            HitRegions.Clear();
            DrawTiles(context, rootItems, chartBounds, 0, tileSize, totalValue, isVertical);
        }

        /// <summary>
        /// Lays items along the side of chartBounds that runs across the depth axis (the width when
        /// vertical), each taking item.Value / parentTotalValue of it. Example: a 400-pixel span
        /// with roots of 30 and 10 gives 300 and 100; a child of 15 under the 30 root gets 15 / 30
        /// of 300, or 150. If children add up to less than their parent, the rest of its span stays
        /// empty; if more, they run past it.
        /// </summary>
        void DrawTiles(DrawingContext context, List<IcicleItem>? items, Rect chartBounds, int depth, double tileSize, double parentTotalValue, bool vertical)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            // Guards the division below, so a parent whose value is zero or less has no children
            // drawn.
            if (parentTotalValue <= 0)
            {
                return;
            }

            var currentPos = 0.0;
            var index = 0;
            foreach (var item in items)
            {
                var proportion = item.Value / parentTotalValue;
                var tileLength = (vertical ? chartBounds.Width : chartBounds.Height) * proportion;

                // Animation scales each length by eased progress, and the next sibling starts
                // where the scaled tile ends, so every level grows from its starting edge.
                var animatedLength = tileLength;
                if (IsAnimationEnabled)
                {
                    var eased = EasedProgress;
                    animatedLength *= eased;
                }
                Rect tileBounds;

                if (vertical)
                {
                    // Vertical: the position runs along the width and depth moves down from the
                    // top; depth 1 with 100-pixel levels starts at Top + 100 and is 99 high with
                    // the default gap of 1.
                    tileBounds = new Rect(chartBounds.Left + currentPos, chartBounds.Top + depth * tileSize, animatedLength - TileGap, tileSize - TileGap);
                }
                else
                {
                    // Horizontal: depth moves right from the left edge and the position runs down
                    // the height.
                    tileBounds = new Rect(chartBounds.Left + depth * tileSize, chartBounds.Top + currentPos, tileSize - TileGap, animatedLength - TileGap);
                }

                // A tile no longer than TileGap has no positive size and is skipped along with its
                // children. It still advances the position and the color index.
                if (tileBounds.Width > 0 && tileBounds.Height > 0)
                {
                    // The palette index combines depth and sibling position; the third sibling at
                    // depth 2 uses 2 × 10 + 2 = 22.
                    var color = GetSeriesBrush(depth * 10 + index);
                    context.DrawRectangle(color, null, tileBounds);

                    if (IsInteractive())
                    {
                        HitRegions.Add(new DataPointHitRegion(tileBounds, null, HitRegions.Count, item.Label, item.Value));
                    }

                    // Labels need tiles over 20 wide and 12 high. Font size is the smallest of 12,
                    // the height less 2, and 1.5 times the width per character; below 8 no label
                    // is drawn. A 60×20 tile labelled "Files" gives min(12, 18, 18) = 12.
                    if (!string.IsNullOrEmpty(item.Label) && tileBounds.Width > 20 && tileBounds.Height > 12)
                    {
                        var typeface = CachedTypeface;
                        var fontSize = Math.Min(12, Math.Min(tileBounds.Height - 2, tileBounds.Width / item.Label.Length * 1.5));
                        if (fontSize >= 8)
                        {
                            var text = FormattedTextCache.GetFormattedText(item.Label, fontSize, Brushes.White, typeface);
                            // Drawn in white only when the text fits inside a 2-pixel inset on
                            // each side; the text is never trimmed.
                            if (text.Width < tileBounds.Width - 4)
                            {
                                context.DrawText(text, new Point(
                                    tileBounds.Left + 2,
                                    tileBounds.Top + (tileBounds.Height - text.Height) / 2));
                            }
                        }
                    }

                    if (item.Children.Count > 0)
                    {
                        // Children get the parent's untrimmed, animated span across the depth axis
                        // and the full chart extent along it; their depth alone sets how far in
                        // they are drawn.
                        Rect childBounds;
                        if (vertical)
                        {
                            childBounds = new Rect(chartBounds.Left + currentPos,
                                chartBounds.Top,
                                animatedLength,
                                chartBounds.Height);
                        }
                        else
                        {
                            childBounds = new Rect(chartBounds.Left,
                                chartBounds.Top + currentPos,
                                chartBounds.Width,
                                animatedLength);
                        }
                        // The parent's own value, not the sum of its children's values, is the
                        // denominator for their proportions.
                        DrawTiles(context, item.Children, childBounds, depth + 1, tileSize, item.Value, vertical);
                    }
                }

                currentPos += animatedLength;
                index++;
            }
        }

        /// <summary>
        /// Counts levels with the top list as level 1, so a root with one child and a grandchild
        /// gives 3; leaves return currentDepth.
        /// </summary>
        int CalculateMaxDepth(List<IcicleItem> items, int currentDepth = 1)
        {
            var maxDepth = currentDepth;
            foreach (var item in items)
            {
                if (item.Children.Count > 0)
                {
                    maxDepth = Math.Max(maxDepth, CalculateMaxDepth(item.Children, currentDepth + 1));
                }
            }
            return maxDepth;
        }

        /// <summary>
        /// Centres a 14-point bold title 3 pixels from the top in the effective label foreground.
        /// </summary>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var titleText = FormattedTextCache.GetFormattedText(Title, 14, GetEffectiveLabelForeground(), CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 3));
        }

        /// <summary>
        /// Converts each root on its own; a null root becomes an empty item of value 0, and a root
        /// whose conversion returns null is dropped.
        /// </summary>
        List<IcicleItem> GetIcicleItems()
        {
            var items = new List<IcicleItem>();
            if (ItemsSource == null)
            {
                return items;
            }

            foreach (var item in ItemsSource)
            {
                var convertedItem = ConvertToIcicleItem(item);
                if (convertedItem != null)
                {
                    items.Add(convertedItem);
                }
            }

            return items;
        }

        void InvalidateAccessorCache()
        {
            _accessors.Clear();
        }

        IcicleItem? ConvertToIcicleItem(object? item)
        {
            // Compares by reference, so distinct objects that are equal by value both convert.
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            return ConvertToIcicleItemInternal(item, visited);
        }

        /// <summary>
        /// Depth-first walk in which visited holds only the current ancestor chain. An object that
        /// reappears under itself is dropped to end the recursion. One shared by separate branches
        /// converts in each branch, since it is removed once its children are done.
        /// </summary>
        IcicleItem? ConvertToIcicleItemInternal(object? item, HashSet<object> visited)
        {
            if (item == null)
            {
                return new IcicleItem();
            }

            if (!visited.Add(item))
            {
                return null;
            }

            var type = item.GetType();

            // An unset path is passed as an empty string when the getters are first built for a
            // type.
            if (!_accessors.TryGetValue(type, out var accessor))
            {
                var getLabel = PropertyAccessor.CreateGetter<string?>(type, LabelPath ?? string.Empty);
                var getValue = PropertyAccessor.CreateGetter<double>(type, ValuePath ?? string.Empty);
                var getChildren = PropertyAccessor.CreateGetter<IEnumerable?>(type, ChildrenPath ?? string.Empty);

                accessor = (getLabel, getValue, getChildren);
                _accessors[type] = accessor;
            }

            var label = accessor.GetLabel != null ? accessor.GetLabel(item) : PropertyAccessor.GetPropertyValue<string?>(item, LabelPath);

            var value = 0.0;
            if (accessor.GetValue != null)
            {
                // Calls the cached value getter, passing a description that names the type and 0.0
                // as the default.
                value = PropertyAccessor.InvokeOrDefault<double>(accessor.GetValue, item, $"reading icicle value from '{type.Name}'", 0.0);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            var childrenEnumerable = accessor.GetChildren != null ? accessor.GetChildren(item) : PropertyAccessor.GetPropertyValue<IEnumerable?>(item, ChildrenPath);

            var children = new List<IcicleItem>();
            if (childrenEnumerable != null)
            {
                foreach (var child in childrenEnumerable)
                {
                    // Null children are skipped here, whereas null roots become empty items.
                    if (child != null)
                    {
                        var childItem = ConvertToIcicleItemInternal(child, visited);
                        if (childItem != null)
                        {
                            children.Add(childItem);
                        }
                    }
                }
            }

            visited.Remove(item);

            return new IcicleItem
            {
                Label = label,
                Value = value,
                Children = children
            };
        }
    }
}

/// <summary>
/// Presents the chart to accessibility tools as a custom control with a fixed help text. Its name
/// is the chart's Title when one is set, otherwise whatever the base peer supplies.
/// </summary>
internal class IcicleChartAutomationPeer : ChartAutomationPeer
{
    internal IcicleChartAutomationPeer(Avalonia.Controls.Charts.IcicleChart owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "IcicleChart";
    }

    protected override string GetNameCore()
    {
        var chart = (Avalonia.Controls.Charts.IcicleChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
        {
            return chart.Title;
        }
        return base.GetNameCore();
    }

    protected override string GetHelpTextCore()
    {
        return "Icicle chart showing hierarchical data as nested rectangles";
    }
}
