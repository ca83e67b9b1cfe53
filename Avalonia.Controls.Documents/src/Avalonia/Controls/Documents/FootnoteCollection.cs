/*
 * Every member branches on Model, which is read fresh from the document each time. With a text
 * model, footnotes are stored as notes from GetOrCreateNote and turned back into Footnote objects
 * by WrapFootnote; without one, they sit in _items. Insertions pass ValidateInsert and then
 * AttachCore, which makes the document their logical parent; removals end in DetachCore.
 * FootnotesChanged is raised here only while no model exists. Once a model exists, members read
 * only the model, so AttachPendingFootnotes is what carries locally held footnotes over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.LogicalTree;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents;

/// <summary>
/// A document's model of footnotes. The model is the source of truth, so this collection is a
/// typed view of the text document model's footnote collection when the document has realized
/// one: every footnote then has a corresponding <see cref="TextFootnote"/>. Footnotes may be
/// added before the text model exists; they are then recorded locally and moved into the document
/// model when it is created or re-created. Footnotes are logical children of their document, but
/// they are not part of the visual tree.
/// </summary>
public sealed class FootnoteCollection : IList<Footnote>, IReadOnlyList<Footnote>
{
    private readonly FlowDocument _document;
    private readonly List<Footnote> _items = new();

    internal FootnoteCollection(FlowDocument owner)
    {
        _document = owner ?? throw new ArgumentNullException(nameof(owner));
    }

    private TextFootnoteCollection? Model => _document.RawTextDocument?.Footnotes;

    /// <summary>
    /// Moves footnotes recorded before the text model existed into the model.
    /// </summary>
    internal void AttachPendingFootnotes(TextDocument target)
    {
        if (_items.Count == 0)
        {
            return;
        }

        // The list is snapshotted and emptied before the move, so no footnote is held in both
        // places. The logical parents set at insertion are not changed here.
        var pending = _items.ToArray();
        _items.Clear();

        foreach (var footnote in pending)
        {
            target.Footnotes.Add(footnote.GetOrCreateNote());
        }
    }

    /// <inheritdoc/>
    public int Count => Model?.Count ?? _items.Count;

    /// <inheritdoc/>
    public bool IsReadOnly => false;

    /// <inheritdoc/>
    public Footnote this[int index]
    {
        get
        {
            var model = Model;
            return model is null ? _items[index] : WrapFootnote(model[index]);
        }
        set
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The old value is read through the getter, so assigning the footnote already at that
            // index returns early without validation.
            var old = this[index];

            if (old == value)
            {
                return;
            }

            ValidateInsert(value);

            if (Model is { } model)
            {
                model[index] = value.GetOrCreateNote();
            }
            else
            {
                _items[index] = value;
            }

            // The old footnote is detached before the new one is attached, so in local mode
            // FootnotesChanged is raised twice.
            DetachCore(old);
            AttachCore(value);
        }
    }

    /// <summary>
    /// Returns the footnote by its body note id, or null.
    /// </summary>
    /// <param name="noteId">The body note id.</param>
    public Footnote? Find(int noteId)
    {
        var model = Model;

        if (model is not null)
        {
            // With a model the lookup is delegated to it. Locally the list is scanned in order and
            // the first footnote with that NoteId is returned.
            return model.Find(noteId) is { } note ? WrapFootnote(note) : null;
        }

        foreach (var item in _items)
        {
            if (item.NoteId == noteId)
            {
                return item;
            }
        }

        return null;
    }

    internal Footnote WrapFootnote(TextFootnote note)
    {
        // A note whose Tag already holds a Footnote gives that object back. Otherwise a new
        // Footnote wraps the note, and it is parented only if the note belongs to this document's
        // current text model.
        if (note.Tag is Footnote footnote)
        {
            return footnote;
        }

        var created = new Footnote(note);

        if (note.Owner == _document.RawTextDocument)
        {
            SetLogicalParent(created);
        }

        return created;
    }

    /// <inheritdoc/>
    public void Add(Footnote item)
    {
        Insert(Count, item);
    }

    /// <inheritdoc/>
    public void Insert(int index, Footnote item)
    {
        if (item is null)
        {
            throw new ArgumentNullException(nameof(item));
        }

        // Validation runs before anything is stored, so a rejected footnote leaves the collection
        // unchanged.
        ValidateInsert(item);

        if (Model is { } model)
        {
            model.Insert(index, item.GetOrCreateNote());
        }
        else
        {
            _items.Insert(index, item);
        }

        AttachCore(item);
    }

    /// <inheritdoc/>
    public bool Remove(Footnote item)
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
        // The footnote is read first because, in model mode, it can only be wrapped while its note
        // is still in the model.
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
        // The footnotes are copied first, since once storage is cleared they can no longer be
        // enumerated for detaching.
        var removed = new List<Footnote>(this);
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
    public bool Contains(Footnote item) => item is not null && item.InitializeFootnote(_document);

    /// <inheritdoc/>
    public int IndexOf(Footnote item)
    {
        if (item is null)
        {
            return -1;
        }

        var model = Model;

        if (model is not null)
        {
            // A footnote with no Note cannot be in the model, so it gives -1 and Remove returns
            // false for it.
            return item.Note is { } note ? model.IndexOf(note) : -1;
        }

        return _items.IndexOf(item);
    }

    /// <inheritdoc/>
    public void CopyTo(Footnote[] array, int arrayIndex)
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
    public IEnumerator<Footnote> GetEnumerator()
    {
        // Model is captured once, so a model created during enumeration does not switch the
        // source; in model mode its Count is re-read at each step.
        var model = Model;

        if (model is not null)
        {
            for (var i = 0; i < model.Count; ++i)
            {
                yield return WrapFootnote(model[i]);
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

    private void ValidateInsert(Footnote item)
    {
        // The owner must be a document node. An attached footnote is then rejected, with the
        // message chosen by whether InitializeFootnote reports this document as the owner.
        if (!_document.IsDocumentNode)
        {
            throw new InvalidOperationException(
                "A page band or a footnote cannot own footnotes.");
        }

        if (item.IsAttached)
        {
            throw new InvalidOperationException(item.InitializeFootnote(_document)
                ? "The footnote is already owned by this document."
                : "The footnote belongs to another document; remove it there first.");
        }
    }

    private void AttachCore(Footnote item)
    {
        SetLogicalParent(item);

        if (Model is null)
        {
            _document.RaiseFootnotesChanged();
        }
    }

    private void DetachCore(Footnote item)
    {
        // The parent is cleared only when it is this document; a footnote parented elsewhere keeps
        // its parent.
        if (item.Parent == _document)
        {
            ((ISetLogicalParent)item).SetParent(null);
        }

        if (Model is null)
        {
            _document.RaiseFootnotesChanged();
        }
    }

    private void SetLogicalParent(Footnote item)
    {
        // An existing parent is never replaced.
        if (item.Parent is null)
        {
            ((ISetLogicalParent)item).SetParent(_document);
        }
    }
}
