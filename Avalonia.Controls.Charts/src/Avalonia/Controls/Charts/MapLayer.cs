using System;
using Avalonia;
using Avalonia.Controls.Charts;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Defines the categories of map layer changes that require visual, legend, or bounds updates.
/// </summary>
public enum MapLayerInvalidationKind
{
    /// <summary>
    /// Invalidates the rendering of map content.
    /// </summary>
    Visual = 1 << 0,

    /// <summary>
    /// Invalidates legend rendering.
    /// </summary>
    Legend = 1 << 1,

    /// <summary>
    /// Invalidates layer bounds calculation.
    /// </summary>
    Bounds = 1 << 2,

    /// <summary>
    /// Invalidates hit-testing state.
    /// </summary>
    HitTest = 1 << 3,

    /// <summary>
    /// Invalidates data cached from the layer's items.
    /// </summary>
    Data = 1 << 4
}

/// <summary>
/// Defines the base contract and shared behavior for all map layer implementations.
/// </summary>
public abstract class MapLayer : AvaloniaObject
{
    /// <summary>
    /// Identifies the <see cref="IsVisible"/> styled property.
    /// </summary>
    public static readonly StyledProperty<bool> IsVisibleProperty =
        AvaloniaProperty.Register<MapLayer, bool>(nameof(IsVisible), true);

    /// <summary>
    /// Identifies the <see cref="Opacity"/> styled property.
    /// </summary>
    public static readonly StyledProperty<double> OpacityProperty =
        AvaloniaProperty.Register<MapLayer, double>(nameof(Opacity), 1.0);

    /// <summary>
    /// Identifies the <see cref="TooltipTemplate"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IDataTemplate?> TooltipTemplateProperty =
        AvaloniaProperty.Register<MapLayer, IDataTemplate?>(nameof(TooltipTemplate));

    /// <summary>
    /// Raised when the layer requests re-rendering.
    /// </summary>
    public event EventHandler? Invalidated;

    /// <summary>
    /// Internal channel carrying which kinds of work are stale; the public Invalidated event
    /// carries no kind.
    /// </summary>
    internal event EventHandler<MapLayerInvalidatedEventArgs>? CoreInvalidated;

    private readonly SubscriptionManager _subscriptions = new();
    private bool _isAttachedToMap;
    /// <summary>
    /// Records whether the layer has ever been attached; together with _isAttachedToMap it
    /// separates "never attached" from "detached".
    /// </summary>
    private bool _hasAttachedToMap;
    internal Rect? CachedBounds { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the layer is visible.
    /// </summary>
    public bool IsVisible
    {
        get => GetValue(IsVisibleProperty);
        set => SetValue(IsVisibleProperty, value);
    }

    /// <summary>
    /// Gets or sets the rendering opacity of the layer.
    /// </summary>
    public double Opacity
    {
        get => GetValue(OpacityProperty);
        set => SetValue(OpacityProperty, value);
    }

    /// <summary>
    /// Gets or sets the tooltip content template used by the map for items produced by this layer.
    /// </summary>
    public IDataTemplate? TooltipTemplate
    {
        get => GetValue(TooltipTemplateProperty);
        set => SetValue(TooltipTemplateProperty, value);
    }

    /// <summary>
    /// Handles property changes and invalidates the layer when required.
    /// </summary>
    /// <param name="change">The property change details.</param>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == IsVisibleProperty)
        {
            // Visibility also affects legend and overall bounds, but not hit testing.
            Invalidate(MapLayerInvalidationKind.Visual |
                       MapLayerInvalidationKind.Legend |
                       MapLayerInvalidationKind.Bounds);
        }
        else if (change.Property == OpacityProperty)
        {
            Invalidate();
        }
    }

    /// <summary>
    /// Called when the layer is attached to a map.
    /// </summary>
    protected virtual void OnAttachedToMap() { }
    protected virtual void OnDetachedFromMap() { }

    internal void Attach()
    {
        // Captured before changing the flags: a never-attached layer already observes, so
        // attaching it does not run OnAttachedToMap again.
        bool wasAttached = ShouldObserveSubscriptions;
        _hasAttachedToMap = true;

        // Repeated Attach calls are no-ops apart from marking the layer as having been attached.
        if (_isAttachedToMap)
        {
            return;
        }

        _isAttachedToMap = true;

        if (!wasAttached && ShouldObserveSubscriptions)
        {
            OnAttachedToMap();
        }
    }

    internal void Detach()
    {
        // Detach on a layer that is not attached does nothing.
        if (!_isAttachedToMap)
        {
            return;
        }

        bool wasAttached = ShouldObserveSubscriptions;
        _isAttachedToMap = false;

        if (wasAttached && !ShouldObserveSubscriptions)
        {
            OnDetachedFromMap();
        }

        // Subscriptions are always cleared, even when the OnDetachedFromMap override did not clear
        // them itself.
        ClearMapSubscriptions();
    }

    /// <summary>
    /// Updates a collection-change subscription through the layer's owned subscription tracker.
    /// </summary>
    /// <param name="oldValue">The previous collection.</param>
    /// <param name="newValue">The new collection.</param>
    /// <param name="handler">The collection-changed handler.</param>
    protected void UpdateCollectionChangedSubscription(object? oldValue,
                                                        object? newValue,
                                                        System.Collections.Specialized.NotifyCollectionChangedEventHandler handler)
    {
        // Reassigning the same collection keeps its existing subscription.
        if (ReferenceEquals(oldValue, newValue)) { return; }
        if (oldValue is System.Collections.Specialized.INotifyCollectionChanged oldCollection)
        {
            _subscriptions.Unobserve(oldCollection, handler);
        }
        // The old collection is always unobserved, but the new one is observed only while
        // observation is allowed.
        if (ShouldObserveSubscriptions &&
            newValue is System.Collections.Specialized.INotifyCollectionChanged newCollection)
        {
            _subscriptions.Observe(newCollection, handler);
        }
    }

    /// <summary>
    /// Observes a collection through the layer's owned subscription tracker.
    /// </summary>
    /// <param name="collection">The collection to observe.</param>
    /// <param name="handler">The collection-changed handler.</param>
    protected void ObserveCollectionChanged(System.Collections.Specialized.INotifyCollectionChanged? collection,
                                             System.Collections.Specialized.NotifyCollectionChangedEventHandler handler)
    {
        if (ShouldObserveSubscriptions && collection != null)
        {
            _subscriptions.Observe(collection, handler);
        }
    }

    /// <summary>
    /// Removes an observed collection through the layer's owned subscription tracker.
    /// </summary>
    /// <param name="collection">The collection to stop observing.</param>
    /// <param name="handler">The original collection-changed handler.</param>
    protected void UnobserveCollectionChanged(System.Collections.Specialized.INotifyCollectionChanged? collection,
                                               System.Collections.Specialized.NotifyCollectionChangedEventHandler handler)
    {
        if (collection != null)
        {
            _subscriptions.Unobserve(collection, handler);
        }
    }

    /// <summary>
    /// Observes an Avalonia property through the layer's owned subscription tracker.
    /// </summary>
    /// <param name="source">The object that raises the property-changed notification.</param>
    /// <param name="handler">The property-changed handler.</param>
    protected void ObservePropertyChanged(AvaloniaObject? source,
                                           System.EventHandler<AvaloniaPropertyChangedEventArgs> handler)
    {
        if (ShouldObserveSubscriptions && source != null)
        {
            _subscriptions.Observe(source, handler);
        }
    }

    /// <summary>
    /// Removes an observed Avalonia property subscription.
    /// </summary>
    /// <param name="source">The object being observed.</param>
    /// <param name="handler">The original property-changed handler.</param>
    protected void UnobservePropertyChanged(AvaloniaObject? source,
                                             System.EventHandler<AvaloniaPropertyChangedEventArgs> handler)
    {
        if (source != null)
        {
            _subscriptions.Unobserve(source, handler);
        }
    }

    /// <summary>
    /// Removes all subscriptions tracked by this layer.
    /// </summary>
    protected void ClearMapSubscriptions()
    {
        _subscriptions.Clear();
    }

    /// <summary>
    /// Gets a value indicating whether the layer is currently attached to a map.
    /// </summary>
    protected bool IsAttachedToMap => _isAttachedToMap;

    /// <summary>
    /// Gets a value indicating whether the layer should be observing collections and properties.
    /// </summary>
    protected bool ShouldObserveSubscriptions =>
        !_hasAttachedToMap || _isAttachedToMap;

    /// <summary>
    /// Invalidates the default visual output for the layer.
    /// </summary>
    protected void Invalidate()
    {
        Invalidate(MapLayerInvalidationKind.Visual);
    }

    /// <summary>
    /// Invalidates the layer for the requested categories of dependent work.
    /// </summary>
    /// <param name="kind">Invalidation categories.</param>
    protected void Invalidate(MapLayerInvalidationKind kind)
    {
        // An empty set of kinds raises no events.
        if (kind == 0)
        {
            return;
        }

        // Both events fire for every non-empty kind, the public one without details.
        Invalidated?.Invoke(this, EventArgs.Empty);
        CoreInvalidated?.Invoke(this, new MapLayerInvalidatedEventArgs(kind));
    }

    /// <summary>
    /// Renders the layer within the supplied chart area.
    /// </summary>
    /// <param name="context">The drawing context used for rendering.</param>
    /// <param name="chartArea">The viewport area available for drawing.</param>
    /// <param name="animationProgress">Animation progress (0.0 - 1.0).</param>
    public abstract void Render(DrawingContext context, Rect chartArea, double animationProgress);

    /// <summary>
    /// Calculates the bounds of visual content contributed by this layer.
    /// Returns null when the layer has no renderable content or when the operation is not applicable.
    /// </summary>
    public abstract Rect? GetLayerBounds();

    /// <summary>
    /// Handles pointer press events for interactive layers.
    /// </summary>
    /// <param name="point">The screen point.</param>
    /// <param name="chartArea">The viewport area available for drawing.</param>
    /// <returns>True if the layer handled the pointer event; otherwise, false.</returns>
    public virtual bool OnPointerPressed(Point point, Rect chartArea) => false;

    /// <summary>
    /// Handles pointer move events for interactive layers.
    /// </summary>
    /// <param name="point">The screen point.</param>
    /// <param name="chartArea">The viewport area available for drawing.</param>
    /// <returns>True if the layer handled the pointer move event; otherwise, false.</returns>
    public virtual bool OnPointerMoved(Point point, Rect chartArea) => false;

    /// <summary>
    /// Handles pointer exit events for interactive layers.
    /// </summary>
    public virtual void OnPointerExited() { }

    /// <summary>
    /// Returns the dominant content to project for a screen-space pointer location.
    /// </summary>
    /// <param name="point">The screen point.</param>
    /// <param name="chartArea">The viewport area available for drawing.</param>
    public virtual object? GetPointData(Point point, Rect chartArea) => null;
}
