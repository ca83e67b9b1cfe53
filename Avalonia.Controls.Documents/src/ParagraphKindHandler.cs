/*
 * Maps its node kind to a new Paragraph element and wraps a Paragraph in a ParagraphNode;
 * snapshots and formatting come from BlockNodeKindHandler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class ParagraphKindHandler : BlockNodeKindHandler
{
    internal static readonly ParagraphKindHandler Instance = new();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new Paragraph();
    }

    public override DocumentNode CreateDocumentNode(RichTextElement element)
    {
        // The cast throws InvalidCastException for any non-Paragraph element.
        return new ParagraphNode((Paragraph)element);
    }
}
