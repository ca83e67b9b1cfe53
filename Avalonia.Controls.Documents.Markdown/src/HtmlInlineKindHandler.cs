/*
 * Handles the inline HTML node kind. Raw HTML round-trips through CustomData exactly as in the
 * block handler, and the "htmlInline" class is added.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class HtmlInlineKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownHtmlInline();

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        if (element is MarkdownHtmlInline { RawHtml: { } html })
            node.CustomData = html;
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("htmlInline");
        // Without a string in CustomData, RawHtml keeps its current value.
        if (element is MarkdownHtmlInline inline && node.CustomData is string html)
            inline.RawHtml = html;
    }
}
