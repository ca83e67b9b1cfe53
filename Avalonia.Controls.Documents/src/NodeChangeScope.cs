/*
 * Brackets a structural edit to one TextNode. The constructor records the node's length, plus a
 * FormatState snapshot when an undo manager is present, freezes the document and opens a change
 * through BeginChange. Dispose unfreezes, records a StructuralChangeUnit from the before and after
 * snapshots, raises the started and complete notifications with old and new lengths, flushes
 * pending references, and closes the change. A scope created while the document is already frozen
 * skips snapshotting, freezing and notifying, so those steps belong to the outermost scope. Every
 * scope still opens and closes its own BeginChange handle.
 */
using System;
using Avalonia.Controls.Documents.TextModel;

internal sealed class NodeChangeScope : IDisposable
{
    private readonly TextDocument _document;
    private readonly TextNode _affectedParent;
    private readonly FormatState _before;
    private readonly int _oldLength;
    private readonly IDisposable _changeComplete;
    private readonly bool _raiseChangeEvents;
    private bool _disposed;

    internal NodeChangeScope(TextDocument document, TextNode affectedParent)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        if (affectedParent is null)
        {
            throw new ArgumentNullException(nameof(affectedParent));
        }

        _affectedParent = affectedParent;
        // Only a scope that finds the document unfrozen takes ownership of the freeze. An inner
        // scope opened during an outer one leaves unfreezing and reporting to the outer scope.
        _raiseChangeEvents = !_document.IsFrozen;

        if (_raiseChangeEvents)
        {
            if (_document.UndoManager != null)
            {
                // The full snapshot is needed only to build the undo unit. Without an undo
                // manager, the span length alone feeds the change notification.
                _before = FormatState.Capture(_document, affectedParent);
                _oldLength = _before.Length;
            }
            else
            {
                _oldLength = affectedParent.Span.Length;
            }
            _document.IsFrozen = true;
        }

        _changeComplete = _document.BeginChange();
    }

    public void Dispose()
    {
        // Repeated Dispose calls return here, so undo recording, notifications and the BeginChange
        // release happen at most once.
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        if (_raiseChangeEvents)
        {
            _document.IsFrozen = false;
            int newLength;
            if (_document.UndoManager != null)
            {
                FormatState after = FormatState.Capture(_document, _affectedParent);
                newLength = after.Length;
                // The undo unit is anchored at the node's start offset as it stands after the
                // edit.
                TextPointer position = _document.CreatePointerInNode(_affectedParent.AbsoluteOffset, LogicalDirection.Forward, _affectedParent);
                StructuralChangeUnit undoable = new StructuralChangeUnit(_document, _affectedParent, position, _before, after);
                _document.UndoManager.Record(undoable);
            }
            else
            {
                newLength = _affectedParent.Span.Length;
            }

            _document.NotifyChangeOngoingStarted(_affectedParent, _oldLength, newLength);
            _document.NotifyChangeOngoingComplete(_affectedParent);
            _document.FlushPendingReferences();
        }

        // The BeginChange handle is released last, after notifications and reference flushing, in
        // inner and outer scopes alike.
        _changeComplete.Dispose();
    }
}
