using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Data;

namespace Avalonia.Controls.Documents.TextModel;

public sealed partial class TextDocument
{
    private int batchDepth;
    private bool hasPendingChange;
    /// <summary>
    /// Read only for its springloaded properties, which InsertBlockAfter and ApplyBlockFormatting
    /// give priority over inherited values; null means no springloading is applied.
    /// </summary>
    private TextSelection selection;
    private List<PropertyChangeUndoUnit> pendingChanges;
    private Dictionary<(AvaloniaObject, AvaloniaProperty), int> pendingChangeIndex;
    internal bool IsFrozen;
    internal bool IsUndoSuspended2;
    internal bool isApplyingUndo;
    private bool isInternalUpdate;
    private long changeVersion;
    private readonly TextNode rootNode;
    private readonly TextStore textBuffer;
    private long modificationStamp;
    /// <summary>
    /// Shared with every page band and footnote sub-document through the UndoManager setter.
    /// </summary>
    private IUndoManager undoManager;
    private FlowDocument flowDocument;
    private TextDocument parentDocument;
    /// <summary>
    /// Created lazily by PageBands; while it is still null the UndoManager setter has no bands to
    /// update.
    /// </summary>
    private TextPageBandCollection pageBandCollection;
    /// <summary>
    /// Created lazily by Footnotes; while it is still null the UndoManager setter has no footnote
    /// documents to update.
    /// </summary>
    private TextFootnoteCollection footnotes;
    private EventHandler<DocumentChangingEventArgs> Changing;
    private DocumentFormatting documentFormatting;
    private object hostData;
    private object hostState;
    private TextPointer cachedContentStart;
    private TextPointer cachedContentEnd;
    private List<RichFootnoteReference> attachedReferences;
    private List<RichFootnoteReference> detachedReferences;
    private bool isFormatting;
    private bool isLoaded;
    private Action<TextNode, AvaloniaPropertyChangedEventArgs> ContentInvalidated;
    private int pendingOffset;
    private long lastVersion;
    private IUndoScope undoScope;
    private HashSet<TextNode> dirtyNodes;
    private readonly global::ChangeBatch changeBatch;
    private Action<TextNode> TextContentChanged;

    /// <summary>
    /// Splits the document at a pointer and returns the caret position afterwards. The pointer is
    /// first normalised to a leaf block: an empty document or an empty container gets a fresh
    /// paragraph, and a non-empty container is rebased onto its nearest child block. The order of
    /// the checks that follow matters. List handling runs before the paragraph-edge shortcuts, so
    /// Enter inside a list never produces a bare paragraph.
    /// </summary>
    internal TextPointer SplitAtPosition(TextPointer? position, bool forceParagraphSplit = true)
    {
        if (position is null)
        {
            throw new ArgumentNullException(nameof(position));
        }

        if (position.TextDocument != this)
        {
            throw new ArgumentException("Pointer must belong to this document", nameof(position));
        }

        // Rejects offsets outside the buffer before any node lookup runs.
        ValidateOffset(position.Offset);

        var blockNode = ResolveNodeAt(position);

        // A null or non-block result is recoverable only when the root has no children; any other
        // document state throws.
        if (blockNode is null || !RichTextRules.IsBlockNode(blockNode))
        {
            // Empty document - append a paragraph to the root and rebase the position into it
            if (RootNode.Children.Count == 0)
            {
                // AppendParagraph returns a pointer into the new empty paragraph, so the rest of
                // the method sees an ordinary zero-length block.
                position = AppendParagraph(RootNode);
                blockNode = ResolveNodeAt(position);
            }
            else
            {
                throw new InvalidOperationException("Cannot split at this position - not within a valid block element.");
            }
        }
        // An empty block container has no text of its own: drop a new paragraph into it instead.
        else if (RichTextRules.IsBlockContainerKind(blockNode.Kind) && blockNode.Children.Count == 0)
        {
            position = AppendParagraph(blockNode);
            blockNode = ResolveNodeAt(position);
        }
        else if (RichTextRules.IsBlockContainerKind(blockNode.Kind) && blockNode.Children.Count > 0)
        {
            // Rebase to the child block nearest to the position.
            var rebased = FindNearestBlock(blockNode, position);
            // If no block child matches the offset, the container itself is kept as the split
            // target.
            if (rebased is not null)
            {
                blockNode = rebased;
            }
        }

        // Inside a list item: an empty block leaves the list, otherwise the list item is split.
        var listItemNode = FindAncestorOfKind(blockNode, TextDocumentNodeKind.ListItem);
        // An empty block inside a list item means Enter on an empty item, so the item's content is
        // moved out of the list instead of being split.
        if (listItemNode is not null && IsNodeEmpty(blockNode))
        {
            return ExtractListItem(listItemNode)
                   ?? throw new InvalidOperationException("ListItem must have a List parent attached to a container.");
        }
        if (listItemNode is not null && !IsNodeEmpty(blockNode))
        {
            // Any non-empty block in a list item creates a new list item, so forceParagraphSplit
            // has no effect inside lists.
            return InsertListItemAfter(listItemNode, position);
        }

        if (forceParagraphSplit)
        {
            // Expected paragraph split behavior:
            // - Split at end of paragraph → insert new paragraph after
            // - Split at beginning of paragraph → insert new paragraph before
            // - Split in middle → split into two paragraphs
            if (TryGetNodeAfter(position, out var afterHost))
            {
                return InsertParagraphAfter(afterHost);
            }
            if (TryGetNodeBefore(position, out var beforeHost))
            {
                return InsertParagraphBefore(beforeHost);
            }
        }

        var container = blockNode.Parent;
        if (container is null)
        {
            throw new InvalidOperationException("Cannot split block - no parent container found.");
        }

        // Converts the absolute offset to one relative to the block. Example: block at absolute
        // 10, pointer at 14 gives localOffset 4.
        int offset = position.Offset;
        int blockStart = blockNode.AbsoluteOffset;
        int localOffset = offset - blockStart;

        // Split at the position within the same parent container
        using (BeginNodeChange(container))
        {
            blockNode.GetIndexInParent();
            return SplitBlockAtOffset(blockNode, localOffset);
        }
    }

    /// <summary>
    /// Marks a page break at a pointer by setting BreakPageBefore on a block, reusing an existing
    /// block where possible. A pointer at the start of a leaf block marks that block. A pointer at
    /// its end marks the next sibling. Otherwise the block is split and the block holding the new
    /// caret is marked. Everything runs in a single BeginChange scope, so the split and the
    /// property change form one change.
    /// </summary>
    internal TextPointer InsertPageBreak(TextPointer position)
    {
        if (position is null)
        {
            throw new ArgumentNullException(nameof(position));
        }

        if (position.TextDocument != this)
        {
            throw new ArgumentException("Pointer must belong to this document", nameof(position));
        }

        ValidateOffset(position.Offset);

        using (BeginChange())
        {
            var blockNode = ResolveNodeAt(position);

            // Target the same child block that a split would use.
            if (blockNode is not null && RichTextRules.IsBlockContainerKind(blockNode.Kind) && blockNode.Children.Count > 0)
            {
                // Uses the same descent as SplitAtPosition, so the block tested here is the one
                // the split below would use.
                blockNode = FindNearestBlock(blockNode, position) ?? blockNode;
            }

            if (blockNode is not null && RichTextRules.IsBlockNode(blockNode) && !RichTextRules.IsBlockContainerKind(blockNode.Kind))
            {
                // At or before the start, nothing is split: the block itself is materialized so
                // BreakPageBefore can be set on its element, and the caret goes to its first leaf.
                if (position.Offset <= blockNode.AbsoluteOffset)
                {
                    var converted = blockNode.Materialize() as Block;
                    if (converted is not null)
                    {
                        converted.BreakPageBefore = true;
                        return CreatePointerInNode(blockNode.AbsoluteOffset, LogicalDirection.Forward, GetFirstLeaf(blockNode));
                    }
                }

                if (position.Offset >= blockNode.AbsoluteEndOffset)
                {
                    var parentNode = blockNode.Parent;
                    if (parentNode is not null)
                    {
                        int index = blockNode.GetIndexInParent();
                        // The index must be below Count - 1 so that a next sibling exists. The
                        // last block in its container falls through to the split, which at the
                        // block end inserts an empty block after it.
                        if ((index >= 0) && (index < parentNode.Children.Count - 1))
                        {
                            var nextSiblingNode = parentNode.Children[index + 1];
                            if (nextSiblingNode is not null)
                            {
                                var nextSibling = nextSiblingNode.Materialize() as Block;
                                if (nextSibling is not null)
                                {
                                    nextSibling.BreakPageBefore = true;
                                    return CreatePointerInNode(nextSiblingNode.AbsoluteOffset, LogicalDirection.Forward, GetFirstLeaf(nextSiblingNode));
                                }
                            }
                        }
                    }
                }
            }

            // Split the block at the position
            var newPosition = SplitAtPosition(position, false);

            // Find the newly created block and set BreakPageBefore on it
            var newBlockNode = ResolveNodeAt(newPosition);
            // Whatever block holds the returned caret gets the break: the new trailing block after
            // a mid-block or end split, or the original block when a list item was split at its
            // start.
            if (newBlockNode is not null)
            {
                if (newBlockNode.Materialize() is Block block)
                {
                    block.BreakPageBefore = true;
                }
            }

            return newPosition;
        }
    }

    /// <param name="blockNode">The node to split (must be a block element).</param>
    /// <param name="offset">The offset at which the split occurs.</param>
    /// <returns>A TextPointer pointing to the block that receives the caret after the split.</returns>
    internal TextPointer SplitBlockAtOffset(TextNode blockNode, int offset)
    {
        if (blockNode is null)
        {
            throw new ArgumentNullException(nameof(blockNode));
        }

        if (!RichTextRules.IsBlockNode(blockNode))
        {
            throw new ArgumentException("Node must be a block element", nameof(blockNode));
        }

        if (blockNode.Parent is null)
        {
            throw new InvalidOperationException("Block must have a parent");
        }

        // Prefers the element already attached to the node and materializes one only when none is
        // attached.
        if ((blockNode.Owner ?? blockNode.Materialize()) is not Block originalBlock)
        {
            throw new InvalidOperationException("Block node must have a Block element attached");
        }

        // The empty check runs before the offset-0 check, so splitting an empty block always adds
        // the new block after it and moves the caret there.
        if (blockNode.Span.Length == 0)
        {
            return InsertBlockAfter(blockNode, originalBlock);
        }

        if (offset == 0)
        {
            return InsertBlockBefore(blockNode, originalBlock);
        }

        if (offset >= blockNode.Span.Length)
        {
            return InsertBlockAfter(blockNode, originalBlock);
        }

        return SplitBlockContent(blockNode, originalBlock, offset);
    }

    /// <summary>
    /// Adds a paragraph after a table that ends the document and before a table that starts it.
    /// Returns true if any paragraph was added.
    /// </summary>
    internal bool TryPadTableEdges()
    {
        var root = RootNode;
        if (root.Children.Count == 0)
        {
            return false;
        }

        bool splitAtEnds = false;
        var lastNode = root.Children[root.Children.Count - 1];
        if (lastNode.Kind == TextDocumentNodeKind.Table)
        {
            // Inserting at the end leaves index 0 unchanged, so reading firstNode afterwards still
            // returns the original first child.
            InsertParagraphAfter(lastNode);
            splitAtEnds = true;
        }

        var firstNode = root.Children[0];
        if (firstNode.Kind == TextDocumentNodeKind.Table)
        {
            InsertParagraphBefore(firstNode);
            splitAtEnds = true;
        }

        return splitAtEnds;
    }

    /// <summary>
    /// Walks down block containers to the block child that is nearest to the position.
    /// </summary>
    private static TextNode? FindNearestBlock(TextNode node, TextPointer position)
    {
        TextNode? current = node;
        int offset = position.Offset;

        while (current is not null && RichTextRules.IsBlockContainerKind(current.Kind))
        {
            if (current.Children.Count == 0)
            {
                return null;
            }

            TextNode? child = null;

            // A position before the container picks its first block child and a position after it
            // picks the last, so pointers on the container boundaries still resolve to a block.
            if (offset <= current.AbsoluteOffset)
            {
                for (int i = 0; i < current.Children.Count; i++)
                {
                    var candidate = current.Children[i];
                    if (RichTextRules.IsBlockKind(candidate.Kind))
                    {
                        child = candidate;
                        break;
                    }
                }
            }
            else if (offset >= current.AbsoluteEndOffset)
            {
                for (int i = current.Children.Count - 1; i >= 0; i--)
                {
                    var candidate = current.Children[i];
                    if (RichTextRules.IsBlockKind(candidate.Kind))
                    {
                        child = candidate;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < current.Children.Count; i++)
                {
                    var candidate = current.Children[i];
                    // Both ends are inclusive, so an offset on the boundary between two adjacent
                    // children picks the earlier child. Example: children spanning 0-8 and 8-20
                    // with offset 8 resolves to the first child.
                    if (RichTextRules.IsBlockKind(candidate.Kind) && offset >= candidate.AbsoluteOffset && offset <= candidate.AbsoluteEndOffset)
                    {
                        child = candidate;
                        break;
                    }
                }
            }

            if (child is null)
            {
                return null;
            }

            if (!RichTextRules.IsBlockContainerKind(child.Kind))
            {
                return child;
            }

            current = child;
        }

        return current;
    }

    /// <summary>
    /// Succeeds only when the pointer is exactly at the end offset of its non-root block ancestor
    /// and GetNextBlockPointer finds no pointer. node is then the result of FindBlockEndNode, which
    /// must have a parent so a paragraph can be inserted after it.
    /// </summary>
    private bool TryGetNodeAfter(TextPointer position, out TextNode? node)
    {
        node = null;
        var block = GetBlockAncestor(position.AdjacentNode);
        if (block is null || block.Kind.IsRoot)
        {
            return false;
        }

        if (position.Offset != block.AbsoluteEndOffset)
        {
            return false;
        }

        if (GetNextBlockPointer(position) != null)
        {
            return false;
        }

        var endNode = FindBlockEndNode(position);
        if (endNode is null || endNode.Parent is null)
        {
            return false;
        }

        node = endNode;
        return true;
    }

    /// <summary>
    /// Mirror of TryGetNodeAfter for the start of a block: the offset must equal the block's start,
    /// GetPreviousBlockPointer must find no pointer, and FindBlockStartNode must return a node that
    /// has a parent.
    /// </summary>
    private bool TryGetNodeBefore(TextPointer position, out TextNode? node)
    {
        node = null;
        var block = GetBlockAncestor(position.AdjacentNode);
        if (block is null || block.Kind.IsRoot)
        {
            return false;
        }

        if (position.Offset != block.AbsoluteOffset)
        {
            return false;
        }

        if (GetPreviousBlockPointer(position) != null)
        {
            return false;
        }

        var startNode = FindBlockStartNode(position);
        if (startNode is null || startNode.Parent is null)
        {
            return false;
        }

        node = startNode;
        return true;
    }

    /// <summary>
    /// Insert a new paragraph after a block node.
    /// </summary>
    /// <param name="node">Block node</param>
    /// <returns>A pointer to the created paragraph.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the node has no parent.</exception>
    private TextPointer InsertParagraphAfter(TextNode node)
    {
        var parent = node.Parent;
        if (parent is null)
        {
            throw new InvalidOperationException("Cannot insert after a root block.");
        }

        int insertOffset = node.AbsoluteEndOffset;
        int insertChild = node.GetIndexInParent() + 1;

        using (BeginNodeChange(parent))
        {
            var paragraph = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
            InsertNodeAt(parent, insertChild, paragraph, insertOffset);
            return CreateStartPointer(paragraph);
        }
    }

    /// <summary>
    /// Same as InsertParagraphAfter, but placed at the node's own index and start offset, so the
    /// original node shifts one index later.
    /// </summary>
    private TextPointer InsertParagraphBefore(TextNode node)
    {
        var parent = node.Parent;
        if (parent is null)
        {
            throw new InvalidOperationException("Cannot insert before a root block.");
        }

        int insertOffset = node.AbsoluteOffset;
        int insertChild = node.GetIndexInParent();

        using (BeginNodeChange(parent))
        {
            var paragraph = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
            InsertNodeAt(parent, insertChild, paragraph, insertOffset);
            return CreateStartPointer(paragraph);
        }
    }

    /// <summary>
    /// Handles splitting when position is at the start of the block.
    /// An empty block is inserted before this one.
    /// </summary>
    private TextPointer InsertBlockBefore(TextNode blockNode, Block originalBlock)
    {
        // Create a new empty paragraph of the same type
        var newBlock = CreateParagraphFor(originalBlock);

        // Copy formatting from the original block
        CopyBlockFormatting(originalBlock, newBlock);

        // Copy inherited text properties (from ancestor chain) to the new block
        CopyInheritedProperties(blockNode, newBlock, false, null);

        var blockIndex = blockNode.GetIndexInParent();

        // Create the new block node
        var newBlockNode = TextNodeFactory.CreateFromElement(newBlock, new TextSpan(blockNode.Span.RelativeStart, 0));

        blockNode.Parent.InsertChild(blockIndex, newBlockNode);
        InsertElement(newBlockNode, newBlock);

        AppendInheritedRun(blockNode, newBlock, false, null);

        return CreateStartPointer(blockNode);
    }

    /// <summary>
    /// Handles splitting when position is at the end of the block or the block is empty.
    /// An empty block node is inserted right after this one.
    /// </summary>
    private TextPointer InsertBlockAfter(TextNode blockNode, Block originalBlock)
    {
        // Create a new empty paragraph of the same type
        var newBlock = CreateParagraphFor(originalBlock);

        // Copy formatting from the original block
        CopyBlockFormatting(originalBlock, newBlock);

        // Use springloaded properties when the user picked formatting before typing
        IReadOnlyDictionary<AvaloniaProperty, object>? springloadedProperties = selection?.GetSpringloadProperties();
        CopyInheritedProperties(blockNode, newBlock, true, springloadedProperties);

        var blockIndex = blockNode.GetIndexInParent();

        // Create the new block node
        var newBlockNode = TextNodeFactory.CreateFromElement(newBlock, new TextSpan(blockNode.Span.RelativeEnd, 0));

        blockNode.Parent.InsertChild(blockIndex + 1, newBlockNode);
        InsertElement(newBlockNode, newBlock);

        AppendInheritedRun(blockNode, newBlock, true, springloadedProperties);

        return CreateStartPointer(newBlockNode);
    }

    /// <summary>
    /// Handles splitting when position is in the middle of the block.
    /// </summary>
    private TextPointer SplitBlockContent(TextNode blockNode, Block originalBlock, int offset)
    {
        var parent = blockNode.Parent;

        // Get the absolute split offset and the length of text after it
        int absoluteSplitOffset = blockNode.AbsoluteOffset + offset;
        int textAfterSplit = blockNode.Span.Length - offset;

        // Save the block's state for later restoration
        FormatState? snapshot = null;
        if (textAfterSplit > 0)
        {
            // The snapshot must be captured before DeleteText, because the deletion removes the
            // tail text and its inline nodes from the tree.
            snapshot = FormatState.Capture(this, blockNode);
        }

        // Delete text after split position
        if (textAfterSplit > 0)
        {
            DeleteText(absoluteSplitOffset, textAfterSplit, blockNode);
        }

        // Create a new block for the text after the split
        var newBlock = CreateParagraphFor(originalBlock);
        CopyBlockFormatting(originalBlock, newBlock);

        // Read after the deletion, so the new node starts at the shortened end of the original
        // block.
        int blockEnd = blockNode.Span.RelativeEnd;
        var newBlockNode = TextNodeFactory.CreateFromElement(newBlock, new TextSpan(blockEnd, 0));

        int currentBlockIndex = blockNode.GetIndexInParent();
        parent.InsertChild(currentBlockIndex + 1, newBlockNode);
        InsertElement(newBlockNode, newBlock);

        if (snapshot is not null && textAfterSplit > 0)
        {
            var captured = snapshot.Span;
            // The captured text covers the whole original block, so slicing at the local offset
            // leaves exactly the tail that was deleted.
            ReadOnlyMemory<char> text = captured.GetMemory().Slice(offset);

            TextBuffer.Insert(absoluteSplitOffset, text);

            CopySnapshotChildren(newBlockNode, snapshot.Node, offset, absoluteSplitOffset);

            newBlockNode.SetLength(text.Length);

            // Only the new block's length is set here, so the ancestors' lengths are grown by the
            // re-inserted amount to keep parent spans consistent with the buffer.
            ShiftOffsetsToRoot(parent, text.Length);
        }

        return CreateStartPointer(newBlockNode);
    }

    /// <summary>
    /// Restores the inline nodes after the split offset from a snapshot into the newly created block node.
    /// </summary>
    /// <param name="newBlockNode">The newly created block node that will receive the restored content.</param>
    /// <param name="sourceNode">The source snapshot node.</param>
    /// <param name="splitOffset">The offset within the source node where restoration should begin.</param>
    private void CopySnapshotChildren(TextNode newBlockNode, SnapshotNode sourceNode, int splitOffset, int destinationOffset)
    {
        foreach (SnapshotNode child in sourceNode.Children)
        {
            int startOffset = child.StartOffset - sourceNode.StartOffset;
            int endOffset = startOffset + child.Length;

            if (endOffset > splitOffset)
            {
                bool isSplit = startOffset < splitOffset && endOffset > splitOffset;

                if (startOffset >= splitOffset)
                {
                    int snapshotStart = startOffset - splitOffset;
                    var newNode = BuildSnapshotNode(child, snapshotStart, child.Length);

                    newBlockNode.AppendChild(newNode);
                    ApplySnapshotFormatting(newNode, child, null);
                }
                else if (isSplit)
                {
                    int length = endOffset - splitOffset;
                    var newNode = new TextNode(child.Kind, new TextSpan(0, length));

                    // The straddling copy is appended before its pending snapshot is set and
                    // before its own children are restored, so recursion fills an already attached
                    // node.
                    newBlockNode.AppendChild(newNode);
                    newNode.SetPendingSnapshot(child, null);

                    CopySnapshotChildren(newNode, child, splitOffset - startOffset, destinationOffset);
                }
            }
        }
    }

    /// <summary>
    /// Creates a new block for the original block.
    /// </summary>
    private static Block CreateParagraphFor(Block originalBlock)
    {
        Block newBlock = originalBlock is Paragraph ? new Paragraph() : new Paragraph();
        return newBlock;
    }

    /// <summary>
    /// Copies locally set block-level and text formatting properties from one block to another.
    /// </summary>
    private static void CopyBlockFormatting(Block sourceBlock, Block destinationBlock)
    {
        // Copy block-level properties
        if (sourceBlock.IsSet(Block.TextAlignmentProperty))
        {
            destinationBlock.TextAlignment = sourceBlock.TextAlignment;
        }
        if (sourceBlock.IsSet(Block.LineHeightProperty))
        {
            destinationBlock.LineHeight = sourceBlock.LineHeight;
        }
        if (sourceBlock.IsSet(Block.MarginProperty))
        {
            destinationBlock.Margin = sourceBlock.Margin;
        }
        if (sourceBlock.IsSet(Block.PaddingProperty))
        {
            destinationBlock.Padding = sourceBlock.Padding;
        }

        // Copy text properties to new block
        if (sourceBlock.IsSet(RichTextElement.FontFamilyProperty))
        {
            destinationBlock.FontFamily = sourceBlock.FontFamily;
        }
        if (sourceBlock.IsSet(RichTextElement.FontSizeProperty))
        {
            destinationBlock.FontSize = sourceBlock.FontSize;
        }
        if (sourceBlock.IsSet(RichTextElement.FontWeightProperty))
        {
            destinationBlock.FontWeight = sourceBlock.FontWeight;
        }
        if (sourceBlock.IsSet(RichTextElement.FontStyleProperty))
        {
            destinationBlock.FontStyle = sourceBlock.FontStyle;
        }
        if (sourceBlock.IsSet(RichTextElement.ForegroundProperty))
        {
            destinationBlock.Foreground = sourceBlock.Foreground;
        }
    }

    /// <summary>
    /// For each inherited property the new block supports, a springloaded value wins; otherwise the
    /// value comes from the nearest element with a local value on the path from the edge leaf up to
    /// the block. Example: a bold run inside an italic span gets its bold from the run and its
    /// italic from the span. The walk stops at blockNode, so values set above the block are not
    /// copied.
    /// </summary>
    private static void CopyInheritedProperties(
        TextNode blockNode,
        Block newBlock,
        bool leftSibling,
        IReadOnlyDictionary<AvaloniaProperty, object>? springloadedProperties = null)
    {
        // Both edge lookups return null for a childless block, in which case the block itself is
        // the reference and only its own local values are considered.
        var refNode = FindEdgeInlineOrNull(blockNode, leftSibling) ?? FindEdgeLeaf(blockNode, leftSibling) ?? blockNode;

        foreach (AvaloniaProperty prop in PropertyValueStore.Keys)
        {
            if (prop.Inherits && AvaloniaPropertyRegistry.Instance.IsRegistered(newBlock, prop))
            {
                if (springloadedProperties != null && springloadedProperties.TryGetValue(prop, out var value))
                {
                    newBlock.SetValue(prop, value, BindingPriority.LocalValue);
                }
                else
                {
                    for (var current = refNode; current is not null; current = current.Parent)
                    {
                        RichTextElement element = current.Materialize();
                        // IsSet limits the search to locally set values, so the first ancestor
                        // that actually sets the property decides, matching how inheritance
                        // resolves it.
                        if (element is not null && element.IsSet(prop))
                        {
                            newBlock.SetValue(prop, element.GetValue(prop), BindingPriority.LocalValue);
                            break;
                        }

                        if (ReferenceEquals(current, blockNode))
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds an empty run to the new paragraph carrying the inherited text properties of the
    /// reference inline (or the springloaded properties) that the paragraph itself cannot hold.
    /// </summary>
    private static void AppendInheritedRun(
        TextNode blockNode,
        Block newBlock,
        bool leftSibling,
        IReadOnlyDictionary<AvaloniaProperty, object>? springloadedProperties = null)
    {
        if (newBlock is not Paragraph paragraph)
        {
            return;
        }

        var refNode = (FindEdgeInlineOrNull(blockNode, leftSibling) ?? FindEdgeLeaf(blockNode, leftSibling) ?? blockNode).Materialize();
        if (refNode is null)
        {
            return;
        }

        var run = new RichRun(string.Empty);

        bool didEverSetAnything = false;
        foreach (AvaloniaProperty prop in PropertyValueStore.Keys)
        {
            if (prop.Inherits && // Textual inherited props only
                !AvaloniaPropertyRegistry.Instance.IsRegistered(newBlock, prop) &&   // Prop must not be registered on the Paragraph
                AvaloniaPropertyRegistry.Instance.IsRegistered(run, prop) &&    // Prop must be settable on the RichRun
                AvaloniaPropertyRegistry.Instance.IsRegistered(refNode, prop))  // Prop must be settable on the reference element
            {
                // Unlike CopyInheritedProperties this reads the reference's effective value,
                // including values it inherits, because the reference is materialized as an
                // element.
                object? value = springloadedProperties != null && springloadedProperties.TryGetValue(prop, out var springloaded) ?
                    springloaded :
                    refNode.GetValue(prop);

                // Values equal to what the run already has are skipped, so an empty run with no
                // differences never reaches the paragraph.
                if (!Object.Equals(value, run.GetValue(prop)))
                {
                    run.SetValue(prop, value, BindingPriority.LocalValue);
                    didEverSetAnything = true;
                }
            }
        }

        if (didEverSetAnything)
        {
            paragraph.Inlines.Add(run);
        }
    }

    /// <summary>
    /// Descends through the last child at each level when leftSibling is true, otherwise through
    /// the first child. Example: a block holding Span[Run "a", Run "b"] yields Run "b" for true and
    /// Run "a" for false. Returns null only when the node has no children.
    /// </summary>
    private static TextNode? FindEdgeLeaf(TextNode node, bool leftSibling)
    {
        if (!node.HasChildren)
        {
            return null;
        }

        var leafDescendant = node;
        while (leafDescendant.HasChildren)
        {
            var kids = leafDescendant.Children;
            leafDescendant = leftSibling ? kids[kids.Count - 1] : kids[0];
        }

        return leafDescendant;
    }

    private static TextNode? FindEdgeInlineOrNull(TextNode node, bool leftSibling)
    {
        if (!node.HasChildren)
        {
            return null;
        }

        return FindEdgeLeaf(node, leftSibling);
    }

    /// <summary>
    /// Moves the content of a list item out of its list, in place of the item.
    /// Items after it are moved into a new list that follows the extracted content.
    /// </summary>
    internal TextPointer? ExtractListItem(TextNode listItemNode)
    {
        if (listItemNode is null || listItemNode.Kind != TextDocumentNodeKind.ListItem)
        {
            return null;
        }

        var listNode = listItemNode.Parent;
        if (listNode is null || listNode.Kind != TextDocumentNodeKind.List)
        {
            return null;
        }

        var parentNode = listNode.Parent;
        if (parentNode is null)
        {
            return null;
        }

        int listIndex = listNode.GetIndexInParent();
        int listItemIndex = listItemNode.GetIndexInParent();
        int listItemCount = listNode.Children.Count;
        bool isFirst = listItemIndex == 0;
        bool isLast = listItemIndex == listItemCount - 1;

        // When items follow this one, the trailing items keep the list's marker style.
        TextMarkerStyle? markerStyle = null;
        // The style is read only when items follow, because only then is a replacement list built.
        // The attached List element is tried first, then the list's pending snapshot, and Disc is
        // used when neither gives one.
        if (!isLast)
        {
            markerStyle = (listNode.Owner as List)?.MarkerStyle;
            if (!markerStyle.HasValue)
            {
                markerStyle = (listNode.GetPendingSnapshot() as ListSnapshotNode)?.ListFormatting.MarkerStyle;
            }
        }

        using (BeginNodeChange(parentNode))
        {
            var movedChildren = new TextNode[listItemNode.Children.Count];
            // Detaching runs from the last child down, so the indices of children not yet detached
            // stay valid while the array keeps document order.
            for (int i = movedChildren.Length - 1; i >= 0; i--)
            {
                movedChildren[i] = DetachNodeForMove(listItemNode.Children[i]);
            }

            TextNode[]? trailingItems = null;
            if (!isLast)
            {
                int trailingCount = listItemCount - listItemIndex - 1;
                trailingItems = new TextNode[trailingCount];
                for (int i = trailingCount - 1; i >= 0; i--)
                {
                    trailingItems[i] = DetachNodeForMove(listNode.Children[listItemIndex + 1 + i]);
                }
            }

            // With its children already detached, the item is removed and empty ancestors are
            // pruned. This may remove the list itself, which the check below detects through a
            // null parent.
            RemoveNodeWithChildren(listItemNode, false, false);
            if (listNode.Parent != null)
            {
                PruneEmptyAncestors(listNode);
            }

            bool listRemoved = listNode.Parent == null;
            if (!listRemoved)
            {
                SyncAndRaiseNodeContentChanged(listNode);
            }

            // If the list is gone or the item was its first, the content goes where the list was,
            // otherwise right after the list that keeps the earlier items.
            int insertIndex = listRemoved || isFirst ? listIndex : listIndex + 1;
            for (int i = 0; i < movedChildren.Length; i++)
            {
                InsertNodeAt(parentNode, insertIndex + i, movedChildren[i], 0);
            }

            if (trailingItems != null && trailingItems.Length != 0)
            {
                int trailingIndex = insertIndex + movedChildren.Length;
                // Trailing items are placed directly after the last moved block, keeping the
                // original document order.
                InsertListNode(parentNode, trailingIndex, trailingItems, markerStyle.GetValueOrDefault(TextMarkerStyle.Disc));
            }

            // The caret goes to the start of the first block that was moved out of the item.
            return CreateStartPointer(movedChildren[0]);
        }
    }

    /// <summary>
    /// Wraps detached items in a new List node. Each item is given a contiguous relative span in
    /// order: lengths 3 and 5 give spans (0,3) and (3,5), and the list length 8. The list carries
    /// its marker style through a pending snapshot, because it is materialized only after it is
    /// inserted.
    /// </summary>
    private void InsertListNode(TextNode parentNode, int index, TextNode[] items, TextMarkerStyle markerStyle)
    {
        var listNode = new TextNode(TextDocumentNodeKind.List, new TextSpan(0, 0));
        var listFormatting = new ListFormatting { MarkerStyle = markerStyle };
        listNode.SetPendingSnapshot(new ListSnapshotNode(0, 0, BlockFormatting.Default, listFormatting, SnapshotNode.EmptyChildren, default(TextElementFormatting)), null);

        int offset = 0;
        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            int length = item.Span.Length;
            item.SetSpan(new TextSpan(offset, length));
            listNode.AppendChild(item);
            offset += length;
        }

        listNode.SetSpan(new TextSpan(0, offset));
        InsertNodeAt(parentNode, index, listNode, 0);
        listNode.Materialize();
        SyncLogicalTree(listNode);
    }

    /// <summary>
    /// Appends the text of the first paragraph of a list's first item to the given paragraph
    /// and removes that list paragraph.
    /// </summary>
    internal TextPointer? MergeParagraphIntoListItem(TextNode paragraphNode, TextNode listNode)
    {
        if (paragraphNode is null || paragraphNode.Kind != TextDocumentNodeKind.Paragraph)
        {
            return null;
        }

        if (listNode is null || listNode.Kind != TextDocumentNodeKind.List)
        {
            return null;
        }

        if (listNode.Children.Count == 0)
        {
            return null;
        }

        var firstItem = listNode.Children[0];
        if (firstItem.Kind != TextDocumentNodeKind.ListItem || firstItem.Children.Count == 0)
        {
            return null;
        }

        var firstChild = firstItem.Children[0];
        if (firstChild.Kind != TextDocumentNodeKind.Paragraph)
        {
            return null;
        }

        var parent = paragraphNode.Parent;
        if (parent is null)
        {
            return null;
        }

        int pointerOffset = paragraphNode.AbsoluteEndOffset;
        using (BeginNodeChange(parent))
        {
            int movedLength = firstChild.Span.Length;
            int paragraphLength = paragraphNode.Span.Length;
            int paragraphStart = paragraphNode.AbsoluteOffset;
            int sourceStart = firstChild.AbsoluteOffset;

            if (movedLength > 0)
            {
                var captured = TextBuffer.GetSegment(sourceStart, movedLength);
                // The text is copied to the end of the target paragraph first. This assumes the
                // list's paragraph lies after that point: with a paragraph at 0 of length 5 and a
                // source at 6 of length 4, the copy lands at 5 and the source moves to 10.
                TextBuffer.Insert(paragraphStart + paragraphLength, captured.GetMemory());
                paragraphNode.SetLength(paragraphLength + movedLength);
                ShiftOffsetsToRoot(parent, movedLength);

                int shiftedSourceStart = sourceStart + movedLength;
                // The source is removed at its shifted position, because the insertion above moved
                // it forward by movedLength.
                TextBuffer.Remove(shiftedSourceStart, movedLength);
            }

            // After the node removal the first item may be empty, and PruneEmptyAncestors can then
            // remove it and possibly the list.
            RemoveNodeWithChildren(firstChild, true, true);
            PruneEmptyAncestors(firstItem);
            return CreatePointerInNode(pointerOffset, LogicalDirection.Forward, paragraphNode);
        }
    }

    /// <summary>
    /// Splits a ListItem at the given position.
    /// At the start or at the end a new empty ListItem is inserted; in the middle the
    /// blocks after the split go into a new ListItem. Both ListItems remain in the same List.
    /// </summary>
    internal TextPointer InsertListItemAfter(TextNode listItemNode, TextPointer splitPosition)
    {
        if (listItemNode is null)
        {
            throw new ArgumentNullException(nameof(listItemNode));
        }

        if (splitPosition is null)
        {
            throw new ArgumentNullException(nameof(splitPosition));
        }

        if (listItemNode.Kind != TextDocumentNodeKind.ListItem)
        {
            throw new ArgumentException("Node must be a ListItem", nameof(listItemNode));
        }

        var listNode = listItemNode.Parent;
        if (listNode is null || listNode.Kind != TextDocumentNodeKind.List)
        {
            throw new InvalidOperationException("ListItem must have a List parent");
        }

        // Find the child block within the ListItem where the split should occur
        var blockNode = ResolveNodeAt(splitPosition);
        // The resolved block must belong to this very list item, not to an item of a nested list.
        if (blockNode is null || FindAncestorOfKind(blockNode, TextDocumentNodeKind.ListItem) != listItemNode)
        {
            throw new InvalidOperationException("Split position must be within the specified list item");
        }

        // Calculate the split offset within the block
        var blockStart = blockNode.AbsoluteOffset;
        var splitOffsetWithinBlock = splitPosition.Offset - blockStart;

        var blockLength = blockNode.Span.Length;
        var listItemIndex = listItemNode.GetIndexInParent();

        using (BeginNodeChange(listNode))
        {
            if (splitOffsetWithinBlock <= 0)
            {
                var newListItem = CreateListItemWithParagraph();
                InsertNodeAt(listNode, listItemIndex, newListItem, listItemNode.AbsoluteOffset);
                // New list items are built as bare nodes, so their elements are materialized and
                // the logical tree synced before formatting can be copied onto them.
                RebuildNodeTree(newListItem);

                // leftSibling is false here because the new item precedes the original, so the
                // leading edge supplies formatting and springloading is not applied.
                ApplyBlockFormatting(blockNode, newListItem.Children[0], false);

                return CreateStartPointer(blockNode);
            }

            bool isAtLastBlock = blockNode == listItemNode.Children[listItemNode.Children.Count - 1];
            bool isAtEnd = splitOffsetWithinBlock >= blockLength;
            if (isAtEnd && isAtLastBlock)
            {
                var newListItem = CreateListItemWithParagraph();
                int insertOffset = listItemNode.AbsoluteEndOffset;
                InsertNodeAt(listNode, listItemIndex + 1, newListItem, insertOffset);
                RebuildNodeTree(newListItem);

                ApplyBlockFormatting(blockNode, newListItem.Children[0], true);

                return CreateStartPointer(newListItem.Children[0]);
            }

            // Mid-block split: the blocks after the split point move into a new list item.
            var splitBlockIndex = blockNode.GetIndexInParent();
            // A split at the end of a non-last block also lands here; SplitBlockAtOffset then adds
            // an empty block after it, and that block moves into the new item with the rest.
            SplitBlockAtOffset(blockNode, splitOffsetWithinBlock);

            int firstMovedIndex = splitBlockIndex + 1;
            // Everything after the split block moves. Example: blocks P0 and P1 with a split
            // inside P0 give P0a, P0b, P1, so firstMovedIndex is 1 and two blocks move.
            int siblingsAfterCount = listItemNode.Children.Count - firstMovedIndex;
            if (siblingsAfterCount <= 0)
            {
                throw new InvalidOperationException("SplitBlockAtOffset did not produce a sibling block for InsertListItemAfter.");
            }

            var movingSiblings = new TextNode[siblingsAfterCount];
            for (int i = siblingsAfterCount - 1; i >= 0; i--)
            {
                movingSiblings[i] = DetachNodeForMove(listItemNode.Children[firstMovedIndex + i]);
            }

            var innerNewListItem = TextNodeFactory.CreateNode(TextDocumentNodeKind.ListItem, 0, 0);

            int movingSiblingOffset = 0;
            for (int i = 0; i < movingSiblings.Length; i++)
            {
                var sibling = movingSiblings[i];
                // Moved blocks get contiguous spans relative to the new item, which then takes the
                // total length as its own span.
                sibling.SetSpan(new TextSpan(movingSiblingOffset, sibling.Span.Length));
                innerNewListItem.AppendChild(sibling);
                movingSiblingOffset += sibling.Span.Length;
            }

            innerNewListItem.SetSpan(new TextSpan(0, movingSiblingOffset));
            InsertNodeAt(listNode, listItemIndex + 1, innerNewListItem, listItemNode.AbsoluteEndOffset);
            RebuildNodeTree(innerNewListItem);

            return CreateStartPointer(innerNewListItem.Children[0]);
        }
    }

    /// <summary>
    /// Both nodes have zero length, so inserting the pair shifts no text.
    /// </summary>
    private static TextNode CreateListItemWithParagraph()
    {
        var listItem = TextNodeFactory.CreateNode(TextDocumentNodeKind.ListItem, 0, 0);
        var paragraphNode = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
        listItem.AppendChild(paragraphNode);
        return listItem;
    }

    /// <summary>
    /// Applies the formatting of the source block to a newly created block.
    /// </summary>
    private void ApplyBlockFormatting(TextNode source, TextNode target, bool leftSibling)
    {
        if ((source.Owner ?? source.Materialize()) is not Block sourceElement)
        {
            return;
        }

        if ((target.Owner ?? target.Materialize()) is not Block targetElement)
        {
            return;
        }

        // Copy block-level formatting properties
        CopyBlockFormatting(sourceElement, targetElement);

        // Copy inherited text formatting properties
        var springLoadedProperties = leftSibling ? selection?.GetSpringloadProperties() : null;
        CopyInheritedProperties(source, targetElement, leftSibling, springLoadedProperties);
        AppendInheritedRun(source, targetElement, leftSibling, springLoadedProperties);
    }

    /// <summary>
    /// Materializes the subtree before syncing the logical tree, so the sync sees elements for
    /// every node.
    /// </summary>
    private static void RebuildNodeTree(TextNode node)
    {
        InvalidateBlockCache(node);
        SyncLogicalTree(node);
    }

    /// <summary>
    /// Pre-order recursion: each node is materialized before its children.
    /// </summary>
    private static void InvalidateBlockCache(TextNode node)
    {
        node.Materialize();
        foreach (TextNode child in node.Children)
        {
            InvalidateBlockCache(child);
        }
    }

    /// <summary>
    /// The node itself counts, so a ListItem passed in is returned unchanged.
    /// </summary>
    internal static TextNode? FindAncestorOfKind(TextNode? node, TextDocumentNodeKind kind)
    {
        for (; node != null; node = node.Parent)
        {
            if (node.Kind == kind)
            {
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Emptiness is measured by text length only, so a block holding only empty runs counts as
    /// empty.
    /// </summary>
    internal static bool IsNodeEmpty(TextNode node)
    {
        return node.Span.Length == 0;
    }

    /// <summary>
    /// Detached or root nodes are never reported as first, last or only children, since each check
    /// requires a parent.
    /// </summary>
    internal static bool IsFirstChild(TextNode node)
    {
        return node.Parent != null && node.GetIndexInParent() == 0;
    }

    internal static bool IsLastChild(TextNode node)
    {
        return node.Parent != null && node.GetIndexInParent() == node.Parent.Children.Count - 1;
    }

    internal static bool IsOnlyChild(TextNode node)
    {
        return node.Parent != null && node.Parent.Children.Count == 1;
    }

    /// <summary>
    /// Returns the existing first child as a Paragraph, or null when that child is another kind
    /// such as a table. A paragraph is created only when the root has no children.
    /// </summary>
    internal Paragraph? GetOrCreateFirstParagraph()
    {
        EnsureNotLoadingIncrementally();
        if (RootNode.Children.Count > 0)
        {
            var first = RootNode.Children[0];
            return (first.Owner ?? first.Materialize()) as Paragraph;
        }

        using (BeginChange())
        {
            TextPointer pointer = AppendParagraph(RootNode);
            var node = ResolveNodeAt(pointer);
            if (node == null)
            {
                return null;
            }

            return (node.Owner ?? node.Materialize()) as Paragraph;
        }
    }

    /// <summary>
    /// The paragraph goes after the container's last child at the container's end offset, so
    /// existing content keeps its offsets.
    /// </summary>
    private TextPointer AppendParagraph(TextNode container)
    {
        int insertOffset = container.AbsoluteOffset + container.Span.Length;
        using (BeginNodeChange(container))
        {
            var paragraph = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
            InsertNodeAt(container, container.Children.Count, paragraph, insertOffset);
            return CreateStartPointer(paragraph);
        }
    }

    /// <summary>
    /// Each scope method passes its field by reference, so the ChangeScope works on the document's
    /// flag itself rather than a copy.
    /// </summary>
    internal ChangeScope BeginCommittingScope()
    {
        return new ChangeScope(ref IsUndoSuspended2);
    }

    internal ChangeScope BeginNormalizingScope()
    {
        return new ChangeScope(ref isApplyingUndo);
    }

    internal ChangeScope BeginUndoSuspendScope()
    {
        return new ChangeScope(ref isInternalUpdate);
    }

    internal long ChangeVersion
    {
        get { return changeVersion; }
        private set { changeVersion = value; }
    }

    internal void IncrementChangeVersion()
    {
        ChangeVersion++;
    }

    internal TextNode RootNode
    {
        get { return rootNode; }
    }

    internal TextStore TextBuffer
    {
        get { return textBuffer; }
    }

    internal long ModificationStamp
    {
        get { return modificationStamp; }
        private set { modificationStamp = value; }
    }

    public int Length
    {
        get { return TextBuffer.Length; }
    }

    /// <summary>
    /// Assigning the same instance returns early. A new manager is copied to every page band and
    /// footnote sub-document created so far, so their edits share one undo history.
    /// </summary>
    public IUndoManager UndoManager
    {
        get { return undoManager; }
        set
        {
            if (undoManager == value)
            {
                return;
            }

            undoManager = value;

            if (pageBandCollection != null)
            {
                foreach (TextPageBand band in pageBandCollection)
                {
                    band.Document.UndoManager = value;
                }
            }

            if (footnotes != null)
            {
                foreach (TextFootnote footnote in footnotes)
                {
                    footnote.Document.UndoManager = value;
                }
            }
        }
    }

    /// <summary>
    /// Null when the assigned manager is some other IUndoManager implementation.
    /// </summary>
    internal Avalonia.Controls.Documents.Undo.UndoManager ConcreteUndoManager
    {
        get { return undoManager as Avalonia.Controls.Documents.Undo.UndoManager; }
    }

    internal FlowDocument OwnerFlowDocument
    {
        get { return flowDocument; }
        set { flowDocument = value; }
    }

    internal TextDocument ParentDocument
    {
        get { return parentDocument; }
        set { parentDocument = value; }
    }

    /// <summary>
    /// A document's role comes only from its root node's kind, not from how it was attached.
    /// </summary>
    internal bool IsPageBandDocument
    {
        get { return RootNode.Kind == TextDocumentNodeKind.PageBand; }
    }

    internal bool IsFootnoteDocument
    {
        get { return RootNode.Kind == TextDocumentNodeKind.Footnote; }
    }

    internal bool IsBandOrFootnoteDocument
    {
        get { return IsPageBandDocument || IsFootnoteDocument; }
    }

    /// <summary>
    /// Succeeds only for a band or footnote document listed in the owner's matching collection; any
    /// other document returns false. Reading the owner's PageBands or Footnotes creates that
    /// collection if it does not exist yet.
    /// </summary>
    internal bool IsRegisteredIn(TextDocument owner)
    {
        if (IsPageBandDocument)
        {
            foreach (TextPageBand band in owner.PageBands)
            {
                if (band.Document == this)
                {
                    return true;
                }
            }
        }
        else if (IsFootnoteDocument)
        {
            foreach (TextFootnote footnote in owner.Footnotes)
            {
                if (footnote.Document == this)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public TextFootnoteCollection Footnotes
    {
        get { return footnotes ?? (footnotes = new TextFootnoteCollection(this)); }
    }

    public event EventHandler FootnotesChanged;

    /// <summary>
    /// The pending change is marked and the event raised inside one BeginChange scope, so handlers
    /// run while the change is still open.
    /// </summary>
    internal void RaiseFootnotesChanged()
    {
        using (BeginChange())
        {
            MarkPendingChange();
            FootnotesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public TextPageBandCollection PageBands
    {
        get { return pageBandCollection ?? (pageBandCollection = new TextPageBandCollection(this)); }
    }

    public event EventHandler PageBandsChanged;

    /// <summary>
    /// Mirrors RaiseFootnotesChanged for page bands: the pending change and the event share one
    /// change scope.
    /// </summary>
    internal void RaisePageBandsChanged()
    {
        using (BeginChange())
        {
            MarkPendingChange();
            PageBandsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
