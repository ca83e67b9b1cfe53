/*
 * Records undo entries for form-field edits and redactions, and drives zooming, both by step and
 * by fitting the page to the viewport. A pointer press snapshots the clicked field and its
 * same-name group into activeAnnotationGroup. CommitPendingEdit later re-snapshots those fields
 * and records one undo entry if any value changed. The fit modes compute a zoom from the viewport
 * size minus a 40-unit margin and set it through SetZoomLevelSilently. That call raises
 * isScaleDirty so ApplyZoom keeps the fit mode instead of switching to Manual. Viewport resizes in
 * a fit mode are debounced by a 120 ms timer before the fit is reapplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : Avalonia.Controls.Primitives.TemplatedControl
    {
        /// <summary>
        /// Called on every pointer press while a form-editing tool is active.
        /// Commits any pending edit, then snapshots the field the cursor landed on
        /// together with the fields of its group.
        /// </summary>
        internal void HandlePointerPressed(PdfiumPage page, double pdfX, double pdfY)
        {
            // While undo recording is suspended no before-snapshot is taken, so no entry can be
            // recorded later for this gesture.
            if (IsUndoSuspended)
                return;
            var formHandler = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
            if (formHandler == null)
                return;
            // A negative index means no field lies under the cursor; the method returns without
            // committing, so any pending edit stays open.
            var fieldIndex = formHandler.GetFieldIndexAt(page.PageHandle, pdfX, pdfY);
            if (fieldIndex < 0)
                return;
            // Before[0] is the clicked field, because CollectRelatedFields puts it first. A press
            // on that same field keeps the original before-snapshot, so repeated clicks collapse
            // into one undo step. Before is never empty, since a group is only created from a
            // non-empty list.
            var pendingGroup = activeAnnotationGroup;
            if (pendingGroup != null &&
                pendingGroup.PageIndex == page.Index &&
                pendingGroup.Before[0].AnnotationIndex == fieldIndex)
                return;

            // The previous field's edit must be committed against its own before-snapshot before
            // the group is replaced.
            CommitPendingEdit();

            var relatedFields = CollectRelatedFields(formHandler, page, fieldIndex);
            // An empty list leaves activeAnnotationGroup null, because the commit above already
            // cleared it.
            if (relatedFields.Count > 0)
                activeAnnotationGroup = new AnnotationGroup(page.Index, relatedFields);
        }

        /// <summary>
        /// Commits the pending snapshot pair once a form-editing gesture has ended.
        /// All cached fields are committed in one undo step, so undo restores the
        /// whole group at once.
        /// </summary>
        internal void CommitPendingEdit()
        {
            var pendingGroup = activeAnnotationGroup;
            // The group is cleared before any early return, so a commit that cannot finish drops
            // the pending edit instead of leaving it behind.
            activeAnnotationGroup = null;
            if (pendingGroup == null || IsUndoSuspended)
                return;
            var formHandler = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
            if (formHandler == null)
                return;
            // If the page can no longer be found, the edit is dropped without an undo entry.
            var page = FindPageByIndex(pendingGroup.PageIndex)?.Page;
            if (page == null)
                return;

            // Re-snapshot all previously-cached fields on this page and match by id.
            var snapshots = pendingGroup.Before
                .Select(s => formHandler.GetFieldSnapshot(page.PageHandle, s.AnnotationIndex))
                .ToList();
            // If any field no longer yields a snapshot, nothing is recorded, since a partial group
            // would not line up position by position with Before.
            if (snapshots.Any(s => s == null)) return;
            var after = snapshots
                .Select(s => s!)
                .ToList();

            // A click that changed no value, such as focusing a field without typing, records no
            // entry.
            if (!FieldsEqual(pendingGroup.Before, after))
                QueueFieldEdit(pendingGroup.PageIndex, pendingGroup.Before, after);
        }

        /// <summary>
        /// Returns the clicked field followed by every other field on the page that
        /// shares its name. Used to expand a click on a radio button into the whole group.
        /// </summary>
        private static List<AnnotationPart> CollectRelatedFields(AnnotationStore formHandler, PdfiumPage page, int clickedIndex)
        {
            var relatedFields = new List<AnnotationPart>();
            // A null snapshot for the clicked field yields an empty list, and the caller then
            // creates no group.
            var clicked = formHandler.GetFieldSnapshot(page.PageHandle, clickedIndex);
            if (clicked == null)
                return relatedFields;
            // Put the clicked widget first so the undo binding is keyed to it.
            relatedFields.Add(clicked);
            // Only fields of type 3 with a non-empty name are expanded to their same-name
            // siblings; every other field is snapshotted alone.
            if (clicked.FieldType == 3 && clicked.FieldName.Length > 0)
            {
                foreach (var fieldIndex in formHandler.FindFieldIndicesByName(page.PageHandle, clicked.FieldName))
                {
                    // The clicked field is already first in the list and must not appear twice.
                    if (fieldIndex == clickedIndex)
                        continue;  // already added
                    var member = formHandler.GetFieldSnapshot(page.PageHandle, fieldIndex);
                    if (member != null)
                        relatedFields.Add(member);
                }
            }
            return relatedFields;
        }

        private static bool FieldsEqual(IReadOnlyList<AnnotationPart> before, IReadOnlyList<AnnotationPart> after)
        {
            if (before.Count != after.Count)
                return false;
            // Pairs are matched by position, and both the index and the value must agree. For
            // example, before [5:off, 6:on] and after [5:on, 6:off] compare unequal, so an entry
            // is recorded.
            return before.Zip(after).All(pair =>
                pair.First.AnnotationIndex == pair.Second.AnnotationIndex && pair.First.ValueEquals(pair.Second));
        }

        private void QueueFieldEdit(int pageIndex, IReadOnlyList<AnnotationPart> before, IReadOnlyList<AnnotationPart> after)
        {
            if (IsUndoSuspended)
                return;
            // Undo restores the before-snapshots and redo restores the after-snapshots. Both
            // lambdas capture the lists passed in.
            RecordUndoEntry(new UndoableAction("Edit form field",
                () => RestoreAnnotationSnapshotsAsync(pageIndex, before),
                () => RestoreAnnotationSnapshotsAsync(pageIndex, after),
                false));
        }

        private void QueueRedactionUndo(int pageIndex, RedactionResult result, PdfAnnotationColor color)
        {
            // Nothing is recorded when redaction undo is disabled or its step limit is zero.
            if (IsUndoSuspended || !IsRedactionUndoEnabled || MaxRedactionUndoSteps == 0)
                return;
            // The original bytes and the areas are copied into locals, and the lambdas capture
            // those locals. Undo restores the page bytes; redo reapplies the same areas with the
            // same color.
            byte[] originalBytes = result.OriginalBytes;
            IReadOnlyList<FloatQuad> areas = result.Areas;
            RecordUndoEntry(new UndoableAction("Redact",
                () => RestoreRedactionAsync(pageIndex, originalBytes),
                () => ApplyRedactionAsync(pageIndex, areas, color),
                true));
        }

        private void OnViewportSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isDetached || loadedDocument == null)
                return;
            // Only the three fit modes react to a resize; a manual zoom keeps its value.
            if (zoomMode is not (PdfZoomMode.FitPage or PdfZoomMode.FitWidth or PdfZoomMode.FitHeight))
                return;
            // The timer is created once and reused for every later resize.
            if (flyoutDelayTimer == null)
            {
                flyoutDelayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(120) };
                flyoutDelayTimer.Tick += (_, _) =>
                {
                    // Stopping inside Tick makes the timer fire once per burst instead of
                    // repeating.
                    flyoutDelayTimer?.Stop();
                    ReapplyFitMode();
                };
            }
            // Restarting the interval debounces resizes. Events at 0, 50 and 100 ms produce a
            // single refit at about 220 ms.
            flyoutDelayTimer.Stop();
            flyoutDelayTimer.Start();
        }

        private void SetZoomLevelSilently(double zoom)
        {
            // The flag tells ApplyZoom that this change comes from a fit calculation, so zoomMode
            // is not reset to Manual. The finally block clears the flag even if the setter throws.
            isScaleDirty = true;
            try
            {
                ZoomLevel = zoom;
            }
            finally
            {
                isScaleDirty = false;
            }
        }

        private void ReapplyFitMode()
        {
            // Refitting is skipped during a page transition; any other zoomMode value matches no
            // case and does nothing.
            if (isDetached || loadedDocument == null || isPageTransitionActive)
                return;
            switch (zoomMode)
            {
                case PdfZoomMode.FitPage:
                    ApplyFitPage(false);
                    break;
                case PdfZoomMode.FitWidth:
                    ApplyFitWidth(false);
                    break;
                case PdfZoomMode.FitHeight:
                    ApplyFitHeight(false);
                    break;
            }
        }

        public void ZoomIn()
        {
            // Any step zoom leaves the fit modes.
            zoomMode = PdfZoomMode.Manual;
            // A positive ZoomStep gives a fixed increment. Otherwise the first ZoomSteps entry
            // above the current level is taken, which is the next step up when the array is
            // ascending.
            if (ZoomStep > 0)
            {
                ZoomLevel += ZoomStep;
                PostFocus();
                return;
            }
            for (int i = 0; i < ZoomSteps.Length; i++)
            {
                // The 0.001 tolerance skips the step equal to the current level. At 1.0 with steps
                // [1.0, 1.25], the result is 1.25.
                if (ZoomSteps[i] > ZoomLevel + 0.001)
                {
                    ZoomLevel = Math.Min(ZoomSteps[i], MaxZoom);
                    PostFocus();
                    return;
                }
            }
            // Past the largest step, the zoom goes straight to MaxZoom.
            ZoomLevel = MaxZoom;
            PostFocus();
        }

        public void ZoomOut()
        {
            zoomMode = PdfZoomMode.Manual;
            if (ZoomStep > 0)
            {
                ZoomLevel -= ZoomStep;
                PostFocus();
                return;
            }
            // The scan runs downward to find the largest step below the current level, clamped to
            // MinZoom.
            for (int i = ZoomSteps.Length - 1; i >= 0; i--)
            {
                if (ZoomSteps[i] < ZoomLevel - 0.001)
                {
                    ZoomLevel = Math.Max(ZoomSteps[i], MinZoom);
                    PostFocus();
                    return;
                }
            }
            ZoomLevel = MinZoom;
            PostFocus();
        }

        public void ResetZoom()
        {
            zoomMode = PdfZoomMode.Manual;
            ZoomLevel = 1.0;
            PostFocus();
        }

        public void FitWidth()
        {
            ApplyFitWidth(true);
        }

        private void ApplyFitWidth(bool focus)
        {
            IPdfDocument doc = loadedDocument;
            if (doc == null || scrollViewer == null)
                return;
            zoomMode = PdfZoomMode.FitWidth;
            try
            {
                // CurrentPage is 1-based. With a viewport 840 wide and a page 612 wide, the zoom
                // is (840 - 40) / 612, about 1.307.
                double pageWidth = doc.GetPageSize(CurrentPage - 1).Item1;
                double available = scrollViewer.Viewport.Width - 40;
                // A viewport not yet laid out (40 or less) or a zero page size leaves the zoom
                // unchanged.
                if (available > 0 && pageWidth > 0)
                    SetZoomLevelSilently(available / pageWidth);
            }
            catch (ObjectDisposedException)
            {
                // If the document was disposed during the call, the method returns without moving
                // focus.
                return;
            }
            if (focus)
                PostFocus();
        }

        public void FitHeight()
        {
            ApplyFitHeight(true);
        }

        private void ApplyFitHeight(bool focus)
        {
            IPdfDocument doc = loadedDocument;
            if (doc == null || scrollViewer == null)
                return;
            zoomMode = PdfZoomMode.FitHeight;
            try
            {
                // This mirrors ApplyFitWidth but uses the page height against the viewport height.
                double pageHeight = doc.GetPageSize(CurrentPage - 1).Item2;
                double available = scrollViewer.Viewport.Height - 40;
                if (available > 0 && pageHeight > 0)
                    SetZoomLevelSilently(available / pageHeight);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (focus)
                PostFocus();
        }

        public void FitPage()
        {
            ApplyFitPage(true);
        }

        private void ApplyFitPage(bool focus)
        {
            IPdfDocument doc = loadedDocument;
            if (doc == null || scrollViewer == null)
                return;
            zoomMode = PdfZoomMode.FitPage;
            double availableWidth = scrollViewer.Viewport.Width - 40;
            double availableHeight = scrollViewer.Viewport.Height - 40;
            double contentWidth, contentHeight;
            try
            {
                // In two-page mode the content is both spread pages side by side plus a 20-unit
                // gap, with the taller page's height. Two 612×792 pages give 1244×792. A 1000×800
                // viewport then gives min(960/1244, 760/792), about 0.772.
                if (ViewMode == PdfViewMode.TwoPages)
                {
                    var (leftPage, rightPage) = GetSpreadPages(CurrentPage);
                    var (leftWidth, leftHeight) = doc.GetPageSize(leftPage - 1);
                    // A missing right page (0 or past the end) fits the left page alone.
                    if (rightPage > 0 && rightPage <= doc.PageCount)
                    {
                        var (rightWidth, rightHeight) = doc.GetPageSize(rightPage - 1);
                        contentWidth = leftWidth + rightWidth + 20;
                        contentHeight = Math.Max(leftHeight, rightHeight);
                    }
                    else
                    {
                        contentWidth = leftWidth;
                        contentHeight = leftHeight;
                    }
                }
                else
                {
                    var (pageWidth, pageHeight) = doc.GetPageSize(CurrentPage - 1);
                    contentWidth = pageWidth;
                    contentHeight = pageHeight;
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (availableWidth > 0 && availableHeight > 0 && contentWidth > 0 && contentHeight > 0)
            {
                double scaleX = availableWidth / contentWidth;
                double scaleY = availableHeight / contentHeight;
                // The smaller scale is used so both dimensions fit.
                SetZoomLevelSilently(Math.Min(scaleX, scaleY));
            }
            if (focus)
                PostFocus();
        }

        private void ApplyZoom(double oldZoom, double newZoom)
        {
            // A zoom change that does not come from a fit calculation turns a fit mode into
            // Manual.
            bool leaveFitMode = !isScaleDirty &&
                zoomMode is PdfZoomMode.FitPage or PdfZoomMode.FitWidth or PdfZoomMode.FitHeight;
            if (leaveFitMode)
                zoomMode = PdfZoomMode.Manual;

            UpdateZoomLabel();
            SyncZoomModeValue();
            DisposeHandlers();

            IPdfDocument doc = loadedDocument;
            // The in-place rescale requires continuous mode with an image for every page;
            // otherwise the layout is rebuilt through ScrollAndRenderAsync.
            bool rescaleInPlace = ViewMode == PdfViewMode.Continuous && scrollViewer != null && doc != null &&
                !isDetached && pageImages.Count > 0 && pageImages.Count == doc.PageCount;
            if (ViewMode == PdfViewMode.Continuous && scrollViewer != null && pageImages.Count > 0 && doc != null && !isApplyingZoom)
            {
                // The scroll anchor is captured before the scale changes so the view can return to
                // the same spot afterwards.
                CaptureScrollAnchor();
                isNarrowLayout = true;
            }
            if (rescaleInPlace)
            {
                ApplyScale(newZoom);
                if (!isApplyingZoom)
                {
                    // The restore is posted at Render priority, so it runs after layout has
                    // applied the new scale. anchorPageIndex is then reset to -1.
                    Dispatcher.UIThread.Post(() =>
                    {
                        RestoreScrollAnchor();
                        anchorPageIndex = -1;
                    }, DispatcherPriority.Render);
                }
            }

            // The event is raised after the mode update, so handlers see the resulting zoomMode.
            ZoomChanged?.Invoke(this, new PdfZoomChangedEventArgs(oldZoom, newZoom, zoomMode));

            if (rescaleInPlace)
            {
                // The in-place path only schedules a render and skips the full relayout.
                ScheduleRender();
                return;
            }
            // Faults of the async relayout are observed under the given label instead of going
            // unobserved.
            global::TaskExtensions.ObserveTaskFaults(ScrollAndRenderAsync(0), "OnZoomChanged");
        }
    }
}
