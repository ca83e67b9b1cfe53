using Avalonia.Automation.Peers;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized; // For NotifyCollectionChangedEventHandler

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A radial tree chart control that displays hierarchical data in a circular layout.
    /// </summary>
    public class RadialTreeChart : ChartBase
    {
        private const double DefaultLevelSpacing = 60;

        /// <summary>
        /// Defines the ItemsSource property.
        /// </summary>
        public static readonly StyledProperty<IEnumerable> ItemsSourceProperty =
            AvaloniaProperty.Register<RadialTreeChart, IEnumerable>(nameof(ItemsSource));

        /// <summary>
        /// Defines the ValuePath property.
        /// </summary>
        public static readonly StyledProperty<string> ValuePathProperty =
            AvaloniaProperty.Register<RadialTreeChart, string>(nameof(ValuePath));

        /// <summary>
        /// Defines the LabelPath property.
        /// </summary>
        public static readonly StyledProperty<string> LabelPathProperty =
            AvaloniaProperty.Register<RadialTreeChart, string>(nameof(LabelPath));

        /// <summary>
        /// Defines the ChildrenPath property.
        /// </summary>
        public static readonly StyledProperty<string> ChildrenPathProperty =
            AvaloniaProperty.Register<RadialTreeChart, string>(nameof(ChildrenPath));

        /// <summary>
        /// Defines the NodeSize property.
        /// </summary>
        public static readonly StyledProperty<double> NodeSizeProperty =
            AvaloniaProperty.Register<RadialTreeChart, double>(nameof(NodeSize), 8);

        /// <summary>
        /// Defines the gap between concentric levels. The default value (60) means auto-fit
        /// (levels distribute across the available radius). Any other value enforces that gap,
        /// clamped to at least 1 and at most the auto-fit gap.
        /// </summary>
        public static readonly StyledProperty<double> LevelSpacingProperty =
            AvaloniaProperty.Register<RadialTreeChart, double>(nameof(LevelSpacing), DefaultLevelSpacing);

        static RadialTreeChart()
        {
            AffectsRender<RadialTreeChart>(
                ItemsSourceProperty,
                ValuePathProperty,
                LabelPathProperty,
                ChildrenPathProperty,
                NodeSizeProperty,
                LevelSpacingProperty
            );

            // Add class handlers for property changed events
            ItemsSourceProperty.Changed.AddClassHandler<RadialTreeChart>((x, e) =>
            {
                x.OnItemsSourceChanged(e);
            });

            ValuePathProperty.Changed.AddClassHandler<RadialTreeChart>((x, _) =>
            {
                // Clear parsed-type cache so paths from a different item type are re-evaluated.
                x.ClearParsedTypes();
            });

            LabelPathProperty.Changed.AddClassHandler<RadialTreeChart>((x, _) =>
            {
                x.ClearParsedTypes();
            });

            ChildrenPathProperty.Changed.AddClassHandler<RadialTreeChart>((x, _) =>
            {
                x.ClearParsedTypes();
            });
        }

        // Cache for parsed data per item type - reset on path property changes
        private readonly Dictionary<Type, (Func<object, string> label,
                                          Func<object, double> value,
                                          Func<object, IEnumerable> children)> _parsedTypes = new();

        public override void ReplayAnimation()
        {
            // With animation off, replay is skipped because EasedProgress is not used in that
            // case.
            if (!IsAnimationEnabled) return;
            base.ReplayAnimation();
        }

        /// <summary>
        /// Gets or sets the data source for the radial tree chart.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the path to the value property in the data objects.
        /// </summary>
        public string ValuePath
        {
            get => GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }

        /// <summary>
        /// Gets or sets the path to the label property in the data objects.
        /// </summary>
        public string LabelPath
        {
            get => GetValue(LabelPathProperty);
            set => SetValue(LabelPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the path to the children property in the data objects.
        /// </summary>
        public string ChildrenPath
        {
            get => GetValue(ChildrenPathProperty);
            set => SetValue(ChildrenPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the size of the nodes.
        /// </summary>
        public double NodeSize
        {
            get => GetValue(NodeSizeProperty);
            set => SetValue(NodeSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the gap between concentric levels (same units as the rendered radius).
        /// The default value (60) means auto-fit: levels spread across the available radius,
        /// producing the concentric rings. Any other value enforces that gap, clamped to at
        /// least 1 and at most the auto-fit gap.
        /// </summary>
        public double LevelSpacing
        {
            get => GetValue(LevelSpacingProperty);
            set => SetValue(LevelSpacingProperty, value);
        }



        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer() => new RadialTreeChartAutomationPeer(this);

        private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs args)
        {
            UpdateCollectionChangedSubscription(args.OldValue, args.NewValue, OnCollectionChanged);
            // A new source restarts the entrance animation.
            ReplayAnimation();
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection edits replay the animation and force a redraw, since AffectsRender only
            // reacts when the ItemsSource property itself is replaced.
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <inheritdoc/>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // When subscriptions are re-attached, the handler is hooked back to the current
            // source, and the redraw picks up any changes made while detached.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <inheritdoc/>
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unhooking from the current source stops it from keeping this control alive through
            // the event handler.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <inheritdoc/>
        public override void Render(DrawingContext context)
        {
            base.Render(context);
            // Hit regions are rebuilt on every render, so stale regions from the previous layout
            // never linger.
            HitRegions.Clear();
            var bounds = new Rect(Bounds.Size);

            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // Draw title
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // Get data
            if (ItemsSource == null)
                return;

            var titleHeight = MeasureTitleHeight();
            // The 10-unit side and bottom margins can make the size negative on tiny controls;
            // maxRadius may then go negative too.
            var chartBounds = new Rect(
                10,
                titleHeight,
                bounds.Width - 20,
                bounds.Height - titleHeight - 10);

            // Calculate the center of the radial tree
            var centerX = chartBounds.Left + chartBounds.Width / 2;
            var centerY = chartBounds.Top + chartBounds.Height / 2;

            // Convert data to hierarchical node format — evaluate once to avoid re-evaluating
            // deferred / computed ItemsSource collections during the radial layout pass.
            var nodes = ConvertToHierarchicalNodes().ToList();
            // Materialising the list once keeps layout and drawing on the same snapshot of the
            // source.
            if (nodes.Count == 0) return;

            // Calculate positions for radial tree
            var positions = new List<LayoutNode>();
            CalculateTreePositions(nodes, 0, 0, 2 * Math.PI, positions);

            // Calculate radius layout with padding margins
            var padding = 20;
            var maxRadius = Math.Min(chartBounds.Width, chartBounds.Height) / 2 - padding;
            var maxLevel = positions.Count > 0 ? positions.Max(n => n.Depth) : 0;

            // Derive level spacing from available space — deeper levels lie further out.
            // Each level gets an equal slice of the available radius.
            var autoLevelSpacing = maxLevel > 0 ? maxRadius / (maxLevel + 1) : maxRadius;

            // LevelSpacing default (60) = auto-fit: levels spread across maxRadius.
            // Any other value = that gap, clamped between 1 and the auto-fit gap.
            var levelSpacing = (Math.Abs(LevelSpacing - DefaultLevelSpacing) < double.Epsilon) ? autoLevelSpacing : Math.Min(Math.Max(LevelSpacing, 1), autoLevelSpacing);

            // Draw connection lines using a cached pen
            var linePen = PenCache.GetPen(Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            foreach (var node in positions)
            {
                if (node.Parent != null)
                {
                    // Lines use the full radius without EasedProgress, so during the entrance
                    // animation nodes move outward along lines that are already drawn at their
                    // final positions.
                    var parentR = node.Parent.Depth * levelSpacing + levelSpacing;
                    var childR = node.Depth * levelSpacing + levelSpacing;

                    var x1 = centerX + parentR * Math.Cos(node.Parent.Angle);
                    var y1 = centerY + parentR * Math.Sin(node.Parent.Angle);
                    var x2 = centerX + childR * Math.Cos(node.Angle);
                    var y2 = centerY + childR * Math.Sin(node.Angle);

                    context.DrawLine(linePen, new Point(x1, y1), new Point(x2, y2));
                }
            }

            // Draw nodes with hit regions
            var nodeIndex = 0;
            foreach (var node in positions)
            {
                var r = node.Depth * levelSpacing + levelSpacing;
                // Only the radius animates; the angle is fixed, so nodes slide straight out from
                // the centre.
                var animatedR = r * (IsAnimationEnabled ? EasedProgress : 1.0);
                var x = centerX + animatedR * Math.Cos(node.Angle);
                var y = centerY + animatedR * Math.Sin(node.Angle);

                var seriesBrush = GetSeriesBrush(node.Depth);
                context.DrawEllipse(seriesBrush, null, new Point(x, y), NodeSize, NodeSize);

                // Add hit region for this node once the animation has started
                if (AnimationProgress > 0)
                {
                    // The square is hitRadius wide and centred on the node, so for NodeSize above
                    // 10 it is exactly as wide as the drawn circle (whose radius is NodeSize).
                    var hitRadius = Math.Max(NodeSize * 2, 20); // At least 20px hit area
                    var hitBounds = new Rect(x - hitRadius / 2, y - hitRadius / 2, hitRadius, hitRadius);
                    // nodeIndex counts every node, including non-interactive ones, so the indices
                    // stay aligned with the order of positions.
                    if (IsInteractive()) { HitRegions.Add(new DataPointHitRegion(hitBounds, this, nodeIndex, node.Label ?? string.Empty, node.Value, node, null)); }
                }

                // Draw label
                if (!string.IsNullOrEmpty(node.Label) && NodeSize >= 5)
                {
                    var labelFont = CachedTypeface;
                    var labelText = FormattedTextCache.GetFormattedText(
                        node.Label,
                        10,
                        GetEffectiveLabelForeground(),
                        labelFont);

                    var labelX = x + NodeSize + 2;
                    var labelY = y - labelText.Height / 2;

                    // Draw label background
                    var bgColor = IsDarkMode()
                        ? Color.FromArgb(220, 30, 30, 30)
                        : Color.FromArgb(220, 255, 255, 255);

                    var labelBgRect = new Rect(
                        labelX - 2,
                        labelY - 1,
                        labelText.Width + 4,
                        labelText.Height + 2);

                    context.DrawRectangle(
                        SolidBrushCache.GetSolidBrush(bgColor, 1),
                        null,
                        labelBgRect,
                        2,
                        2);

                    context.DrawText(labelText, new Point(labelX, labelY));
                }

                nodeIndex++;
            }
        }

        private void CalculateTreePositions(List<TreeNode> nodes, int level, double startAngle, double sweepAngle, List<LayoutNode> positions, LayoutNode parent = null)
        {
            if (nodes == null || nodes.Count == 0) return;

            // Each node gets an equal share of its parent's wedge regardless of Value; e.g. three
            // roots split 2π into wedges of 2π/3, and a root's two children split that wedge into
            // π/3 each.
            var nodeAngle = sweepAngle / nodes.Count;
            var currentAngle = startAngle;

            foreach (var node in nodes)
            {
                // The node sits at the centre of its wedge, while children inherit the whole wedge
                // starting at currentAngle, so a single child lands at exactly the same angle as
                // its parent.
                var angle = currentAngle + nodeAngle / 2;
                var position = new LayoutNode
                {
                    Label = node.Label,
                    Value = node.Value,
                    Depth = level,
                    Angle = angle,
                    Parent = parent
                };

                // Parents are added before their children (pre-order), so the line pass always
                // finds a parent already placed and nodeIndex follows depth-first order.
                positions.Add(position);

                // Recursively process children
                if (node.Children.Count > 0)
                {
                    CalculateTreePositions(node.Children, level + 1, currentAngle, nodeAngle, positions, position);
                }

                currentAngle += nodeAngle;
            }
        }
        /// <inheritdoc/>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var titleText = FormattedTextCache.GetFormattedText(
                Title,
                14,
                GetEffectiveLabelForeground(),
                CachedBoldTypeface);
            // The title is centred horizontally and placed 3 units from the top.
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 3));
        }

        private List<TreeNode> ConvertToHierarchicalNodes()
        {
            var result = new List<TreeNode>();

            if (ItemsSource == null)
                return result;

            foreach (var item in ItemsSource)
            {
                var node = CreateHierarchicalData(item);
                if (node != null)
                {
                    result.Add(node);
                }
            }

            return result;
        }
        private void ClearParsedTypes()
        {
            // Clear cache since the paths affect how items are parsed
            _parsedTypes.Clear();
        }
        private TreeNode? CreateHierarchicalData(object? item)
        {
            return CreateHierarchicalData(item, new HashSet<object>(ReferenceEqualityComparer.Instance));
        }

        private TreeNode? CreateHierarchicalData(object? item, HashSet<object> visited)
        {
            if (item == null)
                return null;

            // Guard against circular references
            if (!visited.Add(item))
                return null;

            // Look up or build parsed type once — avoids per-item reflection for LabelPath
            // and lazy prop lookups for ValuePath / ChildrenPath.
            var itemType = item.GetType();

            // Getters are cached per runtime type, so one tree can mix item types; the cache is
            // only valid for the current paths, which is why the path-change handlers clear it.
            if (!_parsedTypes.TryGetValue(itemType, out var parsed))
            {
                var labelFn = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
                var valueFn = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
                var childrenFn = PropertyAccessor.CreateGetter<IEnumerable>(itemType, ChildrenPath ?? string.Empty);
                parsed = (labelFn, valueFn, childrenFn);
                _parsedTypes[itemType] = parsed;
            }

            // When no getter could be built, each item falls back to a per-item path lookup.
            var label = parsed.label != null
                ? parsed.label(item)
                : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);

            double value = 0;
            if (parsed.value != null)
            {
                // Use value with fallback — path may throw for unexpected item types
                value = PropertyAccessor.InvokeOrDefault<double>(
                    parsed.value, item,
                    $"reading radial tree value from '{itemType.Name}'", 0);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            var children = (parsed.children != null)
                ? parsed.children(item)
                : PropertyAccessor.GetPropertyValue<IEnumerable>(item, ChildrenPath);

            var childNodes = new List<TreeNode>();
            if (children != null)
            {
                foreach (var child in children)
                {
                    if (child != null)
                    {
                        var node = CreateHierarchicalData(child, visited);
                        if (node != null) childNodes.Add(node);
                    }
                }
            }

            // Removing the item after its subtree is done limits the check to ancestors, so the
            // same object reached through two separate branches is drawn twice instead of being
            // dropped.
            visited.Remove(item);

            return new TreeNode
            {
                Label = label,
                Value = value,
                Children = childNodes
            };
        }
        private class TreeNode
        {
            public string Label { get; set; }
            public double Value { get; set; }
            public List<TreeNode> Children { get; set; } = new List<TreeNode>();
        }

        private class LayoutNode
        {
            public string Label { get; set; }
            public double Value { get; set; }
            public int Depth { get; set; }
            public double Angle { get; set; }
            public LayoutNode Parent { get; set; }
        }
    }
}
