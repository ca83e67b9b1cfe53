/*
 * Undo unit for a replacement at one offset: it keeps the removed text as a capture along with the
 * inserted text, and swaps one for the other in each direction.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit for replacing a range of text with new text.
/// </summary>
internal sealed class TextReplaceUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly int _offset;
    private readonly CapturedText _removedText;
    private readonly ReadOnlyMemory<char> _insertedText;
    private readonly TextNode? _node;

    public TextReplaceUndoUnit(
        TextDocument document,
        int offset,
        CapturedText removedText,
        ReadOnlyMemory<char> insertedText,
        TextNode? node = null)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _offset = offset;
        _removedText = removedText;
        _insertedText = insertedText;
        _node = node;
    }

    public string Description => "Replace Text";

    public void Undo()
    {
        // The inserted text is deleted before the removed text is restored at the same offset; for
        // "cat" replaced by "dog" at 4, undo deletes 3 chars at 4 and then puts "cat" back at 4.
        if (_insertedText.Length > 0)
            _document.DeleteText(_offset, _insertedText.Length);

        if (_removedText.Length > 0)
            _document.RestoreText(_offset, _removedText, _node);
    }

    public void Redo()
    {
        // Redo runs in the reverse order, and either part is skipped when its length is zero, so
        // pure insertions and deletions also work.
        if (_removedText.Length > 0)
            _document.DeleteText(_offset, _removedText.Length);

        if (_insertedText.Length > 0)
        {
            TextPointer position;
            // The new text goes inside the recorded node while that node is attached, always with
            // forward direction.
            if (_node != null && _node.IsAttachedToDocument)
                position = _document.CreatePointerInNode(_offset, LogicalDirection.Forward, _node);
            else
                position = _document.ContentStart.CreatePointer(_offset, LogicalDirection.Forward);

            _document.InsertText(position, _insertedText);
        }
    }

    public bool CanMergeWith(IMergeableUndoUnit other) => false;
}
