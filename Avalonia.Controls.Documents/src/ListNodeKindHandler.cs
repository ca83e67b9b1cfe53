/*
 * Handles list blocks, carrying marker style, start index, marker offset and marker alignment in a
 * ListSnapshotNode. Capture reads them from an earlier list snapshot and then overrides them with
 * the live List when one is given. Apply writes them back, filling gaps with defaults, and then
 * applies the general block formatting.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class ListNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new List();

    public override DocumentNode CreateDocumentNode(RichTextElement element) => new ListDocumentNode((List)element);

    protected override SnapshotNode CreateBlockSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot)
    {
        // Extract retained list state from deferred snapshot (previously created)
        TextMarkerStyle markerStyle = TextMarkerStyle.None;
        // Numbering starts at 1 when neither an earlier snapshot nor a live list supplies a value.
        int startIndex = 1;
        double? markerOffset = null;
        TextAlignment? markerAlignment = null;

        if (deferredSnapshot is ListSnapshotNode listSnapshot)
        {
            // A missing marker style in the earlier snapshot becomes the enum's default value, and
            // a missing start index becomes 1.
            markerStyle = listSnapshot.ListFormatting.MarkerStyle ?? default;
            startIndex = listSnapshot.ListFormatting.StartIndex ?? 1;
            markerOffset = listSnapshot.ListFormatting.MarkerOffset;
            markerAlignment = listSnapshot.ListFormatting.MarkerAlignment;
        }

        // Capture from live element if available
        if (element is List list)
        {
            markerStyle = list.MarkerStyle;
            startIndex = list.StartIndex;
            // A NaN marker offset is stored as null, so applying the snapshot later leaves the
            // list's own offset unchanged.
            markerOffset = double.IsNaN(list.MarkerOffset) ? null : list.MarkerOffset;
            // Alignment is recorded only when it was set explicitly on the list, so inherited or
            // default values are not copied into the snapshot.
            markerAlignment = list.IsSet(List.MarkerAlignmentProperty) ? list.MarkerAlignment : null;
        }

        return new ListSnapshotNode(
            startOffset,
            length,
            blockFormatting,
            new ListFormatting
            {
                MarkerStyle = markerStyle,
                StartIndex = startIndex,
                MarkerOffset = markerOffset,
                MarkerAlignment = markerAlignment
            },
            children,
            textElementFormatting);
    }

    protected override void ApplyBlockFormatting(RichTextElement element, BlockSnapshotNode snapshotNode)
    {
        // Apply list-specific formatting (MarkerStyle, StartIndex, MarkerOffset, MarkerAlignment)
        if (snapshotNode is ListSnapshotNode listNode && element is List list)
        {
            // A snapshot without a marker style restores Disc; capture from a live list always
            // fills this value in.
            list.MarkerStyle = listNode.ListFormatting.MarkerStyle ?? TextMarkerStyle.Disc;
            list.StartIndex = listNode.ListFormatting.StartIndex ?? 1;
            // A null offset or alignment leaves the list's current values in place instead of
            // resetting them.
            if (listNode.ListFormatting.MarkerOffset is { } offset)
            {
                list.MarkerOffset = offset;
            }
            if (listNode.ListFormatting.MarkerAlignment is { } alignment)
            {
                list.MarkerAlignment = alignment;
            }
            // General block formatting is applied only when both the snapshot and the element are
            // list types; otherwise this method changes nothing.
            FormattingApplier.ApplyBlockFormatting(list, snapshotNode.BlockFormatting);
        }
    }

    internal static readonly ListNodeKindHandler ListInstance = new ListNodeKindHandler();
}
