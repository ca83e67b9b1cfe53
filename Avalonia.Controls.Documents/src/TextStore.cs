using System;
using System.Collections.Generic;

/// <summary>
/// In-memory text buffer based on a rope data structure.
/// Rope internally uses 16-bit characters.
/// </summary>
internal sealed partial class TextStore
{
    /// <summary>
    /// Maximum size for a leaf node.
    /// Motivation: If leaf nodes are big, we have to copy big strings and waste memory.
    /// If leaf nodes are too small, the rope needs to consist of many small leaves to hold large strings,
    /// causing deep trees and higher memory usage (each node has a fixed overhead).
    /// </summary>
    internal const int LeafCapacity = 1024;

    /// <summary>
    /// Not read by any code in these files.
    /// </summary>
    internal const int DefaultCapacity = 64;

    /// <summary>
    /// SplitAt throws once a root-to-leaf path is longer than this. CopyChars sizes its work stack
    /// from it.
    /// </summary>
    private const int MaxStackDepth = 48;

    /// <summary>
    /// Each thread has its own scratch array, so splits running on different threads never share
    /// frames. It is created lazily with ??= because a ThreadStatic initializer would run on one
    /// thread only.
    /// </summary>
    [ThreadStatic]
    private static RopeFrame[]? _splitStack;

    [ThreadStatic]
    private static SliceFrame[]? _copyStack;

    private RopeNode? _root;

    /// <summary>
    /// Appended characters not yet in the tree. They logically follow everything under _root, so
    /// any read or structural edit must call FlushPending first.
    /// </summary>
    private char[]? _pending;

    private int _pendingLength;

    private long _version = 1;

    /// <summary>
    /// Gets the length of the rope.
    /// </summary>
    public int Length
    {
        // Pending characters are counted, so Length is correct without flushing.
        get { return RopeNode.LengthOf(_root) + _pendingLength; }
    }

    /// <summary>
    /// Gets the version number of this instance.
    /// Each change to the rope increments the version number.
    /// </summary>
    public long Version
    {
        get { return _version; }
        private set { _version = value; }
    }

    /// <summary>
    /// Flushes first so the returned tree holds every character.
    /// </summary>
    internal RopeNode? GetRoot()
    {
        FlushPending();
        return _root;
    }

    public void Insert(int offset, ReadOnlyMemory<char> text)
    {
        if (text.IsEmpty)
            return;
        // Offsets at or past the end append instead of throwing.
        if (offset >= Length)
        {
            Append(text);
            return;
        }
        // The split offset counts the pending characters, so they must be in the tree before
        // splitting.
        FlushPending();
        RopeNode? node = BuildFromString(text);
        InsertNodeAt(offset, node);
        Version++;
    }

    public void Append(ReadOnlyMemory<char> text)
    {
        if (text.IsEmpty)
            return;
        // If no pending data and the text fills a leaf, build the node directly and go straight to the leaf path.
        // This avoids a double-copy: without this, text would be buffered into _pending (copy #1)
        // and then copied again into a leaf (copy #2).
        if (_pendingLength == 0 && text.Length >= LeafCapacity)
        {
            FlushPending();
            RopeNode node = BuildFromString(text);
            _root = ConcatNodes(_root, node);
            Version++;
            return;
        }
        // Fast path for small additions: use the pending buffer
        ReadOnlySpan<char> span = text.Span;
        int i = 0;
        while (i < span.Length)
        {
            _pending ??= new char[LeafCapacity];
            int toCopy = Math.Min(LeafCapacity - _pendingLength, span.Length - i);
            span.Slice(i, toCopy).CopyTo(_pending.AsSpan(_pendingLength));
            _pendingLength += toCopy;
            i += toCopy;
            if (_pendingLength >= LeafCapacity)
                FlushPending();
        }
        Version++;
    }

    /// <summary>
    /// Flushes any buffered text to the tree structure.
    /// Must be called before any operation that relies on the internal tree structure.
    /// </summary>
    internal void FlushPending()
    {
        if (_pendingLength <= 0)
            return;
        RopeLeaf node = new(_pending.AsMemory(0, _pendingLength));
        _root = ConcatNodes(_root, node);
        // The new leaf references this array, so it must never be written again. The next append
        // allocates a fresh one.
        _pending = null;
        _pendingLength = 0;
    }

    /// <summary>
    /// Removes text from this rope.
    /// </summary>
    public void Remove(int offset, int length)
    {
        if (length <= 0)
            return;
        FlushPending();
        // The second split is relative to bc. Example: offset 5 and length 3 on 10 chars gives a =
        // [0,5), bc = [5,10), c = [8,10).
        SplitAt(_root, offset, out RopeNode? a, out RopeNode? bc);
        SplitAt(bc, length, out _, out RopeNode? c);
        _root = ConcatNodes(a, c);
        Version++;
    }

    public void Replace(int offset, int length, ReadOnlyMemory<char> text)
    {
        if (length <= 0 && text.IsEmpty)
            return;
        if (length <= 0)
        {
            Insert(offset, text);
            return;
        }
        if (text.IsEmpty)
        {
            Remove(offset, length);
            return;
        }
        FlushPending();
        SplitAt(_root, offset, out RopeNode? a, out RopeNode? bc);
        SplitAt(bc, length, out _, out RopeNode? c);
        RopeNode centerNode = BuildFromString(text);
        _root = ConcatNodes(ConcatNodes(a, centerNode), c);
        Version++;
    }

    public CapturedText GetSegment(int offset, int length)
    {
        FlushPending();
        // A zero or negative length, or an empty store, yields an empty capture.
        if (length <= 0 || _root == null)
            return new CapturedText(null, 0, 0);
        return new CapturedText(SliceNode(_root, offset, length), 0, length);
    }

    internal RopeNode? GetSubtree(int absoluteIndex, int length)
    {
        FlushPending();
        if (length <= 0 || _root == null)
            return null;
        return SliceNode(_root, absoluteIndex, length);
    }

    internal string GetString(int offset, int length)
    {
        if (length <= 0)
            return string.Empty;
        FlushPending();
        char[] chars = new char[length];
        int i = 0;
        CopyChars(_root, offset, length, chars.AsSpan(), ref i);
        // A range running past the end copies fewer characters, and only those are returned.
        if (i != length)
            return new string(chars, 0, i);
        return new string(chars);
    }

    /// <summary>
    /// Gets the text in the specified range.
    /// </summary>
    public ReadOnlyMemory<char> GetText(int startIndex, int length)
    {
        if (length <= 0)
            return ReadOnlyMemory<char>.Empty;
        FlushPending();
        // Returns at most the run inside one leaf, so the result can be shorter than length.
        // Callers needing the whole range must loop.
        return GetNodeMemory(_root, startIndex, length);
    }

    internal void InsertTree(int offset, RopeNode? node)
    {
        if (node == null)
            return;
        FlushPending();
        InsertNodeAt(offset, node);
        Version++;
    }

    /// <summary>
    /// Rebuilds the rope as a balanced tree over its leaf nodes.
    /// </summary>
    internal void Rebuild()
    {
        // Flushing first makes the pending text a leaf that is included in the rebuild.
        FlushPending();
        if (_root == null || _root is RopeLeaf)
            return;
        List<RopeNode> leafNodes = new();
        CollectLeafNodes(_root, leafNodes);
        if (leafNodes.Count <= 2)
            return; // keep simple concat nodes - no need to rebalance
        _root = BuildBalanced(leafNodes, 0, leafNodes.Count);
        Version++;
    }

    /// <summary>
    /// Each call yields the next leaf-bounded chunk of the view and advances currentOffsetInView by
    /// its length. It returns false when the view is consumed.
    /// </summary>
    internal bool TryReadChunk(ref object? view, int viewStart, int viewLength, ref int currentOffsetInView, out ReadOnlyMemory<char> returnedMemory)
    {
        FlushPending();
        int remaining = viewLength - currentOffsetInView;
        if (remaining <= 0)
        {
            returnedMemory = default;
            return false;
        }
        int viewSpanOffset = viewStart + currentOffsetInView;
        returnedMemory = GetNodeMemory(_root, viewSpanOffset, remaining);
        // An empty chunk means the text ended before the view did.
        if (returnedMemory.Length == 0)
            return false;
        currentOffsetInView += returnedMemory.Length;
        return true;
    }

    internal static void CopyTo2(RopeNode? node, int targetOffset, int length,
                               char[] destination, ref int currentOffset)
    {
        CopyChars(node, targetOffset, length, destination.AsSpan(), ref currentOffset);
    }

    internal static ReadOnlyMemory<char> GetChunk(RopeNode? node, int targetOffset, int length)
    {
        return GetNodeMemory(node, targetOffset, length);
    }

    private static RopeNode BuildFromString(ReadOnlyMemory<char> text)
    {
        // Text of up to LeafCapacity is wrapped without copying, and leaves share the caller's
        // memory. Example: 2500 chars become leaves of 1024, 1024 and 452.
        if (text.Length <= LeafCapacity)
            return new RopeLeaf(text);
        List<RopeNode> leaves = new((text.Length + LeafCapacity - 1) / LeafCapacity);
        int offset = 0;
        while (offset < text.Length)
        {
            int count = Math.Min(LeafCapacity, text.Length - offset);
            leaves.Add(new RopeLeaf(text.Slice(offset, count)));
            offset += count;
        }
        return BuildBalanced(leaves, 0, leaves.Count)!;
    }

    private void InsertNodeAt(int offset, RopeNode? node)
    {
        if (node == null)
            return;
        SplitAt(_root, offset, out RopeNode? a, out RopeNode? b);
        _root = ConcatNodes(ConcatNodes(a, node), b);
    }

    /// <summary>
    /// One step of the descent: the branch and the side taken. SplitAt rebuilds the path bottom-up
    /// from these.
    /// </summary>
    private readonly struct RopeFrame(RopeBranch branch, bool goLeft)
    {
        public readonly RopeBranch Branch = branch;
        public readonly bool GoLeft = goLeft;
    }

    /// <summary>
    /// Pending copy work: copy Count chars starting at Start within Node.
    /// </summary>
    private readonly struct SliceFrame(RopeNode node, int start, int count)
    {
        public readonly RopeNode Node = node;
        public readonly int Start = start;
        public readonly int Count = count;
    }
}
