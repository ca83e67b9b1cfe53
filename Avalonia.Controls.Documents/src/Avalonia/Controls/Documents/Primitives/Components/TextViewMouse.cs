/*
 * Turns pointer input on the host's UI scope into text selection. A left press on selectable text
 * starts a drag: one click places or extends the caret, two select words, three select lines. Each
 * move then extends the selection in that mode until release. A right press only moves the caret
 * when it lands outside the current selection. While the pointer is dragged past the viewport, a
 * timer scrolls the host and re-extends the selection each tick. OnAttached hooks the handlers to
 * the scope, and OnDetached unhooks them and stops the timer.
 */
using System;
using System.Linq;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace Avalonia.Controls.Documents.Primitives.Components;

public sealed class TextViewMouse : TextViewComponentBase
{
    /// <summary>
    /// True from a left press on selectable text until release; OnMoved and autoscroll ticks do
    /// nothing while false.
    /// </summary>
    private bool _isMovingSelection;
    private ClickMode _multiClickMode = ClickMode.Single;
    /// <summary>
    /// Bounds of the word chosen by the double click, so a word drag never shrinks below that word.
    /// </summary>
    private TextPointer? _initialAnchor;
    private TextPointer? _initialActive;
    private DispatcherTimer? _autoscrollTimer;
    /// <summary>
    /// Last pointer position in UI-scope coordinates; it decides whether and in which direction to
    /// scroll.
    /// </summary>
    private Point _autoscrollPointer;
    /// <summary>
    /// The same pointer position in text-view coordinates, hit-tested again after each scroll tick.
    /// </summary>
    private Point _autoscrollTextPoint;
    /// <summary>
    /// With the 16 ms timer this is roughly 1000 pixels per second on each axis.
    /// </summary>
    private const double AutoscrollPixelsPerTick = 16d;
    /// <summary>
    /// The scope the pointer handlers were added to, so they are removed from there even if UIScope changed.
    /// </summary>
    private Interactive? _attachedScope;

    /// <summary>
    /// Throws rather than returning null, so callers can assume the host is fully set up.
    /// </summary>
    internal TextDocument Document
    {
        get
        {
            var model = Host.TextDocument;
            if (model is null)
            {
                throw new InvalidOperationException("Host does not have a text source.");
            }

            return model;
        }
    }

    internal TextSelection Selection
    {
        get
        {
            var selection = Host.Selection;
            if (selection is null)
            {
                throw new InvalidOperationException("Host does not have a selection.");
            }

            return selection;
        }
    }

    internal ITextView View
    {
        get
        {
            var textView = Host.TextView;
            if (textView is null)
            {
                throw new InvalidOperationException("Host does not have a text view.");
            }

            return textView;
        }
    }

    protected override void OnAttached()
    {
        var view = _attachedScope = Host.UIScope;
        // Press and move handlers see only unhandled direct or bubbling events.
        view?.AddHandler(InputElement.PointerPressedEvent, OnPressed,
            RoutingStrategies.Direct | RoutingStrategies.Bubble);
        view?.AddHandler(InputElement.PointerMovedEvent, OnMoved,
            RoutingStrategies.Direct | RoutingStrategies.Bubble);

        if (view is not null)
        {
            // Release also listens while tunnelling and for handled events, so a drag still ends
            // when another element handles the release.
            view.AddHandler(InputElement.PointerReleasedEvent, OnReleased,
                RoutingStrategies.Tunnel | RoutingStrategies.Bubble, handledEventsToo: true);
        }
    }

    protected override void OnDetached()
    {
        // Uses the scope stored at attach time, because Host.UIScope may have changed since.
        var view = _attachedScope;
        _attachedScope = null;
        view?.RemoveHandler(InputElement.PointerPressedEvent, OnPressed);
        view?.RemoveHandler(InputElement.PointerMovedEvent, OnMoved);

        if (view is not null)
        {
            view.RemoveHandler(InputElement.PointerReleasedEvent, OnReleased);
        }
        
        // Stops the timer so no tick runs after detaching.
        AutoscrollStop();
    }

    private void OnPressed(object? sender, PointerPressedEventArgs e)
    {
        var view = Host.UIScope;
        if (view is null)
        {
            return;
        }

        var properties = e.GetCurrentPoint(view).Properties;

        // A right press without left moves the caret at most and leaves the event unhandled and
        // uncaptured.
        if (properties is { IsRightButtonPressed: true, IsLeftButtonPressed: false })
        {
            if (!view.IsFocused)
            {
                view.Focus();
            }

            var rightTextPoint = View.GetTextPositionFromPoint(e.GetPosition((Visual)View), true);

            if (rightTextPoint is not null && EnsureCanSelect(rightTextPoint))
            {
                SelectPointIfOutside(rightTextPoint);
            }

            return;
        }

        if (!properties.IsLeftButtonPressed)
        {
            return;
        }

        if (!view.IsFocused)
        {
            view.Focus();
        }

        var textPoint = View.GetTextPositionFromPoint(e.GetPosition((Visual)View), true);

        // EnsureCanSelect may switch the host to the document under the pointer; if that fails,
        // the press is ignored.
        if (textPoint is null || !EnsureCanSelect(textPoint))
        {
            return;
        }

        _isMovingSelection = true;

        var isWithSelection = e.KeyModifiers.HasFlag(KeyModifiers.Shift);

        // A click count above three matches no case: the previous mode is kept, but the drag still
        // starts and the pointer is captured.
        switch (e.ClickCount)
        {
            case 1:
            {
                _multiClickMode = ClickMode.Single;
                _initialAnchor = null;
                _initialActive = null;

                if (isWithSelection)
                {
                    Selection.ExtendTo(textPoint);
                }
                else
                {
                    Selection.Select(textPoint, textPoint);
                }
                break;
            }
            case 2:
            {
                _multiClickMode = ClickMode.Double;

                // Shift-double-click extends to the clicked word's end when it is at or after the
                // anchor, and to its start when before it. The anchor's own word becomes the
                // minimum range for the drag.
                if (isWithSelection)
                {
                    var existingAnchor = Selection.AnchorPosition;
                    var (initialWordStart, initialWordEnd) = CalculateWordBounds(existingAnchor);
                    var (currentWordStart, currentWordEnd) = CalculateWordBounds(textPoint);

                    Selection.ExtendTo(textPoint.CompareTo(existingAnchor) >= 0 ? currentWordEnd : currentWordStart);

                    _initialAnchor = initialWordStart;
                    _initialActive = initialWordEnd;
                }
                else
                {
                    // Double-clicking a footnote reference opens the note's document and ends the
                    // gesture without capturing the pointer.
                    if (TrySelectFieldAt(textPoint))
                    {
                        _isMovingSelection = false;
                        return;
                    }

                    SelectWordAt(textPoint);
                    _initialAnchor = Selection.Start;
                    _initialActive = Selection.End;
                }

                break;
            }
            case 3:
            {
                _multiClickMode = ClickMode.Triple;
                _initialAnchor = null;
                _initialActive = null;

                if (isWithSelection)
                {
                    ExtendLineSelection(textPoint);
                }
                else
                {
                    SelectLineAt(textPoint);
                }
                break;
            }
        }

        // Capture keeps move and release events arriving after the pointer leaves the scope.
        e.Pointer?.Capture(view);
        e.Handled = true;
    }

    private void OnMoved(object? sender, PointerEventArgs e)
    {
        if (!_isMovingSelection)
        {
            return;
        }

        var view = Host.UIScope;
        if (view is null)
        {
            return;
        }

        var viewPos = e.GetPosition(view);
        _autoscrollPointer = viewPos;
        var textPos = e.GetPosition((Visual)View);
        _autoscrollTextPoint = textPos;

        var size = Host.Viewport;

        // Outside the viewport the selection is updated only by timer ticks; inside it, the move
        // updates the selection directly and stops any running autoscroll.
        if (viewPos.Y < 0 || viewPos.Y > size.Height || viewPos.X < 0 || viewPos.X > size.Width)
        {
            AutoscrollStart();
        }
        else
        {
            AutoscrollStop();

            var textPoint = View.GetTextPositionFromPoint(textPos, true);
            if (textPoint is not null && EnsureCanSelectInTextDocument(textPoint))
            {
                ContinueSelection(textPoint);
            }
        }

        e.Handled = true;
    }

    private bool EnsureCanSelect(TextPointer pointer)
    {
        // The position is selectable when it is in the selection's document or has none; otherwise
        // the host is asked to activate the pointer's document.
        return EnsureCanSelectInTextDocument(pointer) || Host.ActivateDocument(pointer.TextDocument!, pointer);
    }

    private bool TrySelectFieldAt(TextPointer pointer)
    {
        var node = pointer.Node;

        if (node.Kind != TextDocumentNodeKind.FootnoteReference
            || pointer.TextDocument is not { } doc)
        {
            return false;
        }

        // The note id comes from the materialized node, then from its pending snapshot, and is 0
        // if neither yields one; 0 means there is no footnote to open.
        var noteId = (node.Materialize() as RichFootnoteReference)?.NoteId
                     ?? (node.GetPendingSnapshot() as Serialization.Snapshot.FootnoteReferenceSnapshotNode)?.NoteId
                     ?? 0;

        if (noteId == 0 || doc.Footnotes.Find(noteId) is not { } footnote)
        {
            return false;
        }

        return Host.ActivateDocument(footnote.Document, footnote.Document.ContentStart);
    }

    private bool EnsureCanSelectInTextDocument(TextPointer pointer)
    {
        return pointer.TextDocument is null || ReferenceEquals(pointer.TextDocument, Selection.TextDocument);
    }

    private void OnReleased(object? sender, PointerReleasedEventArgs e)
    {
        // A right-button release leaves a left-button drag running.
        if (e.InitialPressMouseButton == MouseButton.Right)
        {
            return;
        }

        if (!_isMovingSelection)
        {
            return;
        }

        // Reset all drag state so the next press starts from single-click mode.
        _isMovingSelection = false;
        _multiClickMode = ClickMode.Single;
        _initialAnchor = null;
        _initialActive = null;

        AutoscrollStop();

        e.Pointer?.Capture(null);
        e.Handled = true;
    }

    internal void SelectPointIfOutside(TextPointer position)
    {
        var current = Selection;

        // if position belongs to the currently active selection
        if (!current.IsEmpty)
        {
            // Both bounds are inclusive, so a click exactly at Start or End keeps the selection;
            // an empty selection never matches.
            if (position.CompareTo(current.Start) >= 0)
            {
                if (position.CompareTo(current.End) <= 0)
                {
                    return;
                }
            }
        }

        // if the position is within a currently selected cell *and* the
        // current selection contains selected cells (i.e. we're cell
        // selecting) then we don't change the selection
        var selectedCells = current.SelectedTableCells;
        // During cell selection, a right click inside any selected cell also keeps the selection.
        if (selectedCells is { Count: > 0 })
        {
            if (TextDocument.FindTableCell(position.Node)?.Materialize() is TableCell cell)
            {
                if (selectedCells.Contains(cell))
                {
                    return;
                }
            }
        }

        current.Select(position, position);
    }

    private void ContinueSelection(TextPointer position)
    {
        switch (_multiClickMode)
        {
            case ClickMode.Double:
                UpdateWordSelection(position);
                break;
            case ClickMode.Triple:
                ExtendLineSelection(position);
                break;
            default:
                Selection.ExtendTo(position);
                break;
        }
    }

    private void UpdateWordSelection(TextPointer position)
    {
        // A single-word range was not recorded, so the drag falls back to plain extension.
        if (_initialAnchor is null || _initialActive is null)
        {
            Selection.ExtendTo(position);
            return;
        }

        var (wordStart, wordEnd) = CalculateWordBounds(position);

        // Example: initial word 10–15. A drag into word 0–5 selects 0–15, a drag into word 20–25
        // selects 10–25, and a drag inside 10–15 keeps 10–15.
        if (position.CompareTo(_initialAnchor) < 0)
        {
            Selection.Select(wordStart, _initialActive);
        }
        else if (position.CompareTo(_initialActive) > 0)
        {
            Selection.Select(_initialAnchor, wordEnd);
        }
        else
        {
            Selection.Select(_initialAnchor, _initialActive);
        }
    }

    private void ExtendLineSelection(TextPointer position)
    {
        var lineStart = View.GetPositionAtLineStart(position);
        var lineEnd = View.GetPositionAtLineEnd(position);

        // Without line information, the drag falls back to a plain extension.
        if (lineStart is null || lineEnd is null)
        {
            Selection.ExtendTo(position);
            return;
        }

        var anchor = Selection.AnchorPosition;

        // A backward drag selects from the pointer's line start to the anchor's line end; a
        // forward drag selects from the anchor's line start to the pointer's line end. The anchor
        // itself is used when its line bounds are unknown.
        if (position.CompareTo(anchor) < 0)
        {
            // Dragging backward into earlier lines: hold the end of the
            // anchor's line fixed.
            var lineEndOfAnchor = View.GetPositionAtLineEnd(anchor);
            Selection.Select(lineStart, lineEndOfAnchor ?? anchor);
        }
        else
        {
            var lineStartOfAnchor = View.GetPositionAtLineStart(anchor);
            Selection.Select(lineStartOfAnchor ?? anchor, lineEnd);
        }
    }

    private (TextPointer Start, TextPointer End) CalculateWordBounds(TextPointer position)
    {
        return WordBoundary.GetWordRange(Document, position);
    }

    internal void SelectWordAt(TextPointer position)
    {
        var (wordStart, wordEnd) = CalculateWordBounds(position);
        Selection.Select(wordStart, wordEnd);
    }

    internal void SelectLineAt(TextPointer position)
    {
        var lineStart = View.GetPositionAtLineStart(position);
        var lineEnd = View.GetPositionAtLineEnd(position);

        // With no line information, a triple click selects the whole document.
        if (lineStart is null || lineEnd is null)
        {
            Selection.SelectAll();
            return;
        }

        Selection.Select(lineStart, lineEnd);
    }

    private void AutoscrollStart()
    {
        // Only one timer runs; repeated starts while outside the viewport are no-ops.
        if (_autoscrollTimer is not null)
        {
            return;
        }

        _autoscrollTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(16)
        };
        _autoscrollTimer.Tick += OnAutoscrollTick;
        _autoscrollTimer.Start();
    }

    private void AutoscrollStop()
    {
        if (_autoscrollTimer is null)
        {
            return;
        }

        _autoscrollTimer.Stop();
        _autoscrollTimer.Tick -= OnAutoscrollTick;
        _autoscrollTimer = null;
    }

    private void OnAutoscrollTick(object? sender, EventArgs e)
    {
        // The drag ended between ticks, so the timer removes itself.
        if (!_isMovingSelection)
        {
            AutoscrollStop();
            return;
        }

        var size = Host.Viewport;
        var offset = Host.Offset;

        double dx = 0, dy = 0;

        // Each axis is checked on its own: a pointer at (-5, height + 10) gives dx = -16 and dy =
        // +16, a diagonal scroll.
        if (_autoscrollPointer.Y < 0)
        {
            dy = -AutoscrollPixelsPerTick;
        }
        else if (_autoscrollPointer.Y > size.Height)
        {
            dy = AutoscrollPixelsPerTick;
        }

        if (_autoscrollPointer.X < 0)
        {
            dx = -AutoscrollPixelsPerTick;
        }
        else if (_autoscrollPointer.X > size.Width)
        {
            dx = AutoscrollPixelsPerTick;
        }

        if (dx != 0 || dy != 0)
        {
            // Moves the content, then hit-tests the last text-view point recorded, so the
            // selection follows the scroll even when the pointer stays still.
            Host.Offset = new Vector(offset.X + dx, offset.Y + dy);

            var textPoint = View.GetTextPositionFromPoint(_autoscrollTextPoint, true);
            if (textPoint is not null && EnsureCanSelectInTextDocument(textPoint))
            {
                ContinueSelection(textPoint);
            }
        }
    }

    private enum ClickMode
    {
        Single,
        Double,
        Triple
    }
}
