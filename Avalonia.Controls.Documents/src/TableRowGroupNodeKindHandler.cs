/*
 * Maps the row-group node kind to a TableRowGroup element and wraps it in a RowGroupNode, while
 * capture and formatting keep the inherited block behaviour.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class TableRowGroupNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new TableRowGroup();

    /// <summary>
    /// Throws InvalidCastException if the element is not a TableRowGroup.
    /// </summary>
    public override DocumentNode CreateDocumentNode(RichTextElement element) => new RowGroupNode((TableRowGroup)element);

    internal static readonly TableRowGroupNodeKindHandler TableRowGroupInstance = new TableRowGroupNodeKindHandler();
}
