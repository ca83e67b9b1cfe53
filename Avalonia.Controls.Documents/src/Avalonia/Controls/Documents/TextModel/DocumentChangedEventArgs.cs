/*
 * Bundles the result of one committed change block for its handlers: whether anything changed, the
 * text changes it made, whether it came from an edit, an undo or a redo, and its undo unit when
 * there is one.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Describes the changes committed to a document.
/// </summary>
public sealed class DocumentChangedEventArgs : EventArgs
{
    internal DocumentChangedEventArgs(
        bool hasChanges,
        IReadOnlyList<TextChangeEventArgs> textChanges,
        ChangeOrigin origin,
        IUndoUnit? undoUnit)
    {
        HasChanges = hasChanges;
        TextChanges = textChanges;
        Origin = origin;
        UndoUnit = undoUnit;
    }

    public bool HasChanges { get; }

    public IReadOnlyList<TextChangeEventArgs> TextChanges { get; }

    public ChangeOrigin Origin { get; }

    public IUndoUnit? UndoUnit { get; }
}
