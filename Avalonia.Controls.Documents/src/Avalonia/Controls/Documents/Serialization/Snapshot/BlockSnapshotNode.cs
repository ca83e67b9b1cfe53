/*
 * A snapshot node for block-level content, such as paragraphs, that adds a BlockFormatting to the
 * kind, offset range, children and text formatting that the base SnapshotNode already holds.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public class BlockSnapshotNode : SnapshotNode
{
    public BlockFormatting BlockFormatting { get; }

    /// <summary>
    /// Text formatting is optional and defaults to an empty value, and every argument except the
    /// block formatting goes to the base constructor.
    /// </summary>
    public BlockSnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default) : base(
            kind,
            startOffset,
            length,
            children,
            textElementFormatting)
    {
        BlockFormatting = blockFormatting;
    }
}
