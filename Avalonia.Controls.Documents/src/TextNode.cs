/*
 * Maintains a tree of text nodes, each covering a length of document text, with start offsets
 * relative to the parent computed lazily and absolute offsets cached against the owning document's
 * change version. A node either has an attached element as its Owner, or holds a pending snapshot
 * or block placeholder. Materialize turns that pending state into an element on demand and inserts
 * it into the parent's logical children in tree order. Child mutations keep each child's index in
 * its parent current and lower the parent's offset cursor, so stale offsets get recomputed. They
 * then call InvalidateDocument, which bumps the document's change version or, when the node is
 * detached, resets only that node's absolute-offset stamp.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.LogicalTree;

/// <summary>
/// Node of the text tree. Its model element is either attached as the <see cref="Owner"/>
/// or held as a pending <see cref="SnapshotNode"/>.
/// </summary>
internal sealed class TextNode
{
    private AvaloniaObject? _avaloniaObject;
    /// <summary>
    /// Valid only while _absoluteStartStamp equals the document's current ChangeVersion.
    /// </summary>
    private int _cachedAbsoluteStart;
    /// <summary>
    /// Start relative to the parent; read as-is only while this node's index is below the parent's
    /// _childStartCursor.
    /// </summary>
    private int _offset;
    /// <summary>
    /// Number of leading children whose _offset is current; StartOffset fills in the rest on
    /// demand, and mutations lower this value.
    /// </summary>
    private int _childStartCursor;
    private TextDocument? _document;
    private SnapshotNode? _snapshot;
    /// <summary>
    /// Run by Materialize after formatting is applied, to copy the rest of the snapshot into the
    /// new element.
    /// </summary>
    private Action<RichTextElement, SnapshotNode>? _snapshotHydrator;
    /// <summary>
    /// Stands for a default block snapshot that GetPendingSnapshot and TakePendingSnapshot build on
    /// request.
    /// </summary>
    private bool _blockPlaceholder;
    private List<TextNode>? _children;
    private readonly TextDocumentNodeKind _kind;
    private TextNode? _parent;
    private int _length;
    public TextDocumentNodeKind Kind => _kind;
    internal TextNode? Parent { get => _parent; private set => _parent = value; }
    internal IReadOnlyList<TextNode> Children => _children ?? s_emptyChildren;
    internal bool HasChildren => _children is { Count: > 0 };
    internal int Length { get => _length; private set => _length = value; }
    internal int StartOffset
    {
        get
        {
            var parent = Parent;
            if (parent is null || _indexInParent <= 0)
                return 0;

            // Children before the cursor already have their offset filled in.
            if (_indexInParent < parent._childStartCursor)
            {
                return _offset;
            }

            // Walks forward from the cursor, storing offsets up to this child. Example: lengths 2,
            // 5, 3 with cursor 1 and this at index 2 gives child 1 offset 2, this offset 7, and
            // cursor 3.
            List<TextNode> children = parent._children!;
            int start = parent._childStartCursor;
            int currentOffset = start == 0 ? 0 : children[start - 1]._offset + children[start - 1].Length;

            while (true)
            {
                TextNode child = children[start];
                child._offset = currentOffset;
                if (start == _indexInParent)
                    break;

                currentOffset += child.Length;
                start++;
            }

            // Later calls for this child or earlier siblings now take the cached branch.
            parent._childStartCursor = _indexInParent + 1;
            return currentOffset;
        }
    }

    internal int EndOffset => StartOffset + Length;
    internal TextSpan Span => new(StartOffset, Length);
    internal bool HasPendingSnapshot => _snapshot is not null || _blockPlaceholder;
    internal RichTextElement? RichElement => _avaloniaObject as RichTextElement;

    /// <summary>
    /// Taken from a materialized Section, else from a pending section snapshot, else default.
    /// </summary>
    internal PageBandReferences PageBandReferences
    {
        get
        {
            if (_avaloniaObject is Section section)
                return section.GetPageBandReferences();

            if (GetPendingSnapshot() is SectionSnapshotNode snapshot)
                return snapshot.PageBandReferences;

            return default;
        }
    }

    internal SectionPageSetup PageSetup
    {
        get
        {
            if (_avaloniaObject is Section section)
                return section.GetPageSetup();

            if (GetPendingSnapshot() is SectionSnapshotNode snapshot)
                return snapshot.PageSetup;

            return default;
        }
    }

    internal void ClearPageBandsMatching(Guid bandId)
    {
        // Only rewrites an unmaterialized section snapshot; a materialized Section is left alone.
        if (_avaloniaObject is not null || GetPendingSnapshot() is not SectionSnapshotNode section)
            return;

        PageBandReferences original = section.PageBandReferences;
        PageBandReferences updated = original;
        // Clears every role and rule slot that points at the given band.
        foreach ((PageBandRole role, PageBandRule rule) in PageBandReferences.Slots)
        {
            if (updated[role, rule] == bandId)
                updated = updated.With(role, rule, null);
        }

        // Nothing matched, so the existing snapshot is kept.
        if (updated == original)
            return;

        // Rebuilds the immutable snapshot with the other fields and the same hydrator, so a later
        // Materialize still sees them.
        SetPendingSnapshot(
            new SectionSnapshotNode(
                section.StartOffset,
                section.Length,
                section.BlockFormatting,
                section.PageSetup,
                section.Children,
                section.TextElementFormatting,
                updated)
            {
                FormatMetadata = section.FormatMetadata,
                CustomData = section.CustomData
            },
            _snapshotHydrator);
    }

    public int AbsoluteOffset
    {
        get
        {
            // Without a document the stamp check fails, so the offset is recomputed on every call.
            long version = _document?.ChangeVersion ?? -1L;
            if (_document is not null && _absoluteStartStamp == version)
                return _cachedAbsoluteStart;

            // Sums this node's span start and each ancestor's, since each start is relative to its
            // parent.
            int offset = Span.RelativeStart;
            for (TextNode? node = Parent; node is not null; node = node.Parent)
                offset += node.Span.RelativeStart;

            _cachedAbsoluteStart = offset;
            _absoluteStartStamp = version;
            return offset;
        }
    }

    public int AbsoluteEndOffset => AbsoluteOffset + Span.Length;
    internal bool HasNoChildren => _children is null || _children.Count == 0;
    internal bool IsRoot => Parent is null;

    /// <summary>
    /// Having a document reference is not enough; the chain of parents must end at that document's
    /// root node.
    /// </summary>
    internal bool IsAttachedToDocument
    {
        get
        {
            if (_document is null)
                return false;

            TextNode node = this;
            while (node.Parent is not null)
                node = node.Parent;

            return ReferenceEquals(node, _document.RootNode);
        }
    }

    public AvaloniaObject? Owner => _avaloniaObject;
    internal TextNode? NextSibling
    {
        get
        {
            if (Parent is null)
                return null;

            int index = _indexInParent;
            // Returns null for the last child and for a node not indexed in a parent.
            if (index < 0 || index >= Parent.Children.Count - 1)
                return null;

            return Parent.Children[index + 1];
        }
    }

    internal TextNode? PreviousSibling
    {
        get
        {
            if (Parent is null)
                return null;

            int index = _indexInParent;
            if (index <= 0)
                return null;

            return Parent.Children[index - 1];
        }
    }

    /// <summary>
    /// Compared with the document's ChangeVersion; -1 means no cached absolute offset.
    /// </summary>
    private long _absoluteStartStamp = -1;
    /// <summary>
    /// Position in the parent's list; -1 while detached, kept current by every insert and remove.
    /// </summary>
    private int _indexInParent = -1;

    internal TextNode(TextDocumentNodeKind kind, TextSpan span)
    {
        _kind = kind;
        // Only the length is stored; the span start is ignored because offsets come from the
        // node's position among its siblings.
        Length = span.Length;
    }

    internal void SetOwner(AvaloniaObject value)
    {
        _avaloniaObject = value;
    }

    /// <summary>
    /// Only clears when the given object is still the owner, so a stale owner cannot detach a newer
    /// one.
    /// </summary>
    internal void ClearOwner(AvaloniaObject value)
    {
        if (ReferenceEquals(_avaloniaObject, value))
            _avaloniaObject = null;
    }

    /// <summary>
    /// Replaces any block placeholder; a null hydrator means only formatting is applied on
    /// materialization.
    /// </summary>
    internal void SetPendingSnapshot(SnapshotNode node, Action<RichTextElement, SnapshotNode>? hydrator = null)
    {
        _snapshot = node;
        _snapshotHydrator = hydrator;
        _blockPlaceholder = false;
    }

    internal void MarkPendingBlock()
    {
        _snapshot = null;
        _snapshotHydrator = null;
        _blockPlaceholder = true;
    }

    internal void ClearPending()
    {
        _snapshot = null;
        _snapshotHydrator = null;
        _blockPlaceholder = false;
    }

    internal SnapshotNode? GetPendingSnapshot()
    {
        if (_snapshot is not null)
            return _snapshot;

        // Builds a new default block snapshot each time; nothing is cached.
        if (_blockPlaceholder)
            return new BlockSnapshotNode(
                Kind,
                AbsoluteOffset,
                Length,
                BlockFormatting.Default,
                SnapshotNode.EmptyChildren,
                default);

        return null;
    }

    /// <summary>
    /// Unlike GetPendingSnapshot, clears all pending state, so a second call returns null.
    /// </summary>
    internal SnapshotNode? TakePendingSnapshot()
    {
        SnapshotNode? snapshot = _snapshot;
        _snapshot = null;
        _snapshotHydrator = null;

        if (snapshot is not null)
            return snapshot;

        if (_blockPlaceholder)
        {
            _blockPlaceholder = false;
            return new BlockSnapshotNode(
                Kind,
                AbsoluteOffset,
                Length,
                BlockFormatting.Default,
                SnapshotNode.EmptyChildren,
                default);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the node is not in a document or its kind has no element type; in the
    /// latter case the pending state stays as it was.
    /// </summary>
    internal RichTextElement? Materialize()
    {
        if (_avaloniaObject is RichTextElement element)
            return element;

        if (_document is null)
            return null;

        RichTextElement? hydrated = TextDocument.CreateElement2(Kind);
        if (hydrated is null)
            return null;

        // Pending state is cleared and the owner set before attaching, so a re-entrant Materialize
        // returns this same element instead of creating another.
        SnapshotNode? snapshot = _snapshot;
        Action<RichTextElement, SnapshotNode>? hydrator = _snapshotHydrator;
        _snapshot = null;
        _snapshotHydrator = null;
        _blockPlaceholder = false;
        SetOwner(hydrated);

        if (snapshot is not null)
        {
            TextDocument.ApplyFormatting(hydrated, snapshot);
            hydrator?.Invoke(hydrated, snapshot);
        }

        // Attach, logical insertion and notification run inside one normalizing scope, which is
        // disposed even if one of them throws.
        TextDocument.ChangeScope edit = _document.BeginNormalizingScope();
        try
        {
            hydrated.Attach(_document, this);
            // May materialize the parent first, so ancestors become elements from the top down as
            // needed.
            InsertIntoParentLogicalChildren(hydrated);
            hydrated.OnDocumentChanged(_document);
        }
        finally
        {
            edit.Dispose();
        }

        return hydrated;
    }

    private void InsertIntoParentLogicalChildren(RichTextElement element)
    {
        if (Parent is null)
            return;

        AvaloniaObject? ownerObject = Parent.Owner;
        if (ownerObject is null)
        {
            ownerObject = Parent.Materialize();
        }

        // Owners that do not expose logical children get no insertion.
        if (ownerObject is IHasLogicalChildren container)
        {
            IAvaloniaList<ILogical> collection = container.LogicalChildren;
            int insertIndex = GetRootLogicalInsertIndex(collection);
            if (insertIndex >= 0 && insertIndex <= collection.Count)
                collection.Insert(insertIndex, element);
            else
                collection.Add(element);
        }
    }

    /// <summary>
    /// Inserts before the first later sibling whose element is already in the collection, so
    /// logical order matches node order even when siblings materialize out of order; otherwise
    /// appends.
    /// </summary>
    private int GetRootLogicalInsertIndex(IList<ILogical> collection)
    {
        int myIndex = GetIndexInParent();
        if (myIndex < 0)
            return collection.Count;

        for (int i = myIndex + 1; i < Parent!.Children.Count; i++)
        {
            TextNode sibling = Parent.Children[i];
            if (sibling.Owner is RichTextElement siblingElement)
            {
                int insertionIndex = collection.IndexOf(siblingElement);
                if (insertionIndex >= 0)
                    return insertionIndex;
            }
        }

        return collection.Count;
    }

    /// <summary>
    /// The child is attached to this node's document and its parent is set through SetParent, which
    /// invalidates.
    /// </summary>
    internal void AppendChild(TextNode child)
    {
        List<TextNode> children = _children ?? (_children = []);
        int index = children.Count;
        child._indexInParent = index;
        // Writes the child's offset only if all earlier siblings are current.
        UpdateChildStartCursorForAppend(child, children, index);

        if (_document is not null)
            child.AttachToDocument(_document);

        child.SetParent(this);

        children.Add(child);
    }

    private void UpdateChildStartCursorForAppend(
        TextNode child,
        List<TextNode> children,
        int index)
    {
        // If earlier offsets are stale, the child's offset is left for StartOffset to compute
        // later.
        if (_childStartCursor != index)
            return;

        child._offset = index == 0 ? 0 : children[index - 1]._offset + children[index - 1].Length;
        _childStartCursor = index + 1;
    }

    /// <summary>
    /// Sets the parent directly: no document attach and no invalidation.
    /// </summary>
    internal void AppendChildUnnotified(TextNode child)
    {
        List<TextNode> children = _children ?? (_children = []);
        int index = children.Count;
        child._indexInParent = index;
        UpdateChildStartCursorForAppend(child, children, index);

        child.Parent = this;

        children.Add(child);
    }

    /// <summary>
    /// Adds a batch and invalidates once at the end instead of once per child.
    /// </summary>
    internal void AppendChildren(List<TextNode> items)
    {
        if (items.Count == 0)
            return;

        List<TextNode> children = _children ?? (_children = []);
        int oldCount = children.Count;

        // Offsets are written only when every existing child's offset is current; otherwise the
        // cursor stays put and offsets are computed later.
        bool trustCursor = _childStartCursor == oldCount;
        int offset = 0;
        if (trustCursor && oldCount > 0)
        {
            offset = children[oldCount - 1]._offset + children[oldCount - 1].Length;
        }

        for (int i = 0; i < items.Count; i++)
        {
            TextNode child = items[i];
            child._indexInParent = oldCount + i;
            if (trustCursor)
            {
                child._offset = offset;
                offset += child.Length;
            }

            child.Parent = this;

            if (_document is not null)
                child.AttachToDocument(_document);

            children.Add(child);
        }

        if (trustCursor)
            _childStartCursor = oldCount + items.Count;

        InvalidateDocument();
    }

    /// <summary>
    /// Appending at the end keeps the cursor; inserting in the middle lowers it to the index so
    /// offsets from there on get recomputed.
    /// </summary>
    internal void InsertChild(int index, TextNode child)
    {
        List<TextNode> children = _children ?? (_children = []);

        child._indexInParent = index;

        if (index == children.Count)
        {
            UpdateChildStartCursorForAppend(child, children, index);
        }
        else
        {
            if (_childStartCursor > index)
                _childStartCursor = index;
        }

        if (_document is not null)
            child.AttachToDocument(_document);

        child.SetParent(this);

        children.Insert(index, child);

        // Shifts the stored index of every later sibling by one.
        for (int i = index + 1; i < children.Count; i++)
        {
            TextNode currentChild = children[i];
            currentChild._indexInParent = i;
        }
    }

    /// <summary>
    /// Does nothing if the node is not a child. When the stored index does not point at the child,
    /// falls back to a linear search.
    /// </summary>
    internal void RemoveChild(TextNode child)
    {
        if (_children is null)
            return;

        int index = child._indexInParent;
        if (index < 0 || index >= _children.Count || !ReferenceEquals(_children[index], child))
            index = _children.IndexOf(child);

        if (index < 0)
            return;

        _children.RemoveAt(index);

        for (int i = index; i < _children.Count; i++)
        {
            TextNode currentChild = _children[i];
            currentChild._indexInParent = i;
        }

        // Shrinks storage once the count drops below a quarter of capacity, e.g. 3 children with
        // capacity 16; an empty list is not trimmed.
        if (_children.Count > 0 && _children.Count < (_children.Capacity >> 2))
        {
            _children.TrimExcess();
        }

        child._indexInParent = -1;

        child.SetParent(null);
        // Offsets from the removed position onward are stale.
        if (_childStartCursor > index)
            _childStartCursor = index;

        InvalidateDocument();
    }

    internal void RemoveChildAt(int index)
    {
        // Same exception as an out-of-range index on an existing list.
        if (_children is null)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        TextNode child = _children[index];
        _children.RemoveAt(index);
        child._indexInParent = -1;

        child.SetParent(null);

        for (int i = index; i < _children.Count; i++)
        {
            TextNode currentChild = _children[i];
            currentChild._indexInParent = i;
        }

        if (_children.Count > 0 && _children.Count < (_children.Capacity >> 2))
        {
            _children.TrimExcess();
        }

        if (_childStartCursor > index)
            _childStartCursor = index;

        InvalidateDocument();
    }

    /// <summary>
    /// Attached: bumping the version invalidates every cached absolute offset in the document.
    /// Detached: resets the stamp of every node in the subtree.
    /// </summary>
    internal void InvalidateOffsets()
    {
        if (_document is not null)
        {
            InvalidateDocument();
            return;
        }

        _absoluteStartStamp = -1;

        if (_children is null)
            return;

        foreach (TextNode child in _children)
            child.InvalidateOffsets();
    }

    internal void SetSpan(TextSpan span)
    {
        SetLength(span.Length);
    }

    /// <summary>
    /// This node's own offset stays valid; the cursor drops to just past it, so only later siblings
    /// are recomputed.
    /// </summary>
    internal void SetLength(int length)
    {
        if (Length == length)
            return;

        Length = length;

        TextNode? parent = Parent;
        if (parent is not null && parent._childStartCursor > _indexInParent + 1)
            parent._childStartCursor = _indexInParent + 1;

        InvalidateDocument();
    }

    internal int GetIndexInParent()
    {
        return _indexInParent;
    }

    /// <summary>
    /// Child indices from the root down to this node; the root gets an empty array.
    /// </summary>
    internal int[] GetPath()
    {
        int count = 0;

        for (TextNode current = this; current.Parent is not null; current = current.Parent)
            count++;

        if (count == 0)
            return [];

        int[] path = new int[count];
        TextNode node = this;
        for (int i = count - 1; i >= 0; i--)
        {
            path[i] = node._indexInParent;
            node = node.Parent!;
        }

        return path;
    }

    /// <summary>
    /// Binary search over the children's spans. For lengths 3 and 4 with offset 3, the default
    /// returns the second child; with preferStart, the first child is matched.
    /// </summary>
    internal TextNode? FindChildAt(int offset, bool preferStart = false)
    {
        IReadOnlyList<TextNode> children = Children;
        int lo = 0;
        int hi = children.Count - 1;

        while (lo <= hi)
        {
            int mid = (lo + hi) >> 1;
            TextNode child = children[mid];

            if (offset < child.StartOffset)
            {
                hi = mid - 1;
                continue;
            }

            // A zero-length child matches an offset equal to its end. Without preferStart, an
            // offset at the end of a non-empty last child returns null.
            if (offset > child.EndOffset || (!preferStart && offset == child.EndOffset && child.Length > 0))
            {
                lo = mid + 1;
                continue;
            }

            return child;
        }

        return null;
    }

    /// <summary>
    /// Sets the document on the whole subtree but does not invalidate.
    /// </summary>
    internal void AttachToDocument(TextDocument document)
    {
        _document = document;

        if (_children is null)
            return;

        foreach (TextNode child in _children)
            child.AttachToDocument(document);
    }

    internal void SetParent(TextNode? parent)
    {
        Parent = parent;
        InvalidateDocument();
    }

    /// <summary>
    /// Detached nodes only reset their own stamp; descendants keep theirs.
    /// </summary>
    internal void InvalidateDocument()
    {
        if (_document is not null)
        {
            _document.IncrementChangeVersion();
            return;
        }

        _absoluteStartStamp = -1;
    }

    internal void Invalidate()
    {
        InvalidateDocument();
    }

    private static readonly IReadOnlyList<TextNode> s_emptyChildren = Array.Empty<TextNode>();
}
