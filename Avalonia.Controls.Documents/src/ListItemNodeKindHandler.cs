/*
 * Creates ListItem elements with their ListItemDocumentNode wrappers, and restores block
 * formatting through the list-item applier; snapshot capture is inherited from the block handler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class ListItemNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new ListItem();

    /// <summary>
    /// The cast throws InvalidCastException if the element passed in is not a ListItem.
    /// </summary>
    public override DocumentNode? CreateDocumentNode(RichTextElement element) => new ListItemDocumentNode((ListItem)element);

    /// <summary>
    /// The base ApplyBlockFormatting is not called, and an element that is not a ListItem gets no
    /// block formatting at all.
    /// </summary>
    protected override void ApplyBlockFormatting(RichTextElement element, BlockSnapshotNode snapshotNode)
    {
        if (element is ListItem listItem)
        {
            FormattingApplier.ApplyListItemFormatting(listItem, snapshotNode.BlockFormatting);
        }
    }

    internal static readonly ListItemNodeKindHandler ListItemInstance = new ListItemNodeKindHandler();
}
