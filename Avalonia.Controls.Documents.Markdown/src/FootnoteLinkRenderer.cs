/*
 * Writes each footnote reference as a node that carries the footnote's display number. The first
 * reference that the tracker accepts becomes a FootnoteReferenceInlineDraft; every later one
 * becomes a FootnoteCitationInlineDraft with the same number.
 */
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Extensions.Footnotes;
using Markdig.Syntax;

/// <summary>
/// Renders footnote references as safe document-model nodes.
/// </summary>
internal sealed class FootnoteLinkRenderer : ObjectRenderer<FootnoteLink>
{
    protected override void Write(DocumentSnapshotRenderer renderer, FootnoteLink obj)
    {
        // Back links, and links without a resolved footnote, add nothing.
        if (obj.IsBackLink || obj.Footnote is not { } footnote)
        {
            return;
        }

        var mapping = renderer.Tracker.GetReference(footnote);
        renderer.AddInline(renderer.Tracker.TryMarkReferenced(mapping)
            ? (InlineDraft)new FootnoteReferenceInlineDraft(mapping.Number)
            : new FootnoteCitationInlineDraft(mapping.Number));
    }
}
