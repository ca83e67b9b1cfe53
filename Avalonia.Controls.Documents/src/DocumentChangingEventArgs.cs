using System;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Describes a change that is about to be made to the document.
/// </summary>
internal sealed class DocumentChangingEventArgs : EventArgs
{
    /// <summary>
    /// Offset, length, leaf index and kind match those of a DocumentChange, without the node or
    /// stamp.
    /// </summary>
    private readonly int _offset;
    private readonly int _length;
    private readonly int _leafIndex;
    private readonly DocumentChangeKind _kind;

    public DocumentChangingEventArgs(int offset, int length, int leafIndex, DocumentChangeKind kind)
    {
        _offset = offset;
        _length = length;
        _leafIndex = leafIndex;
        _kind = kind;
    }

    public int Offset => _offset;

    public int Length => _length;

    public int LeafIndex => _leafIndex;

    public DocumentChangeKind Kind => _kind;
}
