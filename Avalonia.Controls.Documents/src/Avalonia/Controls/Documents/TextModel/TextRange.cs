using System;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel;
/// <summary>
/// Supports operations on a range of text logically contained between two
/// <see cref="TextPointer"/> instances.
/// </summary>
/// <remarks>
/// Note that this class is mutable; its range can change over time.
/// </remarks>
public class TextRange
{
    private readonly WeakReference<TextDocument>? _document;

    /// <summary>
    /// Raised whenever the range changes its positions or content through its own editing methods.
    /// </summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Initializes a new instance of a <see cref="TextRange"/> that encloses the characters and/or
    /// other content between two specified <see cref="TextPointer"/> instances.
    /// </summary>
    /// <param name="start"> The starting <see cref="TextPointer"/> for the range. </param>
    /// <param name="end"> The ending <see cref="TextPointer"/> for the range. </param>
    /// <remarks>
    /// The TextPointers specified for the <c>start</c> and <c>end</c> parameters do not themselves necessarily 
    /// need to appear in <c>logical</c> order, because the TextRange constructor will check and reverse 
    /// the order if necessary.
    /// </remarks>
    public TextRange(TextPointer start, TextPointer end)
    {
        ValidateSameDocument(start, end);
        // Pointers are checked for the same document before sorting, because offsets from
        // different documents cannot be compared.
        SortPointers(ref start, ref end);

        if (start.TextDocument != null)
        {
            // Cloning means later moves of the caller's pointers never move this range, and the
            // range's own edits never move the caller's pointers.
            Start = start.Clone();
            // When the same pointer is passed twice, Start and End share one clone, so the empty
            // range stays one object.
            End = ReferenceEquals(start, end) ? Start : end.Clone();
        }
        else
        {
            // Pointers with no document are kept as they are, without cloning.
            Start = start;
            End = end;
        }

        // Keep a weak reference to the document.
        if (start.TextDocument != null)
        {
            // A weak reference lets the document be collected while ranges still exist. After
            // that, TextDocument returns null and most edits throw or become no-ops.
            _document = new WeakReference<TextDocument>(start.TextDocument);
        }
    }

    /// <summary>
    /// Initializes an empty instance of a <see cref="TextRange"/> attached to a document.
    /// </summary>
    /// <param name="document"> The document this range belongs to. </param>
    protected TextRange(TextDocument document)
    {
        if (document == null)
            throw new ArgumentNullException(nameof(document));

        Start = document.ContentStart.Clone();
        End = document.ContentStart.Clone();
        _document = new WeakReference<TextDocument>(document);
    }

    /// <summary>
    /// Returns the node at the given pointer if the pointer is at the start of that node.
    /// </summary>
    internal TextNode? GetStartAlignedNode(TextPointer pointer)
    {
        if (TextDocument == null)
        {
            return null;
        }

        var node = TextDocument.ResolveNodeAt(pointer);
        if (node == null)
        {
            return null;
        }

        // A pointer in the middle of a node, or at its end, yields null here.
        if (pointer.Offset != node.AbsoluteOffset)
        {
            return null;
        }

        return node;
    }

    /// <summary>
    /// Returns the node at the given pointer if the pointer is at the end of that node.
    /// </summary>
    internal TextNode? GetEndAlignedNode(TextPointer pointer)
    {
        if (TextDocument == null)
        {
            return null;
        }

        var node = TextDocument.ResolveNodeAt(pointer);
        if (node == null)
        {
            return null;
        }

        // The pointer must sit exactly on the node's end offset.
        if (pointer.Offset != node.AbsoluteEndOffset)
        {
            return null;
        }

        return node;
    }

    /// <summary>
    /// Deletes the block that contains the specified position.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DeleteCurrentBlock(TextPointer? position)
    {
        if (position != null)
        {
            // The work goes through a throwaway range, so this range's own positions are not
            // changed when an explicit position is given.
            return new TextRange(position, position).DeleteCurrentBlock();
        }

        return DeleteCurrentBlock();
    }

    /// <summary>
    /// Deletes the block that contains the start of this range.
    /// </summary>
    /// <returns><c>true</c> if a block was deleted.</returns>
    public bool DeleteCurrentBlock()
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        // The start is captured before the node is removed. Both new pointers are built from it so
        // the range collapses to where the block began.
        var start = Start;
        var node = TextDocument.ResolveNodeAt(start);
        if (node == null)
        {
            return false;
        }

        using (TextDocument.BeginChange())
        {
            TextDocument.DeleteNode(node);
            // Start and End get separate pointer objects here, unlike the shared object that
            // DeleteText leaves.
            Start = start.CreatePointer(start.Offset, LogicalDirection.Forward);
            End = start.CreatePointer(start.Offset, LogicalDirection.Forward);

            OnChanged();

            return true;
        }
    }

    internal bool TryRemoveNode(TextNode node)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        using (TextDocument.BeginChange())
        {
            // The pointers are refreshed and Changed is raised only when a merge actually
            // happened. The result is returned unchanged either way.
            var merged = TextDocument.TryMergeWithPrevious(node);
            if (merged)
            {
                Start.Refresh();
                End.Refresh();
                OnChanged();
            }

            return merged;
        }
    }

    internal bool TryInsertNode(TextNode node)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        using (TextDocument.BeginChange())
        {
            var merged = TextDocument.TryMergeWithNext(node);
            if (merged)
            {
                Start.Refresh();
                End.Refresh();
                OnChanged();
            }

            return merged;
        }
    }

    #region Private Methods

    /// <summary>
    /// Refreshes stale pointers by re-finding their node and offset in the document.
    /// </summary>
    private void RefreshStalePointers()
    {
        if (Start.IsStale)
        {
            Start.Refresh();
        }

        if (End.IsStale)
        {
            End.Refresh();
        }
    }

    protected void SetPositions(TextPointer start, TextPointer end)
    {
        ValidateSameDocument(start, end);
        SortPointers(ref start, ref end);

        // Each pointer is cloned separately, so the two never share an object even when they start
        // at the same offset.
        Start = start.TextDocument != null ? start.Clone() : start;
        End = end.TextDocument != null ? end.Clone() : end;

        OnChanged();
    }

    protected virtual void OnChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Validates that two text pointers belong to the same document.
    /// </summary>
    private static void ValidateSameDocument(TextPointer a, TextPointer b)
    {
        if (!ReferenceEquals(a.TextDocument, b.TextDocument))
            throw new ArgumentException("Start and end must be from the same document");
    }

    /// <summary>
    /// Swaps two text pointers if needed, so that first precedes second in document order.
    /// </summary>
    private static void SortPointers(ref TextPointer a, ref TextPointer b)
    {
        // Ordering compares only offsets. Two pointers at the same offset keep their given order
        // whatever their logical direction.
        if (a.Offset > b.Offset)
        {
            (a, b) = (b, a);
        }
    }

    #endregion Private Methods

    #region Public Properties

    /// <summary>
    /// Gets the starting position of a <see cref="TextRange"/>.
    /// </summary>
    public TextPointer Start { get; private set; }

    /// <summary>
    /// Gets a <see cref="TextPointer"/> representing the ending position of a <see cref="TextRange"/>.
    /// </summary>
    public TextPointer End { get; private set; }

    /// <summary>
    /// Gets the <see cref="TextDocument"/> that this range belongs to.
    /// </summary>
    /// <value>
    /// The text document this range is attached to, or <c>null</c> if the range
    /// is not attached to any document.
    /// </value>
    /// <remarks>
    /// A range is attached to a document when it is created from a document's content start
    /// pointer or when it is created from pointers that belong to a document.
    /// </remarks>
    public TextDocument? TextDocument
    {
        get
        {
            // Returns null both for a range that never had a document and for one whose document
            // has been collected.
            if (_document?.TryGetTarget(out var doc) != true)
            {
                return null;
            }

            return doc;
        }
    }

    /// <summary>
    /// Gets the logical length of the range.
    /// </summary>
    /// <value>
    /// The number of symbols between the start and end positions of the range.
    /// </value>
    public int Length => End.Offset - Start.Offset;

    /// <summary>
    /// Gets a value indicating whether the <see cref="TextRange"/> encloses a zero-length 
    /// collection of characters and/or content elements.
    /// </summary>
    /// <value>
    /// <c>true</c> if the range is empty (zero-length), <c>false</c> otherwise.
    /// </value>
    public virtual bool IsEmpty => Start.CompareTo(End) == 0;

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Extracts the text contained between two <see cref="TextPointer"/> instances.
    /// </summary>
    /// <returns>
    /// A <c>string</c> containing the characters from the range.
    /// </returns>
    public virtual string GetText()
    {
        RefreshStalePointers();
        if (TextDocument == null || IsEmpty)
        {
            return string.Empty;
        }

        return TextDocument.GetText(Start.Offset, Length);
    }
    /// <summary>
    /// Removes all contents from a <see cref="TextRange"/> instance.
    /// </summary>
    /// <returns>
    /// The position where the content was removed, or the range start if there was nothing to remove.
    /// </returns>
    public virtual TextPointer Delete()
    {
        // Unlike DeleteText, a detached range returns Start here instead of throwing.
        if (TextDocument == null || IsEmpty)
            return Start;

        return DeleteText(false);
    }

    /// <summary>
    /// Determines whether a character position is in the range.
    /// </summary>
    /// <param name="offset">The character position.</param>
    /// <returns><c>true</c> if the character position lies within this range.</returns>
    public bool Contains(int offset)
    {
        RefreshStalePointers();
        // The check is half-open: End itself is excluded, so an empty range contains no offset.
        return offset >= Start.Offset && offset < End.Offset;
    }

    /// <summary>
    /// Determines whether a <see cref="TextPointer"/> is in the range.
    /// </summary>
    /// <param name="pointer">The <see cref="TextPointer"/> to test for range inclusion.</param>
    /// <returns><c>true</c> if the <see cref="TextPointer"/> lies within this range.</returns>
    public bool Contains(TextPointer pointer) => ReferenceEquals(pointer.TextDocument, TextDocument) && Contains(pointer.Offset);

    /// <summary>
    /// Determines whether a <see cref="TextRange"/> overlaps this range.
    /// </summary>
    /// <param name="other">The <see cref="TextRange"/> to test for overlap.</param>
    /// <returns><c>true</c> if the <see cref="TextRange"/> overlaps this range.</returns>
    public bool Overlaps(TextRange other)
    {
        if (!ReferenceEquals(other.TextDocument, TextDocument))
        {
            return false;
        }

        // The bounds are strict, so ranges that only touch at one offset do not overlap.
        return Start.Offset < other.End.Offset && End.Offset > other.Start.Offset;
    }

    /// <summary>
    /// Returns a range covering a node and everything inside it.
    /// </summary>
    internal static TextRange? FromNode(TextDocument? document, TextNode? node)
    {
        if (document == null || node == null)
        {
            return null;
        }

        var start = document.CreateStartPointer(node);
        var end = document.CreateEndPointer(node);
        return new TextRange(start, end);
    }

    /// <summary>
    /// Returns a string representation of this range.
    /// </summary>
    public override string ToString()
    {
        return $"Range({Start.Offset}..{End.Offset}, Length={Length})";
    }

    /// <summary>
    /// Applies the specified formatting property to this range.
    /// </summary>
    /// <typeparam name="T">The property type</typeparam>
    /// <param name="property">The property to apply</param>
    /// <param name="value">The value to set</param>
    /// <remarks>
    /// This method has no effect on an empty range.
    /// </remarks>
    public virtual void ApplyPropertyValue<T>(StyledProperty<T> property, T value)
    {
        // No-op for empty ranges (cursor only, no selection)
        if (IsEmpty || TextDocument == null)
        {
            return;
        }

        // Refresh stale pointers before using them
        RefreshStalePointers();

        // Check if the entire range is within a single run.
        var startNode = Start.Node;
        var endNode = End.Node;
        var isSameNode = startNode == endNode;

        // Special case: the range ends within or at the end of the start run.
        if (!isSameNode && startNode?.Kind == TextDocumentNodeKind.Run)
        {
            var endOffsetInNode = End.Offset - startNode.AbsoluteOffset;
            if (endOffsetInNode <= startNode.Span.Length)
            {
                // The range covers exactly the text content of startNode
                isSameNode = true;
            }
        }

        if (isSameNode && startNode?.Kind == TextDocumentNodeKind.Run)
        {
            // If the run already has the value, the method returns before opening a change, so no
            // empty undo unit is recorded.
            var avaloniaObject = startNode.Materialize();
            if (avaloniaObject != null &&
                EqualityComparer<T>.Default.Equals(avaloniaObject.GetValue(property), value))
            {
                return;
            }

            using (TextDocument.BeginChange())
            {
                // This overload records its own undo unit inside the outer change.
                ApplyToSingleRun(startNode, Start.Offset, End.Offset, property, value);
            }
            return;
        }

        // When the whole range already shares the requested value, nothing is split or recorded.
        if (TryGetPropertyValue(property, out T? currentValue) && EqualityComparer<T>.Default.Equals(currentValue, value))
        {
            return;
        }

        // Apply atomically with undo recording.
        using (TextDocument.BeginChange())
        {
            var affectedRanges = new List<FormatChangeUndoUnit.ChangeEntry>();

            // The committing scope is completed in finally, so it closes even if a step throws
            // partway through.
            var scope = TextDocument.BeginCommittingScope();
            try
            {
                var enumerator = TextDocument.CreateOffsetScope(Start.Offset, End.Offset).GetEnumerator3();
                while (enumerator.MoveNext())
                {
                    var (node, rangeStart, rangeEnd) = enumerator.Current;
                    var parent = node.Parent;
                    if (parent == null)
                    {
                        continue;
                    }

                    // The index and the before-state are captured before splitting, because splits
                    // and merges change the parent's children. Undo needs the pre-edit layout.
                    var index = node.GetIndexInParent();
                    var parentBefore = FormatState.Capture(TextDocument, node);

                    ApplyToSingleRun(TextDocument, rangeStart, rangeEnd, property, value);

                    // Cascade changes to inherited formatting of the paragraphs.
                    CascadeToDecorators(TextDocument, node, property, value);

                    var parentAfter = FormatState.Capture(TextDocument, node);
                    // Each entry holds the parent's state before and after the edit. Entries are
                    // recorded only when at least one node was visited.
                    affectedRanges.Add(new FormatChangeUndoUnit.ChangeEntry(index, parent, parentBefore, parentAfter));
                }
            }
            finally
            {
                scope.Dispose();
            }

            if (affectedRanges.Count > 0 && TextDocument.UndoManager != null)
            {
                TextDocument.UndoManager.Record(new FormatChangeUndoUnit(TextDocument,
                    affectedRanges, "Apply Formatting"));
            }
        }
    }

    /// <summary>
    /// Clears the specified formatting property in the range.
    /// All runs in the range will be reset to use the default value.
    /// </summary>
    public void ClearPropertyValue<T>(StyledProperty<T> property)
    {
        if (IsEmpty || TextDocument == null) return;

        RefreshStalePointers();

        using (TextDocument.BeginChange())
        {
            var affectedRanges = new List<FormatChangeUndoUnit.ChangeEntry>();

            var scope = TextDocument.BeginCommittingScope();
            try
            {
                // Walk nodes in range and clear properties.
                var enumerator = TextDocument.CreateOffsetScope(Start.Offset, End.Offset).GetEnumerator3();
                while (enumerator.MoveNext())
                {
                    var (node, rangeStart, rangeEnd) = enumerator.Current;
                    var parent = node.Parent;
                    if (parent == null) continue;

                    var index = node.GetIndexInParent();
                    var parentBefore = FormatState.Capture(TextDocument, node);

                    ClearOnSingleRun(TextDocument, rangeStart, rangeEnd, property);
                    ClearOnParagraphs(node, rangeStart, rangeEnd, property);

                    var parentAfter = FormatState.Capture(TextDocument, node);
                    affectedRanges.Add(new FormatChangeUndoUnit.ChangeEntry(index, parent, parentBefore, parentAfter));
                }
            }
            finally
            {
                scope.Dispose();
            }

            if (affectedRanges.Count > 0 && TextDocument.UndoManager != null)
            {
                TextDocument.UndoManager.Record(new FormatChangeUndoUnit(TextDocument,
                    affectedRanges, "Clear Property"));
            }
        }
    }

    private static void ClearOnSingleRun<T>(TextDocument document, int rangeStart, int rangeEnd, StyledProperty<T> property)
    {
        // Split runs at range boundaries so we only clear within the selection.
        document.SplitAtOffset(rangeStart);
        document.SplitAtOffset(rangeEnd);

        // If a single span covers exactly the range, clear the property on it and its inner spans.
        var span = GetSingleDecoratorAcrossRange(document, rangeStart, rangeEnd);
        if (span != null)
        {
            // The span's own local value is cleared first. Then the same property is cleared from
            // the spans nested inside it.
            if (span.IsSet(property))
            {
                span.ClearValue(property);
            }

            TextDocument.ClearPropertyFromSpans(span, property);

            // Merging at both boundaries rejoins runs that now carry identical properties, which
            // undoes the earlier splits where possible.
            document.MergeAtOffset(rangeStart);
            document.MergeAtOffset(rangeEnd);
            return;
        }

        var enumerator = document.CreateRangeScope(rangeStart, rangeEnd).GetEnumerator2();
        try
        {
            while (enumerator.MoveNext())
            {
                var avaloniaObject = enumerator.Current.Item1.Materialize();
                if (avaloniaObject != null && avaloniaObject.IsSet(property))
                {
                    avaloniaObject.ClearValue(property);
                }
            }
        }
        finally
        {
            enumerator.Dispose();
        }

        // After clearing, adjacent runs may now have the same properties.
        document.MergeAtOffset(rangeStart);
        document.MergeAtOffset(rangeEnd);
    }

    /// <summary>
    /// Recursively clears the specified property on all paragraph elements in range.
    /// </summary>
    private static void ClearOnParagraphs<T>(TextNode node, int rangeStart, int rangeEnd, StyledProperty<T> property)
    {
        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            var nodeStart = node.AbsoluteOffset;
            var nodeEnd = nodeStart + node.Span.Length;
            // A paragraph is cleared only when the range covers all of it. A partly selected
            // paragraph keeps its value.
            if (rangeStart <= nodeStart && rangeEnd >= nodeEnd)
            {
                // Clear property from paragraph.
                var maybeElement = node.Owner;
                if (maybeElement != null && maybeElement.IsSet(property))
                {
                    maybeElement.ClearValue(property);
                }
            }
            return;
        }

        for (var i = 0; i < node.Children.Count; i++)
        {
            ClearOnParagraphs(node.Children[i], rangeStart, rangeEnd, property);
        }
    }

    /// <summary>
    /// Applies a formatting property to a single run, splitting it if needed so only
    /// the selected portion changes.
    /// </summary>
    private void ApplyToSingleRun<T>(TextNode node, int rangeStart, int rangeEnd,
        StyledProperty<T> property, T value)
    {
        var document = TextDocument;

        // Walk up to the enclosing block node.
        var wrapperNode = node.Parent;
        // The loop walks up to the nearest ancestor whose kind carries the Block flag.
        while (wrapperNode != null && !IsInlineNode(wrapperNode.Kind))
        {
            wrapperNode = wrapperNode.Parent;
        }

        // The wrapper must itself have a parent, because the undo entry is keyed by its index in
        // that parent.
        if (wrapperNode?.Parent == null)
        {
            return;
        }

        var wrapperIndex = wrapperNode.GetIndexInParent();
        var scope = document.BeginCommittingScope();
        try
        {
            var undoWrapperBefore = FormatState.Capture(document, wrapperNode);

            // Split at range boundaries so only the selected portion gets the new property.
            var nodeStart = node.AbsoluteOffset;
            var nodeEnd = nodeStart + node.Span.Length;

            TextNode target;
            // When the range covers the whole run, the run is the target and is not split.
            if (rangeStart <= nodeStart && rangeEnd >= nodeEnd)
            {
                target = node;
            }
            else
            {
                TextNode? rightHalf = null;
                if (rangeStart > nodeStart)
                {
                    // The split near the start leaves the selected tail as a new right-hand node.
                    // The second split then trims that tail at rangeEnd.
                    rightHalf = document.SplitAtOffsetNear(rangeStart, node);
                }

                var startPart = rightHalf ?? node;
                var startPartEnd = startPart.AbsoluteOffset + startPart.Span.Length;
                if (rangeEnd < startPartEnd)
                {
                    document.SplitAtOffsetNear(rangeEnd, startPart);
                }

                target = startPart;
            }

            var targetStart = target.AbsoluteOffset;
            var targetEnd = targetStart + target.Span.Length;

            // Find the outermost span that covers exactly the target run.
            var firstNode = target;
            // The loop climbs while the parent is a RichSpan with exactly the target's bounds. The
            // property goes on the outermost such span, not on the bare run.
            while (true)
            {
                var parent = firstNode.Parent;
                if (parent == null || parent.Owner is not RichSpan || parent.AbsoluteOffset != targetStart)
                {
                    break;
                }
                if (parent.AbsoluteOffset + parent.Span.Length != targetEnd)
                {
                    break;
                }
                firstNode = parent;
            }

            if (firstNode.Owner is RichSpan decoratorSpan)
            {
                TextDocument.SetRichSpanProperty(decoratorSpan, property, value);
            }
            else
            {
                var targetAvaloniaObject = target.Materialize();
                targetAvaloniaObject?.SetValue(property, value);
            }

            // Inside a span, adjacent runs may now be mergeable.
            if (target.Parent?.Owner is RichSpan)
            {
                // Merging is attempted only inside a span. The merges are limited to the target's
                // neighbourhood.
                document.MergeAtOffsetWithin(rangeStart, target);
                document.MergeAtOffsetWithin(rangeEnd, target);
            }

            // Cascade changes to inherited formatting of the paragraphs.
            CascadeToDecorators(document, wrapperNode, property, value);

            var undoWrapperAfter = FormatState.Capture(document, wrapperNode);
            var affectedRanges = new List<FormatChangeUndoUnit.ChangeEntry>(1)
            {
                new(wrapperIndex, wrapperNode.Parent, undoWrapperBefore, undoWrapperAfter),
            };

            if (document.UndoManager != null)
            {
                document.UndoManager.Record(new FormatChangeUndoUnit(document,
                    affectedRanges, "Apply Formatting"));
            }
        }
        finally
        {
            scope.Dispose();
        }
    }

    private static bool IsInlineNode(TextDocumentNodeKind kind)
    {
        // The result is true for kinds carrying the Block flag, and only those stop the upward
        // walk in ApplyToSingleRun.
        return (kind.Flags & NodeKindFlags.Block) != 0;
    }

    /// <summary>
    /// Applies a formatting property to a range of text that not contained within a single node.
    /// This handles Run-level properties (Bold, Italic, Underline, Strikethrough) by
    /// splitting Run elements at range boundaries.
    /// </summary>
    private static void ApplyToSingleRun<T>(TextDocument document, int rangeStart, int rangeEnd,
        StyledProperty<T> property, T value)
    {
        // Ensure split points exist at range boundaries.
        document.SplitAtOffset(rangeStart);
        // Both boundaries are split before the check for a single covering span. Without the
        // splits, that span would not line up with the range.
        document.SplitAtOffset(rangeEnd);

        // If a single span covers exactly the range, apply the property to it.
        var decorator = GetSingleDecoratorAcrossRange(document, rangeStart, rangeEnd);
        if (decorator != null)
        {
            TextDocument.SetRichSpanProperty(decorator, property, value);
            document.MergeAtOffset(rangeStart);
            document.MergeAtOffset(rangeEnd);
            return;
        }

        var enumerator = document.CreateRangeScope(rangeStart, rangeEnd).GetEnumerator2();
        try
        {
            while (enumerator.MoveNext())
            {
                var avaloniaObject = enumerator.Current.Item1.Materialize();
                avaloniaObject?.SetValue(property, value);
            }
        }
        finally
        {
            enumerator.Dispose();
        }

        // After applying, adjacent runs may now have the same properties.
        document.MergeAtOffset(rangeStart);
        document.MergeAtOffset(rangeEnd);
    }

    /// <summary>
    /// Searches a single span element that covers exactly the range [rangeStart, rangeEnd].
    /// </summary>
    private static RichSpan? GetSingleDecoratorAcrossRange(TextDocument document, int rangeStart, int rangeEnd)
    {
        // Get all nodes in the range and determine if they are covered by a single wrapper element.
        TextNode? firstWrapper = null;
        var enumerator = document.CreateRangeScope(rangeStart, rangeEnd).GetEnumerator2();
        try
        {
            while (enumerator.MoveNext())
            {
                var wrapper = enumerator.Current.Item1.Parent;
                // Any run without a RichSpan parent, or with a different parent than the first
                // run, means no single span covers the range.
                if (wrapper == null || wrapper.Owner is not RichSpan)
                {
                    return null;
                }
                if (firstWrapper == null)
                {
                    firstWrapper = wrapper;
                }
                else if (!ReferenceEquals(firstWrapper, wrapper))
                {
                    return null;
                }
            }
        }
        finally
        {
            enumerator.Dispose();
        }

        // An empty enumeration means there is no covering span.
        if (firstWrapper == null)
        {
            return null;
        }

        var wrapperStart = firstWrapper.AbsoluteOffset;
        var wrapperEnd = wrapperStart + firstWrapper.Span.Length;
        // The span must match the range exactly. A span larger than the selection would apply
        // formatting outside it.
        if (wrapperStart != rangeStart || wrapperEnd != rangeEnd)
        {
            return null;
        }

        // Extend to the outermost span that covers exactly the same range.
        var realLastWrapper = firstWrapper;
        // The loop climbs to the outermost span with the same bounds, so nested spans of equal
        // extent get the value only once, at the top.
        while (true)
        {
            var parent = realLastWrapper.Parent;
            if (parent == null || parent.Owner is not RichSpan || parent.AbsoluteOffset != rangeStart)
            {
                break;
            }
            if (parent.AbsoluteOffset + parent.Span.Length != rangeEnd)
            {
                break;
            }
            realLastWrapper = parent;
        }

        return realLastWrapper.Owner as RichSpan;
    }

    /// <summary>
    /// Cascades a property change to paragraph elements so that inherited
    /// styling reflects the current runs.
    /// </summary>
    private static void CascadeToDecorators<T>(TextDocument document, TextNode node, StyledProperty<T> property, T value)
    {
        // Only inherited properties from the character formatting list are moved up to paragraphs.
        // Inheritance is what makes a paragraph value reach its inlines.
        if (!property.Inherits)
        {
            return;
        }
        if (!IsLazyFormattingProperty(property))
        {
            return;
        }

        var comparer = EqualityComparer<T>.Default;
        CascadeToDecoratorsInternal(document, node, property, value, comparer);
    }

    /// <summary>
    /// Returns true if the property is a character formatting property that may be
    /// moved between runs and their paragraph.
    /// </summary>
    private static bool IsLazyFormattingProperty(AvaloniaProperty property)
    {
        // This list should match the properties cleared in ClearTextElementProperties.
        return property == RichTextElement.FontFamilyProperty
            || property == RichTextElement.FontSizeProperty
            || property == RichTextElement.FontWeightProperty
            || property == RichTextElement.FontStyleProperty
            || property == RichTextElement.FontStretchProperty
            || property == RichTextElement.FontFeaturesProperty
            || property == RichTextElement.ForegroundProperty
            || property == RichTextElement.BackgroundProperty
            || property == RichTextElement.LetterSpacingProperty;
    }

    private static void CascadeToDecoratorsInternal<T>(TextDocument document, TextNode node, StyledProperty<T> property, T value, EqualityComparer<T> comparer)
    {
        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            CascadeToDecoratorsParagraph(document, node, property, value, comparer);
            return;
        }

        for (var i = 0; i < node.Children.Count; i++)
        {
            CascadeToDecoratorsInternal(document, node.Children[i], property, value, comparer);
        }
    }

    private static void CascadeToDecoratorsParagraph<T>(TextDocument document, TextNode node, StyledProperty<T> property, T value, EqualityComparer<T> comparer)
    {
        var element = node.Owner;
        if (element == null)
        {
            return;
        }

        // Only update the paragraph if the value has changed.
        if (element.IsSet(property) && comparer.Equals(element.GetValue(property), value))
        {
            return;
        }

        // Cascade from inlines to the paragraph.
        var nodeStart = node.AbsoluteOffset;
        var nodeEnd = nodeStart + node.Span.Length;
        var enumerator = document.CreateRangeScope(nodeStart, nodeEnd).GetEnumerator2();
        try
        {
            while (enumerator.MoveNext())
            {
                // If any inline does not have the same local value, we can't cascade.
                var inlineElement = enumerator.Current.Item1.Owner;
                // One inline without this exact local value stops the move. An inline that only
                // inherits the value also counts as a mismatch.
                if (inlineElement == null || !inlineElement.IsSet(property) || !comparer.Equals(inlineElement.GetValue(property), value))
                {
                    return;
                }
            }
        }
        finally
        {
            enumerator.Dispose();
        }

        // All inlines have the same local value, so it is moved to the paragraph
        // and the inlines inherit it.
        element.SetValue(property, value);
        ClearBelow(node, property);
    }

    /// <summary>
    /// Recursively clears the specified property on all descendant nodes that have it set.
    /// Used after changing a paragraph's value so that its inlines inherit it.
    /// </summary>
    private static void ClearBelow(TextNode node, AvaloniaProperty property)
    {
        for (var i = 0; i < node.Children.Count; i++)
        {
            var childNode = node.Children[i];
            var elem = childNode.Owner;
            // All descendants are cleared, not only direct children, so nested spans also stop
            // overriding the paragraph.
            if (elem?.IsSet(property) == true)
            {
                // Reset local value to default.
                elem.ClearValue(property);
            }
            ClearBelow(childNode, property);
        }
    }

    /// <summary>
    /// Gets the effective value of the specified property within the range.
    /// Returns the default value if the range is empty or the value differs within the range.
    /// </summary>
    public T? GetPropertyValue<T>(StyledProperty<T> property)
    {
        // The bool result is discarded. Callers cannot tell a mixed or empty range from a real
        // default value.
        TryGetPropertyValue(property, out var value);
        return value;
    }

    public bool TryGetPropertyValue<T>(StyledProperty<T> property, out T? value)
    {
        value = default;
        if (IsEmpty || TextDocument == null)
            return false;

        T? firstValue;
        firstValue = default(T);
        // The flag reads true while no value has been taken yet. It turns false after the first
        // materialized node.
        bool firstValueObtained = true;
        var enumerator = TextDocument.CreateRangeScope(Start.Offset, End.Offset).GetEnumerator2();
        try
        {
            while (enumerator.MoveNext())
            {
                var node = enumerator.Current.Item1;
                var avaloniaObject = node.Materialize();
                if (avaloniaObject != null)
                {
                    var currentValue = avaloniaObject.GetValue(property);
                    // An inline with no local value takes the value from the nearest enclosing
                    // RichInline that sets it. If none does, its effective value stays.
                    if (!avaloniaObject.IsSet(property) && avaloniaObject is RichInline)
                    {
                        var wrapperNode = node.Parent;
                        while (wrapperNode?.Owner is RichInline wrapperInline)
                        {
                            if (wrapperInline.IsSet(property))
                            {
                                currentValue = wrapperInline.GetValue(property);
                                break;
                            }
                            wrapperNode = wrapperNode.Parent;
                        }
                    }

                    if (firstValueObtained)
                    {
                        firstValue = currentValue;
                        firstValueObtained = false;
                    }
                    else if (!EqualityComparer<T>.Default.Equals(firstValue, currentValue))
                    {
                        // The first differing node ends the scan with false, and value stays
                        // default.
                        return false;
                    }
                }
            }
        }
        finally
        {
            enumerator.Dispose();
        }
        // False is also returned when no node in the range materialized.
        if (firstValueObtained)
        {
            return false;
        }

        value = firstValue;
        return true;
    }

    /// <summary>
    /// Clears all textual properties in the range.
    /// This clears character formatting on the runs and the formatting of fully covered paragraphs.
    /// </summary>
    public void ClearAllProperties()
    {
        if (IsEmpty || TextDocument == null) return;

        // Stale pointers are refreshed before reading offsets, as in ClearPropertyValue.
        RefreshStalePointers();

        using (TextDocument.BeginChange())
        {
            var affectedRanges = new List<FormatChangeUndoUnit.ChangeEntry>();

            var scope = TextDocument.BeginCommittingScope();
            try
            {
                var enumerator = TextDocument.CreateOffsetScope(Start.Offset, End.Offset).GetEnumerator3();
                while (enumerator.MoveNext())
                {
                    var (node, rangeStart, rangeEnd) = enumerator.Current;
                    var parent = node.Parent;
                    if (parent == null) continue;

                    var index = node.GetIndexInParent();
                    var parentBefore = FormatState.Capture(TextDocument, node);

                    // The range is split before clearing and merged afterwards, as in
                    // ClearOnSingleRun, so text outside the range keeps its formatting.
                    TextDocument.SplitAtOffset(rangeStart);
                    TextDocument.SplitAtOffset(rangeEnd);
                    TextDocument.ClearCharacterFormatting(rangeStart, rangeEnd);
                    ClearOnParagraphsRecursive(node, rangeStart, rangeEnd);
                    TextDocument.MergeAtOffset(rangeStart);
                    TextDocument.MergeAtOffset(rangeEnd);

                    var parentAfter = FormatState.Capture(TextDocument, node);
                    affectedRanges.Add(new FormatChangeUndoUnit.ChangeEntry(index, parent, parentBefore, parentAfter));
                }
            }
            finally
            {
                scope.Dispose();
            }

            if (affectedRanges.Count > 0 && TextDocument.UndoManager != null)
            {
                TextDocument.UndoManager.Record(new FormatChangeUndoUnit(TextDocument,
                    affectedRanges, "Clear Formatting"));
            }
        }
    }

    /// <summary>
    /// Recursively clears properties from paragraphs in range.
    /// </summary>
    private static void ClearOnParagraphsRecursive(TextNode node, int rangeStart, int rangeEnd)
    {
        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            var nodeStart = node.AbsoluteOffset;
            var nodeEnd = nodeStart + node.Span.Length;
            // Only paragraphs fully inside the range lose their formatting.
            if (rangeStart <= nodeStart && rangeEnd >= nodeEnd)
            {
                if (node.Owner is RichTextElement element)
                {
                    ClearTextElementProperties(element);
                }
            }
            return;
        }

        for (var i = 0; i < node.Children.Count; i++)
        {
            ClearOnParagraphsRecursive(node.Children[i], rangeStart, rangeEnd);
        }
    }

    /// <summary>
    /// Clears the local values of the text element's character formatting properties.
    /// </summary>
    private static void ClearTextElementProperties(RichTextElement element)
    {
        if (element.IsSet(RichTextElement.FontFamilyProperty))
            element.ClearValue(RichTextElement.FontFamilyProperty);
        if (element.IsSet(RichTextElement.FontSizeProperty))
            element.ClearValue(RichTextElement.FontSizeProperty);
        if (element.IsSet(RichTextElement.FontWeightProperty))
            element.ClearValue(RichTextElement.FontWeightProperty);
        if (element.IsSet(RichTextElement.FontStyleProperty))
            element.ClearValue(RichTextElement.FontStyleProperty);
        if (element.IsSet(RichTextElement.FontStretchProperty))
            element.ClearValue(RichTextElement.FontStretchProperty);
        if (element.IsSet(RichTextElement.FontFeaturesProperty))
            element.ClearValue(RichTextElement.FontFeaturesProperty);
        if (element.IsSet(RichTextElement.ForegroundProperty))
            element.ClearValue(RichTextElement.ForegroundProperty);
        if (element.IsSet(RichTextElement.BackgroundProperty))
            element.ClearValue(RichTextElement.BackgroundProperty);
        if (element.IsSet(RichTextElement.LetterSpacingProperty))
            element.ClearValue(RichTextElement.LetterSpacingProperty);
    }

    #endregion Public Methods

    #region Serialization

    /// <summary>
    /// Saves the content of this <see cref="TextRange"/> to a stream.
    /// </summary>
    /// <param name="stream">The content stream.</param>
    /// <param name="serializer">The formatter that writes the stream.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Save(System.IO.Stream stream, IDocumentSerializer serializer)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        // An empty or detached range makes Save throw. Load has no such check, because it inserts.
        var snapshot = CreateSnapshot()
            ?? throw new InvalidOperationException("The range is empty or detached, so there is nothing to write.");

        serializer.Serialize(snapshot, stream);
    }

    /// <summary>
    /// Loads content into this <see cref="TextRange"/> from a stream.
    /// </summary>
    /// <param name="stream">The content stream.</param>
    /// <param name="serializer">The formatter that reads the stream.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Load(System.IO.Stream stream, IDocumentSerializer serializer)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        var snapshot = serializer.Deserialize(stream);
        InsertSnapshot(snapshot);
    }

    /// <summary>
    /// Copies the current range of content to an equivalent detached
    /// <see cref="DocumentSnapshot"/> instance.
    /// </summary>
    /// <returns>
    /// The snapshot  instance, or <see langword="null"/> if the <see cref="TextRange"/> is empty or detached.
    /// </returns>
    public DocumentSnapshot? CreateSnapshot()
    {
        // Pointers are refreshed before the emptiness check, so the decision uses current offsets.
        RefreshStalePointers();
        if (TextDocument == null || IsEmpty)
        {
            return null;
        }

        return TextDocument.CreateRangeSnapshot(Start, End);
    }

    /// <summary>
    /// Inserts a content of a snapshot instance into this range,
    /// replacing any existing content.
    /// </summary>
    /// <param name="snapshot">The snapshot instance to write.</param>
    public virtual void InsertSnapshot(DocumentSnapshot snapshot)
    {
        if (snapshot == null)
        {
            throw new ArgumentNullException(nameof(snapshot));
        }

        if (TextDocument == null)
        {
            throw new InvalidOperationException("TextRange must be attached to a document.");
        }

        RefreshStalePointers();

        // Delete any existing range content.
        using var _ = TextDocument.EnumerateFootnoteIdsInRange(Start.Offset, End.Offset - Start.Offset);
        using (TextDocument.BeginNodeChange(TextDocument.RootNode))
        {
            // Deletion runs only for a non-empty range and merges blocks. An empty range inserts
            // at Start.
            var insertionStart = End.Offset > Start.Offset ? TextDocument.DeleteRange(this, true) : Start;
            var insertionEnd = TextDocument.InsertSnapshot(insertionStart, snapshot);

            // Afterwards the range spans exactly the inserted content.
            Start = insertionStart;
            End = insertionEnd;

            OnChanged();
        }
    }

    #endregion Serialization

    #region Image Support

    /// <summary>
    /// Explicitly updates the size in which the image element is displayed.
    /// </summary>
    /// <param name="image">Image to change the size for</param>
    /// <param name="width">Desired image width</param>
    /// <param name="height">Desired image height</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetImageSize(RichImage image, double width, double height)
    {
        // The range must be attached, even though the image is changed directly. The document's
        // change block is what groups the edit.
        ArgumentNullException.ThrowIfNull(image);

        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        using (TextDocument.BeginChange())
        {
            image.Width = width;
            image.Height = height;
        }
    }

    /// <summary>
    /// Explicitly updates the accessible description (alt text) of an existing image.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetImageAltText(RichImage image, string? altText)
    {
        ArgumentNullException.ThrowIfNull(image);

        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        using (TextDocument.BeginChange())
        {
            image.AltText = altText;
        }
    }

    #endregion Image Support

    #region Editing

    /// <summary>
    /// Inserts an image in its own paragraph, replacing the content of the range.
    /// </summary>
    /// <param name="data">The raw image bytes.</param>
    /// <param name="mimeType">MIME type (e.g., "image/png", "image/jpeg"). Must not be null.</param>
    /// <param name="width">The width to display the image at. If NaN, uses the image's intrinsic width.</param>
    /// <param name="height">The height to display the image at. If NaN, uses the image's intrinsic height.</param>
    /// <param name="altText">Optional accessible description (alternative text).</param>
    /// <returns>The end of the range after the insertion.</returns>
    public TextPointer InsertImage(ReadOnlyMemory<byte> data, string mimeType,
        double width = double.NaN, double height = double.NaN, string? altText = null)
    {
        if (mimeType == null)
        {
            throw new ArgumentNullException(nameof(mimeType));
        }

        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        // The image is wrapped in a paragraph, so it always lands in its own block.
        var builder = DocumentSnapshotBuilder.Create()
            .AddParagraph()
            .AddImage(data, mimeType, width, height, altText);
        var snapshot = builder.Build();
        InsertSnapshot(snapshot);

        // Returns End, which InsertSnapshot has set to the end of the inserted content.
        return End;
    }

    /// <summary>
    /// Inserts an inline footnote reference at the anchor position after deleting the selection,
    /// and returns its <see cref="Footnote"/> from the document's <see cref="FlowDocument"/>.
    /// </summary>
    /// <param name="anchor">
    /// The reference to insert. If null, a fresh <see cref="RichFootnoteReference"/> is created.
    /// </param>
    /// <returns>
    /// The <see cref="Footnote"/> for the inserted anchor, or <see langword="null"/> if the
    /// document does not support footnotes (its root is not owned by a <see cref="FlowDocument"/>,
    /// or it is itself a band or footnote document).
    /// </returns>
    public Footnote? InsertFootnote(RichFootnoteReference? anchor = null)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }
        // A reused anchor would belong to two documents, so only a detached element is accepted.
        if (anchor != null && anchor.IsAttachedToDocument)
        {
            throw new ArgumentException("The anchor already belongs to a document; pass a fresh element.", nameof(anchor));
        }

        RefreshStalePointers();

        // These checks run after the argument checks but before any deletion. Unsupported
        // documents return null with the selection left intact.
        if (TextDocument.RootNode.Owner is not FlowDocument flowDocument)
        {
            return null;
        }
        if (TextDocument.IsBandOrFootnoteDocument)
        {
            return null;
        }

        using (TextDocument.BeginChange())
        {
            // A selection is deleted with block merging first. The range's End is collapsed onto
            // Start by DeleteText.
            var insertionOffset = IsEmpty ? Start : DeleteText(true);

            anchor ??= new RichFootnoteReference();
            var inserted = TextDocument.InsertInline(insertionOffset, anchor);
            if (inserted == null)
            {
                return null;
            }

            // Pending references are flushed before the lookup, so the new anchor has a footnote
            // to find.
            TextDocument.FlushPendingReferences();

            return flowDocument.FindFootnote(anchor);
        }
    }

    /// <summary>
    /// Inserts an inline page number field at the anchor position after deleting the selection.
    /// </summary>
    /// <param name="kind">Which number to display (current page or total pages).</param>
    /// <returns>The inserted <see cref="RichPageNumberField"/>, or <see langword="null"/> when the document is a footnote document or the insertion fails.</returns>
    public RichPageNumberField? InsertPageNumberField(PageNumberFieldKind kind)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        if (TextDocument.IsFootnoteDocument)
        {
            return null;
        }

        using (TextDocument.BeginChange())
        {
            // As with footnotes, a non-empty selection is deleted and merged first. A failed
            // insert still leaves that deletion in the change.
            var insertionOffset = IsEmpty ? Start : DeleteText(true);

            var field = new RichPageNumberField { Kind = kind };
            var inserted = TextDocument.InsertInline(insertionOffset, field);
            return inserted == null ? null : field;
        }
    }

    /// <summary>
    /// Inserts text at a position relative to the start of the range.
    /// </summary>
    /// <param name="relativeOffset">The offset relative to this range's start (0 = beginning of range, Length = end of range)</param>
    /// <param name="text">The text to insert</param>
    /// <returns>A TextPointer positioned after the inserted text</returns>
    public TextPointer InsertTextAt(int relativeOffset, string text)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        // Validate offset is within range
        if (relativeOffset < 0 || relativeOffset > Length)
        {
            throw new ArgumentOutOfRangeException(nameof(relativeOffset),
                $"Relative offset must be between 0 and {Length}");
        }

        // Convert relative offset to absolute offset
        var absoluteOffset = Start.Offset + relativeOffset;

        using (TextDocument.BeginChange())
        {
            // At the range start, insert relative to the start pointer's node and direction.
            TextPointer result;
            // At offset 0 the start pointer's node and direction choose which run receives the
            // text.
            if (relativeOffset == 0)
            {
                result = TextDocument.InsertText(absoluteOffset, Start.Node, Start.LogicalDirection, text.AsMemory());
            }
            else
            {
                result = TextDocument.InsertText(absoluteOffset, text.AsMemory());
            }

            // Update range positions to account for new text
            ShiftPositionsForInsert(absoluteOffset, text.Length);

            OnChanged();

            return result;
        }
    }

    /// <summary>
    /// Deletes the content of a text range. 
    /// </summary>
    /// <returns>
    /// The position where the content was removed.
    /// </returns>
    public TextPointer DeleteText(bool deleteEmptyParagraphs = false)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        if (IsEmpty)
            return Start;

        RefreshStalePointers();

        using (TextDocument.BeginChange())
        {
            var insertionOffset = TextDocument.DeleteRange(this, deleteEmptyParagraphs);

            // Keep End aligned with Start after deletion.
            End = Start;

            OnChanged();

            return insertionOffset;
        }
    }

    /// <summary>
    /// Deletes text at a position relative to the start of the range.
    /// </summary>
    /// <param name="relativeOffset">The starting offset relative to this range's start</param>
    /// <param name="length">Number of characters to delete</param>
    /// <returns>A TextPointer positioned at the start of the deleted text</returns>
    public TextPointer DeleteTextAt(int relativeOffset, int length)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        // Validate offsets are within range
        if (relativeOffset < 0 || relativeOffset > Length)
        {
            throw new ArgumentOutOfRangeException(nameof(relativeOffset));
        }

        // The span [relativeOffset, relativeOffset + length) must lie inside the range. A zero
        // length at Length is allowed.
        if (length < 0 || relativeOffset + length > Length)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        // Convert relative offset to absolute offset
        var absoluteOffset = Start.Offset + relativeOffset;

        using (TextDocument.BeginChange())
        {
            // Get the node AT this position before deletion
            var nodeAtPosition = TextDocument.FindRunAtOffset(absoluteOffset);

            // Delegate to TextDocument for actual deletion
            var result = TextDocument.DeleteText(absoluteOffset, length, nodeAtPosition);

            // Update range positions to account for deleted text
            ShiftPositionsForDelete(absoluteOffset, length);

            OnChanged();

            return result;
        }
    }

    /// <summary>
    /// Replaces the entire text in this range with new text.
    /// </summary>
    /// <param name="newText">The new text content</param>
    /// <returns>A TextPointer positioned at the start of the new text</returns>
    public TextPointer ReplaceText(string newText)
    {
        return ReplaceText(newText.AsMemory());
    }

    public TextPointer ReplaceText(ReadOnlyMemory<char> newText)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        // Refresh stale pointers before using them
        RefreshStalePointers();

        // Store current offset and length
        var oldStart = Start.Offset;
        var oldLength = Length;

        using (TextDocument.BeginChange())
        {
            // Delegate to TextDocument for replacement
            var result = TextDocument.ReplaceText(oldStart, oldLength, newText, Start.Node);

            // Update range positions to account for new text
            ShiftPositionsForReplace(oldStart, oldLength, newText.Length);

            OnChanged();

            return result;
        }
    }

    /// <summary>
    /// Replaces text at a position relative to the start of the range.
    /// </summary>
    /// <param name="relativeOffset">The starting offset relative to this range's start</param>
    /// <param name="length">Number of characters to replace</param>
    /// <param name="newText">The replacement text</param>
    /// <returns>A TextPointer positioned at the start of the replaced text</returns>
    public TextPointer ReplaceTextAt(int relativeOffset, int length, string newText)
    {
        if (TextDocument == null)
        {
            throw new InvalidOperationException("Range not attached to document");
        }

        RefreshStalePointers();

        // Validate offsets are within range
        if (relativeOffset < 0 || relativeOffset > Length)
        {
            throw new ArgumentOutOfRangeException(nameof(relativeOffset));
        }

        if (length < 0 || relativeOffset + length > Length)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        // Convert relative offset to absolute offset
        var absoluteOffset = Start.Offset + relativeOffset;

        using (TextDocument.BeginChange())
        {
            // Get the node AT the start position before replacement
            var nodeAtPosition = TextDocument.FindRunAtOffset(absoluteOffset);

            // Delegate to TextDocument for actual replacement
            var result = TextDocument.ReplaceText(absoluteOffset, length, newText.AsMemory(), nodeAtPosition);

            // Update range positions to account for new text
            ShiftPositionsForReplace(absoluteOffset, length, newText.Length);

            OnChanged();

            return result;
        }
    }

    /// <summary>
    /// Updates the range after text has been inserted at the given offset,
    /// unless its pointers are tracked by the document.
    /// </summary>
    internal void ShiftPositionsForInsert(int insertOffset, int insertedLength)
    {
        // When both pointers are fresh, the document already moves them on edits. Shifting them
        // here as well would count the edit twice, so this method only acts on stale pointers.
        if (ArePointersTracked())
        {
            return;
        }

        var startShifted = Start.Offset;
        var endShifted = End.Offset;

        // An insertion exactly at the start pushes the whole range right, and one exactly at the
        // end leaves the range alone. Example: range 10..20 with 3 characters inserted at 10
        // becomes 13..23. Inserted at 20, it stays 10..20.
        if (insertOffset <= startShifted)
        {
            // Insertion before range start: shift both pointers right
            startShifted += insertedLength;
            endShifted += insertedLength;
        }
        else if (insertOffset < endShifted)
        {
            // Insertion inside the range: shift only end pointer right
            endShifted += insertedLength;
        }

        Start.ForceOffsetUnsafe(startShifted);
        End.ForceOffsetUnsafe(endShifted);
    }

    /// <summary>
    /// Updates the range after text has been deleted at the given offset,
    /// unless its pointers are tracked by the document.
    /// </summary>
    internal void ShiftPositionsForDelete(int deleteOffset, int deletedLength)
    {
        if (ArePointersTracked())
        {
            return;
        }

        var deleteEnd = deleteOffset + deletedLength;
        var startCurrent = Start.Offset;
        var endCurrent = End.Offset;

        if (deleteEnd <= startCurrent)
        {
            // Deletion before range start: shift both pointers left
            startCurrent -= deletedLength;
            endCurrent -= deletedLength;
        }
        else if (deleteOffset < startCurrent)
        {
            // Deletion overlaps range start
            if (deleteEnd >= endCurrent)
            {
                // Deletion covers whole range: collapse to start
                startCurrent = deleteOffset;
                endCurrent = deleteOffset;
            }
            else
            {
                // Deletion covers range start: move start, shrink end
                startCurrent = deleteOffset;
                endCurrent -= deletedLength;
            }
        }
        else if (deleteOffset < endCurrent)
        {
            // Deletion within range
            if (deleteEnd >= endCurrent)
            {
                // Deletion covers range end: shrink end
                endCurrent = deleteOffset;
            }
            else
            {
                // Deletion entirely within range: shrink end
                endCurrent -= deletedLength;
            }
        }

        // Clamping keeps offsets non-negative even if the arithmetic above runs past the document
        // start.
        Start.ForceOffsetUnsafe(Math.Max(0, startCurrent));
        End.ForceOffsetUnsafe(Math.Max(0, endCurrent));
    }

    /// <summary>
    /// Updates the range after text has been replaced at the given offset,
    /// unless its pointers are tracked by the document.
    /// </summary>
    internal void ShiftPositionsForReplace(int replaceOffset, int oldLength, int newLength)
    {
        if (ArePointersTracked())
        {
            return;
        }

        // Example: range 10..20 with 3 characters at 12 replaced by 5 gives delta +2. The
        // replacement lies inside the range, so the range becomes 10..22.
        var replaceEnd = replaceOffset + oldLength;
        var delta = newLength - oldLength;
        var startShifted = Start.Offset;
        var endShifted = End.Offset;
        if (delta == 0) return;

        if (replaceEnd <= startShifted)
        {
            // Replacement before range start: shift both pointers by delta
            startShifted += delta;
            endShifted += delta;
        }
        else if (replaceOffset < startShifted)
        {
            // Replacement overlaps range start
            if (replaceEnd >= endShifted)
            {
                // Replacement covers whole range: collapse to after new text
                startShifted = replaceOffset + newLength;
                endShifted = replaceOffset + newLength;
            }
            else
            {
                // Replacement covers range start: move start, adjust end by delta
                startShifted = replaceOffset + newLength;
                endShifted += delta;
            }
        }
        else if (replaceOffset < endShifted)
        {
            // Replacement within range
            if (replaceEnd >= endShifted)
            {
                // Replacement covers range end: move end
                endShifted = replaceOffset + newLength;
            }
            else
            {
                // Replacement entirely within range: adjust end by delta
                endShifted += delta;
            }
        }

        Start.ForceOffsetUnsafe(Math.Max(0, startShifted));
        End.ForceOffsetUnsafe(Math.Max(0, endShifted));
    }

    /// <summary>
    /// A detached range reports untracked, so the Shift methods adjust its offsets by hand.
    /// </summary>
    private bool ArePointersTracked()
    {
        if (TextDocument == null)
        {
            return false;
        }

        return !Start.IsStale && !End.IsStale;
    }

    #endregion Editing
}
