/*
 * Builds a network chart by reading node and edge items from two source collections through
 * property paths. It turns them into ForceNode and ForceEdge objects, places each node at a seeded
 * random position, and then runs a simple physics loop of pairwise repulsion, edge springs, a pull
 * toward the centre, damping and clamping to move them. RefreshData rebuilds everything when a
 * source, a path, an observed collection or visual-tree attachment changes. With animation on, a
 * DispatcherTimer runs three steps per 30 ms tick until 80 steps have run; with it off, all 80
 * steps run at once. Render draws edges beneath nodes and shifts the whole layout so the node
 * extent sits centred in the plot area.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A node in the force-directed graph.
    /// </summary>
    public class ForceNode
    {
        /// <summary>
        /// Unique identifier for the node.
        /// </summary>
        public string Id { get; set; } = "";
        
        /// <summary>
        /// Display label for the node.
        /// </summary>
        public string Label { get; set; } = "";
        
        /// <summary>
        /// Current X position.
        /// </summary>
        public double X { get; set; }
        
        /// <summary>
        /// Current Y position.
        /// </summary>
        public double Y { get; set; }
        
        /// <summary>
        /// Current X velocity.
        /// </summary>
        public double VelocityX { get; set; }
        
        /// <summary>
        /// Current Y velocity.
        /// </summary>
        public double VelocityY { get; set; }
    }

    /// <summary>
    /// An edge connecting two nodes.
    /// </summary>
    public class ForceEdge
    {
        /// <summary>
        /// Source node.
        /// </summary>
        public ForceNode? Source { get; set; }
        
        /// <summary>
        /// Target node.
        /// </summary>
        public ForceNode? Target { get; set; }
    }

    /// <summary>
    /// Force-directed graph/network visualization chart.
    /// </summary>
    public class ForceDirectedGraph : ChartBase
    {
        /// <summary>
        /// Source items for nodes.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> NodesSourceProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, IEnumerable?>(nameof(NodesSource));

        /// <summary>
        /// Source items for edges.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> EdgesSourceProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, IEnumerable?>(nameof(EdgesSource));

        /// <summary>
        /// Property path for node ID.
        /// </summary>
        public static readonly StyledProperty<string?> NodeIdPathProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, string?>(nameof(NodeIdPath));

        /// <summary>
        /// Property path for node label.
        /// </summary>
        public static readonly StyledProperty<string?> NodeLabelPathProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, string?>(nameof(NodeLabelPath));

        /// <summary>
        /// Property path for edge source (references node ID).
        /// </summary>
        public static readonly StyledProperty<string?> EdgeSourcePathProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, string?>(nameof(EdgeSourcePath));

        /// <summary>
        /// Property path for edge target (references node ID).
        /// </summary>
        public static readonly StyledProperty<string?> EdgeTargetPathProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, string?>(nameof(EdgeTargetPath));

        /// <summary>
        /// Radius of nodes.
        /// </summary>
        public static readonly StyledProperty<double> NodeRadiusProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, double>(nameof(NodeRadius), 20);

        /// <summary>
        /// Repulsion force between nodes.
        /// </summary>
        public static readonly StyledProperty<double> RepulsionForceProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, double>(nameof(RepulsionForce), 5000);

        /// <summary>
        /// Attraction force along edges.
        /// </summary>
        public static readonly StyledProperty<double> AttractionForceProperty =
            AvaloniaProperty.Register<ForceDirectedGraph, double>(nameof(AttractionForce), 0.01);

        /// <summary>
        /// Margin on the left, right and bottom of the plot area; the top margin grows by a further
        /// 20 when a title is shown.
        /// </summary>
        private const double PlotPadding = 20;

        /// <summary>
        /// Rebuilt from NodesSource by RefreshData; SimulateStep moves these objects in place, and
        /// Render reads them.
        /// </summary>
        private List<ForceNode> _nodes = new();
        /// <summary>
        /// Each edge holds references to objects in _nodes, so moving a node also moves the ends of
        /// its edges.
        /// </summary>
        private List<ForceEdge> _edges = new();
        /// <summary>
        /// Exists only while an animation run is active; StartAnimation and StopAnimation create
        /// and discard it.
        /// </summary>
        private Threading.DispatcherTimer? _animationTimer;
        /// <summary>
        /// Collection whose CollectionChanged event is currently handled, or null when none is.
        /// </summary>
        private INotifyCollectionChanged? _nodesNotify;
        private INotifyCollectionChanged? _edgesNotify;
        private bool _isAnimating;
        /// <summary>
        /// Counts simulation steps since the last RefreshData or ReplayAnimation; both the timer
        /// path and the synchronous path stop at MaxIterations.
        /// </summary>
        private int _iterations;
        private const int MaxIterations = 80;
        /// <summary>
        /// At three steps per tick, 80 steps need 27 ticks (26 × 3 = 78, then 2 more), about 810 ms
        /// at the 30 ms interval; the timer is stopped on the 28th tick.
        /// </summary>
        private const int IterationsPerTick = 3;

        /// <summary>
        /// Source items for nodes.
        /// </summary>
        public IEnumerable? NodesSource
        {
            get => GetValue(NodesSourceProperty);
            set => SetValue(NodesSourceProperty, value);
        }

        /// <summary>
        /// Source items for edges.
        /// </summary>
        public IEnumerable? EdgesSource
        {
            get => GetValue(EdgesSourceProperty);
            set => SetValue(EdgesSourceProperty, value);
        }

        /// <summary>
        /// Property path for node ID.
        /// </summary>
        public string? NodeIdPath
        {
            get => GetValue(NodeIdPathProperty);
            set => SetValue(NodeIdPathProperty, value);
        }

        /// <summary>
        /// Property path for node label.
        /// </summary>
        public string? NodeLabelPath
        {
            get => GetValue(NodeLabelPathProperty);
            set => SetValue(NodeLabelPathProperty, value);
        }

        /// <summary>
        /// Property path for edge source (references node ID).
        /// </summary>
        public string? EdgeSourcePath
        {
            get => GetValue(EdgeSourcePathProperty);
            set => SetValue(EdgeSourcePathProperty, value);
        }

        /// <summary>
        /// Property path for edge target (references node ID).
        /// </summary>
        public string? EdgeTargetPath
        {
            get => GetValue(EdgeTargetPathProperty);
            set => SetValue(EdgeTargetPathProperty, value);
        }

        /// <summary>
        /// Radius of nodes.
        /// </summary>
        public double NodeRadius
        {
            get => GetValue(NodeRadiusProperty);
            set => SetValue(NodeRadiusProperty, value);
        }

        /// <summary>
        /// Repulsion force between nodes.
        /// </summary>
        public double RepulsionForce
        {
            get => GetValue(RepulsionForceProperty);
            set => SetValue(RepulsionForceProperty, value);
        }

        /// <summary>
        /// Attraction force along edges.
        /// </summary>
        public double AttractionForce
        {
            get => GetValue(AttractionForceProperty);
            set => SetValue(AttractionForceProperty, value);
        }

        static ForceDirectedGraph()
        {
            // Only triggers a redraw; rebuilding the layout after a source change comes from
            // OnPropertyChanged calling RefreshData.
            AffectsRender<ForceDirectedGraph>(
                NodesSourceProperty,
                EdgesSourceProperty,
                NodeRadiusProperty,
                RepulsionForceProperty,
                AttractionForceProperty);
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == NodesSourceProperty)
            {
                // With subscribe set to false, the helper drops whatever collection is currently
                // subscribed, whatever argument it gets; the second call then hooks the new value.
                PrepareNodesSubscription(change.GetOldValue<IEnumerable?>(), false);
                PrepareNodesSubscription(change.GetNewValue<IEnumerable?>(), true);
                RefreshData();
            }
            else if (change.Property == EdgesSourceProperty)
            {
                PrepareEdgesSubscription(change.GetOldValue<IEnumerable?>(), false);
                PrepareEdgesSubscription(change.GetNewValue<IEnumerable?>(), true);
                RefreshData();
            }
            else if (change.Property == NodeIdPathProperty || 
                     change.Property == NodeLabelPathProperty ||
                     change.Property == EdgeSourcePathProperty ||
                     change.Property == EdgeTargetPathProperty)
            {
                // The path properties are not in AffectsRender, but RefreshData ends with
                // InvalidateVisual, so a path change still redraws.
                RefreshData();
            }
        }

        /// <inheritdoc />
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Bounds may still be empty here, in which case GetForcePlotBounds falls back to
            // Width/Height or 400×300 for the starting positions.
            RefreshData();
            
            if (IsAnimationEnabled)
            {
                // StartAnimation returns at once if a timer already exists, so this cannot create
                // a second timer when RefreshData has already started one.
                StartAnimation();
            }
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // Subscribing is only done while AreLiveCollectionSubscriptionsAttached is true, so
            // current sources are hooked again when that turns on.
            PrepareNodesSubscription(NodesSource, true);
            PrepareEdgesSubscription(EdgesSource, true);
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribing does not depend on AreLiveCollectionSubscriptionsAttached, so these
            // calls drop any handlers that are held.
            PrepareNodesSubscription(NodesSource, false);
            PrepareEdgesSubscription(EdgesSource, false);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <inheritdoc />
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Stopping the timer leaves _iterations as it is; attaching again calls RefreshData,
            // which resets it.
            StopAnimation();
        }

        private void RefreshData()
        {
            // Clearing both lists and the counter restarts the layout from scratch; positions from
            // an earlier run are not kept.
            _nodes.Clear();
            _edges.Clear();
            _iterations = 0;

            // With no node source the lists stay empty, so Render draws at most the title.
            if (NodesSource == null)
            {
                return;
            }

            var bounds = GetForcePlotBounds(Bounds);
            // A fixed seed means the same items, in the same order and with the same bounds,
            // always get the same starting positions and therefore the same final layout.
            var random = new Random(42);

            var nodeMap = new Dictionary<string, ForceNode>();

            // Create nodes
            foreach (var item in NodesSource)
            {
                // When the id path gives null, the node's index becomes its id; for example, the
                // third such item gets "2". Such an id can collide with a real id, and on
                // duplicate ids nodeMap keeps the later node, so edges attach to it while both
                // nodes are drawn.
                var id = PropertyAccessor.GetPropertyValue<string?>(item, NodeIdPath);
                if (id == null) id = _nodes.Count.ToString();

                // The label falls back to the id, so every node shows some text.
                var label = PropertyAccessor.GetPropertyValue<string?>(item, NodeLabelPath) ?? id;

                // X lies in [Left + r, Left + r + max(Width − 2r, 1)); for example, Left 20, Width
                // 360 and r 20 give [40, 360), which keeps the circle inside the plot. The Max
                // with 1 keeps the range positive when the plot is narrower than a node.
                var node = new ForceNode
                {
                    Id = id,
                    Label = label,
                    X = bounds.Left + random.NextDouble() * Math.Max(bounds.Width - NodeRadius * 2, 1) + NodeRadius,
                    Y = bounds.Top + random.NextDouble() * Math.Max(bounds.Height - NodeRadius * 2, 1) + NodeRadius
                };

                _nodes.Add(node);
                nodeMap[id] = node;
            }

            // Create edges
            if (EdgesSource != null)
            {
                foreach (var item in EdgesSource)
                {
                    // An edge is kept only if both ids resolve through nodeMap, so every stored
                    // edge has non-null Source and Target, which SimulateStep and Render rely on.
                    // An edge whose ends are the same node is kept but exerts no force.
                    var sourceId = PropertyAccessor.GetPropertyValue<string?>(item, EdgeSourcePath);
                    var targetId = PropertyAccessor.GetPropertyValue<string?>(item, EdgeTargetPath);

                    if (sourceId != null && targetId != null &&
                        nodeMap.TryGetValue(sourceId, out var source) &&
                        nodeMap.TryGetValue(targetId, out var target))
                    {
                        _edges.Add(new ForceEdge { Source = source, Target = target });
                    }
                }
            }

            // Always invalidate to show current state
            InvalidateVisual();
            
            // Start animation if attached
            if (VisualRoot != null && IsAnimationEnabled)
            {
                // Restarting the timer lets the new layout animate from step 0. When animation is
                // on but the control is not yet in a visual tree, neither branch runs and the
                // nodes stay at their random positions until OnAttachedToVisualTree calls
                // RefreshData again.
                StopAnimation();
                StartAnimation();
            }
            else if (!IsAnimationEnabled)
            {
                // Without animation the layout is run to completion at once.
                while (_iterations < MaxIterations)
                {
                    // Runs the whole layout synchronously, so the first render already shows the
                    // settled positions.
                    SimulateStep();
                    _iterations++;
                }
            }
        }

        /// <summary>
        /// The current subscription is dropped when unsubscribing or when a different collection is
        /// passed. A new one is added only when subscribing, with live subscriptions attached, for
        /// a collection that raises change notifications and is not already hooked, so passing the
        /// same collection twice never adds a second handler.
        /// </summary>
        private void PrepareNodesSubscription(IEnumerable? collection, bool subscribe)
        {
            if (_nodesNotify != null && (!subscribe || !ReferenceEquals(collection, _nodesNotify)))
            {
                _nodesNotify.CollectionChanged -= OnNodesCollectionChanged;
                _nodesNotify = null;
            }

            if (subscribe && AreLiveCollectionSubscriptionsAttached &&
                collection is INotifyCollectionChanged notify && !ReferenceEquals(notify, _nodesNotify))
            {
                notify.CollectionChanged += OnNodesCollectionChanged;
                _nodesNotify = notify;
            }
        }

        /// <summary>
        /// Follows the same rules as PrepareNodesSubscription, for the edge collection and its own
        /// field.
        /// </summary>
        private void PrepareEdgesSubscription(IEnumerable? collection, bool subscribe)
        {
            if (_edgesNotify != null && (!subscribe || !ReferenceEquals(collection, _edgesNotify)))
            {
                _edgesNotify.CollectionChanged -= OnEdgesCollectionChanged;
                _edgesNotify = null;
            }

            if (subscribe && AreLiveCollectionSubscriptionsAttached &&
                collection is INotifyCollectionChanged notify && !ReferenceEquals(notify, _edgesNotify))
            {
                notify.CollectionChanged += OnEdgesCollectionChanged;
                _edgesNotify = notify;
            }
        }

        private void OnNodesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Any kind of change rebuilds all nodes and edges and restarts the layout from new
            // random positions.
            RefreshData();
        }

        private void OnEdgesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // An edge change also rebuilds the nodes, because edges are resolved against the
            // freshly built node map.
            RefreshData();
        }

        /// <summary>
        /// Static value for drop shadow.
        /// </summary>
        private static readonly Color ShadowColor = Color.FromArgb(40, 0, 0, 0);

        private void StartAnimation()
        {
            // Guards against a second timer and a doubled step rate; StopAnimation must run first
            // to allow a restart.
            if (_animationTimer != null || _isAnimating)
            {
                return;
            }

            _isAnimating = true;
            _animationTimer = new Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(30)
            };
            _animationTimer.Tick += OnAnimationTimerTick;
            _animationTimer.Start();
        }

        private void StopAnimation()
        {
            // Clearing the flag together with the timer is what lets a later StartAnimation call
            // go ahead.
            _isAnimating = false;
            _animationTimer?.Stop();
            _animationTimer = null;
        }

        /// <inheritdoc />
        public override void ReplayAnimation()
        {
            // The iteration counter is reset so that a finished run goes through MaxIterations again.
            if (IsAnimationEnabled)
            {
                // Positions are not reset, so the replay continues from the current layout. If a
                // run is still active, StartAnimation returns early and the reset only lengthens
                // that run.
                _iterations = 0;
                StartAnimation();
            }
        }

        private void OnAnimationTimerTick(object? sender, EventArgs e)
        {
            // This extra tick only stops the timer; the previous tick already invalidated after
            // the last step.
            if (_iterations >= MaxIterations)
            {
                StopAnimation();
                return;
            }

            // The second condition stops part-way through a tick once the limit is reached, so
            // exactly MaxIterations steps run.
            for (int i = 0; i < IterationsPerTick && _iterations < MaxIterations; i++)
            {
                SimulateStep();
                _iterations++;
            }

            // Only marks the control for redraw; Render recomputes the centring offset from the
            // new positions.
            InvalidateVisual();
        }

        private void SimulateStep()
        {
            // Bounds are read on every step, so resizing during a run changes the centre of
            // gravity and the clamping limits straight away.
            var bounds = GetForcePlotBounds(Bounds);
            var damping = 0.85;

            // Calculate repulsion between all node pairs
            foreach (var node in _nodes)
            {
                // Reset velocity
                node.VelocityX = 0;
                // Velocities restart from zero on every step, so no momentum carries over; each
                // value is just this step's summed displacement.
                node.VelocityY = 0;

                foreach (var other in _nodes)
                {
                    if (node == other) continue;

                    double dx = node.X - other.X;
                    double dy = node.Y - other.Y;
                    // The floor of 1 avoids dividing by zero; nodes at exactly the same spot still
                    // get no push, since dx and dy are 0. For example, at distance 100 with the
                    // default 5000 the force is 0.5, applied once from each node's own loop, so
                    // both nodes of a pair move apart.
                    double distance = Math.Max(Math.Sqrt(dx * dx + dy * dy), 1);

                    double force = RepulsionForce / (distance * distance);
                    node.VelocityX += (dx / distance) * force;
                    node.VelocityY += (dy / distance) * force;
                }
            }

            // Calculate attraction along edges
            foreach (var edge in _edges)
            {
                double dx = edge.Target!.X - edge.Source!.X;
                double dy = edge.Target.Y - edge.Source.Y;
                double distance = Math.Max(Math.Sqrt(dx * dx + dy * dy), 1);

                // The spring grows with distance: at 200 with the default 0.01 the force is 2, so
                // the source moves 2 toward the target and the target 2 toward the source, before
                // damping.
                double force = distance * AttractionForce;
                double fx = (dx / distance) * force;
                double fy = (dy / distance) * force;

                edge.Source.VelocityX += fx;
                edge.Source.VelocityY += fy;
                edge.Target.VelocityX -= fx;
                edge.Target.VelocityY -= fy;
            }

            // Center gravity
            double centerX = bounds.Center.X;
            double centerY = bounds.Center.Y;
            foreach (var node in _nodes)
            {
                // Pulls each node 1% of its offset from the plot centre; a node 100 px away gets a
                // 1 px pull.
                node.VelocityX += (centerX - node.X) * 0.01;
                node.VelocityY += (centerY - node.Y) * 0.01;
            }

            // Apply velocity and damping, then bound to viewport
            foreach (var node in _nodes)
            {
                // The damping factor scales each step's displacement, so a summed velocity of 3
                // moves the node 2.55. Both axes are then limited to the plot area inset by
                // NodeRadius, so a whole circle fits.
                node.X += node.VelocityX * damping;
                node.Y += node.VelocityY * damping;

                // Keep within bounds
                node.X = PropertyAccessor.ClampToRange(node.X, bounds.Left + NodeRadius, bounds.Right - NodeRadius);
                node.Y = PropertyAccessor.ClampToRange(node.Y, bounds.Top + NodeRadius, bounds.Bottom - NodeRadius);
            }
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Lets accessibility tools describe the chart through ForceDirectedGraphPeer.
            return new ForceDirectedGraphPeer(this);
        }

        /// <inheritdoc />
        public override void Render(DrawingContext context)
        {
            base.Render(context);

            // Uses a rectangle at the origin of the control's own size, the same coordinate space
            // the simulation uses.
            var bounds = new Rect(Bounds.Size);

            // Draw title
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            if (_nodes.Count == 0)
            {
                return;
            }

            // The offset moves only the drawn positions; the stored node coordinates are left
            // unchanged.
            var plotBounds = GetForcePlotBounds(bounds);
            var offset = GetCenteringOffset(plotBounds);

            // Draw edges first
            var edgePen = PenCache.GetPen(GetGridColor(), 1.5, null, PenLineCap.Flat, PenLineJoin.Miter);
            foreach (var edge in _edges)
            {
                // Edges are drawn before nodes, so the circles cover the line ends.
                context.DrawLine(edgePen, GetNodePosition(edge.Source!, offset), GetNodePosition(edge.Target!, offset));
            }

            // Draw nodes
            var nodeBorderPen = PenCache.GetPen(Brushes.White, 2.0, null, PenLineCap.Flat, PenLineJoin.Miter);
            
            for (int i = 0; i < _nodes.Count; i++)
            {
                var node = _nodes[i];
                // Colours cycle by list position, not by id, so rebuilding with a different order
                // recolours nodes.
                var brush = GetNodeBrush(i, _nodes.Count);
                // The position includes the centring offset; the shadow is the same circle moved 2
                // px right and down and drawn first, so it sits under the node.
                var pos = GetNodePosition(node, offset);

                // Draw subtle shadow
                context.DrawEllipse(SolidBrushCache.GetSolidBrush(ShadowColor, 1), null, new Point(pos.X + 2, pos.Y + 2), NodeRadius, NodeRadius);

                // Draw node
                context.DrawEllipse(brush, nodeBorderPen, pos, NodeRadius, NodeRadius);

                // Draw label
                if (!string.IsNullOrEmpty(node.Label))
                {
                    // Label text is white, 10 pt and semibold, and is not clipped or wrapped to
                    // the circle.
                    var text = FormattedTextCache.GetFormattedText(node.Label, 10, Brushes.White, CachedSemiBoldTypeface);
                    // Subtracting half the measured width and height centres the text on the node.
                    context.DrawText(text, new Point(pos.X - text.Width / 2, pos.Y - text.Height / 2));
                }
            }
        }

        private IBrush GetNodeBrush(int index, int total)
        {
            var colors = new[]
            {
                Color.FromRgb(66, 133, 244),   // Blue
                Color.FromRgb(234, 67, 53),    // Red
                Color.FromRgb(251, 188, 5),    // Yellow
                Color.FromRgb(52, 168, 83),    // Green
                Color.FromRgb(155, 89, 182),   // Purple
                Color.FromRgb(230, 126, 34),   // Orange
            };

            // The index wraps over the six colours; for example, index 7 gives the second colour.
            return SolidBrushCache.GetSolidBrush(colors[index % colors.Length], 1);
        }

        /// <inheritdoc />
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var textBrush = GetLabelBrush();
            var text = FormattedTextCache.GetFormattedText(Title, 14, textBrush, CachedBoldTypeface);
            // Centred horizontally and placed 5 px from the top; the title space in
            // GetForcePlotBounds leaves room below it.
            context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
        }

        private Rect GetForcePlotBounds(Rect bounds)
        {
            // The size falls back from the laid-out Bounds to an explicit Width/Height, then to
            // 400×300. For an unmeasured control with no title this gives a plot rect of (20, 20,
            // 360, 260); with a title, (20, 40, 360, 240).
            double width = bounds.Width > 0 ? bounds.Width : (!double.IsNaN(Width) && Width > 0 ? Width : 400);
            double height = bounds.Height > 0 ? bounds.Height : (!double.IsNaN(Height) && Height > 0 ? Height : 300);
            
            double titleSpace = string.IsNullOrEmpty(Title) ? PlotPadding : PlotPadding + 20;
            // Max with 1 keeps the plot at least 1 px in each direction on very small controls.
            double plotWidth = Math.Max(1, width - PlotPadding * 2);
            double plotHeight = Math.Max(1, height - titleSpace - PlotPadding);
            
            return new Rect(PlotPadding, titleSpace, plotWidth, plotHeight);
        }

        private Vector GetCenteringOffset(Rect plotBounds)
        {
            // With no nodes there is no extent to centre, so no shift is applied.
            if (_nodes.Count == 0) return default;
            
            // Find bounds of all nodes
            var minX = _nodes.Min(node => node.X - NodeRadius);
            // The extent includes each node's radius, so the comparison is made on whole circles
            // rather than centres.
            var maxX = _nodes.Max(node => node.X + NodeRadius);
            var minY = _nodes.Min(node => node.Y - NodeRadius);
            var maxY = _nodes.Max(node => node.Y + NodeRadius);
            
            // Calculate node content bounds center and offset to center in plot
            var offsetX = plotBounds.Center.X - (minX + maxX) / 2;
            // For example, a plot centre X of 200 and a node extent of 60..300 (centre 180) give
            // offsetX = 20.
            var offsetY = plotBounds.Center.Y - (minY + maxY) / 2;
            
            // Ensure nodes stay within bounds
            if (minX + offsetX < plotBounds.Left)
                offsetX += plotBounds.Left - (minX + offsetX);
            // The left edge is corrected first and the right edge second, so when the extent is
            // wider than the plot the right edge lines up and the left side overhangs; the Y
            // checks work the same way.
            if (maxX + offsetX > plotBounds.Right)
                offsetX -= (maxX + offsetX) - plotBounds.Right;
            
            if (minY + offsetY < plotBounds.Top)
                offsetY += plotBounds.Top - (minY + offsetY);
            if (maxY + offsetY > plotBounds.Bottom)
                offsetY -= (maxY + offsetY) - plotBounds.Bottom;
            
            return new Vector(offsetX, offsetY);
        }

        private static Point GetNodePosition(ForceNode node, Vector offset)
        {
            return new Point(node.X + offset.X, node.Y + offset.Y);
        }

        /// <summary>
        /// Gets the brush for drawing labels.
        /// </summary>
        private IBrush GetLabelBrush()
        {
            // Label colour follows the dark-mode check so the title stays readable on either
            // background.
            return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
        }

        /// <summary>
        /// Gets the brush for edges.
        /// </summary>
        private IBrush GetGridColor()
        {
            // Despite the name, this brush draws edges: mid-grey 100 in dark mode, lighter grey
            // 180 otherwise.
            return IsDarkMode() ? SolidBrushCache.GetSolidBrush(Color.FromRgb(100, 100, 100), 1) : SolidBrushCache.GetSolidBrush(Color.FromRgb(180, 180, 180), 1);
        }
    }
}

/// <summary>
/// Reports the chart to automation as an Image control, with ForceDirectedGraph as its class name.
/// </summary>
internal class ForceDirectedGraphPeer : ChartAutomationPeer
{
    internal ForceDirectedGraphPeer(ForceDirectedGraph owner) : base(owner) { }
    
    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Image;
    protected override string GetClassNameCore() => nameof(ForceDirectedGraph);
}
