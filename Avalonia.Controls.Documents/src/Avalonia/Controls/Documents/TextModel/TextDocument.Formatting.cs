/*
 * Provides the formatting and structural edits of the document's node tree, and its conversion to
 * and from snapshots. Formatting edits clear properties over a range, unwrap formatting spans, and
 * merge a span into an adjacent sibling span whose type and locally set properties match. Property
 * changes go to undo through RecordPropertyChange, which is shaped by the batch depth, the
 * notification-suspension counter and the apply-undo and internal-update flags. DeleteRange
 * removes text from the buffer and nodes from the tree, may merge the two end paragraphs, and then
 * picks a caret position from a chain of fallbacks. Snapshots are rebuilt into live trees whose
 * child positions come from sibling lengths, and range snapshots are rebased so the range starts
 * at offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel
{
    public sealed partial class TextDocument
    {
        /// <summary>
        /// Walks the inlines of the span recursively and clears the property wherever a nested
        /// RichSpan or RichRun sets it locally. The span passed in is not cleared itself, only its
        /// descendants. A null span does nothing, and inlines that are neither spans nor runs are
        /// skipped.
        /// </summary>
        internal static void ClearPropertyFromSpans(RichSpan? span, AvaloniaProperty targetProperty)
        {
            if (span == null)
            {
                return;
            }

            foreach (var child in span.Inlines)
            {
                if (child is RichSpan childSpan)
                {
                    if (childSpan.IsSet(targetProperty))
                    {
                        childSpan.ClearValue(targetProperty);
                    }

                    // Recurses even when the child span did not set the property, because a deeper
                    // descendant may still set it.
                    ClearPropertyFromSpans(childSpan, targetProperty);
                }
                else if (child is RichRun childRun && childRun.IsSet(targetProperty))
                {
                    childRun.ClearValue(targetProperty);
                }
            }
        }

        internal void MergeAtOffset(int changeOffset)
        {
            // Does at most one merge, around the node found at the offset. A null result is
            // ignored by TryMergeWithNeighbors.
            TryMergeWithNeighbors(FindNodeAtOffset(changeOffset));
        }

        internal void MergeAtOffsetWithin(int changeOffset, TextNode changedNode)
        {
            // The range check includes both ends, so the offset may equal the end. Example: a node
            // at 10 with length 5 covers offsets 10 to 15 and is used directly, while offset 16
            // falls back to FindNodeAtOffset.
            var changedStart = changedNode.AbsoluteOffset;
            var changedEnd = changedStart + changedNode.Span.Length;
            if (changeOffset >= changedStart && changeOffset <= changedEnd)
            {
                TryMergeWithNeighbors(changedNode);
            }
            else
            {
                TryMergeWithNeighbors(FindNodeAtOffset(changeOffset));
            }
        }

        /// <summary>Merges the span owning the node with a neighbouring span of the same formatting.</summary>
        private void TryMergeWithNeighbors(TextNode? node)
        {
            // The candidate for merging is the node's parent, not the node itself, so a node
            // without a parent cannot be merged.
            if (node?.Parent == null)
            {
                return;
            }

            var leaf = node.Parent;
            if (leaf.Owner is not RichSpan span)
            {
                return;
            }

            // Merging needs the parent of the span node, because neighbours are looked up among
            // that parent's children.
            var root = leaf.Parent;
            if (root == null)
            {
                return;
            }

            // The previous sibling is tried first, and the method returns after one merge. A span
            // that matches both neighbours is therefore joined only to the previous one, and the
            // next sibling stays separate.
            var index = leaf.GetIndexInParent();
            if (index > 0)
            {
                var previous = root.Children[index - 1];
                if (previous.Owner is RichSpan previousSpan && HaveSameFormatting(previousSpan, span))
                {
                    MergeSpans(previous, leaf);
                    return;
                }
            }

            if (index + 1 < root.Children.Count)
            {
                var next = root.Children[index + 1];
                if (next.Owner is RichSpan nextSpan && HaveSameFormatting(span, nextSpan))
                {
                    // The current span stays on the left, so it survives and absorbs the next
                    // span.
                    MergeSpans(leaf, next);
                }
            }
        }

        /// <summary>Clears formatting over a range. Clearable span wrappers are removed after formatting.</summary>
        internal void ClearCharacterFormatting(int startOffset, int endOffset)
        {
            // Negative, past-the-end, empty or reversed ranges are ignored without an error.
            if (startOffset < 0 || endOffset > Length || startOffset >= endOffset)
            {
                return;
            }

            // The list keeps the order of discovery and the set removes duplicates, because many
            // nodes in the range can share the same ancestor wrappers.
            var nodesToRemove = new List<TextNode>();
            var nodesToRemoveSet = new HashSet<TextNode>();

            var enumerator = CreateRangeScope(startOffset, endOffset).GetEnumerator2();
            try
            {
                while (enumerator.MoveNext())
                {
                    var paragraphNode = enumerator.Current.Item1;
                    // Properties are cleared directly on the owner of each enumerated first node,
                    // before the ancestor wrappers are looked at.
                    ClearTextElementProperties(paragraphNode.Owner);

                    // Only the inline ancestors up to the nearest paragraph are examined, not
                    // including that paragraph. The walk also stops at the top of the tree.
                    for (var cur = paragraphNode.Parent; cur != null && cur.Kind != TextDocumentNodeKind.Paragraph; cur = cur.Parent)
                    {
                        // An ancestor is queued if its owner is a RichSpan other than these five
                        // types, or if it is RichBold, RichItalic or RichUnderline.
                        // RichSuperscript and RichSubscript owners, and owners that are not spans,
                        // stay in place. A wrapper is queued whenever any node in the range lies
                        // under it, even if the wrapper extends past the range.
                        if (cur.Owner is RichSpan &&
                            cur.Owner is not RichBold &&
                            cur.Owner is not RichItalic &&
                            cur.Owner is not RichUnderline &&
                            cur.Owner is not RichSuperscript &&
                            cur.Owner is not RichSubscript)
                        {
                            if (nodesToRemoveSet.Add(cur))
                            {
                                nodesToRemove.Add(cur);
                            }
                        }
                        else if (cur.Owner is RichBold or RichItalic or RichUnderline)
                        {
                            if (nodesToRemoveSet.Add(cur))
                            {
                                nodesToRemove.Add(cur);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Disposal is in a finally block so the enumerator is released even when clearing
                // a property throws.
                enumerator.Dispose();
            }

            // Sorts deepest first, so inner wrappers are unwrapped before the wrappers that
            // contain them. Example: a node at depth 5 is handled before one at depth 3. The
            // comparer recomputes depths from the current parent chains.
            nodesToRemove.Sort((left, right) => GetDepth(right).CompareTo(GetDepth(left)));

            foreach (var node in nodesToRemove)
            {
                // Unwrapping happens only after enumeration has finished, so the tree is not
                // restructured while the range scope is still being walked.
                UnwrapSpan(node);
            }
        }

        /// <summary>
        /// Clears nine RichTextElement properties on any element, plus three RichInline properties
        /// when the element is a RichInline. Each IsSet check skips ClearValue for properties that
        /// are not set locally. A null owner is ignored.
        /// </summary>
        private static void ClearTextElementProperties(AvaloniaObject? element)
        {
            if (element == null)
            {
                return;
            }

            if (element.IsSet(RichTextElement.FontFamilyProperty))
            {
                element.ClearValue(RichTextElement.FontFamilyProperty);
            }

            if (element.IsSet(RichTextElement.FontSizeProperty))
            {
                element.ClearValue(RichTextElement.FontSizeProperty);
            }

            if (element.IsSet(RichTextElement.FontWeightProperty))
            {
                element.ClearValue(RichTextElement.FontWeightProperty);
            }

            if (element.IsSet(RichTextElement.FontStyleProperty))
            {
                element.ClearValue(RichTextElement.FontStyleProperty);
            }

            if (element.IsSet(RichTextElement.FontStretchProperty))
            {
                element.ClearValue(RichTextElement.FontStretchProperty);
            }

            if (element.IsSet(RichTextElement.FontFeaturesProperty))
            {
                element.ClearValue(RichTextElement.FontFeaturesProperty);
            }

            if (element.IsSet(RichTextElement.ForegroundProperty))
            {
                element.ClearValue(RichTextElement.ForegroundProperty);
            }

            if (element.IsSet(RichTextElement.BackgroundProperty))
            {
                element.ClearValue(RichTextElement.BackgroundProperty);
            }

            if (element.IsSet(RichTextElement.LetterSpacingProperty))
            {
                element.ClearValue(RichTextElement.LetterSpacingProperty);
            }

            if (element is RichInline)
            {
                if (element.IsSet(RichInline.TextDecorationsProperty))
                {
                    element.ClearValue(RichInline.TextDecorationsProperty);
                }

                if (element.IsSet(RichInline.UnderlineStyleProperty))
                {
                    element.ClearValue(RichInline.UnderlineStyleProperty);
                }

                if (element.IsSet(RichInline.BaselineAlignmentProperty))
                {
                    element.ClearValue(RichInline.BaselineAlignmentProperty);
                }
            }
        }

        private static bool HaveSameFormatting(RichSpan left, RichSpan right)
        {
            // The exact runtime types must match, so spans of different wrapper classes never
            // merge, even when all their properties agree.
            if (left.GetType() != right.GetType())
            {
                return false;
            }

            // Compares the same twelve properties that ClearTextElementProperties clears, stopping
            // at the first difference.
            return HaveSameProperty(left, right, RichTextElement.FontFamilyProperty) &&
                   HaveSameProperty(left, right, RichTextElement.FontSizeProperty) &&
                   HaveSameProperty(left, right, RichTextElement.FontWeightProperty) &&
                   HaveSameProperty(left, right, RichTextElement.FontStyleProperty) &&
                   HaveSameProperty(left, right, RichTextElement.FontStretchProperty) &&
                   HaveSameProperty(left, right, RichTextElement.FontFeaturesProperty) &&
                   HaveSameProperty(left, right, RichTextElement.ForegroundProperty) &&
                   HaveSameProperty(left, right, RichTextElement.BackgroundProperty) &&
                   HaveSameProperty(left, right, RichTextElement.LetterSpacingProperty) &&
                   HaveSameProperty(left, right, RichInline.TextDecorationsProperty) &&
                   HaveSameProperty(left, right, RichInline.UnderlineStyleProperty) &&
                   HaveSameProperty(left, right, RichInline.BaselineAlignmentProperty);
        }

        /// <summary>
        /// Compares local set state, not effective values. If both sides are unset they count as
        /// equal, even when their inherited values differ. If only one side is set they count as
        /// different, even when the values coincide. Example: FontSize set to 12 on the left and
        /// inherited as 12 on the right gives false.
        /// </summary>
        private static bool HaveSameProperty(AvaloniaObject left, AvaloniaObject right, AvaloniaProperty property)
        {
            var leftIsSet = left.IsSet(property);
            var rightIsSet = right.IsSet(property);
            if (leftIsSet != rightIsSet)
            {
                return false;
            }

            if (!leftIsSet)
            {
                return true;
            }

            var leftValue = left.GetValue(property);
            var rightValue = right.GetValue(property);
            // Uses static object.Equals, so values match only when their type's Equals says so.
            // Two distinct instances without value equality count as different.
            return Equals(leftValue, rightValue);
        }

        /// <summary>
        /// Moves the children of <paramref name="right"/> into <paramref name="left"/>, extends
        /// <paramref name="left"/> by their length and drops <paramref name="right"/> from the tree.
        /// </summary>
        private void MergeSpans(TextNode left, TextNode right)
        {
            // Both nodes must be owned by spans, and the left one must have a parent, otherwise
            // nothing changes.
            if (left.Owner is not RichSpan)
            {
                return;
            }

            if (right.Owner is not RichSpan rightSpan)
            {
                return;
            }

            var parent = left.Parent;
            if (parent == null)
            {
                return;
            }

            // The left length is captured before any child moves, so every moved child is shifted
            // by the same amount. Example: with left length 5, a right child at relative start 2
            // with length 3 becomes start 7 with length 3.
            var leftLength = left.Span.Length;
            var childCnt = right.Children.Count;
            for (var i = 0; i < childCnt; i++)
            {
                // Index 0 is always taken because RemoveChild shrinks the list. The count was
                // captured before the loop for that reason.
                var child = right.Children[0];
                right.RemoveChild(child);
                var newChildStartOffset = leftLength + child.Span.RelativeStart;
                child.SetSpan(new TextSpan(newChildStartOffset, child.Span.Length));
                left.AppendChild(child);
            }

            var rightLength = right.Span.Length;
            // The left span keeps its start and grows by the right span's length. Because the
            // callers pass adjacent siblings, later siblings keep their positions.
            left.SetSpan(new TextSpan(left.Span.RelativeStart, leftLength + rightLength));

            // The right node is removed from the tree and its element is detached. Then the
            // logical children of the parent and of the grown span are synced, listeners are
            // notified, and the cached offsets under the left span are invalidated.
            parent.RemoveChild(right);
            DetachElement(rightSpan);

            SyncLogicalChildren(parent);
            SyncLogicalChildren(left);
            NotifyStructureChanged();
            left.InvalidateOffsets();
        }

        /// <summary>
        /// Counts the node and every ancestor, so a parentless node gives 1 and null gives 0.
        /// </summary>
        private static int GetDepth(TextNode? node)
        {
            var depth = 0;
            while (node != null)
            {
                depth++;
                node = node.Parent;
            }

            return depth;
        }

        internal event Action<TextNode, AvaloniaPropertyChangedEventArgs> ContentChanged
        {
            // Subscribing to ContentChanged attaches the handler straight to the
            // ContentInvalidated delegate, so both names share one handler list.
            add => ContentInvalidated += value;
            remove => ContentInvalidated -= value;
        }

        internal void RaisePropertyChanged(RichTextElement element, AvaloniaPropertyChangedEventArgs e)
        {
            var node = element.Model;
            // Handlers run only for elements that have a model node, but the change is recorded
            // for undo in every case.
            if (node != null && ContentInvalidated != null)
            {
                ContentInvalidated.Invoke(node, e);
            }

            RecordPropertyChange(element, e);
        }

        internal IDisposable SuspendNotifications()
        {
            // While this counter is above zero, RecordPropertyChange still marks a pending change
            // but creates no undo entries.
            pendingOffset++;
            return new EditScope(this);
        }

        /// <summary>Records a property change for undo, merging repeated changes while a batch is open.</summary>
        internal void RecordPropertyChange(AvaloniaObject element, AvaloniaPropertyChangedEventArgs e)
        {
            // Changes made while undo is being applied, or during internal updates, are dropped
            // completely and do not even mark a pending change.
            var shouldRecord = !isApplyingUndo && !isInternalUpdate;
            // A separate undo entry also needs undo to be unsuspended and the
            // notification-suspension counter to be zero.
            var shouldAppendAsSeparateEntry = shouldRecord && !IsUndoSuspended2 && pendingOffset == 0;
            if (!shouldRecord)
            {
                return;
            }

            // Inside a batch, each element and property pair gets a single entry. Later changes
            // replace only its new value, so undo returns to the value from before the batch.
            // Example: FontSize going 10, then 12, then 14 in one batch leaves one unit from 10 to
            // 14.
            if (batchDepth > 0)
            {
                if (shouldAppendAsSeparateEntry)
                {
                    // The batch collections are allocated on first use.
                    pendingChanges ??= [];
                    pendingChangeIndex ??= [];

                    var key = (element, e.Property);
                    if (pendingChangeIndex.TryGetValue(key, out var existingIndex))
                    {
                        // The index dictionary points at the entry's list position, so the entry
                        // is updated in place and the order of first changes is kept.
                        pendingChanges[existingIndex] = pendingChanges[existingIndex].WithNewValue(e.NewValue);
                    }
                    else
                    {
                        pendingChangeIndex[key] = pendingChanges.Count;
                        pendingChanges.Add(new PropertyChangeUndoUnit(element, e.Property, e.OldValue, e.NewValue));
                    }
                }

                // The pending flag is set even when no entry was recorded.
                hasPendingChange = true;
                return;
            }

            // Outside a batch, the single record is wrapped in its own change scope. With no
            // UndoManager nothing is recorded, but the pending flag is still set.
            using (BeginChange())
            {
                if (shouldAppendAsSeparateEntry)
                {
                    var record = new PropertyChangeUndoUnit(element, e.Property, e.OldValue, e.NewValue);
                    UndoManager?.Record(record);
                }

                hasPendingChange = true;
            }
        }

        /// <summary>
        /// Deletes the content of a selection and returns the position where the caret should be placed.
        /// </summary>
        internal TextPointer DeleteRange(TextRange selection, bool mergeBlocks)
        {
            EnsureNotLoadingIncrementally();

            var start = selection.Start;
            var end = selection.End;

            // Block ancestors of both ends decide between an in-block deletion and a cross-block
            // deletion.
            var leftNode = FindFirstBlockAncestor(start.AdjacentNode);
            var rightNode = FindFirstBlockAncestor(end.AdjacentNode);

            // A collapsed or reversed selection inside one block, or one with an unresolved block,
            // deletes nothing and returns a forward pointer at the start.
            if (start.Offset >= end.Offset && (leftNode == rightNode || leftNode == null || rightNode == null))
            {
                return CreatePointerInNode(start.Offset, LogicalDirection.Forward, start.AdjacentNode);
            }

            // When both ends share a block, or a block is missing, the method deletes plain text.
            // It returns a backward pointer in the left block if that block is still attached, and
            // a pointer by offset otherwise.
            if (leftNode == rightNode || leftNode == null || rightNode == null)
            {
                using (BeginChange())
                {
                    DeleteText(start.Offset, end.Offset - start.Offset, start.AdjacentNode);
                    return leftNode?.Parent != null
                        ? CreatePointerInNode(start.Offset, LogicalDirection.Backward, leftNode)
                        : CreatePointer(start.Offset, LogicalDirection.Backward);
                }
            }

            // Measured before anything is removed. The paragraphs need merging only when the
            // selection reaches past the start of the right block. Example: with the right block
            // at 20, a selection ending at 20 does not merge, but one ending at 23 does.
            var mustMerge = rightNode.AbsoluteOffset < end.Offset;

            var selStart = start.Offset;
            var selEnd = end.Offset;
            var commonAncestor = FindCommonAncestor(leftNode, rightNode);
            // Climbs from the common ancestor while each node lies wholly inside the selection, so
            // the change scope is the first node that is not fully covered, or the root.
            var scopeNode = FindFullyContainedNode(commonAncestor, selStart, selEnd);
            // These are the indexes of the common ancestor's children that contain each end, or -1
            // when an end is not under it.
            var leftIndex = GetIndexUnder(commonAncestor, leftNode);
            var rightIndex = GetIndexUnder(commonAncestor, rightNode);

            // The neighbours are captured before deletion so they can serve as fallback caret
            // positions if both end blocks disappear.
            TextNode? previousSibling = null;
            TextNode? nextSibling = null;
            if (leftIndex > 0)
            {
                previousSibling = commonAncestor.Children[leftIndex - 1];
            }

            if (rightIndex >= 0 && rightIndex + 1 < commonAncestor.Children.Count)
            {
                nextSibling = commonAncestor.Children[rightIndex + 1];
            }

            PropertyChangeSnapshot? leftFormatting = null;
            // When the selection starts exactly at the left block, its inherited properties are
            // kept so that an emptied document can be rebuilt with the same block formatting.
            if (selStart == leftNode.AbsoluteOffset && !IsUndoSuspended)
            {
                var captured = CaptureInheritedProperties(leftNode);
                leftFormatting = captured.HasValues ? captured : null;
            }

            // The returned object is disposed in the finally block after all deletion steps, even
            // if one of them throws.
            var deletion = EnumerateFootnoteIdsInRange(selStart, selEnd - selStart);
            try
            {
                using (BeginNodeChange(scopeNode))
                {
                    // Iterates backwards so that removing a child does not shift the indexes of
                    // children not yet visited.
                    for (var index = commonAncestor.Children.Count - 1; index >= 0; index--)
                    {
                        var child = commonAncestor.Children[index];
                        var childStart = child.AbsoluteOffset;
                        var childEnd = childStart + child.Span.Length;
                        // Children strictly between the two end branches are removed whole,
                        // whatever their offsets.
                        var isBetween = leftIndex >= 0 && rightIndex >= 0 && index > leftIndex && index < rightIndex;

                        // A child that only touches a boundary counts as outside. Example: a child
                        // that ends exactly at the selection start is skipped.
                        if (!isBetween && (childEnd <= selStart || childStart >= selEnd))
                        {
                            continue;
                        }

                        if (isBetween || (childStart >= selStart && childEnd <= selEnd))
                        {
                            // Zero-length children have no text in the buffer, so only their node
                            // is removed.
                            if (child.Span.Length > 0)
                            {
                                TextBuffer.Remove(child.AbsoluteOffset, child.Span.Length);
                            }

                            RemoveNodeWithChildren(child, true, true);
                        }
                        else
                        {
                            // For a partial overlap, only the overlapping text is removed.
                            // Example: a child spanning 10 to 30 with a selection from 25 to 40
                            // gives an overlap start of 25 and a length of 5. The offset-based
                            // DeleteRange overload then adjusts the subtree under the common
                            // ancestor.
                            var overlapStart = Math.Max(childStart, selStart);
                            var overlapLength = Math.Min(childEnd, selEnd) - overlapStart;
                            if (overlapLength > 0)
                            {
                                TextBuffer.Remove(overlapStart, overlapLength);
                                DeleteRange(overlapStart, overlapLength, commonAncestor);
                            }
                        }
                    }

                    PruneEmptyAncestors(commonAncestor);

                    var removedEmptyParagraph = false;
                    // A collapsed selection between two distinct, still attached, empty paragraphs
                    // removes the right paragraph instead of merging.
                    if (selStart == selEnd &&
                        leftNode != rightNode &&
                        leftNode.Parent != null && rightNode.Parent != null &&
                        leftNode.Span.Length == 0 && rightNode.Span.Length == 0 &&
                        leftNode.Kind == TextDocumentNodeKind.Paragraph && rightNode.Kind == TextDocumentNodeKind.Paragraph)
                    {
                        RemoveNodeWithChildren(rightNode, true, true);
                        removedEmptyParagraph = true;
                    }

                    if (!removedEmptyParagraph && mergeBlocks && mustMerge &&
                        leftNode.Kind == TextDocumentNodeKind.Paragraph && rightNode.Kind == TextDocumentNodeKind.Paragraph &&
                        leftNode.Parent != null && rightNode.Parent != null)
                    {
                        // An empty right paragraph is not merged, and it is left in place.
                        if (rightNode.Span.Length > 0)
                        {
                            MergeParagraphs(leftNode, rightNode, commonAncestor);
                        }
                    }

                    // If the deletion emptied the document and left-block formatting was captured,
                    // a new empty paragraph is created with that formatting and the caret is
                    // placed in it. Without captured formatting, the fallbacks below are used.
                    if (RootNode.Children.Count == 0 && leftFormatting != null)
                    {
                        var newParagraphNode = TextNodeFactory.CreateNode(TextDocumentNodeKind.Paragraph, 0, 0);
                        RootNode.AppendChild(newParagraphNode);
                        SyncLogicalChildren(RootNode);
                        NotifyStructureChanged();
                        RestoreBlockFormatting(leftFormatting, newParagraphNode, false);
                        return CreatePointerInNode(selStart, LogicalDirection.Forward, newParagraphNode);
                    }

                    // Caret fallbacks, in order: the left block, the end of the previous sibling
                    // (or its start when it is empty), the start of the next sibling, the common
                    // ancestor, and finally a plain offset pointer.
                    if (leftNode.IsAttachedToDocument)
                    {
                        return CreatePointerInNode(selStart, LogicalDirection.Backward, leftNode);
                    }

                    if (previousSibling != null && previousSibling.IsAttachedToDocument)
                    {
                        return previousSibling.Span.Length > 0
                            ? CreateEndPointer(previousSibling)
                            : CreateStartPointer(previousSibling);
                    }

                    if (nextSibling != null && nextSibling.IsAttachedToDocument)
                    {
                        return CreateStartPointer(nextSibling);
                    }

                    if (commonAncestor.IsAttachedToDocument)
                    {
                        return CreatePointerInNode(selStart, LogicalDirection.Backward, commonAncestor);
                    }

                    return CreatePointer(selStart, LogicalDirection.Backward);
                }
            }
            finally
            {
                deletion.Dispose();
            }
        }

        /// <summary>
        /// Climbs until the parent is the ancestor and returns that child's index. It returns -1
        /// when the node is not under the ancestor.
        /// </summary>
        private static int GetIndexUnder(TextNode ancestor, TextNode node)
        {
            var cur = node;
            while (cur != null && cur.Parent != ancestor)
            {
                cur = cur.Parent;
            }

            return cur?.GetIndexInParent() ?? -1;
        }

        private TextNode FindCommonAncestor(TextNode left, TextNode right)
        {
            // Every node on the left chain, including the left node itself, goes into the set. The
            // first node on the right chain that is found in the set is the answer, so if one node
            // is an ancestor of the other, that ancestor is returned. With no shared node the
            // result is the root.
            var leftPathNodes = new HashSet<TextNode>();
            var cur = left;
            while (cur != null)
            {
                leftPathNodes.Add(cur);
                cur = cur.Parent;
            }

            cur = right;
            while (cur != null)
            {
                if (leftPathNodes.Contains(cur))
                {
                    return cur;
                }

                cur = cur.Parent;
            }

            return RootNode;
        }

        private static TextNode? FindFirstBlockAncestor(TextNode? node)
        {
            // The node itself counts when it is a block.
            while (node != null)
            {
                if (RichTextRules.IsBlockKind(node.Kind))
                {
                    return node;
                }

                node = node.Parent;
            }

            return null;
        }

        private TextNode FindFullyContainedNode(TextNode node, int startOffset, int endOffset)
        {
            var current = node;
            // The result is the lowest node at or above the starting node that is not wholly
            // inside the range, or the root. Example: with a selection from 0 to 50, a start node
            // covering 0 to 50 is passed over in favour of its parent.
            while (current != RootNode)
            {
                var currentStart = current.AbsoluteOffset;
                var currentEnd = currentStart + current.Span.Length;
                if (currentStart < startOffset || currentEnd > endOffset)
                {
                    break;
                }

                current = current.Parent ?? RootNode;
            }

            return current;
        }

        /// <summary>Moves the non-empty content of a paragraph into another one and removes the emptied paragraph.</summary>
        private void MergeParagraphs(TextNode intoParagraph, TextNode fromParagraph, TextNode stopAt)
        {
            // Moving zero characters changes nothing.
            var lenToMove = fromParagraph.Span.Length;
            if (lenToMove <= 0)
            {
                return;
            }

            var oldLength = intoParagraph.Span.Length;
            // The target grows first, and its ancestors below the stop node grow with it.
            // Shrinking the source and its ancestors afterwards cancels out on any ancestor the
            // two paragraphs share. Example: a target of length 5 and a source of length 7 become
            // 12 and 0.
            intoParagraph.SetSpan(intoParagraph.Span.WithLength(oldLength + lenToMove));
            ShiftOffsets(intoParagraph.Parent, stopAt, lenToMove);

            if (fromParagraph.Children.Count > 0)
            {
                // Children are copied to an array because RemoveChild changes the collection.
                // Zero-length children stay behind and are removed together with the source
                // paragraph.
                var toMove = fromParagraph.Children.ToArray();
                var moved = false;
                foreach (var child in toMove)
                {
                    if (child.Span.Length != 0)
                    {
                        fromParagraph.RemoveChild(child);
                        intoParagraph.AppendChild(child);
                        moved = true;
                    }
                }

                if (moved)
                {
                    SyncLogicalChildren(intoParagraph);
                }
            }

            fromParagraph.SetSpan(fromParagraph.Span.WithLength(0));
            ShiftOffsets(fromParagraph.Parent, stopAt, -lenToMove);

            var paragraphParent = fromParagraph.Parent;
            // The emptied paragraph is removed, and then any containers it leaves empty are
            // pruned.
            RemoveNodeWithChildren(fromParagraph, true, false);
            if (paragraphParent != null)
            {
                PruneEmptyAncestors(paragraphParent);
            }
        }

        private static void ShiftOffsets(TextNode? node, TextNode stopAt, int delta)
        {
            // Adds the delta to the length of the node and of each ancestor, stopping before the
            // stop node. If the stop node is not on the chain, the walk goes up to the top. Start
            // positions are not changed.
            for (var current = node; current != null && current != stopAt; current = current.Parent)
            {
                current.SetSpan(current.Span.WithLength(current.Span.Length + delta));
            }
        }

        /// <summary>Captures the current document as a snapshot.</summary>
        public DocumentSnapshot CreateSnapshot() => new(this);

        /// <summary>Creates a new document from a deep copy of the current document.</summary>
        public TextDocument Clone() => FromSnapshot(CreateSnapshot());

        /// <summary>
        /// Builds a live document from a snapshot, including its page bands and footnotes.
        /// </summary>
        public static TextDocument FromSnapshot(
            DocumentSnapshot snapshot,
            Action<RichTextElement, SnapshotNode>? formatCallback = null)
        {
            // A null snapshot throws, while null callbacks and a null store are allowed.
            if (snapshot == null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }

            // The root length comes from the snapshot's text length, and every lower node uses its
            // own snapshot length.
            var root = BuildNodeTree(snapshot.Root, snapshot.TextLength);

            var source = new TextStore();
            // Without a stored text, the document starts with an empty store.
            if (snapshot.Store != null)
            {
                source.Insert(0, snapshot.Store);
            }
            var document = new TextDocument(root, source);
            // The document-level formatting and host data are copied before the element formatting
            // is applied.
            document.documentFormatting = snapshot.DocumentFormatting;
            document.DefaultTextFormatting = snapshot.Root.TextElementFormatting;
            document.HostData = snapshot.Root.FormatMetadata;
            document.HostState = snapshot.Root.CustomData;
            ApplySnapshotFormatting(root, snapshot.Root, formatCallback);

            foreach (var band in snapshot.PageBands)
            {
                // Each page band and footnote becomes its own document, built recursively with the
                // same callback.
                document.PageBands.Add(new TextPageBand(band.Id, FromSnapshot(band.Content, formatCallback), band.Role, band.Rule)
                {
                    Name = band.Name,
                });
            }

            foreach (var footnote in snapshot.Footnotes)
            {
                document.Footnotes.Add(new TextFootnote(FromSnapshot(footnote.Content, formatCallback), footnote.NoteId, footnote.Label));
            }

            // Footnotes are reordered only after all of them have been added.
            document.ReorderFootnotes();
            return document;
        }

        /// <summary>Builds a live subtree from a node snapshot, with children positioned from their ORDER.</summary>
        internal static TextNode BuildNodeTree(SnapshotNode snapshotNode, int? length = null)
        {
            // A snapshot root is authoritative for its text length.
            var l = length ?? snapshotNode.Length;
            // Every node is created at relative start 0. The children's snapshot start offsets are
            // never read, so the snapshot must have contiguous children whose lengths add up to
            // the parent's length.
            var node = TextNodeFactory.CreateNode(snapshotNode.Kind, 0, l);
            var cntCount = snapshotNode.Children.Count;
            if (cntCount == 0)
            {
                return node;
            }

            var cnt = snapshotNode.Children;
            for (int i = 0; i < cntCount; i++)
            {
                // The explicit length applies only to the top call, because the recursive calls
                // pass none.
                node.AppendChildUnnotified(BuildNodeTree(cnt[i]));
            }

            return node;
        }

        /// <summary>Debug validation: children must be contiguous and cover the node's length.</summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void ValidateSnapshotOffsets(SnapshotNode node, int length)
        {
            var children = node.Children;
            // The cursor starts at the node's own start, and each child must begin where the
            // previous one ended. Example: in a node at 10, a child of length 4 at 10 requires the
            // next child at 14; a start of 16 reports a gap, and a start of 12 reports an overlap.
            var cursor = node.StartOffset;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                if (child.StartOffset != cursor)
                {
                    throw new InvalidOperationException(
                        $"Snapshot {node.Kind} at offset {node.StartOffset} has a child offset " +
                        $"{(child.StartOffset > cursor ? "gap" : "overlap")}: child {i} ({child.Kind}) " +
                        $"starts at {child.StartOffset}, expected {cursor}. The live tree derives " +
                        "positions from sibling lengths and cannot represent this.");
                }

                cursor += child.Length;
            }

            // After the last child, the cursor must land exactly on the node's start plus its
            // length.
            var expected = node.StartOffset + length;
            if (cursor != expected)
            {
                throw new InvalidOperationException(
                    $"Snapshot {node.Kind} at offset {node.StartOffset} has children of total length " +
                    $"{cursor - node.StartOffset}, expected {length}. The live tree derives " +
                    "positions from sibling lengths and cannot represent this.");
            }
        }
        /// <summary>Creates a snapshot of a contiguous sub-range of the document.</summary>
        public DocumentSnapshot CreateRangeSnapshot(TextPointer start, TextPointer end)
        {
            if (start == null)
            {
                throw new ArgumentNullException(nameof(start));
            }

            if (end == null)
            {
                throw new ArgumentNullException(nameof(end));
            }

            var startOffset = start.Offset;
            var endOffset = end.Offset;
            // Pointers are swapped, so either order gives the same snapshot.
            if (startOffset > endOffset)
            {
                (start, end) = (end, start);
                (startOffset, endOffset) = (endOffset, startOffset);
            }

            var length = endOffset - startOffset;
            // An empty range gives a document snapshot without any paragraph.
            if (length == 0)
            {
                return CreateEmptySnapshot();
            }

            // The text of the range is copied from the buffer, while the node structure is
            // collected separately.
            var builder = TextBuffer.CopyRange(startOffset, length);
            var rootChildren = new List<SnapshotNode>();
            CollectSnapshotNodes(start, end, startOffset, endOffset, rootChildren);

            SnapshotNode rootNode;
            // When no paragraph could be collected, one default paragraph holding a single run
            // covers the whole copied text, so the snapshot is never without a block.
            if (rootChildren.Count == 0)
            {
                var paragraph = CreateParagraphNode(0, length);
                rootNode = new BlockSnapshotNode(
                    TextDocumentNodeKind.Document,
                    0,
                    length,
                    BlockFormatting.Default,
                    new SnapshotNodeChildren(new SnapshotNode[] { paragraph }, 1));
            }
            else
            {
                var children = rootChildren.ToArray();
                rootNode = new BlockSnapshotNode(
                    TextDocumentNodeKind.Document,
                    0,
                    length,
                    BlockFormatting.Default,
                    new SnapshotNodeChildren(children, children.Length));
            }

            // The snapshot carries the document's current modification stamp.
            var snapshot = new DocumentSnapshot(builder, length, rootNode, ModificationStamp);

            // Footnotes are attached only when the collected root yields any.
            var ranged = CollectFootnoteSnapshots(rootNode);
            if (ranged != null)
            {
                snapshot.Footnotes = ranged;
            }

            return snapshot;
        }

        internal DocumentSnapshot CreateOffsetRangeSnapshot(int startOffset, int endOffset)
        {
            // Unlike ClearCharacterFormatting, invalid ranges throw here instead of being ignored.
            if (startOffset < 0 || endOffset > Length || startOffset > endOffset)
            {
                throw new ArgumentOutOfRangeException(nameof(startOffset), "Invalid range.");
            }

            if (startOffset == endOffset)
            {
                return CreateEmptySnapshot();
            }

            // The start pointer leans forward and the end pointer leans backward, so both stay
            // inside the range.
            return CreateRangeSnapshot(
                CreatePointer(startOffset, LogicalDirection.Forward),
                CreatePointer(endOffset, LogicalDirection.Backward));
        }

        private DocumentSnapshot CreateEmptySnapshot()
        {
            // The snapshot has no store, a length of 0, and a document node with no children.
            return new DocumentSnapshot(
                null,
                0,
                new BlockSnapshotNode(TextDocumentNodeKind.Document, 0, 0, BlockFormatting.Default, SnapshotNode.EmptyChildren),
                ModificationStamp);
        }

        private static BlockSnapshotNode CreateParagraphNode(int paragraphStartOffset, int paragraphLength)
        {
            // The run and the paragraph share the same start and length, and both use default
            // formatting.
            var run = new RunSnapshotNode(
                paragraphStartOffset,
                paragraphLength,
                InlineFormatting.Default,
                SnapshotNode.EmptyChildren);

            return new BlockSnapshotNode(
                TextDocumentNodeKind.Paragraph,
                paragraphStartOffset,
                paragraphLength,
                BlockFormatting.Default,
                new SnapshotNodeChildren(new SnapshotNode[] { run }, 1));
        }

        private void CollectSnapshotNodes(
            TextPointer start,
            TextPointer end,
            int rangeStart,
            int rangeEnd,
            List<SnapshotNode> target)
        {
            // Both ends are resolved to the top-level blocks directly under the root. If either
            // cannot be resolved, nothing is collected, and the caller falls back to one
            // synthesized paragraph.
            var startParagraph = GetRootChild(ResolveNodeAt(start));
            var endParagraph = GetRootChild(ResolveNodeAt(end));
            if (startParagraph == null || endParagraph == null)
            {
                return;
            }

            var startParagraphIndex = startParagraph.GetIndexInParent();
            var endParagraphIndex = endParagraph.GetIndexInParent();
            if (startParagraphIndex < 0 || endParagraphIndex < 0)
            {
                return;
            }

            if (endParagraphIndex < startParagraphIndex)
            {
                var temp = startParagraphIndex;
                startParagraphIndex = endParagraphIndex;
                endParagraphIndex = temp;
            }

            var paragraphs = RootNode.Children;
            for (var index = startParagraphIndex; index <= endParagraphIndex; index++)
            {
                var paragraph = paragraphs[index];
                var paraAbsoluteStart = paragraph.AbsoluteOffset;
                var paraAbsoluteEnd = paraAbsoluteStart + paragraph.Span.Length;

                // Blocks lying wholly inside the range are captured whole. Partly covered blocks
                // are trimmed to their overlap with the range.
                if (paraAbsoluteStart >= rangeStart && paraAbsoluteEnd <= rangeEnd)
                {
                    var paragraphSnapshot = DocumentSnapshot.CaptureSnapshotNode(paragraph);
                    if (paragraphSnapshot != null)
                    {
                        target.Add(RebaseSnapshotNode(paragraphSnapshot, rangeStart));
                    }

                    continue;
                }

                var overlapStart = Math.Max(paraAbsoluteStart, rangeStart);
                var overlapEnd = Math.Min(paraAbsoluteEnd, rangeEnd);
                var trimmedParagraph = DocumentSnapshot.CaptureSnapshotNodeInRange(paragraph, overlapStart, overlapEnd);
                if (trimmedParagraph != null)
                {
                    target.Add(RebaseSnapshotNode(trimmedParagraph, rangeStart));
                    continue;
                }

                // If trimming yields nothing, a plain paragraph with the overlap's length replaces
                // the block and loses its formatting. Example: a range from 8 to 30 and a block
                // from 0 to 12 give a paragraph at 0 with length 4.
                target.Add(CreateParagraphNode(overlapStart - rangeStart, overlapEnd - overlapStart));
            }
        }

        private TextNode? GetRootChild(TextNode? node)
        {
            var root = RootNode;
            // Returns the ancestor directly under the root, or null when the node is null, is the
            // root, or is not under it.
            while (node != null && node.Parent != root)
            {
                node = node.Parent;
            }

            return node;
        }

        private static SnapshotNode RebaseSnapshotNode(SnapshotNode node, int offset)
        {
            // Subtracts the offset from the start of the node and of every descendant, keeping all
            // lengths. Example: a paragraph at 40 rebased by 35 starts at 5.
            var start = node.StartOffset - offset;
            SnapshotNodeChildren children;
            if (node.Children.Count == 0)
            {
                children = SnapshotNode.EmptyChildren;
            }
            else
            {
                var snapshotChildren = new SnapshotNode[node.Children.Count];
                for (var i = 0; i < node.Children.Count; i++)
                {
                    snapshotChildren[i] = RebaseSnapshotNode(node.Children[i], offset);
                }

                children = new SnapshotNodeChildren(snapshotChildren, snapshotChildren.Length);
            }

            return CloneNodeWithChildren(node, start, children);
        }

        /// <summary>
        /// Keeps the node's length and rebuilds it with the given start and children.
        /// </summary>
        internal static SnapshotNode CloneNodeWithChildren(
            SnapshotNode node,
            int startOffset,
            SnapshotNodeChildren children)
            => RebuildSnapshotNode(node, startOffset, node.Length, children);
    }
}
