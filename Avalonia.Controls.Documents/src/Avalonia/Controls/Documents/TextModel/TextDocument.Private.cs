/*
 * Private helpers behind TextDocument: one rebuilds a serialization snapshot after a sorted set of
 * offsets is removed, and three struct enumerators walk the TextNode tree over a half-open range
 * [from, to), each yielding a (node, start, end) tuple clipped to that range. NodeEnumerator
 * yields leaves in document order, BlockSpanEnumerator scans the root's direct children, and
 * KindSpanEnumerator yields the outermost nodes of one kind. Most of the remaining types are
 * disposable scopes that undo or finish document state on Dispose. The two stack-based enumerators
 * rent arrays from the shared ArrayPool and hand them back only when disposed.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls.Documents.TextModel
{
    public sealed partial class TextDocument
    {
        /// <summary>
        /// Rebuilds a snapshot subtree, shifting each offset left by the number of removed offsets
        /// before it. `removed` is binary searched, so it must be sorted ascending; each entry
        /// counts as one removed position. It returns null only for a footnote reference whose
        /// start is in the list. Example: removed = [3, 7] and a node spanning 5..10 gives start
        /// 5-1=4, end 10-2=8, len 4.
        /// </summary>
        internal static SnapshotNode? RemoveRangesFromSnapshot(SnapshotNode node, List<int> removed)
        {
            // Drop the node itself if it's a footnote reference at a removed offset.
            if (node is FootnoteReferenceSnapshotNode && removed.BinarySearch(node.StartOffset) >= 0)
                return null;

            // A removed entry equal to the offset itself is not counted, so an entry exactly at
            // StartOffset leaves the start unshifted.
            var startOffset = node.StartOffset - CountRemovedBefore(removed, node.StartOffset);
            var endOffset = node.EndOffset - CountRemovedBefore(removed, node.EndOffset);
            var len = endOffset - startOffset;

            // Leaves keep their original children list; only interior nodes have their children
            // filtered recursively.
            if (node.IsLeaf)
                return RebuildSnapshotNode(node, startOffset, len, node.Children);

            // The array is sized for the original child count, and filteredNodeCount tracks how
            // many survived. SnapshotNodeChildren therefore receives both the array and its used
            // length.
            var filteredNodes = new SnapshotNode[node.Children.Count];
            var filteredNodeCount = 0;
            for (var i = 0; i < node.Children.Count; i++)
            {
                var snapshotNode = RemoveRangesFromSnapshot(node.Children[i], removed);
                if (snapshotNode != null)
                    filteredNodes[filteredNodeCount++] = snapshotNode;
            }

            return RebuildSnapshotNode(
                node,
                startOffset,
                len,
                new SnapshotNodeChildren(filteredNodes, filteredNodeCount));
        }

        /// <summary>
        /// Counts entries strictly less than offset, assuming no duplicates. A hit's index equals
        /// the number of smaller entries, and a miss's complement is the insertion point. Example
        /// with [3, 7]: offset 7 is found at 1 and returns 1, while offset 8 is missed with ~2 and
        /// returns 2.
        /// </summary>
        internal static int CountRemovedBefore(List<int> removed, int offset)
        {
            var idx = removed.BinarySearch(offset);
            return idx < 0 ? ~idx : idx;
        }

        /// <summary>
        /// Holds the offsets collected during a deletion and passes them to RemoveFootnotesByIds on
        /// Dispose. The null-conditional makes a default instance a no-op.
        /// </summary>
        internal readonly struct DeletionScope : IDisposable
        {
            private readonly TextDocument document;
            private readonly List<int> removedOffsets;

            internal DeletionScope(TextDocument document, List<int> removed)
            {
                this.document = document;
                removedOffsets = removed;
            }

            public void Dispose() => document?.RemoveFootnotesByIds(removedOffsets);
        }

        /// <summary>
        /// Captures a root and a range; GetEnumerator2 creates a fresh NodeEnumerator over them
        /// each time it is called.
        /// </summary>
        internal readonly struct NodeCollection
        {
            private readonly TextNode rootNode;
            private readonly int startOffset;
            private readonly int endOffset;

            public NodeCollection(TextNode root, int from, int to)
            {
                rootNode = root;
                startOffset = from;
                endOffset = to;
            }

            public NodeEnumerator GetEnumerator2() => new NodeEnumerator(rootNode, startOffset, endOffset);

            // Prunes subtrees that don't overlap [startOffset, endOffset).
            public struct NodeEnumerator : IDisposable
            {
                /// <summary>
                /// This is only the requested size. The pool may hand back a larger array, so
                /// growth is triggered by stack.Length, not by this constant.
                /// </summary>
                private const int poolSize = 32;

                private readonly int startOffset;
                private readonly int endOffset;
                private TextNode?[]? stack;
                private int count;
                private (TextNode, int, int) current;

                public NodeEnumerator(TextNode? root, int from, int to)
                {
                    startOffset = from;
                    endOffset = to;
                    current = default;
                    stack = null;
                    count = 0;

                    // An empty or inverted range, or a null root, leaves stack null. MoveNext then
                    // returns false at once and Dispose does nothing.
                    if (from >= to || root == null)
                        return;

                    stack = ArrayPool<TextNode?>.Shared.Rent(poolSize);
                    stack[count++] = root;
                }

                public (TextNode, int, int) Current => current;

                /// <summary>
                /// Depth-first pre-order walk: pop a node, skip it if it lies outside the range,
                /// yield it clipped if it is a leaf, otherwise push its children. Interior nodes
                /// are never yielded. Example: with range [5, 12), a leaf spanning 10..20 yields
                /// (leaf, 10, 12).
                /// </summary>
                public bool MoveNext()
                {
                    if (stack == null)
                        return false;

                    while (count > 0)
                    {
                        var node = stack[--count]!;
                        var childStartOffset = node.AbsoluteOffset;
                        var childEndOffset = childStartOffset + node.Span.Length;

                        // With half-open intervals, a node ending exactly at startOffset or
                        // starting exactly at endOffset does not overlap. Skipping it prunes its
                        // whole subtree. A zero-length leaf strictly inside the range still passes
                        // and is yielded with start == end.
                        if (childEndOffset <= startOffset || childStartOffset >= endOffset)
                            continue;

                        // Descending = source document order when stack is unwound
                        if (node.Children.Count == 0)
                        {
                            var start = Math.Max(childStartOffset, startOffset);
                            var end = Math.Min(childEndOffset, endOffset);
                            current = (node, start, end);
                            return true;
                        }

                        var children = node.Children;
                        for (var i = children.Count - 1; i >= 0; i--)
                            PushChild(children[i]);
                    }

                    return false;
                }

                private void PushChild(TextNode node)
                {
                    if (stack == null)
                        return;

                    // When the stack is full, it rents one twice as large and copies the live
                    // entries. The old array is returned cleared so the pool keeps no node
                    // references.
                    if (count == stack.Length)
                    {
                        var newStack = ArrayPool<TextNode?>.Shared.Rent(stack.Length * 2);
                        Array.Copy(stack, 0, newStack, 0, count);
                        ArrayPool<TextNode?>.Shared.Return(stack, clearArray: true);
                        stack = newStack;
                    }

                    stack[count++] = node;
                }

                /// <summary>
                /// Nulling stack after returning it makes a second Dispose, or any later MoveNext,
                /// a no-op.
                /// </summary>
                public void Dispose()
                {
                    if (stack == null)
                        return;

                    ArrayPool<TextNode?>.Shared.Return(stack, clearArray: true);
                    stack = null;
                    count = 0;
                }
            }
        }

        internal readonly struct BlockSpanEnumerable
        {
            private readonly TextNode rootNode;
            private readonly int startOffset;
            private readonly int endOffset;

            public BlockSpanEnumerable(TextNode root, int from, int to)
            {
                rootNode = root;
                startOffset = from;
                endOffset = to;
            }

            public BlockSpanEnumerator GetEnumerator3() => new BlockSpanEnumerator(rootNode, startOffset, endOffset);

            /// <summary>
            /// Unlike the stack-based enumerators, this one does not descend: it visits only the
            /// root's direct children and rents nothing.
            /// </summary>
            public struct BlockSpanEnumerator
            {
                private readonly int startOffset;
                private readonly int endOffset;
                private TextNode? parent;
                private int index;
                private (TextNode, int, int) current;

                public BlockSpanEnumerator(TextNode? root, int from, int to)
                {
                    startOffset = from;
                    endOffset = to;
                    index = -1;
                    current = default;
                    parent = null;

                    if (from >= to || root == null || root.Children.Count == 0)
                        return;

                    parent = root;
                    // Only the first child's Block flag is tested. Later children are yielded
                    // without checking their kind.
                    if (parent.Children.Count <= 0 ||
                        !IsBlock(parent.Children[0]))
                    {
                        parent = null;
                        return;
                    }

                    // MoveNext increments before reading, so index starts one before the first
                    // child that ends after `from`. The binary search relies on the children being
                    // ordered by offset.
                    index = FindFirstEndingAfter(parent, from) - 1;
                }

                public (TextNode, int, int) Current => current;

                /// <summary>
                /// Stops at the first child starting at or after endOffset, which relies on sorted
                /// children. Example: children [0,4), [4,9), [9,15) and range [6,10) start at index
                /// 0. The walk yields (c1, 6, 9), then (c2, 9, 10), then returns false.
                /// </summary>
                public bool MoveNext()
                {
                    if (parent == null)
                        return false;

                    while (true)
                    {
                        index++;
                        if (index >= parent.Children.Count)
                            return false;

                        var child = parent.Children[index];
                        var startOffsetLocal = child.AbsoluteOffset;
                        var endOffsetLocal = startOffsetLocal + child.Span.Length;

                        if (startOffsetLocal >= endOffset)
                            return false;

                        if (endOffsetLocal <= startOffset)
                            continue;

                        var start = Math.Max(startOffsetLocal, startOffset);
                        var end = Math.Min(endOffsetLocal, endOffset);
                        current = (child, start, end);
                        return true;
                    }
                }

                /// <summary>
                /// Lower-bound binary search: returns the index of the first child whose end is
                /// greater than `from`, or Count if there is none.
                /// </summary>
                private static int FindFirstEndingAfter(TextNode node, int from)
                {
                    var children = node.Children;
                    var lo = 0;
                    var hi = children.Count - 1;
                    while (lo <= hi)
                    {
                        var mid = (lo + hi) >> 1;
                        var child = children[mid];

                        if (child.AbsoluteOffset + child.Span.Length <= from)
                            lo = mid + 1;
                        else
                            hi = mid - 1;
                    }

                    return lo;
                }

                private static bool IsBlock(TextNode s) =>
                    (s.Kind.Flags & NodeKindFlags.Block) != 0;
            }
        }

        internal readonly struct KindSpanEnumerable
        {
            private readonly TextNode rootNode;
            private readonly int startOffset;
            private readonly int endOffset;
            private readonly TextDocumentNodeKind kind;

            public KindSpanEnumerable(TextNode root, int from, int to, TextDocumentNodeKind kind)
            {
                rootNode = root;
                startOffset = from;
                endOffset = to;
                this.kind = kind;
            }

            public KindSpanEnumerator GetEnumerator4() => new KindSpanEnumerator(rootNode, startOffset, endOffset, kind);

            // Prunes subtrees that don't overlap [startOffset, endOffset).
            public struct KindSpanEnumerator : IDisposable
            {
                private const int poolSize = 32;

                private readonly int startOffset;
                private readonly int endOffset;
                private readonly TextDocumentNodeKind kind;
                private TextNode?[]? stack;
                private int count;
                private (TextNode, int, int) current;

                /// <summary>
                /// Works like NodeEnumerator, except that the match test is the node's Kind rather
                /// than being a leaf.
                /// </summary>
                public KindSpanEnumerator(TextNode? root, int from, int to, TextDocumentNodeKind kind)
                {
                    startOffset = from;
                    endOffset = to;
                    this.kind = kind;
                    current = default;
                    stack = null;
                    count = 0;

                    if (from >= to || root == null)
                        return;

                    stack = ArrayPool<TextNode?>.Shared.Rent(poolSize);
                    stack[count++] = root;
                }

                public (TextNode, int, int) Current => current;

                /// <summary>
                /// Yields the first node on each path whose Kind equals `kind` and does not descend
                /// into it, so same-kind nodes nested inside a match are not yielded. The root
                /// itself can match. Non-matching leaves are dropped.
                /// </summary>
                public bool MoveNext()
                {
                    if (stack == null)
                        return false;

                    while (count > 0)
                    {
                        var node = stack[--count]!;
                        var childStartOffset = node.AbsoluteOffset;
                        var childEndOffset = childStartOffset + node.Span.Length;

                        if (childEndOffset <= startOffset || childStartOffset >= endOffset)
                            continue;

                        if (node.Kind == kind)
                        {
                            var start = Math.Max(childStartOffset, startOffset);
                            var end = Math.Min(childEndOffset, endOffset);
                            current = (node, start, end);
                            return true;
                        }

                        var children = node.Children;
                        for (var i = children.Count - 1; i >= 0; i--)
                            PushChild(children[i]);
                    }

                    return false;
                }

                private void PushChild(TextNode node)
                {
                    if (stack == null)
                        return;

                    if (count == stack.Length)
                    {
                        var newStack = ArrayPool<TextNode?>.Shared.Rent(stack.Length * 2);
                        Array.Copy(stack, 0, newStack, 0, count);
                        ArrayPool<TextNode?>.Shared.Return(stack, clearArray: true);
                        stack = newStack;
                    }

                    stack[count++] = node;
                }

                public void Dispose()
                {
                    if (stack == null)
                        return;

                    ArrayPool<TextNode?>.Shared.Return(stack, clearArray: true);
                    stack = null;
                    count = 0;
                }
            }
        }

        /// <summary>
        /// Dispose decrements document.pendingOffset exactly once. Clearing the reference makes any
        /// repeated Dispose do nothing.
        /// </summary>
        private sealed class EditScope : IDisposable
        {
            private TextDocument? document;

            public EditScope(TextDocument document) => this.document = document;

            public void Dispose()
            {
                if (document == null)
                    return;

                document.pendingOffset--;
                document = null;
            }
        }

        /// <summary>
        /// Pairs a node with two optional lists of property/value tuples.
        /// </summary>
        private sealed class PropertyChangeSnapshot
        {
            private readonly TextNode snapshotNode;
            private readonly List<(AvaloniaProperty, object?)>? primaryValues;
            private readonly List<(AvaloniaProperty, object?)>? secondaryValues;

            public PropertyChangeSnapshot(TextNode node, List<(AvaloniaProperty, object?)>? primary,
                List<(AvaloniaProperty, object?)>? secondary)
            {
                snapshotNode = node;
                primaryValues = primary;
                secondaryValues = secondary;
            }

            public TextNode Node => snapshotNode;
            public List<(AvaloniaProperty, object?)>? PrimaryValues => primaryValues;
            public List<(AvaloniaProperty, object?)>? SecondaryValues => secondaryValues;

            /// <summary>
            /// This is true when either list exists, even if that list is empty.
            /// </summary>
            public bool HasValues => PrimaryValues != null || SecondaryValues != null;
        }

        /// <summary>
        /// Ends the document's current change through EndChange when the batch is disposed.
        /// </summary>
        private sealed class ChangeBatch : IDisposable
        {
            private readonly TextDocument document;
            private bool disposed;

            public ChangeBatch(TextDocument document)
            {
                this.document = document;
            }

            public void Dispose()
            {
                // The flag makes EndChange run once per batch, even when Dispose is called
                // more than once.
                if (disposed)
                    return;

                disposed = true;
                document.EndChange();
            }
        }

        /// <summary>
        /// On Dispose, writes the selection captured at construction back into document.selection,
        /// replacing whatever selection was set during the scope. The flag limits this to one
        /// restore.
        /// </summary>
        private sealed class SelectionContextScope : IDisposable
        {
            private readonly TextDocument document;
            private readonly TextSelection selection;
            private bool disposed;

            public SelectionContextScope(TextDocument document, TextSelection originalSelection)
            {
                this.document = document;
                selection = originalSelection;
            }

            public void Dispose()
            {
                if (disposed)
                    return;

                disposed = true;
                document.selection = selection;
            }
        }

        /// <summary>
        /// A ref struct so it can hold a ref field pointing at the caller's bool.
        /// </summary>
        internal ref struct ChangeScope
        {
            private ref bool flagRef;
            private readonly bool isSet;

            /// <summary>
            /// Raises the flag for the scope's lifetime; a scope opened while the flag is already up
            /// leaves it up when it ends.
            /// </summary>
            public ChangeScope(ref bool flag)
            {
                flagRef = ref flag;
                // Records whether this scope raised the flag. Only then does Dispose lower it, so
                // nested scopes do not clear an outer scope's flag.
                isSet = !flag;
                flag = true;
            }

            public void Dispose()
            {
                // A default instance has a null ref and isSet false, so its Dispose leaves
                // everything untouched.
                if (isSet && !System.Runtime.CompilerServices.Unsafe.IsNullRef(ref flagRef))
                    flagRef = false;
            }

        }
    }
}
