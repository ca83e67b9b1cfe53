/*
 * Turns text input tunnelled through the editor scope into document edits, and provides internal
 * commands that insert breaks. InsertText replaces any selected table cells or selected range,
 * inserts the text, and applies the selection's pending springload formatting to the inserted
 * characters. It then moves the caret to the end of those characters. Backspace, DeleteForward and
 * InsertPageBreak each delete a non-empty selection first, then insert a line break, split the
 * block or add a page break at the resulting position, and move the caret to the pointer returned.
 * Every edit runs inside a selection context and a document change scope, and the Document and
 * Selection properties throw when the host lacks either one.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using System;
using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// Text editor component that handles typed text input and breaks.
/// Handles basic text input by delegating to document's InsertText method.
/// </summary>
public sealed class TextEditorTyping : TextViewComponentBase
{
    private ITextEditorHost? _host;

    /// <summary>
    /// Read from the host on every access; throws InvalidOperationException when the host has no
    /// document.
    /// </summary>
    private TextDocument Document
    {
        get
        {
            var document = _host!.TextDocument;
            if (document is null)
            {
                throw new InvalidOperationException("Editor host does not have a text source.");
            }

            return document;
        }
    }

    /// <summary>
    /// Also re-read on every access, so it always reflects the host's current selection; throws
    /// when there is none.
    /// </summary>
    private TextSelection Selection
    {
        get
        {
            var selection = _host!.Selection;
            if (selection is null)
            {
                throw new InvalidOperationException("Editor host does not have a selection.");
            }

            return selection;
        }
    }

    protected override void OnAttached()
    {
        _host = (ITextEditorHost)base.Host;
        _host.UIScope?.AddHandler(
            InputElement.TextInputEvent,
            OnTextInput,
            RoutingStrategies.Tunnel);
    }

    protected override void OnDetached()
    {
        _host!.UIScope?.RemoveHandler(
            InputElement.TextInputEvent,
            OnTextInput);
    }

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        // Read-only editors and empty input still mark the event handled, so the text reaches no
        // later handler.
        if (_host!.IsReadOnly || string.IsNullOrEmpty(e.Text))
        {
            e.Handled = true;
            return;
        }

        var text = e.Text;
        // A lone carriage return or line feed is swallowed instead of being inserted as text.
        if (text == "\r" || text == "\n")
        {
            e.Handled = true;
            return;
        }

        // A tab is swallowed unless the host accepts tabs, in which case it is inserted like any
        // other text.
        if (text == "\t" && !_host!.AcceptsTab)
        {
            e.Handled = true;
            return;
        }

        InsertText(Selection.CaretPosition, text);
        e.Handled = true;
    }

    /// <summary>
    /// Empty text returns before any scope opens; a pointer from another document throws
    /// ArgumentException.
    /// </summary>
    internal void InsertText(TextPointer position, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        if (!ReferenceEquals(position.TextDocument, Document))
        {
            throw new ArgumentException("TextPointer does not belong to the current document.", nameof(position));
        }

        // Both scopes are disposed at method exit, after the finally block has closed any undo
        // unit, so the cell-replacement undo unit nests inside the change scope.
        using var selectionSnapshotUnit = Document.BeginSelectionContext(Selection);
        using var changeScope = Document.BeginChange();

        // If a cell is selected, replace its content instead of just inserting at position
        var undoScope = Selection.CellSelection is { Count: > 0 } selectedCells && Document.UndoManager is not null
            ? Document.UndoManager.BeginUndoUnit("Replace Cells")
            : null;

        try
        {
            int startPosition;
            var cellStart = Selection.GetFirstSelectedCellStart();
            if (cellStart is not null)
            {
                // If a cell is selected, replace its content
                position = Selection.DeleteSelectedCells() ?? cellStart;
                // When cell deletion returns no pointer, the start of the first selected cell
                // becomes the insertion point.
                startPosition = position.Offset;
            }
            else if (!Selection.IsEmpty)
            {
                // Replace selection
                startPosition = Selection.Start.Offset;
                // The start offset was taken before the deletion because the deleted range's start
                // becomes the insertion point.
                position = new TextRange(Selection.Start, Selection.End).DeleteText(deleteEmptyParagraphs: true);
            }
            else
            {
                startPosition = position.Offset;
            }

            IReadOnlyDictionary<AvaloniaProperty, object?>? springloadProperties = null;

            // Springload properties are read before the insert and cleared after it, so they style
            // only this one insertion.
            if (Selection is { } selection)
            {
                springloadProperties = selection.GetSpringloadProperties();
            }

            var insertionPosition = Document.InsertText(position, text);
            var insertLength = text.Length;
            if (insertLength > 0)
            {
                // Example: inserting "abc" at offset 10 gives the range 10 to 13, which gets a
                // rich span carrying each springload property.
                var insertEnd = startPosition + insertLength;
                if (springloadProperties is not null && springloadProperties.Count > 0)
                {
                    var span = Document.GetOrCreateRichSpan(startPosition, insertEnd);
                    if (span is not null)
                    {
                        foreach (var entry in springloadProperties)
                        {
                            TextDocument.SetRichSpanProperty(span, entry.Key, entry.Value);
                        }
                    }
                }
            }

            // The caret goes insertLength positions past the insertion point, at the end of the
            // inserted text, with backward direction.
            var caretPosition = insertionPosition.GetPositionAtOffset(insertLength, LogicalDirection.Backward);
            Selection.MoveTo(caretPosition);

            Selection.ClearSpringloadProperties();
        }
        finally
        {
            // The undo unit is closed whether the deletion and insert succeed or throw.
            if (undoScope is not null)
            {
                undoScope.Dispose();
            }
        }
    }

    /// <summary>
    /// Does nothing in a read-only editor. Otherwise it deletes a non-empty selection, inserts a
    /// line break at the resulting position and moves the caret to the pointer returned.
    /// </summary>
    internal void Backspace()
    {
        if (_host!.IsReadOnly)
        {
            return;
        }

        var position = Selection.CaretPosition;
        var document = Document;

        using var selectionSnapshotUnit = document.BeginSelectionContext(Selection);
        using var changeScope = document.BeginChange();

        if (!Selection.IsEmpty)
        {
            var startOffset = Selection.Start.Offset;
            position = new TextRange(Selection.Start, Selection.End).DeleteText(deleteEmptyParagraphs: true);
        }
        else
        {
            _ = position.Offset;
        }

        TextPointer? newPosition;
        try
        {
            TextPointer position1 = document.InsertLineBreak(position);
            newPosition = position1;
        }
        catch (InvalidOperationException)
        {
            // If the document rejects the line break with InvalidOperationException,
            // Environment.NewLine is inserted as plain text instead, through InsertText with its
            // own scopes nested inside this change.
            InsertText(position, Environment.NewLine);
            return;
        }

        if (newPosition is not null)
        {
            Selection.MoveTo(newPosition);
        }

        Selection.ClearSpringloadProperties();
    }

    /// <summary>
    /// Follows the same steps as the method above but splits at the position with SplitAtPosition,
    /// with the same newline fallback; springload properties are not cleared in this method.
    /// </summary>
    internal void DeleteForward()
    {
        if (_host!.IsReadOnly)
        {
            return;
        }

        var position = Selection.CaretPosition;
        var document = Document;

        using var selectionSnapshotUnit = document.BeginSelectionContext(Selection);
        using var changeScope = document.BeginChange();

        if (!Selection.IsEmpty)
        {
            position = new TextRange(Selection.Start, Selection.End).DeleteText(deleteEmptyParagraphs: true);
        }

        TextPointer? newPosition;
        try
        {
            newPosition = document.SplitAtPosition(position);
        }
        catch (InvalidOperationException)
        {
            InsertText(position, Environment.NewLine);
            return;
        }

        if (newPosition is not null)
        {
            Selection.MoveTo(newPosition);
        }
    }

    /// <summary>
    /// The selection deletion and the page break share one undo unit named "Insert Page Break". The
    /// change scope is declared inside the try, so it closes before the undo unit is disposed in
    /// finally.
    /// </summary>
    internal void InsertPageBreak()
    {
        if (_host!.IsReadOnly)
        {
            return;
        }

        var position = Selection.CaretPosition;
        var document = Document;

        using var selectionSnapshotUnit = document.BeginSelectionContext(Selection);
        var undoScope = document.UndoManager?.BeginUndoUnit("Insert Page Break");

        try
        {
            using var changeScope = document.BeginChange();

            if (!Selection.IsEmpty)
            {
                position = new TextRange(Selection.Start, Selection.End).DeleteText(deleteEmptyParagraphs: true);
            }

            Avalonia.Controls.Documents.TextModel.TextPointer? newPosition;
            try
            {
                newPosition = document.InsertPageBreak(position);
            }
            catch (InvalidOperationException)
            {
                // When the document cannot insert a page break here, the method returns without
                // moving the caret or clearing springload properties; the undo unit still closes
                // in finally.
                return;
            }

            if (newPosition is not null)
            {
                Selection.MoveTo(newPosition);
            }

            Selection.ClearSpringloadProperties();
        }
        finally
        {
            if (undoScope is not null)
            {
                undoScope.Dispose();
            }
        }
    }
}
