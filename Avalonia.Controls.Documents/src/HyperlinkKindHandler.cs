/*
 * Converts hyperlink nodes between live RichHyperlink elements and HyperlinkSnapshotNode, keeping
 * the target address and tooltip text. When a snapshot is made, the live element's values override
 * those from an earlier snapshot node. ApplyFormatting runs the base formatting and then sets
 * NavigateUri and ToolTip only from values that are present. One shared instance is exposed
 * through Instance.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using ProjDocs = global::Avalonia.Controls.Documents;

/// <summary>
/// Handles <see cref="TextDocumentNodeKind.Hyperlink"/>.
/// Preserves NavigateUri and ToolTip for round-tripping hyperlink elements.
/// </summary>
internal sealed class HyperlinkKindHandler : InlineNodeKindHandler
{
    internal static readonly HyperlinkKindHandler Instance = new HyperlinkKindHandler();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new ProjDocs.RichHyperlink();
    }

    protected override SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind, int startOffset, int length,
        InlineFormatting formatting, SnapshotNodeChildren children,
        TextElementFormatting elemFormatting,
        RichTextElement? element, SnapshotNode? sourceNode)
    {
        // The source node supplies the starting values and a live hyperlink overrides them.
        string? uri = null;
        string? title = null;

        if (sourceNode is HyperlinkSnapshotNode hy)
        {
            uri = hy.HyperlinkUri;
            title = hy.HyperlinkTitle;
        }

        if (element is ProjDocs.RichHyperlink richLink)
        {
            // The uri is overwritten even when NavigateUri is null, so a live link with no address
            // yields an empty string. The title is overwritten only when ToolTip is set locally,
            // and a non-string tooltip becomes null.
            uri = richLink.NavigateUri?.OriginalString;
            if (richLink.IsSet(ProjDocs.RichHyperlink.ToolTipProperty))
                title = richLink.ToolTip as string;
        }

        return new HyperlinkSnapshotNode(
            startOffset, length, formatting, children, uri ?? string.Empty, title, elemFormatting);
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode sourceNode)
    {
        base.ApplyFormatting(element, sourceNode);
        if (sourceNode is HyperlinkSnapshotNode hy && element is ProjDocs.RichHyperlink richLink)
        {
            // An empty or unparseable address leaves the existing NavigateUri in place. Both
            // relative and absolute forms are accepted.
            if (!string.IsNullOrEmpty(hy.HyperlinkUri)
                && System.Uri.TryCreate(hy.HyperlinkUri, System.UriKind.RelativeOrAbsolute, out var uri))
                richLink.NavigateUri = uri;
            // A null title leaves the existing ToolTip unchanged.
            if (hy.HyperlinkTitle is not null)
                richLink.ToolTip = hy.HyperlinkTitle;
        }
    }
}
