/*
 * Handles tables by overriding the whole snapshot capture, so block and table formatting are
 * stored together in a TableSnapshotNode. Values come from an earlier table snapshot and are then
 * replaced by those read from the live Table. Apply restores block formatting, appends the stored
 * columns and sets the inside border.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class TableNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new Table();

    public override DocumentNode CreateDocumentNode(RichTextElement element) => new TableLayoutNode((Table)element);

    /// <summary>
    /// Replaces the inherited capture entirely; block and table formatting are taken from the
    /// earlier snapshot only when it is a TableSnapshotNode, while text element formatting comes
    /// from any earlier snapshot.
    /// </summary>
    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot,
        SnapshotNodeChildren children)
    {
        // Extract retained formatting state from current element or fallback
        var textElementFormatting = default(TextElementFormatting);
        // These defaults remain when there is neither a matching earlier snapshot nor a live
        // element.
        var blockFormatting = BlockFormatting.Default;
        var tableFormatting = TableFormatting.Default;

        if (deferredSnapshot is not null)
        {
            textElementFormatting = deferredSnapshot.TextElementFormatting;
            if (deferredSnapshot is TableSnapshotNode tableSnapshot)
            {
                blockFormatting = tableSnapshot.BlockFormatting;
                tableFormatting = tableSnapshot.TableFormatting;
            }
        }

        // Capture from live element if available
        if (element is not null)
        {
            textElementFormatting = DocumentSnapshot.CaptureTextElementFormatting(element);
            // Block and table formatting are each captured only when the element has the matching
            // type.
            if (element is Block block)
            {
                blockFormatting = DocumentSnapshot.CaptureBlockFormatting(block);
            }
            if (element is Table table)
            {
                tableFormatting = DocumentSnapshot.CaptureTableFormatting(table);
            }
        }

        return new TableSnapshotNode(startOffset, length, blockFormatting, tableFormatting, children, textElementFormatting);
    }

    protected override void ApplyBlockFormatting(RichTextElement element, BlockSnapshotNode snapshotNode)
    {
        if (snapshotNode is TableSnapshotNode tableSnapshot && element is Table table)
        {
            // Apply block formatting
            FormattingApplier.ApplyBlockFormatting(table, snapshotNode.BlockFormatting);

            // Restore columns from snapshot
            var tableFormatting = tableSnapshot.TableFormatting;
            if (tableFormatting.Columns is { Length: > 0 } columns)
            {
                foreach (var column in columns)
                {
                    // Columns are appended to the ones the table already holds, and each stored
                    // width is converted to a GridLength.
                    table.Columns.Add(new TableColumn { Width = column.ToGridLength() });
                }
            }

            // Restore inside border
            if (tableFormatting.InsideBorderWidth > 0)
            {
                // Thickness and brush are restored only when the stored width is greater than
                // zero, so a zero width leaves the table's current inside border unchanged.
                table.InsideBorderThickness = tableFormatting.InsideBorderWidth;
                // The brush is set only when a colour was recorded, so a width without a colour
                // keeps the current brush.
                if (tableFormatting.InsideBorderArgb is uint argb)
                {
                    // The stored value is read as packed ARGB and wrapped in a new solid brush.
                    table.InsideBorderBrush = new SolidColorBrush(Color.FromUInt32(argb));
                }
            }
        }
    }

    internal static readonly TableNodeKindHandler TableInstance = new TableNodeKindHandler();
}
