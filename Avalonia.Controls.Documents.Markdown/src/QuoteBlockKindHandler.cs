/*
 * Block quotes are plain Sections wrapped in AlertSectionBase nodes. No custom data is captured,
 * so the "quoteBlock" class added during formatting is all that marks them.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class QuoteBlockKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new Section();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
        => new AlertSectionBase((Section)element);

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("quoteBlock");
    }
}
