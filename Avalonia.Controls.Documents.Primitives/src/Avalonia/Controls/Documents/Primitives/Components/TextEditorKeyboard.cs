/*
 * Routes key presses for an editable rich-text view. On attach it captures the host as an editor
 * host. Each key press then goes through read-only filtering, the base view handling for caret and
 * selection movement, the editor shortcuts (plain-text paste, cut, paste, undo, redo, bold,
 * italic, underline) and finally Backspace, Delete, Tab and Enter, stopping at the first branch
 * that sets Handled. Deletion wraps its work in a selection context plus either an undo unit (cell
 * selections) or a change scope (text). Clipboard commands run their async editor actions through
 * EditorActionRunner.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// Keyboard input component that extends <see cref="TextViewKeyboard"/> with
/// editor-specific behavior: delete, tab and return keys edit the document,
/// and clipboard, undo/redo and bold/italic/underline keyboard shortcuts
/// are handled directly.
/// </summary>
public sealed partial class TextEditorKeyboard : TextViewKeyboard
{
    /// <summary>
    /// Host cast to the editor interface; null when detached or when the host does not implement
    /// it, which makes IsReadOnly true and turns clipboard, undo and redo commands into no-ops.
    /// </summary>
    private ITextEditorHost? _editorHost;

    private bool IsReadOnly => _editorHost?.IsReadOnly ?? true;

    protected override void OnAttached()
    {
        // Assigned before base attach runs, so the editor host is already set while the base class
        // attaches.
        _editorHost = Host as ITextEditorHost;
        base.OnAttached();
    }

    protected override void OnDetached()
    {
        base.OnDetached();
        // Cleared only after base detach has finished, mirroring the attach order.
        _editorHost = null;
    }

    protected override void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Gestures come from the platform keymap for the host's scope, so the command modifier
        // depends on the platform (for example Control or Meta).
        var keymap = PlatformHotkeys.GetConfiguration(Host?.UIScope);
        var cmdMod = keymap.CommandModifiers;

        // Block typed characters in read-only mode
        if (IsReadOnly && IsDirectInputKey(e, cmdMod))
        {
            // Marking the key handled keeps it from reaching the base handler and the branches
            // below; navigation keys, command or Alt chords, Tab and Space pass through.
            e.Handled = true;
            return;
        }

        // Let the base class handle selection movement
        base.OnKeyDown(sender, e);

        if (e.Handled)
        {
            return;
        }

        var hasShift = e.KeyModifiers.HasFlag(Input.KeyModifiers.Shift);

        // Block mutation shortcuts in read-only mode
        if (!IsReadOnly)
        {
            // Command plus selection modifiers with V pastes without formatting; it is tested
            // before the plain paste gesture so the longer chord is resolved first.
            if (new KeyGesture(Key.V, cmdMod | keymap.SelectionModifiers).Matches(e))
            {
                PasteAsPlainText();
                e.Handled = true;
                return;
            }

            // Editor-specific clipboard shortcuts
            if (PlatformHotkeys.Matches(keymap.Cut, e))
            {
                EditorActionRunner.RunAction(CutAsync, EditorActions.Cut, Host);
                e.Handled = true;
                return;
            }

            if (PlatformHotkeys.Matches(keymap.Paste, e))
            {
                PasteFromClipboard();
                e.Handled = true;
                return;
            }

            if (PlatformHotkeys.Matches(keymap.Undo, e))
            {
                UndoEdit();
                e.Handled = true;
                return;
            }

            if (PlatformHotkeys.Matches(keymap.Redo, e))
            {
                RedoEdit();
                e.Handled = true;
                return;
            }

            if (e.KeyModifiers == cmdMod)
            {
                switch (e.Key)
                {
                    case Key.B: ToggleBold(); e.Handled = true; return;
                    case Key.I: ToggleItalic(); e.Handled = true; return;
                    case Key.U: CommandRunner(); e.Handled = true; return;
                }
            }
        }

        // Handle remaining keys: delete, tab, enter
        switch (e.Key)
        {
            case Key.Back when !IsReadOnly:
                if (TryDeleteTableSelection(DeleteDirection.Forward, true))
                {
                    e.Handled = true;
                    return;
                }

                // With no table cells to remove, this deletes the selection or the unit before the
                // caret.
                DeleteBackward();
                e.Handled = true;
                return;

            case Key.Delete when !IsReadOnly:
                DeleteForward();
                e.Handled = true;
                return;

            case Key.Tab when !IsReadOnly:
            {
                var direction = hasShift ? DeleteDirection.Backward : DeleteDirection.Forward;
                if (TryDeleteTableSelection(direction, hasShift))
                {
                    e.Handled = true;
                    return;
                }

                // Shift+Tab outside a table selection is consumed without editing.
                if (hasShift)
                {
                    e.Handled = true;
                    return;
                }

                // When the host does not accept tabs, the key is left unhandled for other
                // handlers.
                if (!(_editorHost?.AcceptsTab ?? false))
                {
                    return;
                }

                // Tab is typed as a literal tab character at the caret through the typing
                // component; if that component is missing, the key stays unhandled.
                var typing = Host.GetComponent<TextEditorTyping>();
                if (typing is not null)
                {
                    typing.InsertText(Selection.CaretPosition, "\t");
                    e.Handled = true;
                }

                return;
            }

            // Enter is claimed only when editable and the host accepts returns; it is marked
            // handled even if no typing component exists.
            case Key.Enter when !IsReadOnly && (_editorHost?.AcceptsReturn ?? false):
            {
                var typing = Host.GetComponent<TextEditorTyping>();
                if (typing is not null)
                {
                    if (e.KeyModifiers.HasFlag(cmdMod))
                    {
                        typing.InsertPageBreak();
                    }
                    else if (hasShift)
                    {
                        typing.DeleteForward();
                    }
                    else
                    {
                        typing.Backspace();
                    }
                }

                e.Handled = true;
                return;
            }
        }
    }

    /// <summary>
    /// Returns true for keys that would type or edit: anything that is not navigation, carries
    /// neither the command modifier nor Alt, and is not Tab or Space. Example: Shift+A returns
    /// true, while Control+A (with Control as the command modifier) and the arrow keys return
    /// false.
    /// </summary>
    private static bool IsDirectInputKey(KeyEventArgs e, KeyModifiers editorCommand)
    {
        if (IsNavigationKey(e.Key)
            || e.KeyModifiers.HasFlag(editorCommand)
            || e.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            return false;
        }

        return e.Key is not (Key.Tab or Key.Space);
    }

    internal void DeleteBackward()
    {
        DeleteInDirection(LogicalDirection.Backward);
    }

    internal void DeleteForward()
    {
        DeleteInDirection(LogicalDirection.Forward);
    }

    /// <summary>
    /// A non-empty cell selection takes precedence: the selected cells are deleted in one undo unit
    /// named Delete, and the caret moves to the returned position or stays put if none is returned.
    /// Otherwise a change scope covers either the selected range or a single deletion at the caret,
    /// and the change is marked pending in both cases.
    /// </summary>
    private void DeleteInDirection(LogicalDirection direction)
    {
        var selectedCells = Selection.CellSelection;
        if (selectedCells is not null && selectedCells.Count > 0)
        {
            using (TextSource.BeginSelectionContext(Selection))
            using (TextSource.UndoManager?.BeginUndoUnit("Delete"))
            {
                var caret = Selection.DeleteSelectedCells();
                if (caret is not null)
                {
                    Selection.MoveTo(caret, false);
                }
            }

            return;
        }

        using (TextSource.BeginSelectionContext(Selection))
        using (TextSource.BeginChange())
        {
            if (DeleteSelectedRange())
            {
                TextSource.MarkPendingChange();
                return;
            }

            DeleteAtCaret(direction);
            TextSource.MarkPendingChange();
        }
    }

    /// <summary>
    /// Returns true when the selection was consumed. A selection matching a table boundary range
    /// only collapses the caret to that position without deleting text; any other range is deleted
    /// and the caret goes to the position DeleteText returns.
    /// </summary>
    private bool DeleteSelectedRange()
    {
        if (Selection.IsEmpty)
        {
            return false;
        }

        var start = Selection.Start;
        var end = Selection.End;
        if (TryGetTableSelectionBoundaryRange(start, end, out var collapsed))
        {
            Selection.MoveTo(collapsed, false);
            return true;
        }

        var caret = new TextRange(Selection.Start, Selection.End).DeleteText(false);
        Selection.MoveTo(caret, false);
        return true;
    }

    /// <summary>
    /// Inside a table cell, moves the caret to the next or previous insertion position without
    /// deleting anything. Returns false outside a cell or when no such position exists, leaving the
    /// caret unchanged.
    /// </summary>
    private bool TryMoveOutOfTableCell(TextPointer position, LogicalDirection direction)
    {
        if (FindEnclosingTableCell(position.Node) is null)
        {
            return false;
        }

        var target = direction == LogicalDirection.Forward
            ? TextSource.GetNextInsertionPosition(position)
            : TextSource.GetPreviousInsertionPosition(position);
        if (target is null)
        {
            return false;
        }

        Selection.MoveTo(target, false);
        return true;
    }

    private static bool IsTableCellKind(TextDocumentNodeKind kind)
    {
        return kind == TextDocumentNodeKind.TableCell;
    }

    /// <summary>
    /// Deletes the span between the caret and the position one step away. Example: a caret at
    /// offset 10 going backward gives target 9, range start 9 and length 1; going forward gives
    /// start 10 and length 1. At a document edge the target does not move and nothing is deleted; a
    /// target on the wrong side is also ignored.
    /// </summary>
    private void DeleteSingleUnit(TextPointer position, LogicalDirection direction)
    {
        var step = direction == LogicalDirection.Backward ? -1 : 1;
        var gravity = direction == LogicalDirection.Backward ? LogicalDirection.Backward : LogicalDirection.Forward;
        var target = position.GetPositionAtOffset(step, gravity);
        if (target.Offset == position.Offset)
        {
            return;
        }

        if (!(direction == LogicalDirection.Backward ? target.Offset < position.Offset : target.Offset > position.Offset))
        {
            return;
        }

        var rangeStart = direction == LogicalDirection.Backward ? target.Offset : position.Offset;
        var length = Math.Abs(target.Offset - position.Offset);
        var caret = TextSource.DeleteText(rangeStart, length);
        Selection.MoveTo(caret, false);
    }

    /// <summary>
    /// Completes at once when there is no editor host.
    /// </summary>
    public Task CutAsync()
    {
        if (_editorHost is not null)
        {
            return EditorActions.Cut.ExecuteAsync(_editorHost);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Synchronous wrapper that starts CutAsync through the action runner without waiting for it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Cut()
    {
        EditorActionRunner.RunAction(CutAsync, EditorActions.Cut, Host);
    }

    /// <summary>
    /// Hosts that are not editor hosts fall back to the view's copy.
    /// </summary>
    public override Task CopyAsync(CancellationToken cancellationToken = default)
    {
        if (_editorHost is null)
        {
            return base.CopyAsync(cancellationToken);
        }

        return EditorActions.Copy.ExecuteAsync(_editorHost);
    }

    internal void PasteFromClipboard()
    {
        if (_editorHost is null)
        {
            return;
        }

        // The host is copied to a local so the deferred lambda keeps using it even if detach
        // clears the field before the action runs.
        var host = _editorHost;
        EditorActionRunner.RunAction(() => EditorActions.Paste.ExecuteAsync(host), EditorActions.Paste, Host);
    }

    internal void PasteAsPlainText()
    {
        if (_editorHost is null)
        {
            return;
        }

        var host = _editorHost;
        EditorActionRunner.RunAction(() => EditorActions.PasteUnformatted.ExecuteAsync(host), EditorActions.PasteUnformatted, Host);
    }

    /// <summary>
    /// Undo and redo are no-ops without an editor host.
    /// </summary>
    internal void UndoEdit() => _editorHost?.Undo();

    internal void RedoEdit() => _editorHost?.Redo();

    /// <summary>
    /// Switches the selection's font weight between Bold and Normal; ToggleItalic does the same for
    /// font style.
    /// </summary>
    internal void ToggleBold()
    {
        var selection = Selection;
        if (selection is not null)
        {
            selection.TogglePropertyValue<FontWeight>(RichTextElement.FontWeightProperty, FontWeight.Bold, FontWeight.Normal);
        }
    }

    internal void ToggleItalic()
    {
        var selection = Selection;
        if (selection is not null)
        {
            selection.TogglePropertyValue<FontStyle>(RichTextElement.FontStyleProperty, FontStyle.Italic, FontStyle.Normal);
        }
    }

    /// <summary>
    /// Underline toggle for the command-U shortcut: the on value is the underline decoration
    /// collection and the off value is null.
    /// </summary>
    internal void CommandRunner()
    {
        var selection = Selection;
        if (selection is not null)
        {
            selection.TogglePropertyValue<TextDecorationCollection>(RichInline.TextDecorationsProperty, TextDecorations.Underline, null);
        }
    }

    private enum DeleteDirection { Backward, Forward }
}
