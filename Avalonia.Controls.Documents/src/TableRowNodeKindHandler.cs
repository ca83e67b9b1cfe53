/*
 * Maps the table-row node kind to a TableRow element and wraps it in a RowNode, while capture and
 * formatting keep the inherited block behaviour.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class TableRowNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new TableRow();

    /// <summary>
    /// Throws InvalidCastException if the element is not a TableRow.
    /// </summary>
    public override DocumentNode CreateDocumentNode(RichTextElement element) => new RowNode((TableRow)element);

    internal static readonly TableRowNodeKindHandler TableRowInstance = new TableRowNodeKindHandler();
}
