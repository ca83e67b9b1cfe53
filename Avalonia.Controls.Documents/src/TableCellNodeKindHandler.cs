/*
 * Creates TableCell elements with their TableCellNode wrappers, and restores block formatting
 * through the table-cell applier instead of the general block one.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class TableCellNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new TableCell();

    /// <summary>
    /// Throws InvalidCastException if the element is not a TableCell.
    /// </summary>
    public override DocumentNode CreateDocumentNode(RichTextElement element) => new TableCellNode((TableCell)element);

    protected override void ApplyBlockFormatting(RichTextElement element, BlockSnapshotNode snapshotNode)
    {
        if (element is TableCell cell)
        {
            // The base ApplyBlockFormatting is not called; elements other than TableCell receive
            // no block formatting.
            FormattingApplier.ApplyTableCellFormatting(cell, snapshotNode.BlockFormatting);
        }
    }

    internal static readonly TableCellNodeKindHandler TableCellInstance = new TableCellNodeKindHandler();
}
