namespace Avalonia.Controls.Documents.TextModel.Handlers;

/// <summary>
/// Base class for handlers of block-level text document node kinds.
/// </summary>
public abstract class BlockNodeKindHandler : INodeKindHandler
{
    /// <inheritdoc/>
    public abstract RichTextElement CreateElement(TextDocumentNodeKind kind);

    /// <inheritdoc/>
    public virtual Primitives.DocumentNodes.DocumentNode? CreateDocumentNode(RichTextElement element)
    {
        return null;
    }

    /// <inheritdoc/>
    public virtual Serialization.Snapshot.SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        RichTextElement? element,
        Serialization.Snapshot.SnapshotNode? deferredSnapshot,
        Serialization.Snapshot.SnapshotNodeChildren children)
    {
        // Captured values start from defaults and are overwritten in order: the deferred snapshot
        // first, then the live element, so a present element always wins over deferred data.
        var textElementFormatting = default(Formatting.TextElementFormatting);
        var blockFormatting = Formatting.BlockFormatting.Default;

        if (deferredSnapshot is not null)
        {
            textElementFormatting = deferredSnapshot.TextElementFormatting;
            // Only a block snapshot carries block formatting; for other deferred snapshot kinds
            // the default block formatting is kept unless the element supplies one.
            if (deferredSnapshot is Serialization.Snapshot.BlockSnapshotNode deferredBlockSnapshot)
            {
                blockFormatting = deferredBlockSnapshot.BlockFormatting;
            }
        }

        if (element is not null)
        {
            textElementFormatting = Serialization.Snapshot.DocumentSnapshot.CaptureTextElementFormatting(element);
            // The switch tests Block before ListItem, TableCell and TableRow, so an element
            // matching several cases takes the first case that matches.
            switch (element)
            {
                case Block block:
                    blockFormatting = Serialization.Snapshot.DocumentSnapshot.CaptureBlockFormatting(block);
                    break;

                case ListItem listItem:
                    blockFormatting = Serialization.Snapshot.DocumentSnapshot.CaptureListItemFormatting(listItem);
                    break;

                case TableCell tableCell:
                    blockFormatting = Serialization.Snapshot.DocumentSnapshot.CaptureTableCellFormatting(tableCell);
                    break;

                case TableRow tableRow:
                    blockFormatting = Serialization.Snapshot.DocumentSnapshot.CaptureTableRowFormatting(tableRow);
                    break;
            }
        }

        // Subclasses may return their own snapshot type here; the deferred snapshot is passed so
        // they can carry over custom state.
        var snapshotNode = CreateBlockSnapshot(
            kind,
            startOffset,
            length,
            blockFormatting,
            children,
            textElementFormatting,
            element,
            deferredSnapshot);

        // Custom data and format metadata are copied from the deferred snapshot only when the
        // created node left them unset, so an override's own values are never replaced.
        if (snapshotNode.CustomData is null && deferredSnapshot?.CustomData is not null)
        {
            snapshotNode.CustomData = deferredSnapshot.CustomData;
        }

        if (snapshotNode.FormatMetadata is null && deferredSnapshot?.FormatMetadata is not null)
        {
            snapshotNode.FormatMetadata = deferredSnapshot.FormatMetadata;
        }

        return snapshotNode;
    }

    /// <inheritdoc/>
    public virtual void ApplyFormatting(RichTextElement element, Serialization.Snapshot.SnapshotNode snapshotNode)
    {
        // Text element formatting is applied to every element; block formatting follows only for
        // block snapshots.
        FormattingApplier.ApplyTextElementFormatting(element, snapshotNode.TextElementFormatting);

        if (snapshotNode is Serialization.Snapshot.BlockSnapshotNode blockSnapshot)
        {
            ApplyBlockFormatting(element, blockSnapshot);
        }
    }

    /// <summary>
    /// Inner snapshot capture method to be overridden by subclasses
    /// in order to create custom snapshot node types.
    /// </summary>
    /// <param name="kind">The document node kind to create the snapshot for.</param>
    /// <param name="startOffset">The start offset of the leaf node.</param>
    /// <param name="length">The length of the leaf node.</param>
    /// <param name="blockFormatting">The captured block formatting of the leaf node.</param>
    /// <param name="children">Serialized child nodes.</param>
    /// <param name="textElementFormatting">The captured text element formatting of the leaf node.</param>
    /// <param name="element">The element the document node contains.</param>
    /// <param name="deferredSnapshot">
    /// A deferred snapshot of the leaf node that was created due to snapshot creation being disabled
    /// at the time the node was added to the document tree.
    /// </param>
    /// <returns>The captured snapshot.</returns>
    protected virtual Serialization.Snapshot.SnapshotNode CreateBlockSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        Formatting.BlockFormatting blockFormatting,
        Serialization.Snapshot.SnapshotNodeChildren children,
        Formatting.TextElementFormatting textElementFormatting,
        RichTextElement? element,
        Serialization.Snapshot.SnapshotNode? deferredSnapshot)
    {
        return new Serialization.Snapshot.BlockSnapshotNode(
            kind,
            startOffset,
            length,
            blockFormatting,
            children,
            textElementFormatting);
    }

    /// <summary>
    /// Applies block formatting to the rich text element.
    /// Override this method to specify your own logic of applying block formatting.
    /// </summary>
    /// <param name="element">The <see cref="RichTextElement"/> to apply the block formatting to.</param>
    /// <param name="blockSnapshot">The block snapshot from which the element contents should be created from.</param>
    protected virtual void ApplyBlockFormatting(
        RichTextElement element,
        Serialization.Snapshot.BlockSnapshotNode blockSnapshot)
    {
        // ListItem, TableCell and TableRow are matched before the Block case, so the more specific
        // applier is chosen whenever an element matches more than one case.
        switch (element)
        {
            case ListItem listItem:
                FormattingApplier.ApplyListItemFormatting(listItem, blockSnapshot.BlockFormatting);
                break;

            case TableCell tableCell:
                FormattingApplier.ApplyTableCellFormatting(tableCell, blockSnapshot.BlockFormatting);
                break;

            case TableRow tableRow:
                FormattingApplier.ApplyTableRowFormatting(tableRow, blockSnapshot.BlockFormatting);
                break;

            case Block block:
                FormattingApplier.ApplyBlockFormatting(block, blockSnapshot.BlockFormatting);
                break;
        }
    }
}
