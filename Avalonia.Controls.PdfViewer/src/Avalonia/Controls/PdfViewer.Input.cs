/*
 * Routes pointer movement and release for the PDF viewer through a fixed priority of gesture
 * modes, wires toolbar template parts, and toggles the narrow-layout search cluster.
 * HandlePointerMoved checks, in order, an adorner drag, a pending draw press, an annotation
 * stroke, a shape drag, the isAutoSaving branch, press-and-hold text selection, a focused form
 * field, and finally the hover cursor. HandlePointerReleased checks the same flags in nearly the
 * same order, so whichever mode is active ends it and clears pointer capture. OnPointerCaptureLost
 * clears the drawing, adorner-drag and isAutoSaving flags when capture is taken away. The
 * narrow-layout members combine the control's width with isNarrowToolbarOpen and refresh
 * pseudo-classes after each change.
 */
using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Controls.Pdf.Controls;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private void HandlePointerMoved(object? sender, PointerEventArgs e)
    {
        // Without a loaded document, no gesture or hover branch runs.
        if (loadedDocument is null) return;

        // Dragging an active shape frame or line outline
        if (isDraggingAdorner && currentPage is not null)
        {
            // Drag positions are taken relative to currentPage, so frame and outline coordinates
            // stay page-local.
            var dragPos = e.GetPosition(currentPage);

            if (activeFrame is not null)
            {
                // The frame is updated first; the annotation is then arranged to the frame's new
                // bounds and rotation, and the shape is synced to match.
                activeFrame.UpdateDrag(dragPos, e.KeyModifiers);
                ArrangeActiveAnnotation(activeFrame.ShapeBounds, activeFrame.Rotation);
                SyncShapeWithFrame();
            }
            else if (activeOutline is not null)
            {
                activeOutline.UpdateDrag(dragPos, e.KeyModifiers);
                SyncEditorPoints();
            }

            HandlePointerMoved(e);
            e.Handled = true;
            return;
        }

        if (isDrawing && currentPage is not null)
        {
            // A press becomes a drag only once the pointer moves more than 4 units on either axis.
            // A delta of (5, 0) starts the drag; a delta of (3, 4) stays a click.
            var delta = e.GetPosition(currentPage) - drawStartPoint;

            if (Math.Abs(delta.X) > 4 || Math.Abs(delta.Y) > 4)
            {
                // isDrawing is cleared here, so crossing the threshold is handled once per press.
                isDrawing = false;
                UpdateFrameBounds();

                // The frame is tried first. The outline is asked only when there is no frame or
                // the frame's TryBeginDrag returns false.
                var startsOnAdorner = (activeFrame?.TryBeginDrag(drawStartPoint) ?? false)
                                      || (activeOutline?.BeginDrag(drawStartPoint) ?? false);
                if (startsOnAdorner)
                {
                    // Editor text is saved before the drag state is set up.
                    SaveEditorText();
                    isDraggingAdorner = true;
                    BeginDrag(drawStartPoint);
                    RenderAnnotation();

                    if (activeFrame is not null)
                    {
                        ArrangeActiveAnnotation(activeFrame.ShapeBounds, activeFrame.Rotation);
                    }
                    else if (activeOutline is not null)
                    {
                        SyncEditorPoints();
                    }

                    SetActivePageIndex(CurrentPageIndex);
                }
            }

            // The move is marked handled even below the threshold, so a pending press never
            // reaches the hover logic.
            e.Handled = true;
            return;
        }

        if (isAnnotationDrawing)
        {
            ContinueStroke(e);
            return;
        }

        if (isDragging)
        {
            OnShapePointerMoved(e);
            return;
        }

        if (isAutoSaving)
        {
            HandlePointerMoved2(e);
            return;
        }

        // Press-and-hold text selection: extend the selection under the pointer
        if (holdActive && editingPage?.Page is { } selPage)
        {
            // Capturing the pointer lets the selection keep extending when the pointer leaves the
            // control.
            if (e.Pointer.Captured != this)
            {
                e.Pointer.Capture(this);
            }

            // If the page is disposed mid-gesture, ObjectDisposedException is swallowed and the
            // event stays unhandled.
            try
            {
                var pos = e.GetPosition(editingPage);
                var (pdfX, pdfY) = selPage.DeviceToPagePoint(pos.X, pos.Y, editingPage.Scale);
                // A negative character index means no character lies within the tolerance of 10,
                // and the selection is left unchanged.
                var charIndex = PdfiumAdapter.RunGated(() => selPage.GetCharIndexAt(pdfX, pdfY, 10));
                if (charIndex >= 0)
                {
                    editingPage.Selection?.ExtendRegion(charIndex, pdfX, pdfY);
                    editingPage.Selection?.OnSelectionChanged();
                }

                e.Handled = true;
            }
            catch (ObjectDisposedException) { }

            return;
        }

        // Outside the content area the cursor resets and any stamp preview is removed.
        if (!IsPointerInsideContent(e))
        {
            Cursor = Cursor.Default;
            RemoveStampPreview();
            return;
        }

        // A focused form field receives pointer movement directly
        if (IsFormFocused)
        {
            var formPage = focusedFormPage;
            // This branch runs only with a live focused form page and a PdfDocumentAdapter form
            // handler. Otherwise control falls through to the hover logic.
            if (formPage is not null && !formPage.IsDisposed)
            {
                var store = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
                if (store is not null)
                {
                    try
                    {
                        var formView = FindPageAtPointer(e);
                        if (formView?.Page is not null)
                        {
                            var formPos = e.GetPosition(formView);
                            var (formX, formY) = formView.Page.DeviceToPagePoint(formPos.X, formPos.Y, formView.Scale);
                            store.HandlePointerMove(formView.Page.PageHandle, MapModifiersToFlags(e.KeyModifiers), formX, formY);
                        }
                    }
                    catch (ObjectDisposedException) { }

                    // The move is consumed even when no page is under the pointer or the page was
                    // disposed.
                    e.Handled = true;
                    return;
                }
            }
        }

        var pageView = FindPageAtPointer(e);
        if (pageView?.Page is null)
        {
            Cursor = Cursor.Default;
            RemoveStampPreview();
            return;
        }

        // Adorner cursors win only over the page that holds the active frame or outline. A null
        // cursor there falls through to the checks below.
        if ((activeFrame is not null || activeOutline is not null) && currentPage == pageView)
        {
            var adornerPos = e.GetPosition(pageView);
            var adornerCursor = activeFrame?.GetCursor(adornerPos) ?? activeOutline?.GetCursor(adornerPos);
            if (adornerCursor.HasValue)
            {
                Cursor = new Cursor(adornerCursor.Value);
                return;
            }
        }

        try
        {
            var pos = e.GetPosition(pageView);
            var (pdfX, pdfY) = pageView.Page.DeviceToPagePoint(pos.X, pos.Y, pageView.Scale);
            // A note is placed when the draw tool is active and no document session is open,
            // including when documentSession is null.
            var placesNote = IsDrawToolActive && (documentSession is null || !documentSession.IsOpen);

            // A stamp label override takes precedence over annotations, links and tool cursors
            // whenever no adorner is active.
            if (HasStampLabelOverride && activeFrame is null && activeOutline is null)
            {
                ClearLinkHighlight();
                Cursor = CreateStampCursor();
                UpdateStampPreview(pageView, pos);
                return;
            }

            if (HasAnnotationAt(pageView, pdfX, pdfY))
            {
                Cursor = new Cursor(StandardCursorType.Hand);
                ClearLinkHighlight();
                return;
            }

            // Links are tested only when no adorner is active and the viewer is not annotating. A
            // true result from TryHandleLinkTap gives the hand cursor.
            if (activeFrame is null && activeOutline is null && !IsAnnotating && TryHandleLinkTap(pageView, pdfX, pdfY))
            {
                Cursor = new Cursor(StandardCursorType.Hand);
                return;
            }

            ClearLinkHighlight();

            if (IsTextSelectActive && activeFrame is null && activeOutline is null)
            {
                Cursor = new Cursor(StandardCursorType.Cross);
                return;
            }

            // Tool cursors apply only without an active adorner. Text shapes get an I-beam, note
            // placement gets the note cursor, and other tools get a cross.
            if ((AnnotationMode == AnnotationMode.Draw || IsShapeSelected || IsTextShapeSelected || placesNote)
                && activeFrame is null && activeOutline is null)
            {
                Cursor = IsTextShapeSelected
                    ? new Cursor(StandardCursorType.Ibeam)
                    : placesNote ? CreateNoteCursor() : new Cursor(StandardCursorType.Cross);
            }
            else
            {
                var store = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
                // With no form handler the kind is -1, which skips to the character test.
                var cursorKind = store?.GetCursorKind(pageView.Page.PageHandle, pdfX, pdfY) ?? -1;
                if (cursorKind >= 0)
                {
                    // Kind 6 maps to an I-beam; any other non-negative kind maps to a hand.
                    Cursor = cursorKind == 6
                        ? new Cursor(StandardCursorType.Ibeam)
                        : new Cursor(StandardCursorType.Hand);
                    // The null-forgiving operator holds because a non-negative kind can only come
                    // from a non-null store.
                    store!.HandlePointerMove(pageView.Page.PageHandle, MapModifiersToFlags(e.KeyModifiers), pdfX, pdfY);
                }
                else
                {
                    var page = pageView.Page;
                    // Otherwise the cursor shows an I-beam only when a character lies under the
                    // pointer.
                    var charIndex = PdfiumAdapter.RunGated(() => page.GetCharIndexAt(pdfX, pdfY, 10));
                    Cursor = charIndex >= 0 ? new Cursor(StandardCursorType.Ibeam) : Cursor.Default;
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // A page disposed during hit testing leaves the default cursor.
            Cursor = Cursor.Default;
        }
    }

    /// <summary>
    /// Each branch ends one gesture mode and returns, so at most one mode is finalized per release.
    /// </summary>
    private void HandlePointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // The pointer tracker is released before any branch, whatever mode was active.
        pointerTracker?.ReleasePointer(e.Pointer);

        // A press that never crossed the drag threshold is simply dropped, with capture released.
        if (isDrawing)
        {
            isDrawing = false;
            e.Pointer.Capture(null);
            e.Handled = true;
            return;
        }

        if (isDraggingAdorner && (activeFrame is not null || activeOutline is not null))
        {
            isDraggingAdorner = false;
            e.Handled = true;

            // With a selected page the move across pages runs asynchronously with its faults
            // observed, and EndDrag/CancelDrag are not called on this path.
            if (HasSelectedPage)
            {
                global::TaskExtensions.ObserveTaskFaults(MoveAnnotationAcrossPagesAsync(), "OnTextSelectionPointerReleased");
                e.Pointer.Capture(null);
                return;
            }

            // Otherwise the frame's drag is ended and the outline's drag is cancelled.
            activeFrame?.EndDrag();
            activeOutline?.CancelDrag();
            e.Pointer.Capture(null);
            return;
        }

        if (isAnnotationDrawing)
        {
            EndStroke(e);
            return;
        }

        if (isDragging)
        {
            CompleteShapePointer(e);
            return;
        }

        if (isAutoSaving)
        {
            HandlePointerReleased(e);
            return;
        }

        // Any pending hold is discarded on every release that reaches this point.
        pendingHold = null;

        if (holdActive)
        {
            holdActive = false;
            // RefreshSelectedText runs both before and after editingPage is cleared.
            RefreshSelectedText();
            editingPage = null;
            e.Pointer.Capture(null);
            RefreshSelectedText();
            RefreshPagesAsync();
            SyncAnnotationTogglesToSelection();
            e.Handled = true;
            return;
        }

        // Releases outside the content area are ignored and left unhandled.
        if (!IsPointerInsideContent(e))
        {
            return;
        }

        // Form field clicks are handled on pointer pressed
        if (IsFormFocused)
        {
            e.Handled = true;
            return;
        }

        // Only a right-button release opens a context request. The event is marked handled only
        // when HandleContextRequest returns true.
        if (e.InitialPressMouseButton == MouseButton.Right)
        {
            var pageView = FindPageAtPointer(e);
            if (pageView?.Page is not null)
            {
                try
                {
                    var pos = e.GetPosition(pageView);
                    var (pdfX, pdfY) = pageView.Page.DeviceToPagePoint(pos.X, pos.Y, pageView.Scale);

                    if (HandleContextRequest(pageView, pdfX, pdfY))
                    {
                        e.Handled = true;
                    }
                }
                catch (ObjectDisposedException) { }
            }
        }
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);

        // Releasing the tracker and clearing the flags keeps a lost capture from leaving a draw
        // press, adorner drag or hold selection running.
        pointerTracker?.ReleasePointer(e.Pointer);

        if (holdActive)
        {
            holdActive = false;
            RefreshSelectedText();
            editingPage = null;
            RefreshSelectedText();
        }

        isDrawing = false;
        isDraggingAdorner = false;
        isAutoSaving = false;

        // Any page adorner is removed along with the reset flags.
        RemovePageAdorner();
    }

    /// <summary>
    /// Returns null for a null page. The canvas matches the rendered page size; for example, a
    /// width of 612 at scale 1.5 gives 918.
    /// </summary>
    private SelectionHighlightCanvas? CreateSelectionCanvas(PdfiumPage? page, Bitmap bitmap, double scale)
    {
        if (page is null) return null;

        return new SelectionHighlightCanvas
        {
            Page = page,
            Scale = scale,
            Selection = selection,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Width = page.Width * scale,
            Height = page.Height * scale,
            Focusable = true,
        };
    }

    /// <summary>
    /// Handlers are detached from the previous parts before the new parts are looked up, so
    /// re-applying the template never leaves duplicate subscriptions.
    /// </summary>
    private void OnTemplateApplied(TemplateAppliedEventArgs e)
    {
        if (centerToolbar is not null)
        {
            centerToolbar.OverflowChanged -= OnMoreOptionsOpened;
        }

        if (MoreOptionsDropDown?.Flyout is PopupFlyoutBase oldFlyout)
        {
            oldFlyout.Opening -= OnOverflowChanged;
        }

        if (mobileToolbarScroll is not null)
        {
            mobileToolbarScroll.ScrollChanged -= OnMobileToolbarScrollChanged;
        }

        // A part missing from the template comes back as null, and each subscription below is
        // guarded for that.
        centerToolbar = e.NameScope.Find<OverflowToolbarPanel>("PART_CenterToolbar");
        OverflowMenuPanel = e.NameScope.Find<StackPanel>("PART_ToolbarOverflowStack");
        MoreOptionsDropDown = e.NameScope.Find<DropDownButton>("PART_OverflowButton");
        DesktopToolbarHost = e.NameScope.Find<Panel>("PART_TopToolbarCenterHost");
        mobileToolbarHost = e.NameScope.Find<Panel>("PART_MobileToolbarHost");
        mobileToolbarScroll = e.NameScope.Find<ScrollViewer>("PART_MobileToolbarScroll");
        mobileScrollLeftHint = e.NameScope.Find<Control>("PART_MobileScrollLeftHint");
        mobileScrollRightHint = e.NameScope.Find<Control>("PART_MobileScrollRightHint");
        MobilePinnedHost = e.NameScope.Find<Panel>("PART_MobilePinnedHost");
        formatSeparator = e.NameScope.Find<Control>("PART_FormatSeparator");

        if (mobileToolbarScroll is not null)
        {
            mobileToolbarScroll.ScrollChanged += OnMobileToolbarScrollChanged;
        }

        if (MoreOptionsDropDown is not null)
        {
            // The overflow button is made visible whenever the template provides it.
            MoreOptionsDropDown.IsVisible = true;
        }

        if (MoreOptionsDropDown?.Flyout is PopupFlyoutBase newFlyout)
        {
            newFlyout.Opening += OnOverflowChanged;
        }

        if (centerToolbar is not null)
        {
            centerToolbar.OverflowChanged += OnMoreOptionsOpened;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the viewer is currently in narrow mode.
    /// </summary>
    internal bool IsNarrowLayout
    {
        // A width of 0, as before the first layout, never counts as narrow.
        get => Bounds.Width > 0 && Bounds.Width < NarrowToolbarWidth;
    }

    /// <summary>
    /// Gets a value indicating whether the narrow-toolbar search cluster is currently open.
    /// </summary>
    internal bool IsNarrowToolbarVisible
    {
        // The cluster counts as visible only while the layout is narrow, even if the open flag is
        // still set.
        get => IsNarrowLayout && isNarrowToolbarOpen;
    }

    /// <summary>
    /// Refreshes the pseudo-classes and collapses the narrow-search cluster when no longer needed.
    /// </summary>
    private void UpdateNarrowLayout()
    {
        // Widening out of narrow mode closes the cluster, so it does not reappear on the next
        // narrow resize.
        if (!IsNarrowLayout && isNarrowToolbarOpen)
        {
            isNarrowToolbarOpen = false;
        }

        UpdatePseudoClasses();
    }

    /// <summary>
    /// Activates the narrow-mode search cluster and focuses the search box.
    /// </summary>
    private void OpenSearch()
    {
        isNarrowToolbarOpen = true;
        UpdatePseudoClasses();
        UpdateSearchUi();
        // The box is captured in a local, so the deferred focus acts on the box present at this
        // call.
        var box = searchBox;
        if (box is not null)
        {
            // Focusing is posted at Input priority rather than run inline, after the pseudo-class
            // and search UI updates have been requested.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                box.Focus();
                box.SelectAll();
            }, Avalonia.Threading.DispatcherPriority.Input);
        }
    }

    /// <summary>
    /// Collapses the narrow-mode search cluster, clears any in-progress search, and refreshes the pseudo-classes.
    /// </summary>
    private void CloseSearch()
    {
        // The search is cleared before the cluster collapses, and pseudo-classes are refreshed
        // last to reflect both changes.
        ClearSearch();
        isNarrowToolbarOpen = false;
        UpdatePseudoClasses();
    }
}
