/*
 * Snapshot node for a page-number field. It takes its kind from the caller and adds only a
 * PageNumberFieldKind; the offsets, children and element formatting go to SnapshotNode.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class PageNumberFieldSnapshotNode : SnapshotNode
{
    internal PageNumberFieldSnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        SnapshotNodeChildren children,
        PageNumberFieldKind fieldKind,
        TextElementFormatting textElementFormatting = default)
        : base(kind, startOffset, length, children, textElementFormatting)
    {
        FieldKind = fieldKind;
    }

    public PageNumberFieldKind FieldKind { get; }
}
