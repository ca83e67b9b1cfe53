/*
 * Turns touch, pinch, hold and mouse-wheel input on the PDF viewer into text selection, zoom and
 * page turns. Scroll and pinch events go to gestureController, which gets the scroll viewer's
 * offset, viewport and extent before each scroll. The wheel handler does its own work: it adds up
 * deltas in scrollTargetOffset, turns a page once a threshold is passed, and then ignores the
 * wheel for 500 ms using lastInteractionTime. Every page turn goes through NextPage or
 * PreviousPage, and the wheel path also requires CanNavigate.
 */
using System;
using Avalonia;
using Avalonia.Input;

namespace Avalonia.Controls;

public partial class PdfViewer : global::Avalonia.Controls.Primitives.TemplatedControl
{
    #region Gesture Handler Wiring

    private void DetachHandlers2()
    {
        if (gestureController != null)
        {
            // Unsubscribe before clearing the field; once it is null these delegates can no longer
            // be removed, and the controller would keep calling OnPageStep and ZoomAt on this
            // viewer.
            gestureController.PageNavigationRequested -= OnPageStep;
            gestureController.PinchZoomRequested -= ZoomAt;
            gestureController = null;
        }

        RemoveHandler(InputElement.ScrollGestureEvent, OnScrollGesture);
        RemoveHandler(InputElement.ScrollGestureEndedEvent, OnScrollGestureEnded);
        RemoveHandler(InputElement.PinchEvent, OnPinch);
        RemoveHandler(InputElement.PinchEndedEvent, OnPinchEnded);
        RemoveHandler(InputElement.PointerWheelChangedEvent, OnPointerWheel);
        RemoveHandler(InputElement.PointerPressedEvent, HandlePointerPressed);
        RemoveHandler(InputElement.PointerMovedEvent, HandlePointerMoved);
        RemoveHandler(InputElement.PointerReleasedEvent, HandlePointerReleased);
        RemoveHandler(InputElement.HoldingEvent, OnHolding);
        RemoveHandler(InputElement.TextInputEvent, HandleTextInput);
    }

    #endregion

    #region Selection and Editing State

    /// <summary>
    /// Acts only on the Started phase of a hold. The point is converted from viewer coordinates to
    /// the hit page control, then to page space using that page's scale. A context request takes
    /// priority over starting a selection. An ObjectDisposedException during the lookup makes the
    /// hold do nothing.
    /// </summary>
    private void OnHolding(object? sender, global::Avalonia.Input.HoldingRoutedEventArgs e)
    {
        if (loadedDocument == null) return;
        if (e.HoldingState != HoldingState.Started) return;

        SelectionHighlightCanvas? page = HitTestPage(e.Position);
        if (page?.Page == null) return;

        try
        {
            // TranslatePoint returns null when the two visuals share no common root; the raw
            // viewer position is used in that case.
            Point local = this.TranslatePoint(e.Position, page) ?? e.Position;
            (double x, double y) = page.Page.DeviceToPagePoint(local.X, local.Y, page.Scale);

            if (HandleContextRequest(page, x, y))
            {
                // Clearing the pending hold here stops a later TryActivateHold from also starting
                // a selection for the same press.
                pendingHold = null;
                e.Handled = true;
                return;
            }

            if (TryActivateHold(page))
            {
                e.Handled = true;
            }
        }
        catch (ObjectDisposedException)
        {
        }
    }

    /// <summary>
    /// Succeeds only if pendingHold was recorded for this same page, the page has a loaded page and
    /// a selection, and text copying is allowed. Otherwise it returns false and changes nothing. On
    /// success it consumes pendingHold so it fires at most once, clears annotation state, and
    /// starts a region selection from the stored tuple values. It then raises the change and marks
    /// this page as the one being edited.
    /// </summary>
    internal bool TryActivateHold(SelectionHighlightCanvas page)
    {
        if (pendingHold is not { } hold || hold.Item1 != page
            || page.Page == null || page.Selection == null || !IsTextCopyAllowed)
        {
            return false;
        }

        pendingHold = null;
        ResetAnnotationState();
        page.Selection.BeginRegion(page.Page.Index, hold.Item2, hold.Item3, hold.Item4);
        page.Selection.OnSelectionChanged();
        holdActive = true;
        editingPage = page;
        return true;
    }

    /// <summary>
    /// Bounds are inclusive, so a point exactly on the right or bottom edge counts as a hit. For
    /// example, X = 600 hits a page 600 wide. Where two pages share an edge, the active page wins,
    /// then the first match in pageImageSources.
    /// </summary>
    private SelectionHighlightCanvas? HitTestPage(Point containerPoint)
    {
        // Check the active page first.
        if (activePage?.Page != null)
        {
            var pt = this.TranslatePoint(containerPoint, activePage);
            if (pt is { } hostPt &&
                hostPt.X >= 0 && hostPt.Y >= 0 &&
                hostPt.X <= activePage.Bounds.Width &&
                hostPt.Y <= activePage.Bounds.Height)
            {
                return activePage;
            }
        }

        // Pages with no loaded Page are skipped, so a placeholder can never be returned.
        foreach (var page in pageImageSources)
        {
            if (page.Page == null) continue;
            var pt = this.TranslatePoint(containerPoint, page);
            if (pt is { } p &&
                p.X >= 0 && p.Y >= 0 &&
                p.X <= page.Bounds.Width && p.Y <= page.Bounds.Height)
            {
                return page;
            }
        }
        return null;
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Copies the scroll viewer geometry first so the controller works with current values. In the
    /// page-by-page modes the event is always forwarded and marked handled, so the scroll viewer
    /// does not also scroll. In other modes it is forwarded only when the controller is enabled and
    /// left unhandled, so normal scrolling continues.
    /// </summary>
    private void OnScrollGesture(object? sender, ScrollGestureEventArgs e)
    {
        if (gestureController == null || loadedDocument == null) return;

        if (scrollViewer != null)
        {
            gestureController.ScrollOffset = scrollViewer.Offset;
            gestureController.ViewportSize = scrollViewer.Viewport;
            gestureController.ExtentSize = scrollViewer.Extent;
        }

        if (ViewMode == PdfViewMode.SinglePage || ViewMode == PdfViewMode.TwoPages)
        {
            gestureController.HandleScroll(e, ViewMode, CanNavigate);
            e.Handled = true;
        }
        else if (gestureController.IsEnabled)
        {
            gestureController.HandleScroll(e, ViewMode, CanNavigate);
        }
    }

    private void OnScrollGestureEnded(object? sender, ScrollGestureEndedEventArgs e)
    {
        if (gestureController == null) return;
        // Unlike the start handler, this does not check loadedDocument, so the controller can
        // always finish a scroll it has begun.
        gestureController.EndScroll(ViewMode, CanNavigate);
    }

    private void OnPinch(object? sender, PinchEventArgs e)
    {
        if (gestureController == null || loadedDocument == null) return;
        // Pinches are always marked handled so the zoom gesture is not also treated as scrolling.
        gestureController.HandlePinch(e);
        e.Handled = true;
    }

    private void OnPinchEnded(object? sender, PinchEndedEventArgs e)
    {
        if (gestureController == null) return;
        gestureController.EndPinch(e);
    }

    private void OnPointerWheel(object? sender, PointerWheelEventArgs e)
    {
        if (loadedDocument == null || scrollViewer == null) return;
        // Wheel page turns are limited to the page-by-page view modes.
        if (ViewMode != PdfViewMode.SinglePage && ViewMode != PdfViewMode.TwoPages)
        {
            return;
        }

        var source = e.Source as Visual;
        if (source != null && IsInScrollableChild(source))
        {
            return;
        }

        // Each delta is scaled by 20, so one wheel notch adds ±20. Positive Y or X means back,
        // negative means forward. After a successful page turn, wheel input is swallowed for 500
        // ms.
        var now = DateTime.UtcNow;

        // Debounce: ignore wheel events during the cooldown after a page change.
        if ((now - lastInteractionTime).TotalMilliseconds < 500)
        {
            e.Handled = true;
            return;
        }

        Vector localDelta = e.Delta * 20;
        double extentHeight = scrollViewer.Extent.Height;
        double viewportHeight = scrollViewer.Viewport.Height;
        double extentWidth = scrollViewer.Extent.Width;
        double viewportWidth = scrollViewer.Viewport.Width;

        // The 1-pixel margin stops rounding differences between extent and viewport from counting
        // as overflow.
        bool hasVerticalOverflow = extentHeight > viewportHeight + 1;
        bool hasHorizontalOverflow = extentWidth > viewportWidth + 1;

        if (hasVerticalOverflow || hasHorizontalOverflow)
        {
            // Accumulate over-scroll only when the wheel delta actually tried to move
            // past the document edge.
            Vector offset = scrollViewer.Offset;
            double maxY = Math.Max(0, extentHeight - viewportHeight);
            double maxX = Math.Max(0, extentWidth - viewportWidth);
            bool atTop = offset.Y <= 0;
            // The same 1-pixel tolerance treats an offset within a pixel of the end as being at
            // the edge.
            bool atBottom = offset.Y >= maxY - 1;
            bool atLeft = offset.X <= 0;
            bool atRight = offset.X >= maxX - 1;
            bool attemptedPastTop = localDelta.Y > 0 && atTop;
            bool attemptedPastBottom = localDelta.Y < 0 && atBottom;
            bool attemptedPastLeft = localDelta.X > 0 && atLeft;
            bool attemptedPastRight = localDelta.X < 0 && atRight;

            // Normal scrolling inside the page clears any partial push against the edge. The event
            // is left unhandled so the scroll viewer moves.
            if (!attemptedPastTop && !attemptedPastBottom && !attemptedPastLeft && !attemptedPastRight)
            {
                scrollTargetOffset = default;
                return;
            }

            // At an edge the threshold is 250. With ±20 per notch, the thirteenth push past the
            // edge turns the page (12 × 20 = 240, 13 × 20 = 260). Vertical turns set dragState On
            // and horizontal turns set it Off.
            scrollTargetOffset += localDelta;

            if (attemptedPastTop && scrollTargetOffset.Y >= 250)
            {
                if (CurrentPage > 1 && CanNavigate())
                {
                    navigationDirection = -1;
                    dragState = DragState.On;
                    PreviousPage();
                    isIdleRefreshPending = true;
                    lastInteractionTime = now;
                }
                // The accumulator is cleared even when navigation is refused, for example on page
                // 1, so pushes do not build up for later.
                scrollTargetOffset = default;
            }
            else if (attemptedPastBottom && -scrollTargetOffset.Y >= 250)
            {
                if (CurrentPage < PageCount && CanNavigate())
                {
                    navigationDirection = 1;
                    dragState = DragState.On;
                    NextPage();
                    isIdleRefreshPending = true;
                    lastInteractionTime = now;
                }
                scrollTargetOffset = default;
            }
            else if (attemptedPastLeft && scrollTargetOffset.X >= 250)
            {
                if (CurrentPage > 1 && CanNavigate())
                {
                    navigationDirection = -1;
                    dragState = DragState.Off;
                    PreviousPage();
                    isIdleRefreshPending = true;
                    lastInteractionTime = now;
                }
                scrollTargetOffset = default;
            }
            else if (attemptedPastRight && -scrollTargetOffset.X >= 250)
            {
                if (CurrentPage < PageCount && CanNavigate())
                {
                    navigationDirection = 1;
                    dragState = DragState.Off;
                    NextPage();
                    isIdleRefreshPending = true;
                    lastInteractionTime = now;
                }
                scrollTargetOffset = default;
            }

            // Marked handled whenever the wheel pushes past an edge, even below the threshold, so
            // the scroll viewer does not bounce.
            e.Handled = true;
        }
        else
        {
            // Page fits on screen; use direct deltas.
            scrollTargetOffset += localDelta;

            if (Math.Abs(scrollTargetOffset.X) > Math.Abs(scrollTargetOffset.Y))
            {
                if (scrollTargetOffset.X >= 80)
                {
                    if (CurrentPage > 1 && CanNavigate())
                    {
                        navigationDirection = -1;
                        dragState = DragState.Off;
                        PreviousPage();
                        isIdleRefreshPending = true;
                        lastInteractionTime = now;
                    }
                    scrollTargetOffset = default;
                }
                else if (-scrollTargetOffset.X >= 80)
                {
                    if (CurrentPage < PageCount && CanNavigate())
                    {
                        navigationDirection = 1;
                        dragState = DragState.Off;
                        NextPage();
                        isIdleRefreshPending = true;
                        lastInteractionTime = now;
                    }
                    scrollTargetOffset = default;
                }
            }
            else
            {
                if (scrollTargetOffset.Y >= 80)
                {
                    if (CurrentPage > 1 && CanNavigate())
                    {
                        navigationDirection = -1;
                        dragState = DragState.On;
                        PreviousPage();
                        isIdleRefreshPending = true;
                        lastInteractionTime = now;
                    }
                    scrollTargetOffset = default;
                }
                else if (-scrollTargetOffset.Y >= 80)
                {
                    if (CurrentPage < PageCount && CanNavigate())
                    {
                        navigationDirection = 1;
                        dragState = DragState.On;
                        NextPage();
                        isIdleRefreshPending = true;
                        lastInteractionTime = now;
                    }
                    scrollTargetOffset = default;
                }
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// Page turns from the wheel are refused while a page transition is running.
    /// </summary>
    private bool CanNavigate() => loadedDocument != null && !isPageTransitionActive;

    /// <summary>
    /// Walks up the visual parents from the event source. Reaching the main scroll viewer, or
    /// running out of parents, means the wheel belongs to the page view. The thumbnails panel,
    /// outline tree, bookmarks list or any other scroll viewer keep the wheel for themselves.
    /// </summary>
    private bool IsInScrollableChild(Visual visual)
    {
        for (Visual? v = visual; v != null; v = v.Parent as Visual)
        {
            if (v == scrollViewer) return false;
            if (v is StackPanel sp && sp.Name == "PART_ThumbnailsPanel") return true;
            if (v is TreeView tv && tv.Name == "PART_OutlineTreeView") return true;
            if (v is ListBox lb && lb.Name == "PART_BookmarksList") return true;
            if (v is ScrollViewer sv && sv.Name != "PART_ScrollViewer") return true;
        }
        return false;
    }

    /// <summary>
    /// Handles page turns asked for by the gesture controller. The page is only checked against 1
    /// and PageCount, and a direction of 0 does nothing. Unlike the wheel path, it neither checks
    /// CanNavigate nor updates lastInteractionTime.
    /// </summary>
    private void OnPageStep(int direction)
    {
        if (direction > 0 && CurrentPage < PageCount)
        {
            dragState = DragState.Off;
            NextPage();
            return;
        }

        if (direction < 0 && CurrentPage > 1)
        {
            dragState = DragState.Off;
            PreviousPage();
        }
    }

    #endregion
}
