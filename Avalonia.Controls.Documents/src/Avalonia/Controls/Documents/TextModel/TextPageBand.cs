using System.Collections.ObjectModel;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// A document-level page decoration: the content of a header or footer. <see cref="Role"/> says which
/// band of the page it fills; <see cref="Rule"/> decides which pages use it.
/// </summary>
public sealed class TextPageBand
{
    private PageBandRole _role;
    private PageBandRule _rule;

    /// <param name="role">Header (the top band) or footer (the bottom band).</param>
    /// <param name="rule">Which pages use the band.</param>
    public TextPageBand(PageBandRole role = PageBandRole.Header, PageBandRule rule = PageBandRule.None)
        : this(Guid.NewGuid(), new TextDocument(TextDocumentNodeKind.PageBand), role, rule)
    {
    }

    /// <summary>
    /// Wraps an existing body document. <paramref name="document"/>'s root must be of kind
    /// <see cref="TextDocumentNodeKind.PageBand"/>.
    /// </summary>
    public TextPageBand(TextDocument document, PageBandRole role, PageBandRule rule)
        : this(Guid.NewGuid(), document, role, rule)
    {
    }

    /// <summary>Restore variant: keeps the band's stable <paramref name="id"/>.</summary>
    public TextPageBand(Guid id, TextDocument document, PageBandRole role, PageBandRule rule)
    {
        // Checked first because the root-kind check below reads the document.
        Document = document ?? throw new ArgumentNullException(nameof(document));
        // Taken as given, with no check against the ids of other bands.
        Id = id;
        _role = role;
        _rule = rule;
        if (document.RootNode.Kind != TextDocumentNodeKind.PageBand)
        {
            throw new ArgumentException("A page band's document needs a root of kind " + nameof(TextDocumentNodeKind.PageBand) + ".", nameof(document));
        }
    }

    /// <summary>Stable identity.</summary>
    public Guid Id { get; }

    /// <summary>Optional label.</summary>
    public string? Name { get; set; }

    /// <summary>
    /// Body document, rooted in a <see cref="TextDocumentNodeKind.PageBand"/> node.
    /// </summary>
    public TextDocument Document { get; }

    /// <summary>Owning document, or <see langword="null"/> while detached.</summary>
    public TextDocument? Owner { get; internal set; }

    /// <summary>Header (top band) or footer (bottom band) of the page.</summary>
    public PageBandRole Role
    {
        get => _role;
        // Assigning the current value raises nothing. Name has no change notification at all.
        set { if (_role == value) return; _role = value; RaiseChanged(); }
    }

    /// <summary>Which pages this band addresses — see <see cref="PageBandRule"/>.</summary>
    public PageBandRule Rule
    {
        get => _rule;
        set
        {
            if (_rule == value)
            {
                return;
            }

            _rule = value;
            RaiseChanged();
        }
    }

    /// <summary>
    /// Raised on <see cref="Role"/> / <see cref="Rule"/> changes.
    /// </summary>
    public event EventHandler? Changed;

    internal object? Tag { get; set; }

    private void RaiseChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
        Owner?.RaisePageBandsChanged();
    }
}

/// <summary>
/// The owned page band collection of a <see cref="TextDocument"/>.
/// </summary>
public sealed class TextPageBandCollection : Collection<TextPageBand>
{
    private readonly TextDocument _document;

    internal TextPageBandCollection(TextDocument document)
        => _document = document;

    /// <summary>
    /// The band matching <paramref name="role"/> and <paramref name="rule"/> exactly (e.g.
    /// <see cref="PageBandRole.Header"/> / <see cref="PageBandRule.FirstPage"/>), or <see langword="null"/>.
    /// </summary>
    public TextPageBand? Find(PageBandRole role, PageBandRule rule)
    {
        // Duplicate role and rule pairs are not prevented, so the first match in list order wins.
        foreach (TextPageBand band in this)
        {
            if (band.Role == role && band.Rule == rule)
            {
                return band;
            }
        }
        return null;
    }

    /// <summary>The band with this id, or <see langword="null"/>.</summary>
    public TextPageBand? Find(Guid id)
    {
        foreach (TextPageBand band in this)
        {
            if (band.Id == id)
            {
                return band;
            }
        }
        return null;
    }

    protected override void InsertItem(int index, TextPageBand item)
    {
        CheckCanAdd(item);
        base.InsertItem(index, item);
        Adopt(item);
        // Section references are collected after the band is adopted, and stored with the undo
        // record.
        RecordMutation(item, index, true, PageBandUndoUnit.GetSectionReferences(_document, item));
        _document.RaisePageBandsChanged();
    }

    protected override void SetItem(int index, TextPageBand item)
    {
        TextPageBand old = this[index];
        if (ReferenceEquals(old, item))
        {
            return;
        }
        CheckCanAdd(item);
        // Gathered while the old band is still in the collection and not yet released.
        IReadOnlyList<(Section Section, PageBandReferences References)>? oldReferences = PageBandUndoUnit.GetSectionReferences(_document, old);
        base.SetItem(index, item);
        Release(old);
        Adopt(item);
        RecordMutation(old, index, false, oldReferences);
        RecordMutation(item, index, true, PageBandUndoUnit.GetSectionReferences(_document, item));
        _document.RaisePageBandsChanged();
    }

    protected override void RemoveItem(int index)
    {
        TextPageBand old = this[index];
        IReadOnlyList<(Section Section, PageBandReferences References)>? oldReferences = PageBandUndoUnit.GetSectionReferences(_document, old);
        base.RemoveItem(index);
        Release(old);
        RecordMutation(old, index, false, oldReferences);
        _document.RaisePageBandsChanged();
    }

    protected override void ClearItems()
    {
        var removed = new List<TextPageBand>(this);
        // One entry per removed band, index-aligned with removed, and all collected before the
        // clear.
        var references = new List<IReadOnlyList<(Section Section, PageBandReferences References)>>(removed.Count);
        foreach (TextPageBand band in removed)
        {
            references.Add(PageBandUndoUnit.GetSectionReferences(_document, band));
        }
        base.ClearItems();
        foreach (TextPageBand old in removed)
        {
            Release(old);
        }
        // Logged from the last index down, so undo can reinsert each band at its index in
        // ascending order.
        for (int i = removed.Count - 1; i >= 0; i--)
        {
            RecordMutation(removed[i], i, false, references[i]);
        }
        _document.RaisePageBandsChanged();
    }

    private void RecordMutation(TextPageBand band, int index, bool isAdd,
        IReadOnlyList<(Section Section, PageBandReferences References)>? references)
        => _document.UndoManager?.Record(new PageBandUndoUnit(_document, band, index, isAdd, references));

    private void CheckCanAdd(TextPageBand? item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        if (_document.IsBandOrFootnoteDocument)
        {
            // a band body has no page bands of its own
            throw new InvalidOperationException("A page band or a footnote cannot own page bands.");
        }
        if (ReferenceEquals(item.Document, _document))
        {
            throw new InvalidOperationException("A document cannot be its own page band.");
        }
        if (item.Owner != null)
        {
            throw new InvalidOperationException(ReferenceEquals(item.Owner, _document)
                ? "The page band is already owned by this document."
                : "The page band belongs to another document; remove it there first.");
        }
    }

    private void Adopt(TextPageBand item)
    {
        item.Owner = _document;
        item.Document.ParentDocument = _document;
        // The band body shares the owner's undo history.
        item.Document.UndoManager = _document.UndoManager;
    }

    private static void Release(TextPageBand item)
    {
        item.Owner = null;
        item.Document.ParentDocument = null;
        item.Document.UndoManager = null;
    }
}
