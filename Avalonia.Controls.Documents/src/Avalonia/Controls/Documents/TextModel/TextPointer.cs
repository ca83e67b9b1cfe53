namespace Avalonia.Controls.Documents.TextModel
{
    /// <summary>
    /// A position in a <see cref="TextDocument"/>. Holds the current offset and the cached node it resolves to.
    /// 
    /// Staleness: the cached node is valid only while <see cref="Version"/>
    /// equals the owning document's <see cref="TextDocument.ModificationStamp"/>; <see cref="Refresh"/> re-resolves
    /// the offset to a fresh node and stamps it.
    /// </summary>
    public sealed class TextPointer : IComparable<TextPointer>
    {
        private TextDocument? _document;
        private TextNode _cache;
        private long _version;

        public int Offset { get; private set; }

        public LogicalDirection LogicalDirection { get; }

        /// <summary>Document version the cached node was resolved at; the node is valid only while this equals the document's current version.</summary>
        internal long Version
        {
            get => _version;
            private set => _version = value;
        }

        public TextDocument? TextDocument => _document;

        /// <summary>The cached node; presumes it is fresh — use <see cref="Refresh"/> before reading.</summary>
        internal TextNode Node => _cache;

        /// <summary>
        /// A detached pointer is never stale. Otherwise any stamp mismatch counts, whatever
        /// changed.
        /// </summary>
        public bool IsStale => TextDocument != null && Version != TextDocument.ModificationStamp;

        public RichTextElement? Element => Node.Owner as RichTextElement;

        /// <summary>The node at the pointer, re-resolved first when the pointer is stale.</summary>
        internal TextNode AdjacentNode
        {
            get
            {
                Refresh();
                return _cache;
            }
        }

        /// <summary>
        /// Moves the pointer to <paramref name="offset"/> without checking it; the cached node is
        /// re-resolved on next use.
        /// </summary>
        internal void ForceOffsetUnsafe(int offset)
        {
            Offset = offset;
            _version = -1;
        }

        internal TextPointer(TextDocument document, int offset, LogicalDirection logicalDirection, TextNode cache, long version)
        {
            _document = document;
            Offset = offset;
            LogicalDirection = logicalDirection;
            _cache = cache;
            Version = version;
        }

        public TextPointer Clone()
        {
            if (_document is not { } document)
            {
                throw new InvalidOperationException("Cannot clone a detached pointer.");
            }
            return new TextPointer(document, Offset, LogicalDirection, _cache, Version);
        }

        /// <summary>
        /// Re-resolves the cached node and stamps the current version when the pointer is stale; no-op when fresh.
        /// </summary>
        public void Refresh()
        {
            if (TextDocument is not { } document || !IsStale)
            {
                return;
            }

            // Offset is kept as is, and only the cached node and version change. Edits elsewhere
            // never move the pointer here.
            _cache = document.ResolvePositionWithin(Offset, LogicalDirection, _cache);
            Version = document.ModificationStamp;
        }

        /// <summary>
        /// Moves this pointer to <paramref name="offset"/> (clamped to the document), re-resolving the node and stamping the current version.
        /// </summary>
        internal void SetOffset(int offset)
        {
            if (_document is not { } document)
            {
                return;
            }

            // Example: with a document length of 10, 15 becomes 10 and -3 becomes 0. It always
            // re-resolves, even when the pointer was fresh.
            offset = Math.Max(0, Math.Min(offset, document.Length));

            Offset = offset;
            _cache = document.ResolvePositionWithin(offset, LogicalDirection, _cache);
            Version = document.ModificationStamp;
        }

        public TextPointer GetPositionAtOffset(int relativeOffset, LogicalDirection direction = LogicalDirection.Forward)
        {
            if (TextDocument is not { } document)
            {
                throw new InvalidOperationException("Cannot navigate from a detached TextPointer.");
            }

            // Clamped rather than rejected. Example: offset 5 and relative -8 give 0. The new
            // pointer takes direction, not this pointer's LogicalDirection.
            int newOffset = Offset + relativeOffset;
            if (newOffset < 0)
            {
                newOffset = 0;
            }
            else if (newOffset > document.Length)
            {
                newOffset = document.Length;
            }

            return document.CreatePointerInNode(newOffset, direction, _cache);
        }

        public TextPointer CreatePointer(int absoluteOffset, LogicalDirection direction = LogicalDirection.Forward)
        {
            if (TextDocument is not { } document)
            {
                throw new InvalidOperationException("Cannot create a pointer from a detached TextPointer.");
            }

            // Unlike GetPositionAtOffset, this passes the offset on without clamping it here.
            return document.CreatePointerFromPointer(absoluteOffset, direction, this);
        }

        public int GetOffsetToPosition(TextPointer other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            if (!ReferenceEquals(other.TextDocument, TextDocument))
            {
                throw new ArgumentException("Pointers must be from the same document");
            }
            // Positive when other lies after this one. Example: from 4 to 10 gives 6. Uses the
            // stored offsets without Refresh.
            return other.Offset - Offset;
        }

        /// <summary>The innermost <see cref="Block"/> holding this position, or null.</summary>
        public Block? GetBlock()
        {
            for (StyledElement? element = GetContainingElement(); element != null; element = element.Parent)
            {
                if (element is Block block)
                    return block;
            }

            return null;
        }

        public RichTextElement? GetContainingElement()
        {
            // Climbs from the pointer's node to the first ancestor that yields an element.
            // Materialize may create that element.
            Refresh();
            for (TextNode? node = Node; node != null; node = node.Parent)
            {
                RichTextElement? element = node.Materialize();
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the <see cref="RichTextElement"/> for the node at this pointer, materializing it if needed.
        /// </summary>
        public RichTextElement? EnsureElement()
        {
            Refresh();
            return Node.Materialize();
        }

        /// <summary>
        /// The <see cref="RichTextElement"/> of the parent of the node at this pointer, or <see langword="null"/>.
        /// </summary>
        public RichTextElement? EnsureParentElement()
        {
            Refresh();
            return Node.Parent?.Materialize();
        }

        public TextPointer InsertText(string text)
        {
            // Empty text and detached pointers return this pointer unchanged, without touching the
            // document.
            if (TextDocument is not { } document || string.IsNullOrEmpty(text))
            {
                return this;
            }
            return document.InsertText(this, text);
        }

        public TextPointer InsertText(ReadOnlyMemory<char> text)
        {
            if (TextDocument is not { } document || text.IsEmpty)
            {
                return this;
            }
            return document.InsertText(this, text);
        }

        #region IComparable

        public int CompareTo(TextPointer? other)
        {
            if (other == null)
            {
                // Null sorts before every pointer.
                return 1;
            }

            if (!ReferenceEquals(other.TextDocument, TextDocument))
            {
                throw new ArgumentException("Cannot compare pointers from different documents");
            }

            // Stored offsets decide first, without Refresh. Equal offsets fall back to the cached
            // nodes.
            int cmp = Offset.CompareTo(other.Offset);
            if (cmp != 0)
            {
                return cmp;
            }

            return CompareContainers(_cache, other._cache);
        }

        /// <summary>
        /// Orders two nodes at equal offsets: the deeper one is climbed to the other's depth, then both are climbed
        /// until they are siblings, and their indexes in the common parent decide. Ancestor/descendant pairs and
        /// nodes without a common parent compare equal.
        /// </summary>
        private static int CompareContainers(TextNode a, TextNode b)
        {
            if (ReferenceEquals(a, b))
            {
                return 0;
            }

            // Each call walks the whole parent chain, so the cost grows with tree depth.
            int aDepth = GetDepth(a);
            int bDepth = GetDepth(b);
            TextNode aNode = a;
            TextNode bNode = b;

            TextNode? aParent;
            while (aDepth > bDepth)
            {
                aParent = aNode.Parent;
                if (aParent is null)
                {
                    return 0;
                }
                aNode = aParent;
                aDepth--;

                if (ReferenceEquals(aNode, b))
                {
                    return 0; // b is an ancestor of a
                }
            }

            TextNode? bParent;
            while (bDepth > aDepth)
            {
                bParent = bNode.Parent;
                if (bParent is null)
                {
                    return 0;
                }
                bNode = bParent;
                bDepth--;

                if (ReferenceEquals(bNode, a))
                {
                    return 0; // a is an ancestor of b
                }
            }

            // Depths are now equal, so both nodes climb in step until they share a parent.
            while (!ReferenceEquals(aNode.Parent, bNode.Parent))
            {
                aParent = aNode.Parent;
                bParent = bNode.Parent;
                if (aParent is null || bParent is null)
                {
                    return 0;
                }
                aNode = aParent;
                bNode = bParent;
            }

            // The child that comes first in the shared parent sorts first.
            return aNode.GetIndexInParent().CompareTo(bNode.GetIndexInParent());
        }

        /// <summary>Number of ancestors above <paramref name="node"/>.</summary>
        internal static int GetDepth(TextNode node)
        {
            int depth = 0;
            for (TextNode? parent = node.Parent; parent != null; parent = parent.Parent)
            {
                depth++;
            }
            return depth;
        }

        #endregion

        #region Operators

        /// <summary>
        /// With a null left side every operator yields false, because the lifted comparison is
        /// null. A null right side counts as smaller. Example: null &lt; p is false, and p &gt;
        /// null is true.
        /// </summary>
        public static bool operator <(TextPointer? left, TextPointer? right) => left?.CompareTo(right!) < 0;
        public static bool operator >(TextPointer? left, TextPointer? right) => left?.CompareTo(right!) > 0;
        public static bool operator <=(TextPointer? left, TextPointer? right) => left?.CompareTo(right!) <= 0;
        public static bool operator >=(TextPointer? left, TextPointer? right) => left?.CompareTo(right!) >= 0;

        #endregion

        public override string ToString()
        {
            return $"Pointer(Offset={Offset}, Node={Node?.Kind}, Dir={LogicalDirection})";
        }
    }
}
