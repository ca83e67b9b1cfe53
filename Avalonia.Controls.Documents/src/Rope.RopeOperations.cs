/*
 * Implements the rope algorithms behind TextStore: splitting a tree at a character index,
 * concatenating two trees with leaf merging and rebalancing, slicing, copying characters out, and
 * fetching one contiguous chunk. Nodes are never modified; operations build new nodes, so
 * untouched subtrees are shared between old and new roots. SplitAt and CopyChars walk the tree
 * with per-thread reusable frame arrays instead of recursion. SliceNode, BuildBalanced and the
 * left descent of GetNodeMemory recurse. Split and slice results are joined through ConcatNodes,
 * which rotates when sibling depths differ by more than one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed partial class TextStore
{
    /// <summary>
    /// Puts the first index characters in nodeA and the rest in nodeB. Indices at or outside the
    /// ends return the whole node on one side and null on the other.
    /// </summary>
    private static void SplitAt(RopeNode? node, int index, out RopeNode? nodeA, out RopeNode? nodeB)
    {
        if (node == null)
        {
            nodeA = nodeB = null;
            return;
        }
        if (index <= 0)
        {
            nodeA = null; nodeB = node;
            return;
        }
        if (index >= node.Length)
        {
            nodeA = node; nodeB = null;
            return;
        }
        // Reusable per-thread stack - no per-call allocation, no recursion.
        RopeFrame[] stack = _splitStack ??= new RopeFrame[MaxStackDepth];
        int stackSize = 0;
        RopeNode? currentSearch = node;
        int currentIndex = index;
        while (currentSearch is RopeBranch branch)
        {
            if (stackSize >= MaxStackDepth)
            {
                throw new InvalidOperationException(
                    $"Rope tree depth ({stackSize}) exceeds maximum ({MaxStackDepth}). " +
                    "The tree may be corrupted or unbalanced.");
            }
            int leftLength = RopeNode.LengthOf(branch.LeftChild);
            // An index equal to the left length goes left, so the cut falls at the end of the left
            // subtree. For example, with a left length of 5, index 5 descends left, while index 7
            // descends right with index 2.
            if (currentIndex <= leftLength)
            {
                stack[stackSize++] = new RopeFrame(branch, true);
                currentSearch = branch.LeftChild;
            }
            else
            {
                stack[stackSize++] = new RopeFrame(branch, false);
                currentIndex -= leftLength;
                currentSearch = branch.RightChild;
            }
        }
        // The loop stops at a leaf or a null child. SplitLeaf cuts the leaf, and for a null child
        // both halves start out null.
        SplitLeaf(currentSearch, currentIndex, out nodeA, out nodeB);
        // Fix up (replace) path from tree leaf to original root
        for (int i = stackSize - 1; i >= 0; i--)
        {
            ref RopeFrame frame = ref stack[i];
            // Climbing back up, each frame reattaches the sibling that was not descended into.
            // After a left step, the right sibling follows nodeB; after a right step, the left
            // sibling precedes nodeA.
            if (frame.GoLeft)
                nodeB = ConcatNodes(nodeB, frame.Branch.RightChild);
            else
                nodeA = ConcatNodes(frame.Branch.LeftChild, nodeA);
        }
        // Clear stack for GC (prevent memory leaks)
        Array.Clear(stack, 0, stackSize);
    }

    /// <summary>
    /// Cuts a leaf's memory at index without copying characters. Both halves view the same buffer,
    /// which lets ConcatNodes merge them back into one leaf.
    /// </summary>
    private static void SplitLeaf(RopeNode? node, int index, out RopeNode? nodeA, out RopeNode? nodeB)
    {
        if (node == null)
        {
            nodeA = nodeB = null;
            return;
        }
        if (node is RopeLeaf leaf)
        {
            if (index <= 0)
            {
                nodeA = null; nodeB = node;
                return;
            }
            if (index >= leaf.Length)
            {
                nodeA = node; nodeB = null;
                return;
            }
            nodeA = new RopeLeaf(leaf.Text[..index]);
            nodeB = new RopeLeaf(leaf.Text[index..]);
        }
        else
        {
            nodeA = null; nodeB = node;
        }
    }

    /// <summary>
    /// Joins two trees in order, with null treated as an empty tree.
    /// </summary>
    private static RopeNode? ConcatNodes(RopeNode? nodeA, RopeNode? nodeB)
    {
        if (nodeA == null)
            return nodeB;
        if (nodeB == null)
            return nodeA;
        // Optimization for leaves: if combining two leaves would result in a node within LeafCapacity,
        // combine them into a single leaf instead (the second must continue the first in the same array)
        if (nodeA is RopeLeaf leafA && nodeB is RopeLeaf leafB)
        {
            int totalLeafLength = leafA.Length + leafB.Length;
            // Adjacency is checked by array identity and offsets. For example, segments at offset
            // 0 count 10 and offset 10 count 5 of one array become a single 15-character leaf at
            // offset 0. Memory not backed by an array fails TryGetArray and becomes a branch
            // instead.
            if (totalLeafLength <= LeafCapacity
                && MemoryMarshal.TryGetArray(leafA.Memory, out ArraySegment<char> segmentA)
                && MemoryMarshal.TryGetArray(leafB.Memory, out ArraySegment<char> segmentB)
                && segmentA.Array == segmentB.Array
                && segmentA.Offset + segmentA.Count == segmentB.Offset)
            {
                return new RopeLeaf(segmentA.Array!.AsMemory(segmentA.Offset, totalLeafLength));
            }
        }
        // Rebalance rope if tree would get too deep
        int heightA = RopeNode.DepthOf(nodeA);
        int heightB = RopeNode.DepthOf(nodeB);
        // nodeB is non-null here, so nodeA has depth at least 2 and must be a branch, which makes
        // the cast hold. Its right child absorbs nodeB recursively, and the result is rebalanced
        // against its left child.
        if (heightA > heightB + 1)
        {
            var branchA = (RopeBranch)nodeA;
            RopeNode? right = ConcatNodes(branchA.RightChild, nodeB);
            return ConcatAndRebalance(branchA.LeftChild, right);
        }
        // Mirror case: nodeB is a branch, and its left child absorbs nodeA.
        if (heightB > heightA + 1)
        {
            var branchB = (RopeBranch)nodeB;
            return ConcatAndRebalance(ConcatNodes(nodeA, branchB.LeftChild), branchB.RightChild);
        }
        // Create tree node (lazy - no copying)
        return CreateBranch(nodeA, nodeB);
    }

    /// <summary>
    /// Applies at most one rotation when the depth difference exceeds one, and does not recurse. A
    /// left side deeper than nodeB whose right child is taller is regrouped into two new branches
    /// over its grandchildren; otherwise its right child is paired with nodeB. The right-heavy case
    /// mirrors this.
    /// </summary>
    private static RopeNode ConcatAndRebalance(RopeNode? nodeA, RopeNode? nodeB)
    {
        int heightA = RopeNode.DepthOf(nodeA);
        int heightB = RopeNode.DepthOf(nodeB);
        int diff = heightA - heightB;

        if (diff > 1)
        {
            if (nodeA is RopeBranch cA)
            {
                int leftHeight = RopeNode.DepthOf(cA.LeftChild);
                int rightHeight = RopeNode.DepthOf(cA.RightChild);

                // For example, nodeA of depth 3 with children of depths 1 and 2, joined with a
                // leaf nodeB: the depth-2 child is split so that its halves pair with nodeA's left
                // child and with nodeB.
                if (rightHeight > leftHeight)
                {
                    if (cA.RightChild is RopeBranch cAr)
                    {
                        var newLeftFirst = new RopeBranch(cA.LeftChild, cAr.LeftChild);
                        var newLeftSecond = new RopeBranch(cAr.RightChild, nodeB);
                        return new RopeBranch(newLeftFirst, newLeftSecond);
                    }
                }
                var left = cA.LeftChild;
                var newRight = new RopeBranch(cA.RightChild, nodeB);
                return new RopeBranch(left, newRight);
            }
        }
        if (diff < -1)
        {
            if (nodeB is RopeBranch cB)
            {
                int leftHeight = RopeNode.DepthOf(cB.LeftChild);
                int rightHeight = RopeNode.DepthOf(cB.RightChild);

                if (leftHeight > rightHeight)
                {
                    if (cB.LeftChild is RopeBranch cBl)
                    {
                        var newRightFirst = new RopeBranch(nodeA, cBl.LeftChild);
                        var newRightSecond = new RopeBranch(cBl.RightChild, cB.RightChild);
                        return new RopeBranch(newRightFirst, newRightSecond);
                    }
                }
                var newLeft = new RopeBranch(nodeA, cB.LeftChild);
                var newRightNode = cB.RightChild;
                return new RopeBranch(newLeft, newRightNode);
            }
        }

        // If above done nothing, just join them
        return new RopeBranch(nodeA, nodeB);
    }

    private static RopeBranch CreateBranch(RopeNode? left, RopeNode? right)
    {
        return new RopeBranch(left, right);
    }

    /// <summary>
    /// Returns a tree for count characters starting at offset. It reuses subtrees lying wholly
    /// inside the range and slices leaves without copying.
    /// </summary>
    private static RopeNode? SliceNode(RopeNode? root, int offset, int count)
    {
        if (root == null || count <= 0)
            return null;
        // A range covering the whole node returns the node itself, so unchanged subtrees are
        // shared.
        if (offset <= 0 && count >= root.Length)
            return root;
        if (root is RopeLeaf leaf)
        {
            int localOffset = Math.Max(0, offset);
            // For example, a 10-character leaf with offset 7 and count 6 yields the 3 characters
            // at 7 to 9.
            int localLength = Math.Min(leaf.Text.Length, offset + count) - localOffset;
            if (localLength <= 0)
                return null;
            return new RopeLeaf(leaf.Text.Slice(localOffset, localLength));
        }

        var concat = (RopeBranch)root;
        int leftLength = RopeNode.LengthOf(concat.Left);
        RopeNode? newLeft = null, newRight = null;
        if (offset < leftLength)
        {
            // For example, with a left length of 10, offset 8 and count 5, the characters at 8 and
            // 9 come from the left, and the remaining 5 - (10 - 8) = 3 come from the start of the
            // right child.
            int countOnLeft = Math.Min(count, leftLength - offset);
            newLeft = SliceNode(concat.Left, offset, countOnLeft);
            int countOnRight = count - (leftLength - offset);
            if (countOnRight > 0)
                newRight = SliceNode(concat.Right, 0, countOnRight);
        }
        else
        {
            newRight = SliceNode(concat.Right, offset - leftLength, count);
        }
        // Rejoining through ConcatNodes lets adjacent slices of the same leaf buffer merge back
        // into one leaf.
        return ConcatNodes(newLeft, newRight);
    }

    /// <summary>
    /// Copies up to length characters, starting at targetOffset within node, into destination at
    /// currentOffset, and advances currentOffset by the amount written. The caller compares
    /// currentOffset with what it expected to detect a short copy.
    /// </summary>
    private static void CopyChars(RopeNode? node, int targetOffset, int length,
                               Span<char> destination, ref int currentOffset)
    {
        if (node == null || length <= 0)
            return;
        // Explicit work stack - eliminates stack overflow on deep trees.
        SliceFrame[] stack = _copyStack ??= new SliceFrame[MaxStackDepth + 2];
        int stackSize = 0;
        stack[stackSize++] = new SliceFrame(node, targetOffset, length);
        while (stackSize > 0)
        {
            SliceFrame entry = stack[--stackSize];
            RopeNode n = entry.Node;
            int offset = entry.Start;
            int remaining = entry.Count;
            if (remaining <= 0)
                continue;
            if (n is RopeLeaf leafNode)
            {
                int localOffset = Math.Max(0, offset);
                int localLength = Math.Min(leafNode.Length, offset + remaining) - localOffset;
                if (localLength <= 0)
                    continue;
                // The copy is capped at the space left in destination. A full destination ends the
                // whole walk.
                int lengthCopied = Math.Min(localLength, destination.Length - currentOffset);
                if (lengthCopied <= 0)
                    return; // destination exhausted - stop entirely
                var textSpan = leafNode.Text.Span;
                textSpan.Slice(localOffset, lengthCopied).CopyTo(destination.Slice(currentOffset));
                currentOffset += lengthCopied;
            }
            else
            {
                var concat = (RopeBranch)n;
                int leftLength = RopeNode.LengthOf(concat.Left);
                if (offset < leftLength)
                {
                    // Target starts somewhere in the left child.
                    int countOnLeft = Math.Min(remaining, leftLength - offset);
                    int countOnRight = remaining - countOnLeft;
                    // Push right first so left is processed first (pop from top).
                    if (countOnRight > 0 && concat.Right != null)
                        stack[stackSize++] = new SliceFrame(concat.Right, 0, countOnRight);
                    if (concat.Left != null)
                        stack[stackSize++] = new SliceFrame(concat.Left, offset, countOnLeft);
                }
                else if (concat.Right != null)
                {
                    stack[stackSize++] = new SliceFrame(concat.Right, offset - leftLength, remaining);
                }
            }
        }
        Array.Clear(stack, 0, stack.Length);
    }

    /// <summary>
    /// Returns the contiguous run that starts at targetOffset inside a single leaf, capped at
    /// length, without copying. TryReadChunk calls it repeatedly to read a range piece by piece.
    /// For example, over leaves of 4 and 6 characters, offset 2 with length 5 returns only the 2
    /// characters at 2 to 3 of the first leaf.
    /// </summary>
    private static ReadOnlyMemory<char> GetNodeMemory(RopeNode? node, int targetOffset, int length)
    {
        while (node != null && length > 0)
        {
            if (node is RopeLeaf leaf)
            {
                int localOffset = Math.Max(0, targetOffset);
                // An offset past the end of the reached leaf yields empty memory, which callers
                // read as the end of the data.
                if (localOffset >= leaf.Length)
                    return ReadOnlyMemory<char>.Empty;
                int localLength = Math.Min(length, leaf.Length - localOffset);
                return leaf.Text.Slice(localOffset, localLength);
            }
            else
            {
                var concat = (RopeBranch)node;
                int leftLength = RopeNode.LengthOf(concat.Left);
                if (targetOffset < leftLength)
                {
                    ReadOnlyMemory<char> leftResult = GetNodeMemory(concat.Left, targetOffset, length);
                    if (leftResult.Length > 0)
                        return leftResult;
                    // Left yielded nothing. Try right without recursing.
                    node = concat.Right;
                    // After an empty left result, reading resumes at the first character of the
                    // right child.
                    targetOffset = 0;
                    continue; // continue outer while with right child
                }
                else
                {
                    // Target is entirely in the right child - adjust offset and loop.
                    node = concat.Right;
                    targetOffset -= leftLength;
                }
            }
        }
        return ReadOnlyMemory<char>.Empty;
    }

    /// <summary>
    /// Appends leaves in left-to-right order, because the right child is pushed before the left so
    /// the left is popped first. Empty leaves are included, and null children are skipped.
    /// </summary>
    private static void CollectLeafNodes(RopeNode? node, List<RopeNode> list)
    {
        if (node == null)
            return;
        var stack = new Stack<RopeNode>(16);
        stack.Push(node);
        while (stack.Count > 0)
        {
            RopeNode n = stack.Pop();
            if (n is RopeLeaf)
            {
                list.Add(n);
            }
            else
            {
                var concat = (RopeBranch)n;
                if (concat.Right != null) stack.Push(concat.Right);
                if (concat.Left != null) stack.Push(concat.Left);
            }
        }
    }

    /// <summary>
    /// Builds a tree over count consecutive items from index by halving the range. The left half
    /// takes count / 2 items, so 5 leaves split into 2 and 3, and the tree depth stays about
    /// log2(count).
    /// </summary>
    internal static RopeNode? BuildBalanced(List<RopeNode> source, int index, int count)
    {
        if (count == 0)
            return null;
        if (count == 1)
            return source[index];
        if (count == 2)
            return CreateBranch(source[index], source[index + 1]);
        int half = count / 2;
        RopeNode? left = BuildBalanced(source, index, half);
        RopeNode? right = BuildBalanced(source, index + half, count - half);
        return CreateBranch(left, right);
    }
}
