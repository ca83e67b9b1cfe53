/*
 * Computes caret stops for single-step horizontal movement, plus start and end pointers of the
 * block that holds a pointer. Each public method first resolves the pointer to a PointerLocation,
 * meaning the nearest boundary-block ancestor and an offset clamped into it, and returns null if
 * that fails. Inside a block the caret moves one grapheme cluster through GraphemeBoundary. At a
 * block edge it either flips the pointer's logical direction in place or jumps to the neighbouring
 * boundary block found by FindNextLeaf or FindPreviousLeaf. Childless block containers have no
 * interior positions and always jump.
 */
using System;
using Avalonia.Controls.Documents.TextModel;

internal static class TextNavigation
{
    /// <summary>
    /// With forceAdvance, a pointer at a block edge skips the in-place direction flip and moves on
    /// at once.
    /// </summary>
    public static TextPointer? GetAdjacentPointer(
        TextPointer pointer,
        LogicalDirection direction,
        bool forceAdvance = false)
    {
        if (pointer is null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        // Fails when the pointer has no document or no boundary-block ancestor.
        if (!PointerLocation.TryCreate(pointer, out var location))
        {
            return null;
        }

        if (direction == LogicalDirection.Forward)
        {
            return GetForwardNavigationStopPosition(pointer, location, forceAdvance);
        }
        else
        {
            return GetBackwardNavigationStopPosition(pointer, location, forceAdvance);
        }
    }

    public static TextPointer? GetBlockStart(TextPointer pointer)
    {
        if (pointer is null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        if (!PointerLocation.TryCreate(pointer, out var location))
        {
            return null;
        }

        // The Block here is the boundary block from PointerLocation, not necessarily an outer
        // container.
        return location.Document.CreateStartPointer(location.Block);
    }

    public static TextPointer? GetBlockEnd(TextPointer pointer)
    {
        if (pointer is null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        if (!PointerLocation.TryCreate(pointer, out var location))
        {
            return null;
        }

        return location.Document.CreateEndPointer(location.Block);
    }

    private static TextPointer? GetBackwardNavigationStopPosition(
        TextPointer pointer,
        PointerLocation location,
        bool forceAdvance)
    {
        // A childless container has no text positions, so the caret goes straight to the previous
        // leaf.
        if (location.IsChildlessLeaf)
        {
            return ResolveBackwardNavigationStop(location.Document, location.Block);
        }

        // At the block start with Forward direction, and not at the start of the GetBlockAncestor
        // block, the first step only flips the direction to Backward at the same offset. The next
        // step then jumps to the previous leaf.
        if (location.Offset == 0)
        {
            var atBlockLimit = IsAtLogicalBlockBoundary(location, atStart: true);

            if (location.Direction == LogicalDirection.Forward &&
                !atBlockLimit &&
                !forceAdvance)
            {
                return pointer.GetPositionAtOffset(0, LogicalDirection.Backward);
            }

            var position = ResolveBackwardNavigationStop(location.Document, location.Block);

            if (position is not null)
            {
                return position;
            }

            // At the start of the enclosing block with no previous leaf, the direction still
            // flips, so the step is not lost; only a second attempt returns null.
            if (location.Direction == LogicalDirection.Forward &&
                atBlockLimit &&
                !forceAdvance)
            {
                return pointer.GetPositionAtOffset(0, LogicalDirection.Backward);
            }

            return null;
        }

        // The step back is one grapheme cluster and never goes past blockStart. Example: text "ab"
        // followed by a two-unit cluster, caret at local 4, gives 2.
        var blockStart = location.Block.AbsoluteOffset;
        var previousOffset = GraphemeBoundary.GetPreviousGraphemeOffset(
            location.Document,
            location.AbsoluteOffset,
            blockStart);

        // Reaching the block start returns the block's own start pointer instead of a pointer
        // created at that offset.
        if (previousOffset <= blockStart)
        {
            return location.Document.CreateStartPointer(location.Block);
        }

        return location.Document.CreatePointerInNode(
            previousOffset,
            LogicalDirection.Backward,
            location.Block);
    }

    private static TextPointer? GetForwardNavigationStopPosition(
        TextPointer pointer,
        PointerLocation location,
        bool forceAdvance)
    {
        // This mirrors the backward case: a childless container jumps to the start of the next
        // leaf.
        if (location.IsChildlessLeaf)
        {
            return ResolveForwardNavigationStop(location.Document, location.Block);
        }

        var blockLength = location.Block.Span.Length;

        // Offsets beyond the span are clamped by PointerLocation, so this branch handles the block
        // end. An inward-facing Backward pointer first flips to Forward unless it sits at the end
        // of its enclosing block.
        if (location.Offset >= blockLength)
        {
            var atBlockLimit = IsAtLogicalBlockBoundary(location, atStart: false);

            if (location.Direction == LogicalDirection.Backward &&
                !atBlockLimit &&
                !forceAdvance)
            {
                return pointer.GetPositionAtOffset(0, LogicalDirection.Forward);
            }

            var position = ResolveForwardNavigationStop(location.Document, location.Block);

            if (position is not null)
            {
                return position;
            }

            if (location.Direction == LogicalDirection.Backward &&
                atBlockLimit &&
                !forceAdvance)
            {
                return pointer.GetPositionAtOffset(0, LogicalDirection.Forward);
            }

            return null;
        }

        // Example: a block at absolute 10 with span 5 ends at 15. A caret at 13 with a one-unit
        // cluster gives a pointer at 14; from 14 the result is 15, which is at least blockEnd, so
        // CreateEndPointer is used.
        var blockEnd = location.Block.AbsoluteEndOffset;
        var nextOffset = GraphemeBoundary.GetNextGraphemeOffset(
            location.Document,
            location.AbsoluteOffset,
            blockEnd);

        if (nextOffset >= blockEnd)
        {
            return location.Document.CreateEndPointer(location.Block);
        }

        return location.Document.CreatePointerInNode(
            nextOffset,
            LogicalDirection.Forward,
            location.Block);
    }

    /// <summary>
    /// Compares the absolute offset with the start or end of the GetBlockAncestor block. A missing
    /// or root ancestor never counts as a boundary.
    /// </summary>
    private static bool IsAtLogicalBlockBoundary(PointerLocation location, bool atStart)
    {
        var currentBlock = TextDocument.GetBlockAncestor(location.Block);

        if (currentBlock is null || currentBlock.Kind.IsRoot)
        {
            return false;
        }

        var boundaryOffset = atStart
            ? currentBlock.AbsoluteOffset
            : currentBlock.AbsoluteEndOffset;

        return location.AbsoluteOffset == boundaryOffset;
    }

    /// <summary>
    /// An empty previous leaf yields its start pointer and a non-empty one its end pointer, so the
    /// caret lands after that leaf's content.
    /// </summary>
    private static TextPointer? ResolveBackwardNavigationStop(
        TextDocument document,
        TextNode node)
    {
        var previousLeaf = FindPreviousLeaf(node);

        if (previousLeaf is null)
        {
            return null;
        }

        if (previousLeaf.Span.Length == 0)
        {
            return document.CreateStartPointer(previousLeaf);
        }
        else
        {
            return document.CreateEndPointer(previousLeaf);
        }
    }

    private static TextPointer? ResolveForwardNavigationStop(
        TextDocument document,
        TextNode node)
    {
        var nextLeaf = FindNextLeaf(node);

        return nextLeaf is not null
            ? document.CreateStartPointer(nextLeaf)
            : null;
    }

    /// <summary>
    /// Climbs the ancestors and searches each later sibling depth-first for its first boundary
    /// block. Returns null when nothing follows before the root.
    /// </summary>
    internal static TextNode? FindNextLeaf(TextNode node)
    {
        var current = node;

        while (current.Parent is not null)
        {
            var index = current.GetIndexInParent();
            var parent = current.Parent;

            for (var i = index + 1; i < parent.Children.Count; i++)
            {
                var sibling = parent.Children[i];
                var candidate = FindFirstLeafBlock(sibling);

                if (candidate is not null)
                {
                    return candidate;
                }
            }

            current = parent;
        }

        return null;
    }

    /// <summary>
    /// This mirrors FindNextLeaf, searching earlier siblings from the nearest outward and taking
    /// each sibling's last boundary block.
    /// </summary>
    internal static TextNode? FindPreviousLeaf(TextNode node)
    {
        var current = node;

        while (current.Parent is not null)
        {
            var index = current.GetIndexInParent();
            var parent = current.Parent;

            for (var i = index - 1; i >= 0; i--)
            {
                var sibling = parent.Children[i];
                var candidate = FindLastLeafBlock(sibling);

                if (candidate is not null)
                {
                    return candidate;
                }
            }

            current = parent;
        }

        return null;
    }

    /// <summary>
    /// Pre-order search: a node that is itself a boundary block is returned without looking at its
    /// children. Recursion depth equals the subtree depth.
    /// </summary>
    private static TextNode? FindFirstLeafBlock(TextNode node)
    {
        if (PointerLocation.IsBoundaryBlock(node))
        {
            return node;
        }

        var children = node.Children;

        for (var i = 0; i < children.Count; i++)
        {
            var candidate = FindFirstLeafBlock(children[i]);

            if (candidate is not null)
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>
    /// Same as FindFirstLeafBlock, but children are visited from last to first.
    /// </summary>
    private static TextNode? FindLastLeafBlock(TextNode node)
    {
        if (PointerLocation.IsBoundaryBlock(node))
        {
            return node;
        }

        var children = node.Children;

        for (var i = children.Count - 1; i >= 0; i--)
        {
            var candidate = FindLastLeafBlock(children[i]);

            if (candidate is not null)
            {
                return candidate;
            }
        }

        return null;
    }
}
