/*
 * A footnote is a body document whose root must be of kind Footnote, plus a note id and an
 * optional label; changing either raises Changed and then notifies the owning document.
 * TextFootnoteCollection is the owning list. Every insert, replace, remove and clear adopts or
 * releases footnotes by setting Owner, ParentDocument and UndoManager. When the owner has an undo
 * manager, each change also records a FootnoteUndoUnit and then raises the owner's
 * footnotes-changed notification. Ownership is exclusive, and page band or footnote documents
 * cannot own footnotes themselves.
 */
using System.Collections.ObjectModel;

namespace Avalonia.Controls.Documents.TextModel
{
    /// <summary>
    /// A footnote: a body document keyed by a note id.
    /// </summary>
    public sealed class TextFootnote
    {
        private int _noteId;
        private string? _label;

        public TextFootnote()
            : this(new TextDocument(TextDocumentNodeKind.Footnote))
        {
        }

        /// <summary>
        /// The note id defaults to 0 and is not checked for uniqueness; Find returns the first
        /// footnote with a matching id. The root-kind check guarantees every footnote body is
        /// Footnote-rooted.
        /// </summary>
        public TextFootnote(TextDocument document, int noteId = 0, string? label = null)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            if (document.RootNode.Kind != TextDocumentNodeKind.Footnote)
            {
                throw new ArgumentException("A footnote's document needs a root of kind " + nameof(TextDocumentNodeKind.Footnote) + ".", nameof(document));
            }
            _noteId = noteId;
            _label = label;
        }

        /// <summary>Body document, rooted in a <see cref="TextDocumentNodeKind.Footnote"/> node.</summary>
        public TextDocument Document { get; }

        /// <summary>Owning document, or <see langword="null"/> while detached.</summary>
        public TextDocument? Owner { get; internal set; }

        public int NoteId
        {
            get => _noteId;
            // Assigning the current value returns early, so neither Changed nor the owner
            // notification fires.
            set { if (_noteId == value) return; _noteId = value; RaiseChanged(); }
        }

        public string? Label
        {
            get => _label;
            set { if (_label == value) return; _label = value; RaiseChanged(); }
        }

        /// <summary>Raised on <see cref="NoteId"/>/<see cref="Label"/> changes.</summary>
        public event EventHandler? Changed;

        internal object? Tag { get; set; }

        private void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
            // The owner is notified after the footnote's own subscribers. A detached footnote
            // raises only Changed.
            Owner?.RaiseFootnotesChanged();
        }
    }

    /// <summary>
    /// The owned footnote collection of a <see cref="TextDocument"/>.
    /// </summary>
    public sealed class TextFootnoteCollection : Collection<TextFootnote>
    {
        private readonly TextDocument _owner;

        internal TextFootnoteCollection(TextDocument owner)
        {
            _owner = owner;
        }

        /// <summary>First footnote with this note id, or <see langword="null"/>.</summary>
        public TextFootnote? Find(int noteId)
        {
            foreach (TextFootnote footnote in this)
            {
                if (footnote.NoteId == noteId)
                {
                    return footnote;
                }
            }
            return null;
        }

        /// <summary>1 + the largest note id (at least 1).</summary>
        internal int NextNoteId()
        {
            // Starting at 1 means an empty collection, or one holding only ids ≤ 0, yields 1. Ids
            // 2 and 5 yield 6; gaps are never reused.
            int next = 1;
            foreach (TextFootnote footnote in this)
            {
                if (footnote.NoteId >= next)
                {
                    next = footnote.NoteId + 1;
                }
            }
            return next;
        }

        /// <summary>Moves the footnote at <paramref name="from"/> to <paramref name="to"/> — recorded, undoable.</summary>
        internal void Move(int from, int to)
        {
            if (from == to)
            {
                return;
            }
            TextFootnote moved = this[from];
            // The base methods bypass this class's overrides, so the footnote stays adopted and no
            // per-step validation or undo recording happens. The to index applies to the list
            // after removal.
            base.RemoveItem(from);
            base.InsertItem(to, moved);
            // The pair of units mirrors the two base calls: a removal at from, then an insertion
            // at to.
            RecordMutation(moved, from, false);
            RecordMutation(moved, to, true);
            _owner.RaiseFootnotesChanged();
        }

        protected override void InsertItem(int index, TextFootnote item)
        {
            // Validation runs before the base insert, so a rejected item leaves the collection and
            // the item untouched.
            CheckCanAdd(item);
            base.InsertItem(index, item);
            Adopt(item);
            RecordMutation(item, index, true);
            _owner.RaiseFootnotesChanged();
        }

        protected override void SetItem(int index, TextFootnote item)
        {
            TextFootnote old = this[index];
            // Putting the same instance back is a no-op. Without this check, CheckCanAdd would
            // reject it as already owned by this document.
            if (ReferenceEquals(old, item))
            {
                return;
            }
            CheckCanAdd(item);
            base.SetItem(index, item);
            Release(old);
            Adopt(item);
            // The removal of the old footnote is recorded before the addition of the new one, in
            // the same order as the state change.
            RecordMutation(old, index, false);
            RecordMutation(item, index, true);
            _owner.RaiseFootnotesChanged();
        }

        protected override void RemoveItem(int index)
        {
            TextFootnote old = this[index];
            base.RemoveItem(index);
            Release(old);
            RecordMutation(old, index, false);
            _owner.RaiseFootnotesChanged();
        }

        protected override void ClearItems()
        {
            // A copy is needed because base.ClearItems empties the list before the footnotes are
            // released.
            var removed = new List<TextFootnote>(this);
            base.ClearItems();
            foreach (TextFootnote old in removed)
            {
                Release(old);
            }
            // Units are recorded from last to first with their original indexes, as though items
            // were removed from the back one at a time. For example, [A, B, C] records C at 2,
            // then B at 1, then A at 0.
            for (int i = removed.Count - 1; i >= 0; i--)
            {
                RecordMutation(removed[i], i, false);
            }
            // A clear raises one notification for all removed footnotes.
            _owner.RaiseFootnotesChanged();
        }

        private void RecordMutation(TextFootnote footnote, int index, bool isAdd)
            => _owner.UndoManager?.Record(new FootnoteUndoUnit(_owner, footnote, index, isAdd));

        private void CheckCanAdd(TextFootnote? item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            // Page band and footnote bodies cannot nest footnotes of their own.
            if (_owner.IsBandOrFootnoteDocument)
            {
                throw new InvalidOperationException("A page band or a footnote cannot own footnotes.");
            }
            if (ReferenceEquals(item.Document, _owner))
            {
                throw new InvalidOperationException("A document cannot be its own footnote.");
            }
            // A footnote may belong to only one collection at a time; it must be removed from its
            // current owner before it can be added here.
            if (item.Owner != null)
            {
                throw new InvalidOperationException(ReferenceEquals(item.Owner, _owner)
                    ? "The footnote is already owned by this document."
                    : "The footnote belongs to another document; remove it there first.");
            }
        }

        private void Adopt(TextFootnote item)
        {
            item.Owner = _owner;
            item.Document.ParentDocument = _owner;
            // The body shares the owner's undo manager, so edits inside the footnote go into the
            // same history. Release clears the manager again.
            item.Document.UndoManager = _owner.UndoManager;
        }

        private static void Release(TextFootnote item)
        {
            item.Owner = null;
            item.Document.ParentDocument = null;
            item.Document.UndoManager = null;
        }
    }
}
