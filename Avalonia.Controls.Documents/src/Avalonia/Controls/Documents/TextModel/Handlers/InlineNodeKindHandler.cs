using System;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.TextModel.Handlers;

/// <summary>
/// Abstract base class for all inline node kind handlers.
/// INLINE HANDLER - Base class for inline nodes (Run, Span, LineBreak, Image, etc).
/// </summary>
public abstract class InlineNodeKindHandler : INodeKindHandler
{
    /// <summary>
    /// Creates a RichTextElement for this inline node kind.
    /// </summary>
    public abstract RichTextElement CreateElement(TextDocumentNodeKind kind);

    /// <summary>
    /// Creates a DocumentNode for this inline node kind. Override to support this node kind directly
    /// in DocumentPosition. If not overridden, returns null.
    /// </summary>
    public virtual DocumentNode? CreateDocumentNode(RichTextElement element)
    {
        return null;
    }

    /// <summary>
    /// Captures a snapshot of this inline node.
    /// </summary>
    public virtual SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot,
        SnapshotNodeChildren children)
    {
        // Extract retained formatting state from current element or fallback
        var textElementFormatting = default(TextElementFormatting);
        var inlineFormatting = InlineFormatting.Default;

        if (deferredSnapshot is not null)
        {
            textElementFormatting = deferredSnapshot.TextElementFormatting;
            if (deferredSnapshot is InlineSnapshotNode inlineSnapshot)
            {
                inlineFormatting = inlineSnapshot.InlineFormatting;
            }
        }

        // Capture from live element if available
        if (element is not null)
        {
            textElementFormatting = DocumentSnapshot.CaptureTextElementFormatting(element);
            inlineFormatting = DocumentSnapshot.CaptureInlineFormatting(element);
        }

        // Call the protected virtual method to create the appropriate snapshot
        var snapshotNode = CreateInlineSnapshot(kind, startOffset, length, inlineFormatting, children, textElementFormatting, element, deferredSnapshot);

        // Write-back stashed metadata and custom data from deferred snapshot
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

    /// <summary>
    /// Applies formatting from a snapshot to an element. Override to customize formatting application.
    /// </summary>
    public virtual void ApplyFormatting(RichTextElement element, SnapshotNode snapshotNode)
    {
        // Apply TextElementFormatting (Background, Foreground, FontFamily, etc.)
        FormattingApplier.ApplyTextElementFormatting(element, snapshotNode.TextElementFormatting);

        // Apply inline-specific formatting (Bold, Italic, Role)
        if (snapshotNode is InlineSnapshotNode inlineNode && element is RichInline inline)
        {
            FormattingApplier.ApplyInlineFormatting(inline, inlineNode.InlineFormatting);
        }
    }

    /// <summary>
    /// Protected virtual method to create the appropriate snapshot. Override to store type-specific data.
    /// </summary>
    protected virtual SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot)
    {
        return new InlineSnapshotNode(kind, startOffset, length, inlineFormatting, children, textElementFormatting);
    }
}
