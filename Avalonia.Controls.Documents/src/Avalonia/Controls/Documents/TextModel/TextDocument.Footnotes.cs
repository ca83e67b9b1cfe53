/*
 * Keeps the document's footnotes in step with the footnote reference nodes in its text tree, and
 * also holds the tree edits that split runs, wrap or unwrap spans, and insert inline elements.
 * Reference attach and detach events are queued by the Track methods. FlushPendingReferences then
 * handles the queued events against the owning FlowDocument: it parks, reattaches or creates
 * footnotes, and finally calls ReorderFootnotes so that the footnote list follows reference order.
 * The isFormatting flag blocks re-entry while a flush runs. Deletions collect note ids before text
 * is removed and hand them to RemoveFootnotesByIds. Pasted snapshots pass through
 * RemapSnapshotFootnotes, and RestoreFootnotesFromSnapshot rebuilds footnotes whose references
 * reappear.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.TextModel;

public sealed partial class TextDocument
{
  /// <summary>
  /// Puts footnotes in the order their references first appear in the document, and places
  /// unreferenced footnotes after them in their existing order. Example: footnotes [A,B,C] with
  /// references C then A gives [C,A,B], and only one Move of C from index 2 to 0 is needed.
  /// </summary>
  internal void ReorderFootnotes()
  {
    if (footnotes == null || footnotes.Count < 2) return;
    // The list is created lazily and stays null when no node carries a known note id; in that case
    // nothing is moved.
    List<TextFootnote> ordered = null;
    foreach (TextNode node in this.EnumerateNodes())
    {
      int noteId = GetNoteId(node);
      if (noteId == 0) continue;
      TextFootnote footnote = footnotes.Find(noteId);
      if (footnote == null) continue;
      if (ordered == null)
        ordered = new List<TextFootnote>(footnotes.Count);
      // A note that is referenced more than once takes the position of its first reference.
      if (!ordered.Contains(footnote))
        ordered.Add(footnote);
    }

    if (ordered == null) return;
    foreach (TextFootnote item in footnotes)
      if (!ordered.Contains(item))
        ordered.Add(item);

    // The list holds every footnote exactly once, so the counts match. Moving ordered[i] into slot i
    // leaves slots 0..i-1 settled.
    for (int i = 0; i < ordered.Count; i++)
      if (footnotes[i] != ordered[i])
        footnotes.Move(footnotes.IndexOf(ordered[i]), i);
  }

  /// <summary>
  /// Calls arriving while a flush is running are ignored, because the flush itself attaches and
  /// removes footnotes and must not queue them again.
  /// </summary>
  internal void TrackAttachedReference(RichFootnoteReference reference)
  {
    if (isFormatting) return;
    (attachedReferences ?? (attachedReferences = new List<RichFootnoteReference>())).Add(reference);
  }

  internal void TrackDetachedReference(RichFootnoteReference reference)
  {
    if (isFormatting) return;
    (detachedReferences ?? (detachedReferences = new List<RichFootnoteReference>())).Add(reference);
  }

  /// <summary>
  /// Handles the queued detach events first and the attach events second. A reference that has left
  /// every document parks its footnote on FootnoteTarget and drops it from the FlowDocument. A
  /// reference attached here later gets that same footnote back instead of a new one.
  /// </summary>
  internal void FlushPendingReferences()
  {
    if (isFormatting || IsFrozen) return;
    // Page bands and footnote bodies have no footnotes of their own, so queued events are
    // discarded.
    if (IsBandOrFootnoteDocument)
    {
      attachedReferences = detachedReferences = null;
      return;
    }

    // Even with nothing queued, nodes may have moved, so the order is still rebuilt.
    if ((attachedReferences == null || attachedReferences.Count <= 0) && (detachedReferences == null || detachedReferences.Count <= 0))
    {
      ReorderFootnotes();
      return;
    }

    // Without a FlowDocument owner the method returns before clearing the queues, so the events
    // stay pending for a later flush.
    if (RootNode.Owner is not FlowDocument flowDocument) return;
    isFormatting = true;
    try
    {
      List<RichFootnoteReference> detached = detachedReferences;
      List<RichFootnoteReference> attached;
      if (detached != null && detached.Count > 0)
      {
        detachedReferences = null;
        foreach (RichFootnoteReference reference in detached)
        {
          // Skips references that are back in some document, that already park a footnote, or that
          // never had a note id.
          if (reference.TextDocument != null || reference.FootnoteTarget != null || reference.NoteId == 0) continue;
          TextFootnote textFootnote = Footnotes.Find(reference.NoteId);
          if (textFootnote != null)
          {
            Footnote footnote = flowDocument.Footnotes.WrapFootnote(textFootnote);
            flowDocument.Footnotes.Remove(footnote);
            reference.FootnoteTarget = footnote;
          }
        }
      }

      if ((attached = attachedReferences) != null && attached.Count > 0)
      {
        attachedReferences = null;
        foreach (RichFootnoteReference reference in attached)
        {
          // Only references that now live in this document and have a model are handled.
          if (reference.TextDocument != this || reference.Model == null)
            continue;

          Footnote parkedFootnote = reference.FootnoteTarget;
          if (parkedFootnote != null)
          {
            reference.FootnoteTarget = null;
            flowDocument.AttachFootnote(reference, parkedFootnote);
          }
          else if (reference.NoteId == 0 || Footnotes.Find(reference.NoteId) == null)
            flowDocument.CreateFootnote(reference);
        }
      }

      ReorderFootnotes();
    }
    finally
    {
      // Reset in finally so that an exception does not leave tracking switched off for good.
      isFormatting = false;
    }
  }

  /// <summary>
  /// Returns the ids of references lying wholly inside the half-open range [startOffset,
  /// endOffset), or null when there are none, the range is empty or the document is empty. Example:
  /// a one-character reference at 5 is found for [5,6) but not for [4,5).
  /// </summary>
  internal List<int> GetFootnoteIdsInRange(int startOffset, int endOffset)
  {
    if (startOffset >= endOffset || Length == 0)
      return null;

    List<int> noteIds = null;
    // The clamp to Length - 1 still yields the last leaf when startOffset equals Length.
    for (TextNode node = GetLeafAtOffset(RootNode, Math.Min(startOffset, Length - 1)); node != null; node = GetNextLeaf(node))
    {
      int nodeStart = node.AbsoluteOffset;
      if (nodeStart >= endOffset)
        break;

      if (node.Kind != TextDocumentNodeKind.FootnoteReference || nodeStart < startOffset || nodeStart + node.Span.Length > endOffset)
        continue;

      (noteIds ?? (noteIds = [])).Add(GetNoteId(node));
    }

    return noteIds;
  }

  /// <summary>
  /// Depth-first walk that pushes children in reverse so they are popped in document order. It does
  /// not descend below a reference node, and the root counts if it is itself a reference. Ids may
  /// repeat or be 0.
  /// </summary>
  internal List<int> GetFootnoteIdsUnder(TextNode root)
  {
    List<int> noteIds = null;
    Stack<TextNode> stack = new();
    stack.Push(root);
    while (stack.Count > 0)
    {
      TextNode node = stack.Pop();
      if (node.Kind == TextDocumentNodeKind.FootnoteReference)
      {
        (noteIds ?? (noteIds = new())).Add(GetNoteId(node));
        continue;
      }

      IReadOnlyList<TextNode> children = node.Children;
      for (int i = children.Count - 1; i >= 0; i--)
        stack.Push(children[i]);
    }

    return noteIds;
  }

  internal DeletionScope EnumerateFootnoteIdsInRange(int startOffset, int length)
  {
    // A frozen document or a non-positive length yields the default scope with no ids collected.
    if (!IsFrozen && length > 0)
      return new DeletionScope(this, GetFootnoteIdsInRange(startOffset, startOffset + length));
    return default(DeletionScope);
  }

  internal DeletionScope EnumerateFootnoteIdsUnder(TextNode node)
  {
    if (!IsFrozen)
      return new DeletionScope(this, GetFootnoteIdsUnder(node));
    return default(DeletionScope);
  }

  /// <summary>
  /// Id 0 and ids with no matching footnote are skipped.
  /// </summary>
  internal void RemoveFootnotesByIds(List<int> noteIds)
  {
    if (noteIds == null || noteIds.Count == 0)
      return;

    foreach (int item in noteIds)
    {
      if (item != 0)
      {
        TextFootnote textFootnote = Footnotes.Find(item);
        if (textFootnote != null)
          RemoveFootnote(textFootnote);
      }
    }
  }

  /// <summary>
  /// When a FlowDocument owns the tree, removal goes through its collection using the wrapper for
  /// this footnote; otherwise the footnote leaves Footnotes directly.
  /// </summary>
  private void RemoveFootnote(TextFootnote footnote)
  {
    FlowDocument document = RootNode.Owner as FlowDocument;
    if (document != null)
      document.Footnotes.Remove(document.Footnotes.WrapFootnote(footnote));
    else
      Footnotes.Remove(footnote);
  }

  /// <summary>
  /// Prepares a snapshot for insertion here. A reference is dropped when this is a band or footnote
  /// document, or when the snapshot lacks its footnote. Ids that already exist here are given fresh
  /// ids counting up from NextNoteId. Example: references 3,3,7 with note 3 present and next id 9
  /// map 3 to 9 twice and keep 7.
  /// </summary>
  internal DocumentSnapshot RemapSnapshotFootnotes(DocumentSnapshot snapshot, out bool hasFootnotes)
  {
    hasFootnotes = false;
    List<int> droppedOffsets = null;
    Dictionary<int, int> newIds = null;
    // Read once and then incremented locally, so a paste with several clashing notes gets
    // consecutive ids.
    int nextNoteId = Footnotes.NextNoteId();
    foreach (SnapshotNode item in snapshot.Root.EnumerateDescendants())
    {
      if (item is not FootnoteReferenceSnapshotNode footnoteReferenceSnapshotNode)
        continue;
      if (IsBandOrFootnoteDocument || snapshot.FindFootnote(footnoteReferenceSnapshotNode.NoteId) == null)
      {
        (droppedOffsets ?? (droppedOffsets = new List<int>())).Add(footnoteReferenceSnapshotNode.StartOffset);
        continue;
      }

      hasFootnotes = true;
      // The ContainsKey check makes repeated references to one note share a single new id.
      if (Footnotes.Find(footnoteReferenceSnapshotNode.NoteId) != null && (newIds == null || !newIds.ContainsKey(footnoteReferenceSnapshotNode.NoteId)))
        (newIds ?? (newIds = new Dictionary<int, int>()))[footnoteReferenceSnapshotNode.NoteId] = nextNoteId++;
    }

    // Dropped references are cut out first, so the remap walks the shortened tree.
    if (droppedOffsets != null)
      snapshot = RemoveSnapshotOffsets(snapshot, droppedOffsets);

    if (newIds == null)
      return snapshot;

    // Only reference nodes whose id is in newIds are rebuilt; all other nodes are returned as is.
    SnapshotNode root = ReplaceFootnoteReferenceNodes(snapshot.Root, delegate (FootnoteReferenceSnapshotNode anchor)
    {
      return newIds.TryGetValue(anchor.NoteId, out var value) ? new FootnoteReferenceSnapshotNode(anchor.Kind, anchor.StartOffset, anchor.Length, anchor.Children, value, anchor.TextElementFormatting) { FormatMetadata = anchor.FormatMetadata, CustomData = anchor.CustomData } : anchor;
    });
    // The footnote bodies are renamed with the same map, so every kept reference still finds its
    // footnote.
    IReadOnlyList<FootnoteSnapshot> footnoteSnapshots = snapshot.Footnotes;
    FootnoteSnapshot[] remappedFootnotes = new FootnoteSnapshot[footnoteSnapshots.Count];
    for (int i = 0; i < remappedFootnotes.Length; i++)
      remappedFootnotes[i] = newIds.TryGetValue(footnoteSnapshots[i].NoteId, out var newNoteId) ? footnoteSnapshots[i].WithNoteId(newNoteId) : footnoteSnapshots[i];

    return new DocumentSnapshot(snapshot.Store, snapshot.TextLength, root, snapshot.Generation, snapshot.DocumentFormatting) { PageBands = snapshot.PageBands, Footnotes = remappedFootnotes };
  }

  /// <summary>
  /// For each reference in document order whose footnote is missing, rebuilds the footnote from the
  /// snapshot. It is inserted at the count of distinct present notes seen so far. Example:
  /// references 4 then 9, with 4 present and 9 missing, put note 9 at index 1.
  /// </summary>
  internal void RestoreFootnotesFromSnapshot(DocumentSnapshot snapshot)
  {
    if (snapshot.Footnotes.Count == 0)
      return;

    FlowDocument document = RootNode.Owner as FlowDocument;
    int footnoteIndex = 0;
    HashSet<int> counted = new();
    foreach (TextNode item in this.EnumerateNodes())
    {
      int noteId = GetNoteId(item);
      if (noteId != 0 && Footnotes.Find(noteId) == null)
      {
        FootnoteSnapshot footnoteSnapshot = snapshot.FindFootnote(noteId);
        if (footnoteSnapshot != null)
        {
          TextFootnote restored = new TextFootnote(FromSnapshot(footnoteSnapshot.Content), noteId, footnoteSnapshot.Label);
          // The clamp keeps the index valid if earlier notes were counted but the list is shorter.
          int index = Math.Min(footnoteIndex, Footnotes.Count);
          if (document != null)
            document.Footnotes.Insert(index, document.Footnotes.WrapFootnote(restored));
          else
            Footnotes.Insert(index, restored);
        }
      }

      // Checked after a possible insert, so a just-restored note counts too; the set counts each
      // id once.
      if (noteId != 0 && Footnotes.Find(noteId) != null && counted.Add(noteId))
        footnoteIndex++;
    }
  }

  /// <summary>
  /// Removes one character at each given offset from a copy of the text store and from the node
  /// tree, then lowers the text length by the number of offsets.
  /// </summary>
  private static DocumentSnapshot RemoveSnapshotOffsets(DocumentSnapshot snapshot, List<int> offsets)
  {
    TextStore store = new();
    if (snapshot.Store != null)
      store.Insert(0, snapshot.Store);

    // Going from the last offset to the first, assuming ascending offsets, keeps the remaining
    // offsets valid as characters are removed.
    for (int i = offsets.Count - 1; i >= 0; i--)
      store.Remove(offsets[i], 1);

    // If nothing is left of the tree, an empty Document block stands in as the root.
    SnapshotNode snapshotNode = RemoveRangesFromSnapshot(snapshot.Root, offsets) ?? new BlockSnapshotNode(TextDocumentNodeKind.Document, 0, 0, BlockFormatting.Default, SnapshotNode.EmptyChildren);
    SnapshotNode root = snapshotNode;
    return new DocumentSnapshot(store.Build(), snapshot.TextLength - offsets.Count, root, snapshot.Generation, snapshot.DocumentFormatting) { PageBands = snapshot.PageBands, Footnotes = snapshot.Footnotes };
  }

  /// <summary>
  /// Copy-on-write rebuild. An array is allocated only at the first child that changed, earlier
  /// children are copied in, and an unchanged subtree returns the same instance so parents can
  /// compare by reference.
  /// </summary>
  private static SnapshotNode ReplaceFootnoteReferenceNodes(SnapshotNode node, Func<FootnoteReferenceSnapshotNode, SnapshotNode> replace)
  {
    if (node is FootnoteReferenceSnapshotNode anchor)
      return replace(anchor);

    if (node.IsLeaf)
      return node;

    SnapshotNode[] newChildren = null;
    for (int i = 0; i < node.Children.Count; i++)
    {
      SnapshotNode snapshotNode = ReplaceFootnoteReferenceNodes(node.Children[i], replace);
      if (newChildren == null && snapshotNode != node.Children[i])
      {
        newChildren = new SnapshotNode[node.Children.Count];
        for (int j = 0; j < i; j++)
          newChildren[j] = node.Children[j];
      }

      if (newChildren != null)
        newChildren[i] = snapshotNode;
    }

    if (newChildren == null)
      return node;

    return CloneNodeWithChildren(node, node.StartOffset, new SnapshotNodeChildren(newChildren, newChildren.Length));
  }

  /// <summary>
  /// Captures the distinct footnotes referenced under root, in order of first reference. Returns
  /// null when the document has no footnotes or none are referenced.
  /// </summary>
  private FootnoteSnapshot[] CollectFootnoteSnapshots(SnapshotNode root)
  {
    if (Footnotes.Count == 0)
      return null;

    List<TextFootnote> referenced = null;
    foreach (SnapshotNode item in root.EnumerateDescendants())
    {
      if (item is not FootnoteReferenceSnapshotNode footnoteReferenceSnapshotNode || footnoteReferenceSnapshotNode.Kind != TextDocumentNodeKind.FootnoteReference || footnoteReferenceSnapshotNode.NoteId == 0)
        continue;

      TextFootnote textFootnote = Footnotes.Find(footnoteReferenceSnapshotNode.NoteId);
      if (textFootnote != null && (referenced == null || !referenced.Contains(textFootnote)))
        (referenced ?? (referenced = new List<TextFootnote>())).Add(textFootnote);
    }

    if (referenced != null)
      return DocumentSnapshot.CaptureFootnotes(referenced);

    return null;
  }

  /// <summary>
  /// Takes the note id from a materialized reference or citation owner, and otherwise from a
  /// pending snapshot node. 0 means no note throughout this class.
  /// </summary>
  private static int GetNoteId(TextNode node)
  {
    if (node.Owner is RichFootnoteReference richFootnoteReference)
      return richFootnoteReference.NoteId;

    if (node.Owner is RichFootnoteCitation richFootnoteCitation)
      return richFootnoteCitation.NoteId;

    return ((node.GetPendingSnapshot() as FootnoteReferenceSnapshotNode)?.NoteId).GetValueOrDefault();
  }

  /// <summary>
  /// Does nothing if the format is unchanged. Band and footnote documents throw. The old value is
  /// read before applying so the undo unit can restore it.
  /// </summary>
  private void SetFootnoteNumberFormat(FootnoteNumberFormat format)
  {
    if (FootnoteNumberFormat == format)
      return;

    if (IsBandOrFootnoteDocument)
      throw new InvalidOperationException("A page band or a footnote has no footnote numbering of its own.");

    using (BeginChange())
    {
      FootnoteNumberFormat footnoteNumberFormat = FootnoteNumberFormat;
      ApplyFootnoteNumberFormat(format);
      UndoManager?.Record(new FootnoteNumberingUndoUnit(this, footnoteNumberFormat, format));
    }
  }

  /// <summary>
  /// Raises FootnotesChanged only when the stored format actually changes.
  /// </summary>
  internal void ApplyFootnoteNumberFormat(FootnoteNumberFormat format)
  {
    if (FootnoteNumberFormat != format)
    {
      documentFormatting.FootnoteNumberFormat = format;
      RaiseFootnotesChanged();
    }
  }

  /// <summary>
  /// Accepts offsets from 0 to Length. Returns the new right-hand run, or null when the offset is
  /// not strictly inside a run.
  /// </summary>
  internal TextNode SplitAtOffset(int globalOffset)
  {
    if (globalOffset < 0 || globalOffset > Length)
      throw new ArgumentOutOfRangeException("globalOffset");

    return SplitRun(globalOffset, FindNodeAtOffset(globalOffset));
  }

  /// <summary>
  /// Uses the hint when it is a run covering the offset, both ends included, and skips the lookup;
  /// otherwise it searches as SplitAtOffset does.
  /// </summary>
  internal TextNode SplitAtOffsetNear(int globalOffset, TextNode hint)
  {
    if (globalOffset < 0 || globalOffset > Length)
      throw new ArgumentOutOfRangeException("globalOffset");

    if (hint.Kind == TextDocumentNodeKind.Run)
    {
      int hintStart = hint.AbsoluteOffset;
      int hintEnd = hintStart + hint.Span.Length;
      if (globalOffset >= hintStart && globalOffset <= hintEnd)
        return SplitRun(globalOffset, hint);
    }

    return SplitRun(globalOffset, FindNodeAtOffset(globalOffset));
  }

  /// <summary>
  /// Example: a run at 10 of length 6 split at 13 keeps three characters and gets a new
  /// three-character sibling right after it. Boundary offsets, non-runs and parentless runs return
  /// null.
  /// </summary>
  private TextNode SplitRun(int globalOffset, TextNode runNode)
  {
    if (runNode == null || runNode.Kind != TextDocumentNodeKind.Run)
      return null;

    int runStart = runNode.AbsoluteOffset;
    int runEnd = runStart + runNode.Span.Length;
    if (globalOffset == runStart || globalOffset == runEnd || !(runNode.Owner is RichRun richRun))
      return null;

    TextNode parent = runNode.Parent;
    if (parent == null)
      return null;

    int leftLength = globalOffset - runStart;
    int rightLength = runEnd - globalOffset;
    using (BeginChange())
    {
      // The span is shortened first, so RelativeEnd on the following line is already the split
      // point where the new run starts.
      runNode.SetSpan(new(runNode.Span.RelativeStart, leftLength));
      RichRun richRun2 = new();
      richRun.AddChildElement(richRun2);
      TextNode node = new(TextDocumentNodeKind.Run, new(runNode.Span.RelativeEnd, rightLength));
      node.AttachToDocument(this);
      int index = runNode.GetIndexInParent() + 1;
      parent.InsertChild(index, node);
      InsertElement(node, richRun2);
      SyncLogicalChildren(parent);
      NotifyStructureChanged();
      return node;
    }
  }

  /// <summary>
  /// Without an undo manager, or with undo suspended, the mutation simply runs. Otherwise, each
  /// node in the range has its parent, index and format captured beforehand. After the mutation,
  /// the node now at that same parent and index is captured, and the before and after pairs are
  /// recorded as one undo unit.
  /// </summary>
  internal void ExecuteUndoableMutation(int startOffset, int endOffset, string description, Action mutation)
  {
    if (mutation == null)
      throw new ArgumentNullException("mutation");

    if (UndoManager == null || IsUndoSuspended2)
    {
      mutation();
      return;
    }

    List<(TextNode, int, FormatState)> captured = new();
    BlockSpanEnumerable.BlockSpanEnumerator enumerator = CreateOffsetScope(startOffset, endOffset).GetEnumerator3();
    while (enumerator.MoveNext())
    {
      TextNode node = enumerator.Current.Item1;
      TextNode parent = node.Parent;
      if (parent != null)
        captured.Add((parent, node.GetIndexInParent(), FormatState.Capture(this, node)));
    }

    ChangeScope scope = BeginCommittingScope();
    try
    {
      mutation();
    }
    finally
    {
      // Disposed even when the mutation throws; the exception then propagates and no undo unit is
      // recorded.
      scope.Dispose();
    }

    if (captured.Count == 0)
      return;

    List<FormatChangeUndoUnit.ChangeEntry> entries = new(captured.Count);
    foreach (var (parentNode, index, value) in captured)
    {
      TextNode item = parentNode.Children[index];
      entries.Add(new(index, parentNode, value, FormatState.Capture(this, item)));
    }

    UndoManager.Record(new FormatChangeUndoUnit(this, entries, description));
  }

  /// <summary>
  /// The range must lie within the document and be non-empty. The undo description is built from
  /// the wrapper's type name.
  /// </summary>
  internal TextNode WrapRangeInSpan(int start, int end, RichSpan wrapper)
  {
    int startOffset = start;
    int endOffset = end;
    RichSpan richSpan = wrapper ?? throw new ArgumentNullException("wrapper");
    if (startOffset < 0 || endOffset > Length || startOffset >= endOffset)
      throw new ArgumentOutOfRangeException();

    TextNode wrapperNode = null;
    using (BeginChange())
    {
      ExecuteUndoableMutation(startOffset, endOffset, "Apply " + richSpan.GetType().Name, delegate
      {
        wrapperNode = WrapNodesInSpan(startOffset, endOffset, richSpan);
      });
    }

    return wrapperNode;
  }

  /// <summary>
  /// Splits runs at both edges so the range starts and ends on node boundaries. The wrapper takes
  /// the first node's slot and relative start, and each moved node is re-based from 0 inside it.
  /// Example: nodes of length 3 and 4 get relative starts 0 and 3.
  /// </summary>
  private TextNode WrapNodesInSpan(int startOffset, int endOffset, RichSpan wrapper)
  {
    SplitAtOffset(startOffset);
    SplitAtOffset(endOffset);
    List<(TextNode, int, int)> nodes = new();
    using (NodeCollection.NodeEnumerator enumerator = CreateRangeScope(startOffset, endOffset).GetEnumerator2())
    {
      while (enumerator.MoveNext())
      {
        var item = enumerator.Current;
        nodes.Add(item);
      }
    }

    // An empty collection means the range covered no node.
    if (nodes.Count == 0)
      throw new InvalidOperationException("No nodes found in range to wrap");

    TextNode firstNode = nodes[0].Item1;
    TextNode parent = firstNode.Parent ?? throw new InvalidOperationException("Cannot wrap root node");
    int firstIndex = firstNode.GetIndexInParent();
    int start = firstNode.Span.RelativeStart;
    int length = endOffset - startOffset;
    TextNode wrapperNode = new(TextNodeFactory.GetNodeKind(wrapper), new(start, length));
    wrapperNode.AttachToDocument(this);
    parent.InsertChild(firstIndex, wrapperNode);
    InsertElement(wrapperNode, wrapper);
    int childStart = 0;
    foreach (var entry in nodes)
    {
      TextNode child = entry.Item1;
      parent.RemoveChild(child);
      child.SetSpan(new(childStart, child.Span.Length));
      childStart += child.Span.Length;
      wrapperNode.AppendChild(child);
    }

    SyncLogicalChildren(parent);
    SyncLogicalChildren(wrapperNode);
    NotifyStructureChanged();
    return wrapperNode;
  }

  /// <summary>
  /// Checks that the node is a span still attached under a parent, and takes its offsets before the
  /// mutation so the undo capture covers them.
  /// </summary>
  internal void UnwrapSpan(TextNode spanNode)
  {
    TextNode node = spanNode ?? throw new ArgumentNullException("node");
    if (node.Owner is not RichSpan wrapper)
      throw new ArgumentException("Node must be a Span to unwrap", "node");

    if (node == RootNode)
      throw new InvalidOperationException("Cannot unwrap the document root.");

    TextNode parentNode = node.Parent;
    if (parentNode == null || !node.IsAttachedToDocument)
      throw new InvalidOperationException("Cannot unwrap node — it is not attached to the document tree (likely orphaned by a prior tree-mutating operation).");

    if (node.GetIndexInParent() < 0)
      throw new InvalidOperationException("Cannot unwrap node — it is no longer present in its parent's children (likely orphaned by a prior tree mutation).");

    int startOffset = node.AbsoluteOffset;
    int endOffset = startOffset + node.Span.Length;
    System.Type type = wrapper.GetType();
    using (BeginChange())
    {
      ExecuteUndoableMutation(startOffset, endOffset, "Remove " + type.Name, delegate
      {
        MoveChildrenOutOfSpan(node, wrapper, parentNode);
      });
    }
  }

  /// <summary>
  /// Always takes Children[0], since each removal shifts the rest down. Each child is re-based into
  /// the parent by adding the span's relative start, for example 5 + 2 = 7, and inserted at
  /// consecutive indexes before the span is removed.
  /// </summary>
  private void MoveChildrenOutOfSpan(TextNode spanNode, RichSpan wrapper, TextNode parent)
  {
    int spanIndex = spanNode.GetIndexInParent();
    int spanStart = spanNode.Span.RelativeStart;
    int count = spanNode.Children.Count;
    int index = spanIndex;
    for (int i = 0; i < count; i++)
    {
      TextNode child = spanNode.Children[0];
      spanNode.RemoveChild(child);
      int childStart = spanStart + child.Span.RelativeStart;
      child.SetSpan(new(childStart, child.Span.Length));
      parent.InsertChild(index++, child);
    }

    parent.RemoveChild(spanNode);
    DetachElement(wrapper);
    SyncLogicalChildren(parent);
    NotifyStructureChanged();
  }

  /// <summary>
  /// Handles each span of type TSpan around the range. A span fully inside is unwrapped. One
  /// starting before is split at startOffset and its tail unwrapped. One ending after is split at
  /// endOffset and its head unwrapped. One covering both sides is split twice and its middle
  /// unwrapped. Example: span [2,10) with range [4,6) leaves [2,4) and [6,10) wrapped.
  /// </summary>
  internal void RemoveSpansInRange<TSpan>(int startOffset, int endOffset) where TSpan : RichSpan
  {
    if (startOffset < 0 || endOffset > Length || startOffset >= endOffset)
      throw new ArgumentOutOfRangeException();

    using (BeginChange())
    {
      foreach (TextNode item in CollectSpansInRange<TSpan>(startOffset, endOffset))
      {
        int spanStart = item.AbsoluteOffset;
        int spanEnd = spanStart + item.Span.Length;
        bool startsBefore = spanStart < startOffset;
        bool endsAfter = spanEnd > endOffset;
        if (!startsBefore && !endsAfter)
        {
          UnwrapSpan(item);
        }
        else if (startsBefore && !endsAfter)
        {
          TextNode tail = SplitSpanAt(item, startOffset);
          if (tail != null)
            UnwrapSpan(tail);
        }
        else if (!startsBefore && endsAfter)
        {
          SplitSpanAt(item, endOffset);
          UnwrapSpan(item);
        }
        else
        {
          TextNode middle = SplitSpanAt(item, startOffset);
          if (middle != null)
          {
            SplitSpanAt(middle, endOffset);
            UnwrapSpan(middle);
          }
        }
      }
    }
  }

  /// <summary>
  /// Gathers every TSpan ancestor of the nodes in range, including ones reaching past it. The set
  /// ensures each ancestor is tested once. Sorting by descending start handles later spans before
  /// earlier ones.
  /// </summary>
  private List<TextNode> CollectSpansInRange<TSpan>(int startOffset, int endOffset) where TSpan : RichSpan
  {
    List<TextNode> spans = new();
    HashSet<TextNode> seen = new();
    using (NodeCollection.NodeEnumerator enumerator = CreateRangeScope(startOffset, endOffset).GetEnumerator2())
    {
      while (enumerator.MoveNext())
        for (TextNode parent = enumerator.Current.Item1.Parent; parent != null; parent = parent.Parent)
          if (seen.Add(parent) && parent.Owner is TSpan)
            spans.Add(parent);
    }

    spans.Sort((TextNode x, TextNode y) => y.AbsoluteOffset.CompareTo(x.AbsoluteOffset));
    return spans;
  }

  /// <summary>
  /// Returns a new span of the same kind holding the part from globalOffset on, or null when the
  /// offset is not strictly inside. The run at the offset is split first so that some child begins
  /// exactly there.
  /// </summary>
  private TextNode SplitSpanAt(TextNode spanNode, int globalOffset)
  {
    if (spanNode.Owner is not RichSpan richSpan)
      return null;

    int spanStart = spanNode.AbsoluteOffset;
    int spanEnd = spanStart + spanNode.Span.Length;
    if (globalOffset <= spanStart || globalOffset >= spanEnd)
      return null;

    SplitAtOffset(globalOffset);
    int localOffset = globalOffset - spanStart;
    int firstMovedIndex = -1;
    for (int i = 0; i < spanNode.Children.Count; i++)
    {
      if (spanNode.Children[i].Span.RelativeStart >= localOffset)
      {
        firstMovedIndex = i;
        break;
      }
    }

    // With no child starting at or after the offset, nothing else is changed.
    if (firstMovedIndex < 0 || firstMovedIndex >= spanNode.Children.Count)
      return null;

    RichSpan proto = CreateSpanLike(richSpan);
    if (proto == null)
      return null;

    int leftLength = localOffset;
    int rightLength = spanNode.Span.Length - leftLength;
    TextNode at = new(spanNode.Kind, new(spanNode.Span.RelativeStart + leftLength, rightLength));
    at.AttachToDocument(this);
    spanNode.SetSpan(new(spanNode.Span.RelativeStart, leftLength));
    int movedCount = spanNode.Children.Count - firstMovedIndex;
    for (int j = 0; j < movedCount; j++)
    {
      TextNode child = spanNode.Children[firstMovedIndex];
      spanNode.RemoveChild(child);
      // Moved children are re-based to the new span. Example: split at local 4, a child at 6 moves
      // to 2.
      int movedStart = child.Span.RelativeStart - leftLength;
      child.SetSpan(new(movedStart, child.Span.Length));
      at.AppendChild(child);
    }

    TextNode parent = spanNode.Parent;
    if (parent != null)
    {
      int index = spanNode.GetIndexInParent() + 1;
      parent.InsertChild(index, at);
      InsertElement(at, proto);
      SyncLogicalChildren(parent);
      SyncLogicalChildren(spanNode);
      SyncLogicalChildren(at);
      NotifyStructureChanged();
    }

    return at;
  }

  /// <summary>
  /// Makes an empty span of the same kind, testing the derived types before the RichSpan fallback.
  /// Only a hyperlink's NavigateUri is carried over.
  /// </summary>
  private static RichSpan CreateSpanLike(RichSpan span)
  {
    if (span is RichBold)
      return new RichBold();

    if (span is RichItalic)
      return new RichItalic();

    if (span is RichUnderline)
      return new RichUnderline();

    if (span is RichHyperlink richHyperlink)
      return new RichHyperlink { NavigateUri = richHyperlink.NavigateUri };

    if (span != null)
      return new RichSpan();

    return null;
  }

  internal bool IsLoadingIncrementally
  {
    get
    {
      return isLoaded;
    }
    set
    {
      isLoaded = value;
    }
  }

  internal void RefreshLayout()
  {
    TextBuffer.Rebuild();
  }

  /// <summary>
  /// Throws while IsLoadingIncrementally is set.
  /// </summary>
  internal void EnsureNotLoadingIncrementally()
  {
    if (isLoaded)
      throw new InvalidOperationException("The document is read-only. It is currently being loaded incrementally.");
  }

  /// <summary>
  /// Climbs from the pointer's node to the nearest content container. The new node goes before the
  /// first child starting at or after the offset, or at the end. Example: children at 0, 5 and 9
  /// with offset 6 give index 2.
  /// </summary>
  internal TextPointer InsertInlineElement(TextPointer position, RichTextElement inlineElement)
  {
    if (position == null)
      throw new ArgumentNullException("position");

    if (inlineElement == null)
      throw new ArgumentNullException("inlineElement");

    if (position.TextDocument != this)
      throw new ArgumentException("Pointer must belong to this document", "position");

    ValidateOffset(position.Offset);
    using (BeginChange())
    {
      int offset = position.Offset;
      TextNode node = TextNodeFactory.CreateFromElement(inlineElement, new(0, 0));
      TextNode container = position.Node;
      while (container != null && !IsContentContainer(container))
        container = container.Parent;

      if (container == null)
        throw new InvalidOperationException("Cannot insert inline element at this position - no suitable parent container found.");

      node.SetOwner(inlineElement);
      int index = 0;
      for (int i = 0; i < container.Children.Count; i++)
      {
        if (container.Children[i].AbsoluteOffset >= offset)
        {
          index = i;
          break;
        }

        index = i + 1;
      }

      InsertNodeAt(container, index, node, offset);
      NotifyStructureChanged();
      return CreatePointerInNode(offset, LogicalDirection.Forward, container);
    }
  }

  /// <summary>
  /// InsertInline's null result is turned into an exception.
  /// </summary>
  internal TextPointer InsertLineBreak(TextPointer position)
  {
    return InsertInline(position, new RichLineBreak()) ?? throw new InvalidOperationException("Cannot insert break element at this position — no inline container found.");
  }

  /// <summary>
  /// Splits any run at the offset so the inline lands between runs. An empty document first gets a
  /// paragraph. The inline is added to the model's Inlines collection, and the method returns a
  /// pointer just past its content, or null when no paragraph or span container is found.
  /// </summary>
  internal TextPointer InsertInline(TextPointer position, RichInline inline)
  {
    if (position == null)
      throw new ArgumentNullException("position");

    if (inline == null)
      throw new ArgumentNullException("inline");

    if (position.TextDocument != this)
      throw new ArgumentException("Pointer must belong to this document", "position");

    ValidateOffset(position.Offset);
    int offset = position.Offset;
    using (BeginChange())
    {
      SplitAtOffset(offset);
      TextNode container = FindContainerAt(offset);
      if (container == null && RootNode.Children.Count == 0)
      {
        TextPointer textPointer = AppendParagraph(RootNode);
        offset = textPointer.Offset;
        container = FindContainerAt(offset);
      }

      if (container == null)
        return null;

      if (container.Materialize() is not RichTextElement richTextElement)
        return null;

      int localOffset = offset - container.AbsoluteOffset;
      // Defaults to appending when no child starts at or after the offset.
      int index = container.Children.Count;
      for (int i = 0; i < container.Children.Count; i++)
      {
        TextSpan span = container.Children[i].Span;
        if (span.RelativeStart >= localOffset)
        {
          index = i;
          break;
        }
      }

      switch (richTextElement)
      {
        case Paragraph paragraph:
          paragraph.Inlines.Insert(index, inline);
          break;
        case RichSpan richSpan:
          richSpan.Inlines.Insert(index, inline);
          break;
        default:
          return null;
      }

      int endOffset = offset + inline.ContentLength;
      return CreatePointerInNode(endOffset, LogicalDirection.Forward, container);
    }
  }

  /// <summary>
  /// Descends from the root into the first child whose range contains the offset, both ends
  /// included, so the left child wins at a shared boundary. It returns the deepest container kind
  /// seen. Example: children [0,5) and [5,9) with offset 5 pick the first.
  /// </summary>
  private TextNode FindContainerAt(int globalOffset)
  {
    TextNode node = RootNode;
    TextNode result = null;
    while (node != null)
    {
      if (IsContainerKind(node.Kind))
        result = node;

      TextNode next = null;
      IReadOnlyList<TextNode> children = node.Children;
      for (int i = 0; i < children.Count; i++)
      {
        TextNode child = children[i];
        int childStart = child.AbsoluteOffset;
        int childEnd = childStart + child.Span.Length;
        if (globalOffset >= childStart && globalOffset <= childEnd)
        {
          next = child;
          break;
        }
      }

      node = next;
    }

    return result;
  }

  private static bool IsContainerKind(TextDocumentNodeKind kind)
  {
    if (kind != TextDocumentNodeKind.Paragraph && kind != TextDocumentNodeKind.Span && kind != TextDocumentNodeKind.Bold && kind != TextDocumentNodeKind.Italic)
      return kind == TextDocumentNodeKind.Underline;

    return true;
  }

  /// <summary>
  /// Unlike IsContainerKind, a Run also counts here.
  /// </summary>
  private static bool IsContentContainer(TextNode node)
  {
    if (node.Kind != TextDocumentNodeKind.Paragraph && node.Kind != TextDocumentNodeKind.Span && node.Kind != TextDocumentNodeKind.Run && node.Kind != TextDocumentNodeKind.Bold && node.Kind != TextDocumentNodeKind.Italic)
      return node.Kind == TextDocumentNodeKind.Underline;

    return true;
  }
}
