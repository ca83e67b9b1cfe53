/*
 * Defines a value-type identifier for document node kinds. The built-in kinds have fixed ids and
 * flags, and a process-wide registry gives custom kinds fresh ids above the built-in range.
 * Registration runs under one lock. It publishes new copies of the name map, the element-type map
 * and the dynamic handler array through volatile writes, so lookups never lock and always read a
 * complete snapshot. GetHandler turns an id into a handler by plain array indexing: built-in ids
 * use the static array and custom ids use the grow-only dynamic array. Equality, hashing and
 * ordering of identity rest on the id alone.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Avalonia.Controls.Documents.TextModel
{
    /// <summary>
    /// An extensible document-node kind used in the document model.
    /// Each kind has a unique ID and an optional handler.
    /// </summary>
    public readonly struct TextDocumentNodeKind : IEquatable<TextDocumentNodeKind>
    {
        /// <summary>Number of static handler slots — built-in kinds (ids below <see cref="StaticKindCount"/>) read handlers from <see cref="_staticHandlers"/></summary>
        private const int StaticKindCount = 30;

        /// <summary>
        /// Last id handed out. It starts at StaticKindCount and is incremented before use, so the
        /// first registered kind gets 31 and dynamic ids never fall into the built-in slots 0–29.
        /// </summary>
        private static int s_nextId = StaticKindCount;

        /// <summary>Bumped whenever the element-type map changes</summary>
        private static int s_kindsCount;

        /// <summary>Lock guarding registration; reads use volatile snapshots</summary>
        private static readonly object _sync = new object();

        /// <summary>
        /// Holds only kinds added through Register; the built-in kinds are never entered, so
        /// TryGetByName("Paragraph") returns false unless a custom kind took that name. Writers
        /// replace the whole dictionary and never mutate a published one.
        /// </summary>
        private static Dictionary<string, TextDocumentNodeKind> _byName = new Dictionary<string, TextDocumentNodeKind>(StringComparer.Ordinal);
        /// <summary>
        /// Stays null until the first registration that supplies an element type; keys match by
        /// exact Type.
        /// </summary>
        private static Dictionary<Type, TextDocumentNodeKind>? _byType;

        /// <summary>Handlers of the built-in kinds, indexed by kind id</summary>
        private static readonly INodeKindHandler?[] _staticHandlers = new INodeKindHandler?[StaticKindCount];

        /// <summary>Grow-only dynamic handler slots by kind id (model-only kinds leave <c>null</c>); COW on register.</summary>
        private static INodeKindHandler?[] _dynamicHandlers = Array.Empty<INodeKindHandler?>();

        /// <summary>
        /// The sole identity of a kind. default(TextDocumentNodeKind) also has id 0, so a default
        /// value compares equal to Document.
        /// </summary>
        private readonly int _id;

        public string? Name { get; }
        public NodeKindFlags Flags { get; }

        /// <summary>
        /// Among the built-in kinds this holds for Document, Footnote and PageBand; a custom kind
        /// can also pass the Root flag.
        /// </summary>
        public bool IsRoot => (Flags & NodeKindFlags.Root) != 0;

        private TextDocumentNodeKind(int id, string? name, NodeKindFlags flags)
        {
            _id = id;
            Name = name;
            Flags = flags;
        }

        #region Built-in kinds

        /// <summary>Document root.</summary>
        public static readonly TextDocumentNodeKind Document
            = new TextDocumentNodeKind(0, "Document", NodeKindFlags.BlockContainer | NodeKindFlags.Root);

        /// <summary>A block container, removed when it has no children.</summary>
        public static readonly TextDocumentNodeKind Section
            = new TextDocumentNodeKind(1, "Section", NodeKindFlags.Block | NodeKindFlags.BlockContainer
                                               | NodeKindFlags.RemoveWhenChildless);

        // Block and its container subclasses
        public static readonly TextDocumentNodeKind Block                = new TextDocumentNodeKind(2, "Block", NodeKindFlags.Block);
        public static readonly TextDocumentNodeKind BlockUIContainer     = new TextDocumentNodeKind(3, "BlockUIContainer", NodeKindFlags.Block);
        public static readonly TextDocumentNodeKind List                 = new TextDocumentNodeKind(4, "List", NodeKindFlags.Block | NodeKindFlags.RemoveWhenChildless);
        public static readonly TextDocumentNodeKind ListItem             = new TextDocumentNodeKind(5, "ListItem", NodeKindFlags.Block | NodeKindFlags.BlockContainer | NodeKindFlags.RemoveWhenChildless);
        public static readonly TextDocumentNodeKind Table                = new TextDocumentNodeKind(6, "Table", NodeKindFlags.Block | NodeKindFlags.TableStructure | NodeKindFlags.RemoveWhenChildless);
        public static readonly TextDocumentNodeKind TableRow             = new TextDocumentNodeKind(7, "TableRow", NodeKindFlags.Block | NodeKindFlags.TableStructure | NodeKindFlags.RemoveWhenChildless);
        public static readonly TextDocumentNodeKind TableRowGroup        = new TextDocumentNodeKind(8, "TableRowGroup", NodeKindFlags.Block | NodeKindFlags.TableStructure | NodeKindFlags.RemoveWhenChildless);
        public static readonly TextDocumentNodeKind TableCell            = new TextDocumentNodeKind(9, "TableCell", NodeKindFlags.Block | NodeKindFlags.BlockContainer);
        public static readonly TextDocumentNodeKind Paragraph            = new TextDocumentNodeKind(10, "Paragraph", NodeKindFlags.Block | NodeKindFlags.InlineContainer);

        // Inline kinds
        public static readonly TextDocumentNodeKind Span                 = new TextDocumentNodeKind(11, "Span", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind Run                  = new TextDocumentNodeKind(12, "Run", NodeKindFlags.Inline | NodeKindFlags.Leaf);
        public static readonly TextDocumentNodeKind Bold                 = new TextDocumentNodeKind(13, "Bold", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind Italic               = new TextDocumentNodeKind(14, "Italic", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind Underline            = new TextDocumentNodeKind(15, "Underline", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind Superscript          = new TextDocumentNodeKind(16, "Superscript", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind Subscript            = new TextDocumentNodeKind(17, "Subscript", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind LineBreak            = new TextDocumentNodeKind(18, "LineBreak", NodeKindFlags.Inline | NodeKindFlags.Leaf);
        public static readonly TextDocumentNodeKind Hyperlink            = new TextDocumentNodeKind(19, "Hyperlink", NodeKindFlags.Inline | NodeKindFlags.InlineContainer);
        public static readonly TextDocumentNodeKind InlineUIContainer    = new TextDocumentNodeKind(20, "InlineUIContainer", NodeKindFlags.Inline);
        public static readonly TextDocumentNodeKind Image                = new TextDocumentNodeKind(21, "Image", NodeKindFlags.Inline);
        public static readonly TextDocumentNodeKind PageNumberField      = new TextDocumentNodeKind(22, "PageNumberField", NodeKindFlags.Inline | NodeKindFlags.Leaf);
        /// <summary>
        /// Ids 23, 24 and 26 are left unassigned. Every built-in id must stay below
        /// StaticKindCount, because the static constructor indexes _staticHandlers with it.
        /// </summary>
        public static readonly TextDocumentNodeKind FootnoteReference    = new TextDocumentNodeKind(25, "FootnoteReference", NodeKindFlags.Inline | NodeKindFlags.Leaf);

        /// <summary>Root of a footnote's body document.</summary>
        public static readonly TextDocumentNodeKind Footnote             = new TextDocumentNodeKind(27, "Footnote", NodeKindFlags.BlockContainer | NodeKindFlags.Root);

        /// <summary>Root of a page band's body document (header/footer).</summary>
        public static readonly TextDocumentNodeKind PageBand             = new TextDocumentNodeKind(28, "PageBand", NodeKindFlags.BlockContainer | NodeKindFlags.Root);

        /// <summary>Inline marker citing a footnote.</summary>
        public static readonly TextDocumentNodeKind FootnoteCitation     = new TextDocumentNodeKind(29, "FootnoteCitation", NodeKindFlags.Inline | NodeKindFlags.Leaf);

        #endregion

        /// <summary>
        /// Static field initializers run first, in textual order, so _staticHandlers is allocated
        /// and every built-in kind exists before this body reads their ids. Document,
        /// InlineUIContainer, Footnote and PageBand get no handler here, so GetHandler returns null
        /// for them.
        /// </summary>
        static TextDocumentNodeKind()
        {
            _staticHandlers[Paragraph._id]           = ParagraphNodeKindHandler.ParagraphInstance;
            _staticHandlers[Section._id]             = SectionNodeKindHandler.SectionInstance;
            _staticHandlers[Block._id]               = ParagraphKindHandler.Instance;
            _staticHandlers[BlockUIContainer._id]    = BlockUIContainerKindHandler.Instance;
            _staticHandlers[List._id]                = ListNodeKindHandler.ListInstance;
            _staticHandlers[ListItem._id]            = ListItemNodeKindHandler.ListItemInstance;
            _staticHandlers[Table._id]               = TableNodeKindHandler.TableInstance;
            _staticHandlers[TableRowGroup._id]       = TableRowGroupNodeKindHandler.TableRowGroupInstance;
            _staticHandlers[TableRow._id]            = TableRowNodeKindHandler.TableRowInstance;
            _staticHandlers[TableCell._id]           = TableCellNodeKindHandler.TableCellInstance;
            _staticHandlers[Run._id]                 = RunNodeKindHandler.RunInstance;
            _staticHandlers[Span._id]                = SpanNodeKindHandler.SpanInstance;
            _staticHandlers[Bold._id]                = BoldKindHandler.Instance;
            _staticHandlers[Italic._id]              = ItalicNodeKindHandler.ItalicInstance;
            _staticHandlers[Underline._id]           = UnderlineNodeKindHandler.Instance;
            _staticHandlers[Superscript._id]         = SuperscriptNodeKindHandler.SuperscriptInstance;
            _staticHandlers[Subscript._id]           = SubscriptNodeKindHandler.SubscriptInstance;
            _staticHandlers[LineBreak._id]           = LineBreakNodeKindHandler.LineBreakInstance;
            _staticHandlers[Hyperlink._id]           = HyperlinkKindHandler.Instance;
            _staticHandlers[Image._id]               = ImageNodeKindHandler.Instance;
            _staticHandlers[PageNumberField._id]     = PageNumberFieldNodeKindHandler.PageNumberFieldInstance;
            _staticHandlers[FootnoteReference._id]   = FootnoteReferenceKindHandler.Instance;
            _staticHandlers[FootnoteCitation._id]    = FootnoteCitationKindHandler.Instance;
        }

        /// <summary>
        /// Registers a model-only custom kind (no element type, no handler).
        /// </summary>
        public static TextDocumentNodeKind Register(string name, NodeKindFlags flags) => RegisterCore(name, flags, null, null);

        /// <summary>
        /// Registers a custom kind whose elements are of type <typeparamref name="TElement"/>, without a handler.
        /// </summary>
        public static TextDocumentNodeKind Register<TElement>(string name, NodeKindFlags flags)
            where TElement : RichTextElement
            => RegisterCore(name, flags, typeof(TElement), null);

        /// <summary>
        /// Registers a custom kind bound to <paramref name="elementType"/>, without a handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static TextDocumentNodeKind Register(string name, NodeKindFlags flags, Type? elementType)
            => RegisterCore(name, flags, elementType, null);

        /// <summary>
        /// Registers a kind bound to <paramref name="elementType"/> with the given <paramref name="handler"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static TextDocumentNodeKind Register(string name, NodeKindFlags flags, Type? elementType, INodeKindHandler handler)
        {
            // Null is rejected only in the handler-taking overloads; the handler-less overloads
            // deliberately pass null to RegisterCore.
            ArgumentNullException.ThrowIfNull(handler);

            return RegisterCore(name, flags, elementType, handler);
        }

        public static TextDocumentNodeKind Register(string name, NodeKindFlags flags, INodeKindHandler handler)
        {
            ArgumentNullException.ThrowIfNull(handler);

            return RegisterCore(name, flags, null, handler);
        }

        /// <summary>
        /// Registers a kind whose elements are of type <typeparamref name="TElement"/>, also binding the element type in the same publish.
        /// </summary>
        public static TextDocumentNodeKind Register<TElement>(string name, NodeKindFlags flags, INodeKindHandler handler)
            where TElement : RichTextElement
        {
            ArgumentNullException.ThrowIfNull(handler);

            // Forwards to the Type-taking overload, which checks the handler again before calling
            // RegisterCore.
            return Register(name, flags, typeof(TElement), handler);
        }

        /// <summary>
        /// Allocates a new id and publishes the name map, the optional element-type mapping and the optional handler.
        /// <paramref name="elementType"/> only drives element ↔ node mapping (<see langword="null"/> keeps it model-only).
        /// </summary>
        private static TextDocumentNodeKind RegisterCore(string name, NodeKindFlags flags, Type? elementType, INodeKindHandler? handler)
        {
            ArgumentNullException.ThrowIfNull(name);

            // A single lock serializes all writers. Readers never take it; they rely on each new
            // dictionary or array being fully built before its volatile write.
            lock (_sync)
            {
                // The increment happens before the duplicate checks, so a registration that throws
                // still consumes an id. For example, a failing call after id 31 means the next
                // success gets 33.
                int id = Interlocked.Increment(ref s_nextId);
                TextDocumentNodeKind kind = new TextDocumentNodeKind(id, name, flags);

                Dictionary<string, TextDocumentNodeKind> nextByName = _byName;
                // Both duplicate checks run before anything is published, so a failing
                // registration leaves the name map, type map and handler array unchanged.
                if (nextByName.ContainsKey(name))
                {
                    throw new ArgumentException($"A TextDocumentNodeKind named '{name}' is already registered.", nameof(name));
                }

                // Copy-on-write: a new dictionary with the extra entry is built instead of
                // mutating the one readers may hold. The ordinal comparer is kept, so "Note" and
                // "note" count as different names.
                Dictionary<string, TextDocumentNodeKind> updatedNextByName = new Dictionary<string, TextDocumentNodeKind>(nextByName, StringComparer.Ordinal)
                {
                    [name] = kind
                };

                Dictionary<Type, TextDocumentNodeKind>? updatedByType = null;
                if (elementType is not null)
                {
                    Dictionary<Type, TextDocumentNodeKind>? oldByType = _byType;
                    // The match is on the exact type, so a subclass of an already mapped element
                    // type can still be registered with its own kind.
                    if (oldByType is not null && oldByType.ContainsKey(elementType))
                    {
                        throw new ArgumentException($"Element type '{elementType.Name}' is already mapped to a TextDocumentNodeKind.", nameof(elementType));
                    }
                    updatedByType = oldByType is not null
                        ? new Dictionary<Type, TextDocumentNodeKind>(oldByType)
                        : new Dictionary<Type, TextDocumentNodeKind>();
                    updatedByType[elementType] = kind;
                }

                // handler slot first so a reader that sees the new name/count already sees its handler
                if (handler is not null)
                {
                    // Writing the handler slot before the name map means any reader that finds the
                    // new kind by name also finds its handler.
                    SetDynamicHandler(id, handler);
                }

                Volatile.Write(ref _byName, updatedNextByName);
                if (updatedByType is not null)
                {
                    // The element map is published before the version bump, so a cache that
                    // observes the new ElementMapVersion reads a map that already contains the new
                    // type.
                    Volatile.Write(ref _byType, updatedByType);
                    // Only registrations with an element type bump this counter; model-only kinds
                    // and handler-only kinds leave ElementMapVersion unchanged. The plain read
                    // plus write is only correct because it runs under _sync.
                    Volatile.Write(ref s_kindsCount, s_kindsCount + 1);
                }

                return kind;
            }
        }

        /// <summary>Writes a dynamic handler into slot <paramref name="id"/>, growing (COW) the array while id ≥ length. Caller holds <see cref="_sync"/>.</summary>
        private static void SetDynamicHandler(int id, INodeKindHandler handler)
        {
            // A new array is always allocated, even when id already fits, so a reader holding the
            // previous snapshot never sees a slot change underneath it.
            INodeKindHandler?[] oldHandlers = _dynamicHandlers;
            int capacity = oldHandlers.Length;
            if (id >= capacity)
            {
                do
                {
                    // Capacity starts at 60 and doubles until it exceeds id. For example, id 31 on
                    // the empty array gives 60, and id 130 with capacity 60 gives 120 and then
                    // 240. The array is indexed by absolute id, so slots below 30 stay unused.
                    capacity = capacity == 0 ? 60 : capacity * 2;
                }
                while (capacity <= id);
            }

            INodeKindHandler?[] newHandlers = new INodeKindHandler?[capacity];
            if (oldHandlers.Length != 0)
            {
                Array.Copy(oldHandlers, newHandlers, oldHandlers.Length);
            }
            // Slots of kinds registered without a handler stay null, and GetHandler reports them
            // as having none.
            newHandlers[id] = handler;

            Volatile.Write(ref _dynamicHandlers, newHandlers);
        }

        /// <summary>Returns the registered kind whose element type equals <paramref name="type"/> (exact match, no hierarchy), or false.</summary>
        internal static bool TryGetByElementType(Type type, out TextDocumentNodeKind kind)
        {
            // Until some kind has been registered with an element type, the map is null and every
            // lookup fails.
            var byType = Volatile.Read(ref _byType);
            if (byType is null)
            {
                // Because default equals Document by id, callers must rely on the returned bool
                // rather than on the kind value.
                kind = default;
                return false;
            }
            return byType.TryGetValue(type, out kind);
        }

        /// <summary>Registration generation — bumps whenever the element-type map changes; element handler caches use it to invalidate.</summary>
        internal static int ElementMapVersion => Volatile.Read(ref s_kindsCount);

        /// <summary>
        /// Reads whatever name snapshot is current at the call. A null name makes
        /// Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static bool TryGetByName(string name, out TextDocumentNodeKind kind) => Volatile.Read(ref _byName).TryGetValue(name, out kind);

        /// <summary>Hot-path lookup — the built-in slots are a plain array index, dynamic kinds read their slot with a volatile array snapshot.</summary>
        internal static INodeKindHandler? GetHandler(TextDocumentNodeKind kind)
        {
            int id = kind._id;
            // The uint cast also sends negative ids to the dynamic path. Built-in slots need no
            // volatile read, because the static constructor fills them before any member of the
            // type can run.
            if ((uint)id < StaticKindCount)
            {
                return _staticHandlers[id];
            }
            INodeKindHandler?[] handlers = Volatile.Read(ref _dynamicHandlers);
            // Ids beyond the current array, such as model-only kinds registered after the last
            // handler, yield null just like empty slots.
            return (uint)id < (uint)handlers.Length ? handlers[id] : null;
        }

        #region IEquatable

        /// <summary>
        /// Only the id is compared; Name and Flags play no part, which keeps this consistent with
        /// GetHashCode and the == operator.
        /// </summary>
        public bool Equals(TextDocumentNodeKind other) => _id == other._id;

        public override bool Equals(object? obj) => obj is TextDocumentNodeKind other && Equals(other);

        public override int GetHashCode() => _id;

        /// <summary>
        /// Name is null only for the default value, because registration rejects null names and
        /// every built-in kind has one. Default therefore prints as "0".
        /// </summary>
        public override string ToString() => Name ?? _id.ToString();

        public static bool operator ==(TextDocumentNodeKind left, TextDocumentNodeKind right) => left._id == right._id;
        public static bool operator !=(TextDocumentNodeKind left, TextDocumentNodeKind right) => left._id != right._id;

        #endregion
    }
}
