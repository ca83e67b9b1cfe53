/*
 * Maps its node kind to a new BlockUIContainer element and wraps such an element in a
 * BlockUIContainerNode; snapshot capture and formatting are inherited from BlockNodeKindHandler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class BlockUIContainerKindHandler : BlockNodeKindHandler
{
    internal static readonly BlockUIContainerKindHandler Instance = new();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new BlockUIContainer();
    }

    public override DocumentNode CreateDocumentNode(RichTextElement element)
    {
        // The cast throws InvalidCastException for any element that is not a BlockUIContainer.
        return new BlockUIContainerNode((BlockUIContainer)element);
    }
}
