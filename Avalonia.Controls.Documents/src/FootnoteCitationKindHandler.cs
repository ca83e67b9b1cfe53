/*
 * Converts footnote citation nodes between live document elements and snapshot nodes, and carries
 * the note id in both directions. CreateElement makes a blank RichFootnoteCitation.
 * CreateInlineSnapshot records the id in a FootnoteReferenceSnapshotNode and passes the node kind
 * through, so the snapshot keeps track of which kind it came from. ApplyFormatting restores the id
 * after the base formatting runs. One shared instance is exposed through Instance.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using ProjDocs = global::Avalonia.Controls.Documents;

/// <summary>
/// Handles <see cref="TextDocumentNodeKind.FootnoteCitation"/>.
/// Preserves NoteId for round-tripping footnote citation elements.
/// </summary>
internal sealed class FootnoteCitationKindHandler : InlineNodeKindHandler
{
    internal static readonly FootnoteCitationKindHandler Instance = new FootnoteCitationKindHandler();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new ProjDocs.RichFootnoteCitation();
    }

    protected override SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind, int startOffset, int length,
        InlineFormatting formatting, SnapshotNodeChildren children,
        TextElementFormatting elemFormatting,
        RichTextElement? element, SnapshotNode? sourceNode)
    {
        // The live element's id wins and the earlier snapshot node is the fallback. If neither has
        // the right type, the id is 0. For example, with a null element and a source node holding
        // 5, the new node gets 5.
        int noteId = (element as ProjDocs.RichFootnoteCitation)?.NoteId
                  ?? (sourceNode as FootnoteReferenceSnapshotNode)?.NoteId
                  ?? 0;
        return new FootnoteReferenceSnapshotNode(
            kind, startOffset, length, children, noteId, elemFormatting);
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode sourceNode)
    {
        base.ApplyFormatting(element, sourceNode);
        // The id is copied only when both the element and the node have the expected types.
        // Otherwise the element keeps whatever id it already had.
        if (element is ProjDocs.RichFootnoteCitation citation && sourceNode is FootnoteReferenceSnapshotNode fr)
            citation.NoteId = fr.NoteId;
    }
}
