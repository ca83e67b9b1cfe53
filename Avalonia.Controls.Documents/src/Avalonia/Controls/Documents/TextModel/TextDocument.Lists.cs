/*
 * Rearranges and queries the document's node tree. It wraps paragraphs into lists, unwraps them,
 * and indents or outdents list items. It resolves offsets to leaf and block nodes, deletes ranges
 * or whole nodes, and sets properties on empty blocks. Structural edits run inside a BeginChange
 * scope, detach nodes with DetachNodeForMove, reinsert them with InsertNodeAt, then materialize
 * new list nodes and resync the logical tree. Offset lookups descend from the root or a scope,
 * turning the absolute offset into one relative to each child in turn. NormalizePosition may then
 * move the result to a neighbouring leaf in the same block. Range deletion trims overlapping
 * children, shrinks every ancestor's length, and removes a scope that ends up empty.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel;

public sealed partial class TextDocument
{
    /// <summary>
    /// Wraps a sequence of paragraph nodes into a single <see cref="TextDocumentNodeKind.List"/> node.
    /// </summary>
    /// <param name="paragraphNodes">The paragraph nodes to wrap</param>
    /// <param name="markerStyle">The list marker style</param>
    /// <returns>Text pointer at the start of the first paragraph</returns>
    internal TextPointer WrapParagraphsInList(TextNode[] paragraphNodes,
        TextMarkerStyle markerStyle)
    {
        // Validation throws before any change scope is opened, so bad input leaves the tree
        // untouched.
        if (paragraphNodes == null || paragraphNodes.Length == 0)
        {
            throw new ArgumentException("At least one paragraph node is required.", nameof(paragraphNodes));
        }

        // The parent, the insertion index and the absolute offset are read from the first
        // paragraph before the detach loop below changes the tree.
        var firstNode = paragraphNodes[0];
        var parent = firstNode.Parent ?? throw new InvalidOperationException("Paragraph must have a parent.");
        var insertionIndex = firstNode.GetIndexInParent();
        var structuralOffset = firstNode.AbsoluteOffset;

        // Index 0 defines the parent, so the check starts at 1; a mismatch throws before
        // BeginChange.
        for (int i = 1; i < paragraphNodes.Length; i++)
        {
            if (paragraphNodes[i].Parent != parent)
            {
                throw new InvalidOperationException("All paragraph nodes must share the same parent.");
            }
        }

        using (BeginChange())
        {
            // Detach the paragraph nodes from the tree so they can be reinserted under the new list node.
            var detachedNodes = new TextNode[paragraphNodes.Length];
            // Walking backward removes later siblings first, so each removal leaves the positions
            // of the nodes still to be detached unchanged. Results are stored at index i, so
            // detachedNodes stays in document order.
            for (int i = paragraphNodes.Length - 1; i >= 0; i--)
            {
                detachedNodes[i] = DetachNodeForMove(paragraphNodes[i]);
            }

            // The list starts with an empty span and a pending snapshot that carries the requested
            // marker style, default block formatting and no children; its real length is set once
            // the items are built.
            var list = new TextNode(TextDocumentNodeKind.List, new TextSpan(0, 0));
            list.SetPendingSnapshot(new ListSnapshotNode(0, 0, BlockFormatting.Default,
                new ListFormatting { MarkerStyle = markerStyle },
                SnapshotNode.EmptyChildren, default(TextElementFormatting)), null);
            // currentOffset makes each item start where the previous one ended, relative to the
            // list. Example: paragraphs of length 5 and 3 give items (0,5) and (5,3), and the list
            // length becomes 8.
            int currentOffset = 0;
            for (int i = 0; i < detachedNodes.Length; i++)
            {
                var paragraph = detachedNodes[i];
                var docLength = paragraph.Span.Length;

                var listItem = new TextNode(TextDocumentNodeKind.ListItem,
                    new TextSpan(currentOffset, docLength));
                // The paragraph is the only child of its item, so its span is rebased to start at
                // 0 inside the item.
                paragraph.SetSpan(new TextSpan(0, docLength));
                listItem.AppendChild(paragraph);

                list.AppendChild(listItem);
                currentOffset += docLength;
            }

            // Ensure the length of the list is correct
            list.SetSpan(new TextSpan(0, currentOffset));

            // The list takes the first paragraph's former slot and offset. It is materialized only
            // after insertion, and before its items, and the logical tree is then synced starting
            // from the list.
            InsertNodeAt(parent, insertionIndex, list, structuralOffset);
            list.Materialize();
            // Now materialize the list items
            foreach (var item in list.Children)
            {
                item.Materialize();
            }
            SyncLogicalTree(list);

            // The caret lands at the start of the first wrapped paragraph.
            return CreateStartPointer(detachedNodes[0]);
        }
    }

    /// <summary>
    /// Unwraps a <see cref="TextDocumentNodeKind.List"/> node,
    /// replacing it with its paragraph content.
    /// </summary>
    /// <param name="listNode">Existing list node</param>
    internal TextPointer UnwrapList(TextNode listNode)
    {
        // As in WrapParagraphsInList, all checks happen before the change scope is opened.
        if (listNode == null)
        {
            throw new ArgumentNullException("listNode");
        }

        if (listNode.Kind != TextDocumentNodeKind.List)
        {
            throw new ArgumentException("Node must be a List.", nameof(listNode));
        }

        var parent = listNode.Parent ?? throw new InvalidOperationException("List must have a parent.");
        var listIndex = listNode.GetIndexInParent();
        // The list's offset is captured before removal because it is where the first paragraph is
        // reinserted.
        var listStructuralOffset = listNode.AbsoluteOffset;

        using (BeginChange())
        {
            // First pass: collect paragraph nodes that live inside list items.
            var listItemParagraphs = new List<TextNode>();
            // Only direct children of each item that RichTextRules.IsBlockNode accepts are kept.
            // Any other child of an item stays in the list and is removed with it below.
            for (int i = 0; i < listNode.Children.Count; i++)
            {
                var listItemChild = listNode.Children[i];
                for (int j = 0; j < listItemChild.Children.Count; j++)
                {
                    var potentialParagraph = listItemChild.Children[j];
                    if (RichTextRules.IsBlockNode(potentialParagraph))
                    {
                        listItemParagraphs.Add(potentialParagraph);
                    }
                }
            }

            var removedParagraphs = new TextNode[listItemParagraphs.Count];
            // Paragraphs are detached backward, as in WrapParagraphsInList, so pending indexes
            // stay valid and removedParagraphs stays in document order.
            for (int i = listItemParagraphs.Count - 1; i >= 0; i--)
            {
                removedParagraphs[i] = DetachNodeForMove(listItemParagraphs[i]);
            }

            // At this point the list holds only its item nodes and any children that were not
            // collected, and all of them are removed together.
            RemoveNodeWithChildren(listNode, false, false);

            var docOffset = listStructuralOffset;

            // Now reinsert them in order where the original list node was,
            // starting at the original list node's offset.
            // Each subsequent node is inserted after the length of the previous one.
            for (int i = 0; i < removedParagraphs.Length; i++)
            {
                var paragraph = removedParagraphs[i];
                InsertNodeAt(parent, listIndex + i, paragraph, docOffset);
                docOffset += paragraph.Length;
            }

            // If no block children were found, the list is simply gone, and the caret falls back
            // to the list's old offset, facing forward.
            if (removedParagraphs.Length > 0)
            {
                return CreateStartPointer(removedParagraphs[0]);
            }

            return CreatePointer(listStructuralOffset, LogicalDirection.Forward);
        }
    }

    /// <summary>
    /// Moves a list item into a nested list under the preceding list item.
    /// </summary>
    /// <param name="listItemNode">The list item</param>
    internal TextPointer IndentListItem(TextNode listItemNode)
    {
        // Any input that is not a list item directly inside a list returns null instead of
        // throwing, and the tree is left unchanged.
        if (listItemNode == null || listItemNode.Kind != TextDocumentNodeKind.ListItem)
        {
            return null;
        }

        var listNode = listItemNode.Parent;
        if (listNode == null || listNode.Kind != TextDocumentNodeKind.List)
        {
            return null;
        }

        var itemIndex = listItemNode.GetIndexInParent();
        // The first item has no preceding sibling to nest under, so it cannot be indented.
        if (itemIndex == 0)
        {
            return null;
        }

        var previousItem = listNode.Children[itemIndex - 1];
        if (previousItem.Kind != TextDocumentNodeKind.ListItem)
        {
            return null;
        }

        // The item's length is read before the tree changes; it sizes the new nested list created
        // below.
        int itemLength = listItemNode.Span.Length;

        // Capture marker style before we start mutating the tree.
        var markerStyle = TextMarkerStyle.Disc;
        var ownerMarkerStyle = (listNode.Owner as List)?.MarkerStyle;
        if (ownerMarkerStyle.HasValue)
        {
            markerStyle = ownerMarkerStyle.Value;
        }
        else if (listNode.GetPendingSnapshot() is ListSnapshotNode listSnapshot
            && listSnapshot.ListFormatting.MarkerStyle.HasValue)
        {
            markerStyle = listSnapshot.ListFormatting.MarkerStyle.Value;
        }

        // If the previous item already ends with a nested list, the moved item is appended to that
        // list instead of a second one being created. Example: A holding [A1] followed by B gives
        // A holding [A1, B].
        TextNode existingList = null;
        if (previousItem.Children.Count > 0)
        {
            var lastItemChild = previousItem.Children[previousItem.Children.Count - 1];
            if (lastItemChild.Kind == TextDocumentNodeKind.List)
            {
                existingList = lastItemChild;
            }
        }

        // Track the first child inside the moved list item so we can return a pointer to it afterwards.
        TextNode firstParagraph = listItemNode.Children.Count > 0 ? listItemNode.Children[0] : null;

        using (BeginChange())
        {
            DetachNodeForMove(listItemNode);

            if (existingList != null)
            {
                InsertNodeAt(existingList, existingList.Children.Count, listItemNode, 0);
            }
            else
            {
                // A new nested list with the copied marker style is built around the item and
                // appended as the last child of the previous item. The list's length equals the
                // item's length, and the item is rebased to offset 0.
                var newList = new TextNode(TextDocumentNodeKind.List, new TextSpan(0, 0));
                newList.SetPendingSnapshot(
                    new ListSnapshotNode(0, 0, BlockFormatting.Default,
                        new ListFormatting { MarkerStyle = markerStyle },
                        SnapshotNode.EmptyChildren, default(TextElementFormatting)), null);

                listItemNode.SetSpan(new TextSpan(0, itemLength));
                newList.AppendChild(listItemNode);
                newList.SetSpan(new TextSpan(0, itemLength));

                InsertNodeAt(previousItem, previousItem.Children.Count, newList, 0);
                newList.Materialize();
            }

            // Both sides are refreshed: the logical tree of the item that gained the list, and the
            // child-change notification of the list that lost the item.
            SyncLogicalTree(previousItem);
            OnChildrenChanged(listNode);

            if (firstParagraph != null)
            {
                return CreateStartPointer(firstParagraph);
            }
            return CreateStartPointer(listItemNode);
        }
    }

    /// <summary>
    /// Moves a nested list item out to the enclosing list, after its parent list item.
    /// Following items of the nested list are moved into a new list under the moved item.
    /// </summary>
    /// <param name="listItemNode">The list item</param>
    internal TextPointer OutdentListItem(TextNode listItemNode)
    {
        // The item must sit in a chain of list item, list, list item, list, meaning it is nested
        // one level down; anything else returns null with no change.
        if (listItemNode == null || listItemNode.Kind != TextDocumentNodeKind.ListItem)
        {
            return null;
        }

        var listNode = listItemNode.Parent;
        if (listNode == null || listNode.Kind != TextDocumentNodeKind.List)
        {
            return null;
        }

        var parentItem = listNode.Parent;
        if (parentItem == null || parentItem.Kind != TextDocumentNodeKind.ListItem)
        {
            return null;
        }

        var outerList = parentItem.Parent;
        if (outerList == null || outerList.Kind != TextDocumentNodeKind.List)
        {
            return null;
        }

        // The indexes and the item count are read before any node is detached.
        int parentItemIndex = parentItem.GetIndexInParent();
        int itemIndex = listItemNode.GetIndexInParent();
        int itemCount = listNode.Children.Count;

        // The inner list's marker style is reused for the new list that will hold the item's
        // following siblings.
        var markerStyle = TextMarkerStyle.Disc;
        var ownerMarkerStyle = (listNode.Owner as List)?.MarkerStyle;
        if (ownerMarkerStyle.HasValue)
        {
            markerStyle = ownerMarkerStyle.Value;
        }
        else if (listNode.GetPendingSnapshot() is ListSnapshotNode listSnapshot
            && listSnapshot.ListFormatting.MarkerStyle.HasValue)
        {
            markerStyle = listSnapshot.ListFormatting.MarkerStyle.Value;
        }

        TextNode firstParagraph = listItemNode.Children.Count > 0 ? listItemNode.Children[0] : null;

        using (BeginChange())
        {
            TextNode[] followingItems = null;
            // Example: inner list [a, b, c, d], outdenting b (index 1, count 4) gives
            // followingCount 2, and c and d are detached backward into followingItems[0] and [1].
            if (itemIndex < itemCount - 1)
            {
                int followingCount = itemCount - itemIndex - 1;
                followingItems = new TextNode[followingCount];
                for (int i = followingCount - 1; i >= 0; i--)
                {
                    var followingItem = listNode.Children[itemIndex + 1 + i];
                    followingItems[i] = DetachNodeForMove(followingItem);
                }
            }

            // The item itself is detached after its followers, so its index was still correct
            // while they were removed.
            DetachNodeForMove(listItemNode);

            // The followers move into a new list appended as the item's last child. They keep
            // their order and stay after the item in reading order, one level deeper than it.
            if (followingItems != null && followingItems.Length != 0)
            {
                var nestedList = new TextNode(TextDocumentNodeKind.List, new TextSpan(0, 0));
                nestedList.SetPendingSnapshot(
                    new ListSnapshotNode(0, 0, BlockFormatting.Default,
                        new ListFormatting { MarkerStyle = markerStyle },
                        SnapshotNode.EmptyChildren, default(TextElementFormatting)), null);
                InsertNodeAt(listItemNode, listItemNode.Children.Count, nestedList, 0);
                for (int i = 0; i < followingItems.Length; i++)
                {
                    InsertNodeAt(nestedList, nestedList.Children.Count, followingItems[i], 0);
                }
            }

            // The item goes directly after its former parent item in the outer list.
            InsertNodeAt(outerList, parentItemIndex + 1, listItemNode, 0);

            // The inner list becomes empty only when the outdented item was its first item.
            // Example: outdenting a from [a, b, c] moves b and c under a and leaves the inner list
            // childless, so it and any removable empty ancestors are pruned.
            if (listNode.Children.Count == 0)
            {
                PruneEmptyAncestors(listNode);
            }

            // A trailing list with no owner object, such as the one created above, is materialized
            // along with its items so that the logical tree sync below has elements to attach.
            if (listItemNode.Children.Count > 0)
            {
                var lastChild = listItemNode.Children[listItemNode.Children.Count - 1];
                if (lastChild.Kind == TextDocumentNodeKind.List && lastChild.Owner == null)
                {
                    lastChild.Materialize();
                    foreach (var item in lastChild.Children)
                    {
                        item.Materialize();
                    }
                }
            }

            SyncLogicalTree(listItemNode);
            // Pruning may have removed parentItem from the tree, so it is notified only if it
            // still has a parent.
            if (parentItem.Parent != null)
            {
                OnChildrenChanged(parentItem);
            }

            if (firstParagraph != null)
            {
                return CreateStartPointer(firstParagraph);
            }
            return CreateStartPointer(listItemNode);
        }
    }

    /// <summary>
    /// Returns the leaf node containing the specified offset.
    /// </summary>
    internal TextNode FindNodeAtOffset(int offset)
    {
        // nodeOffset is the absolute start of the current node, built up from each child's
        // RelativeStart. Example: a child at relative 10 holding a grandchild at relative 3, with
        // target 15, gives relative offset 15 in the root and 5 in the child.
        var node = RootNode;
        int nodeOffset = node.Span.RelativeStart;

        while (node.Children.Count > 0)
        {
            int relativeOffset = offset - nodeOffset;
            // If FindChildAt returns null, the binary search always yields a child, because the
            // loop only runs while the node has children.
            var child = node.FindChildAt(relativeOffset, false);
            if (child == null)
                child = FindChildAtOffset(node, relativeOffset);

            nodeOffset += child.Span.RelativeStart;
            node = child;
        }

        return node;
    }

    /// <summary>
    /// The binary search relies on children being ordered by RelativeStart. When it ends, lo is the
    /// number of children starting at or before offset, so lo - 1 is the last of them.
    /// </summary>
    private static TextNode FindChildAtOffset(TextNode node, int offset)
    {
        var children = node.Children;
        int count = children.Count;
        int lo = 0;
        int hi = count - 1;

        while (lo <= hi)
        {
            int mid = lo + ((hi - lo) >> 1);
            if (children[mid].Span.RelativeStart <= offset)
                lo = mid + 1;
            else
                hi = mid - 1;
        }

        // Example: children starting at 0, 5 and 9 with offset 7 end with lo = 2, so the child at
        // 5 is returned. An offset before every child returns the first child.
        if (lo > 0)
        {
            return children[lo - 1];
        }
        else
        {
            return children[0];
        }
    }

    /// <summary>
    /// Finds the most logical text node to hold content at the specified offset, given the requested insertion direction.
    /// </summary>
    internal TextNode ResolvePosition(int offset, LogicalDirection direction)
    {
        // At the document edges the answer is immediate: forward at 0 gives the first leaf, and
        // backward at Length gives the last leaf.
        if (RootNode.Children.Count > 0)
        {
            if (direction == LogicalDirection.Forward && offset == 0)
            {
                return GetFirstLeaf(RootNode);
            }
            if (direction == LogicalDirection.Backward && offset == Length)
            {
                return GetLastLeaf(RootNode);
            }
        }

        // Backward lookups after offset 0 ask FindChildAt to avoid false positives, except inside
        // table-structure nodes, where the flag is passed as false.
        bool avoidFalsePositive = direction == LogicalDirection.Backward && offset > 0;
        var node = RootNode;
        int nodeStart = node.Span.RelativeStart;
        while (node.Children.Count > 0)
        {
            int nodeOffset = offset - nodeStart;
            bool avoidFalsePositiveInsideThisElement = avoidFalsePositive && !RichTextRules.IsTableStructureKind(node.Kind);
            var child = node.FindChildAt(nodeOffset, avoidFalsePositiveInsideThisElement);
            if (child == null)
                child = FindChildAtOffset(node, nodeOffset);
            nodeStart += child.Span.RelativeStart;
            node = child;
        }

        // The descent always ends on a leaf, which NormalizePosition may then move to a neighbour
        // in the same block.
        return NormalizePosition(node, offset, direction);
    }

    private static TextNode NormalizePosition(TextNode node, int offset, LogicalDirection direction)
    {
        // A backward position at a leaf's exact start binds to the previous leaf when it is in the
        // same block. Example: with runs [0,4) and [4,9), offset 4 backward returns the first run.
        if (direction == LogicalDirection.Backward && offset > 0 && offset == node.AbsoluteOffset)
        {
            var previous = GetPreviousLeaf(node);
            if (previous != null && AreInSameBlock(node, previous))
            {
                return previous;
            }
        }
        else if (direction == LogicalDirection.Forward && offset >= node.AbsoluteEndOffset)
        {
            // Forward moves to the next leaf only from a non-empty leaf, so an empty leaf at its
            // own offset keeps the caret. Neither direction ever crosses into another block.
            if (node.Span.Length > 0)
            {
                var next = GetNextLeaf(node);
                if (next != null && AreInSameBlock(node, next))
                {
                    return next;
                }
            }
        }

        return node;
    }

    /// <summary>
    /// Two nodes with no block container ancestor both yield null and therefore count as being in
    /// the same block.
    /// </summary>
    internal static bool AreInSameBlock(TextNode a, TextNode b)
    {
        return GetBlockAncestor(a) == GetBlockAncestor(b);
    }

    /// <summary>
    /// Ascends the parent chain until a block container node is found.
    /// </summary>
    internal static TextNode GetBlockAncestor(TextNode node)
    {
        // The search starts at the node itself, so a block container passed in is its own answer.
        for (var p = node; p != null; p = p.Parent)
            if (RichTextRules.IsBlockContainerKind(p.Kind))
                return p;
        return null;
    }

    private TextNode ResolveNodeInScope(int offset, TextNode scope, bool avoidFalsePositive = false)
    {
        // A scope that is not attached to the document cannot be trusted for offsets, so the
        // search starts from the root.
        if (!IsAttachedToDocument(scope))
        {
            return DescendToOffset(RootNode, offset, RootNode.Span.RelativeStart, avoidFalsePositive);
        }

        // Containment is inclusive at both ends. A scope with no children is returned directly. A
        // root scope has no parent, so it falls through to the root search below.
        if (scope.Parent != null && offset >= scope.AbsoluteOffset && offset <= scope.AbsoluteEndOffset)
        {
            if (scope.Children.Count == 0)
            {
                return scope;
            }
            return DescendToOffset(scope, offset, scope.AbsoluteOffset, avoidFalsePositive);
        }

        // Otherwise the search climbs to the nearest ancestor whose range includes the offset and
        // descends from there.
        var ancestor = scope;
        while (ancestor.Parent != null)
        {
            ancestor = ancestor.Parent;
            int ancestorStart = ancestor.AbsoluteOffset;
            int ancestorEnd = ancestorStart + ancestor.Span.Length;
            if (offset >= ancestorStart && offset <= ancestorEnd)
            {
                return DescendToOffset(ancestor, offset, ancestorStart, avoidFalsePositive);
            }
        }

        return DescendToOffset(RootNode, offset, RootNode.Span.RelativeStart, avoidFalsePositive);
    }

    /// <summary>
    /// Walks to the top of the parent chain and checks that it is this document's root.
    /// </summary>
    private bool IsAttachedToDocument(TextNode node)
    {
        var top = node;
        while (top.Parent != null)
        {
            top = top.Parent;
        }
        return top == RootNode;
    }

    /// <summary>
    /// Descends from <paramref name="node"/> until a leaf node (one with no children) containing <paramref name="offset"/> is found.
    /// </summary>
    private static TextNode DescendToOffset(TextNode node, int offset, int docOffset, bool avoidFalsePositive = false)
    {
        // docOffset is the absolute start of the current node. The descent is the same as
        // FindNodeAtOffset, with the same table-structure rule for the false-positive flag as
        // ResolvePosition.
        while (node.Children.Count > 0)
        {
            int  rel      = offset - docOffset;
            bool avoidFalsePositiveInsideThisElement = avoidFalsePositive && !RichTextRules.IsTableStructureKind(node.Kind);
            var child = node.FindChildAt(rel, avoidFalsePositiveInsideThisElement);
            if (child == null)
                child = FindChildAtOffset(node, rel);
            node = child;
            docOffset += child.Span.RelativeStart;
        }
        return node;
    }

    /// <summary>
    /// Climbs while the node is its parent's first child, then takes the deepest last descendant of
    /// the previous sibling. It returns null at the root. Any childless node, including an empty
    /// block, counts as a leaf.
    /// </summary>
    internal static TextNode GetPreviousLeaf(TextNode node)
    {
        var parent = node.Parent;
        if (parent != null)
        {
            int index = node.GetIndexInParent();
            if (index > 0)
            {
                return GetLastLeaf(parent.Children[index-1]);
            }
            return GetPreviousLeaf(parent);
        }
        return null;
    }

    /// <summary>
    /// Mirrors GetPreviousLeaf: climbs while the node is the last child, then takes the first
    /// descendant of the next sibling.
    /// </summary>
    internal static TextNode GetNextLeaf(TextNode node)
    {
        var parent = node.Parent;
        if (parent != null)
        {
            int index = node.GetIndexInParent();
            if (index < parent.Children.Count - 1)
            {
                return GetFirstLeaf(parent.Children[index+1]);
            }
            return GetNextLeaf(parent);
        }
        return null;
    }

    internal static TextNode GetLastLeaf(TextNode node)
    {
        while (node.Children.Count > 0)
        {
            node = node.Children[node.Children.Count - 1];
        }
        return node;
    }

    internal static TextNode GetFirstLeaf(TextNode node)
    {
        while (node.Children.Count > 0)
        {
            node = node.Children[0];
        }
        return node;
    }

    /// <summary>
    /// Finds the first leaf after the pointer's enclosing block container. It returns null for the
    /// root or when nothing follows. The new pointer faces forward and carries the current
    /// ModificationStamp.
    /// </summary>
    internal TextPointer GetNextBlockPointer(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block is null || block.Kind.IsRoot)
            return null;

        var candidate = GetNextLeaf(block);
        if (candidate == null)
        {
            return null;
        }

        int offset = candidate.AbsoluteOffset;
        return new TextPointer(this, offset, LogicalDirection.Forward, candidate, ModificationStamp);
    }

    /// <summary>
    /// Points to the end of the outermost block that ends exactly at the pointer, faces forward,
    /// and is anchored on that block's last leaf.
    /// </summary>
    internal TextPointer GetBlockEndPointer2(TextPointer pointer)
    {
        if (pointer == null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        var block = FindBlockEndNode(pointer);
        if (block == null)
        {
            return null;
        }

        int offset = block.AbsoluteEndOffset;
        var anchor = GetLastLeaf(block);
        return new TextPointer(this, offset, LogicalDirection.Forward, anchor, ModificationStamp);
    }

    /// <summary>
    /// Points to the start of the outermost block that starts exactly at the pointer, faces
    /// backward, and is anchored on that block's first leaf.
    /// </summary>
    internal TextPointer GetBlockStartPointer2(TextPointer pointer)
    {
        if (pointer == null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        var block = FindBlockStartNode(pointer);
        if (block == null)
        {
            return null;
        }

        int offset = block.AbsoluteOffset;
        var anchor = GetFirstLeaf(block);
        return new TextPointer(this, offset, LogicalDirection.Backward, anchor, ModificationStamp);
    }

    internal TextNode FindBlockEndNode(TextPointer pointer)
    {
        if (pointer == null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        // The pointer must resolve to a block node and sit exactly at its end; otherwise the
        // result is null.
        var node = ResolveNodeAt(pointer);
        if (node == null || !RichTextRules.IsBlockKind(node.Kind))
        {
            return null;
        }

        if (pointer.Offset != node.AbsoluteEndOffset)
        {
            return null;
        }

        // climb while the node is the last child of a block ending at the pointer
        var validBlock = node;
        // Climbs while the node is its parent's last child and the parent is a block ending at the
        // same offset. The climb stops below the root.
        while (validBlock.Parent != null && validBlock.Parent != RootNode)
        {
            var parent = validBlock.Parent;
            if (parent == null ||
                validBlock.GetIndexInParent() != parent.Children.Count - 1 ||
                pointer.Offset != parent.AbsoluteEndOffset ||
                !RichTextRules.IsBlockKind(parent.Kind))
            {
                break;
            }

            validBlock = parent;
        }
        // At top level it extends across following blocks that end at the same offset, such as
        // empty blocks. Example: a paragraph ending at 20 followed by an empty paragraph at 20
        // returns the empty paragraph.
        if (validBlock.Parent == RootNode)
        {
            // include following top-level blocks that end at the same offset
            int offset = pointer.Offset;
            int index = validBlock.GetIndexInParent();
            var siblings = RootNode.Children;
            for (; index + 1 < siblings.Count; index++)
            {
                var next = siblings[index + 1];
                if (!RichTextRules.IsBlockKind(next.Kind) || next.AbsoluteEndOffset != offset)
                {
                    break;
                }
                validBlock = next;
            }
        }

        return validBlock;
    }

    internal TextNode FindBlockStartNode(TextPointer pointer)
    {
        if (pointer == null)
        {
            throw new ArgumentNullException(nameof(pointer));
        }

        // Mirrors FindBlockEndNode, using start offsets and first children, and extending backward
        // across top-level blocks that start at the same offset.
        var node = ResolveNodeAt(pointer);
        if (node == null || !RichTextRules.IsBlockKind(node.Kind))
        {
            return null;
        }

        if (pointer.Offset != node.AbsoluteOffset)
        {
            return null;
        }

        // climb while the node is the first child of a block starting at the pointer
        var validBlock = node;
        while (validBlock.Parent != null && validBlock.Parent != RootNode)
        {
            var parent = validBlock.Parent;
            if (parent == null ||
                validBlock.GetIndexInParent() != 0 ||
                pointer.Offset != parent.AbsoluteOffset ||
                !RichTextRules.IsBlockKind(parent.Kind))
            {
                break;
            }

            validBlock = parent;
        }
        if (validBlock.Parent == RootNode)
        {
            // include preceding top-level blocks that start at the same offset
            int offset = pointer.Offset;
            int index = validBlock.GetIndexInParent();
            var siblings = RootNode.Children;
            for (; index - 1 >= 0; index--)
            {
                var previous = siblings[index - 1];
                if (!RichTextRules.IsBlockKind(previous.Kind) || previous.AbsoluteOffset != offset)
                {
                    break;
                }
                validBlock = previous;
            }
        }

        return validBlock;
    }

    /// <summary>
    /// The returned pointer sits at the end of the last leaf before the pointer's block and faces
    /// backward. It returns null at the root or when nothing precedes the block.
    /// </summary>
    internal TextPointer GetPreviousBlockPointer(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block == null || block.Kind.IsRoot)
        {
            return null;
        }

        var candidate = GetPreviousLeaf(block);
        if (candidate == null)
        {
            return null;
        }

        return new TextPointer(this, candidate.AbsoluteEndOffset, LogicalDirection.Backward, candidate, ModificationStamp);
    }

    /// <summary>
    /// This and the three methods below use the nearest block container of the pointer's node. The
    /// two Is methods return false when there is none or it is the root; the offset methods return
    /// -1 in that case.
    /// </summary>
    internal bool IsAtBlockStart(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block == null || block.Kind.IsRoot)
        {
            return false;
        }
        return pointer.Offset == block.AbsoluteOffset;
    }

    internal bool IsAtBlockEnd(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block == null || block.Kind.IsRoot)
        {
            return false;
        }
        return pointer.Offset == block.AbsoluteEndOffset;
    }

    internal int GetBlockEndOffset(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block == null || block.Kind.IsRoot)
        {
            return -1;
        }
        return block.AbsoluteEndOffset;
    }

    internal int GetBlockStartOffset(TextPointer pointer)
    {
        var block = GetBlockAncestor(pointer.Node);
        if (block == null || block.Kind.IsRoot)
        {
            return -1;
        }
        return block.AbsoluteOffset;
    }

    /// <summary>
    /// The node's absolute offset seeds the descent, and false-positive avoidance is off.
    /// </summary>
    internal TextNode GetLeafAtOffset(TextNode node, int offset)
    {
        return DescendToOffset(node, offset, node.AbsoluteOffset, false);
    }

    internal TextNode ResolvePositionWithin(int offset, LogicalDirection direction, TextNode scope)
    {
        // The false-positive flag is set under the same rule as in ResolvePosition.
        bool avoidFalsePositive = direction == LogicalDirection.Backward && offset > 0;
        return NormalizePosition(ResolveNodeInScope(offset, scope, avoidFalsePositive), offset, direction);
    }

    internal TextNode ResolvePositionNearby(int offset, LogicalDirection direction, TextNode hint)
    {
        bool avoidFalsePositive = direction == LogicalDirection.Backward && offset > 0;
        // Climbs from the hint and descends from the first node whose range strictly contains the
        // offset. A hint whose chain does not reach RootNode stops the climb. Example: a hint
        // spanning [10,20) handles offset 15 directly, while offset 10 goes up to the parent.
        for (var node = hint; node != null; node = node.Parent)
        {
            if (node.Parent == null && node != RootNode)
            {
                break;
            }

            int nodeStart = node.AbsoluteOffset;
            int nodeEnd = nodeStart + node.Span.Length;
            if (nodeStart < offset && offset < nodeEnd)
            {
                return NormalizePosition(DescendToOffset(node, offset, nodeStart, avoidFalsePositive), offset, direction);
            }

            if (node.Parent == null)
            {
                break;
            }
        }

        // Boundary offsets, and hints that never contain the offset, fall back to a full lookup,
        // where the document-edge cases apply.
        return ResolvePosition(offset, direction);
    }

    private void UpdateAncestorLengths(TextNode node, int offset, int delta)
    {
        // Adds delta to the length of the node and of every ancestor up to the root.
        for (var current = node; current != null; current = current.Parent)
        {
            current.SetLength(current.Length + delta);
        }
    }

    private TextNode GetNodeAtOffsetOrRoot(int offset)
    {
        // Out-of-range offsets return the root instead of descending.
        if (offset < 0 || offset > Length)
        {
            return RootNode;
        }
        return FindNodeAtOffset(offset) ?? RootNode;
    }

    private TextNode GetNonEmptyNodeAt(int offset)
    {
        return GetNonEmptyNodeFrom(offset, null);
    }

    private TextNode GetNonEmptyNodeFrom(int offset, TextNode hint)
    {
        TextNode node;
        // An attached hint narrows the search; both paths then climb past zero-length nodes, so
        // the result has content or is the root.
        if (hint != null && hint.IsAttachedToDocument)
        {
            node = ResolveNodeInScope(offset, hint, true);
        }
        else
        {
            node = GetNodeAtOffsetOrRoot(offset);
        }

        while (node != null && node.Span.Length == 0)
        {
            node = node.Parent;
        }

        return node ?? RootNode;
    }

    private TextNode DeleteRange(int start, int length, TextNode scope = null)
    {
        return DeleteRangeCore(start, length, out _, scope);
    }

    private TextNode DeleteRangeCore(int start, int length, out TextNode survivingAncestor, TextNode scope = null)
    {
        int end = start + length;
        if (scope == null)
        {
            // Without a scope, the deepest node whose range fully covers [start, end] is used.
            scope = FindCoveringNode(start, end);
        }

        // Descendants overlapping the range are trimmed first; the loop below then shrinks the
        // scope and its ancestors.
        TrimNodesInRange(scope, start, end, length);

        // Each ancestor is recorded and shrinks by length, clamped at 0. The pooled array doubles
        // once more than 32 levels are recorded. Example: deleting 5 characters from a paragraph
        // of length 12 inside a section of length 30 leaves 7 and 25.
        var ancestors = ArrayPool<TextNode>.Shared.Rent(32);
        int ancestorCount = 0;
        for (var node = scope; node != null; node = node.Parent)
        {
            if (ancestorCount == ancestors.Length)
            {
                var larger = ArrayPool<TextNode>.Shared.Rent(ancestors.Length * 2);
                Array.Copy(ancestors, larger, ancestorCount);
                ArrayPool<TextNode>.Shared.Return(ancestors, true);
                ancestors = larger;
            }

            ancestors[ancestorCount++] = node;
            int newLength = Math.Max(0, node.Length - length);
            node.SetLength(newLength);
            // An ancestor that reaches zero length has its non-block children released and
            // detached.
            if (newLength == 0 && node.Children.Count > 0)
            {
                RemoveDetachedBlocks(node);
            }
        }

        scope.InvalidateOffsets();

        bool scopeRemoved = false;
        // The root is never removed. Any other scope that is now empty is removed and released,
        // provided CanRemoveWhenEmpty allows it.
        if (scope != RootNode && scope.Parent != null)
        {
            if (scope.Span.Length == 0 && CanRemoveWhenEmpty(scope))
            {
                var parent = scope.Parent;
                CollapseNode(scope);
                parent.RemoveChild(scope);
                ReleaseNode(scope);
                scopeRemoved = true;
            }
        }

        // The survivor is the first recorded node, going up from the scope, that is the root or
        // still has a parent. It is returned when the scope itself was removed.
        TextNode surviving = null;
        for (int i = 0; i < ancestorCount; i++)
        {
            var candidate = ancestors[i];
            if (candidate == RootNode || candidate.Parent != null)
            {
                surviving = candidate;
                break;
            }
        }

        // Clearing on return keeps the shared pooled array from holding node references.
        ArrayPool<TextNode>.Shared.Return(ancestors, true);

        survivingAncestor = surviving ?? RootNode;
        if (!scopeRemoved)
        {
            return scope;
        }
        return survivingAncestor;
    }

    private void TrimNodesInRange(TextNode node, int start, int end, int length)
    {
        // Children are visited backward so that RemoveChildAt does not shift the indexes still to
        // be visited.
        for (int i = node.Children.Count - 1; i >= 0; i--)
        {
            var child = node.Children[i];
            int childStart = child.AbsoluteOffset;
            int childEnd = childStart + child.Span.Length;
            if (childEnd > start && childStart < end)
            {
                // A child fully inside the range is collapsed to zero length. A block child stays
                // in the tree; any other child is removed and released.
                if (childStart >= start && childEnd <= end)
                {
                    if (RichTextRules.IsBlockKind(child.Kind))
                    {
                        CollapseNode(child);
                    }
                    else
                    {
                        CollapseNode(child);
                        node.RemoveChildAt(i);
                        ReleaseNode(child);
                    }
                }
                else
                {
                    // A partial overlap recurses into the child, then shortens it by the overlap.
                    // Example: a child at [10,20) with range [15,30) has overlap 5 and length 5
                    // afterwards.
                    int overlapStart = Math.Max(childStart, start);
                    int overlapLength = Math.Min(childEnd, end) - overlapStart;
                    if (overlapLength > 0)
                    {
                        TrimNodesInRange(child, start, end, length);
                        int newLength = child.Span.Length - overlapLength;
                        child.SetSpan(child.Span.WithLength(newLength));
                        if (newLength == 0 && child.Children.Count > 0)
                        {
                            RemoveDetachedChildren(child);
                        }
                    }
                }
            }
        }
    }

    private TextNode FindCoveringNode(int start, int end)
    {
        var node = RootNode;
        while (true)
        {
            TextNode covering = null;
            // Containment is inclusive, and the first matching child wins. For an empty range on a
            // boundary between siblings, the earlier sibling is chosen.
            foreach (var child in node.Children)
            {
                int childStart = child.AbsoluteOffset;
                int childEnd = childStart + child.Span.Length;
                if (childStart <= start && childEnd >= end)
                {
                    covering = child;
                    break;
                }
            }

            if (covering == null)
            {
                return node;
            }

            node = covering;
        }
    }

    internal TextNode GetCoveringNode(int start, int end)
    {
        return FindCoveringNode(start, end);
    }

    private void RemoveDetachedChildren(TextNode node)
    {
        if (!node.HasChildren)
        {
            return;
        }

        // Every child is released first, and then any child whose Parent is null is removed from
        // the list. Listeners are notified only if something was removed.
        var children = node.Children;
        for (int i = children.Count - 1; i >= 0; i--)
        {
            ReleaseNode(children[i]);
        }

        bool removed = false;
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (children[i].Parent == null)
            {
                node.RemoveChildAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            OnChildrenChanged(node);
        }
    }

    private void RemoveDetachedBlocks(TextNode node)
    {
        if (!node.HasChildren)
        {
            return;
        }

        // Only non-block children are released here, so only those can end up removed.
        var children = node.Children;
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (!RichTextRules.IsBlockKind(children[i].Kind))
            {
                ReleaseNode(children[i]);
            }
        }

        bool removed = false;
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (children[i].Parent == null)
            {
                node.RemoveChildAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            OnChildrenChanged(node);
        }
    }

    private void CollapseNode(TextNode node)
    {
        // Lengths are zeroed for the whole subtree before the children are released.
        ResetNodeLengths(node);
        if (node.Children.Count > 0)
        {
            RemoveDetachedChildren(node);
        }
    }

    internal void ResetNodeLengths(TextNode node)
    {
        // Zeros the span length of the node and every descendant; the children stay in place.
        node.SetSpan(node.Span.WithLength(0));
        foreach (var child in node.Children)
        {
            ResetNodeLengths(child);
        }
    }

    internal static void ShiftOffsetsToRoot(TextNode node, int delta)
    {
        // Adds delta to the node and every ancestor's length; a zero delta returns at once.
        if (delta == 0)
        {
            return;
        }

        for (; node != null; node = node.Parent)
        {
            node.SetLength(node.Length + delta);
        }
    }

    internal NodeCollection CreateRangeScope(int start, int end)
    {
        return new NodeCollection(RootNode, start, end);
    }

    internal BlockSpanEnumerable CreateOffsetScope(int start, int end)
    {
        return new BlockSpanEnumerable(RootNode, start, end);
    }

    internal KindSpanEnumerable CreateNodeScope(int start, int end, TextDocumentNodeKind kind)
    {
        return new KindSpanEnumerable(RootNode, start, end, kind);
    }

    internal void DeleteNode(TextNode node)
    {
        // Root and parentless nodes throw before anything changes.
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }

        if (node == RootNode)
        {
            throw new InvalidOperationException("Cannot delete the root node.");
        }

        if (node.Parent == null)
        {
            throw new InvalidOperationException("Cannot delete a node without a parent.");
        }

        var deletionRoot = FindDeletionRoot(node);
        // The whole removal runs inside the footnote-id scope for this node, with the change scope
        // inside it.
        using (EnumerateFootnoteIdsUnder(node))
        {
            using (BeginChange())
            {
                var parent = node.Parent;
                int length = node.Span.Length;
                // The node's text is removed from TextBuffer at its absolute offset before the
                // structure changes; zero-length nodes leave the buffer alone.
                if (length > 0)
                {
                    int offset = node.AbsoluteOffset;
                    TextBuffer.Remove(offset, length);
                }

                RemoveNodeWithChildren(node, true, true);
                // Removing the node can leave its parent childless, so removable empty ancestors
                // are pruned upward.
                PruneEmptyAncestors(parent);
            }
        }
    }

    internal void PruneEmptyAncestors(TextNode node)
    {
        // Stops at the root, at a detached node, at any node that still has children, or at a kind
        // that RichTextRules does not remove when childless.
        while (node != null && node != RootNode && node.Parent != null)
        {
            if (node.Children.Count > 0 || !RichTextRules.IsRemovedWhenChildless(node.Kind))
            {
                break;
            }

            var parent = node.Parent;
            RemoveNodeWithChildren(node, false, false);
            node = parent;
        }
    }

    private TextNode FindDeletionRoot(TextNode node)
    {
        var current = node;
        // Climbs through parents that have exactly one child and a kind that is removed when
        // childless, then returns the parent of the topmost such node, or the root.
        while (current.Parent != null && current.Parent != RootNode)
        {
            var parent = current.Parent;
            if (parent.Children.Count != 1 || !RichTextRules.IsRemovedWhenChildless(parent.Kind))
            {
                break;
            }

            current = parent;
        }

        return current.Parent ?? RootNode;
    }

    internal bool SetPropertyAtPointer(TextPointer pointer, AvaloniaProperty property, object value)
    {
        // Nothing is set while loading incrementally, or for properties that do not inherit or are
        // direct.
        if (pointer == null || IsLoadingIncrementally)
        {
            return false;
        }

        if (!property.Inherits || property.IsDirect)
        {
            return false;
        }

        // The pointer's node is used only if it is attached and is not a block container;
        // otherwise the leaf at the clamped offset is used.
        var node = pointer.Node;
        if (node == null || !node.IsAttachedToDocument || RichTextRules.IsBlockContainerKind(node.Kind))
        {
            node = GetNodeAtOffsetOrRoot(Math.Clamp(pointer.Offset, 0, Length));
        }

        // Climbs to the nearest block that is not a block container.
        while (node != null && (!RichTextRules.IsBlockKind(node.Kind) || RichTextRules.IsBlockContainerKind(node.Kind)))
        {
            node = node.Parent;
        }

        // Only a document with no children gets a new empty paragraph to hold the property. If
        // blocks exist but none was found, the method returns false.
        if (node == null)
        {
            if (RootNode.Children.Count > 0)
            {
                return false;
            }

            using (BeginChange())
            {
                var paragraph = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
                RootNode.AppendChild(paragraph);
                SyncLogicalChildren(RootNode);
                NotifyStructureChanged();
                return ApplyPropertyToBlock(paragraph, property, value);
            }
        }

        // The property is set only on an empty block. Example: a caret in an empty paragraph sets
        // it, while a caret in a paragraph with text returns false.
        if (node.Span.Length != 0)
        {
            return false;
        }

        using (BeginChange())
        {
            return ApplyPropertyToBlock(node, property, value);
        }
    }

    private bool ApplyPropertyToBlock(TextNode node, AvaloniaProperty property, object value)
    {
        // Fails when the materialized element is not a Block or the property is not registered for
        // it.
        var block = node.Materialize() as Block;
        if (block == null)
        {
            return false;
        }

        if (!AvaloniaPropertyRegistry.Instance.IsRegistered(block, property))
        {
            return false;
        }

        // The old value is the current value when IsSet reports one, otherwise UnsetValue, so undo
        // can restore the unset state. An equal value returns true without recording anything.
        object oldValue = block.IsSet(property) ? block.GetValue(property) : AvaloniaProperty.UnsetValue;
        if (Equals(oldValue, value))
        {
            return true;
        }

        // The committing scope is disposed even if SetValue throws. The undo unit is recorded only
        // after the set succeeds.
        var scope = BeginCommittingScope();
        try
        {
            block.SetValue(property, value, BindingPriority.LocalValue);
        }
        finally
        {
            scope.Dispose();
        }

        UndoManager?.Record(new PropertyChangeUndoUnit(block, property, oldValue, value));
        return true;
    }

    internal RichSpan GetOrCreateRichSpan(int start, int end)
    {
        // Out-of-range and empty ranges return null.
        if (start < 0 || end > Length || start >= end)
        {
            return null;
        }

        // An existing RichSpan is reused only when it is the parent of the leaf at start and
        // covers exactly [start, end]. Otherwise the range is wrapped in a new span, and the
        // result is null if WrapRangeInSpan returns null or its owner is not a RichSpan.
        var node = FindNodeAtOffset(start);
        var existingSpan = node?.Parent?.Owner as RichSpan;
        if (existingSpan != null)
        {
            var parent = node.Parent;
            int spanStart = parent.AbsoluteOffset;
            int spanEnd = spanStart + parent.Span.Length;
            if (spanStart == start && spanEnd == end)
            {
                return existingSpan;
            }
        }

        var newSpan = new RichSpan();
        return WrapRangeInSpan(start, end, newSpan)?.Owner as RichSpan;
    }

    internal static void SetRichSpanProperty(RichSpan span, AvaloniaProperty property, object value)
    {
        if (span == null)
        {
            return;
        }

        // The value is set as a local value on the span, and the span and property are then passed
        // to ClearPropertyFromSpans.
        span.SetValue(property, value, BindingPriority.LocalValue);
        ClearPropertyFromSpans(span, property);
    }
}
