/*
 * Holds the rich-text children of an owner element in one of two stores: a fallback list while the
 * owner is not attached to a document, or the child nodes of the owner's caret node once it is.
 * Each public member checks attachment first and then works on whichever store is active, while
 * keeping the owner's logical children in the same order. Moving an element between collections
 * goes through DetachFromCurrentHost, which removes the element's node from its old document and
 * asks its old host to drop it through Visit. SyncToDocument acts only once the owner is attached,
 * and it moves the fallback list into the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.LogicalTree;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Collection of <see cref="RichTextElement"/> owned by an element. Elements are collected as logical children of the owner.
    /// If the owner is attached to a document, the element nodes of the document model are used as backing store.
    /// Otherwise, <see cref="_items"/> is used as fallback until attached.
    /// </summary>
    [WhitespaceSignificantCollection]
    public class RichTextElementCollection<T> : IList<T>, IReadOnlyList<T>, IRichTextVisitor where T : RichTextElement
    {
        /// <summary>
        /// Gets the owner element of this collection (or in particular its children).
        /// </summary>
        private readonly AvaloniaObject _owner;

        /// <summary>
        /// Gets the owner when it can be attached to a document (rather than <c>null</c>).
        /// </summary>
        private readonly IDocumentAttachment? _attachment;

        /// <summary>
        /// Hidden from editor completion; on an empty collection it returns default, which is null
        /// for this reference-type constraint.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public T? FirstOrDefault()
        {
            // Count and the indexer both pick the active store, so this reads the first element
            // from the document nodes or from the list.
            return Count > 0 ? this[0] : default;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public T? LastOrDefault()
        {
            return Count > 0 ? this[Count - 1] : default;
        }

        /// <summary>
        /// Gets the backing store (before attached to a document).
        /// </summary>
        private readonly List<T> _items = [];

        /// <summary>
        /// A null owner throws. An owner that does not implement IDocumentAttachment leaves
        /// _attachment null, so every member then uses only the fallback list.
        /// </summary>
        public RichTextElementCollection(AvaloniaObject owner)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _attachment = owner as IDocumentAttachment;
        }

        /// <summary>
        /// Gets the owner element of this collection (or in particular its children).
        /// </summary>
        protected AvaloniaObject Owner => _owner;

        /// <summary>
        /// The caret node's children are counted only when the owner is attached and has a caret.
        /// An attached owner with no caret falls back to the list's count.
        /// </summary>
        public int Count => _attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node ? node.Children.Count : _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get
            {
                // The unsigned cast rejects negative indexes and indexes at or past Count in one
                // comparison, because -1 becomes 4294967295.
                if ((uint)index >= (uint)Count)
                    throw new ArgumentOutOfRangeException(nameof(index));

                if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node)
                {
                    TextNode child = node.Children[index];
                    // A node that has no element gets one from Materialize. A node that yields
                    // neither throws, and an element that is not a T fails the cast.
                    return (T)(child.Owner ?? child.Materialize() ?? throw new InvalidOperationException("Node has no element"));
                }

                return _items[index];
            }
            set
            {
                if ((uint)index >= (uint)Count)
                    throw new ArgumentOutOfRangeException(nameof(index));
                // Replacement is a removal followed by an insert at the same index, so the old
                // element leaves the store and the logical tree before the new one goes in.
                RemoveAt(index);
                Insert(index, value);
            }
        }

        public void Add(T item)
        {
            if (item is null)
                throw new ArgumentNullException(nameof(item));

            // The validation hooks run before any state changes, so a subclass can reject an item
            // by throwing; Add validates against the end position, which is Count.
            ValidateChild(item);
            ValidateChildAt(item, Count);

            AddItem(item);
        }

        private void AddItem(T item)
        {
            // True when the item's node is already a child of the caret in the owner's document; its
            // node is then left in place rather than removed and re-inserted.
            var sameDocument = item is RichTextElement { IsAttachedToDocument: true } && _attachment?.IsAttachedToDocument == true && ReferenceEquals(((RichTextElement)item).TextDocument, _attachment.TextDocument) && item.Model?.Parent == _attachment.Caret;
            // Detaching first removes the item's node from any other document and drops it from
            // another collection's fallback list, so an element is held by only one store at a
            // time.
            DetachFromCurrentHost(item, sameDocument);

            // The item leaves the logical children of a different previous parent before it joins
            // the owner's logical children.
            if (((StyledElement)item).Parent is not null && !ReferenceEquals(((StyledElement)item).Parent, _owner) && ((StyledElement)item).Parent is IHasLogicalChildren previousParent)
                previousParent.LogicalChildren.Remove(item);

            if (_owner is IHasLogicalChildren ownerChildren)
                ownerChildren.LogicalChildren.Add(item);

            if (_attachment?.IsAttachedToDocument == true && _attachment.TextDocument is { } document)
            {
                // When the item's node is already under the caret, only the logical children change
                // and the node tree is left alone.
                if (!sameDocument && _attachment.Caret is { } node)
                {
                    // Every node edit for one add happens inside a single change scope on the
                    // caret node.
                    using (document.BeginNodeChange(node))
                    {
                        if (_owner is RichTextElement ownerElement)
                        {
                            // With an element owner, the document creates the child node and
                            // places it.
                            document.AppendChildElement(ownerElement, item, 0);
                        }
                        else
                        {
                            // Otherwise a zero-length node is built at the caret node's relative
                            // end, appended to the caret node, and then registered with the
                            // document against the item.
                            TextNode line = TextNodeFactory.CreateFromElement(item, new TextSpan(node.Span.RelativeEnd, 0));
                            node.AppendChild(line);
                            document.InsertElement(line, item);
                        }
                    }
                }
            }
            else
            {
                if (_owner is RichTextElement ownerElement)
                {
                    // While unattached, the element records the owner as its parent and this
                    // collection as its host. DetachFromCurrentHost later uses that host to find
                    // the element and notify the collection.
                    item.Parent = ownerElement;
                }
                item.Host = this;
                _items.Add(item);
            }
        }

        private void DetachFromCurrentHost(T item, bool sameDocument)
        {
            // An attached item has its node subtree removed from its document only when that node
            // is not already under this caret.
            if (item.IsAttachedToDocument && !sameDocument && item.TextDocument is { } document && item.Model is { } node)
            {
                document.RemoveNodeSubtree(node);
            }

            // Another host removes the item from its fallback list through Visit; a host that is
            // this collection is skipped.
            if (item.Host is { } host && !ReferenceEquals(host, this))
                host.Visit(item);
        }

        /// <summary>
        /// Another collection calls this when it takes over an element. The element is dropped from
        /// the fallback list, and Parent and Host are cleared only if the element was really in
        /// that list.
        /// </summary>
        void IRichTextVisitor.Visit(RichTextElement element)
        {
            if (element is T item && _items.Remove(item))
            {
                if (element.Parent is not null)
                    element.Parent = null;
                element.Host = null;
            }
        }

        public void Insert(int index, T item)
        {
            if (item is null)
                throw new ArgumentNullException(nameof(item));
            // Insert allows index == Count, which appends, unlike the indexer.
            if ((uint)index > (uint)Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            ValidateChild(item);
            ValidateChildAt(item, index);

            var sameDocument = item is RichTextElement { IsAttachedToDocument: true } && _attachment?.IsAttachedToDocument == true && ReferenceEquals(item.TextDocument, _attachment.TextDocument) && item.Model?.Parent == _attachment.Caret;
            DetachFromCurrentHost(item, sameDocument);

            if (((StyledElement)item).Parent is not null && !ReferenceEquals(((StyledElement)item).Parent, _owner) && ((StyledElement)item).Parent is IHasLogicalChildren previousParent)
                previousParent.LogicalChildren.Remove(item);

            if (_owner is IHasLogicalChildren ownerChildren)
                ownerChildren.LogicalChildren.Insert(GetLogicalInsertIndex(ownerChildren.LogicalChildren, index), item);

            if (_attachment?.IsAttachedToDocument == true && _attachment.TextDocument is { } document)
            {
                if (!sameDocument && _attachment.Caret is { } node)
                {
                    using (document.BeginNodeChange(node))
                    {
                        if (_owner is RichTextElement ownerElement)
                        {
                            document.InsertChildElement(ownerElement, index, item, 0);
                        }
                        else
                        {
                            // Unlike AddItem, the new node's span starts at 0 rather than at the
                            // caret's relative end.
                            TextNode line = TextNodeFactory.CreateFromElement(item, new TextSpan(0, 0));
                            node.InsertChild(index, line);
                            document.InsertElement(line, item);
                        }
                    }
                }
            }
            else
            {
                if (_owner is RichTextElement ownerElement)
                {
                    item.Parent = ownerElement;
                }
                item.Host = this;
                _items.Insert(index, item);
            }
        }

        /// <summary>
        /// Finds where a new item at index belongs among the owner's logical children, which may
        /// also hold other children. It uses the logical position of the first stored item at or
        /// after index. For example, logical children [X, A, B, C] with store [A, B, C] and index 1
        /// find B at position 2, so the item goes between A and B. If no such item is found, the
        /// new item goes last.
        /// </summary>
        private int GetLogicalInsertIndex(IList<ILogical> logicalChildren, int index)
        {
            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node)
            {
                var children = node.Children;
                for (var i = index; i < children.Count; ++i)
                {
                    // Nodes that have no element yet are skipped rather than materialized.
                    if ((children[i].Owner as ILogical) is { } logical)
                    {
                        var logicalIndex = logicalChildren.IndexOf(logical);
                        if (logicalIndex >= 0)
                            return logicalIndex;
                    }
                }
            }
            else
            {
                for (var i = index; i < _items.Count; ++i)
                {
                    var logicalIndex = logicalChildren.IndexOf(_items[i]);
                    if (logicalIndex >= 0)
                        return logicalIndex;
                }
            }

            return logicalChildren.Count;
        }

        public bool Remove(T item)
        {
            if (item is null)
                return false;

            var removed = false;

            if (_attachment?.IsAttachedToDocument == true && _attachment.TextDocument is { } document)
            {
                // While attached, an item counts as a member only if its node's parent is the
                // caret node; in every other case this returns false and changes nothing.
                if (item.Model?.Parent != _attachment.Caret)
                    return false;

                if (_attachment.Caret is { } node)
                {
                    using (document.BeginNodeChange(node))
                    {
                        // Element owners remove by element through the document; other owners
                        // remove the item's own node subtree.
                        if (_owner is RichTextElement)
                        {
                            document.RemoveElementSubtree(item);
                        }
                        else if (item.Model is { } line)
                        {
                            document.RemoveNodeSubtree(line);
                        }
                    }
                    removed = true;
                }
            }
            else if (_items.Remove(item))
            {
                if (item.Parent is not null)
                    item.Parent = null;
                item.Host = null;
                removed = true;
            }

            // Logical children are touched only once a removal has really happened.
            if (removed && _owner is IHasLogicalChildren ownerChildren)
                ownerChildren.LogicalChildren.Remove(item);

            return removed;
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored rather than throwing, unlike the indexer.
            if ((uint)index >= (uint)Count)
                return;

            T? removed = null;

            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node && _attachment.TextDocument is { } document)
            {
                var children = node.Children;
                if (index is >= 0 && index < children.Count)
                {
                    // A child node that has no element is left in place, and nothing is removed.
                    if (children[index].Owner is { } element)
                    {
                        // removed stays null if the element is not a T. Its node is still removed,
                        // but its logical child is not.
                        removed = element as T;

                        using (document.BeginNodeChange(node))
                        {
                            if (_owner is RichTextElement)
                            {
                                document.RemoveElementSubtree((RichTextElement)element);
                            }
                            else
                            {
                                TextNode line = ((RichTextElement)element).Model!;
                                document.RemoveNodeSubtree(line);
                            }
                        }
                    }
                }
            }
            else if (index is >= 0 && index < _items.Count)
            {
                removed = _items[index];

                if (removed.Parent is not null)
                    removed.Parent = null;
                removed.Host = null;

                _items.RemoveAt(index);
            }

            if (removed is not null && _owner is IHasLogicalChildren ownerChildren)
                ownerChildren.LogicalChildren.Remove(removed);
        }

        public void Clear()
        {
            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node && _attachment.TextDocument is { } document)
            {
                using (document.BeginNodeChange(node))
                {
                    // Count is read again on each pass, so removing the first child subtree
                    // repeatedly ends once the caret node has no children left.
                    while (Count > 0)
                    {
                        var line = node.Children[0];
                        document.RemoveNodeSubtree(line);
                    }
                }
            }
            else
            {
                foreach (var element in _items)
                {
                    if (element.Parent is not null)
                        element.Parent = null;
                    element.Host = null;
                }

                _items.Clear();
            }

            // Every logical child of the owner is cleared, not only those that came from this
            // collection.
            if (_owner is IHasLogicalChildren ownerChildren)
                ownerChildren.LogicalChildren.Clear();
        }

        public bool Contains(T item)
        {
            if (item is null)
                return false;
            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node)
                return item.Model?.Parent == node;

            return _items.Contains(item);
        }

        public int IndexOf(T item)
        {
            if (item is null)
                return -1;
            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node)
            {
                var line = item.Model;
                if (line is null || line.Parent != node)
                    return -1;

                return line.GetIndexInParent();
            }

            return _items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Goes through GetEnumerator, so the array receives the same elements that enumeration
            // yields.
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (_attachment?.IsAttachedToDocument == true && _attachment.Caret is { } node)
            {
                foreach (var line in node.Children)
                {
                    // Nodes are materialized on demand. Any node whose element is not a T is
                    // skipped here, instead of failing as it does in the indexer.
                    if ((line.Owner ?? line.Materialize()) is T x)
                        yield return x;
                }
            }
            else
            {
                foreach (var element in _items)
                    yield return element;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Each item goes through Add one at a time, with its validation and detaching.
            foreach (var item in items)
                Add(item);
        }

        public T? FirstOrNull()
        {
            return Count != 0 ? this[0] : default;
        }

        public T? LastOrNull()
        {
            return Count != 0 ? this[Count - 1] : null;
        }

        /// <summary>
        /// Moves each fallback-list element into the document. It then appends any logical child of
        /// type T that is in another document or has no node yet.
        /// </summary>
        internal void SyncToDocument()
        {
            if (_attachment?.IsAttachedToDocument != true || _attachment.TextDocument is null)
                return;
            // Current logical children are recorded by reference, so elements that are already
            // logical children are not added twice.
            HashSet<ILogical>? existing = null;
            if (_owner is IHasLogicalChildren ownerChildren)
            {
                existing = new HashSet<ILogical>(ReferenceEqualityComparer.Instance);
                foreach (var logicalChild in ownerChildren.LogicalChildren)
                    existing.Add(logicalChild);
            }
            foreach (var element in _items)
            {
                if (_owner is RichTextElement ownerElement)
                {
                    _attachment.TextDocument.AppendChildElement(ownerElement, element, 0);
                }
                else
                {
                    var line = _attachment.Caret;
                    if (line is not null)
                    {
                        var lineNode = TextNodeFactory.CreateFromElement(element, new TextSpan(line.Span.RelativeEnd, 0));
                        line.AppendChild(lineNode);
                        _attachment.TextDocument.InsertElement(lineNode, element);
                    }
                }

                // existing is non-null whenever the owner has logical children, because it was
                // built under the same test.
                if (_owner is IHasLogicalChildren logicalChildren && existing!.Add(element))
                    logicalChildren.LogicalChildren.Add(element);
                // Host is cleared because the element is now held by the document, not by this
                // collection's list.
                element.Host = null;
            }
            // The list is emptied only after every element has been moved.
            _items.Clear();
            if (_owner is IHasLogicalChildren logicalOwner)
            {
                foreach (var ch in logicalOwner.LogicalChildren)
                {
                    if (ch is RichTextElement rte && ch is T)
                    {
                        // Covers logical children that never went through the fallback list, such
                        // as those in another document or those without a node.
                        if (!ReferenceEquals(rte.TextDocument, _attachment.TextDocument) || rte.Model is null)
                        {
                            if (_owner is RichTextElement owner)
                            {
                                _attachment.TextDocument.AppendChildElement(owner, rte, 0);
                            }
                            else
                            {
                                var line = _attachment.Caret;
                                if (line is not null)
                                {
                                    var lineNode = TextNodeFactory.CreateFromElement(rte, new TextSpan(line.Span.RelativeEnd, 0));
                                    line.AppendChild(lineNode);
                                    _attachment.TextDocument.InsertElement(lineNode, rte);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the text lengths of the fallback list only; attached elements held as nodes add
        /// nothing.
        /// </summary>
        internal int GetTotalLength()
        {
            var length = 0;
            foreach (var element in _items)
                length += element.GetTextLength();
            return length;
        }

        /// <summary>
        /// Hook for subclasses to reject an item by throwing; the base accepts any item.
        /// </summary>
        protected virtual void ValidateChild(T item)
        {

        }

        /// <summary>
        /// Hook for checks that depend on position; it receives the target index before the item is
        /// stored.
        /// </summary>
        protected virtual void ValidateChildAt(T item, int index)
        {

        }
    }
}
