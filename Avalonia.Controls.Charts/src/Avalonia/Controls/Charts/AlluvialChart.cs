/*
 * Lays out and draws an alluvial flow diagram from two bindable collections: nodes grouped into
 * columns by Step, and links that carry a positive flow between node ids. Drawing runs through two
 * cached passes. EnsureTopologyLayout filters nodes and links and groups the nodes into ascending
 * step columns. EnsureNodeLayout then turns those columns into rectangles sized by each node's
 * share of its column's value. A change to either property, or to a subscribed observable
 * collection, clears both caches through InvalidateAlluvialLayout and requests a redraw. Render
 * draws links as curves between node edges, draws nodes on top, and rebuilds hit regions once the
 * entry animation passes halfway.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls.Charts;

/// <summary>
///     Represents a node in an alluvial/Sankey diagram.
/// </summary>
public class AlluvialNode
{
    /// <summary>
    ///     Gets or sets the unique identifier for this node.
    /// </summary>
    public string Id { get; set; } = "";

    /// <summary>
    ///     Gets or sets the display label for the node.
    /// </summary>
    public string Label { get; set; } = "";

    /// <summary>
    ///     Gets or sets the step (column) this node belongs to.
    /// </summary>
    public int Step { get; set; }

    /// <summary>
    ///     Gets or sets the value represented by this node.
    /// </summary>
    public double Value { get; set; }
}

/// <summary>
///     Represents a link between two nodes in an alluvial/Sankey diagram.
/// </summary>
public class AlluvialLink
{
    /// <summary>
    ///     Gets or sets the source node identifier.
    /// </summary>
    public string Source { get; set; } = "";

    /// <summary>
    ///     Gets or sets the target node identifier.
    /// </summary>
    public string Target { get; set; } = "";

    /// <summary>
    ///     Gets or sets the flow value.
    /// </summary>
    public double Value { get; set; }
}

/// <summary>
///     Alluvial (flow) chart that visualizes flows between categories over multiple stages.
/// </summary>
public class AlluvialChart : ChartBase
{
    /// <summary>
    ///     Defines the Nodes property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<AlluvialNode>?> NodesProperty =
        AvaloniaProperty.Register<AlluvialChart, IEnumerable<AlluvialNode>?>(
            nameof(Nodes));

    /// <summary>
    ///     Defines the Links property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<AlluvialLink>?> LinksProperty =
        AvaloniaProperty.Register<AlluvialChart, IEnumerable<AlluvialLink>?>(
            nameof(Links));

    /// <summary>
    /// Inset from the left, right, top and bottom edges of the plot. It is subtracted twice from
    /// both the width and the height before columns and nodes are placed.
    /// </summary>
    private const double NodePadding = 20;
    /// <summary>
    /// Height of the rectangular hit band built for each link.
    /// </summary>
    private const double BandHeight = 20;
    /// <summary>
    /// Width of every node rectangle. A link starts at its source node's X plus this width.
    /// </summary>
    private const double NodeWidth = 30;
    /// <summary>
    /// Vertical gap left between consecutive nodes in one column.
    /// </summary>
    private const double NodeGap = 5;
    /// <summary>
    /// Holds the collection whose CollectionChanged event is currently handled. This lets the same
    /// instance be unsubscribed later and stops it from being subscribed twice.
    /// </summary>
    private System.Collections.Specialized.INotifyCollectionChanged? nodesNotifyCollection;
    private System.Collections.Specialized.INotifyCollectionChanged? linksNotifyCollection;

    private List<AlluvialNode>? layoutNodes;
    private List<AlluvialLink>? layoutLinks;
    private List<List<AlluvialNode>>? layoutStepNodes;
    /// <summary>
    /// Keyed by node Id with ordinal comparison. Height is the final height before animation.
    /// </summary>
    private Dictionary<string, (double X, double Y, double Height)>? layoutNodeLayouts;
    /// <summary>
    /// The plot rectangle used for the last node layout. A different rectangle forces the positions
    /// to be recomputed even when the data has not changed.
    /// </summary>
    private Rect layoutPlotBounds;

    /// <summary>
    /// Node positions depend on the column grouping, so every path that marks the topology dirty
    /// also marks the node layout dirty.
    /// </summary>
    private bool layoutTopologyDirty = true;
    private bool layoutNodesDirty = true;

    static AlluvialChart()
    {
        // Setting either property triggers a redraw. Clearing the cached layout is handled
        // separately in OnPropertyChanged.
        AffectsRender<AlluvialChart>(NodesProperty, LinksProperty);
    }

    /// <summary>
    ///     Gets or sets the collection of alluvial/Sankey nodes.
    /// </summary>
    public IEnumerable<AlluvialNode>? Nodes
    {
        get => GetValue(NodesProperty);
        set => SetValue(NodesProperty, value);
    }

    /// <summary>
    ///     Gets or sets the collection of alluvial/Sankey links.
    /// </summary>
    public IEnumerable<AlluvialLink>? Links
    {
        get => GetValue(LinksProperty);
        set => SetValue(LinksProperty, value);
    }

    /// <summary>
    ///     Creates an automation peer for accessibility support.
    ///     Provides screen readers with information about the alluvial chart.
    /// </summary>
    /// <returns>An automation peer for this alluvial chart.</returns>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new AlluvialChartAutomationPeer(this);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == NodesProperty)
        {
            // The old collection is detached before the new one is attached. The detach call drops
            // whatever instance is stored, whatever argument is passed.
            SubscribeNodesCollection(change.GetOldValue<IEnumerable<AlluvialNode>?>(), false);
            SubscribeNodesCollection(change.GetNewValue<IEnumerable<AlluvialNode>?>(), true);
            InvalidateAlluvialLayout();
            return;
        }

        if (change.Property == LinksProperty)
        {
            SubscribeLinksCollection(change.GetOldValue<IEnumerable<AlluvialLink>?>(), false);
            SubscribeLinksCollection(change.GetNewValue<IEnumerable<AlluvialLink>?>(), true);
            InvalidateAlluvialLayout();
        }
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        // When live subscriptions come back, the current collections are subscribed again and the
        // layout is rebuilt, because edits made while detached raised no invalidation.
        base.OnLiveCollectionSubscriptionsAttached();
        SubscribeNodesCollection(Nodes, true);
        SubscribeLinksCollection(Links, true);
        InvalidateAlluvialLayout();
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        SubscribeNodesCollection(Nodes, false);
        SubscribeLinksCollection(Links, false);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <summary>
    /// Keeps at most one CollectionChanged subscription. The stored collection is dropped when
    /// unsubscribing or when a different instance is passed. A new one is added only while live
    /// subscriptions are attached and only if it is not already stored. Enumerables without change
    /// notification are never subscribed, so edits to them stay hidden behind the cached topology
    /// until the property is reassigned.
    /// </summary>
    private void SubscribeNodesCollection(IEnumerable<AlluvialNode>? nodes, bool subscribe)
    {
        if (nodesNotifyCollection != null)
        {
            if (!subscribe || !ReferenceEquals(nodes, nodesNotifyCollection))
            {
                nodesNotifyCollection.CollectionChanged -= OnNodesCollectionChanged;
                nodesNotifyCollection = null;
            }
        }

        if (subscribe && AreLiveCollectionSubscriptionsAttached)
        {
            if (nodes is INotifyCollectionChanged notifyCollection &&
                !ReferenceEquals(notifyCollection, nodesNotifyCollection))
            {
                notifyCollection.CollectionChanged += OnNodesCollectionChanged;
                nodesNotifyCollection = notifyCollection;
            }
        }
    }

    /// <summary>
    /// Follows the same rules as SubscribeNodesCollection, applied to Links and to its own stored
    /// instance.
    /// </summary>
    private void SubscribeLinksCollection(IEnumerable<AlluvialLink>? links, bool subscribe)
    {
        if (linksNotifyCollection != null)
        {
            if (!subscribe || !ReferenceEquals(links, linksNotifyCollection))
            {
                linksNotifyCollection.CollectionChanged -= OnLinksCollectionChanged;
                linksNotifyCollection = null;
            }
        }

        if (subscribe && AreLiveCollectionSubscriptionsAttached)
        {
            if (links is INotifyCollectionChanged notifyCollection &&
                !ReferenceEquals(notifyCollection, linksNotifyCollection))
            {
                notifyCollection.CollectionChanged += OnLinksCollectionChanged;
                linksNotifyCollection = notifyCollection;
            }
        }
    }

    private void OnNodesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Any add, remove, move, replace or reset throws away the whole cached layout. Nothing is
        // updated incrementally.
        InvalidateAlluvialLayout();
    }

    private void OnLinksCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateAlluvialLayout();
    }

    /// <summary>
    /// Nulls every cache and raises both dirty flags, so the next Render rebuilds the topology
    /// first and then the node positions.
    /// </summary>
    private void InvalidateAlluvialLayout()
    {
        layoutNodes = null;
        layoutLinks = null;
        layoutStepNodes = null;
        layoutNodeLayouts = null;
        layoutTopologyDirty = true;
        layoutNodesDirty = true;
        InvalidateVisual();
    }

    /// <summary>
    /// Reuses the cached lists unless the topology is dirty or a list is missing. Nodes keep their
    /// source order, but null entries, blank ids and later duplicates of an id are skipped, so the
    /// first occurrence wins. A link survives only if both ends are among the kept ids and its
    /// value is finite and above zero. Because the method ends by marking the node layout dirty,
    /// EnsureNodeLayout recomputes after every rebuild.
    /// </summary>
    private void EnsureTopologyLayout()
    {
        if (!layoutTopologyDirty && layoutNodes != null && layoutLinks != null && layoutStepNodes != null)
        {
            return;
        }

        var nodeIds = new HashSet<string>(StringComparer.Ordinal);
        var validNodes = new List<AlluvialNode>();
        if (Nodes != null)
        {
            foreach (var node in Nodes)
            {
                if (node == null || string.IsNullOrWhiteSpace(node.Id) || !nodeIds.Add(node.Id))
                {
                    continue;
                }

                validNodes.Add(node);
            }
        }

        var validLinks = new List<AlluvialLink>();
        if (Links != null)
        {
            foreach (var link in Links)
            {
                if (link == null || string.IsNullOrWhiteSpace(link.Source) ||
                    string.IsNullOrWhiteSpace(link.Target) ||
                    !nodeIds.Contains(link.Source) || !nodeIds.Contains(link.Target) ||
                    !double.IsFinite(link.Value) || link.Value <= 0)
                {
                    continue;
                }

                validLinks.Add(link);
            }
        }

        // Columns are ordered by ascending Step, and gaps and negative steps are allowed. For
        // example, steps 5, 0 and 2 become three columns in the order 0, 2, 5, while nodes inside
        // a column keep their source order.
        var sortedSteps = new SortedDictionary<int, List<AlluvialNode>>();
        foreach (var node in validNodes)
        {
            if (!sortedSteps.TryGetValue(node.Step, out var stepNodes))
            {
                stepNodes = new List<AlluvialNode>();
                sortedSteps[node.Step] = stepNodes;
            }

            stepNodes.Add(node);
        }

        var orderedStepNodes = new List<List<AlluvialNode>>(sortedSteps.Count);
        foreach (var stepNodes in sortedSteps.Values)
        {
            orderedStepNodes.Add(stepNodes);
        }

        layoutNodes = validNodes;
        layoutLinks = validLinks;
        layoutStepNodes = orderedStepNodes;
        layoutTopologyDirty = false;
        layoutNodesDirty = true;
    }

    /// <summary>
    /// Must run after EnsureTopologyLayout, because it reads layoutStepNodes and layoutNodes. It
    /// recomputes when the layout is flagged dirty, when no layout exists, or when plotBounds
    /// differ from the stored bounds. The bounds are stored before the empty check, so an empty
    /// chart records them as well.
    /// </summary>
    private void EnsureNodeLayout(Rect plotBounds)
    {
        if (!layoutNodesDirty && layoutNodeLayouts != null && layoutPlotBounds == plotBounds)
        {
            return;
        }

        layoutPlotBounds = plotBounds;

        var stepNodes = layoutStepNodes;
        // With no columns the node layout becomes null, and Render then skips all drawing.
        if (stepNodes == null || stepNodes.Count == 0)
        {
            layoutNodeLayouts = null;
            return;
        }

        // Horizontal padding: from 20 to (width - 20)
        var stepSpacing = (plotBounds.Width - (NodePadding * 2)) / (layoutStepNodes.Count + 1);

        var nodeLayouts = new Dictionary<string, (double X, double Y, double Height)>(layoutNodes?.Count ?? 0,
            StringComparer.Ordinal);

        for (var stepIndex = 0; stepIndex < layoutStepNodes.Count; stepIndex++)
        {
            var nodesInStep = layoutStepNodes[stepIndex];
            // Subtracts the top and bottom insets and the gaps between nodes, and floors the
            // result at zero. A height of 300 with three nodes leaves 300 - 40 - 10 = 250.
            var availableHeight = Math.Max(0, plotBounds.Height - (NodePadding * 2) - ((nodesInStep.Count - 1) * NodeGap));

            double totalStepValue = 0;
            foreach (var node in nodesInStep)
            {
                totalStepValue += SanitizeValue(node.Value);
            }

            var currentY = plotBounds.Y + NodePadding; // Top padding

            foreach (var node in nodesInStep)
            {
                var sanitizedNodeValue = SanitizeValue(node.Value);
                // Each node's height is its share of the column total. Values 10, 20 and 30 over
                // 250 give about 41.7, 83.3 and 125. Non-finite or non-positive values count as
                // zero, and if the whole column sums to zero every node gets an equal share.
                var nodeHeight = totalStepValue > 0
                    ? sanitizedNodeValue / totalStepValue * availableHeight
                    : nodesInStep.Count > 0
                        ? availableHeight / nodesInStep.Count
                        : 0;

                // Columns sit one to N spacings in from the left inset, which leaves one spacing
                // free at each end. With a width of 440 and three steps, the spacing is (440 - 40)
                // / 4 = 100, so the columns start at X + 120, 220 and 320.
                var x = plotBounds.X + NodePadding + ((stepIndex + 1) * stepSpacing);

                nodeLayouts[node.Id] = (x, currentY, nodeHeight);
                // Nodes stack downward. With the three heights above, the last node ends at Y +
                // 280, which is exactly the bottom inset.
                currentY += nodeHeight + NodeGap;
            }
        }

        layoutNodeLayouts = nodeLayouts;
        layoutNodesDirty = false;
    }

    /// <summary>
    /// Maps NaN, infinities, zero and negative values to zero, so they add nothing to a column
    /// total and never produce a negative height.
    /// </summary>
    private static double SanitizeValue(double value)
    {
        return double.IsFinite(value) && value > 0 ? value : 0;
    }
    
    /// <summary>
    /// Draws the title, then clears hit regions before any early exit so that stale regions never
    /// outlive a frame. Links are drawn before nodes so the node rectangles cover the ends of the
    /// curves.
    /// </summary>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        if (Bounds.Width <= 0 || Bounds.Height <= 0)
        {
            return;
        }

        var bounds = new Rect(Bounds.Size);
        DrawTitle(context, bounds);

        HitRegions.Clear();

        // Both properties must be set, though either may be empty. If Links is null, no nodes are
        // drawn either.
        if (Nodes == null || Links == null)
        {
            return;
        }

        var plotBounds = GetPlotBoundsWithTitle(bounds);
        EnsureTopologyLayout();
        EnsureNodeLayout(plotBounds);

        var nodes = layoutNodes;
        var links = layoutLinks;
        var nodeLayouts = layoutNodeLayouts;

        // Also stops when every node was filtered out or when no column layout exists.
        if (nodes is not { Count: > 0 } || links == null || nodeLayouts == null)
        {
            return;
        }


        // With animation off, everything is drawn at full progress.
        var easedProgress = IsAnimationEnabled ? EasedProgress : 1.0;

        for (var i = 0; i < links.Count; i++)
        {
            var link = links[i];
            if (!nodeLayouts.TryGetValue(link.Source, out var sourceLayout) ||
                !nodeLayouts.TryGetValue(link.Target, out var targetLayout))
            {
                continue;
            }

            var geometry = new StreamGeometry();

            using (var gctx = geometry.Open())
            {
                // A curve runs from the middle of the source node's right edge to the middle of
                // the target node's left edge.
                var startX = sourceLayout.X + NodeWidth;
                var startY = sourceLayout.Y + (sourceLayout.Height / 2);
                var endX = targetLayout.X;
                var endY = targetLayout.Y + (targetLayout.Height / 2);

                // During animation, the end point slides along the straight line from the start
                // toward the target and reaches it at progress 1.
                var animatedEndX = startX + ((endX - startX) * easedProgress);
                var animatedEndY = startY + ((endY - startY) * easedProgress);

                // Both control points share the horizontal midpoint between the two nodes' left
                // edges. The first stays at the start height and the second at the animated end
                // height, which gives an S-shaped curve that is flat at both ends.
                var c1 = new Point(sourceLayout.X + ((targetLayout.X - sourceLayout.X) / 2.0), startY);
                var c2 = new Point(sourceLayout.X + ((targetLayout.X - sourceLayout.X) / 2.0), animatedEndY);

                gctx.BeginFigure(new Point(startX, startY), false);
                gctx.CubicBezierTo(c1, c2, new Point(animatedEndX, animatedEndY));
                gctx.EndFigure(false);
            }

            // Build a hit region for the link band
            if (easedProgress > 0.5)
            {
                // The band is BandHeight tall and centred on the higher of the two end midpoints.
                // Its width is the animated horizontal distance between the facing node edges,
                // with a minimum of 5. It approximates the curve rather than following it.
                var linkHitRect = new Rect(
                    sourceLayout.X + NodeWidth,
                    Math.Min(sourceLayout.Y + (sourceLayout.Height / 2), targetLayout.Y + (targetLayout.Height / 2)) -
                    (BandHeight / 2),
                    Math.Max(5, (targetLayout.X - sourceLayout.X - NodeWidth) * easedProgress),
                    BandHeight);

                if (IsInteractive())
                {
                    // The index stored here is the link's position in the filtered link list, not
                    // its position in Links.
                    HitRegions.Add(new DataPointHitRegion(linkHitRect, this, i, $"{link.Source} → {link.Target}",
                        link.Value, link));
                }
            }


            // Links take series colours by link index. Solid brushes are faded to 40 percent
            // opacity, scaled by progress, while other brush types keep their own opacity.
            var seriesBrush = GetSeriesBrush(i);
            if (seriesBrush is ISolidColorBrush)
            {
                seriesBrush = SolidBrushCache.GetBrushWithOpacity(seriesBrush, 0.4 * easedProgress);
            }

            // Only a 3-unit stroke is drawn, so a link's value does not change the thickness of
            // its curve.
            context.DrawGeometry(
                null,
                PenCache.GetPen(seriesBrush, 3, null, PenLineCap.Flat, PenLineJoin.Miter), geometry);
        }

        for (var i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            if (!nodeLayouts.TryGetValue(node.Id, out var layout))
            {
                continue;
            }

            // Nodes grow downward from their final top edge while the animation runs.
            var animatedHeight = layout.Height * easedProgress;
            var rect = new Rect(layout.X, layout.Y, NodeWidth, animatedHeight);

            // Uses the node's index in the filtered list, and the label falls back to Id when
            // Label is null.
            if (easedProgress > 0.5 && IsInteractive())
            {
                HitRegions.Add(
                    new DataPointHitRegion(rect, this, i, node.Label ?? node.Id, node.Value, node));
            }

            // Node colours come from the same series palette indexed by node position, so a node
            // and a link with the same index share a colour. Each node also gets a 1-unit white
            // outline.
            var brush = GetSeriesBrush(i);
            context.DrawRectangle(brush, PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter),
                rect);
        }
    }
}
