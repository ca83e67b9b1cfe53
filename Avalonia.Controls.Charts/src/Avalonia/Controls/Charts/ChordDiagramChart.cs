/*
 * Draws a chord diagram. Each item of ItemsSource is read through three property paths into a
 * (source, target, value) flow. Each distinct entity name becomes a coloured arc on a ring, sized
 * by its summed flow. Each flow between two different entities becomes a filled band joining their
 * arcs. Work is cached in two stages: property and collection changes set dirty flags, and Render
 * rebuilds the flow list, then the geometry, only when flagged or when the size or title height
 * changes. Render then draws arcs, optional labels and bands, and records hit regions for
 * interaction.
 */
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart control that displays relationships between entities using chord diagrams.
/// Chord diagrams are circular displays where relationships between entities are shown as chords (curved lines).
/// </summary>
public class ChordDiagramChart : ChartBase
{
    /// <summary>
    /// Identifies the ItemsSource property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ChordDiagramChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Identifies the SourcePath property.
    /// </summary>
    public static readonly StyledProperty<string?> SourcePathProperty =
        AvaloniaProperty.Register<ChordDiagramChart, string?>(nameof(SourcePath));

    /// <summary>
    /// Identifies the TargetPath property.
    /// </summary>
    public static readonly StyledProperty<string?> TargetPathProperty =
        AvaloniaProperty.Register<ChordDiagramChart, string?>(nameof(TargetPath));

    /// <summary>
    /// Identifies the ValuePath property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<ChordDiagramChart, string?>(nameof(ValuePath));

    /// <summary>
    /// Identifies the ArcPadding property.
    /// </summary>
    public static readonly StyledProperty<double> ArcPaddingProperty =
        AvaloniaProperty.Register<ChordDiagramChart, double>(nameof(ArcPadding), 0.02);

    /// <summary>
    /// Identifies the ArcThickness property.
    /// </summary>
    public static readonly StyledProperty<double> ArcThicknessProperty =
        AvaloniaProperty.Register<ChordDiagramChart, double>(nameof(ArcThickness), 20);

    /// <summary>
    /// Identifies the ChordOpacity property.
    /// </summary>
    public static readonly StyledProperty<double> ChordOpacityProperty =
        AvaloniaProperty.Register<ChordDiagramChart, double>(nameof(ChordOpacity), 0.6);

    /// <summary>
    /// Identifies the ShowLabels property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<ChordDiagramChart, bool>(nameof(ShowLabels), true);

    /// <summary>
    /// _flowsDirty makes PrepareFlows run again, and _geometryDirty makes angles and shapes be
    /// rebuilt from the current flows. Both start true, so the first Render builds everything.
    /// </summary>
    private bool _flowsDirty = true;
    private bool _geometryDirty = true;
    /// <summary>
    /// Flows from the last PrepareFlows run, materialized; DataContext is the original item, later
    /// handed to the band's hit region.
    /// </summary>
    private List<(string Source, string Target, double Value, object DataContext)>? _flows;
    private Rect _lastBounds;
    /// <summary>
    /// Starts as NaN, which compares unequal to every value, so the cache check in
    /// EnsureGeometryPrepared cannot match before a first build.
    /// </summary>
    private double _lastTitleHeight = double.NaN;
    /// <summary>
    /// One entry per entity in sorted order. Angles are radians measured clockwise from the top,
    /// and SeriesIndex is the entity's sorted position, used to pick its brush.
    /// </summary>
    private List<(string Label, double Value, double StartAngle, double EndAngle, IBrush Brush, int SeriesIndex, StreamGeometry ArcGeometry)>? _arcSegments;
    /// <summary>
    /// One entry per drawn flow; the nested tuple is the eighth element, which is why Render reads
    /// it as Item8.
    /// </summary>
    private List<(string Source, string Target, double Value, double SourceStartAngle, double SourceEndAngle, double TargetStartAngle, double TargetEndAngle, (IBrush Brush, int SeriesIndex, object DataContext, StreamGeometry ChordGeometry))>? _chordConnections;
    /// <summary>
    /// Ring centre and radii are set by EnsureGeometryPrepared and reused by Render to place
    /// labels. _chordRadius is the outer edge of the arc ring, and _innerRadius is its inner edge,
    /// where bands attach.
    /// </summary>
    private double _centerX;
    private double _centerY;
    private double _chordRadius;
    private double _innerRadius;
    /// <summary>
    /// Compiled getters for the current item type. They are rebuilt whenever an item's type differs
    /// from the previous item's and cleared when any path changes.
    /// </summary>
    private Func<object, string>? _readSource;
    private Func<object, string>? _readTarget;
    private Func<object, double>? _readValue;
    private Type? _itemType;

    /// <summary>
    /// Gets or sets the collection of entities and their relationships.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the source entity in relationships.
    /// </summary>
    public string? SourcePath
    {
        get => GetValue(SourcePathProperty);
        set => SetValue(SourcePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the target entity in relationships.
    /// </summary>
    public string? TargetPath
    {
        get => GetValue(TargetPathProperty);
        set => SetValue(TargetPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the relationship strength/value.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the padding between arc segments in radians.
    /// </summary>
    public double ArcPadding
    {
        get => GetValue(ArcPaddingProperty);
        set => SetValue(ArcPaddingProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness of the outer arc ring.
    /// </summary>
    public double ArcThickness
    {
        get => GetValue(ArcThicknessProperty);
        set => SetValue(ArcThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the opacity of the chord connections.
    /// </summary>
    public double ChordOpacity
    {
        get => GetValue(ChordOpacityProperty);
        set => SetValue(ChordOpacityProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show labels on the arc segments.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    /// Every listed property triggers a redraw. ChordOpacity needs nothing more because Render
    /// applies it on each draw, while the others also mark caches dirty in OnPropertyChanged.
    /// </summary>
    static ChordDiagramChart()
    {
        AffectsRender<ChordDiagramChart>(
            ItemsSourceProperty,
            SourcePathProperty,
            TargetPathProperty,
            ValuePathProperty,
            ArcPaddingProperty,
            ArcThicknessProperty,
            ChordOpacityProperty,
            ShowLabelsProperty);
    }

    /// <inheritdoc/>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new ChordDiagramChartAutomationPeer(this);
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Moves the collection-changed handler from the old source to the new one before rereading
        // data, so edits to a replaced collection stop triggering rebuilds.
        if (change.Property == ItemsSourceProperty)
        {
            UpdateCollectionChangedSubscription(
                change.GetOldValue<IEnumerable?>(),
                change.GetNewValue<IEnumerable?>(),
                OnSourceCollectionChanged);
            OnSourceDataChanged();
        }
        else if (change.Property == SourcePathProperty ||
                 change.Property == TargetPathProperty ||
                 change.Property == ValuePathProperty)
        {
            // Getters compiled for the old paths would keep reading the old properties, so they
            // are dropped before flows are rebuilt.
            InvalidateReflectionCache();
            OnSourceDataChanged();
        }
        else if (change.Property == ArcPaddingProperty ||
                 change.Property == ArcThicknessProperty ||
                 change.Property == ShowLabelsProperty)
        {
            // These affect only layout, labels or colours, so the flows are kept and only the
            // geometry is rebuilt.
            OnPresentationChanged();
        }
        else if (change.Property == PaletteProperty)
        {
            OnPresentationChanged();
        }
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Subscribes to whatever source is current when live subscriptions resume, then rereads it
        // in case it changed meanwhile.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnSourceCollectionChanged);
        OnSourceDataChanged();
    }

    /// <inheritdoc/>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <inheritdoc/>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        // Cleared before the null check so that regions from earlier data do not survive once
        // ItemsSource is removed.
        HitRegions.Clear();
        if (ItemsSource == null) return;

        // Flows must be prepared first: rebuilding them sets _geometryDirty, which makes the
        // following geometry step recompute.
        var titleHeight = MeasureTitleHeight();
        EnsureFlowsPrepared();
        EnsureGeometryPrepared(bounds, titleHeight);

        // Nothing is drawn when no usable flow remains or the totals are zero.
        if (_arcSegments == null || _arcSegments.Count <= 0 || _chordConnections == null)
        {
            return;
        }

        var typeface = CachedTypeface;
        var labelBrush = GetEffectiveLabelForeground();
        HitRegions.Clear();
        var includeHitRegions = IsInteractive();
        // Bands fade in with the animation; for example, the default 0.6 at half progress draws at
        // 0.3.
        var animatedChordOpacity = ChordOpacity * AnimationProgress;

        foreach (var (label, value, startAngle, endAngle, brush, seriesIndex, geometry) in _arcSegments)
        {
            context.DrawGeometry(brush, null, geometry);
            if (includeHitRegions)
            {
                HitRegions.Add(new DataPointHitRegion(geometry.Bounds, this, seriesIndex, $"Node: {label}", value));
            }

            if (ShowLabels)
            {
                // Each label sits 15 units outside the ring at the arc's middle angle and is
                // centred on that point. Subtracting π/2 turns angle 0 into straight up, so an arc
                // from 0 to π/2 puts its label 45° right of the top.
                var midAngle = (startAngle + endAngle) / 2;
                var labelRadius = _chordRadius + 15;
                var labelX = _centerX + labelRadius * Math.Cos(midAngle - Math.PI / 2);
                var labelY = _centerY + labelRadius * Math.Sin(midAngle - Math.PI / 2);

                var formattedText = FormattedTextCache.GetFormattedText(label, 10, labelBrush, typeface);
                var textX = labelX - formattedText.Width / 2;
                var textY = labelY - formattedText.Height / 2;

                context.DrawText(formattedText, new Point(textX, textY));
            }
        }

        foreach (var connection in _chordConnections)
        {
            // Only solid-colour brushes get the animated opacity; any other brush kind is drawn as
            // given.
            var fill = connection.Item8.Brush is ISolidColorBrush
                ? SolidBrushCache.GetBrushWithOpacity(connection.Item8.Brush, animatedChordOpacity)
                : connection.Item8.Brush;
            context.DrawGeometry(fill, null, connection.Item8.ChordGeometry);
            if (includeHitRegions)
            {
                // The band's region keeps a reference to the data item behind it, along with the
                // source entity's series index.
                HitRegions.Add(new DataPointHitRegion(
                    connection.Item8.ChordGeometry.Bounds,
                    this,
                    connection.Item8.SeriesIndex,
                    $"Flow: {connection.Source} → {connection.Target}",
                    connection.Value,
                    connection.Item8.DataContext));
            }
        }
    }

    /// <summary>
    /// Builds one ring segment: an outer clockwise arc from start to end, a straight line inward,
    /// an inner counter-clockwise arc back, then a close to the start. Angles are radians clockwise
    /// from the top, hence the π/2 shift on every point.
    /// </summary>
    private static StreamGeometry CreateArcSegment(double centerX, double centerY, double outerRadius, double innerRadius, double startAngle, double endAngle)
    {
        var startX = centerX + outerRadius * Math.Cos(startAngle - Math.PI / 2);
        var startY = centerY + outerRadius * Math.Sin(startAngle - Math.PI / 2);
        var endX = centerX + outerRadius * Math.Cos(endAngle - Math.PI / 2);
        var endY = centerY + outerRadius * Math.Sin(endAngle - Math.PI / 2);
        var innerStartX = centerX + innerRadius * Math.Cos(startAngle - Math.PI / 2);
        var innerStartY = centerY + innerRadius * Math.Sin(startAngle - Math.PI / 2);
        var innerEndX = centerX + innerRadius * Math.Cos(endAngle - Math.PI / 2);
        var innerEndY = centerY + innerRadius * Math.Sin(endAngle - Math.PI / 2);

        // Two arcs join the same endpoints, so spans over π must set the large-arc flag; an entity
        // holding 60% of the ring needs it.
        var isLargeArc = endAngle - startAngle > Math.PI;

        var streamGeometry = new StreamGeometry();
        using (var context = streamGeometry.Open())
        {
            context.BeginFigure(new Point(startX, startY), true);
            context.ArcTo(new Point(endX, endY), new Size(outerRadius, outerRadius), 0, isLargeArc, SweepDirection.Clockwise);
            context.LineTo(new Point(innerEndX, innerEndY), true);
            context.ArcTo(new Point(innerStartX, innerStartY), new Size(innerRadius, innerRadius), 0, isLargeArc, SweepDirection.CounterClockwise);
            context.EndFigure(true);
        }

        return streamGeometry;
    }

    /// <summary>
    /// Builds a band between two angle ranges on one circle. It follows the circle across the
    /// source range, curves through the interior to the target range, follows the circle across
    /// that range, and curves back to close.
    /// </summary>
    private static StreamGeometry CreateChordSegment(double centerX, double centerY, double radius, double sourceStart, double sourceEnd, double targetStart, double targetEnd)
    {
        var sourceStartX = centerX + radius * Math.Cos(sourceStart - Math.PI / 2);
        var sourceStartY = centerY + radius * Math.Sin(sourceStart - Math.PI / 2);
        var sourceEndX = centerX + radius * Math.Cos(sourceEnd - Math.PI / 2);
        var sourceEndY = centerY + radius * Math.Sin(sourceEnd - Math.PI / 2);
        var targetStartX = centerX + radius * Math.Cos(targetStart - Math.PI / 2);
        var targetStartY = centerY + radius * Math.Sin(targetStart - Math.PI / 2);
        var targetEndX = centerX + radius * Math.Cos(targetEnd - Math.PI / 2);
        var targetEndY = centerY + radius * Math.Sin(targetEnd - Math.PI / 2);

        // Create a smooth curve using cubic Bezier curves
        var cp1x = centerX + (sourceEndX - centerX) * 0.55;
        // Each control point lies 55% of the way from the centre to an endpoint, pulling both
        // curves inward so the band bows toward the middle instead of running straight.
        var cp1y = centerY + (sourceEndY - centerY) * 0.55;
        var cp2x = centerX + (targetStartX - centerX) * 0.55;
        var cp2y = centerY + (targetStartY - centerY) * 0.55;

        var cp3x = centerX + (targetEndX - centerX) * 0.55;
        var cp3y = centerY + (targetEndY - centerY) * 0.55;
        var cp4x = centerX + (sourceStartX - centerX) * 0.55;
        var cp4y = centerY + (sourceStartY - centerY) * 0.55;

        var streamGeometry = new StreamGeometry();
        using (var context = streamGeometry.Open())
        {
            context.BeginFigure(new Point(sourceStartX, sourceStartY), true);
            // Both boundary arcs run clockwise, the direction in which EnsureGeometryPrepared
            // hands out angles, so each one traces its range from start to end.
            context.ArcTo(new Point(sourceEndX, sourceEndY), new Size(radius, radius), 0, sourceEnd - sourceStart > Math.PI, SweepDirection.Clockwise);
            context.CubicBezierTo(new Point(cp1x, cp1y), new Point(cp2x, cp2y), new Point(targetStartX, targetStartY), true);
            context.ArcTo(new Point(targetEndX, targetEndY), new Size(radius, radius), 0, targetEnd - targetStart > Math.PI, SweepDirection.Clockwise);
            context.CubicBezierTo(new Point(cp3x, cp3y), new Point(cp4x, cp4y), new Point(sourceStartX, sourceStartY), true);
            context.EndFigure(true);
        }

        return streamGeometry;
    }

    /// <inheritdoc/>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        // The title is drawn bold at size 16, centred horizontally 5 units from the top. Render
        // only calls this when Title is non-empty, which is why Title is dereferenced without a
        // check.
        var boldTypeface = CachedBoldTypeface;
        var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), boldTypeface);
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    private void OnSourceCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OnSourceDataChanged();
    }

    private void OnSourceDataChanged()
    {
        // A data change dirties both caches, flows here and geometry through
        // OnPresentationChanged, and restarts the entry animation.
        _flowsDirty = true;
        ReplayAnimation();
        OnPresentationChanged();
    }

    private void OnPresentationChanged()
    {
        _geometryDirty = true;
        InvalidateVisual();
    }

    private void InvalidateReflectionCache()
    {
        _readSource = null;
        _readTarget = null;
        _readValue = null;
        // Clearing _itemType as well makes the next item, whatever its type, recompile the
        // getters.
        _itemType = null;
    }


    private void EnsureFlowsPrepared()
    {
        // Flows are rebuilt only when flagged or never built. ToList materializes the lazy
        // PrepareFlows sequence, so items are read once per rebuild.
        if (!_flowsDirty && _flows != null)
        {
            return;
        }

        _flows = PrepareFlows().ToList();
        _flowsDirty = false;
        // New flows invalidate every angle, so the geometry must be rebuilt too.
        _geometryDirty = true;
    }

    private void EnsureGeometryPrepared(Rect bounds, double titleHeight)
    {
        // Geometry is reused only if nothing is flagged and the size and title height match the
        // last build; a resize or a title change alone forces a rebuild.
        if (!_geometryDirty && _arcSegments != null && _chordConnections != null && _lastBounds == bounds && _lastTitleHeight == titleHeight)
        {
            return;
        }

        // Cleared first so each early return below leaves Render with nothing to draw instead of
        // stale shapes. Those returns still record the bounds, so the empty result is cached.
        _arcSegments = null;
        _chordConnections = null;

        var flows = _flows;
        if (flows == null || flows.Count <= 0)
        {
            _lastBounds = bounds;
            _lastTitleHeight = titleHeight;
            _geometryDirty = false;
            return;
        }

        // Entity names are sorted, so an entity's position and colour depend only on the set of
        // names, not on the order of items.
        var entities = flows.SelectMany(flow => new[] { flow.Source, flow.Target }).Distinct().OrderBy(node => node).ToList();
        if (entities.Count == 0)
        {
            _lastBounds = bounds;
            _lastTitleHeight = titleHeight;
            _geometryDirty = false;
            return;
        }

        var entityTotals = new Dictionary<string, double>(entities.Count);
        foreach (var flow in flows)
        {
            // Every flow adds its value to both ends, so the sum over all entities is twice the
            // flow total, hence the halving below. For example, A→B 3 and B→C 1 give A 3, B 4, C
            // 1, a sum of 8 and a total of 4. A flow from an entity to itself adds its value twice
            // to that entity.
            entityTotals[flow.Source] = entityTotals.GetValueOrDefault(flow.Source) + flow.Value;
            entityTotals[flow.Target] = entityTotals.GetValueOrDefault(flow.Target) + flow.Value;
        }

        var totalValue = entityTotals.Values.Sum() / 2;
        if (totalValue == 0)
        {
            _lastBounds = bounds;
            _lastTitleHeight = titleHeight;
            _geometryDirty = false;
            return;
        }

        // Layout keeps a 10-unit margin and starts below the title. The ring's radius is half the
        // smaller side, less 40 with labels or 10 without. For example, 400×300 with a 30-high
        // title gives a 380×260 area, centre (200, 170), outer radius 90 and, with ArcThickness
        // 20, inner radius 70.
        var effectiveBounds = new Rect(10, titleHeight + 10, bounds.Width - 20, bounds.Height - titleHeight - 20);
        _centerX = effectiveBounds.Left + effectiveBounds.Width / 2;
        _centerY = effectiveBounds.Top + effectiveBounds.Height / 2;
        _chordRadius = (Math.Min(effectiveBounds.Width, effectiveBounds.Height) / 2) - (ShowLabels ? 40 : 10);
        _innerRadius = _chordRadius - ArcThickness;

        // The gap after each arc is ArcPadding times a full turn, and the rest of the circle is
        // shared by value. With the default 0.02 and 10 entities, each gap is about 0.126 rad, and
        // 2π − 1.257 ≈ 5.027 rad remain for arcs.
        var totalArcSpace = ArcPadding * 2 * Math.PI;
        var totalArcLength = totalArcSpace * entities.Count;
        var availableArcLength = (2 * Math.PI) - totalArcLength;
        var nodeArcs = new Dictionary<string, (double StartAngle, double EndAngle, IBrush Brush, int SeriesIndex)>(entities.Count);
        _arcSegments = new List<(string, double, double, double, IBrush, int, StreamGeometry)>(entities.Count);
        var currentAngle = 0.0;

        for (int entityIndex = 0; entityIndex < entities.Count; entityIndex++)
        {
            var entity = entities[entityIndex];
            var entityValue = entityTotals[entity];
            // An entity's share is its total over twice the flow total, so all shares add up to
            // the available length; in the example above, A gets 3/8 of it.
            var entityArcLength = (entityValue / (totalValue * 2)) * availableArcLength;
            var startAngle = currentAngle;
            var endAngle = currentAngle + entityArcLength;
            var brush = GetSeriesBrush(entityIndex);
            var arcGeometry = CreateArcSegment(_centerX, _centerY, _chordRadius, _innerRadius, startAngle, endAngle);

            nodeArcs[entity] = (startAngle, endAngle, brush, entityIndex);
            _arcSegments.Add((entity, entityValue, startAngle, endAngle, brush, entityIndex, arcGeometry));

            // Each arc is followed by one gap, so the last gap ends back at 2π.
            currentAngle = endAngle + totalArcSpace;
        }

        // Outgoing bands start at the arc start. Incoming bands start after the span taken by the
        // entity's outgoing bands, so the two never overlap.
        var remainingSourceAngles = entities.ToDictionary(node => node, node => nodeArcs[node].StartAngle);
        // Incoming bands are offset by the entity's outgoing total, converted to an angle, leaving
        // out self flows because they get no band. For A→B 3 and B→C 1, the band from A into B
        // starts 1/8 of the available length past B's start.
        var remainingTargetAngles = entities.ToDictionary(node => node, node => nodeArcs[node].StartAngle +
            (flows.Where(f => f.Source == node && f.Target != node).Sum(f => f.Value) / (totalValue * 2)) * availableArcLength);

        _chordConnections = new List<(string, string, double, double, double, double, double, (IBrush Brush, int SeriesIndex, object DataContext, StreamGeometry ChordGeometry))>(flows.Count);
        foreach (var flow in flows)
        {
            // Flows from an entity to itself are skipped, so the part of its arc that they added
            // stays uncovered by bands.
            if (!nodeArcs.TryGetValue(flow.Source, out var sourceArc) ||
                !nodeArcs.TryGetValue(flow.Target, out var targetArc) ||
                flow.Source == flow.Target)
            {
                continue;
            }

            // Each band is as wide as its flow's share and takes the next free span at both ends.
            // The running angles then advance, so later flows of the same entity stack after it.
            var flowAngleRange = (flow.Value / (totalValue * 2)) * availableArcLength;
            var sourceStartAngle = remainingSourceAngles[flow.Source];
            var sourceEndAngle = sourceStartAngle + flowAngleRange;
            remainingSourceAngles[flow.Source] = sourceEndAngle;

            var targetStartAngle = remainingTargetAngles[flow.Target];
            var targetEndAngle = targetStartAngle + flowAngleRange;
            remainingTargetAngles[flow.Target] = targetEndAngle;

            // Bands attach at the inner radius, so they meet the inner edge of the arc ring
            // instead of covering it.
            var chordGeometry = CreateChordSegment(
                _centerX,
                _centerY,
                _innerRadius,
                sourceStartAngle,
                sourceEndAngle,
                targetStartAngle,
                targetEndAngle);

            // Each band takes the source entity's brush and series index, so all bands leaving one
            // entity share its colour.
            _chordConnections.Add((
                flow.Source,
                flow.Target,
                flow.Value,
                sourceStartAngle,
                sourceEndAngle,
                targetStartAngle,
                targetEndAngle,
                (sourceArc.Brush, sourceArc.SeriesIndex, flow.DataContext, chordGeometry)));
        }

        _lastBounds = bounds;
        _lastTitleHeight = titleHeight;
        _geometryDirty = false;
    }

    /// <summary>
    /// Turns items into flows lazily. It skips null items and any item whose names are empty or
    /// whose value is not a finite positive number.
    /// </summary>
    private IEnumerable<(string Source, string Target, double Value, object DataContext)> PrepareFlows()
    {
        var source = ItemsSource;
        if (source == null)
        {
            yield break;
        }

        foreach (var item in source)
        {
            if (item == null)
            {
                continue;
            }

            var itemType = item.GetType();
            // Getters are compiled once per run of same-typed items, and a null path is passed on
            // as an empty string.
            if (_itemType != itemType)
            {
                _itemType = itemType;
                _readSource = PropertyAccessor.CreateGetter<string>(itemType, SourcePath ?? string.Empty);
                _readTarget = PropertyAccessor.CreateGetter<string>(itemType, TargetPath ?? string.Empty);
                _readValue = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
            }

            // If no getter was built for the type, each read falls back to
            // PropertyAccessor.GetPropertyValue with the raw path.
            var sourceValue = _readSource != null
                ? _readSource(item)
                : PropertyAccessor.GetPropertyValue<string>(item, SourcePath);
            var targetValue = _readTarget != null
                ? _readTarget(item)
                : PropertyAccessor.GetPropertyValue<string>(item, TargetPath);
            // The value getter is invoked through InvokeOrDefault with 0 as the fallback, which
            // the filter below then drops.
            var flowValue = _readValue != null
                ? PropertyAccessor.InvokeOrDefault(_readValue, item, $"reading chord value from '{itemType.Name}'", 0d)
                : PropertyAccessor.GetPropertyValue<double>(item, ValuePath);

            // Zero, negative, NaN and infinite values are dropped because they would give empty,
            // reversed or undefined angles.
            if (string.IsNullOrEmpty(sourceValue) ||
                string.IsNullOrEmpty(targetValue) ||
                !double.IsFinite(flowValue) ||
                flowValue <= 0)
            {
                continue;
            }

            // The item itself is kept as DataContext for the band's hit region.
            yield return (sourceValue, targetValue, flowValue, item);
        }
    }
}
