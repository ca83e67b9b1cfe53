/*
 * Draws a flame graph. Items from ItemsSource are read through configurable label, value and
 * children paths and turned into a FlameItem tree. The tree is painted as stacked boxes whose
 * widths follow value, with the roots in the bottom row and each child row above its parent.
 * Render rebuilds the tree on every pass, sizes rows from the deepest level and recurses through
 * DrawBoxes, which records a hit region for each drawn box. Getters built from the paths are
 * cached per runtime type and dropped whenever a path changes, and colors come from a hash of each
 * label.
 */
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Data;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents an item in a flame graph.
    /// </summary>
    public class FlameItem
    {
        public string? Label { get; set; }
        public double Value { get; set; }
        /// <summary>
        /// Starts as an empty list so DrawBoxes and CalculateMaxDepth can read Count on items built
        /// without children.
        /// </summary>
        public List<FlameItem> Children { get; set; } = new List<FlameItem>();
    }

    /// <summary>
    /// Represents a flame graph for hierarchical data visualization.
    /// </summary>
    public class FlameGraph : ChartBase
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<FlameGraph, IEnumerable?>(nameof(ItemsSource), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<FlameGraph, string?>(nameof(ValuePath), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> LabelPathProperty =
            AvaloniaProperty.Register<FlameGraph, string?>(nameof(LabelPath), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<string?> ChildrenPathProperty =
            AvaloniaProperty.Register<FlameGraph, string?>(nameof(ChildrenPath), null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Getters built from the current LabelPath, ValuePath and ChildrenPath, keyed by each
        /// item's runtime type so a type is inspected once. A null getter in the tuple makes
        /// ConvertToFlameItemInternal fall back to PropertyAccessor.GetPropertyValue for each item.
        /// InvalidateAccessorCache clears the cache because each getter bakes in the path it was
        /// built from.
        /// </summary>
        readonly Dictionary<Type, (Func<object, string?> GetLabel, Func<object, double> GetValue, Func<object, IEnumerable?> GetChildren)> _accessors = new();

        static FlameGraph()
        {
            // Any change to the source or a path causes a redraw. Path changes also drop the
            // cached getters, and a new source moves the collection subscription.
            AffectsRender<FlameGraph>(ItemsSourceProperty, ValuePathProperty, LabelPathProperty, ChildrenPathProperty);
            ItemsSourceProperty.Changed.AddClassHandler<FlameGraph>((x, e) => x.OnItemsChanged(e));
            ValuePathProperty.Changed.AddClassHandler<FlameGraph>((x, _) => x.InvalidateAccessorCache());
            LabelPathProperty.Changed.AddClassHandler<FlameGraph>((x, _) => x.InvalidateAccessorCache());
            ChildrenPathProperty.Changed.AddClassHandler<FlameGraph>((x, _) => x.InvalidateAccessorCache());
        }

        /// <summary>
        /// Restarts the entrance animation only when animation is enabled, so the handlers below
        /// can call it without checking first.
        /// </summary>
        public override void ReplayAnimation()
        {
            if (IsAnimationEnabled)
            {
                base.ReplayAnimation();
            }
        }

        /// <summary>
        /// Moves the collection-changed subscription from the old source to the new one, so edits
        /// to a replaced collection stop triggering redraws.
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
        /// Subscribes after the base has attached its own subscriptions, then replays and redraws
        /// because the source may have changed while detached.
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

        /// <summary>
        /// Width scale is the sum of the root values, and row height is the chart height divided by
        /// the number of levels.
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

            // Cleared before the null-source check so regions from an earlier pass never outlive
            // the data they described.
            HitRegions.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            var titleHeight = MeasureTitleHeight();
            // Leaves a 10-pixel margin left, right and below and starts under the title; a 420×320
            // control with a 20-pixel title gives a 400×290 area at (10, 20).
            var chartBounds = new Rect(10, titleHeight, bounds.Width - 20, bounds.Height - titleHeight - 10);

            var rootItems = GetFlameItems().ToList();
            if (rootItems.Count == 0)
            {
                return;
            }

            var maxDepth = CalculateMaxDepth(rootItems);
            if (maxDepth == 0)
            {
                maxDepth = 1;
            }

            // A zero or negative total would give an infinite or negative scale, so nothing is
            // drawn.
            var totalValue = rootItems.Sum(i => i.Value);
            if (totalValue <= 0)
            {
                return;
            }

            // Example: 290 pixels over 3 levels gives rows about 96.7 high, and 400 pixels over a
            // total of 200 gives 2 pixels per unit of value.
            var boxHeight = chartBounds.Height / (double)maxDepth;
            var widthPerValue = chartBounds.Width / totalValue;

            HitRegions.Clear();
            DrawBoxes(context, rootItems, chartBounds, 0, boxHeight, widthPerValue, chartBounds.Left);
        }

        /// <summary>
        /// Lays siblings left to right from startX, each as wide as its value times widthPerValue,
        /// then recurses into its children starting at the parent's own left edge. Children use the
        /// same scale as the roots, so a child of value 50 is as wide as a root of value 50 rather
        /// than a share of its parent.
        /// </summary>
        void DrawBoxes(DrawingContext context, List<FlameItem>? items, Rect chartBounds, int depth, double boxHeight, double widthPerValue, double startX)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            var currentX = startX;
            foreach (var item in items)
            {
                // A negative value becomes zero width; that box is skipped below along with its
                // children and does not move later siblings.
                var width = item.Value * widthPerValue;
                if (width < 0)
                {
                    width = 0;
                }

                // While animating, each width is scaled by eased progress and the next sibling
                // starts where the scaled box ends, so each row grows out from the left.
                var animatedWidth = width;
                if (IsAnimationEnabled)
                {
                    var eased = EasedProgress;
                    animatedWidth *= eased;
                }

                // Rows grow upward from the bottom edge; with Bottom 310 and boxHeight 100, depth
                // 0 spans 210–310 and depth 1 spans 110–210.
                var yPixel = chartBounds.Bottom - (depth + 1) * boxHeight;

                var box = new Rect(currentX, yPixel, animatedWidth, boxHeight);

                // Children are drawn only under a box that has visible size.
                if (box.Width > 0 && box.Height > 0)
                {
                    var color = GetColorForLabel(item.Label);
                    context.DrawRectangle(color, null, box);

                    if (IsInteractive())
                    {
                        // The index is the region's position in HitRegions, which follows drawing
                        // order: depth-first, each parent before its children.
                        HitRegions.Add(new DataPointHitRegion(box, null, HitRegions.Count, item.Label, item.Value));
                    }

                    // Labels need boxes more than 20 wide and 2 high. Font size is 60% of the row
                    // height held to 8–12, so a 30-pixel row gives 18, clamped to 12.
                    if (!string.IsNullOrEmpty(item.Label) && box.Width > 20 && box.Height > 2)
                    {
                        var typeface = CachedTypeface;
                        var fontSize = Math.Clamp(box.Height * 0.6, 8, 12);
                        var textLayout = new FormattedText(
                            item.Label,
                            CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            fontSize,
                            Brushes.Black);

                        // The layout is limited to the box less a 2-pixel inset and trimmed with
                        // an ellipsis. It is still drawn only when its measured width fits inside
                        // the box, centred vertically.
                        textLayout.MaxTextWidth = box.Width - 4;
                        textLayout.MaxTextHeight = box.Height - 2;
                        textLayout.Trimming = TextTrimming.CharacterEllipsis;

                        if (textLayout.Width < box.Width)
                        {
                            var textX = box.Left + 2;
                            var textY = box.Top + (box.Height - textLayout.Height) / 2;
                            context.DrawText(textLayout, new Point(textX, textY));
                        }
                    }

                    if (item.Children.Count > 0)
                    {
                        DrawBoxes(context, item.Children, chartBounds, depth + 1, boxHeight, widthPerValue, currentX);
                    }
                }

                currentX += animatedWidth;
            }
        }

        /// <summary>
        /// Seeds Random with a hash of the label, so equal labels get equal colors on every render.
        /// Random.Next excludes its upper bound, so hue is 0–54 degrees (red to orange), saturation
        /// is 0.70–0.94 and lightness is 0.50–0.74.
        /// </summary>
        IBrush GetColorForLabel(string? label)
        {
            var hash = GetStableHash(label ?? string.Empty);
            var random = new Random(hash);
            var hue = random.Next(0, 55);
            var saturation = random.Next(70, 95) / 100.0;
            var lightness = random.Next(50, 75) / 100.0;

            var color = HslToColor(hue, saturation, lightness);
            return SolidBrushCache.GetSolidBrush(color, 1.0);
        }

        /// <summary>
        /// Starts at 5381, then multiplies by 33 and adds each character, wrapping on overflow in
        /// the default unchecked context. .NET randomizes string.GetHashCode per process, but this
        /// hash gives the same seed on every run. Example: "a" gives 5381 × 33 + 97 = 177670.
        /// </summary>
        int GetStableHash(string str)
        {
            int hash = 5381;
            foreach (char c in str)
            {
                hash = ((hash << 5) + hash) + c;
            }
            return hash;
        }

        /// <summary>
        /// Converts hue in degrees, with saturation and lightness in 0–1, to an opaque color. Zero
        /// saturation gives a grey of the given lightness. Otherwise q and p bound the channel
        /// range: for l 0.5 and s 0.8, q is 0.9 and p is 0.1. Each channel samples HueToRgb a third
        /// of the hue circle apart.
        /// </summary>
        static Color HslToColor(double h, double s, double l)
        {
            double r, g, b;

            if (s == 0)
            {
                r = g = b = l;
            }
            else
            {
                var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
                var p = 2 * l - q;
                r = HueToRgb(p, q, h / 360.0 + 1.0 / 3.0);
                g = HueToRgb(p, q, h / 360.0);
                b = HueToRgb(p, q, h / 360.0 - 1.0 / 3.0);
            }

            // Each channel is truncated to 0–255 and packed as ARGB with alpha fixed at 0xFF.
            return Color.FromUInt32((uint)(0xFF000000 | (((int)(r * 255)) << 16) | (((int)(g * 255)) << 8) | (int)(b * 255)));
        }

        /// <summary>
        /// Wraps t into 0–1, then follows the piecewise HSL channel curve: it rises from p to q
        /// over the first sixth, holds q until one half, falls back to p by two thirds, and stays
        /// at p after that.
        /// </summary>
        static double HueToRgb(double p, double q, double t)
        {
            if (t < 0)
            {
                t += 1;
            }

            if (t > 1)
            {
                t -= 1;
            }

            if (t < 1.0 / 6.0)
            {
                return p + (q - p) * 6.0 * t;
            }

            if (t < 1.0 / 2.0)
            {
                return q;
            }

            if (t < 2.0 / 3.0)
            {
                return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
            }

            return p;
        }

        /// <summary>
        /// Centres a 16-point bold black title 5 pixels from the top.
        /// </summary>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var titleText = FormattedTextCache.GetFormattedText(Title, 16, Brushes.Black, CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
        }

        /// <summary>
        /// Converts each root on its own. A null root becomes an empty FlameItem of value 0, which
        /// draws nothing, and a root whose conversion returns null is dropped.
        /// </summary>
        List<FlameItem> GetFlameItems()
        {
            var items = new List<FlameItem>();
            if (ItemsSource == null)
            {
                return items;
            }

            foreach (var item in ItemsSource)
            {
                var convertedItem = ConvertToFlameItem(item);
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

        FlameItem? ConvertToFlameItem(object? item)
        {
            // Compares by reference, so distinct objects that are equal by value are both
            // converted.
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            return ConvertToFlameItemInternal(item, visited);
        }

        /// <summary>
        /// Walks an item and its children depth-first. visited holds only the current chain of
        /// ancestors, so an object that reappears beneath itself is dropped, which stops endless
        /// recursion. An object shared by separate branches is converted once per branch, because
        /// it is removed again after its children are done.
        /// </summary>
        FlameItem? ConvertToFlameItemInternal(object? item, HashSet<object> visited)
        {
            if (item == null)
            {
                return new FlameItem();
            }

            if (!visited.Add(item))
            {
                return null;
            }

            var type = item.GetType();

            // Getters are built from the paths current when a type is first seen; an unset path is
            // passed as an empty string.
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
                value = PropertyAccessor.InvokeOrDefault<double>(accessor.GetValue, item, $"reading flame graph value from '{type.Name}'", 0.0);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            var childrenEnumerable = accessor.GetChildren != null ? accessor.GetChildren(item) : PropertyAccessor.GetPropertyValue<IEnumerable?>(item, ChildrenPath);

            var children = new List<FlameItem>();
            if (childrenEnumerable != null)
            {
                foreach (var child in childrenEnumerable)
                {
                    // Null children are skipped outright, unlike null roots, which become empty
                    // items.
                    if (child != null)
                    {
                        var childItem = ConvertToFlameItemInternal(child, visited);
                        if (childItem != null)
                        {
                            children.Add(childItem);
                        }
                    }
                }
            }

            visited.Remove(item);

            return new FlameItem
            {
                Label = label,
                Value = value,
                Children = children
            };
        }

        /// <summary>
        /// Counts levels with the top list as level 1; a root whose child has its own child gives
        /// 3. Items without children contribute currentDepth.
        /// </summary>
        int CalculateMaxDepth(List<FlameItem> items, int currentDepth = 1)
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

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FlameGraphAutomationPeer(this);
        }
    }
}

/// <summary>
/// Presents the graph to accessibility tools as a custom control with the class name FlameGraph.
/// </summary>
internal class FlameGraphAutomationPeer : ChartAutomationPeer
{
    internal FlameGraphAutomationPeer(Avalonia.Controls.Charts.FlameGraph owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        return "FlameGraph";
    }
}
