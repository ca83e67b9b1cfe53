/*
 * Lets each kind of document node supply its own element factory, its snapshot capture from an
 * element and its text range, and the reapplying of snapshot formatting, with an optional hook for
 * building a document node.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Creates elements and snapshots for one kind of document node.
/// </summary>
public interface INodeKindHandler
{
    RichTextElement CreateElement(TextDocumentNodeKind kind);

    SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        RichTextElement element,
        SnapshotNode deferredSnapshot,
        SnapshotNodeChildren children);

    void ApplyFormatting(RichTextElement element, SnapshotNode snapshotNode);

    /// <summary>
    /// Returns null unless an implementation supplies its own.
    /// </summary>
    public DocumentNode? CreateDocumentNode(RichTextElement element) => null;
}
