using System;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Readonly navigational location derived from a text pointer position.
/// </summary>
internal readonly struct PointerLocation
{
    public PointerLocation(
        TextDocument document,
        TextNode block,
        int offset,
        LogicalDirection direction)
    {
        Document = document ?? throw new ArgumentNullException(nameof(document));
        Block = block ?? throw new ArgumentNullException(nameof(block));
        Offset = offset;
        Direction = direction;
    }

    /// <summary>
    /// Gets the text document the location belongs to.
    /// </summary>
    public TextDocument Document { get; }

    /// <summary>
    /// Gets the document-tree block that contains this location.
    /// </summary>
    public TextNode Block { get; }

    /// <summary>
    /// Gets the text pointer offset local to <see cref="Block"/>.
    /// </summary>
    public int Offset { get; }

    /// <summary>
    /// Gets the logical direction of the text pointer.
    /// </summary>
    public LogicalDirection Direction { get; }

    /// <summary>
    /// Gets a boolean value indicating whether this location is at the start of <see cref="Block"/>.
    /// </summary>
    public bool IsBlockStart => Offset == 0;

    /// <summary>
    /// Gets a boolean value indicating whether this location is at the end of <see cref="Block"/>.
    /// </summary>
    public bool IsBlockEnd => Offset == Block.Span.Length;

    /// <summary>
    /// Gets a boolean value indicating whether <see cref="Block"/> has no content.
    /// </summary>
    public bool IsBlockEmpty => Block.Span.Length == 0;

    /// <summary>
    /// Gets a boolean value indicating whether <see cref="Block"/> represents an empty
    /// block that holds inline content.
    /// </summary>
    public bool IsStandalone =>
        Block.Span.Length == 0 &&
        RichTextRules.IsBlockKind(Block.Kind) &&
        RichTextRules.IsInlineContainerKind(Block.Kind);

    /// <summary>
    /// Gets a boolean value indicating whether <see cref="Block"/> represents a block container
    /// that contains no child nodes.
    /// </summary>
    public bool IsChildlessLeaf =>
        RichTextRules.IsBlockContainerKind(Block.Kind) &&
        Block.Children.Count == 0 &&
        !Block.Kind.IsRoot;

    /// <summary>
    /// Gets the absolute text pointer offset.
    /// </summary>
    public int AbsoluteOffset => Block.AbsoluteOffset + Offset;

    public static bool TryCreate(
        TextPointer pointer,
        out PointerLocation location)
    {
        if (pointer is null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        var document = pointer.TextDocument;

        if (document is null)
        {
            location = default;
            return false;
        }

        // The pointer is resolved to its nearest boundary ancestor, which may be the pointer's own
        // node.
        var block = FindBoundaryAncestor(pointer.Node);
        if (block is null)
        {
            location = default;
            return false;
        }

        // The local offset is clamped into the block's range, so a pointer beyond the block maps
        // onto its start or end.
        var offset = pointer.Offset - block.AbsoluteOffset;

        if (offset < 0)
        {
            offset = 0;
        }
        else if (offset > block.Span.Length)
        {
            offset = block.Span.Length;
        }

        location = new PointerLocation(
            document,
            block,
            offset,
            pointer.LogicalDirection);
        return true;
    }

    internal static TextNode? FindBoundaryAncestor(TextNode node)
    {
        for (var current = node; current is not null; current = current.Parent)
        {
            if (IsBoundaryBlock(current))
            {
                return current;
            }
        }

        return null;
    }

    /// <summary>
    /// Boundary blocks are blocks that hold inline content, plus non-root block containers without
    /// children; these are the caret's stopping units.
    /// </summary>
    internal static bool IsBoundaryBlock(TextNode node)
    {
        var kind = node.Kind;

        if (RichTextRules.IsBlockKind(kind) && RichTextRules.IsInlineContainerKind(kind))
        {
            return true;
        }

        return RichTextRules.IsBlockContainerKind(kind) &&
            !kind.IsRoot &&
            node.Children.Count == 0;
    }
}
