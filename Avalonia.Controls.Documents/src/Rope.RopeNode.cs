/*
 * Defines the immutable node types of the rope kept by TextStore. Leaves hold a
 * ReadOnlyMemory<char> slice, and branches join two optional subtrees. Each node stores its total
 * character length and subtree depth, fixed at construction. The base class exposes Left, Right
 * and Text so callers can walk a tree without casting; on the wrong node kind these return null or
 * empty memory. Null stands for an empty subtree throughout, which is why LengthOf and DepthOf
 * accept it.
 */
using System;
using System.Collections.Generic;

internal sealed partial class TextStore
{
    internal abstract class RopeNode
    {
        private readonly int _length; // total number of characters in this node
        private readonly int _depth; // depth of this subtree (0 for leaf)

        public int Length => _length;

        public int Depth => _depth;

        protected RopeNode(int length, int depth)
        {
            _length = length;
            _depth = depth;
        }

        public bool IsLeaf => this is RopeLeaf;

        public RopeNode? Left => (this as RopeBranch)?.Left;

        public RopeNode? Right => (this as RopeBranch)?.Right;

        public ReadOnlyMemory<char> Text => (this as RopeLeaf)?.Text ?? ReadOnlyMemory<char>.Empty;

        public static int LengthOf(RopeNode? node)
        {
            return node?.Length ?? 0;
        }

        /// <summary>
        /// Null counts as depth -1 so that it sits one level below a leaf's depth 0.
        /// </summary>
        public static int DepthOf(RopeNode? node)
        {
            return node?.Depth ?? -1;
        }

        internal static void CollectLeaves(RopeNode? node, List<RopeNode> list)
        {
            TextStore.CollectLeafNodes(node, list);
        }

        internal static RopeNode? BuildBalanced(List<RopeNode> source, int index, int count)
        {
            return TextStore.BuildBalanced(source, index, count);
        }
    }

    /// <summary>
    /// Leaf nodes are the basic building block of larger ropes built from smaller ones.
    /// </summary>
    internal sealed class RopeLeaf : RopeNode
    {
        private readonly ReadOnlyMemory<char> _text;

        public new ReadOnlyMemory<char> Text => _text;

        public ReadOnlyMemory<char> Memory => Text;

        public RopeLeaf(ReadOnlyMemory<char> text) : base(text.Length, 0)
        {
            _text = text;
        }
    }

    /// <summary>
    /// Concat nodes combine two ropes.
    /// </summary>
    internal sealed class RopeBranch : RopeNode
    {
        private readonly RopeNode? _left;
        private readonly RopeNode? _right;

        public new RopeNode? Left => _left;
        public new RopeNode? Right => _right;

        public RopeNode? LeftChild => Left;
        public RopeNode? RightChild => Right;

        /// <summary>
        /// Length and depth are computed once from the children. For example, a branch over a
        /// 3-character leaf and a null right child gets length 3 and depth 1 + max(0, -1) = 1.
        /// </summary>
        public RopeBranch(RopeNode? left, RopeNode? right)
            : base(LengthOf(left) + LengthOf(right), 1 + Math.Max(DepthOf(left), DepthOf(right)))
        {
            _left = left;
            _right = right;
        }
    }
}
