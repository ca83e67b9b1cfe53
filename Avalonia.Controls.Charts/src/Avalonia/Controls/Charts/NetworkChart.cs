/*
 * Draws a graph whose nodes are spaced evenly around a circle, with straight edges between them,
 * and animates it outward from the plot center. Setting Nodes or Edges marks the data and
 * positions dirty, clears the label caches and requests a redraw. While live subscriptions are
 * attached, a change event from either collection does the same. Render calls UpdatePositions,
 * which first calls UpdateDataCaches to copy valid nodes and edges into lists and map each Id to
 * its index. Circle positions are recomputed only when the data or the plot bounds changed. Edges
 * find their endpoints through that Id map, and node labels come from a per-index layout cache
 * once the animation completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia.Automation.Peers;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media;
using Point = Avalonia.Point;
using Avalonia.Rendering;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A simple network chart that positions nodes in a circle and draws edges between them.
/// </summary>
public class NetworkChart : ChartBase
{
    public static readonly StyledProperty<IEnumerable<NetworkNode>?> NodesProperty =
        AvaloniaProperty.Register<NetworkChart, IEnumerable<NetworkNode>?>(nameof(Nodes));

    public static readonly StyledProperty<IEnumerable<NetworkEdge>?> EdgesProperty =
        AvaloniaProperty.Register<NetworkChart, IEnumerable<NetworkEdge>?>(nameof(Edges));

    static NetworkChart()
    {
        // These class handlers run for every instance whenever either property changes, and
        // AffectsRender also invalidates the visual on those changes.
        NodesProperty.Changed.AddClassHandler<NetworkChart>((x, e) => x.OnNodesChanged(e));
        EdgesProperty.Changed.AddClassHandler<NetworkChart>((x, e) => x.OnEdgesChanged(e));
        AffectsRender<NetworkChart>(NodesProperty, EdgesProperty);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new NetworkChartAutomationPeer(this);
    }

    /// <summary>
    /// Gets or sets the nodes of the network.
    /// </summary>
    public IEnumerable<NetworkNode>? Nodes
    {
        get => GetValue(NodesProperty);
        set => SetValue(NodesProperty, value);
    }

    /// <summary>
    /// Gets or sets the edges of the network.
    /// </summary>
    public IEnumerable<NetworkEdge>? Edges
    {
        get => GetValue(EdgesProperty);
        set => SetValue(EdgesProperty, value);
    }

    /// <summary>
    /// Handles changes to the Nodes property.
    /// </summary>
    private void OnNodesChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Passes both the old and the new value so that the collection-changed handler follows
        // whichever collection is currently assigned.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        InvalidateNetworkCaches();
    }

    /// <summary>
    /// Handles changes to the Edges property.
    /// </summary>
    private void OnEdgesChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        InvalidateNetworkCaches();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Null is passed as the old value because nothing is subscribed while detached; the caches
        // are rebuilt since the data may have changed meanwhile.
        UpdateCollectionChangedSubscription(null, Nodes, OnCollectionChanged);
        UpdateCollectionChangedSubscription(null, Edges, OnCollectionChanged);
        InvalidateNetworkCaches();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes before calling base, the reverse of the attach order.
        UpdateCollectionChangedSubscription(Nodes, null, OnCollectionChanged);
        UpdateCollectionChangedSubscription(Edges, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Every collection change, whatever its action, triggers a full rebuild rather than an
        // incremental update.
        InvalidateNetworkCaches();
    }

    private void InvalidateNetworkCaches()
    {
        // _dataDirty makes the next UpdateDataCaches rebuild the lists, and _positionsDirty forces
        // positions to be recomputed even when the plot bounds are unchanged.
        _dataDirty = true;
        _positionsDirty = true;
        ClearLabelCaches();
        InvalidateVisual();
    }

    private void ClearLabelCaches()
    {
        _labelCaches.Clear();
        // Nulling these makes the next GetCachedLabel call see a mismatch and store the current
        // brush and typeface.
        _cachedMuted = null;
        _cachedTypeface = null;
    }

    private void UpdateDataCaches()
    {
        // Snapshots the bound enumerables into lists so that Render can index nodes by position;
        // each source is enumerated once per rebuild.
        if (!_dataDirty) return;

        _nodes.Clear();
        if (Nodes != null)
        {
            foreach (var node in Nodes)
            {
                // Null nodes and nodes with a null or empty Id are dropped, so they neither take a
                // circle slot nor resolve as edge endpoints.
                if (node is { Id: { Length: > 0 } })
                {
                    _nodes.Add(node);
                }
            }
        }

        _edges.Clear();
        if (Edges != null)
        {
            foreach (var edge in Edges)
            {
                if (edge != null)
                {
                    _edges.Add(edge);
                }
            }
        }

        // Matching is ordinal and case-sensitive. With duplicate Ids the later node wins, so edges
        // attach to it while the earlier node is still drawn.
        _indexById = new Dictionary<string, int>(StringComparer.Ordinal);
        for (int i = 0; i < _nodes.Count; i++)
        {
            _indexById[_nodes[i].Id] = i; // Overwrites on duplicate IDs
        }

        _dataDirty = false;
        // The rebuilt list may have a different count or order, so positions must follow.
        _positionsDirty = true;
    }

    private void UpdatePositions(Rect plotBounds)
    {
        UpdateDataCaches();
        // A resize alone is enough to trigger recomputation, because the bounds are compared as
        // well as the flag.
        if (!_positionsDirty && _lastPlotBounds == plotBounds) return;

        _lastPlotBounds = plotBounds;

        _positions.Clear();

        // With no nodes or a collapsed plot area, _positions stays empty, which Render treats as
        // nothing to draw.
        if (_nodes.Count == 0 || plotBounds.Width <= 0 || plotBounds.Height <= 0)
        {
            _positionsDirty = false;
            return;
        }

        // Initial circular positions
        double centerX = plotBounds.Left + plotBounds.Width / 2;
        double centerY = plotBounds.Top + plotBounds.Height / 2;
        // The radius is 35% of the shorter side, so a 400x300 plot gives a radius of 105.
        double radius = Math.Min(plotBounds.Width, plotBounds.Height) * 0.35;

        for (int i = 0; i < _nodes.Count; i++)
        {
            // No updates to _nodes here, just computing positions based on index
            double angle = 2 * Math.PI * i / _nodes.Count;
            double x = centerX + radius * Math.Cos(angle);
            double y = centerY + radius * Math.Sin(angle);

            _positions.Add(new Point(x, y));
        }

        _positionsDirty = false;
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);
        HitRegions.Clear();

        if (Bounds.Width <= 0 || Bounds.Height <= 0)
            return;

        var bounds = new Rect(Bounds.Size);

        DrawTitle(context, bounds);

        // The title is still drawn when either collection is null, but the plot needs both; an
        // empty edge collection still draws the nodes.
        if (Nodes == null || Edges == null)
            return;

        var plotBounds = GetPlotBoundsWithTitle(bounds);
        UpdatePositions(plotBounds);

        if (_nodes.Count == 0 || _positions.Count == 0)
            return;

        var center = new Point(plotBounds.Left + plotBounds.Width / 2, plotBounds.Top + plotBounds.Height / 2);
        // With animation disabled, progress is 1 and the final positions are used directly.
        double progress = IsAnimationEnabled ? EasedProgress : 1.0;

        // Apply animation: interpolate from center to target position
        // Reuse buffer to avoid per-frame list allocations
        IReadOnlyList<Point> positions = _positions;
        if (progress != 1.0)
        {
            _animatedPositionsTemp.Clear();
            if (_animatedPositionsTemp.Capacity < _positions.Count)
                _animatedPositionsTemp.Capacity = _positions.Count;

            foreach (var pos in _positions)
            {
                // Each point moves linearly from the center; at progress 0.5, a node 100 units
                // right of center is drawn 50 units right.
                double x = center.X + (pos.X - center.X) * progress;
                double y = center.Y + (pos.Y - center.Y) * progress;
                _animatedPositionsTemp.Add(new Point(x, y));
            }
            positions = _animatedPositionsTemp;
        }

        // Draw edges
        var edgeOpacity = 1.0 * progress;
        // Edge alpha is 0.6 scaled by progress, so edges fade in with the layout.
        var edgeBrush = SolidBrushCache.GetSolidBrush(Colors.Gray, 0.6 * edgeOpacity);

        foreach (var edge in _edges)
        {
            // Edges whose Source or Target matches no kept node are skipped. Positions and _nodes
            // share indices because both are built in the same order.
            if (_indexById.TryGetValue(edge.Source, out var sourceIndex) && _indexById.TryGetValue(edge.Target, out var targetIndex))
            {
                var sourcePos = positions[sourceIndex];
                var targetPos = positions[targetIndex];

                // Weight is used as the stroke thickness, so the default of 1.0 draws a 1-unit
                // line.
                var pen = PenCache.GetPen(edgeBrush, edge.Weight, null, PenLineCap.Flat, PenLineJoin.Miter);
                context.DrawLine(pen, sourcePos, targetPos);
            }
        }

        // Draw nodes
        var nodeRadius = 15 * progress;
        var whiteBrush = Brushes.White;
        var borderPen = PenCache.GetPen(whiteBrush, 2, null, PenLineCap.Flat, PenLineJoin.Miter);

        // Optimize label rendering with caching
        bool interactionEnabled = IsInteractive();
        // Labels fade in over the second half of the animation; progress 0.75 gives opacity
        // (0.75-0.5)*2 = 0.5.
        bool isLabelVisible = progress > 0.5;
        bool isLabelOpaque = progress >= 1.0;

        IBrush? labelBrush = null;
        IBrush? shadowBrush = null;
        if (isLabelVisible)
        {
            var opacity = (progress - 0.5) * 2.0;
            // A Foreground that is not a solid color brush falls back to black.
            labelBrush = Foreground as ISolidColorBrush != null
                ? SolidBrushCache.GetBrushWithOpacity(Foreground!, opacity)
                : SolidBrushCache.GetSolidBrush(Colors.Black, opacity);
            // The fade is carried in the color's alpha (220 × opacity), so the brush opacity stays
            // 1.0.
            shadowBrush = SolidBrushCache.GetSolidBrush(
                IsDarkMode() ? Color.FromArgb((byte)(220 * opacity), 30, 30, 30) : Color.FromArgb((byte)(220 * opacity), 255, 255, 255), 1.0);
        }

        for (int i = 0; i < _nodes.Count; i++)
        {
            var pos = positions[i];

            var brush = GetSeriesBrush(i);

            context.DrawEllipse(brush, borderPen, pos, nodeRadius, nodeRadius);

            if (progress > 0)
            {
                var node = _nodes[i];

                // The hit rectangle is a fixed 30x30 square around the animated position, matching
                // the final 15-unit radius whatever the progress.
                var nodeHitRect = new Rect(pos.X - 15, pos.Y - 15, 30, 30);

                if (interactionEnabled)
                {
                    // Add hit region for this node
                    HitRegions.Add(new DataPointHitRegion(nodeHitRect, this, i, node.Label, 0.0, node));
                }

                if (isLabelVisible)
                {
                    // Draw label (using cache)
                    var label = isLabelOpaque
                        ? GetCachedLabel(i, node.Label, labelBrush!, CachedTypeface)
                        : FormattedTextCache.GetFormattedText(node.Label, 10, labelBrush!, CachedTypeface);

                    // The label starts 20 units right of the node center, 5 beyond its final edge,
                    // and is centered vertically on the node.
                    var labelX = pos.X + 20;
                    var labelY = pos.Y - label.Height / 2;

                    // Draw background for readability
                    var labelRect = new Rect(labelX - 2, labelY - 1, label.Width + 4, label.Height + 2);
                    context.DrawRectangle(
                        shadowBrush!,
                        null,
                        labelRect,
                        2, 2);
                    context.DrawText(label, new Point(labelX, labelY));
                }
            }
        }
    }

    private bool _dataDirty = true;
    private bool _positionsDirty = true;

    private List<NetworkNode> _nodes = new();
    private List<NetworkEdge> _edges = new();
    private Dictionary<string, int> _indexById = new(StringComparer.Ordinal);
    private List<Point> _positions = new();

    // PERF: Buffer reuse to avoid allocations
    private readonly List<Point> _animatedPositionsTemp = new();
    private readonly List<CachedLabel> _labelCaches = new();

    private Rect _lastPlotBounds;
    private IBrush? _cachedMuted;
    private Typeface? _cachedTypeface;

    /// <summary>
    /// Storing the text beside its layout lets a changed label at the same index be detected.
    /// </summary>
    private struct CachedLabel
    {
        public string Text;
        public FormattedText Layout;
    }

    /// <summary>
    /// Returns one layout per node index, rebuilt only when that index's text changes; a different
    /// brush or typeface drops every entry.
    /// </summary>
    private FormattedText GetCachedLabel(int index, string text, IBrush brush, Typeface typeface)
    {
        text ??= string.Empty;

        if (_cachedMuted != brush || !Equals(_cachedTypeface, typeface))
        {
            ClearLabelCaches();
            _cachedMuted = brush;
            _cachedTypeface = typeface;
        }

        // Ensure capacity
        while (_labelCaches.Count <= index)
        {
            _labelCaches.Add(new CachedLabel());
        }

        var cached = _labelCaches[index];
        if (cached.Layout == null || cached.Text != text)
        {
            cached = new CachedLabel { Text = text, Layout = FormattedTextCache.GetFormattedText(text, 10, brush, typeface) };
            _labelCaches[index] = cached;
        }

        return cached.Layout;
    }
}
