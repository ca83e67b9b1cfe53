/*
 * Holds four undo units for rich text editing. CompositeUndoUnit groups actions into one step,
 * undoing them last to first and redoing them first to last. FormatChangeUndoUnit rebuilds whole
 * blocks (text, child nodes and formatting) from saved FormatState snapshots inside the document's
 * committing and change scopes. FootnoteUndoUnit adds or removes a footnote, going through the
 * owning flow document when there is one. FootnoteNumberingUndoUnit switches the footnote number
 * format.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

internal sealed class CompositeUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly List<IMergeableUndoUnit> _units = new();
    /// <summary>
    /// Holds the selection before and after the grouped actions, kept for callers; Undo and Redo
    /// here do not use them.
    /// </summary>
    private SelectionSnapshot? _selectionBefore;
    private SelectionSnapshot? _selectionAfter;

    public CompositeUndoUnit(string? description)
    {
        // A null, empty or whitespace description becomes "Composite".
        Description = string.IsNullOrWhiteSpace(description) ? "Composite" : description!;
    }

    public string Description { get; }

    public bool HasActions => _units.Count > 0;

    public SelectionSnapshot? SelectionBefore
    {
        get => _selectionBefore;
        set => _selectionBefore = value;
    }

    public SelectionSnapshot? SelectionAfter
    {
        get => _selectionAfter;
        set => _selectionAfter = value;
    }

    public void Add(IMergeableUndoUnit action)
    {
        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        // If the last stored unit reports that it can merge with the new action, the action is not
        // stored. Every unit type in this document answers false, so for those each action is
        // appended.
        if (_units.Count > 0 && _units[_units.Count - 1].CanMergeWith(action))
        {
            return;
        }
        _units.Add(action);
    }

    public void Undo()
    {
        // Runs in reverse, so each action is undone against the state it left behind: insert then
        // format is undone as unformat then delete.
        for (int i = _units.Count - 1; i >= 0; --i)
        {
            _units[i].Undo();
        }
    }

    public void Redo()
    {
        foreach (IMergeableUndoUnit unit in _units)
        {
            unit.Redo();
        }
    }

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;
}

// ---------------------------------------------------------------------------

internal sealed class FormatChangeUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    /// <summary>
    /// A weak reference does not keep the document alive; once the document is collected, Undo and
    /// Redo return without doing anything.
    /// </summary>
    private readonly WeakReference<TextDocument> _documentRef;
    private readonly List<ChangeEntry> _entries;

    public string Description { get; }

    // Struct to avoid heap-allocating per-block format change data:
    internal readonly struct ChangeEntry
    {
        /// <summary>
        /// RestoreBlockFormat treats this as the block's index among node's children. Here node is
        /// that block's parent, not the block itself.
        /// </summary>
        public readonly int offset;
        public readonly TextNode node;
        public readonly FormatState oldState;
        public readonly FormatState newState;
        public ChangeEntry(int offset, TextNode node, FormatState oldState, FormatState newState)
        {
            this.offset = offset;
            this.node = node;
            this.oldState = oldState;
            this.newState = newState;
        }
    }

    public FormatChangeUndoUnit(TextDocument document, List<ChangeEntry> entries, string description = "Format Change")
    {
        _documentRef = new WeakReference<TextDocument>(document);
        _entries = entries;
        Description = description;
    }

    public void Undo()
    {
        if (!_documentRef.TryGetTarget(out var document))
            return;

        // The committing scope is disposed in finally, so it ends even if restoring a block
        // throws; the change scope nested inside closes first.
        TextDocument.ChangeScope scope = document.BeginCommittingScope();
        try
        {
            using (document.BeginChange())
            {
                // Undo walks the entries last to first with the old states, the reverse of Redo's
                // first-to-last pass with the new states.
                for (int i = _entries.Count - 1; i >= 0; --i)
                {
                    var entry = _entries[i];
                    RestoreBlockFormat(document, entry.node, entry.offset, entry.oldState);
                }
            }
        }
        finally
        {
            scope.Dispose();
        }
    }

    public void Redo()
    {
        if (!_documentRef.TryGetTarget(out var document))
            return;

        TextDocument.ChangeScope scope = document.BeginCommittingScope();
        try
        {
            using (document.BeginChange())
            {
                for (int i = 0; i < _entries.Count; ++i)
                {
                    var entry = _entries[i];
                    RestoreBlockFormat(document, entry.node, entry.offset, entry.newState);
                }
            }
        }
        finally
        {
            scope.Dispose();
        }
    }

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;

    // Format change

    private static void RestoreBlockFormat(TextDocument document, TextNode parent, int blockIndex, FormatState restoreState)
    {
        // An index outside the parent's children is ignored, so an entry that no longer fits the
        // tree does nothing.
        if (blockIndex < 0 || blockIndex >= parent.Children.Count)
            return;

        var block = parent.Children[blockIndex];
        int oldCharIndex = block.AbsoluteOffset;
        int oldLength = block.Span.Length;
        int newLength = restoreState.Length;

        // Logical children of the owner are cleared before the child nodes are dropped.
        if (block.Owner is IHasLogicalChildren logicalOwner)
        {
            logicalOwner.LogicalChildren.Clear();
        }

        // Children are removed starting with the last one, each with its rich elements detached
        // depth first.
        while (block.Children.Count > 0)
        {
            var child = block.Children[block.Children.Count - 1];
            DetachElements(child);
            block.RemoveChild(child);
        }

        // The old text is deleted and the snapshot text is written at the same offset, so only
        // this block's characters change.
        if (oldLength > 0)
        {
            document.TextBuffer.Remove(oldCharIndex, oldLength);
        }

        if (newLength > 0)
        {
            document.TextBuffer.Insert(oldCharIndex, restoreState.Span.GetMemory());
        }

        block.SetSpan(new TextSpan(block.Span.RelativeStart, newLength));

        // Rebuild the children from the stored snapshot:
        var template = document.CreateNodeFromSnapshot(restoreState);
        // The children are copied into a list first because RemoveChild changes template.Children
        // while the loop runs. Relative starts are laid end to end: lengths 3 and 5 give starts 0
        // and 3.
        var children = new List<TextNode>(template.Children);
        var snapshotChildren = restoreState.Node.Children;
        int childOffset = 0;
        for (int i = 0; i < children.Count; ++i)
        {
            var child = children[i];
            template.RemoveChild(child);
            child.SetSpan(new TextSpan(childOffset, child.Span.Length));
            childOffset += child.Span.Length;
            block.AppendChild(child);
        }

        // Children are paired with snapshot children by position; any child beyond the snapshot's
        // count has its elements released.
        for (int i = 0; i < block.Children.Count; ++i)
        {
            var child = block.Children[i];
            if (i < snapshotChildren.Count)
            {
                document.ApplySnapshot(child, snapshotChildren[i], null);
            }
            else
            {
                document.ReleaseNodeElements(child);
            }
        }

        // Reset all formatting and apply the stored one:
        if (block.Owner is RichTextElement element)
        {
            // Clearing first means direct formatting missing from the snapshot does not carry over
            // from the state being replaced.
            ClearAppliedDirectFormatting(element);
            TextDocument.ApplyFormatting(element, restoreState.Node);
        }

        TextDocument.SyncLogicalTree(block);
        block.InvalidateOffsets();

        // When the length changed, later siblings and every ancestor shift by the difference: an
        // old length of 10 and a new one of 7 give a delta of -3.
        if (oldLength != newLength)
        {
            int delta = newLength - oldLength;
            for (int i = block.GetIndexInParent() + 1; i < parent.Children.Count; ++i)
            {
                var sibling = parent.Children[i];
                sibling.SetSpan(new TextSpan(sibling.Span.RelativeStart + delta, sibling.Span.Length));
            }
            TextDocument.ShiftOffsetsToRoot(parent, delta);
        }

        // Notifications come last, once text, nodes and offsets agree.
        document.NotifyChanged();
        document.RaiseNodeContentChanged(block);
    }

    // Recursively detaches the rich elements of a node and of its descendants.
    private static void DetachElements(TextNode node)
    {
        // Detaches in post-order: descendants go before the node's own element.
        for (int i = node.Children.Count - 1; i >= 0; --i)
        {
            DetachElements(node.Children[i]);
        }

        if (node.Owner is RichTextElement richElement)
        {
            richElement.Detach();
        }
    }

    // Clears all applied direct formatting from a formatting-backed inline element
    private static void ClearAppliedDirectFormatting(RichTextElement element)
    {
        // Only these nine font, brush and spacing properties are cleared, each only when it holds
        // a value; other properties keep theirs.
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
}

// ---------------------------------------------------------------------------

/// <summary>
/// Undo unit for adding or removing a footnote to/from a <see cref="TextDocument"/>.
/// </summary>
internal sealed class FootnoteUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly TextFootnote _footnote;
    private readonly int _footnoteIndex;
    private readonly bool _isAdd;

    public FootnoteUndoUnit(TextDocument document, TextFootnote footnote, int footnoteIndex, bool isAdd)
    {
        _document = document;
        _footnote = footnote;
        _footnoteIndex = footnoteIndex;
        _isAdd = isAdd;
    }

    public string Description => _isAdd ? "Add Footnote" : "Remove Footnote";

    public void Undo()
    {
        if (_isAdd) Remove();
        else Insert();
    }

    public void Redo()
    {
        if (_isAdd) Insert();
        else Remove();
    }

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;

    private void Remove()
    {
        // An ownerless footnote has already been removed, so Remove returns without change.
        if (_footnote.Owner == null)
            return;

        var ownerDocument = _document.OwnerFlowDocument;
        // With an owning flow document and a Footnote in the Tag, removal goes through the flow
        // document's collection; otherwise the text document's own list is changed.
        if (ownerDocument != null && _footnote.Tag is Footnote nativeFootnote)
        {
            ownerDocument.Footnotes.Remove(nativeFootnote);
            return;
        }

        int idx = _document.Footnotes.IndexOf(_footnote);
        if (idx >= 0)
            _document.Footnotes.RemoveAt(idx);
    }

    private void Insert()
    {
        if (_footnote.Owner != null)
            return;

        var ownerDocument = _document.OwnerFlowDocument;
        if (ownerDocument != null && _footnote.Tag is Footnote nativeFootnote)
        {
            // The saved index is clamped to the count, so a list that has shrunk still takes the
            // footnote, at its end.
            ownerDocument.Footnotes.Insert(Math.Min(_footnoteIndex, ownerDocument.Footnotes.Count), nativeFootnote);
            return;
        }

        _document.Footnotes.Insert(Math.Min(_footnoteIndex, _document.Footnotes.Count), _footnote);
    }
}

// ---------------------------------------------------------------------------

/// <summary>
/// Undo unit for changing footnote numbering on a <see cref="TextDocument"/>.
/// </summary>
internal sealed class FootnoteNumberingUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly FootnoteNumberFormat _oldNumberFormat;
    private readonly FootnoteNumberFormat _newNumberFormat;

    public FootnoteNumberingUndoUnit(TextDocument document, FootnoteNumberFormat oldNumberFormat, FootnoteNumberFormat newNumberFormat)
    {
        _document = document;
        _oldNumberFormat = oldNumberFormat;
        _newNumberFormat = newNumberFormat;
    }

    public string Description => "Change Footnote Numbering";

    public void Undo() => _document.ApplyFootnoteNumberFormat(_oldNumberFormat);

    public void Redo() => _document.ApplyFootnoteNumberFormat(_newNumberFormat);

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;
}
