/*
 * Routes a left-button press inside the PDF viewer to one of several tool handlers, tested in a
 * fixed order: an active annotation frame or outline, draw mode, stamp placement, sticky-note
 * placement, text-select links, shape tools, and finally form fields, links, editable content and
 * text selection. Each branch returns once it has acted, so this order decides which tool wins
 * when several flags are set. A branch that starts a gesture sets one of isDraggingAdorner,
 * isDrawing or holdActive and captures the pointer. Async work goes to
 * TaskExtensions.ObserveTaskFaults rather than being awaited, and ObjectDisposedException from a
 * page disposed mid-press is swallowed, so the press is ignored.
 */
using System;
using System.Linq;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    private void HandlePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (loadedDocument is null)
            return;

        // A press outside the content area starts nothing. It only exits annotation mode, and only
        // when an annotation is selected and the press came from a visual inside the scroll
        // viewer.
        if (!IsPointerInsideContent(e))
        {
            if (HasSelectedAnnotation && e.Source is Visual sourceVisual)
            {
                if (scrollViewer is not null && scrollViewer.IsVisualAncestorOf(sourceVisual))
                    ExitAnnotationMode();
            }
            return;
        }

        var pointerProperties = e.GetCurrentPoint(this).Properties;
        // Right and middle presses end here without being handled.
        if (!pointerProperties.IsLeftButtonPressed)
            return;

        // Presses inside the open text editor are left to the editor, so clicking while typing
        // does not commit or reset the annotation. The bounds test uses editor-relative
        // coordinates and is inclusive, from 0 to Width and 0 to Height.
        if (IsAnnotating && textEditor is not null)
        {
            var tbPt = e.GetPosition(textEditor);
            if (tbPt.X >= 0 && tbPt.Y >= 0
                && tbPt.X <= textEditor.Bounds.Width
                && tbPt.Y <= textEditor.Bounds.Height)
                return;
        }

        // Annotation state tied to a disposed page is dropped before the frame and outline branch
        // reads it.
        if (currentPage?.Page is { IsDisposed: true })
            ResetAnnotationState();

        if ((activeFrame is not null || activeOutline is not null) && currentPage is not null)
        {
            // A double click (ClickCount of 2 or more) opens the text editor only when there is a
            // frame and annotationMode is Code3, or is Code5, Code6 or Code7 while
            // IsShapeSubtypeSelectable is set. It must also land inside ShapeBounds, or it falls
            // through to the drag test.
            var opensTextEditor = e.ClickCount >= 2 && activeFrame is not null
                && (annotationMode == OperationCode.Code3
                    || (IsShapeSubtypeSelectable && annotationMode is OperationCode.Code5 or OperationCode.Code6 or OperationCode.Code7));
            if (opensTextEditor)
            {
                var editPoint = e.GetPosition(currentPage);
                if (activeFrame!.ShapeBounds.Contains(editPoint))
                {
                    CreateTextEditor();
                    e.Handled = true;
                    return;
                }
            }

            var framePoint = e.GetPosition(currentPage);
            // Frame bounds are refreshed before the drag hit tests compare framePoint against
            // them.
            UpdateFrameBounds();
            // The frame is tried first. Because || short-circuits, the outline is asked only when
            // there is no frame or TryBeginDrag returned false.
            var dragStarted = (activeFrame?.TryBeginDrag(framePoint) ?? false)
                || (activeOutline?.BeginDrag(framePoint) ?? false);
            if (dragStarted)
            {
                // The editor text is saved before the drag starts. The adorner is then
                // re-rendered, and the editor is realigned to the frame's bounds and rotation, or
                // to the outline's points.
                SaveEditorText();
                isDraggingAdorner = true;
                BeginDrag(framePoint);
                RenderAnnotation();
                if (activeFrame is not null)
                    ArrangeActiveAnnotation(activeFrame.ShapeBounds, activeFrame.Rotation);
                else if (activeOutline is not null)
                    SyncEditorPoints();
                SetActivePageIndex(CurrentPageIndex);
                // Capturing keeps later pointer events routed to the viewer while the adorner is
                // dragged.
                e.Pointer.Capture(this);
                e.Handled = true;
                return;
            }

            // A press that misses the frame and outline deselects the annotation. CommitEditAsync
            // is not awaited. If an edit was in progress, the press is consumed; otherwise it goes
            // on to the tool branches below.
            var wasAnnotating = IsAnnotating;
            if (IsAnnotating)
                CommitEditAsync();
            ResetAnnotationState();
            if (wasAnnotating)
            {
                e.Handled = true;
                return;
            }
        }

        // Draw mode always returns here, even when no page is under the pointer. A hit on editable
        // content starts an edit gesture; anything else starts a new stroke.
        if (AnnotationMode == AnnotationMode.Draw)
        {
            var drawHitPage = FindPageAtPointer(e);
            if (drawHitPage?.Page is not null)
            {
                var drawPoint = e.GetPosition(drawHitPage);
                // DeviceToPagePoint turns the control-relative point, at the page's Scale, into
                // PDF page coordinates, which every hit test below uses.
                var (drawPdfX, drawPdfY) = drawHitPage.Page.DeviceToPagePoint(drawPoint.X, drawPoint.Y, drawHitPage.Scale);
                if (TryHitTestEdit(drawHitPage, drawPdfX, drawPdfY))
                {
                    // The same edit-gesture sequence appears in three branches: clear and announce
                    // the text selection, set isDrawing, record drawStartPoint against
                    // currentPage, then capture.
                    selection.Reset();
                    selection.OnSelectionChanged();
                    isDrawing = true;
                    drawStartPoint = e.GetPosition(currentPage);
                    e.Pointer.Capture(this);
                    e.Handled = true;
                    return;
                }
                BeginStroke(e, drawHitPage);
            }
            return;
        }

        if (HasStampLabelOverride)
        {
            var stampPage = FindPageAtPointer(e);
            if (stampPage?.Page is not null)
            {
                // The page may be disposed between FindPageAtPointer and the coordinate
                // conversion. That exception is swallowed and the press is left unhandled.
                try
                {
                    var stampPoint = e.GetPosition(stampPage);
                    var (stampPdfX, stampPdfY) = stampPage.Page.DeviceToPagePoint(stampPoint.X, stampPoint.Y, stampPage.Scale);
                    // Placement runs without being awaited, so the event is marked handled before
                    // the stamp exists.
                    global::TaskExtensions.ObserveTaskFaults(PlaceSelectedStampAsync(stampPage.Page.Index, stampPdfX, stampPdfY), "OnTextSelectionPointerPressed");
                    e.Handled = true;
                }
                catch (ObjectDisposedException)
                {
                }
            }
            return;
        }

        if (IsDrawToolActive)
        {
            // Presses on an existing sticky note are ignored, and so are presses while the note
            // editor is open or dismissing, so a second note is not created over the first.
            if (e.Source is Visual noteSource && IsInsideStickyNote(noteSource))
                return;

            var noteEditor = documentSession;
            if (noteEditor is not null && (noteEditor.IsOpen || noteEditor.IsDismissing))
                return;

            var notePage = FindPageAtPointer(e);
            if (notePage?.Page is not null)
            {
                try
                {
                    var notePoint = e.GetPosition(notePage);
                    var (notePdfX, notePdfY) = notePage.Page.DeviceToPagePoint(notePoint.X, notePoint.Y, notePage.Scale);
                    global::TaskExtensions.ObserveTaskFaults(AddStickyNoteAtOverlayAsync(notePage, notePdfX, notePdfY), "OnTextSelectionPointerPressed");
                    e.Handled = true;
                }
                catch (ObjectDisposedException)
                {
                }
            }
            return;
        }

        // With no draw tool active, presses on a sticky note are still left to the note.
        if (e.Source is Visual sourceControl && IsInsideStickyNote(sourceControl))
            return;

        if (IsTextSelectActive)
        {
            var linkPage = FindPageAtPointer(e);
            if (linkPage?.Page is not null)
            {
                try
                {
                    var linkPoint = e.GetPosition(linkPage);
                    var (linkPdfX, linkPdfY) = linkPage.Page.DeviceToPagePoint(linkPoint.X, linkPoint.Y, linkPage.Scale);
                    // In text-select mode, a link hit starts annotation creation from the first
                    // three tuple items. Any other press goes to the page-level
                    // HandlePointerPressed overload.
                    var linkHit = HitTestLink(linkPage, linkPdfX, linkPdfY);
                    if (linkHit.HasValue)
                    {
                        var link = linkHit.Value;
                        BeginAnnotationCreate(linkPage, link.Item1, link.Item2, link.Item3);
                        e.Handled = true;
                        return;
                    }
                    HandlePointerPressed(e, linkPage);
                }
                catch (ObjectDisposedException)
                {
                }
            }
            return;
        }

        // Shape tools mirror draw mode: a hit on editable content starts an edit gesture,
        // otherwise OnShapePointerPressed handles the press.
        if (IsShapeSelected || IsTextShapeSelected)
        {
            var shapePage = FindPageAtPointer(e);
            if (shapePage?.Page is not null)
            {
                var shapePoint = e.GetPosition(shapePage);
                var (shapePdfX, shapePdfY) = shapePage.Page.DeviceToPagePoint(shapePoint.X, shapePoint.Y, shapePage.Scale);
                if (TryHitTestEdit(shapePage, shapePdfX, shapePdfY))
                {
                    selection.Reset();
                    selection.OnSelectionChanged();
                    isDrawing = true;
                    drawStartPoint = e.GetPosition(currentPage);
                    e.Pointer.Capture(this);
                    e.Handled = true;
                    return;
                }
                OnShapePointerPressed(e, shapePage);
            }
            return;
        }

        var selectionPage = FindPageAtPointer(e);
        if (selectionPage?.Page is null || selectionPage.Selection is null)
            return;

        try
        {
            var selectionControlPoint = e.GetPosition(selectionPage);
            var (pdfX, pdfY) = selectionPage.Page.DeviceToPagePoint(selectionControlPoint.X, selectionControlPoint.Y, selectionPage.Scale);
            // Forms are handled only when CanEditForms is set and the document is a
            // PdfDocumentAdapter. A fieldIndex of 0 or more means a field lies under the point.
            var formStore = CanEditForms ? (loadedDocument as PdfDocumentAdapter)?.FormHandler : null;
            if (formStore is not null)
            {
                var fieldIndex = formStore.GetFieldIndexAt(selectionPage.Page.PageHandle, pdfX, pdfY);
                // While a form has focus, every press is sent to the form handler as a PointerDown
                // followed at once by a PointerUp. A hit on a field keeps focus on that page. A
                // miss the form did not handle kills focus and clears the focused page and image.
                if (IsFormFocused)
                {
                    var flags = MapModifiersToFlags(e.KeyModifiers);
                    HandlePointerPressed(selectionPage.Page, pdfX, pdfY);
                    var handledByForm = formStore.PointerDown(selectionPage.Page.PageHandle, flags, pdfX, pdfY);
                    formStore.PointerUp(selectionPage.Page.PageHandle, flags, pdfX, pdfY);
                    MarkDirty();
                    if (fieldIndex >= 0)
                    {
                        focusedFormPage = selectionPage.Page;
                        // focusedImage is the first Image among the page's siblings. It is null
                        // when the parent is not a Grid.
                        focusedImage = (selectionPage.Parent as Grid)?.Children.OfType<Image>().FirstOrDefault();
                    }
                    else if (!handledByForm)
                    {
                        formStore.KillFocus();
                        IsFormFocused = false;
                        focusedFormPage = null;
                        focusedImage = null;
                    }
                    UpdateHoverAnnotation(selectionPage.Page);
                    global::TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "OnTextSelectionPointerPressed");
                    e.Handled = true;
                    return;
                }

                // A press on a field while no form has focus clicks the field, marks forms focused
                // and takes keyboard focus for the viewer.
                if (fieldIndex >= 0)
                {
                    var flags = MapModifiersToFlags(e.KeyModifiers);
                    HandlePointerPressed(selectionPage.Page, pdfX, pdfY);
                    formStore.PointerDown(selectionPage.Page.PageHandle, flags, pdfX, pdfY);
                    formStore.PointerUp(selectionPage.Page.PageHandle, flags, pdfX, pdfY);
                    MarkDirty();
                    IsFormFocused = true;
                    focusedFormPage = selectionPage.Page;
                    focusedImage = (selectionPage.Parent as Grid)?.Children.OfType<Image>().FirstOrDefault();
                    Focus(NavigationMethod.Unspecified, KeyModifiers.None);
                    UpdateHoverAnnotation(selectionPage.Page);
                    global::TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "OnTextSelectionPointerPressed");
                    e.Handled = true;
                    return;
                }
            }

            // A press that reaches link or text handling commits any pending annotation edit
            // first, without awaiting it.
            if (IsAnnotating)
                CommitEditAsync();

            // Links open only on a single click whose hit carries a non-null fourth item. A double
            // click on a link falls through to editing or selection.
            if (e.ClickCount == 1)
            {
                var linkHit = HitTestLink(selectionPage, pdfX, pdfY);
                if (linkHit.HasValue)
                {
                    var link = linkHit.Value;
                    if (link.Item4 is not null)
                    {
                        ClearLinkHighlight();
                        ActivateLink(link.Item4);
                        e.Handled = true;
                        return;
                    }
                }
            }

            if (TryHitTestEdit(selectionPage, pdfX, pdfY))
            {
                selection.Reset();
                selection.OnSelectionChanged();
                isDrawing = true;
                drawStartPoint = e.GetPosition(currentPage);
                e.Pointer.Capture(this);
                e.Handled = true;
            }
            else
            {
                var hitPage = selectionPage.Page;
                // The character hit test runs through RunGated with a tolerance of 10. When text
                // copying is not allowed, charIndex is -1, so no selection can start.
                var charIndex = IsTextCopyAllowed
                    ? PdfiumAdapter.RunGated(() => hitPage.GetCharIndexAt(pdfX, pdfY, 10d))
                    : -1;
                // For touch, selection is deferred by storing pendingHold. The press is neither
                // captured nor marked handled.
                if (charIndex >= 0 && e.Pointer.Type == PointerType.Touch)
                {
                    pendingHold = (selectionPage, charIndex, pdfX, pdfY);
                }
                else if (charIndex >= 0)
                {
                    // For mouse or pen, a selection region is anchored at the hit character and
                    // PDF point, and the pointer is captured for the drag.
                    ResetAnnotationState();
                    selectionPage.Selection.BeginRegion(selectionPage.Page.Index, charIndex, pdfX, pdfY);
                    selectionPage.Selection.OnSelectionChanged();
                    holdActive = true;
                    editingPage = selectionPage;
                    e.Pointer.Capture(this);
                    e.Handled = true;
                }
                else
                {
                    // A press on empty page space clears any existing text selection.
                    ResetAnnotationState();
                    if (selection.HasSelection)
                        ClearSelection();
                }
            }
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
