using System;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Event args for a TextChange event.
/// </summary>
public sealed class TextChangeEventArgs : EventArgs
{
    readonly TextNode parent;

    /// <summary>
    /// Gets the start offset of the changed text.
    /// </summary>
    public int Offset { get; }

    /// <summary>
    /// Gets the length of the replaced document section.
    /// </summary>
    public int OldLength { get; }

    /// <summary>
    /// Gets the length of the document section which replaced the old text.
    /// </summary>
    public int NewLength { get; }

    /// <summary>
    /// Gets the type of text change.
    /// </summary>
    public DocumentChangeKind Kind { get; }

    /// <summary>
    /// Gets the text that replaced the old text.
    /// </summary>
    public ReadOnlyMemory<char> InsertedText { get; }

    internal TextNode Parent => parent;

    /// <summary>
    /// OldLength is taken from change.Length. InsertedText keeps the caller's memory as given.
    /// </summary>
    internal TextChangeEventArgs(DocumentChange change, ReadOnlyMemory<char> insertedText)
    {
        Offset = change.Offset;
        OldLength = change.Length;
        NewLength = change.InsertedLength;
        Kind = change.Kind;
        InsertedText = insertedText;

        this.parent = change.Node;
    }
}
