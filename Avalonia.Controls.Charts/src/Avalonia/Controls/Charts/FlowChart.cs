/*
 * Draws a flow diagram: nodes in several shapes, edges between them with optional arrowheads and
 * labels, and group rectangles around sets of nodes, each revealed by an animation progress value
 * from 0 to 1. Node, edge and group sequences that don't raise collection change notifications are
 * copied into an observable list when assigned. While the base class reports live subscriptions as
 * attached, the control listens to each sequence, to every item's property changes and to each
 * group's NodeIds collection, and redraws on any of them. Per-item reference counts stop an object
 * listed twice from getting two handlers. Drawing takes node positions from the nodes' own X/Y or
 * from a position map such as the one the layered layout routine builds, and paints groups first,
 * then edges cut at node outlines, then nodes on top.
 */
using System.Collections.Specialized;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Automation;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a flow chart control that visualizes a directed graph of nodes and edges.
/// </summary>
public class FlowChart : GridLineChartBase
{
    /// <summary>
    /// Registered with no default, so the value is null until a sequence is assigned; the getter
    /// then returns null despite its non-nullable type.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<FlowNode>?> NodesProperty =
        AvaloniaProperty.Register<FlowChart, IEnumerable<FlowNode>?>(nameof(Nodes));

    public static readonly StyledProperty<IEnumerable<FlowEdge>?> EdgesProperty =
        AvaloniaProperty.Register<FlowChart, IEnumerable<FlowEdge>?>(nameof(Edges));
        
    /// <summary>
    /// Default radius of 10 on every corner. Drawing RoundedRect nodes and clipping edge ends to
    /// their outline both read this value.
    /// </summary>
    public static readonly StyledProperty<CornerRadius> NodeCornerRadiusProperty =
        AvaloniaProperty.Register<FlowChart, CornerRadius>(nameof(NodeCornerRadius), new CornerRadius(10));

    public static readonly StyledProperty<IEnumerable<FlowGroup>?> GroupsProperty =
        AvaloniaProperty.Register<FlowChart, IEnumerable<FlowGroup>?>(nameof(Groups));

    /// <summary>
    /// Gets or sets the nodes of the flow chart.
    /// </summary>
    public IEnumerable<FlowNode> Nodes
    {
        get => GetValue(NodesProperty);
        // The setter stores a snapshot, not the caller's sequence, unless that sequence already
        // raises change notifications. A plain list is copied without its null entries, so later
        // edits to that list are never seen by the chart.
        set => SetValue(NodesProperty, EnsureStableCollectionSnapshot(value));
    }

    /// <summary>
    /// Gets or sets the edges of the flow chart.
    /// </summary>
    public IEnumerable<FlowEdge> Edges
    {
        get => GetValue(EdgesProperty);
        set => SetValue(EdgesProperty, EnsureStableCollectionSnapshot(value));
    }
        
    /// <summary>
    /// Corner radius used for RoundedRect nodes. When edge ends are clipped, negative values count
    /// as 0 and radii too large for the node are scaled down.
    /// </summary>
    public CornerRadius NodeCornerRadius
    {
        get => GetValue(NodeCornerRadiusProperty);
        set => SetValue(NodeCornerRadiusProperty, value);
    }

    /// <summary>
    /// Gets or sets the groups of the flow chart.
    /// </summary>
    public IEnumerable<FlowGroup> Groups
    {
        get => GetValue(GroupsProperty);
        set => SetValue(GroupsProperty, EnsureStableCollectionSnapshot(value));
    }

    /// <summary>
    /// Used at 10% opacity as the fill of any group that has no Background of its own.
    /// </summary>
    private static readonly Color DefaultGroupColor = Colors.LightGray;
    /// <summary>
    /// How many current references hold each node. The property handler is attached when the count
    /// goes from 0 to 1 and detached when it falls from 1 to 0, so a node listed twice gets one
    /// handler, and removing one copy leaves it attached.
    /// </summary>
    private readonly Dictionary<FlowNode, int> _nodeSubscriptionCounts = new();
    private readonly Dictionary<FlowEdge, int> _edgeSubscriptionCounts = new();
    private readonly Dictionary<FlowGroup, int> _groupSubscriptionCounts = new();

    static FlowChart()
    {
        // A change to any of these four properties causes a re-render. For the three sequences,
        // OnPropertyChanged also calls InvalidateVisual directly.
        AffectsRender<FlowChart>(NodesProperty, EdgesProperty, GroupsProperty, NodeCornerRadiusProperty);
    }

    protected override AutomationPeer OnCreateAutomationPeer() 
        => new ChartAutomationPeer(this);

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // The base class handles its own properties first. The branches below only handle the
        // three sequence properties.
        base.OnPropertyChanged(change);

        if (change.Property == NodesProperty)
        {
            // Old and new values are cast with 'as', so a value of any other type is treated as
            // null. Old items are released, and new items are hooked only while live subscriptions
            // are attached.
            UpdateNodesCollection(change.OldValue as IEnumerable<FlowNode>, change.NewValue as IEnumerable<FlowNode>);
            InvalidateVisual();
        }
        else if (change.Property == EdgesProperty)
        {
            UpdateEdgesCollection(change.OldValue as IEnumerable<FlowEdge>, change.NewValue as IEnumerable<FlowEdge>);
            InvalidateVisual();
        }
        else if (change.Property == GroupsProperty)
        {
            UpdateGroupsCollection(change.OldValue as IEnumerable<FlowGroup>, change.NewValue as IEnumerable<FlowGroup>);
            InvalidateVisual();
        }
    }

    /// <summary>
    /// The base attaches first, so AreLiveCollectionSubscriptionsAttached is already true when the
    /// current sequences are hooked here with no old value.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateNodesCollection(null, Nodes);
        UpdateEdgesCollection(null, Edges);
        UpdateGroupsCollection(null, Groups);
    }

    /// <summary>
    /// Releases this class's collection and item handlers for the current values before the base
    /// class detaches. This is the reverse of the attach order.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateNodesCollection(Nodes, null);
        UpdateEdgesCollection(Edges, null);
        UpdateGroupsCollection(Groups, null);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <summary>
    /// Assigns each node with a non-empty id a rank equal to its longest path from any root, then
    /// stacks ranks as rows. Example: nodes A, B and C with edges A→B, B→C and A→C have in-degrees
    /// 0, 1 and 2. Only A starts in the queue. Processing A ranks B at 1 and C at 1. Processing B
    /// raises C to 2. So A, B and C land in rows 0, 1 and 2.
    /// </summary>
    private static Dictionary<string, Point> ComputeLayout(List<FlowNode> nodes, IEnumerable<FlowEdge>? edges)
    {
        // Nodes with a null or empty id get no position. If none are left, the result is an empty
        // map.
        var validNodes = nodes.Where(n => !string.IsNullOrEmpty(n.Id))
            .Select(n => (node: n, id: n.Id!)).ToList();
        if (validNodes.Count == 0)
            return new Dictionary<string, Point>();

        // Build adjacency and in-degree
        var adjacency = new Dictionary<string, List<string>>();
        var inDegree = new Dictionary<string, int>();
        foreach (var (_, id) in validNodes)
        {
            // Every id starts with no outgoing edges and in-degree 0, so each id used below as a
            // key is already present.
            adjacency[id] = [];
            inDegree[id] = 0;
        }

        if (edges != null)
        {
            foreach (var edge in edges)
            {
                // Edges are ignored if they lack an endpoint id, loop back to their own source, or
                // name an id that isn't a node. A repeated edge is added twice and counted twice
                // in the in-degree, which keeps the decrements below balanced.
                if (string.IsNullOrEmpty(edge.SourceId) || string.IsNullOrEmpty(edge.TargetId))
                    continue;
                if (edge.SourceId == edge.TargetId)
                    continue;
                if (!adjacency.ContainsKey(edge.SourceId) || !inDegree.ContainsKey(edge.TargetId))
                    continue;
                adjacency[edge.SourceId].Add(edge.TargetId);
                inDegree[edge.TargetId]++;
            }
        }

        // BFS longest-path layering (rank = longest path from any root)
        var rank = new Dictionary<string, int>();
        // Roots are the nodes with no incoming edges, queued in their order in the node list.
        var queue = new Queue<string>(validNodes.Where(n => inDegree[n.id] == 0).Select(n => n.id));

        while (queue.Count > 0)
        {
            var id = queue.Dequeue();
            // Only roots can arrive here unranked. Every other node was given a rank by a
            // predecessor before it was queued.
            if (!rank.ContainsKey(id))
                rank[id] = 0;
            foreach (var neighbor in adjacency[id])
            {
                // Keeps the larger rank, so a node reached by paths of several lengths ends on the
                // longest one.
                if (!rank.TryGetValue(neighbor, out var existing) || existing < rank[id] + 1)
                    rank[neighbor] = rank[id] + 1;
                // A node is queued only after all its incoming edges are processed, so its rank is
                // final when it is dequeued. Nodes inside a cycle, and nodes fed by one, never
                // reach zero.
                if (--inDegree[neighbor] == 0)
                    queue.Enqueue(neighbor);
            }
        }

        // Handle cycles: assign remaining nodes to a new last rank
        var maxRank = rank.Count > 0 ? rank.Values.Max() : 0;
        var unranked = validNodes.Where(n => !rank.ContainsKey(n.id)).ToList();
        if (unranked.Count > 0)
        {
            var cycleRank = maxRank + 1;
            foreach (var (_, id) in unranked)
                rank[id] = cycleRank;
        }

        // Group nodes by rank
        var levels = validNodes.GroupBy(n => rank[n.id]).OrderBy(g => g.Key).ToList();

        // Fixed spacing in the same units as node Width and Height: 40 between neighbours in a row
        // and 60 between rows.
        const double horizontalGap = 40;
        const double verticalGap = 60;

        var positions = new Dictionary<string, Point>();
        double y = 0;
        foreach (var level in levels)
        {
            // Within a row, nodes are sorted by id with the default string comparer, so their
            // order doesn't depend on input order.
            var levelNodes = level.OrderBy(n => n.id).ToList();
            // Rows are centred on x = 0. Example: widths 100 and 80 give a total of 100 + 80 + 40
            // = 220. The first node starts at x = -110 and the second at -110 + 140 = 30.
            double totalWidth = levelNodes.Sum(n => n.node.Width) + horizontalGap * (levelNodes.Count - 1);
            double x = -totalWidth / 2;

            // The tallest node sets the row height. The next row starts at y + maxHeight + 60.
            double maxHeight = levelNodes.Max(n => n.node.Height);

            foreach (var (node, id) in levelNodes)
            {
                positions[id] = new Point(x, y);
                x += node.Width + horizontalGap;
            }

            y += maxHeight + verticalGap;
        }

        return positions;
    }

    /// <summary>
    /// The base helper moves the collection-changed handler from the old sequence to the new one.
    /// Old items are always released; releasing an untracked node does nothing.
    /// </summary>
    private void UpdateNodesCollection(IEnumerable<FlowNode>? oldNodes, IEnumerable<FlowNode>? newNodes)
    {
        UpdateCollectionChangedSubscription(oldNodes, newNodes, Nodes_CollectionChanged);

        if (oldNodes != null)
            foreach (var node in oldNodes)
                if (node is not null) UnsubscribeNode(node);

        // New items are hooked only while live subscriptions are attached. Otherwise they are
        // picked up later by OnLiveCollectionSubscriptionsAttached.
        if (newNodes != null && AreLiveCollectionSubscriptionsAttached)
            foreach (var node in newNodes)
                if (node is not null) SubscribeNode(node);
    }

    private void UpdateEdgesCollection(IEnumerable<FlowEdge>? oldEdges, IEnumerable<FlowEdge>? newEdges)
    {
        UpdateCollectionChangedSubscription(oldEdges, newEdges, Edges_CollectionChanged);

        if (oldEdges != null)
            foreach (var edge in oldEdges)
                if (edge is not null) UnsubscribeEdge(edge);

        if (newEdges != null && AreLiveCollectionSubscriptionsAttached)
            foreach (var edge in newEdges)
                if (edge is not null) SubscribeEdge(edge);
    }

    private void UpdateGroupsCollection(IEnumerable<FlowGroup>? oldGroups, IEnumerable<FlowGroup>? newGroups)
    {
        UpdateCollectionChangedSubscription(oldGroups, newGroups, Groups_CollectionChanged);

        // No null check here, because SubscribeGroup and UnsubscribeGroup return early on null.
        if (oldGroups != null)
            foreach (var group in oldGroups)
                UnsubscribeGroup(group);

        if (newGroups != null && AreLiveCollectionSubscriptionsAttached)
            foreach (var group in newGroups)
                SubscribeGroup(group);
    }

    /// <summary>
    /// A Reset carries no list of removed items. So every tracked node is released at once,
    /// whatever its count, and the current Nodes are hooked again from scratch. Duplicates are
    /// counted again in the process.
    /// </summary>
    private void Nodes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearTrackedNodeSubscriptions();
            if (Nodes != null)
                foreach (var node in Nodes)
                    if (node is not null) SubscribeNode(node);
        }
        else
        {
            // Each item is cast to FlowNode as it is enumerated. Null entries pass the cast and
            // are ignored by Unsubscribe and Subscribe.
            if (e.OldItems != null)
                foreach (FlowNode node in e.OldItems)
                    UnsubscribeNode(node);
            if (e.NewItems != null)
                foreach (FlowNode node in e.NewItems)
                    SubscribeNode(node);
        }
        // Any collection change redraws, whatever the action.
        InvalidateVisual();
    }

    private void Edges_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearTrackedEdgeSubscriptions();
            if (Edges != null)
                foreach (var edge in Edges)
                    if (edge is not null) SubscribeEdge(edge);
        }
        else
        {
            if (e.OldItems != null)
                foreach (FlowEdge edge in e.OldItems)
                    UnsubscribeEdge(edge);
            if (e.NewItems != null)
                foreach (FlowEdge edge in e.NewItems)
                    SubscribeEdge(edge);
        }
        InvalidateVisual();
    }

    private void Groups_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearTrackedGroupSubscriptions();
            if (Groups != null)
                foreach (var group in Groups)
                    SubscribeGroup(group);
        }
        else
        {
            if (e.OldItems != null)
                foreach (FlowGroup group in e.OldItems)
                    UnsubscribeGroup(group);
            if (e.NewItems != null)
                foreach (FlowGroup group in e.NewItems)
                    SubscribeGroup(group);
        }
        InvalidateVisual();
    }

    /// <summary>
    /// Increments the reference count of a node already tracked. Only a node's first reference
    /// attaches the property handler, so there is never more than one handler per node.
    /// </summary>
    private void SubscribeNode(FlowNode node)
    {
        if (node is null)
            return;

        if (_nodeSubscriptionCounts.TryGetValue(node, out var count))
        {
            _nodeSubscriptionCounts[node] = count + 1;
            return;
        }

        _nodeSubscriptionCounts[node] = 1;
        node.PropertyChanged += Node_PropertyChanged;
    }

    /// <summary>
    /// Untracked nodes are ignored. Only the last reference removes the node from the map and
    /// detaches the handler. Earlier references just lower the count.
    /// </summary>
    private void UnsubscribeNode(FlowNode node)
    {
        if (node is null)
            return;

        if (!_nodeSubscriptionCounts.TryGetValue(node, out var count))
            return;

        if (count == 1)
        {
            _nodeSubscriptionCounts.Remove(node);
            node.PropertyChanged -= Node_PropertyChanged;
            return;
        }

        _nodeSubscriptionCounts[node] = count - 1;
    }

    /// <summary>
    /// Detaches once per tracked node regardless of its count, because the handler was only ever
    /// attached once. Then it forgets all counts.
    /// </summary>
    private void ClearTrackedNodeSubscriptions()
    {
        foreach (var node in _nodeSubscriptionCounts.Keys)
            node.PropertyChanged -= Node_PropertyChanged;

        _nodeSubscriptionCounts.Clear();
    }

    /// <summary>
    /// Same counting scheme as for nodes, applied to edges with their own map and handler.
    /// </summary>
    private void SubscribeEdge(FlowEdge edge)
    {
        if (edge is null)
            return;

        if (_edgeSubscriptionCounts.TryGetValue(edge, out var count))
        {
            _edgeSubscriptionCounts[edge] = count + 1;
            return;
        }

        _edgeSubscriptionCounts[edge] = 1;
        edge.PropertyChanged += Edge_PropertyChanged;
    }

    private void UnsubscribeEdge(FlowEdge edge)
    {
        if (edge is null)
            return;

        if (!_edgeSubscriptionCounts.TryGetValue(edge, out var count))
            return;

        if (count == 1)
        {
            _edgeSubscriptionCounts.Remove(edge);
            edge.PropertyChanged -= Edge_PropertyChanged;
            return;
        }

        _edgeSubscriptionCounts[edge] = count - 1;
    }

    private void ClearTrackedEdgeSubscriptions()
    {
        foreach (var edge in _edgeSubscriptionCounts.Keys)
            edge.PropertyChanged -= Edge_PropertyChanged;

        _edgeSubscriptionCounts.Clear();
    }

    /// <summary>
    /// Same counting as for nodes. On a group's first reference, its NodeIds collection is also
    /// hooked if it raises change notifications, so membership edits redraw the chart.
    /// </summary>
    private void SubscribeGroup(FlowGroup group)
    {
        if (group is null)
            return;

        if (_groupSubscriptionCounts.TryGetValue(group, out var count))
        {
            _groupSubscriptionCounts[group] = count + 1;
            return;
        }

        _groupSubscriptionCounts[group] = 1;
        group.PropertyChanged += Group_PropertyChanged;
        UpdateGroupNodeIdsSubscription(group, null, group.NodeIds);
    }

    private void UnsubscribeGroup(FlowGroup group)
    {
        if (group is null)
            return;

        if (!_groupSubscriptionCounts.TryGetValue(group, out var count))
            return;

        if (count == 1)
        {
            _groupSubscriptionCounts.Remove(group);
            group.PropertyChanged -= Group_PropertyChanged;
            // Uses the group's current NodeIds. Group_PropertyChanged moves the hook whenever
            // NodeIds is replaced, so the current value is the one that is hooked.
            UpdateGroupNodeIdsSubscription(group, group.NodeIds, null);
            return;
        }

        _groupSubscriptionCounts[group] = count - 1;
    }

    private void ClearTrackedGroupSubscriptions()
    {
        foreach (var group in _groupSubscriptionCounts.Keys)
        {
            group.PropertyChanged -= Group_PropertyChanged;
            // Releases each group's NodeIds hook as well as its property handler before the counts
            // are cleared.
            UpdateGroupNodeIdsSubscription(group, group.NodeIds, null);
        }

        _groupSubscriptionCounts.Clear();
    }

    /// <summary>
    /// Values that don't raise collection change notifications, including null, are skipped. One
    /// shared handler serves the NodeIds of every group.
    /// </summary>
    private void UpdateGroupNodeIdsSubscription(FlowGroup group, object? oldNodeIds, object? newNodeIds)
    {
        if (oldNodeIds is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= GroupNodeIds_CollectionChanged;

        if (newNodeIds is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += GroupNodeIds_CollectionChanged;
    }

    private void Node_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Any property change on the node invalidates the chart
        InvalidateVisual();
    }

    private void Edge_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    private void Group_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // When a group's NodeIds is replaced, the collection hook moves from the old value to the
        // new one. The chart redraws for every group property change either way.
        if (sender is FlowGroup group && e.Property == FlowGroup.NodeIdsProperty)
            UpdateGroupNodeIdsSubscription(group, e.OldValue, e.NewValue);
        InvalidateVisual();
    }

    private void GroupNodeIds_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateVisual();
    }

    /// <summary>
    /// Null and observable sequences are returned unchanged, so their later changes can be tracked.
    /// Any other sequence is enumerated once into a new AvaloniaList, dropping null items.
    /// </summary>
    private static IEnumerable<T>? EnsureStableCollectionSnapshot<T>(IEnumerable<T>? items)
    {
        if (items == null || items is INotifyCollectionChanged)
            return items;

        var snapshot = new Avalonia.Collections.AvaloniaList<T>();
        foreach (var item in items)
            if (item is not null) snapshot.Add(item);
        return snapshot;
    }

    /// <summary>
    /// Returns, in their original order, the nodes that are non-null and have a non-empty id. If
    /// Nodes is null, the list is empty.
    /// </summary>
    private List<FlowNode> GetValidNodes()
    {
        var result = new List<FlowNode>();
        if (Nodes == null) return result;

        foreach (var n in Nodes)
        {
            if (n is not null && !string.IsNullOrEmpty(n.Id))
                result.Add(n);
        }
        return result;
    }

    /// <summary>
    /// Paints in three passes, so that nodes cover edge ends and edges cover group fills. Each item
    /// has its own start threshold and maps progress in [threshold, 1] to a local 0–1 value, and
    /// items below 0.01 are skipped. nodesById resolves edge endpoints and group members;
    /// layoutPositions, when given, overrides node X/Y.
    /// </summary>
    private void DrawFlowChart(DrawingContext context, List<FlowNode> nodes, Dictionary<string, FlowNode> nodesById, double progress, Dictionary<string, Point>? layoutPositions = null)
    {
        // Draw groups (batch-revealed, each after its preceding node batch)
        if (Groups != null)
        {
            // Groups are revealed in turn. Group i starts at progress 0.1·i, capped at 0.9, and
            // each fade then runs until progress 1. Example: group 2 starts at 0.2 and is fully
            // shown at progress 1.
            const double lag = 0.1;
            // Thresholds stop at 0.9, so from the tenth group on, every group fades in across the
            // final 0.1 of progress.
            const double range = 1 - lag;
            int groupIndex = 0;
            foreach (var group in Groups)
            {
                if (group is null) continue;
                // Example: group 3 has a threshold of 0.3. At progress 0.65 its local progress is
                // (0.65 - 0.3) / 0.7 = 0.5.
                var groupThreshold = Math.Min(groupIndex * lag, range);
                var groupProgress = Math.Clamp((progress - groupThreshold) / (1 - groupThreshold), 0, 1);
                // The index still advances when a group is skipped, so later groups keep their
                // thresholds. Null groups, by contrast, don't advance it.
                if (groupProgress < 0.01) { groupIndex++; continue; }
                var bounds = group.Bounds;

                // Groups without explicit Bounds take the union of their member nodes' rectangles,
                // padded by 20 on every side. Ids with no matching node are ignored. If none
                // match, the bounds stay empty.
                if (bounds == default && group.NodeIds != null)
                {
                    bool first = true;
                    foreach (var nodeId in group.NodeIds)
                    {
                        if (nodesById.TryGetValue(nodeId, out var node))
                        {
                            var p = GetLayoutPosition(node, layoutPositions);
                            var nodeRect = new Rect(p.X, p.Y, node.Width, node.Height);
                            bounds = first ? nodeRect : bounds.Union(nodeRect);
                            first = false;
                        }
                    }
                    if (bounds != default)
                        bounds = bounds.Inflate(20);
                }

                var baseFill = group.Background ?? SolidBrushCache.GetSolidBrush(DefaultGroupColor, 0.1);
                var baseStroke = group.BorderBrush ?? Brushes.Gray;

                // Animated fill/stroke only. Header text stays readable after reveal.
                IBrush? fill = baseFill;
                // Only solid fills are faded by progress. Other brush types are drawn at full
                // strength throughout.
                if (fill is ISolidColorBrush)
                    fill = SolidBrushCache.GetBrushWithOpacity(fill, groupProgress);
                IBrush? stroke = IsSolidBrush(baseStroke)
                    ? SolidBrushCache.GetBrushWithOpacity(baseStroke, groupProgress)
                    : baseStroke;
                var pen = PenCache.GetPen(stroke, group.BorderThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

                context.DrawRectangle(fill, pen, new RoundedRect(bounds, 8));

                // Draw group label
                if (!string.IsNullOrEmpty(group.Label))
                {
                    var labelText = FormattedTextCache.GetFormattedText(group.Label, 12, GetThemeAwareForeground(), CachedBoldTypeface);
                    // The label sits above the group's top-left corner, 5 units in from the left
                    // and 5 above the top edge. Unlike the fill and border, it isn't faded.
                    context.DrawText(labelText, new Point(bounds.X + 5, bounds.Y - labelText.Height - 5));
                }

                groupIndex++;
            }
        }

        // Draw edges with arrowheads
        if (Edges != null)
        {
            // Collect valid edges to count them
            var validEdges = new List<FlowEdge>();
            // Only edges with both endpoint ids count here. The index of each such edge sets its
            // start time, even if an endpoint isn't found in nodesById below.
            foreach (var e in Edges)
            {
                if (e is not null && !string.IsNullOrEmpty(e.SourceId) && !string.IsNullOrEmpty(e.TargetId))
                    validEdges.Add(e);
            }

            for (int edgeIdx = 0; edgeIdx < validEdges.Count; edgeIdx++)
            {
                var edge = validEdges[edgeIdx];
                if (nodesById.TryGetValue(edge.SourceId!, out var source) && nodesById.TryGetValue(edge.TargetId!, out var target))
                {
                    // Edges are staggered so the eye walks the chart in a visual cascade.
                    double edgeThreshold = 0.2 + (edgeIdx / (double)Math.Max(validEdges.Count, 1)) * 0.5;
                    double edgeProgress = Math.Clamp((progress - edgeThreshold) / (1 - edgeThreshold), 0, 1);
                    if (edgeProgress < 0.01) continue;

                    var sourcePos = GetLayoutPosition(source, layoutPositions);
                    var targetPos = GetLayoutPosition(target, layoutPositions);
                    // Each end is where the line between the two node centres crosses that node's
                    // outline. So the edge starts on the source's border facing the target and
                    // ends on the target's border facing the source.
                    var start = ComputeEdgePoint(source, sourcePos, targetPos.X + target.Width / 2, targetPos.Y + target.Height / 2);
                    var end = ComputeEdgePoint(target, targetPos, sourcePos.X + source.Width / 2, sourcePos.Y + source.Height / 2);
                    // The visible part grows from the start point toward the end point in
                    // proportion to edgeProgress.
                    var lineEnd = new Point(start.X + (end.X - start.X) * edgeProgress, start.Y + (end.Y - start.Y) * edgeProgress);

                    var baseBrush = GetEffectiveGridLineBrush() ?? Brushes.Gray;
                    // A translucent grid-line brush is first brought to full opacity. Edge
                    // transparency then comes only from edgeProgress.
                    if (baseBrush is ISolidColorBrush s && s.Opacity < 1.0)
                        baseBrush = SolidBrushCache.GetSolidBrush(s.Color, 1.0);
                    IBrush? lineBrush = baseBrush;
                    if (lineBrush is ISolidColorBrush ls && edgeProgress < 1.0)
                        lineBrush = SolidBrushCache.GetSolidBrush(ls.Color, edgeProgress);
                    var linePen = PenCache.GetPen(lineBrush, 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);

                    // The arrowhead appears only once the line is at least 95% drawn, so it is
                    // never shown at a partial end point.
                    DrawArrowedLine(context, start, lineEnd, linePen, edge.ShowArrow && edgeProgress >= 0.95);

                    // Draw edge label at the edge midpoint once the edge is mostly drawn
                    if (!string.IsNullOrEmpty(edge.Label) && edgeProgress > 0.7)
                    {
                        // Label opacity rises linearly from 0 at edgeProgress 0.7 to 1 at 1.0.
                        // Example: 0.85 gives 0.5.
                        var labelOpacity = (edgeProgress - 0.7) / 0.3;
                        var mid = new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
                        var labelFg = GetEffectiveLabelForeground();
                        var labelBrush = IsSolidBrush(labelFg) ? SolidBrushCache.GetBrushWithOpacity(labelFg, labelOpacity) : labelFg;
                        var labelText = FormattedTextCache.GetFormattedText(edge.Label!, 10, labelBrush, CachedTypeface);
                        var chartBg = Background ?? Brushes.White;
                        var labelBg = IsSolidBrush(chartBg)
                            ? SolidBrushCache.GetBrushWithOpacity(chartBg, labelOpacity)
                            : chartBg;
                        // A background patch with 2 units of padding, in the chart background
                        // colour, hides the line under the centred label.
                        var labelBgRect = new Rect(mid.X - labelText.Width / 2 - 2, mid.Y - labelText.Height / 2 - 2, labelText.Width + 4, labelText.Height + 4);
                        context.DrawRectangle(labelBg, null, labelBgRect);
                        context.DrawText(labelText, new Point(labelBgRect.X + 2, labelBgRect.Y + 2));
                    }
                }
            }
        }

        // Draw nodes on top of edges.
        for (int nodeIdx = 0; nodeIdx < nodes.Count; nodeIdx++)
        {
            var node = nodes[nodeIdx];
            // Node start thresholds run from 0 toward 0.4 in list order. Example: with 5 nodes
            // they are 0, 0.08, 0.16, 0.24 and 0.32.
            double nodeThreshold = nodeIdx / (double)Math.Max(nodes.Count, 1) * 0.4;
            double nodeProgress = Math.Clamp((progress - nodeThreshold) / (1 - nodeThreshold), 0, 1);
            if (nodeProgress < 0.01) continue;

            // Progress-fade node fill + stroke color only. Text contrast is
            // computed from the node's final fill so labels stay legible mid-animation.
            var baseFill = node.Background ?? GetSeriesBrush(StableHash(node.Id, nodeIdx));
            IBrush? animatedFill = IsSolidBrush(baseFill)
                ? SolidBrushCache.GetBrushWithOpacity(baseFill, nodeProgress)
                : baseFill;

            // Determine text brush from the node's unanimated fill
            var textBrush = node.Foreground ?? ComputeContrastBrush(baseFill);

            // The outline uses the same brush as the text, faded with the fill.
            var animatedStroke = IsSolidBrush(textBrush)
                ? SolidBrushCache.GetBrushWithOpacity(textBrush, nodeProgress)
                : textBrush;
            var animatedPen = PenCache.GetPen(animatedStroke, 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);

            var pos2 = GetLayoutPosition(node, layoutPositions);
            var rect = new Rect(pos2.X, pos2.Y, node.Width, node.Height);
            // Only the shapes listed below draw anything. For any other value, no shape is drawn
            // but the text still is.
            switch (node.Shape)
            {
                case FlowShape.Rectangle:
                    context.DrawRectangle(animatedFill, animatedPen, rect);
                    break;
                case FlowShape.RoundedRect:
                    context.DrawRectangle(animatedFill, animatedPen, new RoundedRect(rect, NodeCornerRadius));
                    break;
                case FlowShape.Circle:
                    context.DrawEllipse(animatedFill, animatedPen, rect.Center, rect.Width / 2, rect.Height / 2);
                    break;
                case FlowShape.Diamond:
                    DrawDiamond(context, rect, animatedFill, animatedPen);
                    break;
                case FlowShape.Parallelogram:
                    DrawParallelogram(context, rect, animatedFill, animatedPen);
                    break;
                case FlowShape.Icon:
                    DrawIconWithGeometry(context, rect, node.Icon, animatedFill, animatedPen);
                    break;
            }

            // Draw node text
            if (!string.IsNullOrEmpty(node.Text))
            {
                var text = FormattedTextCache.GetFormattedText(node.Text!, 12, textBrush, CachedTypeface);
                var textX = rect.Center.X - text.Width / 2;
                // Icon nodes put their text 5 units below the shape. All other shapes centre it
                // inside the rectangle.
                var textY = node.Shape == FlowShape.Icon ? rect.Bottom + 5 : rect.Center.Y - text.Height / 2;

                // Text wider than the node minus a 10-unit margin is clipped to the node
                // rectangle. Text under icons is never clipped.
                if (text.Width > rect.Width - 10 && node.Shape != FlowShape.Icon) // Simple clipping check
                {
                    using (context.PushClip(rect))
                    {
                        context.DrawText(text, new Point(textX, textY));
                    }
                }
                else
                {
                    context.DrawText(text, new Point(textX, textY));
                }
            }
        }
    }

    /// <summary>
    /// Gets the effective draw position for a node — the layout position when auto-layout
    /// is active, otherwise the node's own X/Y coordinates.
    /// </summary>
    private static Point GetLayoutPosition(FlowNode node, Dictionary<string, Point>? layoutPositions)
    {
        if (layoutPositions != null &&
            node.Id is { } nodeId &&
            layoutPositions.TryGetValue(nodeId, out var pos))
            return pos;
        // Used both when the map has no entry for the node's id and when no map is given.
        return new Point(node.X, node.Y);
    }

    internal static bool IsSolidBrush(IBrush? brush)
        => brush is ISolidColorBrush;

    /// <summary>
    /// Stable FNV-1a hash of the node id, used as a deterministic color seed so
    /// series colors stay put across re-renders and unrelated property changes.
    /// Falls back to the enumeration index when the id is missing.
    /// </summary>
    private static int StableHash(string? id, int fallback)
    {
        if (string.IsNullOrEmpty(id))
            return fallback;
        unchecked
        {
            // Each UTF-16 character, not each byte, is XORed in and then multiplied. The unchecked
            // block lets the multiply wrap around.
            int hash = (int)2166136261;
            foreach (var c in id)
            {
                hash ^= c;
                hash *= 16777619;
            }
            // Masking the sign bit makes the seed non-negative, for example when it is used as a
            // series index.
            return hash & 0x7FFFFFFF;
        }
    }

    /// <summary>
    /// Picks black or white for node text based on the perceived luminance of
    /// the node fill. Falls back to the chart's default foreground for non-solid
    /// brushes or fully transparent fills.
    /// </summary>
    private IBrush ComputeContrastBrush(IBrush fill)
    {
        if (fill is not ISolidColorBrush scb) return GetThemeAwareForeground();
        var c = scb.Color;
        if (c.A == 0) return GetThemeAwareForeground();
        // Weighted brightness scaled to 0–1. Example: pure red gives 0.299, so white text; yellow
        // (255, 255, 0) gives 0.886, so black text.
        var luminance = (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0;
        return luminance > 0.55 ? Brushes.Black : Brushes.White;
    }

    /// <summary>
    /// Union of all node rectangles and of group rectangles, with a 25-unit label strip added for
    /// labelled groups. If there are no nodes and no groups with bounds, the result is an empty
    /// Rect at the origin.
    /// </summary>
    private Rect CalculateBounds(List<FlowNode> nodes, IEnumerable<FlowGroup>? groups, Dictionary<string, Point>? layoutPositions = null)
    {
        var bounds = new Rect();
        bool first = true;

        foreach (var node in nodes)
        {
            var p = GetLayoutPosition(node, layoutPositions);
            var rect = new Rect(p.X, p.Y, node.Width, node.Height);
            bounds = first ? rect : bounds.Union(rect);
            first = false;
        }

        if (groups != null)
        {
            // Duplicate ids keep the first node. The drawing path builds its own nodesById map
            // separately.
            var nodeMap = nodes
                .Where(n => !string.IsNullOrEmpty(n.Id))
                .GroupBy(n => n.Id!)
                .ToDictionary(g => g.Key, g => g.First());
            foreach (var group in groups)
            {
                var groupBounds = group.Bounds;
                // Member-based group bounds are computed here the same way as in DrawFlowChart:
                // the union of the members' rectangles, padded by 20.
                if (groupBounds == default && group.NodeIds != null)
                {
                    bool isFirstGroup = true;
                    foreach (var nodeId in group.NodeIds)
                    {
                        if (nodeMap.TryGetValue(nodeId, out var node))
                        {
                            var p = GetLayoutPosition(node, layoutPositions);
                            var nodeRect = new Rect(p.X, p.Y, node.Width, node.Height);
                            groupBounds = isFirstGroup ? nodeRect : groupBounds.Union(nodeRect);
                            isFirstGroup = false;
                        }
                    }
                    if (groupBounds != default)
                        groupBounds = groupBounds.Inflate(20);
                }

                if (groupBounds != default)
                {
                    if (!string.IsNullOrEmpty(group.Label))
                    {
                        // Reserves a 25-unit strip above labelled groups, so the label drawn above
                        // the top edge fits within the bounds.
                        groupBounds = groupBounds.Union(new Rect(groupBounds.X, groupBounds.Y - 25, groupBounds.Width, 25));
                    }

                    bounds = first ? groupBounds : bounds.Union(groupBounds);
                    first = false;
                }
            }
        }

        return bounds;
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        // Draw title at top center
        var titleText = FormattedTextCache.GetFormattedText(Title, 16, GetThemeAwareForeground(), CachedBoldTypeface);
        // Centred horizontally on the given bounds width, 10 units from the top.
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 10));
    }

    /// <summary>
    /// A null icon, an icon of any type other than Geometry or string, or a string that fails to
    /// parse as path markup is drawn as a plain rectangle with fill and outline. A parse failure is
    /// also reported as a warning.
    /// </summary>
    private void DrawIconWithGeometry(DrawingContext context, Rect rect, object? icon, IBrush? fill, IPen? pen)
    {
        if (icon is null)
        {
            context.DrawRectangle(fill, pen, rect);
            return;
        }

        Geometry? geometry = null;

        switch (icon)
        {
            case Geometry geo:
                geometry = geo;
                break;

            case string strIcon:
                try
                {
                    geometry = StreamGeometry.Parse(strIcon);
                }
                catch (Exception ex)
                {
                    PropertyAccessor.ReportWarning("parsing flow chart icon geometry", ex);
                }
                break;
        }

        // Scale the geometry to fit the node rectangle and fill it without an outline.
        if (geometry is not null)
        {
            var b = geometry.Bounds;
            // A single uniform scale keeps the icon's proportions, and the translation centres it
            // in the node. Example: a 24×24 geometry in a 100×60 node gets scale 2.5, becomes
            // 60×60, and is offset 20 units from the left edge.
            var scale = Math.Min(rect.Width / b.Width, rect.Height / b.Height);
            var m = Matrix.CreateTranslation(-b.X, -b.Y)
                * Matrix.CreateScale(scale, scale)
                * Matrix.CreateTranslation(rect.X + (rect.Width - b.Width * scale) / 2,
                    rect.Y + (rect.Height - b.Height * scale) / 2);
            using (context.PushTransform(m))
                context.DrawGeometry(fill, null, geometry);
            return;
        }

        context.DrawRectangle(fill, pen, rect);
    }

    /// <summary>
    /// Uses the node's own X/Y and ignores any layout position.
    /// </summary>
    private Point ComputeEdgePoint(FlowNode node, double targetX, double targetY)
        => ComputeEdgePoint(node, new Point(node.X, node.Y), targetX, targetY);

    /// <summary>
    /// Returns the point where a ray from the node's centre toward (targetX, targetY) leaves the
    /// node's outline. If the target is exactly at the centre, the centre itself is returned.
    /// </summary>
    private Point ComputeEdgePoint(FlowNode node, Point position, double targetX, double targetY)
    {
        double x = position.X + node.Width / 2;
        double y = position.Y + node.Height / 2;
        double dx = targetX - x;
        double dy = targetY - y;
        if (dx == 0 && dy == 0)
            return new Point(x, y);

        switch (node.Shape)
        {
            case FlowShape.Circle:
            {
                var angle = Math.Atan2(dy, dx);
                // Places the point on the ellipse that fits the node rectangle, at the angle of
                // the ray.
                return new Point(x + node.Width / 2 * Math.Cos(angle), y + node.Height / 2 * Math.Sin(angle));
            }
            case FlowShape.Diamond:
            {
                var hw = node.Width / 2;
                var hh = node.Height / 2;
                // The diamond boundary satisfies |X|/hw + |Y|/hh = 1, and t scales the ray onto
                // it. Example: hw 50, hh 30, dx 100, dy 0 gives t = 0.5, so the point is 50 right
                // of centre.
                var t = 1.0 / (Math.Abs(dx) / hw + Math.Abs(dy) / hh);
                return new Point(x + t * dx, y + t * dy);
            }
            case FlowShape.RoundedRect:
            {
                // The offset is relative to the centre. It is added to the centre here.
                var offset = ComputeRoundedRectEdgeOffset(node.Width, node.Height, NodeCornerRadius, dx, dy);
                return new Point(x + offset.X, y + offset.Y);
            }
            default:
            {
                // Other shapes: cut at the point where the ray crosses the bounding rectangle.
                var w = node.Width / 2;
                var h = node.Height / 2;
                var tx = dx > 0 ? w / dx : -w / dx;
                var ty = dy > 0 ? h / dy : -h / dy;
                if (dx == 0)
                    tx = double.MaxValue;
                if (dy == 0)
                    ty = double.MaxValue;
                // Takes the nearer of the vertical and horizontal side hits. Example: half sizes
                // 50 and 25 with dx = dy = 100 give tx 0.5 and ty 0.25, so the ray exits through
                // the bottom side at offset (25, 25).
                var t = Math.Min(Math.Abs(tx), Math.Abs(ty));
                return new Point(x + t * dx, y + t * dy);
            }
        }
    }

    /// <summary>
    /// Returns the outline hit as an offset from the node centre, with y growing downward. It keeps
    /// the smallest positive ray parameter among the straight-side and corner-arc candidates.
    /// </summary>
    private static Point ComputeRoundedRectEdgeOffset(double width, double height, CornerRadius cornerRadius, double dx, double dy)
    {
        var hw = width / 2;
        var hh = height / 2;
        // Clamp radii so neighboring corners cannot overlap and invert the path.
        var resolvedRadius = ResolveCornerRadius(cornerRadius, width, height);
        var r0 = resolvedRadius.TopLeft;
        var r1 = resolvedRadius.TopRight;
        var r2 = resolvedRadius.BottomRight;
        var r3 = resolvedRadius.BottomLeft;
        var bestT = double.PositiveInfinity;
        Point bestPoint = default;

        void Consider(double t, double x, double y)
        {
            // Only forward hits on the ray are valid edge points.
            if (t <= 1e-9 || t >= bestT)
                return;

            bestT = t;
            bestPoint = new Point(x, y);
        }

        // Test the straight parts of the four outer edges first; hits inside the
        // rounded corner regions are left to the corner test below.
        if (dx > 1e-9)
        {
            var t = hw / dx;
            var y = t * dy;
            // The right side's straight part runs from below the top-right corner (r1) to above
            // the bottom-right corner (r2). Hits outside that span are left to the corner arc.
            if (y >= -hh + r1 - 1e-9 && y <= hh - r2 + 1e-9)
                Consider(t, hw, y);
        }
        else if (dx < -1e-9)
        {
            var t = -hw / dx;
            var y = t * dy;
            // The left side's straight part lies between the top-left corner (r0) and the
            // bottom-left corner (r3).
            if (y >= -hh + r0 - 1e-9 && y <= hh - r3 + 1e-9)
                Consider(t, -hw, y);
        }

        if (dy > 1e-9)
        {
            var t = hh / dy;
            var x = t * dx;
            // The bottom side's straight part lies between the bottom-left corner (r3) and the
            // bottom-right corner (r2).
            if (x >= -hw + r3 - 1e-9 && x <= hw - r2 + 1e-9)
                Consider(t, x, hh);
        }
        else if (dy < -1e-9)
        {
            var t = -hh / dy;
            var x = t * dx;
            // The top side's straight part lies between the top-left corner (r0) and the top-right
            // corner (r1).
            if (x >= -hw + r0 - 1e-9 && x <= hw - r1 + 1e-9)
                Consider(t, x, -hh);
        }

        if (Math.Abs(dx) > 1e-9 && Math.Abs(dy) > 1e-9)
        {
            // Only one corner can be relevant for an outward ray from the center.
            var radius = dx > 0
                ? dy > 0 ? r2 : r1
                : dy > 0 ? r3 : r0;

            if (radius > 0)
            {
                var cornerCenterX = dx > 0 ? hw - radius : -hw + radius;
                var cornerCenterY = dy > 0 ? hh - radius : -hh + radius;

                // Solve quadratic intersection between the ray and corner circle.
                var a = dx * dx + dy * dy;
                var b = -2 * (dx * cornerCenterX + dy * cornerCenterY);
                var c = cornerCenterX * cornerCenterX + cornerCenterY * cornerCenterY - radius * radius;
                var discriminant = b * b - 4 * a * c;
                if (discriminant >= 0)
                {
                    var sqrt = Math.Sqrt(discriminant);
                    var tMinus = (-b - sqrt) / (2 * a);
                    var tPlus = (-b + sqrt) / (2 * a);

                    void ConsiderCorner(double t)
                    {
                        if (t <= 1e-9)
                            return;

                        var x = t * dx;
                        var y = t * dy;
                        // A root counts only if the hit lies in the outer quadrant beyond the arc
                        // centre, where the arc is part of the outline.
                        var isCornerRegion = dx > 0
                            ? dy > 0
                                ? x >= cornerCenterX - 1e-9 && y >= cornerCenterY - 1e-9
                                : x >= cornerCenterX - 1e-9 && y <= cornerCenterY + 1e-9
                            : dy > 0
                                ? x <= cornerCenterX + 1e-9 && y >= cornerCenterY - 1e-9
                                : x <= cornerCenterX + 1e-9 && y <= cornerCenterY + 1e-9;
                        if (isCornerRegion)
                            Consider(t, x, y);
                    }

                    ConsiderCorner(tMinus);
                    ConsiderCorner(tPlus);
                }
            }
        }

        // Fallback: if arithmetic yields no finite hit, use direction-nearest rectangle edge.
        if (double.IsFinite(bestT))
            return bestPoint;

        // Reached only if no candidate qualified. It falls back to the sharp-cornered rectangle
        // hit.
        return ResolveSharpRectEdgePoint(width, height, dx, dy);
    }

    private static Point ResolveSharpRectEdgePoint(double width, double height, double dx, double dy)
    {
        var hw = width / 2;
        var hh = height / 2;
        var tx = dx > 0 ? hw / dx : -hw / dx;
        var ty = dy > 0 ? hh / dy : -hh / dy;
        if (dx == 0)
            tx = double.MaxValue;
        if (dy == 0)
            ty = double.MaxValue;
        var t = Math.Min(Math.Abs(tx), Math.Abs(ty));
        // An offset from the centre, like ComputeRoundedRectEdgeOffset's result, not an absolute
        // point.
        return new Point(t * dx, t * dy);
    }

    private static CornerRadius ResolveCornerRadius(CornerRadius cornerRadius, double width, double height)
    {
        var tl = Math.Max(0d, cornerRadius.TopLeft);
        var tr = Math.Max(0d, cornerRadius.TopRight);
        var br = Math.Max(0d, cornerRadius.BottomRight);
        var bl = Math.Max(0d, cornerRadius.BottomLeft);

        // Track the minimum scale needed so every corner pair along both axes fits.
        var scale = 1d;

        void Constrain(double total, double available)
        {
            // Pairs that already fit, or that are 0, leave the scale unchanged.
            if (total <= available || total <= 0)
                return;

            // The smallest ratio wins and is applied to all four corners alike. Example: width 40
            // with top radii of 30 each gives 60 > 40, so every radius is multiplied by 2/3,
            // making the top ones 20.
            scale = Math.Min(scale, available / total);
        }

        // Constrain every corner pair independently: horizontal pairs must fit
        // within width, vertical pairs within height. Each corner belongs to one
        // horizontal and one vertical pair.
        Constrain(tl + tr, width);
        Constrain(bl + br, width);
        Constrain(tl + bl, height);
        Constrain(tr + br, height);

        if (scale < 1d)
        {
            tl *= scale;
            tr *= scale;
            br *= scale;
            bl *= scale;
        }

        return new CornerRadius(tl, tr, br, bl);
    }

    private void DrawArrowedLine(DrawingContext context, Point start, Point end, IPen pen, bool drawArrow = true)
    {
        // The line is always drawn. The arrowhead is drawn only when requested and the line has
        // length.
        context.DrawLine(pen, start, end);

        if (!drawArrow)
            return;

        // Arrowhead at end point (at node boundary)
        var dx = end - start;
        var length = Math.Sqrt(dx.X * dx.X + dx.Y * dx.Y);
        if (length > 0)
        {
            // ux is the unit direction of the line, and normal is perpendicular to it for the two
            // base corners.
            var ux = dx / length;
            var normal = new Vector(-ux.Y, ux.X);
            var arrowSize = 8.0;
            var tip = end;
            var baseStart = end - ux * arrowSize;
            // The arrowhead is 8 units long and 8 wide, with its tip on the end point. It is
            // filled with the pen's brush and has no outline.
            var left = baseStart + normal * (arrowSize / 2);
            var right = baseStart - normal * (arrowSize / 2);

            var stream = new StreamGeometry();
            using (var g = stream.Open())
            {
                g.BeginFigure(tip, true);
                g.LineTo(left);
                g.LineTo(right);
                g.EndFigure(true);
            }
            context.DrawGeometry(pen.Brush, null, stream);
        }
    }

    private void DrawDiamond(DrawingContext context, Rect rect, IBrush? fill, IPen? pen)
    {
        var stream = new StreamGeometry();
        using (var g = stream.Open())
        {
            g.BeginFigure(new Point(rect.Center.X, rect.Top), true); // Top
            g.LineTo(new Point(rect.Right, rect.Center.Y));          // Right
            g.LineTo(new Point(rect.Center.X, rect.Bottom));         // Bottom
            g.LineTo(new Point(rect.Left, rect.Center.Y));           // Left
            g.EndFigure(true);
        }
        context.DrawGeometry(fill, pen, stream);
    }

    private void DrawParallelogram(DrawingContext context, Rect rect, IBrush? fill, IPen? pen)
    {
        // Each slanted side leans by 20% of the node width. The top edge starts skew units in from
        // the left, and the bottom edge ends skew units before the right.
        double skew = rect.Width * 0.2;
        var stream = new StreamGeometry();
        using (var g = stream.Open())
        {
            g.BeginFigure(new Point(rect.Left + skew, rect.Top), true);
            g.LineTo(new Point(rect.Right, rect.Top));
            g.LineTo(new Point(rect.Right - skew, rect.Bottom));
            g.LineTo(new Point(rect.Left, rect.Bottom));
            g.EndFigure(true);
        }
        context.DrawGeometry(fill, pen, stream);
    }
}
