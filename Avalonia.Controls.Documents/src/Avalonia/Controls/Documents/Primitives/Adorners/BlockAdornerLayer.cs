/*
 * Overlays a text view with block adorners and highlight layers. One child that takes no hit tests
 * draws both through RenderAdorners: first adorners for each document node, then highlights.
 * Adorners may also supply real child controls, one per adorner and node, placed at the node's
 * bounds. UpdateAdornerControls reconciles those controls against the view's current nodes
 * whenever the layout, the adorner collection, the text view or the context element changes, and
 * each of these also repaints. Measure and arrange read the bounds recorded during reconciliation.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Primitives.Highlighting;
using Avalonia.LogicalTree;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Adorners;

public sealed class BlockAdornerLayer : Panel
{
    /// <summary>
    /// Always kept in Children. It is added first, so adorner controls added later draw above it,
    /// and ClearAdornerControls re-adds it after clearing.
    /// </summary>
    private readonly AdornerRenderControl _renderControl;
    private readonly BlockAdornerCollection _adorners = new();
    private HighlightLayerCollection _highlightLayers = new();
    private ITextView? _textView;
    private TextViewBase? _textViewBase;
    private RichTextElement? _contextElement;
    /// <summary>
    /// Holds one control per adorner and node pair. _controlBounds gives each such control the
    /// rectangle that measure and arrange use.
    /// </summary>
    private readonly Dictionary<AdornerKey, Control> _controls = new();
    private readonly Dictionary<Control, Rect> _controlBounds = new();
    /// <summary>
    /// _activeKeys, _staleKeys and _nodes are scratch collections that every reconciliation or
    /// render pass reuses.
    /// </summary>
    private readonly HashSet<AdornerKey> _activeKeys = new();
    private readonly List<AdornerKey> _staleKeys = new();
    private readonly List<DocumentNode> _nodes = new();

    public BlockAdornerLayer()
    {
        _renderControl = new AdornerRenderControl(this)
        {
            IsHitTestVisible = false
        };
        Children.Add(_renderControl);

        // The attach and detach callbacks make each adorner a logical child of this layer while it
        // is in the collection.
        _adorners.SetCallbacks(OnAdornerAttached, OnAdornerDetached);
        _adorners.Changed += OnAdornersChanged;
        _highlightLayers.RegionsChanged += OnHighlightRegionsChanged;
    }

    public BlockAdornerCollection Adorners => _adorners;

    public HighlightLayerCollection HighlightLayers
    {
        get => _highlightLayers;
        set
        {
            if (ReferenceEquals(_highlightLayers, value))
            {
                return;
            }

            // The subscription moves to the new collection, so only its region changes trigger
            // repaints.
            _highlightLayers.RegionsChanged -= OnHighlightRegionsChanged;
            _highlightLayers = value ?? throw new ArgumentNullException(nameof(value));
            _highlightLayers.RegionsChanged += OnHighlightRegionsChanged;
            InvalidateOverlay();
        }
    }

    public ITextView? TextView
    {
        get => _textView;
        set
        {
            if (!ReferenceEquals(_textView, value))
            {
                if (_textView != null)
                {
                    _textView.LayoutUpdated -= OnTextViewLayoutUpdated;
                }

                _textView = value;
                // Only a TextViewBase can list its document nodes. For any other view, block
                // adorners and their controls are cleared, while highlights still draw through
                // _textView.
                _textViewBase = value as TextViewBase;
                if (_textView != null)
                {
                    _textView.LayoutUpdated += OnTextViewLayoutUpdated;
                }

                UpdateAdornerControls();
                InvalidateOverlay();
            }
        }
    }

    public RichTextElement? ContextElement
    {
        get => _contextElement;
        set
        {
            if (!ReferenceEquals(_contextElement, value))
            {
                _contextElement = value;
                UpdateAdornerControls();
                InvalidateOverlay();
            }
        }
    }

    /// <summary>
    /// Adorner controls are measured at their node's size, and the render control, which has no
    /// recorded bounds, gets the full available size. Zero is returned, so the layer asks its
    /// parent for no space.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        for (var i = 0; i < Children.Count; i++)
        {
            var child = Children[i];
            if (_controlBounds.TryGetValue(child, out var bounds))
            {
                child.Measure(bounds.Size);
            }
            else
            {
                child.Measure(availableSize);
            }
        }

        return default;
    }

    /// <summary>
    /// Each adorner control is placed at its recorded node rectangle, and the render control covers
    /// the whole layer.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        for (var i = 0; i < Children.Count; i++)
        {
            var child = Children[i];
            if (_controlBounds.TryGetValue(child, out var bounds))
            {
                child.Arrange(bounds);
            }
            else
            {
                child.Arrange(new Rect(finalSize));
            }
        }

        return finalSize;
    }

    internal int AdornerCount => _controls.Count;

    /// <summary>
    /// Null means the control is not one of this layer's adorner controls.
    /// </summary>
    internal Rect? GetAdornerBounds(Control control)
    {
        if (_controlBounds.TryGetValue(control, out var bounds))
        {
            return bounds;
        }

        return null;
    }

    internal IEnumerable<Control> GetAdornerControls() => _controls.Values;

    internal void Refresh()
    {
        UpdateAdornerControls();
        InvalidateOverlay();
    }

    private void InvalidateOverlay()
    {
        _renderControl.InvalidateVisual();
    }

    /// <summary>
    /// Highlights are drawn after block adorners, so they paint on top of them.
    /// </summary>
    internal void RenderAdorners(DrawingContext drawingContext)
    {
        RenderBlockAdorners(drawingContext);
        RenderHighlights(drawingContext);
    }

    private void RenderBlockAdorners(DrawingContext drawingContext)
    {
        if (_textViewBase == null || _adorners.Count == 0)
        {
            return;
        }

        // Uses the same node walk and filter chain as UpdateAdornerControls, but each adorner that
        // passes draws directly instead of through a control.
        _textViewBase.CollectAllNodes(_nodes);
        if (_nodes.Count == 0)
        {
            return;
        }

        // Sorting first makes adorners draw in collection order, so later adorners paint over
        // earlier ones on the same node.
        _adorners.EnsureSorted();
        for (var i = 0; i < _nodes.Count; i++)
        {
            var node = _nodes[i];
            var targetArea = TargetAreaResolver.GetTargetAreas(node);
            var isContextMatch = IsWithinContextElement(node);
            var bounds = node.Bounds;

            for (var j = 0; j < _adorners.Count; j++)
            {
                var adorner = _adorners[j];
                // An adorner applies only when its TargetAreas share at least one flag with the
                // node's areas. For a paragraph inside a table, the node's areas are Block plus
                // Table, so an adorner aimed only at List is skipped.
                if (!adorner.IsEnabled || (adorner.TargetAreas & targetArea) == 0)
                {
                    continue;
                }

                // ContextOnly adorners show only on nodes whose element is the context element or
                // one of its ancestors. With no context element they never show.
                if (adorner.Visibility == BlockAdornerVisibility.ContextOnly && !isContextMatch)
                {
                    continue;
                }

                if (!adorner.ShouldRender(node))
                {
                    continue;
                }

                adorner.Render(drawingContext, node, bounds);
            }
        }
    }

    private void RenderHighlights(DrawingContext drawingContext)
    {
        if (_textView == null)
        {
            return;
        }

        // Highlight geometry is in the text view's coordinates, so the view-to-layer transform is
        // pushed when one is available; otherwise highlights draw untransformed.
        if (_textView is Visual textViewVisual && textViewVisual.TransformToVisual(this) is { } transform)
        {
            using (drawingContext.PushTransform(transform))
            {
                _highlightLayers.Render(drawingContext, _textView);
            }

            return;
        }

        _highlightLayers.Render(drawingContext, _textView);
    }

    /// <summary>
    /// Brings _controls in line with the adorner and node pairs that currently pass the filters.
    /// Pairs seen for the first time get a control, known pairs get fresh bounds and an
    /// UpdateControl call, and pairs no longer produced lose their control. Adding or removing
    /// children invalidates measure, while moved bounds alone only invalidate arrange.
    /// </summary>
    private void UpdateAdornerControls()
    {
        // With no node source or no adorners, every adorner control is dropped and only the render
        // control stays.
        if (_textViewBase == null || _adorners.Count == 0)
        {
            ClearAdornerControls();
            return;
        }

        _textViewBase.CollectAllNodes(_nodes);
        if (_nodes.Count == 0)
        {
            ClearAdornerControls();
            return;
        }

        _activeKeys.Clear();
        _adorners.EnsureSorted();

        var hasStructuralChanges = false;
        var hasArrangeOnlyChanges = false;

        for (var i = 0; i < _nodes.Count; i++)
        {
            var node = _nodes[i];
            var targetArea = TargetAreaResolver.GetTargetAreas(node);
            var isContextMatch = IsWithinContextElement(node);

            for (var j = 0; j < _adorners.Count; j++)
            {
                var adorner = _adorners[j];
                if (!adorner.IsEnabled || (adorner.TargetAreas & targetArea) == 0)
                {
                    continue;
                }

                if (adorner.Visibility == BlockAdornerVisibility.ContextOnly && !isContextMatch)
                {
                    continue;
                }

                if (!adorner.ShouldRender(node))
                {
                    continue;
                }

                var key = new AdornerKey(adorner, node);
                if (!_controls.TryGetValue(key, out var control))
                {
                    // An adorner may return null and have no control. No key is recorded then, so
                    // CreateControl is asked again on the next pass.
                    var newControl = adorner.CreateControl(node);
                    if (newControl is null)
                    {
                        continue;
                    }

                    _controls[key] = newControl;
                    // Bounds are stored before the control joins Children, so arrange places it at
                    // its node instead of across the whole layer.
                    _controlBounds[newControl] = node.Bounds;
                    Children.Add(newControl);
                    adorner.UpdateControl(newControl, node, node.Bounds);
                    hasStructuralChanges = true;
                }
                else
                {
                    var newBounds = node.Bounds;
                    // Comparing bounds means a node that only moved or resized costs an arrange,
                    // not a measure.
                    if (_controlBounds[control] != newBounds)
                    {
                        _controlBounds[control] = newBounds;
                        hasArrangeOnlyChanges = true;
                    }

                    adorner.UpdateControl(control, node, newBounds);
                }

                // Marks the pair as still in use; any key missing from this set after the loop is
                // stale.
                _activeKeys.Add(key);
            }
        }

        _staleKeys.Clear();
        // Stale keys are gathered here and removed after the loop, because a Dictionary cannot be
        // changed while it is enumerated.
        foreach (var kvp in _controls)
        {
            if (_activeKeys.Contains(kvp.Key))
            {
                continue;
            }

            _controlBounds.Remove(kvp.Value);
            Children.Remove(kvp.Value);
            _staleKeys.Add(kvp.Key);
        }

        for (var k = 0; k < _staleKeys.Count; k++)
        {
            _controls.Remove(_staleKeys[k]);
        }

        if (_staleKeys.Count > 0)
        {
            hasStructuralChanges = true;
        }

        // A measure invalidation also leads to a new arrange, so arrange alone is requested only
        // when nothing was added or removed.
        if (hasStructuralChanges)
        {
            InvalidateMeasure();
            return;
        }

        if (hasArrangeOnlyChanges)
        {
            InvalidateArrange();
        }
    }

    private void ClearAdornerControls()
    {
        // Skipped when no adorner controls exist, so Children is not rebuilt on passes with
        // nothing to clear.
        if (_controls.Count > 0)
        {
            _controls.Clear();
            _controlBounds.Clear();
            Children.Clear();
            Children.Add(_renderControl);
        }
    }

    /// <summary>
    /// Walks up from the context element through its parents, so a node matches when its element is
    /// the context element or contains it. Example: with a run inside paragraph P as context, P's
    /// node matches, while a sibling paragraph's node does not.
    /// </summary>
    private bool IsWithinContextElement(DocumentNode node)
    {
        if (_contextElement == null)
        {
            return false;
        }

        if (ReferenceEquals(node.Element, _contextElement))
        {
            return true;
        }

        for (StyledElement? curr = _contextElement; curr != null; curr = curr.Parent)
        {
            if (ReferenceEquals(curr, node.Element))
            {
                return true;
            }
        }

        return false;
    }

    private void OnAdornersChanged(object? sender, EventArgs e)
    {
        UpdateAdornerControls();
        InvalidateOverlay();
    }

    private void OnAdornerAttached(BlockAdorner adorner)
    {
        ((ISetLogicalParent)adorner).SetParent(this);
        LogicalChildren.Add(adorner);
    }

    private void OnAdornerDetached(BlockAdorner adorner)
    {
        LogicalChildren.Remove(adorner);
        ((ISetLogicalParent)adorner).SetParent(null);
    }

    /// <summary>
    /// Highlights own no child controls, so a region change needs only a repaint.
    /// </summary>
    private void OnHighlightRegionsChanged(object? sender, EventArgs e)
    {
        InvalidateOverlay();
    }

    /// <summary>
    /// A new layout can add, remove or move nodes, so controls are reconciled before the overlay
    /// repaints.
    /// </summary>
    private void OnTextViewLayoutUpdated(object? sender, EventArgs e)
    {
        UpdateAdornerControls();
        InvalidateOverlay();
    }

    /// <summary>
    /// Record struct equality compares both members, so the same adorner on the same node maps to
    /// one dictionary entry.
    /// </summary>
    private readonly record struct AdornerKey(BlockAdorner Adorner, DocumentNode Node);

    /// <summary>
    /// Draws the whole overlay by calling back into the layer, and never takes pointer input
    /// itself.
    /// </summary>
    private sealed class AdornerRenderControl : Control
    {
        private readonly BlockAdornerLayer _overlay;

        public AdornerRenderControl(BlockAdornerLayer layer)
        {
            _overlay = layer;
            IsHitTestVisible = false;
        }

        public override void Render(DrawingContext context)
        {
            _overlay.RenderAdorners(context);
        }
    }
}
