/*
 * Draws a hierarchical chart from the first item of ItemsSource, reading each item's label and
 * children through the LabelPath and ChildrenPath property paths. Render drives the work: it asks
 * EnsureRenderLayout for a cached layout. When the cache is stale, the items are converted into
 * LabelNode trees, the root is copied into LayoutNode objects, subtree spans are measured,
 * coordinates are assigned, and the tree is flattened breadth-first. The tree is then fitted into
 * the control with one scale-and-translate matrix. Two dirty flags split the cache: data changes
 * rebuild the tree, while orientation and size changes only recompute positions.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Chart control for rendering organization charts (organizational hierarchies) with hierarchical layouts.
/// </summary>
public class OrganizationChart : ChartBase
{
    /// <summary>
    /// Fill used for node boxes in dark mode only; light mode uses white.
    /// </summary>
    private static readonly Color NodeBackgroundColor = Color.Parse("#333333");
    private LayoutNode? _rootNode;
    private List<LayoutNode>? _flattenedNodes;
    /// <summary>
    /// Set by data-side changes; when true, the next render rebuilds _rootNode from ItemsSource and
    /// forces a relayout.
    /// </summary>
    private bool _isTreeDirty = true;
    /// <summary>
    /// Set by geometry changes; together with _lastBounds and _lastTitleHeight it decides whether
    /// cached positions can be reused.
    /// </summary>
    private bool _isLayoutDirty = true;
    /// <summary>
    /// Maps unscaled layout coordinates into control space; rebuilt along with _drawingScale by
    /// EnsureRenderLayout.
    /// </summary>
    private Matrix _drawingTransform = Matrix.Identity;
    private double _drawingScale = 1.0;
    private Rect _lastBounds;
    /// <summary>
    /// Starts as NaN, which never compares equal, so the first render can't match the cache even
    /// when the title height is zero.
    /// </summary>
    private double _lastTitleHeight = double.NaN;

    /// <summary>
    /// Intermediate tree read from the data items, holding only label text and children, before any
    /// layout is done.
    /// </summary>
    private class LabelNode
    {
        public string Label { get; set; } = string.Empty;
        public List<LabelNode> Children { get; set; } = new();
    }

    /// <summary>
    /// Render-side copy of the LabelNode tree that carries positions: X and Y are the top-left
    /// corner in unscaled layout units, and SubtreeSize is the span the subtree takes along the
    /// sibling axis (width when vertical, height when horizontal).
    /// </summary>
    private class LayoutNode
    {
        public string Label { get; set; } = string.Empty;
        public double X { get; set; }
        public double Y { get; set; }
        public double SubtreeSize { get; set; }
        public LayoutNode? Parent { get; set; }
        public List<LayoutNode> Children { get; set; } = new();
    }

    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<OrganizationChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="LabelPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<OrganizationChart, string?>(nameof(LabelPath));

    /// <summary>
    /// Defines the <see cref="ChildrenPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ChildrenPathProperty =
        AvaloniaProperty.Register<OrganizationChart, string?>(nameof(ChildrenPath));

    /// <summary>
    /// Defines the <see cref="Orientation"/> property.
    /// </summary>
    public static readonly StyledProperty<global::Avalonia.Layout.Orientation> OrientationProperty =
        AvaloniaProperty.Register<OrganizationChart, global::Avalonia.Layout.Orientation>(nameof(Orientation), global::Avalonia.Layout.Orientation.Vertical);

    /// <summary>
    /// Defines the <see cref="NodeWidth"/> property.
    /// </summary>
    public static readonly StyledProperty<double> NodeWidthProperty =
        AvaloniaProperty.Register<OrganizationChart, double>(nameof(NodeWidth), 120.0);

    /// <summary>
    /// Defines the <see cref="NodeHeight"/> property.
    /// </summary>
    public static readonly StyledProperty<double> NodeHeightProperty =
        AvaloniaProperty.Register<OrganizationChart, double>(nameof(NodeHeight), 50.0);

    /// <summary>
    /// Defines the <see cref="NodeGap"/> property.
    /// </summary>
    public static readonly StyledProperty<double> NodeGapProperty =
        AvaloniaProperty.Register<OrganizationChart, double>(nameof(NodeGap), 30.0);

    static OrganizationChart()
    {
        // Every listed property repaints; OnPropertyChanged additionally decides which cached
        // state is discarded.
        Visual.AffectsRender<OrganizationChart>(
            ItemsSourceProperty,
            LabelPathProperty,
            ChildrenPathProperty,
            OrientationProperty,
            NodeWidthProperty,
            NodeHeightProperty,
            NodeGapProperty
        );
    }

    /// <summary>
    /// Gets or sets the source collection for the chart.
    /// </summary>
    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path used to get the label of each item.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path used to get the children of each item.
    /// </summary>
    public string? ChildrenPath
    {
        get => GetValue(ChildrenPathProperty);
        set => SetValue(ChildrenPathProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the chart grows vertically or horizontally.
    /// </summary>
    public global::Avalonia.Layout.Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of the nodes in logical pixels.
    /// </summary>
    public double NodeWidth
    {
        get => GetValue(NodeWidthProperty);
        set => SetValue(NodeWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the height of the nodes in logical pixels.
    /// </summary>
    public double NodeHeight
    {
        get => GetValue(NodeHeightProperty);
        set => SetValue(NodeHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets the gap between nodes in logical pixels.
    /// </summary>
    public double NodeGap
    {
        get => GetValue(NodeGapProperty);
        set => SetValue(NodeGapProperty, value);
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // A new source moves the change subscription from the old collection to the new one and
        // throws away the whole tree.
        if (change.Property == ItemsSourceProperty)
        {
            UpdateCollectionChangedSubscription(change.GetOldValue<System.Collections.IEnumerable?>(), change.GetNewValue<System.Collections.IEnumerable?>(), OnCollectionChanged);
            ResetCachedModelState();
        }
        else if (change.Property == LabelPathProperty || change.Property == ChildrenPathProperty)
        {
            // Path changes alter what is read from each item, so the compiled accessors and the
            // tree are dropped as well.
            ResetCachedModelState();
        }
        else if (change.Property == OrientationProperty ||
                 change.Property == NodeWidthProperty ||
                 change.Property == NodeHeightProperty ||
                 change.Property == NodeGapProperty)
        {
            // Pure geometry changes keep _rootNode and only recompute positions.
            ResetCachedLayoutState();
        }
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Re-subscribes to the current source and rebuilds, since changes made while detached were
        // not observed.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        ResetCachedModelState();
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <summary>
    /// Any change notification from the source rebuilds the full tree; nothing is updated
    /// incrementally.
    /// </summary>
    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ResetCachedModelState();
    }

    /// <summary>
    /// Clears the per-type accessor cache, the tree and the layout, restarts the entry animation
    /// and schedules a repaint; the tree itself is rebuilt lazily during the next Render.
    /// </summary>
    private void ResetCachedModelState()
    {
        ResetCachedNamedPropertyBindings();
        _rootNode = null;
        _flattenedNodes = null;
        _isTreeDirty = true;
        _isLayoutDirty = true;
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Keeps the built tree but forces EnsureRenderLayout to recompute sizes, positions and the
    /// transform.
    /// </summary>
    private void ResetCachedLayoutState()
    {
        _flattenedNodes = null;
        _isLayoutDirty = true;
        InvalidateVisual();
    }

    /// <inheritdoc/>
    public override void ReplayAnimation()
    {
        // The animation is restarted only when enabled; otherwise the base call is skipped
        // entirely.
        if (IsAnimationEnabled)
        {
            base.ReplayAnimation();
        }
    }

    /// <inheritdoc/>
    protected override AutomationPeer? OnCreateAutomationPeer() => new OrganizationChartAutomationPeer(this);

    /// <inheritdoc/>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Works in local coordinates with the origin at the control's top-left.
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // The title is still drawn when there is no source.
        if (ItemsSource == null) return;

        var titleHeight = MeasureTitleHeight();
        // Returns false for an empty tree or when no space is left after the title and margins;
        // then nothing beyond the title is drawn.
        if (!EnsureRenderLayout(bounds, titleHeight)) return;

        using (context.PushTransform(_drawingTransform))
        {
            // Stroke thickness is divided by the scale so that after the transform the lines are
            // one logical pixel wide; at scale 0.5 the pen is 2 units and draws as 1.
            var branchPen = PenCache.GetPen(GetForegroundBrush(), 1.0 / _drawingScale, null, PenLineCap.Flat, PenLineJoin.Miter);

            // All connectors are drawn in a first pass so the node boxes drawn afterwards cover
            // the line ends.
            foreach (var node in _flattenedNodes!)
            {
                if (node.Parent != null)
                {
                    DrawBranch(context, branchPen, node.Parent, node);
                }
            }

            foreach (var node in _flattenedNodes!)
            {
                DrawNode(context, node, _drawingScale);
            }
        }
    }

    private void DrawNode(DrawingContext context, LayoutNode node, double scale)
    {
        // The box grows from its centre as the animation runs: with NodeWidth 120 and progress
        // 0.5, the width is 60 and the box is inset 30 on each side.
        var progress = EasedProgress;
        var currentWidth = NodeWidth * progress;
        var currentHeight = NodeHeight * progress;
        var currentX = (NodeWidth - currentWidth) / 2;
        var currentY = (NodeHeight - currentHeight) / 2;

        var rect = new Rect(node.X + currentX, node.Y + currentY, currentWidth, currentHeight);

        IBrush backgroundBrush = IsDarkMode() ? SolidBrushCache.GetSolidBrush(NodeBackgroundColor, 1.0) : Brushes.White;
        context.DrawRectangle(
            backgroundBrush,
            PenCache.GetPen(GetForegroundBrush(), 1.0 / scale, null, PenLineCap.Flat, PenLineJoin.Miter),
            rect,
            4 * AnimationProgress,
            4 * AnimationProgress
        );

        if (!string.IsNullOrEmpty(node.Label))
        {
            // Font size is set in layout units and then shrunk by the transform, so dividing by
            // the scale keeps on-screen text near 12: at scale 0.5 it is 24 units, drawn as 12.
            // The scale never exceeds 1 and the divisor is floored at 0.5, so the size stays
            // between 12 and 24 before the animation factor.
            var fontSize = Math.Max(10, 12.0 / Math.Max(scale, 0.5)) * AnimationProgress;
            // Early in the animation the text would be too small, so the label is skipped while
            // the rectangle still appears.
            if (fontSize < 1) return;

            var formattedText = FormattedTextCache.GetFormattedText(node.Label, fontSize, GetForegroundBrush(), CachedSemiBoldTypeface);

            // Clipping to the animated rectangle hides text that spills past a growing box or a
            // label wider than NodeWidth; the text itself is centred on the full-size node.
            using (context.PushClip(rect))
            {
                context.DrawText(formattedText, new Point(
                    node.X + (NodeWidth - formattedText.Width) / 2,
                    node.Y + (NodeHeight - formattedText.Height) / 2));
            }
        }
    }

    /// <summary>
    /// Draws an elbow connector of three straight segments that turns at the midpoint between the
    /// parent's edge and the child's edge.
    /// </summary>
    private void DrawBranch(DrawingContext context, IPen pen, LayoutNode parent, LayoutNode child)
    {
        if (Orientation == global::Avalonia.Layout.Orientation.Horizontal)
        {
            // Runs from the parent's right-middle to the child's left-middle. All children share
            // the same X, so their vertical runs at midX overlap into one line.
            var parentRight = new Point(parent.X + NodeWidth, parent.Y + NodeHeight / 2);
            var childLeft = new Point(child.X, child.Y + NodeHeight / 2);

            var midX = parentRight.X + (childLeft.X - parentRight.X) / 2;

            context.DrawLine(pen, parentRight, new Point(midX, parentRight.Y));
            context.DrawLine(pen, new Point(midX, parentRight.Y), new Point(midX, childLeft.Y));
            context.DrawLine(pen, new Point(midX, childLeft.Y), childLeft);
        }
        else
        {
            // Runs from the parent's bottom centre to the child's top centre. All children share
            // the same Y, so their horizontal runs at midY form one shared bar.
            var parentBottom = new Point(parent.X + NodeWidth / 2, parent.Y + NodeHeight);
            var childTop = new Point(child.X + NodeWidth / 2, child.Y);

            var midY = parentBottom.Y + (childTop.Y - parentBottom.Y) / 2;

            context.DrawLine(pen, parentBottom, new Point(parentBottom.X, midY));
            context.DrawLine(pen, new Point(parentBottom.X, midY), new Point(childTop.X, midY));
            context.DrawLine(pen, new Point(childTop.X, midY), childTop);
        }
    }

    /// <summary>
    /// Recursively builds the cached runtime tree for rendering.
    /// </summary>
    private LayoutNode BuildNode(LabelNode dataNode, LayoutNode? parent)
    {
        // The Parent link set here is what Render uses to find each connector's start.
        var node = new LayoutNode
        {
            Label = dataNode.Label,
            Parent = parent
        };

        foreach (var childSource in dataNode.Children)
        {
            node.Children.Add(BuildNode(childSource, node));
        }

        return node;
    }

    /// <summary>
    /// Calculates the natural size of subtrees so that parent nodes can be centered.
    /// </summary>
    private void CalculateSubtreeSizes(LayoutNode node)
    {
        // A leaf takes one node slot along the sibling axis; in vertical mode with the defaults
        // this is 120 + 30 = 150.
        if (node.Children.Count == 0)
        {
            node.SubtreeSize = GetNodeSpacing();
        }
        else
        {
            // A parent's span is the sum of its children's spans; three leaves give 450.
            double total = 0;
            foreach (var child in node.Children)
            {
                CalculateSubtreeSizes(child);
                total += child.SubtreeSize;
            }

            node.SubtreeSize = total;
        }

        // Floors every subtree at one node slot.
        node.SubtreeSize = Math.Max(node.SubtreeSize, GetNodeSpacing());
    }

    /// <summary>
    /// Assigns X and Y coordinates to each node in the tree.
    /// </summary>
    private void PositionNodes(LayoutNode node, double currentX, double currentY)
    {
        // Requires CalculateSubtreeSizes to have run first; subtrees are laid side by side in
        // their slots, and each depth level steps by node size plus gap.
        if (Orientation == Layout.Orientation.Vertical)
        {
            PositionNodesVertical(node, currentX, currentY);
        }
        else
        {
            PositionNodesHorizontal(node, currentX, currentY);
        }
    }

    private double GetNodeSpacing() => Orientation == Layout.Orientation.Vertical
        ? NodeWidth + NodeGap
        : NodeHeight + NodeGap;

    private void PositionNodesVertical(LayoutNode node, double currentX, double currentY)
    {
        node.Y = currentY;
        if (node.Children.Count == 0)
        {
            // The slot is NodeWidth + NodeGap wide, so a half-gap inset centres the leaf box in
            // it.
            node.X = currentX + NodeGap / 2;
        }
        else
        {
            var childX = currentX;
            foreach (var child in node.Children)
            {
                // Children go one level down, each starting where the previous sibling's span
                // ended.
                PositionNodes(child, childX, currentY + NodeHeight + NodeGap);
                childX += child.SubtreeSize;
            }

            // The parent is centred over its whole span: for three leaves from currentX 0 the span
            // is 450, so the parent lands at (450 - 120) / 2 = 165, matching the middle leaf at
            // 150 + 15.
            node.X = currentX + (node.SubtreeSize - NodeWidth) / 2;
        }
    }

    private void PositionNodesHorizontal(LayoutNode node, double currentX, double currentY)
    {
        node.X = currentX;
        if (node.Children.Count == 0)
        {
            node.Y = currentY + NodeGap / 2;
        }
        else
        {
            var childY = currentY;
            foreach (var child in node.Children)
            {
                // Mirror of the vertical case: children step right by node width plus gap and
                // stack downward by their spans.
                PositionNodesHorizontal(child, currentX + NodeWidth + NodeGap, childY);
                childY += child.SubtreeSize;
            }

            node.Y = currentY + (node.SubtreeSize - NodeHeight) / 2;
        }
    }

    /// <summary>
    /// Uses breadth-first order, giving the root and then each depth level in turn; the root is
    /// always added, so the list is never empty.
    /// </summary>
    private List<LayoutNode> FlattenNodes(LayoutNode root)
    {
        var list = new List<LayoutNode>();
        var queue = new Queue<LayoutNode>();
        queue.Enqueue(root);
        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            list.Add(node);
            foreach (var child in node.Children)
            {
                queue.Enqueue(child);
            }
        }
        return list;
    }

    /// <inheritdoc/>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        // Fixed 14-point bold title, centred horizontally 5 units from the top.
        var formattedText = FormattedTextCache.GetFormattedText(Title, 14, GetForegroundBrush(), CachedBoldTypeface);
        context.DrawText(formattedText, new Point((bounds.Width - formattedText.Width) / 2, 5));
    }

    /// <summary>
    /// Converts runtime items to an intermediate tree structure using reflection based on LabelPath and ChildrenPath.
    /// </summary>
    private List<LabelNode> GetDataNodes()
    {
        // Every top-level item is converted, though EnsureRenderLayout keeps only the first
        // resulting node as the root.
        var result = new List<LabelNode>();
        if (ItemsSource == null)
            return result;

        // Identity comparison rather than Equals, so distinct items that compare equal both
        // appear, while the same instance reappearing on its own ancestor path is detected.
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        foreach (var item in ItemsSource)
        {
            var node = CreateDataNode(item, visited);
            if (node != null)
            {
                result.Add(node);
            }
        }

        return result;
    }

    /// <summary>
    /// Must run whenever the source or paths change, because the accessors are compiled for one
    /// type and one pair of paths.
    /// </summary>
    private void ResetCachedNamedPropertyBindings()
    {
        _cachedObjectType = null;
        _compiledLabelAccessor = null;
        _compiledChildrenAccessor = null;
    }

    /// <summary>
    /// Recursively creates the intermediate tree structure from a data item.
    /// </summary>
    private LabelNode? CreateDataNode(object? item, HashSet<object> pathObjects)
    {
        if (item == null) return null;

        // If the item is already on the path from the root, returning null cuts the cycle.
        if (!pathObjects.Add(item))
            return null;

        var type = item.GetType();
        // Accessors are cached for the last runtime type seen; alternating item types recompile
        // them each time.
        if (_cachedObjectType != type)
        {
            _cachedObjectType = type;
            _compiledLabelAccessor = PropertyAccessor.CreateGetter<string>(type, LabelPath ?? string.Empty);
            _compiledChildrenAccessor = PropertyAccessor.CreateGetter<System.Collections.IEnumerable>(type, ChildrenPath ?? string.Empty);
        }

        // When no compiled getter was produced, the label is read by property path on the item
        // instead.
        var label = _compiledLabelAccessor != null
            ? _compiledLabelAccessor(item)
            : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);

        System.Collections.IEnumerable? childrenObj = null;
        if (_compiledChildrenAccessor != null)
        {
            // The getter is invoked with a context description and a null default.
            childrenObj = PropertyAccessor.InvokeOrDefault<System.Collections.IEnumerable>(
                _compiledChildrenAccessor,
                item,
                $"reading organization children from '{type.Name}'",
                null);
        }
        else
        {
            childrenObj = PropertyAccessor.GetPropertyValue<System.Collections.IEnumerable>(item, ChildrenPath);
        }

        var childrenNodes = new List<LabelNode>();
        if (childrenObj != null)
        {
            foreach (var child in childrenObj)
            {
                var childNode = CreateDataNode(child, pathObjects);
                if (childNode != null)
                {
                    childrenNodes.Add(childNode);
                }
            }
        }

        // Items with a blank label and no surviving children are dropped; a blank-labelled item
        // with children is kept as an empty box.
        if (string.IsNullOrWhiteSpace(label) && childrenNodes.Count == 0)
        {
            pathObjects.Remove(item);
            return null;
        }

        // Removing on the way out limits the set to the current ancestor chain, so the same
        // instance may still appear under another branch.
        pathObjects.Remove(item);
        return new LabelNode { Label = label ?? string.Empty, Children = childrenNodes };
    }

    /// <summary>
    /// Measures the unscaled logical bounds covered by all laid-out nodes.
    /// </summary>
    private Rect GetLayoutBounds(List<LayoutNode> nodes)
    {
        // The caller must pass a non-empty list; the bounds start from the first node and grow to
        // include each node's full box.
        double minX = nodes[0].X;
        double minY = nodes[0].Y;
        double maxX = nodes[0].X + NodeWidth;
        double maxY = nodes[0].Y + NodeHeight;
        for (int i = 1; i < nodes.Count; i++)
        {
            var n = nodes[i];
            if (n.X < minX) minX = n.X;
            if (n.Y < minY) minY = n.Y;
            var right = n.X + NodeWidth;
            if (right > maxX) maxX = right;
            var bottom = n.Y + NodeHeight;
            if (bottom > maxY) maxY = bottom;
        }

        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    private bool EnsureRenderLayout(Rect bounds, double titleHeight)
    {
        // The tree is rebuilt before the cache check, so a data change always forces a new layout.
        if (_isTreeDirty)
        {
            var dataNodes = GetDataNodes();
            var sourceRoot = dataNodes.Count > 0 ? dataNodes[0] : null;
            _rootNode = sourceRoot != null ? BuildNode(sourceRoot, null) : null;
            _isTreeDirty = false;
            _isLayoutDirty = true;
        }

        // The cached layout is reused only when nothing is dirty and the control size and title
        // height are unchanged.
        if (!_isLayoutDirty && _flattenedNodes != null && _lastBounds == bounds && _lastTitleHeight == titleHeight)
        {
            return _flattenedNodes.Count > 0;
        }

        _lastBounds = bounds;
        _lastTitleHeight = titleHeight;

        // Leaves 20 units left and right, 10 below the title and 20 at the bottom, because the
        // height is reduced by title + 10 + 20.
        var availableBounds = new Rect(20, titleHeight + 10, bounds.Width - 40, bounds.Height - titleHeight - 30);
        if (availableBounds.Width <= 0 || availableBounds.Height <= 0 || _rootNode == null)
        {
            _flattenedNodes = null;
            return false;
        }

        CalculateSubtreeSizes(_rootNode);
        PositionNodes(_rootNode, 0, 0);

        var flattened = FlattenNodes(_rootNode);
        if (flattened.Count == 0)
        {
            _flattenedNodes = null;
            return false;
        }

        var layoutBounds = GetLayoutBounds(flattened);
        if (layoutBounds.Width <= 0 || layoutBounds.Height <= 0)
        {
            _flattenedNodes = null;
            return false;
        }

        // Fits to view without enlarging: an available area of 300 by 200 and a layout of 420 by
        // 80 give min(0.71, 2.5, 1) = 0.71.
        var scaleX = availableBounds.Width / layoutBounds.Width;
        var scaleY = availableBounds.Height / layoutBounds.Height;
        var scale = Math.Min(Math.Min(scaleX, scaleY), 1.0);
        var scaledWidth = layoutBounds.Width * scale;
        var scaledHeight = layoutBounds.Height * scale;
        // Centres the scaled layout in the available area and cancels its own left/top offset; a
        // layout starting at x = 15 at scale 0.5 is shifted left by 7.5.
        var offsetX = availableBounds.Left + (availableBounds.Width - scaledWidth) / 2 - layoutBounds.Left * scale;
        var offsetY = availableBounds.Top + (availableBounds.Height - scaledHeight) / 2 - layoutBounds.Top * scale;

        _flattenedNodes = flattened;
        _drawingScale = scale;
        // Scale is applied first, then translation, so a layout point p maps to p * scale +
        // offset.
        _drawingTransform = Matrix.CreateScale(scale, scale) * Matrix.CreateTranslation(offsetX, offsetY);
        _isLayoutDirty = false;
        return true;
    }

    /// <summary>
    /// Accessor cache filled by CreateDataNode and cleared by ResetCachedNamedPropertyBindings.
    /// </summary>
    private Type? _cachedObjectType;
    private Func<object, string?>? _compiledLabelAccessor;
    private Func<object, System.Collections.IEnumerable?>? _compiledChildrenAccessor;

    private IBrush GetForegroundBrush()
    {
        // Same colour rule is used for branches, node borders, labels and the title.
        return IsDarkMode() ? Brushes.LightGray : Brushes.Black;
    }
}
