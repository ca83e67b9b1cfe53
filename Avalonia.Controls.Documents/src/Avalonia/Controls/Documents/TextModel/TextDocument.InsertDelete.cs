/*
 * Implements the text-editing half of the document: inserting plain text or captured snapshots,
 * deleting ranges, and replacing text. Each edit follows the same order: validate, raise Changing,
 * mutate TextBuffer, adjust node lengths or restructure the tree, call OnChanged, then record an
 * undo unit. Public entry points open a change batch with BeginChange. EndChange closes only the
 * outermost batch, where it flushes pending undo units, raises one Changed event with every
 * TextChangeEventArgs collected in changeBatch, and then delivers the deferred node-content
 * notifications. Deletions that cover a whole block capture its inherited formatting first and
 * reapply it if the block survives empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Data;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Storage and management for rich formatted text.
/// </summary>
public sealed partial class TextDocument
{
    #region 属性 / Properties

    /// <summary>
    /// True only while a concrete undo manager reports a non-default CurrentOrigin.
    /// CaptureBlockFormatting uses this to skip formatting capture during such replays.
    /// </summary>
    private bool IsUndoSuspended
    {
        get
        {
            var manager = ConcreteUndoManager;
            return manager != null && manager.CurrentOrigin != default;
        }
    }

    /// <summary>
    /// Builds a zero-length TableCell node. A pending BlockSnapshotNode with no children is
    /// attached only when the formatting differs from Default, so default cells carry no snapshot.
    /// </summary>
    private static TextNode CreateEmptyTableCellNode(Formatting.BlockFormatting bf)
    {
        var lineNode = new TextNode(TextDocumentNodeKind.TableCell, new TextSpan(0, 0));
        if (bf != Formatting.BlockFormatting.Default)
            lineNode.SetPendingSnapshot(new BlockSnapshotNode(TextDocumentNodeKind.TableCell, 0, 0, bf, SnapshotNode.EmptyChildren, default(Formatting.TextElementFormatting)), null);
        return lineNode;
    }

    /// <summary>
    /// A pending snapshot takes precedence over the materialized cell. Otherwise only properties
    /// explicitly set on the TableCell are copied, and every unset one becomes null. With no
    /// snapshot and no TableCell owner, the result is BlockFormatting.Default.
    /// </summary>
    private static Formatting.BlockFormatting ReadTableCellFormatting(TextNode child)
    {
        if (child.GetPendingSnapshot() is BlockSnapshotNode bsn)
            return bsn.BlockFormatting;

        if (child.Owner is TableCell tc)
        {
            Formatting.BlockFormatting bf = default;
            bf.TextAlignment = tc.IsSet(TableCell.TextAlignmentProperty) ? tc.TextAlignment : null;
            // A NaN line height counts as unset even when it was set explicitly, so it maps to
            // null just like an unset value.
            bf.LineHeight = tc.IsSet(TableCell.LineHeightProperty) && !double.IsNaN(tc.LineHeight) ? tc.LineHeight : null;
            bf.Padding = tc.IsSet(TableCell.PaddingProperty) ? tc.Padding : null;
            bf.FlowDirection = tc.IsSet(TableCell.FlowDirectionProperty) ? tc.FlowDirection : null;
            bf.BorderThickness = tc.IsSet(TableCell.BorderThicknessProperty) ? tc.BorderThickness : null;
            bf.BorderBrushArgb = tc.IsSet(TableCell.BorderBrushProperty) ? GetBrushArgb(tc.BorderBrush) : null;
            return bf;
        }

        return Formatting.BlockFormatting.Default;
    }

    /// <summary>
    /// Only solid-color brushes produce a packed ARGB value. Gradients, other brush types and a
    /// null brush all give null.
    /// </summary>
    private static uint? GetBrushArgb(Avalonia.Media.IBrush? brush) =>
        brush is not Avalonia.Media.ISolidColorBrush scb ? null : scb.Color.ToUInt32();
    #endregion

    #region 方法 / Methods

    #region 插入文本 / Insert Text

    /// <summary>
    /// Pointer-based entry point. It checks that the pointer belongs to this document and opens a
    /// change batch. The pointer's own node and direction are passed through, so insertion starts
    /// from the pointer's node instead of being looked up again by offset.
    /// </summary>
    internal TextPointer InsertText(TextPointer position, ReadOnlyMemory<char> text)
    {
        EnsureNotLoadingIncrementally();

        if (position is null)
            throw new ArgumentNullException(nameof(position));
        if (!ReferenceEquals(position.TextDocument, this))
            throw new ArgumentException("Position must belong to this document", nameof(position));

        // The batch is disposed after the returned pointer is created. This makes the Changed
        // event fire once, at the end of the call.
        using var update = BeginChange();
        return InsertText(position.Offset, position.Node, position.LogicalDirection, text);
    }

    internal TextPointer InsertText(TextPointer position, string text) =>
        InsertText(position, text.AsMemory());

    /// <summary>
    /// Inserts <paramref name="text"/> at offset.
    /// </summary>
    internal TextPointer InsertText(int offset, ReadOnlyMemory<char> text)
    {
        // Opens no change batch of its own. The caller decides the batch scope, and the lookup
        // assumes forward direction.
        var node = FindNodeAtOffset(offset);
        return InsertText(offset, node, LogicalDirection.Forward, text);
    }

    /// <summary>
    /// Core insertion. Empty text returns a pointer immediately, with no Changing or Changed events
    /// and no undo entry. The logicalDirection argument affects only the undo unit; the returned
    /// pointer always faces forward from the insertion start.
    /// </summary>
    internal TextPointer InsertText(int offset, TextNode startNode, LogicalDirection logicalDirection, ReadOnlyMemory<char> text)
    {
        if (text.IsEmpty)
            return CreatePointerInNode(offset, LogicalDirection.Forward, startNode);

        ValidateOffset(offset);
        // An empty block container first gets a Paragraph, and the target is then resolved to a
        // Run. This keeps text from landing directly in a container or an atomic inline.
        startNode = PrepareInsertionNode(startNode, offset);

        var textLength = text.Length;
        var changeType = DocumentChangeKind.Insert;

        // Changing is raised before anything is mutated, so handlers still see the old text and
        // tree.
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, 0, textLength, changeType));

        // The inserted memory is kept only when an undo manager exists, so without one nothing is
        // retained for undo.
        ReadOnlyMemory<char> recordingText = default;
        if (UndoManager != null)
            recordingText = text;

        startNode = EnsureRunNode(startNode, offset);

        // The buffer is updated before the node lengths. UpdateAncestorLengths adds textLength to
        // the run and its ancestors, so tree offsets match the new buffer length.
        TextBuffer.Insert(offset, text);
        var currentNode = startNode;
        UpdateAncestorLengths(currentNode, offset, textLength);

        var args = new DocumentChange(offset, 0, textLength, currentNode, changeType, ModificationStamp);
        OnChanged(args);

        // A frozen document raises change events but records no undo unit.
        if (!IsFrozen && UndoManager != null && recordingText.Length > 0)
            UndoManager.Record(new TextInsertUndoUnit(this, offset, recordingText, currentNode, logicalDirection));

        return CreatePointerInNode(offset, LogicalDirection.Forward, currentNode);
    }

    /// <summary>
    /// Appends at the end of the node by using its full span length as the local offset. A null
    /// node passes 0 here and is then rejected by the overload's null check.
    /// </summary>
    internal TextPointer InsertTextAtNode(TextNode? node, ReadOnlyMemory<char> text) =>
        InsertTextAtNode(node, node != null ? node.Span.Length : 0, text);

    /// <summary>
    /// Inserts a captured snapshot at the start of a leaf node, not at its end. An empty snapshot
    /// returns the node's start pointer without raising any events.
    /// </summary>
    internal TextPointer InsertSnapshotAtNode(TextNode? node, CapturedText snapshot)
    {
        ArgumentNullException.ThrowIfNull(node);
        if (!node.HasNoChildren)
            throw new InvalidOperationException("InsertSnapshotAtNode requires a leaf node.");

        if (snapshot.Length == 0)
            return CreateStartPointer(node);

        int offset = node.AbsoluteOffset;
        ValidateOffset(offset);
        using var update = BeginChange();

        int textLength = snapshot.Length;
        DocumentChangeKind changeType = DocumentChangeKind.Insert;
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, 0, textLength, changeType));

        // The buffer receives a clone of the snapshot. The undo unit keeps the snapshot's own
        // memory, so the two do not share the stored copy.
        TextBuffer.Insert(offset, snapshot.Clone().GetMemory());
        UpdateAncestorLengths(node, offset, textLength);

        DocumentChange args = new(offset, 0, textLength, node, changeType, ModificationStamp);
        OnChanged(args);

        // No length check is needed here because an empty snapshot has already returned.
        if (!IsFrozen && UndoManager != null)
            UndoManager.Record(new TextInsertUndoUnit(this, offset, snapshot.GetMemory(), node, LogicalDirection.Forward));

        return CreatePointerInNode(offset, LogicalDirection.Forward, node);
    }

    /// <summary>
    /// localOffset may equal the span length, which means inserting at the node's end. For example,
    /// a leaf at absolute offset 10 with length 5 accepts localOffset 0 to 5, giving document
    /// offsets 10 to 15. Unlike InsertText, no Run is created: the text goes straight into this
    /// leaf.
    /// </summary>
    internal TextPointer InsertTextAtNode(TextNode? node, int localOffset, ReadOnlyMemory<char> text)
    {
        ArgumentNullException.ThrowIfNull(node);
        if (localOffset < 0 || localOffset > node.Span.Length)
            throw new ArgumentOutOfRangeException(nameof(localOffset));
        if (!node.HasNoChildren)
            throw new InvalidOperationException("InsertTextAtNode requires a leaf node.");

        if (text.IsEmpty)
            return CreatePointerInNode(node.AbsoluteOffset + localOffset, LogicalDirection.Forward, node);

        int offset = node.AbsoluteOffset + localOffset;
        ValidateOffset(offset);
        using var update = BeginChange();

        int textLength = text.Length;
        DocumentChangeKind changeType = DocumentChangeKind.Insert;
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, 0, textLength, changeType));

        ReadOnlyMemory<char> recordingText = default;
        if (UndoManager != null)
            recordingText = text;

        TextBuffer.Insert(offset, text);
        UpdateAncestorLengths(node, offset, textLength);

        DocumentChange args = new(offset, 0, textLength, node, changeType, ModificationStamp);
        OnChanged(args);

        if (!IsFrozen && UndoManager != null && recordingText.Length > 0)
            UndoManager.Record(new TextInsertUndoUnit(this, offset, recordingText, node, LogicalDirection.Forward));

        return CreatePointerInNode(offset, LogicalDirection.Forward, node);
    }
    #endregion 插入文本 / Insert Text

    #region 插入 SnapshotNodes / Insert SnapshotNodes

    /// <summary>
    /// Inserts SnapshotNodes at offset.
    /// </summary>
    /// <param name="offset">Position where to start pasting.</param>
    /// <param name="snapshot">Container that contains SnapshotNodes to insert.</param>
    /// <param name="parentNode">Start node for tree nodes traversal.</param>
    /// <returns>Pointer to the insertion position.</returns>
    internal TextPointer InsertSnapshotNodes(int offset, CapturedText snapshot, TextNode? parentNode = null)
    {
        // Inserts captured text without recording any undo unit. Callers that need undo must
        // record it themselves.
        if (snapshot.Length == 0)
            return CreatePointer(offset, LogicalDirection.Forward);

        ValidateOffset(offset);
        using var update = BeginChange();

        int textLength = snapshot.Length;
        DocumentChangeKind changeType = DocumentChangeKind.Insert;
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, 0, textLength, changeType));

        // When an attached parentNode is supplied, the target node is resolved within that
        // subtree. Otherwise it is looked up from the whole document by offset.
        TextNode currentNode = parentNode != null && parentNode.IsAttachedToDocument
            ? ResolveNodeInScope(offset, parentNode, true)
            : FindNodeAtOffset(offset);
        TextBuffer.Insert(offset, snapshot.Clone().GetMemory());
        UpdateAncestorLengths(currentNode, offset, textLength);

        DocumentChange args = new(offset, 0, textLength, currentNode, changeType, ModificationStamp);
        OnChanged(args);

        return CreatePointerInNode(offset, LogicalDirection.Forward, currentNode);
    }
    #endregion 插入 SnapshotNodes / Insert SnapshotNodes

    #region 删除文本 / Delete Text

    /// <summary>
    /// Removes characters starting at offset.
    /// </summary>
    internal TextPointer DeleteText(int offset, int length)
    {
        EnsureNotLoadingIncrementally();

        // The start node is looked up inside the batch, before any mutation, so it reflects the
        // tree as it was before the deletion.
        using var update = BeginChange();
        var startNode = GetNodeAt(offset);
        return DeleteText(offset, length, startNode);
    }

    /// <summary>
    /// Gets the tree node at the specified offset, or <c>null</c> if the offset is out of range.
    /// </summary>
    internal TextNode? GetNodeAt(int offset)
    {
        // Accepts the end position as valid. For example, with Length 10, offset 10 returns a
        // node, while 11 or -1 returns null.
        if (offset < 0 || offset > Length)
            return null;
        return GetNodeAtOffsetOrRoot(offset);
    }

    /// <summary>
    /// Chooses between two deletion paths. The text-only path removes characters and records a
    /// TextDeleteUndoUnit. DeleteStructure is used when the range fully covers a structural or
    /// block node, or a whole block whose formatting was captured. In a frozen document,
    /// coveringNode stays null and the text path is always taken.
    /// </summary>
    internal TextPointer DeleteText(int offset, int length, TextNode? startNode = null)
    {
        if (length <= 0)
            return CreatePointer(offset, LogicalDirection.Forward);

        ValidateRange(offset, length);
        // The formatting must be captured before the block's content is removed. Afterwards there
        // would be no inline left to read it from.
        var formattingSnapshot = CaptureBlockFormatting(offset, length, startNode);

        var endOffset = offset + length;
        TextNode? coveringNode = null;
        if (!IsFrozen)
        {
            coveringNode = FindCoveringNode(offset, endOffset);
            // The covering node counts as structural only when it lies entirely inside the range.
            // A covering node that merely spans the range falls through to the recursive check of
            // its descendants.
            bool isStructural = coveringNode.AbsoluteOffset >= offset &&
                                coveringNode.AbsoluteOffset + coveringNode.Span.Length <= endOffset &&
                                IsStructuralNode(coveringNode);
            if (!isStructural)
                isStructural = ContainsStructuralNode(coveringNode, offset, endOffset);

            if (isStructural)
            {
                var scopeNode = FindFullyContainedNode(coveringNode, offset, endOffset);
                return DeleteStructure(scopeNode, offset, length, coveringNode, formattingSnapshot);
            }

            // A deletion that covers a whole block but contains no structural node still goes
            // through DeleteStructure, scoped to that block. This lets the captured formatting be
            // restored with undo recorded.
            if (formattingSnapshot != null)
                return DeleteStructure(formattingSnapshot.Node, offset, length, coveringNode, formattingSnapshot);
        }

        return DeleteTextCore(offset, length, coveringNode, startNode, formattingSnapshot);
    }

    /// <summary>
    /// Depth-first search for a child that is fully inside [startOffset, endOffset) and is a block
    /// or structural node. It descends only into children that overlap the range. For example, with
    /// range 5..12, a child spanning 4..9 is not fully inside but overlaps, so its own children are
    /// searched.
    /// </summary>
    private bool ContainsStructuralNode(TextNode node, int startOffset, int endOffset)
    {
        var children = node.Children;
        for (int i = 0; i < children.Count; i++)
        {
            var child = children[i];
            int childStart = child.AbsoluteOffset;
            int childEnd = childStart + child.Span.Length;
            if (childStart >= startOffset && childEnd <= endOffset &&
                (RichTextRules.IsBlockKind(child.Kind) || IsStructuralNode(child)))
                return true;

            if (childEnd > startOffset && childStart < endOffset && ContainsStructuralNode(child, startOffset, endOffset))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Treats these as structural: inline branch kinds, page-number and footnote fields, and plain
    /// inlines that carry local formatting. Deleting any of these requires tree restructuring, not
    /// just shortening a run.
    /// </summary>
    private bool IsStructuralNode(TextNode node)
    {
        var kind = node.Kind;
        if (RichTextRules.IsInlineBranchKind(kind))
            return true;

        if (kind == TextDocumentNodeKind.PageNumberField ||
            kind == TextDocumentNodeKind.FootnoteReference ||
            kind == TextDocumentNodeKind.FootnoteCitation)
            return true;

        return RichTextRules.IsPlainInlineKind(kind) && HasLocalFormatting(node);
    }

    /// <summary>
    /// Returns false for a node with no materialized owner. Otherwise it returns true as soon as
    /// any non-direct property from PropertyValueStore.Keys is explicitly set on the owner.
    /// </summary>
    private static bool HasLocalFormatting(TextNode node)
    {
        var owner = node.Owner;
        if (owner == null)
            return false;

        foreach (var property in PropertyValueStore.Keys)
        {
            if (!property.IsDirect && owner.IsSet(property))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The footnote-ID scope and the node-change scope wrap the whole mutation and are disposed in
    /// reverse order. The buffer is cut before DeleteRangeCore rewrites the tree. This path records
    /// no TextDeleteUndoUnit of its own.
    /// </summary>
    private TextPointer DeleteStructure(TextNode scopeNode, int offset, int length, TextNode? coveringNode, PropertyChangeSnapshot? formattingSnapshot = null)
    {
        using (EnumerateFootnoteIdsInRange(offset, length))
        using (BeginNodeChange(scopeNode))
        {
            Changing?.Invoke(this, new DocumentChangingEventArgs(offset, length, 0, DocumentChangeKind.Delete));
            TextBuffer.Remove(offset, length);
            var changedNode = DeleteRangeCore(offset, length, out var mergedNode, coveringNode);
            OnChanged(new DocumentChange(offset, length, 0, changedNode, DocumentChangeKind.Delete, ModificationStamp));
            // Undo is recorded for the restored formatting only when the deletion was scoped to
            // the captured block itself.
            RestoreBlockFormatting(formattingSnapshot, ReferenceEquals(scopeNode, formattingSnapshot?.Node));
            return CreatePointerAfterDelete(offset, mergedNode);
        }
    }

    private TextPointer DeleteTextCore(int offset, int length, TextNode? coveringNode, TextNode? startNode = null, PropertyChangeSnapshot? formattingSnapshot = null)
    {
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, length, 0, DocumentChangeKind.Delete));

        // The removed characters must be copied before TextBuffer.Remove, because the buffer no
        // longer holds them afterwards. They are copied only when an undo manager exists.
        CapturedText deletedText = default;
        if (UndoManager != null)
            deletedText = TextBuffer.GetSegment(offset, length);

        TextBuffer.Remove(offset, length);
        var changedNode = DeleteRangeCore(offset, length, out var mergedNode, coveringNode);
        OnChanged(new DocumentChange(offset, length, 0, changedNode, DocumentChangeKind.Delete, ModificationStamp));

        if (!IsFrozen && UndoManager != null && deletedText.Length > 0)
            UndoManager.Record(new TextDeleteUndoUnit(this, offset, deletedText, startNode));

        // The text path restores captured formatting without recording a separate undo unit for
        // it.
        RestoreBlockFormatting(formattingSnapshot, false);
        return CreatePointerAfterDelete(offset, mergedNode);
    }

    /// <summary>
    /// The pointer faces forward only into a block that the deletion left empty and that is not a
    /// block container, such as a cleared paragraph. Every other case faces backward. The node is
    /// used only if it is the root or still has a parent; otherwise the pointer is resolved by
    /// offset alone.
    /// </summary>
    private TextPointer CreatePointerAfterDelete(int offset, TextNode? node)
    {
        var direction = node == null ||
                        node.Span.Length != 0 ||
                        !RichTextRules.IsBlockKind(node.Kind) ||
                        RichTextRules.IsBlockContainerKind(node.Kind)
            ? LogicalDirection.Backward
            : LogicalDirection.Forward;

        if (node != null && (ReferenceEquals(node, RootNode) || node.Parent != null))
            return CreatePointerInNode(offset, direction, node);

        return CreatePointer(offset, direction);
    }
    #endregion 删除文本 / Delete Text

    #region 插入并删除文本 / Insert and Delete Text

    /// <summary>
    /// Replaces text at offset.
    /// </summary>
    internal TextPointer ReplaceText(int offset, int length, ReadOnlyMemory<char> text)
    {
        // Same batch and start-node lookup as DeleteText, so a replace raises a single Changed
        // event.
        EnsureNotLoadingIncrementally();

        using var update = BeginChange();
        var startNode = GetNodeAt(offset);
        return ReplaceText(offset, length, text, startNode);
    }

    /// <summary>
    /// Replaces text at offset.
    /// </summary>
    internal TextPointer ReplaceText(int offset, int length, string text) => ReplaceText(offset, length, text.AsMemory());

    /// <summary>
    /// Classifies the edit from its two halves. For example, length 2 with "ab" is Replace, length
    /// 2 with empty text is Delete, and length 0 with "ab" is Insert. Length 0 with empty text
    /// returns early, which is why the switch has no (false, true) case.
    /// </summary>
    internal TextPointer ReplaceText(int offset, int length, ReadOnlyMemory<char> text, TextNode? startNode = null)
    {
        if (length <= 0 && text.IsEmpty)
            return CreatePointer(offset, LogicalDirection.Forward);

        ValidateRange(offset, length);

        int textLength = text.Length;
        DocumentChangeKind changeType = length > 0
            ? (textLength > 0 ? DocumentChangeKind.Replace : DocumentChangeKind.Delete)
            : DocumentChangeKind.Insert;
        Changing?.Invoke(this, new DocumentChangingEventArgs(offset, length, textLength, changeType));

        // Both the removed segment and the new text are captured before the buffer changes, and
        // only when an undo manager exists.
        CapturedText deletedChunks = default;
        ReadOnlyMemory<char> recordingText = default;
        if (UndoManager != null)
        {
            if (length > 0)
                deletedChunks = TextBuffer.GetSegment(offset, length);
            if (!text.IsEmpty)
                recordingText = text;
        }

        TextNode? currentNode = null;
        TextNode? deleteMergedNode = null;

        switch ((length > 0, text.IsEmpty))
        {
            // The buffer is replaced in one call. The tree is then shrunk by the deleted length
            // and grown by the inserted length at the resolved node. Unlike InsertText, no
            // Paragraph or Run is created here.
            case (true, false):
                TextBuffer.Replace(offset, length, text);
                currentNode = DeleteRangeCore(offset, length, out deleteMergedNode, null);
                textLength = text.Length;
                var replacementNode = ResolveInsertionNode(offset, startNode);
                UpdateAncestorLengths(replacementNode, offset, textLength);
                break;
            case (true, true):
                TextBuffer.Remove(offset, length);
                currentNode = DeleteRangeCore(offset, length, out deleteMergedNode, null);
                break;
            case (false, false):
                TextBuffer.Insert(offset, text);
                textLength = text.Length;
                var insertionNode = ResolveInsertionNode(offset, startNode);
                UpdateAncestorLengths(insertionNode, offset, textLength);
                break;
        }

        // Only the pure-insert case leaves currentNode null. In that case the change is attributed
        // to a non-empty node found from the offset.
        currentNode ??= GetNonEmptyNodeFrom(offset, startNode);
        DocumentChange args = new(offset, length, textLength, currentNode, changeType, ModificationStamp);
        OnChanged(args);

        // Exactly one undo unit is recorded, and its type matches changeType. IsFrozen is not
        // consulted on this path.
        if (UndoManager != null && changeType == DocumentChangeKind.Replace && deletedChunks.Length > 0 && recordingText.Length > 0)
            UndoManager.Record(new TextReplaceUndoUnit(this, offset, deletedChunks, recordingText, startNode));
        else if (UndoManager != null && changeType == DocumentChangeKind.Insert && recordingText.Length > 0)
            UndoManager.Record(new TextInsertUndoUnit(this, offset, recordingText, startNode, LogicalDirection.Forward));
        else if (UndoManager != null && changeType == DocumentChangeKind.Delete && deletedChunks.Length > 0)
            UndoManager.Record(new TextDeleteUndoUnit(this, offset, deletedChunks, startNode));

        // If the deletion merged nodes, the pointer follows the after-delete direction rules.
        // Otherwise it faces forward at the offset.
        if (deleteMergedNode != null)
            return CreatePointerAfterDelete(offset, deleteMergedNode);
        if (currentNode == null)
            return CreatePointer(offset, LogicalDirection.Forward);
        return CreatePointerInNode(offset, LogicalDirection.Forward, currentNode);
    }
    #endregion 插入并删除文本 / Insert and Delete Text

    #region 插入与删除的辅助方法 / Helper Methods for Insertion and Deletion

    /// <summary>
    /// Prefers a scoped lookup under the supplied node while that node is still attached. Otherwise
    /// it falls back to the node at the offset, or the root.
    /// </summary>
    private TextNode ResolveInsertionNode(int offset, TextNode? node)
    {
        if (node != null && node.IsAttachedToDocument)
            return ResolveNodeInScope(offset, node, true);

        return GetNodeAtOffsetOrRoot(offset);
    }

    private static bool IsLeafLikeKind(TextDocumentNodeKind kind) =>
        (kind.Flags & NodeKindFlags.Leaf) != 0 ||
        kind == TextDocumentNodeKind.InlineUIContainer ||
        kind == TextDocumentNodeKind.BlockUIContainer;

    /// <summary>
    /// Returns a node that can take text directly. Atomic inlines get a new empty Run beside them,
    /// when they have a parent. Leaf-like nodes and nodes with children are returned unchanged. Any
    /// other empty node gets a zero-length Run appended as its child.
    /// </summary>
    internal static TextNode EnsureRunNode(TextNode node, int offset)
    {
        if (IsAtomicInlineKind(node.Kind))
        {
            var siblingRun = InsertRunBeside(node, offset);
            if (siblingRun != null)
                return siblingRun;
        }

        if (IsLeafLikeKind(node.Kind) || node.Children.Count > 0)
            return node;

        var run = TextNodeFactory.CreateNode(TextDocumentNodeKind.Run, 0, 0);
        node.AppendChild(run);
        return run;
    }

    private static bool IsAtomicInlineKind(TextDocumentNodeKind kind) =>
        kind == TextDocumentNodeKind.LineBreak ||
        kind == TextDocumentNodeKind.PageNumberField ||
        kind == TextDocumentNodeKind.FootnoteReference ||
        kind == TextDocumentNodeKind.FootnoteCitation;

    /// <summary>
    /// The new Run goes before the node unless offset is at or past the node's end. For example, a
    /// LineBreak at 8 with length 1 ends at 9: offset 9 puts the run after it, and offset 8 puts it
    /// before. A node without a parent yields null.
    /// </summary>
    private static TextNode? InsertRunBeside(TextNode node, int offset)
    {
        var parent = node.Parent;
        if (parent == null)
            return null;

        int endOffset = node.AbsoluteOffset + node.Span.Length;
        int index = node.GetIndexInParent();
        if (offset >= endOffset)
            index++;

        var run = TextNodeFactory.CreateNode(TextDocumentNodeKind.Run, 0, 0);
        parent.InsertChild(index, run);
        return run;
    }

    private static TextNode PrepareInsertionNode(TextNode node, int offset)
    {
        if (RichTextRules.IsBlockContainerKind(node.Kind) && node.Children.Count == 0)
        {
            var paragraph = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
            node.AppendChild(paragraph);
            node = paragraph;
        }

        return EnsureRunNode(node, offset);
    }

    /// <summary>
    /// Captures formatting only when the deletion starts exactly at a block's start and reaches at
    /// least its end. For example, for a block at 20 with length 6, (20, 6) and (20, 10) are
    /// captured, while (20, 5) and (21, 5) are not.
    /// </summary>
    private PropertyChangeSnapshot? CaptureBlockFormatting(int offset, int length, TextNode? startNode)
    {
        if (length <= 0)
            return null;
        if (IsUndoSuspended)
            return null;

        // startNode is used only if it is attached and its span contains the offset. Otherwise the
        // lookup starts from the node at the offset.
        TextNode? block = startNode != null && startNode.IsAttachedToDocument &&
                          offset >= startNode.AbsoluteOffset && offset <= startNode.AbsoluteEndOffset
            ? startNode
            : GetNodeAtOffsetOrRoot(offset);

        // Climbs to the nearest block that is not a block container, such as a paragraph inside a
        // list item.
        while (block != null && (!RichTextRules.IsBlockKind(block.Kind) || RichTextRules.IsBlockContainerKind(block.Kind)))
            block = block.Parent;

        // Root-level nodes without a parent, and blocks that are already empty, yield no snapshot.
        if (block?.Parent == null || block.Span.Length == 0)
            return null;

        int blockStart = block.AbsoluteOffset;
        if (offset != blockStart || offset + length < blockStart + block.Span.Length)
            return null;

        return CaptureInheritedProperties(block);
    }

    /// <summary>
    /// Splits the inheritable, non-direct properties into two lists. The block list holds
    /// properties the Block itself supports, taking the first explicit value found walking up from
    /// the edge inline to the block. The run list holds Run-only properties whose effective value
    /// on the edge inline differs from a fresh RichRun's default.
    /// </summary>
    private static PropertyChangeSnapshot CaptureInheritedProperties(TextNode node)
    {
        List<(AvaloniaProperty Property, object? Value)>? blockValues = null;
        List<(AvaloniaProperty Property, object? Value)>? runValues = null;

        if (node.Materialize() is Block block)
        {
            // The edge node is the first inline, or failing that the first leaf, or failing that
            // the block itself.
            var edgeNode = FindEdgeInlineOrNull(node, false) ?? FindEdgeLeaf(node, false) ?? node;
            RichRun? defaultRun = null;

            foreach (var property in PropertyValueStore.Keys)
            {
                if (!property.Inherits || property.IsDirect)
                    continue;

                if (AvaloniaPropertyRegistry.Instance.IsRegistered(block, property))
                {
                    for (var current = edgeNode; current != null; current = current.Parent)
                    {
                        var element = current.Materialize();
                        if (element != null && element.IsSet(property))
                        {
                            (blockValues ??= new()).Add((property, element.GetValue(property)));
                            break;
                        }

                        // The walk stops at the block, so values set on its ancestors are never
                        // captured as local block values.
                        if (ReferenceEquals(current, node))
                            break;
                    }
                }
                else
                {
                    var edgeElement = edgeNode.Materialize();
                    if (edgeElement == null)
                        continue;

                    defaultRun ??= new RichRun(string.Empty);
                    if (AvaloniaPropertyRegistry.Instance.IsRegistered(defaultRun, property) &&
                        AvaloniaPropertyRegistry.Instance.IsRegistered(edgeElement, property))
                    {
                        var value = edgeElement.GetValue(property);
                        if (!Equals(value, defaultRun.GetValue(property)))
                            (runValues ??= new()).Add((property, value));
                    }
                }
            }
        }

        return new PropertyChangeSnapshot(node, blockValues, runValues);
    }

    /// <summary>
    /// Reapplies formatting only when the captured block still exists, is attached, and has been
    /// emptied to zero length. If any content remains, nothing is restored.
    /// </summary>
    private void RestoreBlockFormatting(PropertyChangeSnapshot? snapshot, bool recordUndo)
    {
        if (snapshot == null || snapshot.PrimaryValues == null && snapshot.SecondaryValues == null)
            return;

        var node = snapshot.Node;
        if (node.Span.Length != 0 || !node.IsAttachedToDocument)
            return;

        ApplyCapturedProperties(snapshot, node, recordUndo);
    }

    private void ApplyCapturedProperties(PropertyChangeSnapshot snapshot, TextNode node, bool recordUndo)
    {
        if (node.Materialize() is not Block block)
            return;

        if (snapshot.PrimaryValues != null)
        {
            // Undo units are collected only when requested and an undo manager exists. The old
            // value is UnsetValue when the property had not been set locally, so undoing clears
            // it.
            var undoUnits = recordUndo && UndoManager != null ? new List<PropertyChangeUndoUnit>() : null;
            var scope = BeginCommittingScope();
            try
            {
                foreach (var (property, value) in snapshot.PrimaryValues)
                {
                    var oldValue = block.IsSet(property) ? block.GetValue(property) : AvaloniaProperty.UnsetValue;
                    undoUnits?.Add(new PropertyChangeUndoUnit(block, property, oldValue, value));
                    block.SetValue(property, value, BindingPriority.LocalValue);
                }
            }
            finally
            {
                // The committing scope is disposed in finally, so it ends even if SetValue throws.
                scope.Dispose();
            }

            if (undoUnits != null && undoUnits.Count > 0)
            {
                // A single change is recorded on its own. Several are grouped into one composite
                // unit.
                IUndoUnit unit = undoUnits.Count == 1 ? undoUnits[0] : new PropertyChangesUndoUnit(undoUnits);
                UndoManager!.Record(unit);
            }
        }

        // The Run-level values are kept on a new empty RichRun added to the paragraph, so the
        // emptied paragraph still carries the former text formatting. This applies only when the
        // block is a Paragraph.
        if (snapshot.SecondaryValues != null && block is Paragraph paragraph)
        {
            var run = new RichRun(string.Empty);
            foreach (var (property, value) in snapshot.SecondaryValues)
                run.SetValue(property, value, BindingPriority.LocalValue);
            paragraph.Inlines.Add(run);
        }
    }
    #endregion 插入与删除的辅助方法 / Helper Methods for Insertion and Deletion

    #region 变更通知 / Change Notifications

    /// <summary>
    /// Supports nesting: each call increments batchDepth, and only the outermost call resets batch
    /// state. That outermost call also stores the undo manager's current origin and unit and opens
    /// an undo unit labelled with the selection before the change. EndChange is the matching
    /// decrement.
    /// </summary>
    public IDisposable BeginChange()
    {
        if (batchDepth == 0)
        {
            hasPendingChange = false;
            lastVersion = ModificationStamp;
            dirtyNodes?.Clear();
            changeBatch.Reset();

            var undoManager = UndoManager;
            if (undoManager != null)
            {
                var concreteManager = ConcreteUndoManager;
                if (concreteManager != null)
                {
                    changeBatch.UndoState = concreteManager.CurrentOrigin;
                    changeBatch.UndoUnit = concreteManager.CurrentUnit;
                }

                if (undoManager.IsEnabled)
                {
                    var selectionBefore = CaptureSelection(selection);
                    undoScope = undoManager.BeginUndoUnit("Document Change", selectionBefore);
                }
            }
        }

        batchDepth++;
        return new ChangeBatch(this);
    }

    /// <summary>
    /// Temporarily replaces the selection used for undo before/after snapshots. The returned scope
    /// holds the previous selection.
    /// </summary>
    public IDisposable BeginSelectionContext(TextSelection selection)
    {
        if (selection == null)
            throw new ArgumentNullException(nameof(selection));

        var previous = this.selection;
        this.selection = selection;
        return new SelectionContextScope(this, previous);
    }

    /// <summary>
    /// Returns null for a selection that is null or not attached to a document, so no snapshot is
    /// taken.
    /// </summary>
    private static SelectionSnapshot? CaptureSelection(TextSelection? selection)
    {
        if (selection?.TextDocument != null)
            return SelectionSnapshot.Capture(selection);

        return null;
    }

    internal NodeChangeScope BeginNodeChange(TextNode node) => new NodeChangeScope(this, node);

    /// <summary>
    /// Inner calls only decrement the depth. The outermost call flushes buffered property-change
    /// undo units, closes the undo scope, and raises Changed once for the whole batch.
    /// </summary>
    private void EndChange()
    {
        if (batchDepth <= 0)
            throw new InvalidOperationException("EndChange called without matching BeginChange");

        batchDepth--;
        if (batchDepth != 0)
            return;

        if (pendingChanges != null && pendingChanges.Count > 0)
        {
            // One buffered property change is recorded directly. Several are wrapped in a single
            // PropertyChangesUndoUnit.
            if (pendingChanges.Count == 1)
                UndoManager?.Record(pendingChanges[0]);
            else
                UndoManager?.Record(new PropertyChangesUndoUnit(pendingChanges));
            pendingChanges.Clear();
        }

        pendingChangeIndex?.Clear();

        if (undoScope != null)
        {
            var unit = undoScope.Unit;
            var recordedUnit = unit != null && !ReferenceEquals(unit, EmptyUndoUnit.Instance) ? unit : null;
            // The recorded undo unit becomes the batch's unit only when the batch began with
            // neither an undo origin nor a current unit.
            if (changeBatch.UndoState == default && changeBatch.UndoUnit == null && recordedUnit != null)
                changeBatch.UndoUnit = recordedUnit;

            if (recordedUnit != null)
            {
                // The selection after the change is attached only when the scope actually recorded
                // a unit.
                var selectionAfter = CaptureSelection(selection);
                if (selectionAfter.HasValue)
                    undoScope.SetSelectionAfter(selectionAfter);
            }

            undoScope.Dispose();
            undoScope = null;
        }

        // A batch counts as changed if the modification stamp moved or any notifier set
        // hasPendingChange. An empty batch raises no Changed event.
        bool changed = ModificationStamp != lastVersion || hasPendingChange;
        try
        {
            if (changed && Changed != null)
            {
                var changes = changeBatch.Changes.Count == 0
                    ? Array.Empty<TextChangeEventArgs>()
                    : changeBatch.Changes.ToArray();
                Changed.Invoke(this, new DocumentChangedEventArgs(true, changes, changeBatch.UndoState, changeBatch.UndoUnit));
            }
        }
        finally
        {
            // The deferred node-content notifications and the batch reset run even if a Changed
            // handler throws.
            FlushNodeContentChanged();
            changeBatch.Reset();
        }
    }

    /// <summary>
    /// Every edit comes through here after its tree update: caches are invalidated, the change is
    /// added to the batch, and TextChanged fires. For a deletion, a non-root node left without a
    /// parent is detached from the document.
    /// </summary>
    internal void OnChanged(DocumentChange change)
    {
        InvalidateCaches();
        hasPendingChange = true;
        RaiseTextChanged(change);

        if (change.Kind == DocumentChangeKind.Delete)
        {
            var node = change.Node;
            if (!node.Kind.IsRoot && node.Parent == null)
                DetachSubtree(node);
        }

        QueueParagraphContentChanged(change.Node);
        NotifyRunTextChanged(change.Node);
    }

    internal void NotifyChanged()
    {
        InvalidateCaches();
        hasPendingChange = true;
    }

    internal void MarkPendingChange()
    {
        hasPendingChange = true;
    }

    /// <summary>
    /// Only the first notification in a batch raises TextChanged; later calls just invalidate
    /// caches. The kind is derived from the lengths: removed 0 gives Insert, inserted 0 gives
    /// Delete, and both non-zero gives Replace.
    /// </summary>
    internal void NotifyNodeChanged(TextNode node, int removedLength, int insertedLength)
    {
        InvalidateCaches();
        if (hasPendingChange)
            return;

        hasPendingChange = true;
        var changeType = removedLength == 0
            ? DocumentChangeKind.Insert
            : insertedLength == 0 ? DocumentChangeKind.Delete : DocumentChangeKind.Replace;
        RaiseTextChanged(new DocumentChange(node.AbsoluteOffset, removedLength, insertedLength, node, changeType, ModificationStamp));
    }

    private void RaiseTextChanged(DocumentChange change)
    {
        // The inserted text is read from the already-updated document at the change offset. This
        // must run after the buffer mutation.
        var insertedText = change.InsertedLength > 0
            ? GetTextMemory(change.Offset, change.InsertedLength)
            : ReadOnlyMemory<char>.Empty;
        var args = new TextChangeEventArgs(change, insertedText);
        changeBatch.Add(args);
        TextChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Exposes TextContentChanged under a second name. Adding or removing a handler here affects
    /// the same delegate.
    /// </summary>
    internal event Action<TextNode> NodeContentChanged
    {
        add => TextContentChanged += value;
        remove => TextContentChanged -= value;
    }

    private void QueueParagraphContentChanged(TextNode node)
    {
        var paragraph = FindAncestorOfKind(node, TextDocumentNodeKind.Paragraph);
        if (paragraph != null)
            RaiseNodeContentChanged(paragraph);
    }

    /// <summary>
    /// While the document is updating, notifications are collected in a set, so each node is
    /// reported once per batch. Outside an update, they fire immediately.
    /// </summary>
    internal void RaiseNodeContentChanged(TextNode? node)
    {
        if (node == null)
            return;

        if (IsUpdating)
        {
            (dirtyNodes ??= new HashSet<TextNode>()).Add(node);
            return;
        }

        TextContentChanged?.Invoke(node);
    }

    internal void SyncAndRaiseNodeContentChanged(TextNode? node)
    {
        if (node == null)
            return;

        SyncLogicalChildren(node);
        RaiseNodeContentChanged(node);
    }

    /// <summary>
    /// dirtyNodes is detached before iterating, so nodes queued by handlers during the flush go
    /// into a new set. The cleared set is reused only if no new one was created.
    /// </summary>
    private void FlushNodeContentChanged()
    {
        var nodes = dirtyNodes;
        if (nodes == null || nodes.Count == 0)
            return;

        dirtyNodes = null;
        foreach (var node in nodes)
            TextContentChanged?.Invoke(node);

        nodes.Clear();
        dirtyNodes ??= nodes;
    }

    private static void NotifyRunTextChanged(TextNode node)
    {
        if (node.Kind == TextDocumentNodeKind.Run && node.Owner is RichRun run)
            run.RaiseTextChanged();
    }
    #endregion 变更通知 / Change Notifications

    #region 树遍历 / Tree Traversal

    /// <summary>
    /// Returns the first (or, with fromEnd, the last) leaf under node, skipping line breaks.
    /// Returns null when the subtree contains only line breaks.
    /// </summary>
    internal static TextNode? FindEdgeTextLeaf(TextNode node, bool fromEnd)
    {
        if (!node.HasChildren)
            return node.Materialize() is RichLineBreak ? null : node;

        var children = node.Children;
        if (fromEnd)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var leaf = FindEdgeTextLeaf(children[i], fromEnd);
                if (leaf != null)
                    return leaf;
            }
        }
        else
        {
            for (int i = 0; i < children.Count; i++)
            {
                var leaf = FindEdgeTextLeaf(children[i], fromEnd);
                if (leaf != null)
                    return leaf;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the next leaf after node's whole subtree in document order. It climbs to the nearest
    /// ancestor that has a next sibling, then descends through first children. Returns null at the
    /// document's end.
    /// </summary>
    internal static TextNode? FindNextLeaf(TextNode node)
    {
        for (var current = node; current != null; current = current.Parent)
        {
            var next = current.NextSibling;
            if (next != null)
            {
                while (next.Children.Count > 0)
                    next = next.Children[0];
                return next;
            }
        }

        return null;
    }
    #endregion 树遍历 / Tree Traversal
    #endregion 方法 / Methods
}
