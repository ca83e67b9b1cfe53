/*
 * Handles the heading node kind. The heading level is stored as an int in CustomData on capture.
 * Formatting restores the level and adds a generic class plus a per-level class.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class HeadingKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownHeading();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
        => new ParagraphNode((Paragraph)element);

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        if (element is MarkdownHeading heading)
            node.CustomData = heading.Level;
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("header");
        // A level of 2 gives the classes "header" and "h2". Without an int in CustomData only
        // "header" is added and Level is left unchanged.
        if (node.CustomData is int level)
        {
            element.Classes.Add($"h{level}");
            if (element is MarkdownHeading heading)
                heading.Level = level;
        }
    }
}
