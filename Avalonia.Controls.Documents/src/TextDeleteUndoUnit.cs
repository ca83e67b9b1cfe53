/*
 * Undo unit for a deletion: it keeps the removed text as a capture together with its offset, puts
 * that text back there on undo, and deletes the same length again on redo.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit for a text deletion.
/// </summary>
internal sealed class TextDeleteUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly int _offset;
    private readonly CapturedText _text;
    private readonly TextNode? _node;

    public TextDeleteUndoUnit(TextDocument document, int offset, CapturedText text, TextNode? node = null)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _offset = offset;
        _text = text;
        _node = node;
    }

    public string Description => "Delete Text";

    public void Undo()
    {
        // An empty capture makes both undo and redo do nothing.
        if (_text.Length == 0)
            return;

        _document.RestoreText(_offset, _text, _node);
    }

    public void Redo()
    {
        if (_text.Length == 0)
            return;

        // Redo deletes by length alone, counted from the stored offset.
        _document.DeleteText(_offset, _text.Length);
    }

    public bool CanMergeWith(IMergeableUndoUnit other) => false;
}
