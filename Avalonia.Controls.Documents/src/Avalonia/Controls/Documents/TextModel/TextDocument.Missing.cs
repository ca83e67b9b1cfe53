using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// The members of the text model that its other parts and the undo units call and that no other
/// part holds: change notifications, empty-block formatting, text restore and node walks.
/// </summary>
public sealed partial class TextDocument
{
    /// <summary>
    /// Counts a change that has no text edit of its own, so listeners hear of it.
    /// </summary>
    private void MarkModified()
    {
        ModificationStamp++;
        hasPendingChange = true;
    }

    /// <summary>
    /// Reports a change of the tree's structure: the owner document's views re-read its children.
    /// </summary>
    internal void NotifyStructureChanged()
    {
        InvalidateCaches();
        MarkPendingChange();
        OwnerFlowDocument?.NotifyChildrenChanged();
    }

    /// <summary>
    /// Reports that the children of <paramref name="node"/> changed.
    /// </summary>
    private void OnChildrenChanged(TextNode node)
    {
        SyncAndRaiseNodeContentChanged(node);
        if (node.IsRoot)
            NotifyStructureChanged();
    }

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

    private bool CanRemoveWhenEmpty(TextNode node) => (node.Kind.Flags & NodeKindFlags.RemoveWhenChildless) != 0;

    /// <summary>
    /// Gives <paramref name="node"/>, an empty block made after a delete, the captured values.
    /// </summary>
    private void RestoreBlockFormatting(PropertyChangeSnapshot? snapshot, TextNode node, bool recordUndo)
    {
        if (snapshot is null || !snapshot.HasValues || node.Span.Length != 0 || !node.IsAttachedToDocument)
            return;

        ApplyCapturedProperties(snapshot, node, recordUndo);
    }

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
}
