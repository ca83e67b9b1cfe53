using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls;

public partial class RichTextEditor
{
    /// <summary>
    /// After an undo or redo, the selection returns to where the unit recorded it: before the edit
    /// for undo, after it for redo. A unit that recorded none collapses it to the document start.
    /// </summary>
    private void ApplyUndoState(IUndoUnit? unit, bool undo)
    {
        if (unit == null || _selection?.TextDocument is not { } document)
            return;

        var recorded = unit is CompositeUndoUnit composite ? (undo ? composite.SelectionBefore : composite.SelectionAfter) : null;
        if (recorded is { IsEmpty: false } snapshot && ReferenceEquals(snapshot.Anchor.TextDocument, document))
        {
            // The recorded offsets are clamped to the text the undo left behind.
            var anchor = document.CreatePointer(Math.Clamp(snapshot.Anchor.Offset, 0, document.Length));
            var moving = document.CreatePointer(Math.Clamp(snapshot.Moving.Offset, 0, document.Length));
            _selection.Select(anchor, moving);
            return;
        }

        CollapseSelection(_selection, document);
    }
}
