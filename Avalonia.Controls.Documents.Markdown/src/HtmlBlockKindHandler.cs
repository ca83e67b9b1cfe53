/*
 * Handles the HTML block node kind. The block's raw HTML string is copied into CustomData on
 * capture and back onto the element on formatting, alongside the "htmlBlock" class.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class HtmlBlockKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownHtmlBlock();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
        => new AlertSectionBase((Section)element);

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        // A null RawHtml leaves CustomData as the base capture set it.
        if (element is MarkdownHtmlBlock { RawHtml: { } html })
            node.CustomData = html;
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("htmlBlock");
        // RawHtml is only overwritten when the snapshot carries a string.
        if (element is MarkdownHtmlBlock block && node.CustomData is string html)
            block.RawHtml = html;
    }
}
