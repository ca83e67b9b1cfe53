using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// The members of the text model that its other parts and the undo units call and that no other
/// part holds: change notifications, edit scopes, and other names for existing operations.
/// </summary>
public sealed partial class TextDocument
{
    private void EndBatchUpdate() => EndChange();

    /// <summary>
    /// Counts a change that has no text edit of its own, so listeners hear of it.
    /// </summary>
    private void MarkModified()
    {
        ModificationStamp++;
        hasPendingChange = true;
    }

    private void RecordChange(DocumentChange change) => OnChanged(change);

    /// <summary>
    /// Reconciles the footnotes with the references left in the text.
    /// </summary>
    private void TrimFootnotes() => FlushPendingReferences();

    /// <summary>
    /// Reports a change of the tree's structure: the owner document's views re-read its children.
    /// </summary>
    internal void NotifyStructureChanged()
    {
        InvalidateCaches();
        MarkPendingChange();
        OwnerFlowDocument?.NotifyChildrenChanged();
    }

    private void OnStructureChanged() => NotifyStructureChanged();

    internal void NotifyDocumentTreeChanged() => NotifyStructureChanged();

    /// <summary>
    /// Reports that the children of <paramref name="node"/> changed.
    /// </summary>
    private void OnChildrenChanged(TextNode node)
    {
        SyncAndRaiseNodeContentChanged(node);
        if (node.IsRoot)
            NotifyStructureChanged();
    }

    internal void NotifyNodeAffected(TextNode node) => RaiseNodeContentChanged(node);

    internal void RaiseContentChangedOnce(TextNode node) => RaiseNodeContentChanged(node);

    internal void OnInvalidateSafe() => NotifyChanged();

    private void MarkTableChildrenDirty(TextNode tableNode) => SyncAndRaiseNodeContentChanged(tableNode);

    /// <summary>
    /// Reports the end of a structural edit of <paramref name="node"/>, whose length went from
    /// <paramref name="oldLength"/> to <paramref name="newLength"/>.
    /// </summary>
    internal void NotifyChangeOngoingStarted(TextNode node, int oldLength, int newLength)
    {
        ModificationStamp++;
        NotifyNodeChanged(node, oldLength, newLength);
    }

    internal void NotifyChangeOngoingComplete(TextNode node)
    {
        SyncAndRaiseNodeContentChanged(node);
        if (node.IsRoot || node.Parent?.IsRoot == true)
            OwnerFlowDocument?.NotifyChildrenChanged();
    }

    // Scopes around structural edits of a node: each groups its edits in one change batch, and
    // those named after a node change record the node's before and after states for undo.

    private NodeChangeScope BeginUIUpdate(TextNode node) => BeginNodeChange(node);

    internal NodeChangeScope BeginChangeBlock(TextNode node) => BeginNodeChange(node);

    internal NodeChangeScope UseExternalUndoUnit(TextNode node) => BeginNodeChange(node);

    private IDisposable DisableContentChangingValidation(TextNode node) => BeginChange();

    private IDisposable TemporaryChildIndexing(TextNode node) => BeginChange();

    private bool CanRemoveWhenEmpty(TextNode node) => (node.Kind.Flags & NodeKindFlags.RemoveWhenChildless) != 0;

    private static TextNode CreateTableCellNode(BlockFormatting formatting) => CreateEmptyTableCellNode(formatting);

    private static BlockFormatting GetBlockFormatting(TextNode cellNode) => ReadTableCellFormatting(cellNode);

    /// <summary>
    /// The inheritable values of a block and its first inline, for an empty paragraph to take over.
    /// </summary>
    private PropertyChangeSnapshot CaptureBlockFormatting(TextNode block) => CaptureInheritedProperties(block);

    /// <summary>
    /// Gives <paramref name="node"/>, an empty block made after a delete, the captured values.
    /// </summary>
    private void RestoreBlockFormatting(PropertyChangeSnapshot? snapshot, TextNode node, bool recordUndo)
    {
        if (snapshot is null || !snapshot.HasValues || node.Span.Length != 0 || !node.IsAttachedToDocument)
            return;

        ApplyCapturedProperties(snapshot, node, recordUndo);
    }

    // Other names of the text edits, used by the text range and the undo units.
    internal TextPointer InsertTextAt(TextPointer position, ReadOnlyMemory<char> text) => InsertText(position, text);

    internal TextPointer InsertTextAt(int offset, ReadOnlyMemory<char> text) => InsertText(offset, text);

    internal TextPointer InsertTextAt(int offset, TextNode node, LogicalDirection direction, ReadOnlyMemory<char> text) =>
        InsertText(offset, node, direction, text);

    internal TextPointer DeleteTextRange(int offset, int length) => DeleteText(offset, length);

    internal TextPointer DeleteTextAt(int offset, int length, TextNode? node) => DeleteText(offset, length, node);

    /// <summary>
    /// Puts back text an undo unit captured, at its offset and inside its node while that is still
    /// in the tree.
    /// </summary>
    internal TextPointer RestoreText(int offset, CapturedText text, TextNode? node)
    {
        var content = text.GetMemory();
        return node is not null && node.IsAttachedToDocument
            ? InsertText(offset, node, LogicalDirection.Forward, content)
            : InsertText(offset, content);
    }

    internal TextNode? FindRunAtOffset(int offset) => offset >= 0 && offset <= Length ? GetNodeAt(offset) : null;

    /// <summary>
    /// Every node of the tree, parents before their children.
    /// </summary>
    internal IEnumerable<TextNode> EnumerateNodes()
    {
        var stack = new Stack<TextNode>();
        stack.Push(RootNode);
        while (stack.Count > 0)
        {
            var node = stack.Pop();
            yield return node;
            var children = node.Children;
            for (var i = children.Count - 1; i >= 0; i--)
                stack.Push(children[i]);
        }
    }

    /// <summary>
    /// True when this document is a band or footnote document, at any depth, of <paramref name="root"/>.
    /// </summary>
    public bool IsDescendantOf(TextDocument root)
    {
        for (var document = ParentDocument; document is not null; document = document.ParentDocument)
        {
            if (ReferenceEquals(document, root))
                return true;
        }

        return false;
    }

    public bool IsBandDocument => IsPageBandDocument;

    internal FlowDocument? FlowDocument => OwnerFlowDocument;

    internal FlowDocument? OwningFlowDocument => OwnerFlowDocument;
}
