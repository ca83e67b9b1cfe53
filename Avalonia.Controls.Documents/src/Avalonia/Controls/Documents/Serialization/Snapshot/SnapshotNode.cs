using System.Collections;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// Base of every snapshot node. Kind, offsets, children and formatting are fixed at construction;
/// only FormatMetadata and CustomData can be set afterwards.
/// </summary>
public abstract class SnapshotNode
{
    internal static readonly SnapshotNodeChildren EmptyChildren = SnapshotNodeChildren.Empty;

    protected SnapshotNode(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting = default)
    {
        Kind = kind;
        StartOffset = startOffset;
        Length = length;
        Children = children;
        TextElementFormatting = textElementFormatting;
    }

    public TextDocumentNodeKind Kind { get; }

    /// <summary>
    /// Opaque per-node format metadata used by format handlers
    /// to carry format-specific information.
    /// </summary>
    /// <remarks>
    /// The payload is intentionally untyped; each format handler owns its own attached type.
    /// Defaults to null when no handler has attached anything to this node.
    /// </remarks>
    public object? FormatMetadata { get; set; }

    /// <summary>
    /// Returns <see cref="FormatMetadata"/> cast to <typeparamref name="T"/>, or null
    /// when the slot is empty or holds a different type. Convenience for format handlers
    /// that read their own typed metadata back.
    /// </summary>
    public T? GetFormatMetadata<T>() where T : class
        => FormatMetadata as T;

    /// <summary>
    /// Attaches per-node format metadata to this snapshot node.
    /// </summary>
    public void SetFormatMetadata<T>(T? metadata) where T : class
        => FormatMetadata = metadata;

    /// <summary>
    /// Opaque per-node data slot for format handlers, midpipeline stages, and chained serializers.
    /// Readers cast to their own type: <c>if (node.CustomData is MyType v)</c>.
    /// </summary>
    public object? CustomData { get; set; }

    public int StartOffset { get; }
    public int Length { get; }
    /// <summary>
    /// The end is exclusive: a node starting at 10 with length 5 ends at 15.
    /// </summary>
    public int EndOffset => this.StartOffset + this.Length;

    /// <summary>
    /// Depends only on the child count, so a run that covers text but has no children is a leaf.
    /// </summary>
    public bool IsLeaf => this.Children.Count == 0;
    public bool IsBlock => this is BlockSnapshotNode;
    public bool IsInline => this is InlineSnapshotNode;
    /// <summary>
    /// A zero-length run does not count as a text run.
    /// </summary>
    public bool IsTextRun => this is RunSnapshotNode textRunNode && textRunNode.Length > 0;

    public SnapshotNodeChildren Children { get; }

    public TextElementFormatting TextElementFormatting { get; }

    /// <summary>
    /// Pre-order, depth-first: the node itself comes first, then each child's subtree in order.
    /// Each level adds a nested iterator, so deep trees cost more per item.
    /// </summary>
    public IEnumerable<SnapshotNode> EnumerateDescendants()
    {
        yield return this;

        foreach (var child in this.Children)
            foreach (var descendant in child.EnumerateDescendants())
                yield return descendant;
    }

    /// <summary>
    /// Only direct children are tested; deeper descendants are never visited.
    /// </summary>
    public IEnumerable<SnapshotNode> ChildrenOfKind(TextDocumentNodeKind kind)
    {
        foreach (var child in this.Children)
        {
            if (child.Kind == kind)
                yield return child;
        }
    }
}
