/*
 * Undoes and redoes a structural edit by swapping a whole node subtree between two captured
 * states. Undo restores the earlier state, and Redo restores the replaced state when one was
 * captured; both run Apply inside a change block. Apply finds the live node of the snapshot's
 * kind, removes its text and children, and puts the snapshot's text and rebuilt children in their
 * place. It then remembers that node and a pointer to it, so the next Undo or Redo can find the
 * node again after the tree was rebuilt.
 */
using System;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit that restores a node's text and child tree from a captured state.
/// The document is held weakly so the history does not keep it alive.
/// </summary>
internal sealed class StructuralChangeUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly WeakReference<TextDocument> _documentRef;
    private readonly FormatState _snapshot;
    private readonly FormatState? _replacedSnapshot;
    /// <summary>
    /// Updated by every Apply and tried first when looking for the node to replace.
    /// </summary>
    private TextNode _node;
    private TextPointer _nodePointer;

    public string Description => "Structural Change";

    public StructuralChangeUnit(
        TextDocument document,
        TextNode node,
        TextPointer nodePointer,
        FormatState snapshot,
        FormatState? replacedSnapshot)
    {
        _documentRef = new WeakReference<TextDocument>(document);
        _node = node;
        _nodePointer = nodePointer;
        _snapshot = snapshot;
        _replacedSnapshot = replacedSnapshot;
    }

    public void Undo()
    {
        // Once the document has been collected, undoing does nothing.
        if (!_documentRef.TryGetTarget(out var document)) return;

        using (document.BeginChange())
        {
            // The width hint is the length the node should have now, in the replaced state;
            // without a replaced snapshot there is no hint.
            Apply(document, _snapshot, _replacedSnapshot?.Length);
        }
    }

    public void Redo()
    {
        if (!_documentRef.TryGetTarget(out var document)) return;

        // Without a replaced state there is nothing to redo to.
        if (_replacedSnapshot == null) return;

        using (document.BeginChange())
        {
            // Here the live node is expected to be in the earlier state, so that state's length is
            // the hint.
            Apply(document, _replacedSnapshot, _snapshot.Length);
        }
    }

    public bool CanMergeWith(IMergeableUndoUnit other) => false;

    private void Apply(TextDocument document, FormatState snapshot, int? originalRootLengthAfterRemoval)
    {
        // When no matching node is found, the document is left as it is.
        var root = FindDocumentByKind(document, snapshot.Node.Kind, originalRootLengthAfterRemoval);
        if (root is null) return;

        // The offset and length are read before anything is removed, so the text and children are
        // replaced at the node's original position.
        var deletedLength = root.Span.Length;
        var insertedLength = snapshot.Length;
        var startPosition = root.AbsoluteOffset;

        if (deletedLength > 0)
        {
            document.TextBuffer.Remove(startPosition, deletedLength);
        }

        // Children are removed starting from the last one until none remain.
        while (root.Children.Count > 0)
        {
            var oldChild = root.Children[^1];
            document.RemoveNodeWithChildren(oldChild, true, true);
        }

        if (insertedLength > 0)
        {
            // The snapshot's captured rope node goes into the buffer as a whole subtree at the
            // node's start.
            var segment = snapshot.Span.GetSegment();
            document.TextBuffer.InsertTree(startPosition, segment);
        }

        // Nodes are built from the snapshot separately, and then their children are moved into the
        // live node, which itself stays in place.
        var rebuiltRoot = document.CreateNodeFromSnapshot(snapshot);
        var snapshotChildren = snapshot.Node.Children;
        // Walking backwards and inserting each child at index 0 keeps the order: for children A, B
        // and C, inserting C, then B, then A gives A, B, C.
        for (var i = rebuiltRoot.Children.Count - 1; i >= 0; i--)
        {
            var newChild = rebuiltRoot.Children[i];
            // A child still attached to the built tree is detached first so that it can be
            // inserted under the live node.
            if (newChild.Parent != null)
            {
                document.DetachNodeForMove(newChild);
            }

            document.InsertNodeAt(root, 0, newChild, startPosition + newChild.Span.RelativeStart);
            // Formatting comes from the snapshot child at the same index and is skipped when the
            // snapshot has fewer children.
            if (i < snapshotChildren.Count)
            {
                TextDocument.ApplySnapshotFormatting(newChild, snapshotChildren[i], null);
            }
        }

        document.NotifyStructureChanged();
        document.RaiseNodeContentChanged(root);

        // Remembered so that the next Undo or Redo starts its search from the node just rebuilt.
        _node = root;
        _nodePointer = document.CreatePointerInNode(root.AbsoluteOffset, LogicalDirection.Forward, root);
    }

    private TextNode? FindDocumentByKind(TextDocument document, TextDocumentNodeKind kind, int? widthHint)
    {
        // A root-kind snapshot always targets the document root, with no search.
        if (kind.IsRoot)
            return document.RootNode;

        // The cached node is used when it still has the right kind and still hangs under this
        // document's root.
        if (_node.Kind == kind && IsAttached(document, _node))
            return _node;

        // Otherwise the stored pointer is refreshed, and the nearest matching ancestor of its node
        // is tried.
        _nodePointer.Refresh();

        if (IsAttached(document, _nodePointer.Node))
        {
            var found = FindMatchingNode(_nodePointer.Node, kind, widthHint);
            if (found is not null)
                return found;
        }

        // As a last resort, the pointer's offset is clamped to the document, so 120 in a 100-char
        // document becomes 100, and the search goes upward from the node resolved there.
        var offset = Math.Max(0, Math.Min(_nodePointer.Offset, document.Length));
        return FindMatchingNode(document.ResolvePosition(offset, _nodePointer.LogicalDirection), kind, widthHint);
    }

    /// <summary>
    /// Walks from start up through its parents. It returns the first node of the kind whose length
    /// equals the hint; if none matches, the nearest node of the kind; if there is none, null. With
    /// kind matches of length 8 and then 12 above it, hint 12 picks the second and hint 20 picks
    /// the first.
    /// </summary>
    private static TextNode? FindMatchingNode(
        TextNode? start,
        TextDocumentNodeKind kind,
        int? widthHint)
    {
        TextNode? firstKindMatch = null;
        for (var current = start; current is not null; current = current.Parent)
        {
            if (current.Kind != kind)
                continue;

            firstKindMatch ??= current;
            if (widthHint is not null && current.Span.Length != widthHint.Value)
                continue;

            return current;
        }

        return firstKindMatch;
    }

    /// <summary>
    /// A node counts as attached when climbing its parents ends at this document's root node.
    /// </summary>
    private static bool IsAttached(TextDocument document, TextNode node)
    {
        var current = node;
        while (current.Parent is not null)
        {
            current = current.Parent;
        }

        return ReferenceEquals(current, document.RootNode);
    }
}
