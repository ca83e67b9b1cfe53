/*
 * Adds or removes a header or footer page band as one undoable step; _isAdd decides whether Undo
 * removes and Redo inserts, or the reverse. Edits go through the owning flow document's collection
 * when one exists and the band's Tag holds a PageBand. Otherwise the text document's own list is
 * changed. GetSectionReferences gathers the sections that point at a band, so that reinsertion on
 * the flow-document path can put those links back.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit for adding or removing a page band to/from a <see cref="TextDocument"/>.
/// </summary>
internal sealed class PageBandUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly TextPageBand _pageBand;
    private readonly int _pageBandIndex;
    private readonly bool _isAdd;
    /// <summary>
    /// Holds sections paired with their saved page band references. They are written back only when
    /// a band is reinserted through the flow document.
    /// </summary>
    private readonly IReadOnlyList<(Section Section, PageBandReferences References)> _clearedReferences;

    public PageBandUndoUnit(TextDocument document, TextPageBand pageBand, int pageBandIndex, bool isAdd, IReadOnlyList<(Section Section, PageBandReferences References)> clearedReferences)
    {
        _document = document;
        _pageBand = pageBand;
        _pageBandIndex = pageBandIndex;
        _isAdd = isAdd;
        _clearedReferences = clearedReferences;
    }

    public string Description => _isAdd ? "Add Page Band" : "Remove Page Band";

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

    internal static IReadOnlyList<(Section Section, PageBandReferences References)> GetSectionReferences(TextDocument document, TextPageBand pageBand)
    {
        // The list is created only on the first match, so a band that no section references
        // allocates nothing and yields an empty array.
        List<(Section Section, PageBandReferences References)>? results = null;
        CollectReferences(document.RootNode, pageBand.Id, ref results);
        return results ?? (IReadOnlyList<(Section Section, PageBandReferences References)>)Array.Empty<(Section, PageBandReferences)>();
    }

    private static void CollectReferences(TextNode node, Guid id, ref List<(Section Section, PageBandReferences References)>? results)
    {
        foreach (var block in node.Children)
        {
            // Only section blocks are checked and descended into; other blocks and everything
            // under them are skipped.
            if (block.Kind != TextDocumentNodeKind.Section)
            {
                continue;
            }

            if (block.RichElement is Section section)
            {
                var references = section.GetPageBandReferences();
                // A section matches when the band id fills any of its four header or footer slots.
                // Its whole reference set is kept, not just the matching slot.
                if (references.Header == id
                    || references.Footer == id
                    || references.FirstPageHeader == id
                    || references.FirstPageFooter == id)
                {
                    (results ??= new List<(Section, PageBandReferences)>()).Add((section, references));
                }
            }

            // Recurse into nested sections:
            CollectReferences(block, id, ref results);
        }
    }

    private void Remove()
    {
        // An ownerless band has already been removed, so Remove returns without change.
        if (_pageBand.Owner == null)
            return;

        var ownerDocument = _document.OwnerFlowDocument;
        if (ownerDocument != null && _pageBand.Tag is PageBand nativePageBand)
        {
            ownerDocument.PageBands.Remove(nativePageBand);
            return;
        }

        // When the band is not in the list, IndexOf gives -1 and nothing is removed.
        int idx = _document.PageBands.IndexOf(_pageBand);
        if (idx >= 0)
            _document.PageBands.RemoveAt(idx);
    }

    private void Insert()
    {
        // A band that already has an owner is in a document, so it is not inserted a second time.
        if (_pageBand.Owner != null)
            return;

        var ownerDocument = _document.OwnerFlowDocument;
        if (ownerDocument != null && _pageBand.Tag is PageBand nativePageBand)
        {
            // The saved index is clamped to the current count: index 5 in a list of 3 inserts at
            // 3, the end.
            ownerDocument.PageBands.Insert(Math.Min(_pageBandIndex, ownerDocument.PageBands.Count), nativePageBand);
            foreach ((var section, var references) in _clearedReferences)
            {
                Section.RestorePageBandReferences(section, references, ownerDocument);
            }
            return;
        }

        _document.PageBands.Insert(Math.Min(_pageBandIndex, _document.PageBands.Count), _pageBand);
    }
}
