/*
 * Defines the base inline snapshot node and the text run node. InlineSnapshotNode uses a primary
 * constructor that forwards everything except the inline formatting to SnapshotNode and keeps that
 * formatting in InlineFormatting. Its second constructor, like RunSnapshotNode's second one, fills
 * the children with SnapshotNode.EmptyChildren for nodes that have none.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public class InlineSnapshotNode(
    TextDocumentNodeKind kind,
    int startOffset,
    int length,
    InlineFormatting inlineFormatting,
    SnapshotNodeChildren children,
    TextElementFormatting textElementFormatting = default)
    : SnapshotNode(kind, startOffset, length, children, textElementFormatting)
{
    /// <summary>
    /// A childless inline, such as a line break.
    /// </summary>
    internal InlineSnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        TextElementFormatting elementFormatting = default)
        : this(kind, startOffset, length, inlineFormatting, SnapshotNode.EmptyChildren, elementFormatting)
    {
    }

    /// <summary>
    /// Initialised from the primary constructor parameter, so the value is captured once at
    /// construction and cannot change afterwards.
    /// </summary>
    public InlineFormatting InlineFormatting { get; } = inlineFormatting;
}

public sealed class RunSnapshotNode : InlineSnapshotNode
{
    /// <summary>
    /// Fixes the kind to Run. The base node's IsTextRun treats this node as a text run only while
    /// its Length is above zero.
    /// </summary>
    internal RunSnapshotNode(
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default)
        : base(TextDocumentNodeKind.Run, startOffset, length, inlineFormatting, children,
            textElementFormatting)
    {
    }

    /// <summary>
    /// A run has no children.
    /// </summary>
    internal RunSnapshotNode(
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        TextElementFormatting elementFormatting = default)
        : this(startOffset, length, inlineFormatting, SnapshotNode.EmptyChildren, elementFormatting)
    {
    }
}
