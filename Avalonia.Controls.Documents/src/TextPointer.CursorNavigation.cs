/*
 * Moves the caret to the line above or below while keeping a remembered X coordinate.
 * FindLinePosition first looks for a neighbouring line inside the same paragraph node. If there is
 * none, it walks the text-node tree to the neighbouring block, descends to that block's nearest
 * edge line-holding block, and picks its first line, or its last line when moving backward. The
 * result is one of three cases: a found pointer, Boundary when no neighbouring block exists, or
 * None when the view, line or pointer cannot be resolved.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;

internal static class CaretLineNavigator
{
    /// <summary>
    /// Only the caret's left edge is kept; FromX leaves Node null and Index -1, so HasNode is
    /// false.
    /// </summary>
    public static HitPosition GetCaretHit(ITextView textView, TextPointer position)
    {
        var rect = textView.GetRectangleFromTextPosition(
            position,
            position.LogicalDirection);

        return HitPosition.FromX(rect.Left);
    }

    public static NavigationResult FindLinePosition(
        ITextView? textView,
        TextPointer? position,
        LogicalDirection direction,
        in HitPosition hitPosition)
    {
        // This returns None rather than Boundary, so failing to resolve differs from reaching the
        // document edge.
        if (textView is null || position is null)
        {
            return NavigationResult.None;
        }

        var baseLine = textView.GetLineFromPosition(position);

        if (baseLine is null)
        {
            return NavigationResult.None;
        }

        // A line whose element is not a ParagraphNode gets null here, so it always goes through
        // block navigation below.
        var adjacentLine = GetAdjacentLineInNode(textView, baseLine, direction);

        if (adjacentLine is not null)
        {
            var targetPosition = textView.GetPositionAtLineX(adjacentLine, hitPosition.X);

            if (targetPosition is null)
            {
                return NavigationResult.None;
            }

            return NavigationResult.Found(targetPosition);
        }

        // Tree navigation needs a DocumentNode line owner that refers to a text node, and a view
        // that has a document.
        if (baseLine.ContainingElement is not DocumentNode containingNode ||
            containingNode.TextNodeReference is not { } targetReference ||
            textView.TextDocument is not { } document)
        {
            return NavigationResult.None;
        }

        // A null result means the walk found no usable sibling, either because it reached the root
        // or because the adjacent sibling is not a block. Both cases are reported as Boundary.
        var adjacentBlock = FindAdjacentBlock(targetReference, direction);

        if (adjacentBlock is null)
        {
            return NavigationResult.Boundary;
        }

        // Forward enters the first nested block and backward enters the last, so the caret lands
        // next to the block it left.
        var lineBlock = DescendToLineBlock(adjacentBlock, direction);

        if (lineBlock is null)
        {
            return NavigationResult.None;
        }

        var nextPosition = document.CreateStartPointer(lineBlock);

        if (nextPosition is null)
        {
            return NavigationResult.None;
        }

        var nextLine = textView.GetLineFromPosition(nextPosition);

        if (nextLine is null)
        {
            return NavigationResult.None;
        }

        // The start pointer resolves to the block's first line, so moving backward scans forward
        // from there to the block's last line.
        if (direction == LogicalDirection.Backward)
        {
            nextLine = GetLastLineInGroup(textView, nextLine, lineBlock);
        }

        // The same X is reused across the jump, so a vertical move keeps its column.
        var finalPosition = textView.GetPositionAtLineX(nextLine, hitPosition.X);

        if (finalPosition is null)
        {
            return NavigationResult.None;
        }

        return NavigationResult.Found(finalPosition);
    }

    /// <summary>
    /// A neighbouring line is returned only when both lines belong to the same ParagraphNode
    /// instance. Otherwise null hands off to tree navigation.
    /// </summary>
    private static ITextLine? GetAdjacentLineInNode(
        ITextView textView,
        ITextLine baseLine,
        LogicalDirection direction)
    {
        var parent = baseLine.ContainingElement;

        if (parent is not ParagraphNode)
        {
            return null;
        }

        var adjacent = direction == LogicalDirection.Forward
            ? textView.GetNextLine(baseLine)
            : textView.GetPreviousLine(baseLine);

        if (adjacent is null)
        {
            return null;
        }

        if (adjacent.ContainingElement != parent)
        {
            return null;
        }

        return adjacent;
    }

    /// <summary>
    /// Follows GetNextLine while each line's DocumentNode refers to the given text node by
    /// reference. It stops at the first line outside that node or at the end of the view. Example:
    /// lines A, B and C of one paragraph followed by D of another return C.
    /// </summary>
    private static ITextLine GetLastLineInGroup(ITextView textView, ITextLine startingLine, TextNode node)
    {
        var lastLine = startingLine;
        var candidateLine = startingLine;

        while (true)
        {
            var adjacentLine = textView.GetNextLine(candidateLine);

            if (adjacentLine is null)
            {
                break;
            }

            if (adjacentLine.ContainingElement is not DocumentNode containingElement)
            {
                break;
            }

            if (!ReferenceEquals(containingElement.TextNodeReference, node))
            {
                break;
            }

            lastLine = adjacentLine;
            candidateLine = adjacentLine;
        }

        return lastLine;
    }

    /// <summary>
    /// Climbs from the node and checks only the sibling immediately next to it in the given
    /// direction. Levels whose parent is a TableRow are skipped, so moving from a cell continues
    /// with the row's siblings rather than the neighbouring cells. If a level has no sibling in
    /// that direction, the walk climbs; reaching the root returns null.
    /// </summary>
    private static TextNode? FindAdjacentBlock(
        TextNode node,
        LogicalDirection direction)
    {
        var current = node;

        while (true)
        {
            var parent = current.Parent;

            if (parent is null)
            {
                return null;
            }

            if (parent.Kind == TextDocumentNodeKind.TableRow)
            {
                current = parent;
                continue;
            }

            var index = current.GetIndexInParent();
            var siblings = parent.Children;
            var adjacentIndex = direction == LogicalDirection.Forward
                ? index + 1
                : index - 1;

            // A non-block adjacent sibling ends the search with null; it is not skipped over.
            if (adjacentIndex >= 0 && adjacentIndex < siblings.Count)
            {
                var sibling = siblings[adjacentIndex];

                if (RichTextRules.IsBlockKind(sibling.Kind))
                {
                    return sibling;
                }

                return null;
            }

            current = parent;
        }
    }

    /// <summary>
    /// Stops at an inline container, at a block container with no block children, or at a node with
    /// no block child. Otherwise it steps into the edge block child, so the result is never null.
    /// </summary>
    private static TextNode DescendToLineBlock(
        TextNode node,
        LogicalDirection direction)
    {
        var current = node;

        while (true)
        {
            if (RichTextRules.IsInlineContainerKind(current.Kind))
            {
                return current;
            }

            if (RichTextRules.IsBlockContainerKind(current.Kind) && !HasBlockChildren(current))
            {
                return current;
            }

            var next = GetEdgeBlockChild(current, direction);

            if (next is null)
            {
                return current;
            }

            current = next;
        }
    }

    private static bool HasBlockChildren(TextNode node)
    {
        var children = node.Children;

        for (var i = 0; i < children.Count; i++)
        {
            if (RichTextRules.IsBlockKind(children[i].Kind))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans from the front when moving forward and from the back otherwise, skipping children that
    /// are not blocks. Returns null if none of the children is a block.
    /// </summary>
    private static TextNode? GetEdgeBlockChild(TextNode node, LogicalDirection direction)
    {
        IReadOnlyList<TextNode> children = node.Children;

        if (direction == LogicalDirection.Forward)
        {
            for (var i = 0; i < children.Count; i++)
            {
                if (RichTextRules.IsBlockKind(children[i].Kind))
                {
                    return children[i];
                }
            }
        }
        else
        {
            for (var i = children.Count - 1; i >= 0; i--)
            {
                if (RichTextRules.IsBlockKind(children[i].Kind))
                {
                    return children[i];
                }
            }
        }

        return null;
    }
}
