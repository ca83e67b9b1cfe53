/*
 * Keeps a selection toolbar flyout beside the start of the editor's text selection, using the
 * flyout supplied by the host when the host is a FlyoutEditorHost. A left-button pointer release
 * over a non-empty selection opens it for the block where the selection starts. Selection changes
 * and text-view layout passes only reposition a flyout that is already open, and an empty
 * selection hides it. Closing the flyout marks that block as dismissed, so further releases there
 * leave it shut until the selection empties or starts in another block. Escape closes an open
 * flyout before elements inside the scope see the key, and detaching unhooks every handler and
 * hides the flyout.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia;

using System;

namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// Shows a contextual flyout next to the current editor selection.
/// </summary>
public sealed class TextEditorSelectionFlyout : TextViewComponentBase
{
    /// <summary>
    /// Assumed toolbar height: a selection whose top is at least this far down the scope gets the
    /// flyout above it, otherwise below it.
    /// </summary>
    private const double ToolbarHeightEstimate = 72;
    /// <summary>
    /// Vertical distance between the selection rectangle and the flyout, applied as -8 when above
    /// and +8 when below.
    /// </summary>
    private const double ToolbarGap = 8;

    private ITextEditorHost? _host;
    private FlyoutEditorHost? _editorHost;
    /// <summary>
    /// Block the user closed the flyout in; pointer releases there do not reopen it. Cleared when
    /// the selection empties or its start moves to another block.
    /// </summary>
    private Block? _dismissedBlock;
    /// <summary>
    /// Block the flyout was last opened for by a pointer release, so a repeat release in the same
    /// block only repositions the open flyout. Cleared when the flyout closes or is hidden.
    /// </summary>
    private Block? _selectionStartBlock;

    protected override void OnAttached()
    {
        // The cast throws if the host is not an ITextEditorHost; _editorHost can still be null, in
        // which case every flyout operation below does nothing.
        _host = (ITextEditorHost)base.Host;
        _editorHost = base.Host as FlyoutEditorHost;

        _host.SelectionChanged += OnSelectionChanged;
        if (_host.TextView != null)
            _host.TextView.LayoutUpdated += OnLayoutUpdated;

        // Tunnel routing runs these handlers at the scope before elements inside it see the event.
        _host.UIScope?.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
        _host.UIScope?.AddHandler(InputElement.PointerReleasedEvent, OnPointerReleased, RoutingStrategies.Tunnel);

        _editorHost?.SelectionFlyout?.Closed += OnSelectionFlyoutClosed;
    }

    protected override void OnDetached()
    {
        _host!.SelectionChanged -= OnSelectionChanged;
        if (_host.TextView != null)
            _host.TextView.LayoutUpdated -= OnLayoutUpdated;

        _host.UIScope?.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
        _host.UIScope?.RemoveHandler(InputElement.PointerReleasedEvent, OnPointerReleased);

        _editorHost?.SelectionFlyout?.Closed -= OnSelectionFlyoutClosed;

        HideFlyout();
    }

    private void OnSelectionFlyoutClosed(object? sender, EventArgs e)
    {
        // The dismissed block is only recorded while a selection remains; clearing
        // _selectionStartBlock makes the next release a fresh show.
        var selection = _host!.Selection;
        if (selection != null && !selection.IsEmpty)
        {
            _dismissedBlock = selection.Start.GetBlock();
        }

        _selectionStartBlock = null;
    }

    private void OnSelectionChanged(object? sender, EventArgs e)
    {
        var selection = _host!.Selection;
        if (selection == null || selection.IsEmpty)
        {
            _dismissedBlock = null;
            HideFlyout();
            return;
        }

        // Moving the selection start into a different block lifts the dismissal, so the next
        // pointer release there can open the flyout again.
        if (_dismissedBlock is not null && selection.Start.GetBlock() != _dismissedBlock)
            _dismissedBlock = null;

        UpdateFlyoutPlacement();
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (e.InitialPressMouseButton != MouseButton.Left)
            return;

        var selection = _host!.Selection;
        if (selection == null || selection.IsEmpty)
        {
            HideFlyout();
            return;
        }

        var currentBlock = selection.Start.GetBlock();
        if (currentBlock == null)
        {
            HideFlyout();
            return;
        }

        if (currentBlock == _dismissedBlock)
            return;

        // A release in the block the open flyout belongs to only moves it to the new selection; if
        // that flyout has since closed, control falls through and shows it again.
        if (currentBlock == _selectionStartBlock)
        {
            var tempFlyout = _editorHost?.SelectionFlyout;
            if (tempFlyout is not null && tempFlyout.IsOpen)
            {
                UpdateFlyoutPlacement();
                return;
            }
        }

        _selectionStartBlock = currentBlock;

        ShowFlyout(currentBlock);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Keys already handled are ignored; marking Escape handled after closing the flyout makes
        // handlers later on the route skip it.
        if (e.Handled || e.Key != Key.Escape)
            return;

        var tempFlyout = _editorHost?.SelectionFlyout;
        if (tempFlyout is not null && tempFlyout.IsOpen)
        {
            tempFlyout.Hide();
            e.Handled = true;
        }
    }

    private void OnLayoutUpdated(object? sender, EventArgs e)
    {
        UpdateFlyoutPlacement();
    }

    /// <summary>
    /// Does nothing when the scope is not a Control, there is no FlyoutEditorHost or flyout, the
    /// host's ShowSelectionFlyout is off, or the flyout is already open.
    /// </summary>
    internal void ShowFlyout(Block block)
    {
        if (_host!.UIScope is not Control scope)
            return;

        var editorHost = _editorHost;
        if (editorHost == null) return;
        if (!editorHost.ShowSelectionFlyout)
            return;

        var editorContextFlyout = _editorHost?.SelectionFlyout;
        if (editorContextFlyout is null)
            return;

        if (editorContextFlyout.IsOpen)
            return;

        void OnContextFlyoutClosed(object? s, EventArgs args)
        {
            editorContextFlyout.Closed -= OnContextFlyoutClosed;
        }

        editorContextFlyout.Closed += OnContextFlyoutClosed;

        // Placement is applied before ShowAt so the first display already uses the selection
        // rectangle.
        ApplyPlacement(scope, editorContextFlyout);
        editorContextFlyout.ShowAt(scope);
    }

    private void ApplyPlacement(Control scope, EditorSelectionFlyout flyout)
    {
        flyout.OverlayInputPassThroughElement = scope;

        var hasRect = TryGetSelectionRect(scope, out var rect);
        // With no selection rectangle PlacementRect is null, so the popup is positioned against
        // the scope control itself.
        flyout.Popup.PlacementRect = hasRect ? rect : null;

        // Example: a rectangle with Top 40 (below 72) puts the flyout underneath with
        // VerticalOffset +8, while Top 120 puts it above with -8; with no rectangle it goes
        // underneath. FlipY lets the positioner move it to the other side when it does not fit.
        var placeAbove = hasRect && rect.Top >= ToolbarHeightEstimate;
        flyout.Placement = placeAbove ? PlacementMode.TopEdgeAlignedLeft : PlacementMode.BottomEdgeAlignedLeft;
        flyout.PlacementAnchor = placeAbove ? PopupAnchor.TopLeft : PopupAnchor.BottomLeft;
        flyout.PlacementGravity = placeAbove ? PopupGravity.Top : PopupGravity.Bottom;
        flyout.HorizontalOffset = -6;
        flyout.VerticalOffset = placeAbove ? -ToolbarGap : ToolbarGap;
        flyout.PlacementConstraintAdjustment =
            PopupPositionerConstraintAdjustment.FlipY;
    }

    /// <summary>
    /// Only re-applies placement while the flyout is open, so selection and layout events never
    /// open it.
    /// </summary>
    private void UpdateFlyoutPlacement()
    {
        var editorContextFlyout = _editorHost?.SelectionFlyout;
        if (editorContextFlyout is null || !editorContextFlyout.IsOpen)
            return;

        if (_host!.UIScope is not Control scope)
            return;

        ApplyPlacement(scope, editorContextFlyout);
    }

    private void HideFlyout()
    {
        var flyout = _editorHost?.SelectionFlyout;
        if (flyout is not null && flyout.IsOpen)
            flyout.Hide();

        // The start block is cleared even when no flyout was open, so the next pointer release
        // shows it afresh.
        _selectionStartBlock = null;
    }

    /// <summary>
    /// Gives the selection start's rectangle in targetScope coordinates, trying the layout node of
    /// the start's block first and then the text view's own rectangle. Fails when the text view is
    /// not a TextViewBase, its arrange pass is invalid, the selection is empty, or neither lookup
    /// yields a point that translates into the scope.
    /// </summary>
    private bool TryGetSelectionRect(Control targetScope, out Rect selectionRect)
    {
        selectionRect = default;

        if (_host!.TextView is not TextViewBase textView)
        {
            return false;
        }

        if (!textView.IsArrangeValid)
        {
            return false;
        }

        var selection = _host!.Selection;
        if (selection == null || selection.IsEmpty)
        {
            return false;
        }

        var block = selection.Start.GetBlock();
        if (block != null && TryGetBlockRect(textView, targetScope, block, selection.Start, out selectionRect))
        {
            return true;
        }

        var rectFromTextView = textView.GetRectangleFromTextPosition(selection.Start, LogicalDirection.Forward);
        // A default Rect from the text view is treated as no position.
        if (rectFromTextView == default)
        {
            return false;
        }

        var topLeft = textView.TranslatePoint(rectFromTextView.TopLeft, targetScope);
        if (topLeft is null)
        {
            return false;
        }

        // Sizes are clamped to at least 1, so a zero-width caret rectangle of 0x18 becomes 1x18
        // and still serves as a placement area.
        var width = Math.Max(1, rectFromTextView.Width);
        var height = Math.Max(1, rectFromTextView.Height);
        selectionRect = new Rect(topLeft.Value, new Size(width, height));
        return true;
    }

    /// <summary>
    /// Asks the node that renders the block for the position's rectangle in its own coordinates and
    /// translates its top-left into targetScope, applying the same minimum size of 1; fails if the
    /// node, rectangle or translation is missing.
    /// </summary>
    private static bool TryGetBlockRect(
        TextViewBase textView,
        Control targetScope,
        Block block,
        TextPointer position,
        out Rect rect)
    {
        rect = default;

        var node = textView.FindNodeForElement(block);
        if (node is null)
        {
            return false;
        }

        var nodeRect = node.GetRectFromTextPointer(position, LogicalDirection.Forward);
        if (nodeRect is null)
        {
            return false;
        }

        var topLeft = node.TranslatePoint(nodeRect.Value.TopLeft, targetScope);
        if (topLeft is null)
        {
            return false;
        }

        var width = Math.Max(1, nodeRect.Value.Width);
        var height = Math.Max(1, nodeRect.Value.Height);
        rect = new Rect(topLeft.Value, new Size(width, height));
        return true;
    }
}
