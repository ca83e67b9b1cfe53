/*
 * Inserts document snapshots at a text position and edits table structure: rows, columns, merged
 * and split cells. InsertSnapshot picks one of three insertion strategies. It can add whole
 * top-level blocks at a block boundary, split a paragraph and put the blocks between its halves,
 * or fall back to plain text. The first two build live nodes from snapshot nodes and then merge
 * paragraphs at the seams. The table methods read the materialized Table element for column
 * definitions and the cell grid. They change the TextNode tree through InsertNodeAt and
 * RemoveNodeWithChildren inside a BeginChange scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using SnapshotInline = Avalonia.Controls.Documents.Serialization.Snapshot.InlineSnapshotNode;

namespace Avalonia.Controls.Documents.TextModel;

public sealed partial class TextDocument
{
    /// <summary>
    /// Creates a copy of a snapshot node with a new start offset, length and child list, keeping
    /// the node's type-specific payload (formatting, hyperlink target, image data, field kind, note
    /// id and so on) plus its FormatMetadata and CustomData. The type checks run in order and the
    /// first match wins, so a node that would match several patterns is rebuilt by the earliest
    /// branch. Any type with no branch here throws, rather than silently losing data.
    /// </summary>
    internal static SnapshotNode RebuildSnapshotNode(SnapshotNode node, int startOffset, int length,
        SnapshotNodeChildren children)
    {
        if (node is RunSnapshotNode run)
        {
            // Each branch uses the node's own constructor so the rebuilt node keeps its concrete
            // type. The two side properties are not constructor arguments, so they are copied
            // after construction.
            var reconstructedRun = new RunSnapshotNode(startOffset, length, run.InlineFormatting!, children,
                run.TextElementFormatting);
            reconstructedRun.FormatMetadata = node.FormatMetadata;
            reconstructedRun.CustomData = node.CustomData;
            return reconstructedRun;
        }

        if (node is HyperlinkSnapshotNode hyperlink)
        {
            var reconstructedLink = new HyperlinkSnapshotNode(startOffset, length, hyperlink.InlineFormatting!,
                children, hyperlink.HyperlinkUri, hyperlink.HyperlinkTitle, hyperlink.TextElementFormatting);
            reconstructedLink.FormatMetadata = node.FormatMetadata;
            reconstructedLink.CustomData = node.CustomData;
            return reconstructedLink;
        }

        if (node is SnapshotInline inline)
        {
            var reconstructedInline = new SnapshotInline(inline.Kind, startOffset, length, inline.InlineFormatting!,
                children, inline.TextElementFormatting);
            reconstructedInline.FormatMetadata = node.FormatMetadata;
            reconstructedInline.CustomData = node.CustomData;
            return reconstructedInline;
        }

        if (node is ListSnapshotNode list)
        {
            var reconstructedList = new ListSnapshotNode(startOffset, length, list.BlockFormatting!,
                list.ListFormatting, children, list.TextElementFormatting);
            reconstructedList.FormatMetadata = node.FormatMetadata;
            reconstructedList.CustomData = node.CustomData;
            return reconstructedList;
        }

        if (node is TableSnapshotNode table)
        {
            var reconstructedTable = new TableSnapshotNode(startOffset, length, table.BlockFormatting!,
                table.TableFormatting, children, table.TextElementFormatting);
            reconstructedTable.FormatMetadata = node.FormatMetadata;
            reconstructedTable.CustomData = node.CustomData;
            return reconstructedTable;
        }

        if (node is SectionSnapshotNode section)
        {
            var reconstructedSection = new SectionSnapshotNode(startOffset, length, section.BlockFormatting,
                section.PageSetup, children, section.TextElementFormatting, section.PageBandReferences);
            reconstructedSection.FormatMetadata = node.FormatMetadata;
            reconstructedSection.CustomData = node.CustomData;
            return reconstructedSection;
        }

        if (node is PageNumberFieldSnapshotNode pageNumber)
        {
            var reconstructedPageNumber = new PageNumberFieldSnapshotNode(pageNumber.Kind, startOffset, length,
                children, pageNumber.FieldKind, pageNumber.TextElementFormatting);
            reconstructedPageNumber.FormatMetadata = node.FormatMetadata;
            reconstructedPageNumber.CustomData = node.CustomData;
            return reconstructedPageNumber;
        }

        if (node is FootnoteReferenceSnapshotNode footnoteReference)
        {
            var reconstructedReference = new FootnoteReferenceSnapshotNode(footnoteReference.Kind, startOffset,
                length, children, footnoteReference.NoteId, footnoteReference.TextElementFormatting);
            reconstructedReference.FormatMetadata = node.FormatMetadata;
            reconstructedReference.CustomData = node.CustomData;
            return reconstructedReference;
        }

        if (node is ImageSnapshotNode image)
        {
            var reconstructedImage = new ImageSnapshotNode(image.Kind, startOffset, length, children,
                image.ImageData, image.ImageMimeType, image.Width, image.Height, image.TextElementFormatting,
                image.AltText, image.SourceUri, image.Pixels);
            reconstructedImage.FormatMetadata = node.FormatMetadata;
            reconstructedImage.CustomData = node.CustomData;
            return reconstructedImage;
        }

        if (node is BlockSnapshotNode block)
        {
            var reconstructedBlock = new BlockSnapshotNode(block.Kind, startOffset, length, block.BlockFormatting!,
                children, block.TextElementFormatting);
            reconstructedBlock.FormatMetadata = node.FormatMetadata;
            reconstructedBlock.CustomData = node.CustomData;
            return reconstructedBlock;
        }

        // Reaching this point means none of the branches above matched the node's runtime type.
        throw new NotSupportedException($"No reconstruction constructor for snapshot node type '{node.GetType().Name}'. " +
                                        "Add one so range snapshots and paste normalization keep the node's offsets and data.");
    }

    /// <summary>
    /// Inserts a snapshot's text and node tree at position and returns a pointer just after the
    /// inserted content, or position itself when nothing is inserted. The position must come from
    /// this document, and incremental loading must not be in progress.
    /// </summary>
    internal TextPointer InsertSnapshot(TextPointer position, DocumentSnapshot snapshot)
    {
        if (position is null)
            throw new ArgumentNullException(nameof(position));
        if (snapshot is null)
            throw new ArgumentNullException(nameof(snapshot));
        if (!ReferenceEquals(position.TextDocument, this))
            throw new ArgumentException("Position must belong to this document", nameof(position));

        EnsureNotLoadingIncrementally();

        var snapshotRoot = snapshot.Root;
        // A snapshot with no text and no top-level children has nothing to insert, so the document
        // is left untouched.
        if (snapshot.TextLength == 0 && snapshotRoot.Children.Count == 0)
            return position;

        // Footnote references in the snapshot may be remapped before insertion. The flag records
        // whether that happened, so the footnote store is rebuilt only in that case.
        snapshot = RemapSnapshotFootnotes(snapshot, out bool footnotesRemapped);

        TextPointer result;
        // The strategies are tried from most to least structural. A block boundary or an empty
        // document takes whole blocks. A point strictly inside a non-empty top-level paragraph
        // splits that paragraph. Anything else, such as a point inside a table or other
        // non-paragraph block, gets the snapshot's plain-text form.
        if (TryGetInsertionPoint(position, out int blockIndex, out var startNode, out var insertAfterNode,
                out var insertBeforeNode))
            result = InsertSnapshotAsBlocks(snapshot, blockIndex, startNode, insertAfterNode, insertBeforeNode);
        else if (TryGetContainingParagraph(position, out var paragraphNode))
            result = InsertSnapshotIntoParagraph(position, paragraphNode, snapshot);
        else
            result = InsertPlainText(position, snapshot);

        // Runs after insertion so that the new reference nodes are in the tree when footnotes are
        // restored and reordered.
        if (footnotesRemapped)
        {
            RestoreFootnotesFromSnapshot(snapshot);
            ReorderFootnotes();
        }

        return result;
    }

    /// <summary>
    /// Inserts the snapshot's top-level children at blockIndex. It then joins a paragraph at either
    /// edge with a neighbouring paragraph, so that pasting at the end or start of a paragraph
    /// continues it instead of leaving a split line.
    /// </summary>
    private TextPointer InsertSnapshotAsBlocks(DocumentSnapshot snapshot, int blockIndex, TextNode? startNode,
        TextNode? insertAfterNode, TextNode? insertBeforeNode)
    {
        using (BeginChange())
        {
            var result = InsertSnapshotNodes(snapshot.Root.Children, snapshot, blockIndex,
                startNode, out var firstInserted, out var lastInserted);

            MergeAdjacentParagraphs(firstInserted, lastInserted, insertAfterNode, insertBeforeNode);

            return result;
        }
    }

    /// <summary>
    /// Splits paragraphNode at position and inserts the snapshot blocks between the two halves,
    /// then merges each seam. Example: pasting two paragraphs into "abc|def" gives "abc" merged
    /// with the first pasted paragraph, then "def" merged onto the last.
    /// </summary>
    private TextPointer InsertSnapshotIntoParagraph(TextPointer position, TextNode paragraphNode,
        DocumentSnapshot snapshot)
    {
        using (BeginChange())
        {
            // Sections that carry no formatting or data of their own are replaced by their
            // children, so their blocks can merge with the split paragraph's halves.
            var childrenToInsert = FlattenTransparentSections(snapshot.Root.Children);
            if (childrenToInsert.Count == 0)
                return position;

            var rootNode = RootNode;
            // After the split, the second half is expected to be the next sibling of paragraphNode
            // under the root.
            SplitAtPosition(position, false);
            int paragraphIndex = paragraphNode.GetIndexInParent();
            // If the paragraph is not a direct root child, or no sibling follows it after the
            // split, the block path cannot be used and the snapshot goes in as plain text.
            if (!ReferenceEquals(paragraphNode.Parent, rootNode) || paragraphIndex < 0 ||
                paragraphIndex + 1 >= rootNode.Children.Count)
                return InsertPlainText(position, snapshot);

            // Captured before insertion because the inserted blocks push the second half further
            // along in the child list.
            var nextNode = rootNode.Children[paragraphIndex + 1];
            int insertIndex = paragraphIndex + 1;
            var result = InsertSnapshotNodes(childrenToInsert, snapshot, insertIndex, null,
                out var firstInserted, out var lastInserted);
            MergeAdjacentParagraphs(firstInserted, lastInserted, paragraphNode, nextNode);

            return result;
        }
    }

    /// <summary>
    /// Joins the block before the insertion with the first inserted block when both are paragraphs.
    /// It also tries to join the block after the insertion with its new previous sibling when the
    /// following block is a paragraph. Either node may be null, for example at the start or end of
    /// the document.
    /// </summary>
    private void MergeAdjacentParagraphs(TextNode? firstInserted,
        TextNode? lastInserted, TextNode? insertAfterNode, TextNode? insertBeforeNode)
    {
        if (insertAfterNode != null && firstInserted != null &&
            insertAfterNode.Kind == TextDocumentNodeKind.Paragraph &&
            firstInserted.Kind == TextDocumentNodeKind.Paragraph)
            TryMergeWithNext(insertAfterNode);

        if (insertBeforeNode != null && insertBeforeNode.Kind == TextDocumentNodeKind.Paragraph)
            TryMergeWithPrevious(insertBeforeNode);
    }
    /// <summary>
    /// Decides whether position sits on a top-level block boundary. On success, blockIndex is the
    /// root child index to insert at. startNode is an empty sole block to be replaced.
    /// insertAfterNode and insertBeforeNode are paragraphs bordering the insertion that may later
    /// merge. It returns false when the position lies strictly inside a non-empty block.
    /// </summary>
    private bool TryGetInsertionPoint(TextPointer position, out int blockIndex,
        out TextNode? startNode, out TextNode? insertAfterNode, out TextNode? insertBeforeNode)
    {
        startNode = null;
        insertAfterNode = null;
        insertBeforeNode = null;

        var rootNode = RootNode;
        int blockCount = rootNode.Children.Count;

        // Empty document: insertion starts at index 0 with nothing to replace or merge.
        if (blockCount == 0)
        {
            blockIndex = 0;
            return true;
        }

        // A document whose only block is empty has that block replaced outright, so the pasted
        // content does not sit next to a stray empty block.
        if (blockCount == 1)
        {
            if (rootNode.Children[0].Span.Length == 0)
            {
                startNode = rootNode.Children[0];
                blockIndex = 0;
                return true;
            }
        }

        // Climbs from the pointer's node to its ancestor that is a direct root child. A null
        // result means the node is not under the root.
        var blockOwner = position.Node;
        while (blockOwner != null && !ReferenceEquals(blockOwner.Parent, rootNode))
            blockOwner = blockOwner.Parent;

        if (blockOwner == null)
        {
            blockIndex = -1;
            return false;
        }

        int blockOwnerIndex = blockOwner.GetIndexInParent();
        int childStart = blockOwner.AbsoluteOffset;
        int childLen = blockOwner.Span.Length;
        int childEnd = childStart + childLen;
        int posOffset = position.Offset;

        // A zero-length paragraph is inserted after and marked for merging. A zero-length block of
        // another kind is inserted before, with no merge.
        if (childLen == 0)
        {
            if (blockOwner.Kind == TextDocumentNodeKind.Paragraph)
            {
                blockIndex = blockOwnerIndex + 1;
                insertAfterNode = blockOwner;
                return true;
            }

            blockIndex = blockOwnerIndex;
            return true;
        }

        // Offsets here are absolute. Example: a block at 10 with length 5 spans 10 to 15. Position
        // 10 or less inserts before it, position 15 or more inserts after it, and anything from 11
        // to 14 is inside.
        if (posOffset <= childStart)
        {
            blockIndex = blockOwnerIndex;
            if (blockOwner.Kind == TextDocumentNodeKind.Paragraph)
                insertBeforeNode = blockOwner;
            return true;
        }

        if (posOffset >= childEnd)
        {
            blockIndex = blockOwnerIndex + 1;
            if (blockOwner.Kind == TextDocumentNodeKind.Paragraph)
                insertAfterNode = blockOwner;
            return true;
        }

        blockIndex = -1;
        return false;
    }

    /// <summary>
    /// Succeeds only when position is strictly inside a non-empty paragraph that is a direct root
    /// child. The edges of a paragraph and empty paragraphs are left to TryGetInsertionPoint.
    /// </summary>
    private bool TryGetContainingParagraph(TextPointer position, out TextNode paragraphNode)
    {
        paragraphNode = null!;

        var rootNode = RootNode;
        var blockOwner = position.Node;
        while (blockOwner != null && !ReferenceEquals(blockOwner.Parent, rootNode))
            blockOwner = blockOwner.Parent;

        if (blockOwner == null)
            return false;

        if (blockOwner.Kind != TextDocumentNodeKind.Paragraph)
            return false;

        int childStart = blockOwner.AbsoluteOffset;
        int childLen = blockOwner.Span.Length;

        if (childLen == 0)
            return false;

        int posOffset = position.Offset;
        if (posOffset <= childStart || posOffset >= childStart + childLen)
            return false;

        paragraphNode = blockOwner;
        return true;
    }

    /// <summary>
    /// Copies the snapshot's text store into the text buffer and builds one live node per snapshot
    /// child, placing them at consecutive root indexes from blockIndex. It reports the first and
    /// last inserted nodes for paragraph merging and returns a pointer at the end of the inserted
    /// text with backward direction. Example: insertion offset 10 with 5 characters gives a pointer
    /// at 15.
    /// </summary>
    private TextPointer InsertSnapshotNodes(IReadOnlyList<SnapshotNode> snapshotChildren,
        DocumentSnapshot snapshot, int blockIndex, TextNode? startNode,
        out TextNode? firstInserted, out TextNode? lastInserted)
    {
        firstInserted = null;
        lastInserted = null;

        var rootNode = RootNode;
        var insertText = snapshot.TextLength;
        int childCount = snapshotChildren.Count;

        using (BeginChange())
        {
            // The placeholder empty block is removed first, and since it was the only child,
            // insertion restarts at index 0.
            if (startNode != null)
            {
                RemoveNodeAndDetach(startNode, true);
                blockIndex = 0;
            }

            // Computed before any node is inserted, so the offset reflects the boundary in the
            // document as it was.
            int insertOffset = GetChildOffset(rootNode, blockIndex);

            // The text goes into the buffer first and the nodes are built and attached after. The
            // snapshot's offsets are relative to this store.
            if (insertText > 0 && snapshot.Store != null)
                TextBuffer.Insert(insertOffset, snapshot.Store);

            for (int i = 0; i < childCount; i++)
            {
                var snapshotNode = snapshotChildren[i];
                var node = BuildNodeTree(snapshotNode, null);

                int childIdx = blockIndex + i;
                // Indexes past the current end append, which covers insertion at the end of the
                // document.
                if (childIdx >= rootNode.Children.Count)
                    rootNode.AppendChild(node);
                else
                    rootNode.InsertChild(childIdx, node);

                // Attached before formatting is applied, so formatting is applied to a node that
                // already belongs to this document.
                node.AttachToDocument(this);

                ApplySnapshotFormatting(node, snapshotNode, null);

                if (i == 0)
                    firstInserted = node;
                if (i == childCount - 1)
                    lastInserted = node;
            }

            // Offsets are adjusted by the full inserted text length once, after all nodes are
            // placed.
            if (insertText > 0)
                ShiftOffsetsToRoot(rootNode, insertText);

            return CreatePointer(insertOffset + insertText, LogicalDirection.Backward);
        }
    }

    /// <summary>
    /// Returns the input list itself when it holds no transparent section, avoiding a copy.
    /// Otherwise it returns a new list where each transparent section is replaced in place by its
    /// direct children. Only one level is flattened, so a section nested inside a flattened one is
    /// added as it is.
    /// </summary>
    private static IReadOnlyList<SnapshotNode> FlattenTransparentSections(IReadOnlyList<SnapshotNode> nodes)
    {
        bool hasSection = false;
        for (int i = 0; i < nodes.Count; i++)
        {
            if (IsTransparentSection(nodes[i]))
            {
                hasSection = true;
                break;
            }
        }

        if (!hasSection)
            return nodes;

        var result = new List<SnapshotNode>(nodes.Count);
        for (int i = 0; i < nodes.Count; i++)
        {
            var child = nodes[i];
            if (IsTransparentSection(child))
            {
                var sectionChildren = child.Children;
                for (int j = 0; j < sectionChildren.Count; j++)
                {
                    result.Add(sectionChildren[j]);
                }
            }
            else
            {
                result.Add(child);
            }
        }

        return result;
    }

    /// <summary>
    /// A section counts as transparent only when it has no FormatMetadata, no CustomData, default
    /// element formatting and, if it is a block snapshot node, default block formatting. Removing
    /// such a section loses no stored data.
    /// </summary>
    private static bool IsTransparentSection(SnapshotNode node)
    {
        if (node.Kind != TextDocumentNodeKind.Section)
            return false;
        if (node.FormatMetadata != null || node.CustomData != null)
            return false;
        if (!Equals(node.TextElementFormatting, default(TextElementFormatting)))
            return false;
        if (node is BlockSnapshotNode blockNode && !Equals(blockNode.BlockFormatting, default(BlockFormatting)))
            return false;
        return true;
    }

    /// <summary>
    /// Returns the absolute offset at which a child inserted at childIndex would start. Example:
    /// children at offset 0 (length 4) and 4 (length 6). Index 1 gives 4, and index 2 or more gives
    /// 10, the end of the last child. Index 0 or less, or an empty parent, gives 0.
    /// </summary>
    private static int GetChildOffset(TextNode parentNode, int childIndex)
    {
        if (childIndex <= 0 || parentNode.Children.Count == 0)
            return 0;
        if (childIndex >= parentNode.Children.Count)
        {
            var last = parentNode.Children[parentNode.Children.Count - 1];
            return last.AbsoluteOffset + last.Span.Length;
        }
        return parentNode.Children[childIndex].AbsoluteOffset;
    }

    /// <summary>
    /// Fallback that serializes the whole snapshot as plain text and inserts it at the pointer's
    /// offset, node and direction. An empty result leaves the document unchanged.
    /// </summary>
    private TextPointer InsertPlainText(TextPointer position, DocumentSnapshot snapshot)
    {
        var serializer = new Serialization.PlainText.PlainTextSerializer();
        var plainText = serializer.Serialize(snapshot);
        if (string.IsNullOrEmpty(plainText))
            return position;

        using (BeginChange())
        {
            return InsertText(position.Offset, position.Node, position.LogicalDirection, plainText.AsMemory());
        }
    }

    /// <summary>
    /// Builds default formatting for a new table cell with thin black lines. Thickness takes left,
    /// top, right, bottom, so cells in the first column get a left edge and cells in the first row
    /// get a top edge. Every cell gets right and bottom edges, which stops shared lines from
    /// doubling. Example: row 0, column 2 gives left 0, top 1, right 1, bottom 1.
    /// </summary>
    private static BlockFormatting CreateTableCellFormatting(int rowIndex, int colIndex,
        int rowCount, int colCount)
    {
        double leftBorder = rowIndex == 0 ? 1.0 : 0.0;
        double topBorder = colIndex == 0 ? 1.0 : 0.0;

        return new BlockFormatting
        {
            BorderThickness = new Thickness(topBorder, leftBorder, 1.0, 1.0),
            BorderBrushArgb = 0xFF000000,
            Padding = new Thickness(4.0)
        };
    }
    /// <summary>
    /// The three finders return the nearest enclosing node of the given kind through
    /// FindAncestorOfKind, or null when there is none.
    /// </summary>
    internal static TextNode? FindTable(TextNode node)
    {
        return FindAncestorOfKind(node, TextDocumentNodeKind.Table);
    }
    internal static TextNode? FindTableRow(TextNode node)
    {
        return FindAncestorOfKind(node, TextDocumentNodeKind.TableRow);
    }
    internal static TextNode? FindTableCell(TextNode node)
    {
        return FindAncestorOfKind(node, TextDocumentNodeKind.TableCell);
    }
    /// <summary>
    /// Inserts a new rowCount by colCount table as the sibling right after afterBlockNode, starting
    /// at that block's end offset, and returns a pointer at the table's start. The block must have
    /// a parent, and both counts must be at least 1.
    /// </summary>
    internal TextPointer InsertTable(TextNode afterBlockNode, int rowCount, int colCount)
    {
        if (afterBlockNode is null)
            throw new ArgumentNullException(nameof(afterBlockNode));
        if (rowCount < 1)
            throw new ArgumentOutOfRangeException(nameof(rowCount));
        if (colCount < 1)
            throw new ArgumentOutOfRangeException(nameof(colCount));

        var parentNode = afterBlockNode.Parent
            ?? throw new InvalidOperationException("Block must have a parent.");

        int insertIndex = afterBlockNode.GetIndexInParent() + 1;
        int insertOffset = afterBlockNode.AbsoluteOffset + afterBlockNode.Span.Length;

        using (BeginChange())
        {
            var tableNode = CreateTableNode(rowCount, colCount);

            InsertNodeAt(parentNode, insertIndex, tableNode, insertOffset);
            return CreateStartPointer(tableNode);
        }
    }

    /// <summary>
    /// Same as InsertTable, but the new table goes after all root blocks, at the current document
    /// length.
    /// </summary>
    internal TextPointer AppendTable(int rowCount, int colCount)
    {
        if (rowCount < 1)
            throw new ArgumentOutOfRangeException(nameof(rowCount));
        if (colCount < 1)
            throw new ArgumentOutOfRangeException(nameof(colCount));

        int insertOffset = Length;

        using (BeginChange())
        {
            var tableNode = CreateTableNode(rowCount, colCount);

            InsertNodeAt(RootNode, RootNode.Children.Count, tableNode, insertOffset);

            return CreateStartPointer(tableNode);
        }
    }

    /// <summary>
    /// InsertRow copies the cell count and each cell's formatting from rowNode, so the new row
    /// matches its neighbour.
    /// </summary>
    internal TextPointer InsertRowAfter(TextNode rowNode)
    {
        return InsertRow(rowNode, true);
    }

    internal TextPointer InsertRowBefore(TextNode rowNode)
    {
        return InsertRow(rowNode, false);
    }

    /// <summary>
    /// Only a node of kind Table is accepted. Removal of the node and its content is left to
    /// DeleteNode.
    /// </summary>
    internal void RemoveTable(TextNode tableNode)
    {
        if (tableNode is null)
            throw new ArgumentNullException(nameof(tableNode));
        if (tableNode.Kind != TextDocumentNodeKind.Table)
            throw new ArgumentException("Node must be a Table.", nameof(tableNode));

        DeleteNode(tableNode);
    }

    internal void RemoveTableRow(TextNode rowNode)
    {
        if (rowNode is null)
            throw new ArgumentNullException(nameof(rowNode));
        if (rowNode.Kind != TextDocumentNodeKind.TableRow)
            throw new ArgumentException("Node must be a TableRow.", nameof(rowNode));

        DeleteNode(rowNode);
    }

    /// <summary>
    /// colIndex is the reference column. "After" inserts at colIndex + 1 and "before" at colIndex,
    /// so after column 2 the new column becomes index 3.
    /// </summary>
    internal void InsertColumnAfter(TextNode tableNode, int colIndex)
    {
        InsertColumn(tableNode, colIndex + 1);
    }

    internal void InsertColumnBefore(TextNode tableNode, int colIndex)
    {
        InsertColumn(tableNode, colIndex);
    }

    /// <summary>
    /// Removes the cell at child index colIndex from every row, then the matching column
    /// definition. colIndex is checked against the table's ColumnCount before any change.
    /// </summary>
    internal void RemoveColumn(TextNode tableNode, int colIndex)
    {
        if (tableNode is null)
            throw new ArgumentNullException(nameof(tableNode));
        if (tableNode.Kind != TextDocumentNodeKind.Table)
            throw new ArgumentException("Node must be a Table.", nameof(tableNode));

        var table = (tableNode.Materialize() as Table)
            ?? throw new InvalidOperationException("Table node must have a Table element.");

        if (colIndex < 0 || colIndex >= table.ColumnCount)
            throw new ArgumentOutOfRangeException(nameof(colIndex));

        var deletionRoot = FindDeletionRoot(tableNode);
        using (BeginChange())
        {
            // Row groups and rows are walked from the end, so pruning an emptied row or group does
            // not shift the indexes still to be visited.
            for (int rgIdx = tableNode.Children.Count - 1; rgIdx >= 0; rgIdx--)
            {
                var rgDoc = tableNode.Children[rgIdx];
                if (rgDoc.Kind != TextDocumentNodeKind.TableRowGroup) continue;

                for (int rowIdx = rgDoc.Children.Count - 1; rowIdx >= 0; rowIdx--)
                {
                    var rowDoc = rgDoc.Children[rowIdx];
                    if (rowDoc.Kind != TextDocumentNodeKind.TableRow) continue;

                    // Shorter rows without a cell at colIndex are skipped, but they still go
                    // through pruning.
                    if (colIndex < rowDoc.Children.Count)
                    {
                        var cellDoc = rowDoc.Children[colIndex];
                        RemoveNodeWithChildren(cellDoc, false, false);
                    }
                    PruneEmptyAncestors(rowDoc);
                }
                PruneEmptyAncestors(rgDoc);
            }

            PruneEmptyAncestors(tableNode);
            // The column definition is removed only when the table node is still attached after
            // pruning and has a definition at that index. The content-changed sync is raised only
            // in that case.
            if (tableNode.Parent != null && colIndex < table.Columns.Count)
            {
                table.Columns.RemoveAt(colIndex);
                SyncAndRaiseNodeContentChanged(tableNode);
            }
        }
    }

    /// <summary>
    /// Merges the cells covered by the selection's bounding region into its top-left cell. It moves
    /// the other cells' content there, removes those cells and sets the anchor's spans to the
    /// region size. It returns a pointer at the anchor's start, or null when fewer than two
    /// distinct cells of the table are involved.
    /// </summary>
    internal TextPointer? MergeCells(TextNode tableNode, IReadOnlyList<TableCell> selectedCells)
    {
        if (tableNode is null)
            throw new ArgumentNullException(nameof(tableNode));
        if (tableNode.Kind != TextDocumentNodeKind.Table)
            throw new ArgumentException("Node must be a Table.", nameof(tableNode));
        if (selectedCells is null)
            throw new ArgumentNullException(nameof(selectedCells));

        var table = (tableNode.Materialize() as Table)
            ?? throw new InvalidOperationException("Table node must have a Table element.");

        var cellGrid = TableLayoutHelper.BuildCellMap(table, out _, out _);

        var selectedSet = new HashSet<TableCell>();
        var selectedPositions = new List<CellSpan>();
        // Null entries, duplicates and cells missing from the grid map are ignored.
        foreach (var cell in selectedCells)
        {
            if (cell != null && selectedSet.Add(cell) && cellGrid.TryGetValue(cell, out var pos))
                selectedPositions.Add(pos);
        }

        if (selectedPositions.Count < 2)
            return null;

        // The merge region can cover cells that were not selected. Every cell whose grid position
        // lies inside it takes part in the merge.
        var bounds = TableLayoutHelper.GetMergeRegion(cellGrid, selectedPositions);

        var cellsSortedByPos = new List<KeyValuePair<TableCell, CellSpan>>();
        foreach (var kvp in cellGrid)
        {
            if (bounds.Contains(kvp.Value))
                cellsSortedByPos.Add(kvp);
        }

        if (cellsSortedByPos.Count < 2)
            return null;

        // Row-major order puts the top-left cell first. It becomes the anchor, and the other
        // cells' content is appended in reading order.
        cellsSortedByPos.Sort((left, right) =>
        {
            if (left.Value.Row == right.Value.Row)
                return left.Value.Column.CompareTo(right.Value.Column);
            return left.Value.Row.CompareTo(right.Value.Row);
        });

        var anchorCell = cellsSortedByPos[0].Key;
        var anchorNode = ((RichTextElement)anchorCell).Model
            ?? throw new InvalidOperationException("Anchor cell has no document node.");

        using (BeginChange())
        {
            bool hasContentToMerge = false;
            for (int j = 1; j < cellsSortedByPos.Count; j++)
            {
                if (HasContent(((RichTextElement)cellsSortedByPos[j].Key).Model))
                {
                    hasContentToMerge = true;
                    break;
                }
            }

            // If the anchor holds only one empty paragraph and some other cell has content, that
            // empty paragraph is removed first. Otherwise the merged text would start with a blank
            // line.
            if (hasContentToMerge && anchorNode.Children.Count == 1 &&
                anchorNode.Children[0].Kind == TextDocumentNodeKind.Paragraph)
            {
                if (anchorNode.Children[0].Span.Length == 0)
                {
                    RemoveNodeWithChildren(anchorNode.Children[0], true, true);
                }
            }

            for (int i = 1; i < cellsSortedByPos.Count; i++)
            {
                var sourceNode = ((RichTextElement)cellsSortedByPos[i].Key).Model;
                if (sourceNode != null)
                {
                    // Empty source cells are deleted without moving their single empty paragraph
                    // into the anchor.
                    if (HasContent(sourceNode))
                        MoveChildren(sourceNode, anchorNode);
                    RemoveNodeWithChildren(sourceNode, false, false);
                }
            }

            // Spans follow from the exclusive bounds. Example: rows 0 to 2 and columns 1 to 3
            // exclusive give RowSpan 2 and ColumnSpan 2.
            anchorCell.ColumnSpan = bounds.ColumnEndExclusive - bounds.ColumnStart;
            anchorCell.RowSpan = bounds.RowEndExclusive - bounds.RowStart;

            return CreateStartPointer(anchorNode);
        }
    }

    /// <summary>
    /// Turns a spanning cell back into single cells. It clears the cell's spans and adds empty
    /// cells to fill every grid slot the span covered, then returns a pointer at the original cell.
    /// It returns null when the cell is not in the table's grid or spans only one slot.
    /// </summary>
    internal TextPointer? SplitCell(TextNode tableNode, TableCell cell)
    {
        if (tableNode is null)
            throw new ArgumentNullException(nameof(tableNode));
        if (tableNode.Kind != TextDocumentNodeKind.Table)
            throw new ArgumentException("Node must be a Table.", nameof(tableNode));
        if (cell is null)
            throw new ArgumentNullException(nameof(cell));

        var table = (tableNode.Materialize() as Table)
            ?? throw new InvalidOperationException("Table node must have a Table element.");

        var cellGrid = TableLayoutHelper.BuildCellMap(table, out _, out _);
        if (!cellGrid.TryGetValue(cell, out var span))
            return null;

        if (span.RowSpan <= 1 && span.ColumnSpan <= 1)
            return null;

        var cellNode = ((RichTextElement)cell).Model
            ?? throw new InvalidOperationException("Cell has no document node.");

        // Despite its name, this list holds every row of the table in order across all row groups,
        // so it can be indexed by the grid row number.
        var rowGroups = new List<TableRow>();
        foreach (var rgItem in table.RowGroups)
        {
            foreach (var rItem in rgItem.Rows)
                rowGroups.Add(rItem);
        }

        // New cells copy the spanning cell's formatting, with the spans removed so they each fill
        // one slot.
        var newBlockFormatting = ReadTableCellFormatting(cellNode);
        newBlockFormatting.ColumnSpan = null;
        newBlockFormatting.RowSpan = null;

        using (BeginChange())
        {
            cell.ClearValue(TableCell.ColumnSpanProperty);
            cell.ClearValue(TableCell.RowSpanProperty);

            for (int r = span.Row; r < span.Row + span.RowSpan; r++)
            {
                // Rows past the end of the table are skipped, which stops a span reaching beyond
                // the last row from indexing out of range.
                if (r >= rowGroups.Count) break;
                var rowNode = ((RichTextElement)rowGroups[r]).Model;
                if (rowNode == null) continue;

                int insertIndex;
                int insertCount;

                // In the cell's own row, ColumnSpan - 1 cells go right after it, since the cell
                // keeps the first slot. Each later covered row gets ColumnSpan cells, placed after
                // the cells whose grid column is left of the span. Example: a cell at column 2
                // spanning 3 columns and 2 rows adds 2 cells after itself, and 3 cells in the next
                // row after that row's cells in columns 0 and 1.
                if (r == span.Row)
                {
                    insertIndex = cellNode.GetIndexInParent() + 1;
                    insertCount = span.ColumnSpan - 1;
                }
                else
                {
                    insertIndex = 0;
                    foreach (var rc in rowGroups[r].Cells)
                    {
                        if (cellGrid.TryGetValue(rc, out var pos) && pos.Column < span.Column)
                            insertIndex++;
                    }
                    insertCount = span.ColumnSpan;
                }

                for (int i = 0; i < insertCount; i++)
                {
                    InsertNodeAt(rowNode, insertIndex + i, CreateEmptyTableCellNode(newBlockFormatting), 0);
                }
            }

            return CreateStartPointer(cellNode);
        }
    }

    /// <summary>
    /// Whether a table cell node holds more than a single empty paragraph.
    /// </summary>
    private static bool HasContent(TextNode? cellNode)
    {
        if (cellNode == null)
            return false;

        if (cellNode.Children.Count > 1)
            return true;

        return cellNode.Children.Count == 1 && cellNode.Children[0].Span.Length > 0;
    }

    /// <summary>
    /// Returns the cell's index among its row's children. When earlier cells span several columns,
    /// this can differ from the cell's grid column.
    /// </summary>
    internal static int GetCellColumnIndex(TextNode cellNode)
    {
        if (cellNode is null)
            throw new ArgumentNullException(nameof(cellNode));
        if (cellNode.Kind != TextDocumentNodeKind.TableCell)
            throw new ArgumentException("Node must be a TableCell.", nameof(cellNode));

        return cellNode.GetIndexInParent();
    }
    internal static int GetRowCellCount(TextNode rowNode)
    {
        if (rowNode is null)
            throw new ArgumentNullException(nameof(rowNode));
        if (rowNode.Kind != TextDocumentNodeKind.TableRow)
            throw new ArgumentException("Node must be a TableRow.", nameof(rowNode));

        return rowNode.Children.Count;
    }

    /// <summary>
    /// Builds a row with as many cells as rowNode and the same per-cell formatting, then inserts it
    /// into the same row group directly below or above rowNode. It returns a pointer at the new
    /// row's start.
    /// </summary>
    private TextPointer InsertRow(TextNode rowNode, bool below)
    {
        if (rowNode is null)
            throw new ArgumentNullException(nameof(rowNode));
        if (rowNode.Kind != TextDocumentNodeKind.TableRow)
            throw new ArgumentException("Node must be a TableRow.", nameof(rowNode));

        var rgNode = rowNode.Parent;
        if (rgNode is null || rgNode.Kind != TextDocumentNodeKind.TableRowGroup)
            throw new InvalidOperationException("TableRow must have a TableRowGroup parent.");

        // This counts cells in the row, not rows; it sets the width of the new row.
        int rowCount = rowNode.Children.Count;
        int desiredRowIndex = rowNode.GetIndexInParent();
        int insertRow = below ? desiredRowIndex + 1 : desiredRowIndex;
        // Below inserts at the row's end offset and index + 1; above inserts at its start offset
        // and its own index.
        int insertOffset = below
            ? rowNode.AbsoluteOffset + rowNode.Span.Length
            : rowNode.AbsoluteOffset;

        var tableNode = rgNode.Parent
            ?? throw new InvalidOperationException("TableRowGroup must have a Table parent.");

        BlockFormatting[] cellFormattings = new BlockFormatting[rowCount];
        for (int c = 0; c < rowCount; c++)
        {
            cellFormattings[c] = ReadTableCellFormatting(rowNode.Children[c]);
        }

        using (BeginChange())
        {
            var newRow = CreateRowFromFormatting(rowCount, cellFormattings);

            InsertNodeAt(rgNode, insertRow, newRow, insertOffset);
            return CreateStartPointer(newRow);
        }
    }
    /// <summary>
    /// Adds a star-width column definition at colIndex, or at the end if colIndex is past the last
    /// definition. It then inserts one empty cell per row at that child index, clamped to the row's
    /// cell count.
    /// </summary>
    private void InsertColumn(TextNode tableNode, int colIndex)
    {
        if (tableNode is null)
            throw new ArgumentNullException(nameof(tableNode));
        if (tableNode.Kind != TextDocumentNodeKind.Table)
            throw new ArgumentException("Node must be a Table.", nameof(tableNode));

        var table = (tableNode.Materialize() as Table)
            ?? throw new InvalidOperationException("Table node must have a Table element.");

        using (BeginChange())
        {
            var newColumn = new TableColumn
            {
                Width = new Avalonia.Controls.GridLength(1, Avalonia.Controls.GridUnitType.Star),
            };

            if (colIndex >= table.Columns.Count)
                table.Columns.Add(newColumn);
            else
                table.Columns.Insert(colIndex, newColumn);

            for (int rgIdx = 0; rgIdx < tableNode.Children.Count; rgIdx++)
            {
                var rgDoc = tableNode.Children[rgIdx];
                if (rgDoc.Kind != TextDocumentNodeKind.TableRowGroup) continue;

                for (int rowIdx = 0; rowIdx < rgDoc.Children.Count; rowIdx++)
                {
                    var rowDoc = rgDoc.Children[rowIdx];
                    if (rowDoc.Kind != TextDocumentNodeKind.TableRow) continue;

                    int rowCellCount = rowDoc.Children.Count;
                    // Rows shorter than colIndex get the new cell appended. Example: colIndex 5 in
                    // a row of 3 cells inserts at index 3, at the end offset of cell 2.
                    int effectiveColIndex = Math.Min(colIndex, rowCellCount);

                    int insertOffset;
                    if (effectiveColIndex < rowCellCount)
                        insertOffset = rowDoc.Children[effectiveColIndex].AbsoluteOffset;
                    else if (rowCellCount > 0)
                    {
                        var last = rowDoc.Children[rowCellCount - 1];
                        insertOffset = last.AbsoluteOffset + last.Span.Length;
                    }
                    else
                        insertOffset = rowDoc.AbsoluteOffset;

                    // The new cell copies formatting from its left neighbour. At index 0 it copies
                    // the first cell. An empty row falls back to default formatting.
                    int sourceIndex = effectiveColIndex > 0
                        ? effectiveColIndex - 1
                        : (rowCellCount > 0 ? 0 : -1);

                    BlockFormatting inheritedFormatting = sourceIndex >= 0
                        ? ReadTableCellFormatting(rowDoc.Children[sourceIndex])
                        : BlockFormatting.Default;

                    var cellNode = CreateEmptyTableCellNode(inheritedFormatting);
                    InsertNodeAt(rowDoc, effectiveColIndex, cellNode, insertOffset);
                }
            }
        }
    }

    /// <summary>
    /// Builds a detached table node with colCount equal star-width columns and a single row group
    /// of rowCount rows. Each row holds empty cells with the border layout from
    /// CreateTableCellFormatting. Spans start at zero and offsets are set when InsertNodeAt places
    /// the node.
    /// </summary>
    private static TextNode CreateTableNode(int rowCount, int colCount)
    {
        var builder = ImmutableArray.CreateBuilder<TableColumnWidth>(colCount);
        for (int c = 0; c < colCount; c++)
        {
            builder.Add(new TableColumnWidth(1.0, Avalonia.Controls.GridUnitType.Star));
        }

        var tableNode = new TextNode(TextDocumentNodeKind.Table, new TextSpan(0, 0));

        var tableFormatting = new TableFormatting
        {
            Columns = builder.MoveToImmutable().ToArray()
        };

        // The table's formatting, including column widths, is attached as a pending snapshot node
        // with no children.
        tableNode.SetPendingSnapshot(new TableSnapshotNode(0, 0, BlockFormatting.Default,
            tableFormatting, SnapshotNode.EmptyChildren, default(TextElementFormatting)), null);

        var rowGroupNode = new TextNode(TextDocumentNodeKind.TableRowGroup, new TextSpan(0, 0));

        for (int r = 0; r < rowCount; r++)
        {
            var rowNode = CreateRow(r, rowCount, colCount);
            rowGroupNode.AppendChild(rowNode);
        }

        tableNode.AppendChild(rowGroupNode);
        return tableNode;
    }

    private static TextNode CreateEmptyRow(int colCount)
    {
        return CreateRowFromFormatting(colCount, null);
    }

    /// <summary>
    /// Builds one row of empty cells. Each cell's borders depend on its row and column position.
    /// </summary>
    private static TextNode CreateRow(int rowIndex, int rowCount, int colCount)
    {
        var rowNode = new TextNode(TextDocumentNodeKind.TableRow, new TextSpan(0, 0));

        for (int c = 0; c < colCount; c++)
        {
            var cellFormatting = CreateTableCellFormatting(rowIndex, c, rowCount, colCount);
            var cellNode = CreateEmptyTableCellNode(cellFormatting);
            rowNode.AppendChild(cellNode);
        }

        return rowNode;
    }

    /// <summary>
    /// Builds a row of colCount empty cells. Cell c takes cellFormattings[c] when present, and
    /// BlockFormatting.Default when the array is null or shorter than colCount.
    /// </summary>
    private static TextNode CreateRowFromFormatting(int colCount, BlockFormatting[]? cellFormattings)
    {
        var rowNode = new TextNode(TextDocumentNodeKind.TableRow, new TextSpan(0, 0));

        for (int c = 0; c < colCount; c++)
        {
            var formatting = cellFormattings != null && c < cellFormattings.Length
                ? cellFormattings[c]
                : BlockFormatting.Default;

            var cellNode = CreateEmptyTableCellNode(formatting);
            rowNode.AppendChild(cellNode);
        }

        return rowNode;
    }

    private static TextNode CreateDefaultCell()
    {
        return CreateEmptyTableCellNode(BlockFormatting.Default);
    }
}
