/*
 * Records the merge of one block into another block of the same container and replays it in both
 * directions. Redo copies the second block's text to the end of the first and grows the first
 * span, shifting later siblings and ancestors. It then removes the second block's original text
 * and detaches its node, keeping that node in _joinedNode. Undo removes the merged text and writes
 * back both blocks' saved text from their FormatState snapshots. It then reinserts the second
 * node, reusing the detached one while it is parentless or else building one from the snapshot.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

internal sealed class MergeBlocksUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly FormatState _firstBlock;
    private readonly FormatState _joinedBlock;
    private readonly int _firstIndex;
    private readonly int _joinedIndex;
    private readonly TextNode _container;
    /// <summary>
    /// Holds the node detached by the last Redo, or the one passed in. Undo reattaches this node
    /// rather than rebuilding it, so the same node object moves back and forth.
    /// </summary>
    private TextNode? _joinedNode;

    public MergeBlocksUndoUnit(
        TextDocument document,
        FormatState firstBlock,
        FormatState joinedBlock,
        int firstIndex,
        int joinedIndex,
        TextNode container,
        TextNode? joinedNode = null)
    {
        _document = document;
        _firstBlock = firstBlock;
        _joinedBlock = joinedBlock;
        _firstIndex = firstIndex;
        _joinedIndex = joinedIndex;
        _container = container;
        _joinedNode = joinedNode;
    }

    public string Description => "Merge Blocks";

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;

    public void Undo()
    {
        // Restore content
        int mergedTextLen = _firstBlock.Span.Count + _joinedBlock.Span.Count;
        // The merged text is taken to start at the first block's saved offset and to cover both
        // saved lengths: blocks of 2 and 3 characters remove 5, then the first block's 2 are
        // written back.
        if (mergedTextLen > 0)
            _document.TextBuffer.Remove(_firstBlock.StartOffset, mergedTextLen);

        if (_firstBlock.Span.Count > 0)
            _document.TextBuffer.Insert(_firstBlock.StartOffset, _firstBlock.Span.ToText().AsMemory());

        // Restore first block length
        var firstBlock = _container.Children[_firstIndex];
        // Keeps the block's current relative start and resets only its length to the saved one.
        firstBlock.SetSpan(new TextSpan(firstBlock.Span.RelativeStart, _firstBlock.Length));

        // Restore joined block
        if (_joinedNode != null && _joinedNode.Parent == null)
        {
            if (_joinedBlock.Span.Count > 0)
                _document.TextBuffer.Insert(_joinedBlock.StartOffset, _joinedBlock.Span.ToText().AsMemory());

            _document.InsertNodeAt(_container, _joinedIndex, _joinedNode, _joinedBlock.StartOffset);
            return;
        }

        if (_joinedBlock.Span.Count > 0)
            _document.TextBuffer.Insert(_joinedBlock.StartOffset, _joinedBlock.Span.ToText().AsMemory());

        // With no reusable node, a new one is built from the snapshot and remembered in
        // _joinedNode.
        var restoredNode = _document.CreateNodeFromSnapshot(_joinedBlock);
        _document.InsertNodeAt(_container, _joinedIndex, restoredNode, _joinedBlock.StartOffset);
        _joinedNode = restoredNode;
    }

    public void Redo()
    {
        var firstBlock = _container.Children[_firstIndex];
        var joinedBlock = _container.Children[_joinedIndex];
        // Offsets and lengths are read before the buffer or any span is changed below.
        int firstOffset = firstBlock.AbsoluteOffset;
        int firstLength = firstBlock.Span.Length;
        int joinedOffset = joinedBlock.AbsoluteOffset;
        int joinedTextLen = joinedBlock.Span.Length;

        // Replay content transfer with correct offset
        if (joinedTextLen > 0)
        {
            CapturedText joinedText = _document.TextBuffer.GetSegment(joinedOffset, joinedTextLen);
            int insertOffset = firstOffset + firstLength;
            _document.TextBuffer.Insert(insertOffset, joinedText.GetMemory());
        }

        // Update first block length
        firstBlock.SetSpan(new TextSpan(firstBlock.Span.RelativeStart, firstLength + joinedTextLen));

        // Every later child, the joined block included, moves forward by the inserted length so
        // that relative starts match the grown first block.
        for (int i = _firstIndex + 1; i < _container.Children.Count; ++i)
        {
            var sibling = _container.Children[i];
            sibling.SetSpan(new TextSpan(sibling.Span.RelativeStart + joinedTextLen, sibling.Span.Length));
        }

        TextDocument.ShiftOffsetsToRoot(_container, joinedTextLen);

        // Remove second block and its text
        int removeOffset = joinedOffset + (joinedTextLen > 0 ? joinedTextLen : 0);
        // The copy was inserted before the joined text, which now starts joinedTextLen further on:
        // joined text at 10 with length 4 is removed from 14.
        if (joinedTextLen > 0)
            _document.TextBuffer.Remove(removeOffset, joinedTextLen);

        // Keeping the detached node lets Undo restore this same instance.
        _joinedNode = _document.DetachNodeForMove(joinedBlock);
    }
}
