/*
 * Undo unit for an insertion: undo deletes as many chars as were inserted at the stored offset,
 * and redo inserts the same text again there with the stored direction.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit for a text insertion.
/// </summary>
internal sealed class TextInsertUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly int _offset;
    private readonly ReadOnlyMemory<char> _text;
    private readonly TextNode? _node;
    private readonly LogicalDirection _direction;

    public TextInsertUndoUnit(
        TextDocument document,
        int offset,
        ReadOnlyMemory<char> text,
        TextNode? node = null,
        LogicalDirection direction = LogicalDirection.Forward)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _offset = offset;
        _text = text;
        _node = node;
        _direction = direction;
    }

    public string Description => "Insert Text";

    public void Undo()
    {
        // Empty text makes both undo and redo do nothing.
        if (_text.Length == 0)
            return;

        _document.DeleteText(_offset, _text.Length);
    }

    public void Redo()
    {
        if (_text.Length == 0)
            return;

        TextPointer position;
        // Redo places the pointer inside the recorded node while that node is still attached;
        // otherwise it counts the offset from the document's content start, using the same
        // direction in both cases.
        if (_node != null && _node.IsAttachedToDocument)
            position = _document.CreatePointerInNode(_offset, _direction, _node);
        else
            position = _document.ContentStart.CreatePointer(_offset, _direction);

        _document.InsertText(position, _text);
    }

    public bool CanMergeWith(IMergeableUndoUnit other) => false;
}
