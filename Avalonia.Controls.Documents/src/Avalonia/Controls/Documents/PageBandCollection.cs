using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.LogicalTree;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents;

/// <summary>
/// A document's model of page bands - headers, footers, and first-page, odd- or even-page
/// variants of them. The model is the source of truth, so this collection is a typed view of the
/// text document model's page band collection when the document has realized one: every page
/// band then has a corresponding <see cref="TextPageBand"/>. Bands may be added before the text
/// model exists; they are then recorded locally and moved into the document model when it is
/// created or re-created. Bands are logical children of their document, but they are not part of
/// the visual tree.
/// </summary>
public sealed class PageBandCollection : IList<PageBand>, IReadOnlyList<PageBand>
{
    private readonly FlowDocument _document;
    private readonly List<PageBand> _items = new();

    internal PageBandCollection(FlowDocument document)
    {
        _document = document;
    }

    /// <summary>
    /// This is null until the document has a text model. Every member branches on it.
    /// </summary>
    private TextPageBandCollection? Model => _document.RawTextDocument?.PageBands;

    /// <summary>
    /// Moves bands recorded before the text model existed into the model.
    /// </summary>
    internal void AttachPendingPageBands(TextDocument target)
    {
        if (_items.Count == 0)
        {
            return;
        }

        // The local list is emptied first, so afterwards each band lives only in the model. Order
        // is kept.
        var pending = _items.ToArray();
        _items.Clear();

        foreach (var band in pending)
        {
            target.PageBands.Add(band.EnsureBand());
        }
    }

    /// <inheritdoc/>
    public int Count => Model?.Count ?? _items.Count;

    /// <inheritdoc/>
    public bool IsReadOnly => false;

    /// <inheritdoc/>
    public PageBand this[int index]
    {
        get
        {
            var model = Model;
            // With a model, reads go through WrapPageBand, which reuses the PageBand stored in the
            // band's Tag.
            return model is null ? _items[index] : WrapPageBand(model[index]);
        }
        set
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Assigning the band already in the slot is a no-op. This check comes before
            // validation, which would otherwise reject it as already owned.
            var old = this[index];

            if (old == value)
            {
                return;
            }

            // Validated before anything changes, so a rejected value leaves the slot untouched.
            ValidateInsert(value);

            if (Model is { } model)
            {
                model[index] = value.EnsureBand();
            }
            else
            {
                _items[index] = value;
            }

            DetachCore(old);
            AttachCore(value);
        }
    }

    /// <summary>
    /// Returns the band with the given role and rule, or null.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="rule">The page rule.</param>
    public PageBand? Find(PageBandRole role, PageBandRule rule)
    {
        // Returns the first band whose role and rule both match.
        var model = Model;

        if (model is not null)
        {
            return model.Find(role, rule) is { } band ? WrapPageBand(band) : null;
        }

        foreach (var item in _items)
        {
            if (item.Role == role && item.Rule == rule)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the band with the given identifier, or null.
    /// </summary>
    /// <param name="id">The identifier.</param>
    public PageBand? Find(Guid id)
    {
        // Matches on Id. Without a model, the first local band with that Id wins.
        var model = Model;

        if (model is not null)
        {
            return model.Find(id) is { } band ? WrapPageBand(band) : null;
        }

        foreach (var item in _items)
        {
            if (item.Id == id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// A newly created wrapper is parented to this document only when the band belongs to this
    /// document's model.
    /// </summary>

    internal PageBand WrapPageBand(TextPageBand band)
    {
        if (band.Tag is PageBand pageBand)
        {
            return pageBand;
        }

        var created = new PageBand(band);

        if (band.Owner == _document.RawTextDocument)
        {
            SetLogicalParent(created);
        }

        return created;
    }

    /// <inheritdoc/>
    public void Add(PageBand item)
    {
        // Goes through Insert, so adding gets the same validation and parenting.
        Insert(Count, item);
    }

    /// <inheritdoc/>
    public void Insert(int index, PageBand item)
    {
        if (item is null)
        {
            throw new ArgumentNullException(nameof(item));
        }

        ValidateInsert(item);

        if (Model is { } model)
        {
            // The model stores the TextPageBand from EnsureBand.
            model.Insert(index, item.EnsureBand());
        }
        else
        {
            _items.Insert(index, item);
        }

        AttachCore(item);
    }

    /// <inheritdoc/>
    public bool Remove(PageBand item)
    {
        var index = IndexOf(item);

        if (index < 0)
        {
            return false;
        }

        RemoveAt(index);
        return true;
    }

    /// <inheritdoc/>
    public void RemoveAt(int index)
    {
        // The band is read before removal because the index no longer refers to it afterwards.
        var item = this[index];

        if (Model is { } model)
        {
            model.RemoveAt(index);
        }
        else
        {
            _items.RemoveAt(index);
        }

        DetachCore(item);
    }

    /// <inheritdoc/>
    public void Clear()
    {
        // Snapshot taken before clearing, so every removed band can be detached.
        var removed = new List<PageBand>(this);
        var model = Model;

        if (model is not null)
        {
            model.Clear();
        }
        else
        {
            _items.Clear();
        }

        foreach (var item in removed)
        {
            DetachCore(item);
        }
    }

    /// <inheritdoc/>
    public bool Contains(PageBand item) => item is not null && item.Initialize(_document);

    /// <inheritdoc/>
    public int IndexOf(PageBand item)
    {
        if (item is null)
        {
            return -1;
        }

        var model = Model;

        if (model is not null)
        {
            // A band with no Band cannot be in the model.
            return item.Band is { } band ? model.IndexOf(band) : -1;
        }

        return _items.IndexOf(item);
    }

    /// <inheritdoc/>
    public void CopyTo(PageBand[] array, int arrayIndex)
    {
        if (array is null)
        {
            throw new ArgumentNullException(nameof(array));
        }

        var i = 0;

        foreach (var item in this)
        {
            array[arrayIndex + i++] = item;
        }
    }

    /// <inheritdoc/>
    public IEnumerator<PageBand> GetEnumerator()
    {
        // Model is read once, when enumeration starts. model.Count is read on every step.
        var model = Model;

        if (model is not null)
        {
            for (var i = 0; i < model.Count; ++i)
            {
                yield return WrapPageBand(model[i]);
            }
        }
        else
        {
            for (var i = 0; i < _items.Count; ++i)
            {
                yield return _items[i];
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private void ValidateInsert(PageBand item)
    {
        // The owner must be a document root kind, and the band must not already have an owner.
        // Initialize decides which of the two messages applies.
        if (!_document.IsDocumentRootKind)
        {
            throw new InvalidOperationException("A page band cannot own page bands.");
        }

        if (item.HasOwner)
        {
            throw new InvalidOperationException(item.Initialize(_document)
                ? "The page band is already owned by this document."
                : "The page band belongs to another document; remove it there first.");
        }
    }

    /// <summary>
    /// PageBandsChanged is raised here only while there is no model.
    /// </summary>
    private void AttachCore(PageBand item)
    {
        SetLogicalParent(item);

        if (Model is null)
        {
            _document.RaisePageBandsChanged();
        }
    }

    private void DetachCore(PageBand item)
    {
        // ApplyPageBand runs while the band still has this document as its parent, with the text
        // model's notifications suspended. With no model, the using statement receives null and
        // does nothing.
        using (_document.RawTextDocument?.SuspendNotifications())
        {
            _document.ApplyPageBand(item);
        }

        // The parent is cleared only if it is still this document.
        if (item.Parent == _document)
        {
            ((ISetLogicalParent)item).SetParent(null);
        }

        if (Model is null)
        {
            _document.RaisePageBandsChanged();
        }
    }

    private void SetLogicalParent(PageBand item)
    {
        // An existing parent is never overwritten.
        if (item.Parent is null)
        {
            ((ISetLogicalParent)item).SetParent(_document);
        }
    }
}
