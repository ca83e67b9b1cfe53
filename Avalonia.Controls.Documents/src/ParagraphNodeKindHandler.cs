/*
 * Maps the paragraph node kind to a Paragraph element and wraps it in a ParagraphNode, while
 * capture and formatting keep the inherited block behaviour.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class ParagraphNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new Paragraph();

    /// <summary>
    /// Throws InvalidCastException if the element is not a Paragraph.
    /// </summary>
    public override DocumentNode CreateDocumentNode(RichTextElement element) => new ParagraphNode((Paragraph)element);

    internal static readonly ParagraphNodeKindHandler ParagraphInstance = new ParagraphNodeKindHandler();
}
