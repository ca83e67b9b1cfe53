using System;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// The members of the text model that the rich-text editor calls: the footnote id of a reference
/// node, caret steps, table insertion at the caret and saving the pending-change flag.
/// </summary>
public sealed partial class TextDocument
{
    internal static int NoteIdOf(TextNode node) => GetNoteId(node);

    /// <summary>The caret position one character after <paramref name="position"/>; null at the end.</summary>
    internal TextPointer? GetNextInsertionPosition(TextPointer position) =>
        position.Offset < Length ? CreatePointer(position.Offset + 1, LogicalDirection.Forward) : null;

    /// <summary>The caret position one character before <paramref name="position"/>; null at the start.</summary>
    internal TextPointer? GetPreviousInsertionPosition(TextPointer position) =>
        position.Offset > 0 ? CreatePointer(position.Offset - 1, LogicalDirection.Backward) : null;

    /// <summary>
    /// Inserts a table after the block holding the current selection context, or at the end of
    /// the document when there is none.
    /// </summary>
    internal TextPointer InsertTable(int rowCount, int colCount)
    {
        var node = selection?.Start is { } start ? start.Node : null;
        var block = node;

        // The table goes after the top-level block of the caret, so it never lands inside a run.
        while (block?.Parent is { } parent && !parent.IsRoot)
            block = parent;

        return block is null || block.IsRoot ? AppendTable(rowCount, colCount) : InsertTable(block, rowCount, colCount);
    }

    /// <summary>Saves the pending-change flag, for an operation that must not count as an edit.</summary>
    internal PendingState SaveState() => new(this, hasPendingChange);

    internal readonly struct PendingState(TextDocument document, bool pending)
    {
        public void Restore() => document.hasPendingChange = pending;
    }
}
