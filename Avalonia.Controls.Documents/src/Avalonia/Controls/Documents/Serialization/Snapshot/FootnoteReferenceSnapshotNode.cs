/*
 * Snapshot node that adds a footnote NoteId to the base node data. Unlike the block types, its
 * kind comes from the caller rather than being fixed.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class FootnoteReferenceSnapshotNode : SnapshotNode
{
    internal FootnoteReferenceSnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        SnapshotNodeChildren children,
        int noteId,
        TextElementFormatting textElementFormatting = default)
        : base(kind, startOffset, length, children, textElementFormatting)
    {
        NoteId = noteId;
    }

    public int NoteId { get; }
}
