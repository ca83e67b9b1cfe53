/*
 * Draws a tree from the items in ItemsSource, reading each item's label, children and distance
 * through the configurable LabelPath, ChildrenPath and DistancePath. Render turns the items into
 * ModelNode trees through BuildNode, which caches getters per runtime type and guards against
 * cycles. It then copies only the first root into LayoutNode2 objects that carry depth, and places
 * every node with AssignPositions. The finished layout is fitted and centered in the plot area by
 * a single transform, which also applies the entrance animation scale. Links are drawn before
 * labels, and a hit region is recorded for each node. Changing any path clears the getter cache,
 * and collection changes replay the animation and redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

namespace Avalonia.Controls.Charts;

public class DendrogramChart : ChartBase
{
    /// <summary>
    /// Getters keyed by an item's runtime type, built from the path values current when first used.
    /// The path change handlers empty this cache so that getters built from an old path are not
    /// reused.
    /// </summary>
    private readonly Dictionary<Type, (Func<object, string?> Label, Func<object, System.Collections.IEnumerable?> Children, Func<object, double> Distance)> _binding_accessors = new();
    /// <summary>
    /// Text color for labels on non-leaf (cluster) nodes; leaf labels use the theme text brush.
    /// </summary>
    private static readonly Color _branch_stroke = Color.Parse("#666666");

    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<DendrogramChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<DendrogramChart, string?>(nameof(LabelPath));

    public static readonly StyledProperty<string?> ChildrenPathProperty =
        AvaloniaProperty.Register<DendrogramChart, string?>(nameof(ChildrenPath));

    public static readonly StyledProperty<string?> DistancePathProperty =
        AvaloniaProperty.Register<DendrogramChart, string?>(nameof(DistancePath));

    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<DendrogramChart, Orientation>(nameof(Orientation));

    public static readonly StyledProperty<DendrogramLinkStyle> LinkStyleProperty =
        AvaloniaProperty.Register<DendrogramChart, DendrogramLinkStyle>(nameof(LinkStyle), DendrogramLinkStyle.Elbow);

    public static readonly StyledProperty<double> LeafSpacingProperty =
        AvaloniaProperty.Register<DendrogramChart, double>(nameof(LeafSpacing), 25.0);

    static DendrogramChart()
    {
        // A change to any of these properties causes a re-render.
        AffectsRender<DendrogramChart>(
            ItemsSourceProperty,
            LabelPathProperty,
            ChildrenPathProperty,
            DistancePathProperty,
            OrientationProperty,
            LinkStyleProperty,
            LeafSpacingProperty);

        // Moves the collection-changed handler to the new source and restarts the entrance
        // animation.
        ItemsSourceProperty.Changed.AddClassHandler<DendrogramChart>((x, e) => { x.OnItemsSourceChanged(e); });
        // The cached getters were built from the old path, so they are dropped and rebuilt on the
        // next render.
        LabelPathProperty.Changed.AddClassHandler<DendrogramChart>((x, _) => { x.ClearAccessors(); });
        ChildrenPathProperty.Changed.AddClassHandler<DendrogramChart>((x, _) => { x.ClearAccessors(); });
        DistancePathProperty.Changed.AddClassHandler<DendrogramChart>((x, _) => { x.ClearAccessors(); });
    }

    /// <summary>
    /// Restarts the entrance animation only when animation is enabled, so with it disabled nothing
    /// is restarted.
    /// </summary>
    public override void ReplayAnimation()
    {
        if (IsAnimationEnabled)
        {
            base.ReplayAnimation();
        }
    }

    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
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

    public string? DistancePath
    {
        get => GetValue(DistancePathProperty);
        set => SetValue(DistancePathProperty, value);
    }

    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public DendrogramLinkStyle LinkStyle
    {
        get => GetValue(LinkStyleProperty);
        set => SetValue(LinkStyleProperty, value);
    }

    public double LeafSpacing
    {
        get => GetValue(LeafSpacingProperty);
        set => SetValue(LeafSpacingProperty, value);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new DendrogramChartAutomationPeer(this);
    }

    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // Passes the old and new source so the collection-changed handler follows whichever
        // collection is current.
        UpdateCollectionChangedSubscription(args.OldValue, args.NewValue, OnCollectionChanged);
        ReplayAnimation();
    }

    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// On reattach, resubscribes to the current ItemsSource with no previous value, then restarts
    /// the animation and redraws.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes from the current source before the base detach logic runs.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var availableSize = new Rect(Bounds.Size);
        if (availableSize.Width <= 0 || availableSize.Height <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, availableSize);
        }

        // Cleared before the null check so stale tooltip regions do not outlive a removed source.
        HitRegions.Clear();
        if (ItemsSource == null)
        {
            return;
        }

        // Calculate area for dendrogram
        double titleSpace = MeasureTitleHeight();
        // Leaves a 40 px left margin, 20 px right, titleSpace + 10 on top and 20 at the bottom.
        // For example, 400x300 bounds with a 20 px title give an area of (40, 30, 340, 250).
        var area = new Rect(
            40,
            titleSpace + 10,
            availableSize.Width - 60,
            availableSize.Height - titleSpace - 30);

        if (area.Width <= 0 || area.Height <= 0)
        {
            return;
        }

        // Build dendrogram node tree
        var rootNodes = BuildNodes();
        if (rootNodes.Count == 0)
        {
            return;
        }

        // Only the first root that was built is laid out and drawn; any further roots are ignored.
        var root = rootNodes[0];
        var layoutNode = BuildLayoutNode(root, null, 0);
        int leafCount = CountLeaves(layoutNode);

        if (leafCount == 0)
        {
            return;
        }

        // Assign leaf indices and calculate positions
        int leafIndex = 0;
        // Clamped to at least 1 so that a root-only tree still gives a positive depth scale in the
        // depth-based fallback.
        int maxDepth = Math.Max(CalculateMaxDepth(layoutNode), 1);
        double maxDistance = CalculateMaxDistance(layoutNode);
        // leafIndex is shared by reference, so leaves take consecutive slots in the order the
        // depth-first walk reaches them.
        AssignPositions(layoutNode, ref leafIndex, area, leafCount, maxDepth, maxDistance);

        // Get all nodes for drawing
        var allNodes = CollectAllNodes(layoutNode);

        // Calculate dynamic bounds of the dendrogram layout
        var dendrogramBounds = GetDendrogramBounds(allNodes);

        // Calculate scale and offset to fit within viewport
        var scaleX = area.Width / Math.Max(dendrogramBounds.Width, 1);
        // The fit scale is capped at 1, so the layout only ever shrinks to fit. For example,
        // bounds 500 wide in a 340 wide area give scaleX 0.68.
        var scaleY = area.Height / Math.Max(dendrogramBounds.Height, 1);
        var scale = Math.Min(scaleX, scaleY);
        scale = Math.Min(scale, 1.0);

        var scaledWidth = dendrogramBounds.Width * scale;
        var scaledHeight = dendrogramBounds.Height * scale;

        // Centers the scaled bounds in the area; subtracting Left * scale cancels the bounds' own
        // origin, which is usually not zero.
        var offsetX = area.Left + (area.Width - scaledWidth) / 2 - dendrogramBounds.Left * scale;
        var offsetY = area.Top + (area.Height - scaledHeight) / 2 - dendrogramBounds.Top * scale;

        double animationProgress = 1.0;
        if (IsAnimationEnabled)
        {
            animationProgress = EasedProgress;
        }

        // Apply transform for scaling and centering
        var transform = Matrix.CreateScale(scale, scale) * Matrix.CreateTranslation(offsetX, offsetY);

        // Apply entrance animation (scale from center)
        var centerX = dendrogramBounds.Center.X;
        var centerY = dendrogramBounds.Center.Y;
        // Scales by animation progress about the center of the layout bounds. At progress 1 this
        // is the identity, and at 0 the whole drawing collapses to a point.
        var animScale = Matrix.CreateTranslation(-centerX, -centerY) *
                        Matrix.CreateScale(animationProgress, animationProgress) *
                        Matrix.CreateTranslation(centerX, centerY);
        transform = transform * animScale;

        using (context.PushTransform(transform))
        {
            // Draw links first so nodes render on top
            var linkPen = PenCache.GetPen(GetAccessibleTextBrush(), 1.5 / scale, null, PenLineCap.Flat, PenLineJoin.Bevel);
            DrawLinks(context, layoutNode, linkPen);

            // Draw nodes last so they render on top of links
            DrawNodes(context, allNodes, scale);

            // Record hit regions for tooltips
            if (AnimationProgress > 0)
            {
                HitRegions.Clear();
                int regionIndex = 0;
                foreach (var node in allNodes)
                {
                    var isLeaf = node.Children.Count == 0;
                    // Dividing by scale makes the boxes about 20 px (leaf) or 15 px (cluster)
                    // across once drawn.
                    double nodeSize = isLeaf ? 20 / scale : 15 / scale;
                    var hitRect = new Rect(
                        node.X - nodeSize / 2,
                        node.Y - nodeSize / 2,
                        nodeSize,
                        nodeSize);

                    // regionIndex advances only for regions that are added, so indices stay
                    // consecutive.
                    if (IsInteractive())
                    {
                        HitRegions.Add(new DataPointHitRegion(
                            hitRect, this, regionIndex++,
                            node.Label ?? (isLeaf ? "Leaf" : "Cluster"),
                            node.Depth, node, null));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recursive pre-order walk. Elbow links in horizontal layout run along the parent's row to the
    /// child's X and then to the child. In vertical layout they run down the parent's column to the
    /// child's Y and then across. Straight links join the two points directly.
    /// </summary>
    private void DrawLinks(DrawingContext context, LayoutNode2 node, IPen pen)
    {
        foreach (var child in node.Children)
        {
            if (Orientation == Orientation.Horizontal)
            {
                if (LinkStyle == DendrogramLinkStyle.Elbow)
                {
                    context.DrawLine(pen, new Point(node.X, node.Y), new Point(child.X, node.Y));
                    context.DrawLine(pen, new Point(child.X, node.Y), new Point(child.X, child.Y));
                }
                else
                {
                    context.DrawLine(pen, new Point(node.X, node.Y), new Point(child.X, child.Y));
                }
            }
            else
            {
                if (LinkStyle == DendrogramLinkStyle.Elbow)
                {
                    context.DrawLine(pen, new Point(node.X, node.Y), new Point(node.X, child.Y));
                    context.DrawLine(pen, new Point(node.X, child.Y), new Point(child.X, child.Y));
                }
                else
                {
                    context.DrawLine(pen, new Point(node.X, node.Y), new Point(child.X, child.Y));
                }
            }

            DrawLinks(context, child, pen);
        }
    }

    /// <summary>
    /// Only nodes with a non-empty label are drawn. The font sizes are divided by scale so text
    /// stays readable when the layout shrinks. Scale is floored at 0.5, so labels are at most 22
    /// and clusters at most 18. At scale 1, labels are 11 and clusters 9.
    /// </summary>
    private void DrawNodes(DrawingContext context, List<LayoutNode2> allNodes, double scale)
    {
        var typeface = CachedTypeface;
        var textBrush = GetAccessibleTextBrush();

        double labelFontSize = Math.Max(9, 11.0 / Math.Max(scale, 0.5));
        double clusterFontSize = Math.Max(8, 9.0 / Math.Max(scale, 0.5));
        // A mostly opaque backdrop in the opposite tone to the text keeps labels legible where
        // they overlap links.
        var textOutlineBrush = IsDarkMode()
            ? SolidBrushCache.GetSolidBrush(Color.FromArgb(220, 30, 30, 30), 1.0)
            : SolidBrushCache.GetSolidBrush(Color.FromArgb(220, 255, 255, 255), 1.0);
        // About 2 px of padding on screen around each label; the 0.3 floor limits its growth at
        // tiny scales.
        double outlineDx = 2.0 / Math.Max(scale, 0.3);

        foreach (var node in allNodes.Where(n => !string.IsNullOrEmpty(n.Label)))
        {
            bool isLeaf = node.Children.Count == 0;
            double fontSize = isLeaf ? labelFontSize : clusterFontSize;
            IBrush brush = isLeaf ? textBrush : SolidBrushCache.GetSolidBrush(_branch_stroke, 1.0);
            var text = FormattedTextCache.GetFormattedText(node.Label, fontSize, brush, typeface);

            double labelX;
            double labelY;

            // Horizontal: leaf labels sit right of the node, vertically centered, and cluster
            // labels are centered 3 px above it. Vertical: leaf labels are centered below the
            // node, and cluster labels sit left of it.
            if (Orientation == Orientation.Horizontal)
            {
                if (isLeaf)
                {
                    labelX = node.X + 5;
                    labelY = node.Y - text.Height / 2;
                }
                else
                {
                    labelX = node.X - text.Width / 2;
                    labelY = node.Y - text.Height - 3;
                }
            }
            else
            {
                if (isLeaf)
                {
                    labelX = node.X - text.Width / 2;
                    labelY = node.Y + 5;
                }
                else
                {
                    labelX = node.X - text.Width - 5;
                    labelY = node.Y - text.Height / 2;
                }
            }

            // Draw text outline to separate text from links and nodes
            var textOutlineRect = new Rect(labelX - outlineDx, labelY - outlineDx,
                                           text.Width + outlineDx * 2, text.Height + outlineDx * 2);
            // The corner radius uses the same scale compensation as the padding.
            context.DrawRectangle(textOutlineBrush, null, textOutlineRect,
                                  2.0 / Math.Max(scale, 0.3), 2.0 / Math.Max(scale, 0.3));
            context.DrawText(text, new Point(labelX, labelY));
        }
    }

    /// <summary>
    /// Post-order layout in which leaves get slot positions and each parent is placed only after
    /// all its children. A parent's cross-axis position is the average of its children's. Its
    /// position along the main axis comes from CalculateDistanceFromRoot.
    /// </summary>
    private void AssignPositions(LayoutNode2 node, ref int leafIndex,
        Rect area, int totalLeaves, int maxDepth, double maxDistance)
    {
        // Calculate position based on orientation
        if (node.Children.Count == 0)
        {
            var effectiveSpacing = Math.Max(1, LeafSpacing);
            // Each cell is at least LeafSpacing (floored at 1), so many leaves can spill past the
            // area. The later fit transform shrinks them back. For example, 20 leaves in a height
            // of 250 give 12.5, raised to 25, so they span 500 px.
            var cellWidth = Math.Max(effectiveSpacing, area.Width / Math.Max(totalLeaves, 1));
            var cellHeight = Math.Max(effectiveSpacing, area.Height / Math.Max(totalLeaves, 1));

            if (Orientation == Orientation.Horizontal)
            {
                // Horizontal: leaves on right, root on left
                node.X = area.Right - 20;
                // The leaf is centered in its slot; leafIndex 0 with a 25 px cell lands at Top +
                // 12.5.
                node.Y = area.Top + (leafIndex + 0.5) * cellHeight;
            }
            else
            {
                // Vertical: leaves on bottom, root on top
                node.X = area.Left + (leafIndex + 0.5) * cellWidth;
                node.Y = area.Bottom - 20;
            }
            leafIndex++;
        }
        else
        {
            foreach (var child in node.Children)
            {
                AssignPositions(child, ref leafIndex, area, totalLeaves, maxDepth, maxDistance);
            }

            // Parent is centered between children, with height-based position
            double avgChildPos;
            double availableDimension;

            if (Orientation == Orientation.Horizontal)
            {
                // This averages the children's cross-axis positions rather than their extent, so a
                // parent with unevenly spread children leans toward the denser side.
                avgChildPos = node.Children.Average(c => c.Y);
                availableDimension = area.Width;
            }
            else
            {
                avgChildPos = node.Children.Average(c => c.X);
                availableDimension = area.Height;
            }

            // Calculate distance from root (inverted since root should be at 0)
            // All nodes with equal height share the same distance — correct for flat clusterings
            // where root and all merge leaves are equidistant.
            double distanceFromRoot = CalculateDistanceFromRoot(node, maxDepth, maxDistance) * availableDimension;

            if (Orientation == Orientation.Horizontal)
            {
                node.X = area.Left + distanceFromRoot;
                node.Y = avgChildPos;
            }
            else
            {
                node.X = avgChildPos;
                node.Y = area.Top + distanceFromRoot;
            }
        }
    }

    /// <summary>
    /// Returns the depth of the deepest leaf, where depth 0 is the root.
    /// </summary>
    private int CalculateMaxDepth(LayoutNode2 node)
    {
        if (node.Children.Count == 0)
        {
            return node.Depth;
        }
        return node.Children.Max(c => CalculateMaxDepth(c));
    }

    /// <summary>
    /// Maximum Distance over the whole subtree, including the node itself; leaves contribute their
    /// own value.
    /// </summary>
    private double CalculateMaxDistance(LayoutNode2 node)
    {
        var childMax = node.Children.Count == 0
            ? 0
            : node.Children.Max(CalculateMaxDistance);
        return Math.Max(node.Distance, childMax);
    }

    /// <summary>
    /// With distances, the offset is 1 - Distance / maxDistance. With maxDistance 4, a node at
    /// distance 1 gets 0.75 and the node holding the maximum gets 0. Without distances, depth is
    /// divided by maxDepth + 1, so depth 2 with maxDepth 3 gives 0.5.
    /// </summary>
    private double CalculateDistanceFromRoot(LayoutNode2 node, int maxDepth, double maxDistance)
    {
        // When a distance column is configured and the max height is available, use the normalized
        // height so that every node with equal height (regardless of subtree depth) lands at the
        // same position. This is essential for flat/hierarchical-clustering outputs where root and
        // all leaf merges share the same height.
        if (!string.IsNullOrWhiteSpace(DistancePath) && maxDistance > 0)
        {
            return Math.Clamp(1.0 - node.Distance / maxDistance, 0.0, 1.0);
        }

        // Fallback: position by depth (0 at root).
        return Math.Clamp((double)node.Depth / Math.Max(maxDepth + 1, 1), 0.0, 1.0);
    }

    private int CountLeaves(LayoutNode2 node)
    {
        if (node.Children.Count == 0)
        {
            return 1;
        }
        // A node with no children counts as one leaf; the root alone therefore yields 1.
        return node.Children.Sum(c => CountLeaves(c));
    }

    /// <summary>
    /// Breadth-first walk, so the list is in level order; hit region indices follow this order.
    /// </summary>
    private List<LayoutNode2> CollectAllNodes(LayoutNode2 root)
    {
        var result = new List<LayoutNode2>();
        var queue = new Queue<LayoutNode2>();
        queue.Enqueue(root);

        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            result.Add(node);
            foreach (var child in node.Children)
            {
                queue.Enqueue(child);
            }
        }

        return result;
    }

    /// <summary>
    /// Calculates the actual bounds of all dendrogram nodes for proper centering.
    /// </summary>
    private Rect GetDendrogramBounds(List<LayoutNode2> allNodes)
    {
        if (allNodes.Count == 0)
        {
            return new Rect(0, 0, 0, 0);
        }

        // Pads the node extent by 10 on the left and top, 60 on the right for label text and 20 at
        // the bottom. These margins are in layout units, before scaling.
        var minX = allNodes.Min(n => n.X) - 10;
        var minY = allNodes.Min(n => n.Y) - 10;
        var maxX = allNodes.Max(n => n.X) + 60; // Extra for labels
        var maxY = allNodes.Max(n => n.Y) + 20;

        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Recursively mirrors the model tree, giving the root depth 0 and each child its parent's
    /// depth + 1.
    /// </summary>
    private LayoutNode2 BuildLayoutNode(ModelNode source,
        LayoutNode2? parent, int depth)
    {
        var layoutNode = new LayoutNode2
        {
            Label = source.Label,
            Distance = source.Distance,
            Depth = depth,
            Parent = parent
        };

        foreach (var child in source.Children)
        {
            layoutNode.Children.Add(BuildLayoutNode(child, layoutNode, depth + 1));
        }

        return layoutNode;
    }

    /// <summary>
    /// Each item in ItemsSource is tried as a root; null or rejected items are skipped.
    /// </summary>
    private List<ModelNode> BuildNodes()
    {
        var result = new List<ModelNode>();

        if (ItemsSource == null)
        {
            return result;
        }

        foreach (var item in ItemsSource)
        {
            var node = BuildNode(item);
            if (node != null)
            {
                result.Add(node);
            }
        }

        return result;
    }

    private void ClearAccessors()
    {
        _binding_accessors.Clear();
    }

    private ModelNode? BuildNode(object? item)
    {
        // Each root gets a fresh set. Reference equality ensures that distinct objects which
        // compare equal are not mistaken for one another.
        return BuildNode(item, new HashSet<object>(ReferenceEqualityComparer.Instance));
    }

    private ModelNode? BuildNode(object? item, HashSet<object> visited)
    {
        if (item == null)
        {
            return null;
        }

        // The set holds only the ancestors on the current path, because items are removed on
        // return. A true cycle is therefore cut, while an object shared by two parents is built
        // under each.
        if (!visited.Add(item))
        {
            // Circular reference — skip this subtree
            return null;
        }

        var type = item.GetType();

        // Getters are created once per runtime type from the current paths; an empty string is
        // passed when a path is null.
        if (!_binding_accessors.TryGetValue(type, out var accessors))
        {
            var labelAccessor = PropertyAccessor.CreateGetter<string?>(type, LabelPath ?? string.Empty);
            var childrenAccessor = PropertyAccessor.CreateGetter<System.Collections.IEnumerable?>(type, ChildrenPath ?? string.Empty);
            var distanceAccessor = PropertyAccessor.CreateGetter<double>(type, DistancePath ?? string.Empty);
            accessors = (labelAccessor, childrenAccessor, distanceAccessor);
            _binding_accessors[type] = accessors;
        }

        // When the cached getter gives null, the value is read again by path through
        // GetPropertyValue.
        var label = PropertyAccessor.InvokeOrDefault<string?>(accessors.Label, item, "reading dendrogram label from '" + type.Name + "'", null)
                    ?? PropertyAccessor.GetPropertyValue<string?>(item, LabelPath);

        var childrenValue = PropertyAccessor.InvokeOrDefault<System.Collections.IEnumerable?>(accessors.Children, item, "reading dendrogram children from '" + type.Name + "'", null)
                            ?? PropertyAccessor.GetPropertyValue<System.Collections.IEnumerable?>(item, ChildrenPath);

        // Handle distance property reflection
        var distance = 0.0;
        // Distance is read only when DistancePath is set; otherwise every node keeps 0.
        if (!string.IsNullOrWhiteSpace(DistancePath))
        {
            distance = PropertyAccessor.InvokeOrDefault<double>(accessors.Distance, item, "reading dendrogram distance from '" + type.Name + "'", 0.0);
            // The by-path fallback runs only when no getter was created and the result is zero.
            if (distance == 0 && accessors.Distance == null)
            {
                distance = PropertyAccessor.GetPropertyValue<double>(item, DistancePath);
            }

            // NaN or infinite distances become 0 so they cannot break the normalization in
            // CalculateDistanceFromRoot.
            if (!double.IsFinite(distance))
            {
                distance = 0;
            }
        }

        var children = new List<ModelNode>();

        if (childrenValue != null)
        {
            foreach (var child in childrenValue)
            {
                var childNode = BuildNode(child, visited);
                if (childNode != null)
                {
                    children.Add(childNode);
                }
            }
        }

        // If no label and no children, can't build dendrogram
        if (string.IsNullOrEmpty(label) && children.Count == 0)
        {
            // The item is removed from the path before returning so that it can appear again
            // elsewhere in the tree.
            visited.Remove(item);
            return null;
        }

        visited.Remove(item);

        return new ModelNode
        {
            Label = label,
            Distance = distance,
            Children = children
        };
    }

    /// <summary>
    /// Draws the title in 14 pt bold, centered horizontally, 5 px from the top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var textBrush = GetAccessibleTextBrush();
        var titleText = FormattedTextCache.GetFormattedText(Title, 14, textBrush, CachedBoldTypeface);

        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    private IBrush GetAccessibleTextBrush()
    {
        // Light gray on dark themes and dark slate gray otherwise.
        return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
    }

    /// <summary>
    /// Node class for building dendrogram structure from data.
    /// </summary>
    private class ModelNode
    {
        public string? Label { get; set; }
        public double Distance { get; set; }
        public List<ModelNode> Children { get; set; } = new();
    }

    /// <summary>
    /// Node class with layout information for rendering.
    /// </summary>
    private class LayoutNode2
    {
        public string? Label { get; set; }
        public int Depth { get; set; }
        public double Distance { get; set; }
        /// <summary>
        /// Position in untransformed layout coordinates, set by AssignPositions before the fit
        /// transform is applied.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public LayoutNode2? Parent { get; set; }
        public List<LayoutNode2> Children { get; set; } = new();
    }
}
