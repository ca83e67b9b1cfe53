/*
 * Records annotation changes on PDF pages as undoable entries and replays them. Each recording
 * method builds an UndoableAction whose undo and redo delegates run through MutatePageAsync. Those
 * delegates either recommit an AnnotationMemento or find an annotation by its stored name and
 * remove or resize it. The history object is created on the first record, and its HistoryChanged
 * event refreshes CanUndo/CanRedo and raises UndoRedoStateChanged. Recording returns early while
 * the history reports IsRunning, and UndoAsync/RedoAsync settle any pending form edit before
 * stepping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Rebuilds an annotation from a memento by choosing a creation call per annotation kind. It
    /// returns the new index, or -1 when a transient kind has no quads. On success it writes the
    /// stored properties and the memento's name, so later lookups by name (RemoveAnnotation,
    /// ApplyBounds) find this new annotation.
    /// </summary>
    private int CommitAnnotation(PdfiumPage page, AnnotationMemento memento)
    {
        int index;
        AnnotationInfo model = memento.Model;
        // Kinds in TransientKinds are drawn from quad paths, so null or empty Paths yields -1 and
        // nothing is written to the page. A missing color falls back to GetColorForKind.
        if (TransientKinds.Contains(model.AnnotationType))
        {
            var quads = model.Paths;
            if (quads == null || quads.Count <= 0)
            {
                return -1;
            }
            index = page.AddMarkupAnnotation(model.AnnotationType, quads, model.Color ?? GetColorForKind(model.AnnotationType));
        }
        else if (model.AnnotationType == OperationCode.Code1)
        {
            index = page.AddTextAnnotation(model.Bounds, model.Contents ?? string.Empty, model.Color);
        }
        else if (model.AnnotationType == OperationCode.Code2)
        {
            // The sticky note's text comes from memento.Uri, not from model.Contents.
            index = page.AddStickyNoteAnnotation(model.Bounds, memento.Uri ?? string.Empty);
        }
        else if (model.AnnotationType == OperationCode.Code13 && model.StampLabel is { } stampText)
        {
            index = PdfAnnotationHelper.CreateStampAnnotation(
                page,
                model.Bounds,
                0d,
                0d,
                model.Contents ?? stampText,
                stampText,
                model.Color ?? new PdfAnnotationColor(200, 30, 30, 255),
                model.Rotation,
                model.StampStyle,
                model.StampDetail);
        }
        else
        {
            index = AddAnnotation(page, memento.PageIndex, model, 0f, 0f);
        }

        // Only a successful creation gets the name. Without SetAnnotationName, a later undo or
        // redo could not locate this annotation.
        if (index >= 0)
        {
            PdfAnnotationHelper.WriteAnnotationProperties(page.PageHandle, index, model);
            PdfAnnotationHelper.SetAnnotationName(page.PageHandle, index, memento.Name);
        }
        return index;
    }

    /// <summary>
    /// Snapshots every annotation of one kind that has at least one path. GetOrCreateAnnotationId
    /// gives each a stable name, so two snapshots can be compared and replayed by name.
    /// </summary>
    private List<AnnotationMemento> CollectAnnotations(PdfiumPage page, int pageIndex, OperationCode kind)
    {
        var result = new List<AnnotationMemento>();
        foreach (AnnotationInfo info in page.LoadAnnotations())
        {
            if (info.AnnotationType == kind && info.Paths is { Count: > 0 })
            {
                string name = GetOrCreateAnnotationId(page, info.AnnotationIndex);
                result.Add(new AnnotationMemento(pageIndex, name, info, null));
            }
        }
        return result;
    }

    /// <summary>
    /// Records a before/after markup snapshot pair, but only when the sets of names differ. The
    /// comparison uses names only. For example, before {a,b} and after {a,b} is skipped, while
    /// before {a,b} and after {a,c}, or lists of different length, is recorded.
    /// </summary>
    private void PushMarkupEdit(int pageIndex, OperationCode subtype, List<AnnotationMemento> before, List<AnnotationMemento> after)
    {
        if (IsUndoSuspended)
        {
            return;
        }
        if (before.Count == after.Count &&
            before.Select(m => m.Name).ToHashSet().SetEquals(after.Select(m => m.Name)))
        {
            return;
        }
        RecordUndoEntry(new UndoableAction("Edit markup",
            () => ApplyMarkupSnapshot(pageIndex, subtype, before),
            () => ApplyMarkupSnapshot(pageIndex, subtype, after),
            false));
    }

    /// <summary>
    /// Makes the page's markup of one subtype match the snapshot exactly: it removes every matching
    /// annotation, then recommits each memento in target. The lambda reports true whether or not
    /// the commits succeed.
    /// </summary>
    private Task ApplyMarkupSnapshot(int pageIndex, OperationCode subtype, List<AnnotationMemento> target)
    {
        return MutatePageAsync(pageIndex, page =>
        {
            // Indices are removed from highest to lowest so each removal leaves the remaining
            // indices valid. With indices 2 and 5, removing 2 first would shift the annotation at
            // 5 down to 4.
            var indices = page.LoadAnnotations()
                .Where(a => a.AnnotationType == subtype && a.Paths is { Count: > 0 })
                .Select(a => a.AnnotationIndex)
                .OrderByDescending(i => i)
                .ToList();
            foreach (int index in indices)
            {
                page.RemoveAnnotation(index);
            }
            foreach (var memento in target)
            {
                CommitAnnotation(page, memento);
            }
            return true;
        });
    }

    /// <summary>
    /// Looks up the annotation by its stored name rather than by index, because indices can shift
    /// between recording and replay. It returns false when no annotation carries that name.
    /// </summary>
    private static bool RemoveAnnotation(PdfiumPage page, string name)
    {
        int index = PdfAnnotationHelper.FindAnnotationIndex(page.PageHandle, name);
        if (index < 0)
        {
            return false;
        }
        page.RemoveAnnotation(index);
        return true;
    }

    /// <summary>
    /// Undo removes the annotation by the memento's name; redo recommits the memento and succeeds
    /// only when CommitAnnotation returns a non-negative index. A null memento, or a call during
    /// replay, records nothing.
    /// </summary>
    private void AddAnnotation(AnnotationMemento memento)
    {
        if (memento is null || IsUndoSuspended)
        {
            return;
        }
        RecordUndoEntry(new UndoableAction("Add annotation",
            () => MutatePageAsync(memento.PageIndex, p => RemoveAnnotation(p, memento.Name)),
            () => MutatePageAsync(memento.PageIndex, p => CommitAnnotation(p, memento) >= 0),
            false));
    }

    /// <summary>
    /// This is the mirror of AddAnnotation: undo recommits the saved memento and redo removes it by
    /// name.
    /// </summary>
    private void DeleteAnnotation(AnnotationMemento memento)
    {
        if (memento is null || IsUndoSuspended)
        {
            return;
        }
        RecordUndoEntry(new UndoableAction("Delete annotation",
            () => MutatePageAsync(memento.PageIndex, p => CommitAnnotation(p, memento) >= 0),
            () => MutatePageAsync(memento.PageIndex, p => RemoveAnnotation(p, memento.Name)),
            false));
    }

    /// <summary>
    /// Undo removes the annotation named by after and commits before; redo does the reverse. Each
    /// direction uses its own memento's PageIndex for the page it mutates.
    /// </summary>
    private void EditAnnotation(AnnotationMemento before, AnnotationMemento after)
    {
        if (before is null || after is null || IsUndoSuspended)
        {
            return;
        }
        RecordUndoEntry(new UndoableAction("Edit annotation",
            () => MutatePageAsync(before.PageIndex, p =>
            {
                RemoveAnnotation(p, after.Name);
                return CommitAnnotation(p, before) >= 0;
            }),
            () => MutatePageAsync(after.PageIndex, p =>
            {
                RemoveAnnotation(p, before.Name);
                return CommitAnnotation(p, after) >= 0;
            }),
            false));
    }

    /// <summary>
    /// Only the rectangle changes: the annotation is found by name and its bounds are set to the
    /// recorded rectangle.
    /// </summary>
    private void ResizeAnnotation(int pageIndex, string name, FloatRect before, FloatRect after)
    {
        if (IsUndoSuspended)
        {
            return;
        }
        RecordUndoEntry(new UndoableAction("Resize annotation",
            () => MutatePageAsync(pageIndex, p => ApplyBounds(p, name, before)),
            () => MutatePageAsync(pageIndex, p => ApplyBounds(p, name, after)),
            false));
    }

    private static bool ApplyBounds(PdfiumPage page, string name, FloatRect bounds)
    {
        int index = PdfAnnotationHelper.FindAnnotationIndex(page.PageHandle, name);
        if (index < 0)
        {
            return false;
        }
        PdfAnnotationHelper.SetAnnotationRect(page, index, bounds);
        return true;
    }

    /// <summary>
    /// The history is created lazily on the first recorded entry. Until then redactionHistory stays
    /// null, and UndoAsync, RedoAsync and the limit syncs do nothing.
    /// </summary>
    private UndoRedoHistory UndoManagerInstance => redactionHistory ??= CreateUndoManager();

    private UndoRedoHistory CreateUndoManager()
    {
        // Capacity starts from MaxUndoSteps and Limit from MaxRedactionUndoSteps. SyncUndoLimit
        // and SyncRedactionUndoLimit push later property changes into the existing history.
        var manager = new UndoRedoHistory(MaxUndoSteps) { Limit = MaxRedactionUndoSteps };
        manager.HistoryChanged += (_, _) => RefreshUndoState();
        return manager;
    }

    public int MaxRedactionUndoSteps
    {
        get => GetValue(MaxRedactionUndoStepsProperty);
        set => SetValue(MaxRedactionUndoStepsProperty, value);
    }

    public bool IsRedactionUndoEnabled
    {
        get => GetValue(IsRedactionUndoEnabledProperty);
        set => SetValue(IsRedactionUndoEnabledProperty, value);
    }

    public int MaxUndoSteps
    {
        get => GetValue(MaxUndoStepsProperty);
        set => SetValue(MaxUndoStepsProperty, value);
    }

    /// <summary>
    /// Gets whether there is at least one tracked change available to undo.
    /// </summary>
    public bool CanUndo
    {
        get => canUndo;
        private set => SetAndRaise(CanUndoProperty, ref canUndo, value);
    }

    /// <summary>
    /// Gets whether there is at least one tracked change available to redo.
    /// </summary>
    public bool CanRedo
    {
        get => canRedo;
        private set => SetAndRaise(CanRedoProperty, ref canRedo, value);
    }

    /// <summary>
    /// Raised after <see cref="CanUndo"/> or <see cref="CanRedo"/> changes, e.g. right after an undoable
    /// annotation mutation is recorded, undone, or redone.
    /// </summary>
    public event EventHandler? UndoRedoStateChanged;

    /// <summary>
    /// Undoes the most recent tracked change and moves it to the redo stack. A no-op when
    /// <see cref="CanUndo"/> is <see langword="false"/>.
    /// </summary>
    public void Undo() => TaskExtensions.ObserveTaskFaults(UndoAsync(), "Undo");

    /// <summary>
    /// Re-applies the most recently undone tracked change, then moves it back to the undo stack. A no-op
    /// when <see cref="CanRedo"/> is <see langword="false"/>.
    /// </summary>
    public void Redo() => TaskExtensions.ObserveTaskFaults(RedoAsync(), "Redo");

    /// <summary>
    /// Undoes the most recent tracked change and awaits its completion.
    /// A no-op when <see cref="CanUndo"/> is <see langword="false"/>.
    /// </summary>
    public async Task UndoAsync()
    {
        // Settling a pending form edit first keeps an in-progress edit from being left out of, or
        // interleaved with, the step being undone.
        ClearPendingEdit();
        if (redactionHistory is null)
        {
            return;
        }
        // Completes without stepping when the history has nothing to undo, matching the no-op
        // described above.
        await redactionHistory.UndoAsync();
    }

    /// <summary>
    /// Re-applies the most recently undone tracked change and awaits its completion.
    /// A no-op when <see cref="CanRedo"/> is <see langword="false"/>.
    /// </summary>
    public async Task RedoAsync()
    {
        ClearPendingEdit();
        if (redactionHistory is null)
        {
            return;
        }
        // As with UndoAsync, the history decides whether a redo step exists.
        await redactionHistory.RedoAsync();
    }

    /// <summary>
    /// When a form field is focused and the document adapter exposes a form handler, leaving focus
    /// is used instead of CommitPendingEdit. Otherwise the pending edit is committed directly.
    /// </summary>
    private void ClearPendingEdit()
    {
        if (IsFormFocused && (loadedDocument as PdfDocumentAdapter)?.FormHandler is { } store)
        {
            LeaveFormFocus(store);
            return;
        }
        CommitPendingEdit();
    }

    /// <summary>
    /// Clears selection, note and form-group tracking along with all history entries. The history
    /// object itself is kept.
    /// </summary>
    internal void ResetState()
    {
        hasPendingSelection = false;
        pendingNoteKey = null;
        activeAnnotationGroup = null;
        redactionHistory?.Clear();
    }

    /// <summary>
    /// Every recorded entry also marks the document dirty.
    /// </summary>
    internal void RecordUndoEntry(IDocumentSource entry)
    {
        UndoManagerInstance.Record(entry);
        MarkDirty();
    }

    /// <summary>
    /// This is false before the history exists. Each recording method checks it so that changes
    /// made during a replay are not recorded again.
    /// </summary>
    internal bool IsUndoSuspended => redactionHistory?.IsRunning ?? false;

    private void SyncUndoLimit()
    {
        if (redactionHistory is not null)
        {
            redactionHistory.Capacity = MaxUndoSteps;
        }
    }

    private void SyncRedactionUndoLimit()
    {
        if (redactionHistory is not null)
        {
            redactionHistory.Limit = MaxRedactionUndoSteps;
        }
    }

    /// <summary>
    /// Refreshes the <see cref="CanUndo"/>/<see cref="CanRedo"/> properties and raises
    /// <see cref="UndoRedoStateChanged"/> from the current history state.
    /// </summary>
    private void RefreshUndoState()
    {
        // Before any history exists, CanUndo and CanRedo keep their current values and no event is
        // raised.
        if (redactionHistory is null)
        {
            return;
        }
        CanUndo = redactionHistory.CanUndo;
        CanRedo = redactionHistory.CanRedo;
        UndoRedoStateChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Tracks the form field group under focus so that value changes become undo entries. The
    /// pending edit is committed when focus moves to another page or another annotation. A baseline
    /// is captured on the first focus, and a field edit is queued whenever the current values
    /// differ from that baseline.
    /// </summary>
    internal void UpdateHoverAnnotation(PdfiumPage page)
    {
        if (IsUndoSuspended || (loadedDocument as PdfDocumentAdapter)?.FormHandler is not { } store)
        {
            return;
        }

        int focusedIndex = store.GetFocusedAnnotationIndex(page.PageHandle);
        var group = activeAnnotationGroup;
        // Compares focus against the first captured field of the group, so focus moving within the
        // same group counts as the same group.
        if (group is not null &&
            (group.PageIndex != page.Index || group.Before[0].AnnotationIndex != focusedIndex))
        {
            CommitPendingEdit();
        }
        if (focusedIndex < 0)
        {
            return;
        }

        // This reads the field again rather than the local group, so any change made by
        // CommitPendingEdit is observed.
        if (activeAnnotationGroup is null)
        {
            var fields = CollectRelatedFields(store, page, focusedIndex);
            if (fields.Count > 0)
            {
                activeAnnotationGroup = new AnnotationGroup(page.Index, fields);
            }
            return;
        }

        // Groups whose first field has type 6 are not compared here.
        if (activeAnnotationGroup.Before[0].FieldType != 6)
        {
            var fields = CollectRelatedFields(store, page, focusedIndex);
            if (fields.Count > 0 && !FieldsEqual(activeAnnotationGroup.Before, fields))
            {
                // Queues the old baseline against the new values, then replaces the baseline so
                // the next comparison starts from the current state.
                QueueFieldEdit(page.Index, activeAnnotationGroup.Before, fields);
                activeAnnotationGroup = new AnnotationGroup(page.Index, fields);
            }
        }
    }
}
