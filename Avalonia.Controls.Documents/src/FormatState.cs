using System;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Snapshot of a single live node together with the text it covers.
/// </summary>
internal sealed class FormatState
{
    internal FormatState(SnapshotNode root, CapturedText span, int startOffset, int length,
        TextDocumentNodeKind kind)
    {
        Node = root ?? throw new ArgumentNullException(nameof(root));
        Span = span;
        StartOffset = startOffset;
        Length = length;
        Kind = kind;
    }

    /// <summary>Captured snapshot of the node.</summary>
    public SnapshotNode Node { get; }

    /// <summary>Text covered by the node; empty when the node has no length.</summary>
    public CapturedText Span { get; }

    /// <summary>Absolute start offset of the node in the document.</summary>
    public int StartOffset { get; }

    /// <summary>Length of the node.</summary>
    public int Length { get; }

    /// <summary>Kind of the captured node.</summary>
    public TextDocumentNodeKind Kind { get; }

    public static FormatState Capture(TextDocument document, TextNode node)
    {
        if (document == null)
            throw new ArgumentNullException(nameof(document));

        if (node == null)
            throw new ArgumentNullException(nameof(node));

        // Offset and length come from the live node and must describe the same text that Span
        // captures below.
        var startOffset = node.AbsoluteOffset;
        var length = node.Span.Length;
        var root = DocumentSnapshot.CaptureSnapshotNode(node);
        // Node is never null, so a failed capture throws instead of producing a partial state.
        if (root == null)
            throw new InvalidOperationException("Failed to capture node snapshot (possibly a UIContainer).");

        // Zero or negative lengths skip the text buffer and leave Span default.
        var span = length <= 0 ? default : document.TextBuffer.GetSegment(startOffset, length);
        return new FormatState(root, span, startOffset, length, node.Kind);
    }
}
