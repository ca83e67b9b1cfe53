/*
 * Converts footnote reference nodes between live document elements and snapshot nodes, keeping the
 * note id in both directions. CreateElement makes a blank RichFootnoteReference.
 * CreateInlineSnapshot stores the id, together with the node kind, in a
 * FootnoteReferenceSnapshotNode, which is the same node type the citation handler produces.
 * ApplyFormatting copies the id back after the base formatting. One shared instance is exposed
 * through Instance.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using ProjDocs = global::Avalonia.Controls.Documents;

/// <summary>
/// Handles <see cref="TextDocumentNodeKind.FootnoteReference"/>.
/// Preserves NoteId for round-tripping footnote reference elements.
/// </summary>
internal sealed class FootnoteReferenceKindHandler : InlineNodeKindHandler
{
    internal static readonly FootnoteReferenceKindHandler Instance = new FootnoteReferenceKindHandler();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new ProjDocs.RichFootnoteReference();
    }

    protected override SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind, int startOffset, int length,
        InlineFormatting formatting, SnapshotNodeChildren children,
        TextElementFormatting elemFormatting,
        RichTextElement? element, SnapshotNode? sourceNode)
    {
        // The order is element id, then source node id, then 0. For example, a
        // RichFootnoteReference with NoteId 3 yields 3 even if the source node holds 7.
        int noteId = (element as ProjDocs.RichFootnoteReference)?.NoteId
                  ?? (sourceNode as FootnoteReferenceSnapshotNode)?.NoteId
                  ?? 0;
        return new FootnoteReferenceSnapshotNode(
            kind, startOffset, length, children, noteId, elemFormatting);
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode sourceNode)
    {
        base.ApplyFormatting(element, sourceNode);
        // If either type check fails, the element's existing NoteId stays untouched.
        if (element is ProjDocs.RichFootnoteReference reference && sourceNode is FootnoteReferenceSnapshotNode footnoteReferenceNode)
            reference.NoteId = footnoteReferenceNode.NoteId;
    }
}
