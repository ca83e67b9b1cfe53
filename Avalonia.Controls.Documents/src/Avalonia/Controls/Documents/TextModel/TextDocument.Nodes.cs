/*
 * Keeps the document's node tree, its text buffer and the rich text elements that own the nodes in
 * step with each other. The partial class also builds documents and handles page setup with undo,
 * and creates text pointers that carry the current ModificationStamp; cached content pointers are
 * reused only while that stamp is unchanged. It attaches and detaches elements, removes, moves and
 * reinserts nodes, and navigates between blocks. It can merge two adjacent paragraphs, recording
 * snapshots for undo, and rebuild nodes and elements from snapshots. Mutating paths edit
 * TextBuffer and then call ShiftOffsetsToRoot, so ancestor lengths keep matching the buffer.
 * Logical children of the owning elements are updated as nodes come and go.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Avalonia.Collections;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Platform;

#pragma warning disable CS1591
namespace Avalonia.Controls.Documents.TextModel
{
    public sealed partial class TextDocument
    {
        /// <summary>
        /// Custom accessors store handlers in the Changing field without a lock. Each accessor
        /// builds a new delegate and publishes it with Interlocked.CompareExchange, retrying when
        /// another thread changed the field in the meantime.
        /// </summary>
        internal event EventHandler<DocumentChangingEventArgs>? DocumentChanging
        {
            add
            {
                // The field is read once before the loop. Each pass works from the latest value
                // CompareExchange reported.
                EventHandler<DocumentChangingEventArgs>? current = Changing;
                EventHandler<DocumentChangingEventArgs>? previous;
                do
                {
                    previous = current;
                    var combined = (EventHandler<DocumentChangingEventArgs>?)Delegate.Combine(previous, value);
                    // CompareExchange returns the value it found. When that value equals previous,
                    // the swap happened and the loop ends. Otherwise current holds the newer
                    // delegate, and the combination is rebuilt from it.
                    current = Interlocked.CompareExchange(ref Changing, combined, previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler<DocumentChangingEventArgs>? current = Changing;
                EventHandler<DocumentChangingEventArgs>? previous;
                do
                {
                    previous = current;
                    // Delegate.Remove returns the source unchanged when value is not in its
                    // invocation list. Removing the only handler yields null, which is then
                    // written to the field.
                    var remaining = (EventHandler<DocumentChangingEventArgs>?)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref Changing, remaining, previous);
                } while (current != previous);
            }
        }

        public event EventHandler<TextChangeEventArgs>? TextChanged;

        public event EventHandler<DocumentChangedEventArgs>? Changed;

        /// <summary>
        /// True whenever the batch depth counter is above zero.
        /// </summary>
        public bool IsUpdating => batchDepth > 0;

        /// <summary>
        /// Runs once before the type is first used and checks for a license; it throws
        /// LicenseException when none fits. An exception thrown here makes every later use of
        /// TextDocument fail with TypeInitializationException.
        /// </summary>
        static TextDocument()
        {
            const string product = "Avalonia.Controls.Documents";
            // A fixed timestamp that is passed to CheckDate below.
            DateTimeOffset releaseDate = DateTimeOffset.FromUnixTimeSeconds(1791417600L);

            var request = new LicenseKey.LicenseRequest();
            request.product = product;

            IReadOnlyCollection<LicenseKey> keys = LicenseKey.Load(null);
            if (keys.Count == 0)
                throw new LicenseException(CynoNor.Licensing.Strings.NoLicenseFound);

            // Keys are ordered newest issue date first, and the first key whose request matches is
            // taken. FirstOrDefault yields null when no key matches.
            LicenseKey? key = keys
                .OrderByDescending(LicenseKey.LicenseKeyOrder.ByIssueDate)
                .FirstOrDefault(request.Matches);
            if (key == null)
                throw new LicenseException(CynoNor.Licensing.Strings.NoLicenseFor(request.product));

            // The date, product and general checks run in this order on the chosen key. Any of
            // them that fails throws before the type can be used.
            key.CheckDate(releaseDate);
            key.CheckProduct(request.product);
            key.Check(true, false);
        }

        /// <summary>
        /// The parameterless form builds a Document-kind root.
        /// </summary>
        public TextDocument() : this(TextDocumentNodeKind.Document)
        {
        }

        public TextDocument(TextDocumentNodeKind rootKind) : this(TextNodeFactory.CreateRoot(rootKind))
        {
        }

        /// <summary>
        /// Null or empty text skips the insertion, leaving the fresh document as built. Otherwise
        /// the text goes in at offset 0 through InsertText.
        /// </summary>
        public TextDocument(string initialText) : this()
        {
            if (!string.IsNullOrEmpty(initialText))
                InsertText(CreatePointer(0, LogicalDirection.Forward), initialText);
        }

        internal TextDocument(TextNode rootNode) : this(rootNode, new TextStore())
        {
        }

        /// <summary>
        /// The stamp starts at 1. AttachToDocument is called last, once both the root and the text
        /// store fields are assigned.
        /// </summary>
        internal TextDocument(TextNode rootNode, TextStore textStore)
        {
            modificationStamp = 1;
            changeBatch = new global::ChangeBatch();
            this.rootNode = rootNode ?? throw new ArgumentNullException(nameof(rootNode));
            textBuffer = textStore ?? throw new ArgumentNullException(nameof(textStore));
            rootNode.AttachToDocument(this);
        }

        /// <summary>
        /// The page formatting properties (page size, padding, orientation).
        /// Setting a different value records an undo unit.
        /// </summary>
        public DocumentFormatting PageSetup
        {
            get => documentFormatting;
            set => SetPageSetup(value);
        }

        /// <summary>
        /// Each of these hidden forwarders reads PageSetup, changes one member and assigns the
        /// result back to PageSetup. The write therefore goes through SetPageSetup, with its
        /// equality check, its footnote rule and its undo unit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Thickness? PagePadding
        {
            get => PageSetup.PagePadding;
            set
            {
                var setup = PageSetup;
                setup.PagePadding = value;
                PageSetup = setup;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double? PageWidth
        {
            get => PageSetup.PageWidth;
            set
            {
                var setup = PageSetup;
                setup.PageWidth = value;
                PageSetup = setup;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsPageWidthFixed
        {
            get => PageSetup.IsPageWidthFixed;
            set
            {
                var setup = PageSetup;
                setup.IsPageWidthFixed = value;
                PageSetup = setup;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double? PageHeight
        {
            get => PageSetup.PageHeight;
            set
            {
                var setup = PageSetup;
                setup.PageHeight = value;
                PageSetup = setup;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsPageHeightFixed
        {
            get => PageSetup.IsPageHeightFixed;
            set
            {
                var setup = PageSetup;
                setup.IsPageHeightFixed = value;
                PageSetup = setup;
            }
        }

        /// <summary>
        /// An equal value returns at once. A band or footnote document may not change the footnote
        /// number format, and trying to throws InvalidOperationException. Otherwise the value is
        /// applied inside a change scope.
        /// </summary>
        private void SetPageSetup(DocumentFormatting value)
        {
            if (documentFormatting == value)
                return;

            const string reason = "A page band or a footnote has no footnote numbering of its own.";
            if (IsBandOrFootnoteDocument && value.FootnoteNumberFormat != documentFormatting.FootnoteNumberFormat)
                throw new InvalidOperationException(reason);

            using (BeginChange())
            {
                // The old value is captured before ApplyPageSetup overwrites the field, so the
                // undo unit gets both states.
                DocumentFormatting oldValue = documentFormatting;
                ApplyPageSetup(value);
                // Without an UndoManager the change is still applied, but no undo unit is kept.
                UndoManager?.Record(new PageSetupUndoUnit(this, oldValue, value));
            }
        }

        /// <summary>
        /// Writes the page format without recording an undo unit.
        /// </summary>
        internal void ApplyPageSetup(DocumentFormatting value)
        {
            if (documentFormatting == value)
                return;

            bool bandDistanceChanged = !Nullable.Equals(documentFormatting.PageBandDistance, value.PageBandDistance);
            bool footnoteNumberingChanged = documentFormatting.FootnoteNumberFormat != value.FootnoteNumberFormat;

            documentFormatting = value;
            MarkModified();

            if (bandDistanceChanged)
                RaisePageBandsChanged();

            if (footnoteNumberingChanged)
                RaiseFootnotesChanged();
        }

        /// <summary>
        /// Gets or sets the distance between a page and its header or footer band.
        /// Null - the <see cref="PageBandPolicy"/> default is used.
        /// </summary>
        public double? PageBandDistance
        {
            // The setter writes the field directly and raises PageBandsChanged. It skips
            // SetPageSetup, so it records no undo unit and does not call MarkModified.
            get => documentFormatting.PageBandDistance;
            set
            {
                if (Nullable.Equals(documentFormatting.PageBandDistance, value))
                    return;

                documentFormatting = documentFormatting with { PageBandDistance = value };
                RaisePageBandsChanged();
            }
        }

        /// <summary>
        /// Gets the page band distance the flow presents bands at - <see cref="PageBandDistance"/>
        /// when it is a usable value, or the <see cref="PageBandPolicy"/> default otherwise.
        /// </summary>
        /// <returns>The effective distance.</returns>
        public double ResolvePageBandDistance()
        {
            // Null, NaN, infinities and negative values fall back to the policy default. For
            // example, -5 gives the default, while 0 and 12.5 are returned as they are.
            double? configured = documentFormatting.PageBandDistance;
            return configured is { } distance && double.IsFinite(distance) && distance >= 0 ? distance : PageBandPolicy.DefaultDistance;
        }

        /// <summary>
        /// The default character formatting of the document.
        /// </summary>
        public TextElementFormatting? DefaultTextFormatting { get; set; }

        /// <summary>
        /// These are opaque slots that this class stores and returns without interpreting them.
        /// </summary>
        internal object? HostData
        {
            get => hostData;
            set => hostData = value;
        }

        internal object? HostState
        {
            get => hostState;
            set => hostState = value;
        }

        /// <summary>
        /// Gets or sets how the footnotes of this document are numbered. A page band or a footnote
        /// has no footnote numbering of its own; see <see cref="EffectiveFootnoteNumberFormat"/>.
        /// </summary>
        public FootnoteNumberFormat FootnoteNumberFormat
        {
            get => documentFormatting.FootnoteNumberFormat;
            set => SetFootnoteNumberFormat(value);
        }

        /// <summary>
        /// Gets the number format a footnote is numbered by - a page band or footnote document
        /// adopts the one of its parent document.
        /// </summary>
        internal FootnoteNumberFormat EffectiveFootnoteNumberFormat =>
            IsBandOrFootnoteDocument ? ParentDocument?.FootnoteNumberFormat ?? FootnoteNumberFormat : FootnoteNumberFormat;

        /// <summary>
        /// The offset is clamped into [0, Length] first. With Length 10, an offset of 15 becomes 10
        /// and -3 becomes 0. The containing node is then resolved, and the pointer is stamped with
        /// the current ModificationStamp.
        /// </summary>
        internal TextPointer CreatePointer(int offset, LogicalDirection gravity = LogicalDirection.Forward)
        {
            offset = Math.Max(0, Math.Min(offset, Length));
            var containingNode = ResolvePosition(offset, gravity);
            return new TextPointer(this, offset, gravity, containingNode, ModificationStamp);
        }

        /// <summary>
        /// The same clamping applies as in CreatePointer. The node of the given pointer serves as
        /// the starting point for resolving the new position.
        /// </summary>
        internal TextPointer CreatePointerFromPointer(int charOffset, LogicalDirection gravity, TextPointer from)
        {
            charOffset = Math.Max(0, Math.Min(charOffset, Length));
            var containingNode = ResolvePositionNearby(charOffset, gravity, from.Node);
            return new TextPointer(this, charOffset, gravity, containingNode, ModificationStamp);
        }

        /// <summary>
        /// sourceIsNodeStart is true only for backward gravity at a non-zero offset. The node is
        /// first resolved inside the scope of sourceNode and then normalized for the gravity.
        /// </summary>
        internal TextPointer CreatePointerInNode(int charOffset, LogicalDirection gravity, TextNode sourceNode)
        {
            charOffset = Math.Max(0, Math.Min(charOffset, Length));
            bool sourceIsNodeStart = gravity == LogicalDirection.Backward && charOffset > 0;
            var containingNode = ResolveNodeInScope(charOffset, sourceNode, sourceIsNodeStart);
            containingNode = NormalizePosition(containingNode, charOffset, gravity);
            return new TextPointer(this, charOffset, gravity, containingNode, ModificationStamp);
        }

        /// <summary>
        /// Bumping the stamp makes both cached content pointers stale, and the fields are also
        /// cleared. Pointers created earlier keep their old Version.
        /// </summary>
        private void InvalidateCaches()
        {
            ModificationStamp++;
            cachedContentStart = null;
            cachedContentEnd = null;
        }

        public TextPointer ContentStart
        {
            get
            {
                // The cached pointer is reused only while its Version equals the current stamp.
                // Otherwise it is rebuilt and stored again.
                if (cachedContentStart?.Version == ModificationStamp)
                    return cachedContentStart;
                return cachedContentStart = CreatePointer(0, LogicalDirection.Forward);
            }
        }

        public TextPointer ContentEnd
        {
            get
            {
                if (cachedContentEnd?.Version == ModificationStamp)
                    return cachedContentEnd;
                return cachedContentEnd = ComputeContentEnd();
            }
        }

        public TextRange ContentRange => new TextRange(ContentStart, ContentEnd);

        /// <summary>
        /// The pointer is at the node's absolute start with forward gravity and sits in the node's
        /// first leaf. CreateEndPointer mirrors this with the absolute end, backward gravity and
        /// the last leaf.
        /// </summary>
        internal TextPointer CreateStartPointer(TextNode node)
        {
            int offset = node.AbsoluteOffset;
            var containingNode = GetFirstLeaf(node);
            return new TextPointer(this, offset, LogicalDirection.Forward, containingNode, ModificationStamp);
        }

        internal TextPointer CreateEndPointer(TextNode node)
        {
            int offset = node.AbsoluteEndOffset;
            var containingNode = GetLastLeaf(node);
            return new TextPointer(this, offset, LogicalDirection.Backward, containingNode, ModificationStamp);
        }

        /// <summary>
        /// An empty root, or a last leaf that has no block ancestor, gives a backward pointer at
        /// Length. Otherwise the last leaf is walked up to its nearest block.
        /// </summary>
        private TextPointer ComputeContentEnd()
        {
            if (RootNode.Children.Count == 0)
                return CreatePointer(Length, LogicalDirection.Backward);

            var node = GetLastLeaf(RootNode);
            while (node != null && !RichTextRules.IsBlockKind(node.Kind))
                node = node.Parent;

            if (node == null)
                return CreatePointer(Length, LogicalDirection.Backward);

            // A zero-length trailing block that is not the first child gets a forward start
            // pointer in its first leaf instead of a backward end pointer. For an empty third
            // paragraph both offsets are equal; only the gravity and the node differ.
            if (node.Span.Length == 0 && node.GetIndexInParent() > 0)
                return CreateStartPointer(node);

            return CreateEndPointer(node);
        }

        /// <summary>
        /// An offset at or past Length, or a count of zero or less, gives the empty string.
        /// Otherwise a negative offset is raised to 0 and count is cut to what remains. With Length
        /// 10, GetText(8, 5) returns the 2 characters at 8 and 9. GetText(-2, 3) reads characters 0
        /// to 2, because count is not reduced when the offset is raised.
        /// </summary>
        internal string GetText(int offset, int count)
        {
            if (offset >= Length || count <= 0)
                return string.Empty;

            offset = Math.Max(0, Math.Min(offset, Length));
            count = Math.Min(count, Length - offset);

            return TextBuffer.GetString(offset, count);
        }

        /// <summary>
        /// Same bounds handling as GetText, but it returns a memory slice from the buffer instead
        /// of a new string.
        /// </summary>
        internal ReadOnlyMemory<char> GetTextMemory(int offset, int count)
        {
            if (offset >= Length || count <= 0)
                return ReadOnlyMemory<char>.Empty;

            offset = Math.Max(0, Math.Min(offset, Length));
            count = Math.Min(count, Length - offset);

            return TextBuffer.GetText(offset, count);
        }

        /// <summary>
        /// Length itself is a valid offset, so [0, Length] is inclusive.
        /// </summary>
        private void ValidateOffset(int offset)
        {
            if (offset < 0 || offset > Length)
                throw new ArgumentOutOfRangeException(nameof(offset), $"Offset {offset} is out of range [0, {Length}]");
        }

        /// <summary>
        /// The range is half-open. With Length 10, offset 8 and length 2 pass, while offset 8 and
        /// length 3 throw because 8 + 3 exceeds 10.
        /// </summary>
        private void ValidateRange(int offset, int length)
        {
            ValidateOffset(offset);
            if (length < 0 || offset + length > Length)
                throw new ArgumentOutOfRangeException(nameof(length), $"Range [{offset}, {offset + length}) exceeds document length {Length}");
        }

        /// <summary>
        /// The node takes proto as its owner. Only a RichTextElement is attached and then
        /// materializes its text. AttachElement below does the same but skips MaterializeText.
        /// </summary>
        internal void InsertElement(TextNode node, AvaloniaObject proto)
        {
            node.SetOwner(proto);

            if (proto is RichTextElement element)
            {
                element.Attach(this, node);
                element.MaterializeText(this);
            }
        }

        internal void AttachElement(TextNode node, AvaloniaObject proto)
        {
            node.SetOwner(proto);

            if (proto is RichTextElement element)
            {
                element.Attach(this, node);
            }
        }

        /// <summary>
        /// The element releases its content before it is detached. Objects that are not
        /// RichTextElement are left alone.
        /// </summary>
        internal void DetachElement(AvaloniaObject proto)
        {
            if (proto is RichTextElement element)
            {
                element.ReleaseContent();
                element.Detach();
            }
        }

        /// <summary>
        /// Works post-order, last child first, so descendants are detached before their ancestors.
        /// With releaseText, each node's span length is set to 0; TextBuffer is not touched here.
        /// </summary>
        internal void DetachNode(TextNode node, bool releaseText = false)
        {
            var children = node.Children;
            for (int i = children.Count - 1; i >= 0; i--)
                DetachNode(children[i], releaseText);

            if (releaseText)
            {
                if (node.Span.Length != 0)
                    node.SetSpan(node.Span.WithLength(0));
            }

            // ReleaseContent is called before Detach, matching DetachElement.
            if (node.Owner is RichTextElement element)
            {
                element.ReleaseContent();
                element.Detach();
            }
        }

        /// <summary>
        /// Unlike DetachNode, this static version neither releases element content nor changes
        /// spans. It only detaches owners, children before parents.
        /// </summary>
        internal static void DetachSubtree(TextNode node)
        {
            var children = node.Children;
            for (int i = children.Count - 1; i >= 0; i--)
                DetachSubtree(children[i]);

            if (node.Owner is RichTextElement element)
            {
                element.Detach();
            }
        }

        /// <summary>
        /// Works pre-order: a parent is attached and its text materialized before its children, in
        /// child order.
        /// </summary>
        internal void AttachSubtree(TextNode node)
        {
            if (node.Owner is RichTextElement element)
            {
                element.Attach(this, node);
                element.MaterializeText(this);
            }

            var children = node.Children;
            for (int i = 0; i < children.Count; i++)
                AttachSubtree(children[i]);
        }

        /// <summary>
        /// The new node's span starts at the parent's current span length, so it follows the
        /// existing content. For example, a parent of length 12 and length 0 give the span (12, 0).
        /// The call throws when the parent element has no model node.
        /// </summary>
        internal void AppendChildElement(
            RichTextElement parent,
            RichTextElement containingElement,
            int length = 0)
        {
            if (parent.Model == null)
                throw new InvalidOperationException("Parent element is not attached to a document");

            var parentNode = parent.Model;
            int parentLength = parentNode.Span.Length;
            var containingNode = TextNodeFactory.CreateFromElement(containingElement, new TextSpan(parentLength, length));
            parentNode.AppendChild(containingNode);
            InsertElement(containingNode, containingElement);
        }

        /// <summary>
        /// The node is inserted at index with a span starting at 0. Every ancestor from the parent
        /// up grows by length before the element is attached and materializes its text.
        /// </summary>
        internal void InsertChildElement(
            RichTextElement parent,
            int index,
            RichTextElement containingElement,
            int length = 0)
        {
            if (parent.Model == null)
                throw new InvalidOperationException("Parent element is not attached to a document");

            var parentNode = parent.Model;
            var containingNode = TextNodeFactory.CreateFromElement(containingElement, new TextSpan(0, length));
            parentNode.InsertChild(index, containingNode);
            ShiftOffsetsToRoot(parentNode, length);
            InsertElement(containingNode, containingElement);
        }

        /// <summary>
        /// Elements without a node, or whose node is the root, are ignored. Otherwise the node's
        /// text is removed and the subtree is detached with its spans released.
        /// </summary>
        internal void RemoveElement(RichTextElement element)
        {
            if (element.Model == null || element.Model.Parent == null)
                return;

            RemoveNodeAndDetach(element.Model, true);
        }

        /// <summary>
        /// Calls LoadContent on each node's element, parent before children. A node without an
        /// owner is given one through Materialize first.
        /// </summary>
        private void ReleaseSubtreeElements(TextNode node)
        {
            var element = (node.Owner ?? node.Materialize()) as RichTextElement;
            element?.LoadContent();
            var children = node.Children;
            for (int i = 0; i < children.Count; i++)
                ReleaseSubtreeElements(children[i]);
        }

        internal void RemoveNodeSubtree(TextNode node)
        {
            if (node == null || node.Parent == null)
                return;

            // The node change scope on the parent lasts until the method returns.
            // ReleaseSubtreeElements runs before the removal, while the subtree's text is still in
            // the buffer.
            using var _ = BeginNodeChange(node.Parent);
            ReleaseSubtreeElements(node);
            RemoveNodeAndDetach(node, true);
        }

        internal void RemoveElementSubtree(RichTextElement element)
        {
            if (element.Model == null || element.Model.Parent == null)
                return;

            RemoveNodeSubtree(element.Model);
        }

        /// <summary>
        /// Both static helpers throw InvalidOperationException for a null parent and change only
        /// the child list. Text and offsets are left to the caller.
        /// </summary>
        internal static void AppendNode(TextNode? parent, TextNode child)
        {
            if (parent == null)
                throw new InvalidOperationException("Parent node cannot be null");

            parent.AppendChild(child);
        }

        internal static void InsertNode(TextNode? parent, int index, TextNode child)
        {
            if (parent == null)
                throw new InvalidOperationException("Parent node cannot be null");

            parent.InsertChild(index, child);
        }

        /// <summary>
        /// Index, length and absolute offset are read before anything changes. The text is cut from
        /// the buffer, the child is removed, and the ancestors shrink by the removed length. For
        /// example, a node at 20 of length 5 removes buffer characters 20 to 24, and each ancestor
        /// loses 5. FlushPendingReferences runs last, once tree and buffer agree.
        /// </summary>
        internal void RemoveNodeFromTree(TextNode node)
        {
            if (node == null || node.Parent == null)
                return;
            var previous = node.Parent;
            int indexInParent = node.GetIndexInParent();
            int removedChars = node.Length;
            int offset = node.AbsoluteOffset;
            if (removedChars > 0)
                TextBuffer.Remove(offset, removedChars);
            previous.RemoveChildAt(indexInParent);
            ShiftOffsetsToRoot(previous, -removedChars);
            FlushPendingReferences();
        }

        /// <summary>
        /// The parent's owner and the node's element are captured before the tree changes. The node
        /// is then cut from the tree and buffer, its subtree is detached, and finally the element
        /// leaves the parent's logical children.
        /// </summary>
        internal void RemoveNodeAndDetach(TextNode node, bool releaseText)
        {
            if (node == null || node.Parent == null)
                return;
            var parent = node.Parent?.Owner as IHasLogicalChildren;
            var element = node.Owner as RichTextElement;

            RemoveNodeFromTree(node);
            DetachNode(node, releaseText);

            if (element != null && parent != null)
                parent.LogicalChildren.Remove(element);
        }

        /// <summary>
        /// Walks up from the pointer's node to the nearest block and returns null when there is
        /// none. A backward pointer sitting exactly at a block's start belongs to the block before
        /// it.
        /// </summary>
        internal TextNode? ResolveNodeAt(TextPointer pointer)
        {
            if (pointer == null)
                throw new ArgumentNullException(nameof(pointer));

            if (!ReferenceEquals(pointer.TextDocument, this))
                throw new ArgumentException("Pointer must belong to this document", nameof(pointer));
            var container = pointer.Node;
            while (container != null && !RichTextRules.IsBlockKind(container.Kind))
                container = container.Parent;

            if (container == null)
                return null;

            // Example: a backward pointer at 10, where paragraph B starts at 10 and paragraph A
            // precedes it, resolves to A. An offset of 0 keeps the block it is in.
            if (pointer.LogicalDirection == LogicalDirection.Backward && pointer.Offset > 0)
            {
                var nodeStart = container.AbsoluteOffset;
                if (pointer.Offset == nodeStart && container.Parent != null)
                {
                    var indexInParent = container.GetIndexInParent();
                    if (indexInParent > 0)
                    {
                        var previousSibling = container.Parent.Children[indexInParent - 1];
                        if (RichTextRules.IsBlockKind(previousSibling.Kind))
                        {
                            var candidate = previousSibling;
                            // Descends through trailing block children to the deepest last block,
                            // such as the paragraph inside the last list item of a preceding list.
                            // The descent stops at the first last child that is not a block.
                            while (candidate.Children.Count > 0)
                            {
                                var lastChild = candidate.Children[candidate.Children.Count - 1];
                                if (RichTextRules.IsBlockKind(lastChild.Kind))
                                    candidate = lastChild;
                                else
                                    break;
                            }
                            container = candidate;
                        }
                    }
                }
            }

            return container;
        }

        /// <summary>
        /// The pointer keeps the caller's LogicalDirection and points at the resolved block's
        /// absolute start. It is null when no block contains the pointer.
        /// </summary>
        internal TextPointer? GetBlockStartPointer(TextPointer pointer)
        {
            var innerNode = ResolveNodeAt(pointer);
            if (innerNode == null)
                return null;
            var startPosition = innerNode.AbsoluteOffset;
            return new TextPointer(this, startPosition, pointer.LogicalDirection, innerNode, ModificationStamp);
        }

        /// <summary>
        /// Built from the same block as GetBlockStartPointer, placed at its absolute end offset.
        /// </summary>
        internal TextPointer? GetBlockEndPointer(TextPointer pointer)
        {
            var startPointer = GetBlockStartPointer(pointer);
            if (startPointer == null)
                return null;
            var endPosition = startPointer.Node.AbsoluteEndOffset;
            return new TextPointer(this, endPosition, pointer.LogicalDirection, startPointer.Node, ModificationStamp);
        }

        /// <summary>
        /// Climbs from the resolved block until some ancestor has a following sibling and returns
        /// that sibling's start. For the last paragraph of a list that is itself last, the pointer
        /// lands on whatever follows the list. It is null at the document's end.
        /// </summary>
        internal TextPointer? GetNextSiblingPointer(TextPointer pointer)
        {
            var innerNode = ResolveNodeAt(pointer);
            if (innerNode == null)
                return null;

            for (var node = innerNode; node.Parent != null; node = node.Parent)
            {
                var indexInParent = node.GetIndexInParent();
                if (indexInParent + 1 < node.Parent.Children.Count)
                {
                    var nextSibling = node.Parent.Children[indexInParent + 1];
                    return CreateStartPointer(nextSibling);
                }
            }

            return null;
        }

        /// <summary>
        /// Mirror of GetNextSiblingPointer: it climbs until an ancestor has a preceding sibling and
        /// returns that sibling's start pointer.
        /// </summary>
        internal TextPointer? GetPreviousSiblingPointer(TextPointer pointer)
        {
            var innerNode = ResolveNodeAt(pointer);
            if (innerNode == null)
                return null;

            for (var node = innerNode; node.Parent != null; node = node.Parent)
            {
                var indexInParent = node.GetIndexInParent();
                if (indexInParent > 0)
                {
                    var prevSibling = node.Parent.Children[indexInParent - 1];
                    return CreateStartPointer(prevSibling);
                }
            }

            return null;
        }

        /// <summary>
        /// Only a zero-length, non-root node with a parent can be removed. Table structure nodes
        /// and table cells never are.
        /// </summary>
        internal bool TryRemoveEmptyBlock(TextNode node)
        {
            if (node == null)
                return false;
            if (node.Span.Length != 0)
                return false;
            if (node == RootNode || node.Parent == null)
                return false;
            if ((node.Kind.Flags & NodeKindFlags.TableStructure) != 0 ||
                node.Kind == TextDocumentNodeKind.TableCell)
                return false;
            var parent = node.Parent!;
            // A sole child may leave its parent childless. That is allowed only when the parent
            // kind is removed when childless, or when the parent is the root. An empty lone
            // paragraph under the root is deleted, while one under a parent that must keep a child
            // returns false.
            if (parent.Children.Count == 1 &&
                !RichTextRules.IsRemovedWhenChildless(parent.Kind))
            {
                if (!parent.Kind.IsRoot)
                    return false;
            }

            DeleteNode(node);
            return true;
        }

        /// <summary>
        /// Throws on null. It returns false for a parentless node, a first child, or any pair that
        /// is not two paragraphs. Otherwise the block is merged into its predecessor.
        /// </summary>
        internal bool TryMergeWithPrevious(TextNode? blockNode)
        {
            if (blockNode == null)
                throw new ArgumentNullException(nameof(blockNode));

            if (blockNode.Parent == null)
                return false;

            int indexInParent = blockNode.GetIndexInParent();
            if (indexInParent <= 0)
                return false;

            var previousBlock = blockNode.Parent.Children[indexInParent - 1];

            if (blockNode.Kind != TextDocumentNodeKind.Paragraph || previousBlock.Kind != TextDocumentNodeKind.Paragraph)
                return false;

            return MergeBlocks(previousBlock, blockNode);
        }

        /// <summary>
        /// Mirror of TryMergeWithPrevious: it returns false for the last child and otherwise merges
        /// the next paragraph into this one.
        /// </summary>
        internal bool TryMergeWithNext(TextNode? blockNode)
        {
            if (blockNode == null)
                throw new ArgumentNullException(nameof(blockNode));

            if (blockNode.Parent == null)
                return false;

            int indexInParent = blockNode.GetIndexInParent();
            if (indexInParent >= blockNode.Parent.Children.Count - 1)
                return false;

            var nextBlock = blockNode.Parent.Children[indexInParent + 1];

            if (blockNode.Kind != TextDocumentNodeKind.Paragraph || nextBlock.Kind != TextDocumentNodeKind.Paragraph)
                return false;

            return MergeBlocks(blockNode, nextBlock);
        }

        /// <summary>
        /// Appends the source block's text and children to the target. Callers pass the earlier
        /// block as the target, so the target's end lies at or before the source's start. Positions
        /// and indexes are read before any mutation.
        /// </summary>
        private bool MergeBlocks(TextNode targetBlock, TextNode sourceBlock)
        {
            using var _ = BeginChange();

            int sourceStartOffset = sourceBlock.AbsoluteOffset;
            int sourceLength = sourceBlock.Span.Length;
            int targetStartOffset = targetBlock.AbsoluteOffset;
            int targetLength = targetBlock.Span.Length;
            var sourceParent = sourceBlock.Parent;
            int sourceIndexInParent = sourceBlock.GetIndexInParent();
            int targetIndexInParent = targetBlock.GetIndexInParent();

            // An undo unit is recorded only with an UndoManager present and the document not
            // frozen.
            bool shouldCreateUndo = UndoManager != null && !IsFrozen;

            FormatState? undoTargetSnapshot = null;
            FormatState? undoSourceSnapshot = null;

            if (shouldCreateUndo)
            {
                undoTargetSnapshot = FormatState.Capture(this, targetBlock);
            }

            // The source is captured for undo, and whenever it has text or children even without
            // undo, because that snapshot rebuilds the moved child nodes under the target.
            if (shouldCreateUndo || sourceLength > 0 || sourceBlock.Children.Count > 0)
            {
                undoSourceSnapshot = FormatState.Capture(this, sourceBlock);
            }

            // The source text is copied and inserted at the target's end, and the target grows by
            // sourceLength. For example, with the target at [0,5) and the source at [5,8), the
            // three characters now also sit at 5 to 7.
            if (sourceLength > 0)
            {
                CapturedText sourceText = TextBuffer.GetSegment(sourceStartOffset, sourceLength);

                int targetEndOffset = targetStartOffset + targetLength;
                TextBuffer.Insert(targetEndOffset, sourceText.GetMemory());

                targetBlock.SetLength(targetLength + sourceLength);
                // The ancestors from the source's parent up grow by sourceLength to match the
                // inserted copy. The source snapshot then rebuilds the source's children under the
                // target, after its existing ones.
                ShiftOffsetsToRoot(sourceParent!, sourceLength);

                if (undoSourceSnapshot != null)
                {
                    AddSnapshotChildren(targetBlock, undoSourceSnapshot.Node);
                }
            }

            // The insertion pushed the source's original text right by sourceLength. In the
            // example above, the old copy now sits at [8,11) and is removed there, leaving the
            // buffer at its original length.
            int remainingOffset = sourceStartOffset + (sourceLength > 0 ? sourceLength : 0);

            if (sourceLength > 0)
            {
                TextBuffer.Remove(remainingOffset, sourceLength);
            }

            // With undo, the source node is only cut from the tree and kept for the undo unit.
            // Without undo, its subtree is detached and its spans released.
            TextNode? detachedSource = null;
            if (shouldCreateUndo)
            {
                detachedSource = DetachNodeForMove(sourceBlock);
            }
            else
            {
                RemoveNodeWithChildren(sourceBlock, true, true);
            }

            // The change covers everything from the target's start to the source's old end; in the
            // example, 8 characters become the target's 8.
            var changedLength = sourceStartOffset + sourceLength - targetStartOffset;

            var change = new DocumentChange(
                targetStartOffset,
                changedLength,
                targetLength + sourceLength,
                targetBlock,
                DocumentChangeKind.Replace,
                ModificationStamp);

            // Listeners are notified before the undo unit is recorded.
            OnChanged(change);

            // When undo is active both snapshots exist, so the merge records an undo unit.
            if (shouldCreateUndo && undoTargetSnapshot != null && undoSourceSnapshot != null)
            {
                UndoManager!.Record(new MergeBlocksUndoUnit(
                    this,
                    undoTargetSnapshot,
                    undoSourceSnapshot,
                    targetIndexInParent,
                    sourceIndexInParent,
                    sourceParent!,
                    detachedSource));
            }

            return true;
        }

        /// <summary>
        /// Appends child nodes built from the snapshot's children after the node's existing children
        /// and applies the snapshot formatting to them.
        /// </summary>
        /// <param name="node">The node to append to.</param>
        /// <param name="snapshot">The snapshot containing formatting information.</param>
        private void AddSnapshotChildren(
            TextNode node,
            SnapshotNode snapshot)
        {
            int currentOffset = 0;
            foreach (var child in node.Children)
            {
                currentOffset += child.Length;
            }

            foreach (var childSnapshot in snapshot.Children)
            {
                int childLength = childSnapshot.EndOffset - childSnapshot.StartOffset;
                var childNode = BuildSnapshotNode(
                    childSnapshot,
                    currentOffset,
                    childLength);
                node.AppendChild(childNode);

                ApplySnapshotFormatting(childNode, childSnapshot, null);

                currentOffset += childLength;
            }
        }

        /// <summary>
        /// Creates a TextNode from a captured state, including recursively creating child nodes.
        /// </summary>
        /// <param name="snapshot">The state to create from.</param>
        /// <returns>The created TextNode.</returns>
        internal TextNode CreateNodeFromSnapshot(FormatState snapshot)
        {
            // Throws on null. The built root's span starts at 0 with the snapshot's Length.
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot));

            return BuildSnapshotNode(
                snapshot.Node,
                0,
                snapshot.Length);
        }

        /// <summary>
        /// Child spans are relative to their parent and start at 0, each as long as its snapshot's
        /// EndOffset minus StartOffset. Child snapshots [0,4) and [4,9) give spans (0,4) and (4,5).
        /// No elements are created here.
        /// </summary>
        private static TextNode BuildSnapshotNode(
            SnapshotNode snapshot,
            int offset,
            int length)
        {
            var node = new TextNode(
                snapshot.Kind,
                new TextSpan(offset, length));

            int currentOffset = 0;
            foreach (var childSnapshot in snapshot.Children)
            {
                int childLength = childSnapshot.EndOffset - childSnapshot.StartOffset;
                var childNode = BuildSnapshotNode(
                    childSnapshot,
                    currentOffset,
                    childLength);
                node.AppendChild(childNode);
                currentOffset += childLength;
            }

            return node;
        }

        /// <summary>
        /// Creates an element of the node's kind for the node and each of its descendants.
        /// </summary>
        /// <param name="node">The node to create the element for.</param>
        internal void ReleaseNodeElements(TextNode node)
        {
            var element = CreateElement2(node.Kind);
            if (element == null)
                return;

            InsertElement(node, element);

            foreach (var child in node.Children)
            {
                ReleaseNodeElements(child);
            }
        }

        /// <summary>
        /// Creates the elements of a node tree and applies the formatting of the matching snapshot nodes to them.
        /// </summary>
        /// <param name="node">The node to apply state to.</param>
        /// <param name="snapshot">The snapshot to copy from.</param>
        /// <param name="applyFormatting">Optional callback that applies updated formatting to UI elements (e.g., Paragraph/Run).</param>
        internal void ApplySnapshot(
            TextNode node,
            SnapshotNode snapshot,
            Action<RichTextElement, SnapshotNode>? applyFormatting = null)
        {
            var element = CreateElement2(node.Kind);
            if (element is RichTextElement elem)
            {
                // AttachElement is used rather than InsertElement, so the element is attached
                // without materializing its text. Handler formatting runs before the optional
                // callback.
                AttachElement(node, elem);

                ApplyNodeFormatting(elem, snapshot);

                applyFormatting?.Invoke(elem, snapshot);
            }

            var snapshotChildren = snapshot.Children;
            int snapshotIndex = 0;
            foreach (var child in node.Children)
            {
                if (snapshotIndex < snapshotChildren.Count)
                {
                    ApplySnapshot(child, snapshotChildren[snapshotIndex], applyFormatting);
                    snapshotIndex++;
                }
                else
                {
                    ReleaseNodeElements(child);
                }
            }
        }

        /// <summary>
        /// Every non-root node gets the snapshot queued as pending; the root is skipped, but its
        /// children are still visited. Children are paired by index, and node children beyond the
        /// snapshot's count are left untouched.
        /// </summary>
        internal static void ApplySnapshotFormatting(TextNode targetNode, SnapshotNode snapshot,
            Action<RichTextElement, SnapshotNode>? applyFormatting = null)
        {
            if (!targetNode.Kind.IsRoot)
                targetNode.SetPendingSnapshot(snapshot, applyFormatting);

            int sourceIndex = 0;
            foreach (var child in targetNode.Children)
            {
                if (sourceIndex < snapshot.Children.Count)
                {
                    ApplySnapshotFormatting(child, snapshot.Children[sourceIndex], applyFormatting);
                    sourceIndex++;
                }
            }
        }

        /// <summary>
        /// A kind with a registered handler formats through it. Any other kind falls back to
        /// generic text element formatting.
        /// </summary>
        private static void ApplyNodeFormatting(RichTextElement element, SnapshotNode snapshot)
        {
            INodeKindHandler? handler = TextDocumentNodeKind.GetHandler(snapshot.Kind);
            if (handler != null)
                handler.ApplyFormatting(element, snapshot);
            else
                FormattingApplier.ApplyTextElementFormatting(element, snapshot.TextElementFormatting);
        }

        internal static void ApplyFormatting(
            RichTextElement element,
            SnapshotNode snapshot)
        {
            ApplyNodeFormatting(element, snapshot);
        }

        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to this method are compiled out of release builds.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void ValidateElementTree(TextNode node)
        {
            if (node.Owner is IHasLogicalChildren element)
            {
                foreach (var child in node.Children)
                {
                    _ = child.Owner as RichTextElement;
                }

                foreach (var child in element.LogicalChildren)
                {
                    if (child is RichTextElement richChild)
                    {
                        _ = richChild.Model;
                    }
                }
            }

            foreach (var child in node.Children)
            {
                ValidateElementTree(child);
            }
        }

        /// <summary>
        /// Removes every RichTextElement from the owner's logical children, walking backwards so
        /// RemoveAt does not shift entries not yet visited. It then re-adds the child elements in
        /// node order. Other logical children stay in front. An owner that is not
        /// IHasLogicalChildren returns at once.
        /// </summary>
        internal static void SyncLogicalChildren(TextNode node)
        {
            if (node.Owner is not IHasLogicalChildren parentElement)
                return;

            var logicalChildren = parentElement.LogicalChildren;

            for (int i = logicalChildren.Count - 1; i >= 0; i--)
            {
                var child = logicalChildren[i];
                if (child is RichTextElement)
                {
                    logicalChildren.RemoveAt(i);
                }
            }

            foreach (var childNode in node.Children)
            {
                if (childNode.Owner is RichTextElement richElem)
                {
                    // Remove from old parent if different.
                    var oldParent = richElem.Parent;
                    // An element that still sits under a different logical parent is removed there
                    // first, so it has a single logical parent.
                    if (oldParent is IHasLogicalChildren oldParentElement && !ReferenceEquals(richElem.Parent, node.Owner))
                    {
                        oldParentElement.LogicalChildren.Remove(richElem);
                    }

                    logicalChildren.Add(richElem);
                }
            }
        }

        /// <summary>
        /// Syncs the node first and then each child recursively, pre-order.
        /// </summary>
        internal static void SyncLogicalTree(TextNode node)
        {
            SyncLogicalChildren(node);
            foreach (var child in node.Children)
            {
                SyncLogicalTree(child);
            }
        }

        /// <summary>
        /// Returns null when the kind has no handler.
        /// </summary>
        internal static RichTextElement? CreateElement2(TextDocumentNodeKind kind)
        {
            var handler = TextDocumentNodeKind.GetHandler(kind);
            return handler?.CreateElement(kind);
        }

        /// <summary>
        /// Removes the node from its parent, shrinks the ancestors by its length and drops its
        /// element from the parent's logical children. The buffer text, the node's children and its
        /// owner's attachment are left untouched, so the node can be reinserted. Throws on null or
        /// a parentless node.
        /// </summary>
        internal TextNode DetachNodeForMove(TextNode node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            if (node.Parent == null)
                throw new InvalidOperationException("Cannot detach root node");

            var parent = node.Parent;
            int nodeLength = node.Length;

            parent.RemoveChildAt(node.GetIndexInParent());
            ShiftOffsetsToRoot(parent, -nodeLength);

            if (node.Owner is RichTextElement element &&
                parent.Owner is IHasLogicalChildren parentElement)
            {
                parentElement.LogicalChildren.Remove(element);
            }

            return node;
        }

        /// <summary>
        /// detachFirst chooses whether the node leaves the tree before or after its subtree's
        /// elements are detached. Parent and element are captured at the start, since the tree is
        /// changed by the time the final logical-children removal runs.
        /// </summary>
        internal void RemoveNodeWithChildren(TextNode node, bool detachFirst, bool releaseText)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            var parentElement = node.Parent?.Owner as IHasLogicalChildren;
            var element = node.Owner as RichTextElement;

            if (detachFirst)
                DetachNodeForMove(node);

            DetachNode(node, releaseText);

            if (!detachFirst)
                DetachNodeForMove(node);

            if (element != null && parentElement != null)
                parentElement.LogicalChildren.Remove(element);
        }

        /// <summary>
        /// Throws on a null argument, on an already parented node or on an index outside [0,
        /// Count]. Ancestors grow by the node's length. Its element is added to the parent's
        /// logical children only if not already there, so reinserting never duplicates it.
        /// </summary>
        internal void InsertNodeAt(
            TextNode parent,
            int childIndex,
            TextNode node,
            int offsetInParent)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (node == null)
                throw new ArgumentNullException(nameof(node));

            if (node.Parent != null)
                throw new InvalidOperationException("Node is already attached");

            if (childIndex < 0 || childIndex > parent.Children.Count)
                throw new ArgumentOutOfRangeException(nameof(childIndex));

            int nodeLength = node.Length;
            parent.InsertChild(childIndex, node);
            ShiftOffsetsToRoot(parent, nodeLength);

            if (node.Owner is RichTextElement element &&
                parent.Owner is IHasLogicalChildren parentElement)
            {
                if (!parentElement.LogicalChildren.Contains(element))
                    parentElement.LogicalChildren.Add(element);
            }
        }

        internal void MoveChildren(TextNode source, TextNode target)
        {
            if (ReferenceEquals(source, target))
                return;

            // Always takes the current first child, so the loop ends once the source is empty and
            // children keep their order in the target.
            while (source.Children.Count > 0)
            {
                var child = source.Children[0];

                int charLength = child.Span.Length;
                int startOffset = child.AbsoluteOffset;

                // The text is captured before the node is detached and the buffer edited, since
                // the child's offset is only valid while it is in place.
                CapturedText childText = charLength > 0 ? TextBuffer.GetSegment(startOffset, charLength) : default;

                DetachNodeForMove(child);

                if (charLength > 0)
                    TextBuffer.Remove(startOffset, charLength);

                // The target end is read after the child's text left the buffer, so the offset
                // matches the buffer as it is now. The text is reinserted there before the node is
                // placed last under the target.
                int targetOffset = target.AbsoluteOffset + target.Span.Length;

                if (charLength > 0)
                    TextBuffer.Insert(targetOffset, childText.GetMemory());

                InsertNodeAt(target, target.Children.Count, child, targetOffset);
            }
        }

        /// <summary>
        /// The subtree's elements are detached without releasing spans. The element leaves its
        /// parent's logical children and child list only when the parent's owner is a
        /// RichTextElement. SetParent(null) then cuts the link without touching the text or
        /// ancestor offsets.
        /// </summary>
        internal void ReleaseNode(TextNode node)
        {
            var parentElement = node.Parent?.Owner as RichTextElement;
            var element = node.Owner as RichTextElement;

            DetachNode(node, false);

            if (element != null && parentElement != null)
            {
                ((IHasLogicalChildren)parentElement).LogicalChildren.Remove(element);
                parentElement.RemoveChild(element);
            }

            node.SetParent(null);
        }

        /// <summary>
        /// Returns the note's 1-based position in the owning footnote collection. Band and footnote
        /// documents use their parent's collection. A note whose id sits at index 2 gets 3. A zero
        /// note id, a missing collection or an unlisted id gives 0.
        /// </summary>
        internal int GetFootnoteNumber(TextNode node)
        {
            int noteId = GetNoteId(node);
            if (noteId == 0)
                return 0;

            TextDocument? owner = IsBandOrFootnoteDocument ? ParentDocument : this;
            TextFootnoteCollection? notes = owner?.footnotes;
            if (notes == null)
                return 0;

            for (int i = 0; i < notes.Count; i++)
            {
                if (notes[i].NoteId == noteId)
                    return i + 1;
            }

            return 0;
        }
    }
}
