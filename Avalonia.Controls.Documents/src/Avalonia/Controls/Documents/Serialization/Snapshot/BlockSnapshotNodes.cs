/*
 * Defines the snapshot node types for list, table and section blocks. Each constructor fixes the
 * node kind it passes to BlockSnapshotNode, so a list node cannot carry a table kind. Each type
 * stores one extra immutable formatting value beside the shared offsets, block formatting and
 * children, and a section also keeps its page-band references.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class ListSnapshotNode : BlockSnapshotNode
{
    internal ListSnapshotNode(
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        ListFormatting listFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default)
        : base(TextDocumentNodeKind.List, startOffset, length, blockFormatting, children, textElementFormatting)
    {
        ListFormatting = listFormatting;
    }

    public ListFormatting ListFormatting { get; }
}

public sealed class TableSnapshotNode : BlockSnapshotNode
{
    /// <summary>
    /// Rows reach a table only through its children, either as TableRow nodes or nested inside
    /// TableRowGroup nodes. TableFormatting holds table-wide settings only.
    /// </summary>
    internal TableSnapshotNode(
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        TableFormatting tableFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default)
        : base(TextDocumentNodeKind.Table, startOffset, length, blockFormatting, children, textElementFormatting)
    {
        TableFormatting = tableFormatting;
    }

    public TableFormatting TableFormatting { get; }
}

public sealed class SectionSnapshotNode : BlockSnapshotNode
{
    /// <summary>
    /// Both trailing parameters are optional, so a section built without them has default element
    /// formatting and a PageBandReferences whose every band slot is null.
    /// </summary>
    internal SectionSnapshotNode(
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        SectionPageSetup pageSetup,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default,
        PageBandReferences pageBandReferences = default)
        : base(TextDocumentNodeKind.Section, startOffset, length, blockFormatting,
            children, textElementFormatting)
    {
        PageSetup = pageSetup;
        PageBandReferences = pageBandReferences;
    }

    /// <summary>
    /// Section page setup snapshot.
    /// </summary>
    public SectionPageSetup PageSetup { get; }

    /// <summary>
    /// Page-band references carried by this section. Role bands
    /// (<see cref="PageBandRole.Header"/> / <see cref="PageBandRole.Footer"/>) and time-dimension
    /// overrides (<see cref="PageBandRule.FirstPage"/>) live here rather than as synthetic snapshot children.
    /// </summary>
    public PageBandReferences PageBandReferences { get; }
}
