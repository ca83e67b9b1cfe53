/*
 * Holds one footnote's id, optional label and body. The body is a DocumentSnapshot re-tagged
 * through WithNodeKind as Footnote content, and a null body throws.
 */
using System;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class FootnoteSnapshot
{
    public FootnoteSnapshot(int noteId, DocumentSnapshot content, string? label = null)
    {
        NoteId = noteId;
        Content = (content ?? throw new ArgumentNullException(nameof(content)))
            .WithNodeKind(TextDocumentNodeKind.Footnote);
        Label = label;
    }

    public int NoteId { get; }
    public DocumentSnapshot Content { get; }
    public string? Label { get; }

    /// <summary>
    /// Returns this unchanged when the id already matches; otherwise builds a copy that keeps the
    /// same content and label.
    /// </summary>
    internal FootnoteSnapshot WithNoteId(int noteId)
    {
        if (noteId == NoteId)
            return this;

        return new FootnoteSnapshot(noteId, Content, Label);
    }
}
