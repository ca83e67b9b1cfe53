/*
 * Lets the user drag a rectangle on a page view and, on release, enter a URL to add a link over
 * that area, and handles tapping, highlighting, opening and framing of link annotations. A drag
 * runs through the pressed, moved and released handlers, which share selectionDragPage,
 * dragStartPointer, selectionDragStart and the isAutoSaving flag, so pressed must run first.
 * Overlays are added to the page view's parent Grid and must be removed from that same Grid. Calls
 * into the PDF page that read annotations are serialised through PdfiumAdapter.NativeGate.
 */
using System;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Only the three fit modes do work here, and only after a post at Render priority. The lambda
    /// reads the zoomMode field when it runs, so a later change before then is the one applied.
    /// </summary>
    private void ApplyZoomMode2()
    {
        zoomMode = ZoomMode;
        if (zoomMode is PdfZoomMode.FitPage or PdfZoomMode.FitWidth or PdfZoomMode.FitHeight)
        {
            Dispatcher.UIThread.Post(() =>
            {
                switch (zoomMode)
                {
                    case PdfZoomMode.FitPage:
                        FitPage();
                        break;
                    case PdfZoomMode.FitWidth:
                        FitWidth();
                        break;
                    case PdfZoomMode.FitHeight:
                        FitHeight();
                        break;
                }
            }, DispatcherPriority.Render);
        }
    }

    // ═══════════════════════════════════════════════════════════════════
    //  Annotation interaction
    // ═══════════════════════════════════════════════════════════════════

    internal bool IsDragging => isAutoSaving;

    /// <summary>
    /// Stores the start point twice: in pointer coordinates for the on-screen rectangle and in page
    /// coordinates for the link bounds. Capturing the pointer keeps moves and the release coming to
    /// this control even outside the page.
    /// </summary>
    private void HandlePointerPressed(PointerPressedEventArgs e, SelectionHighlightCanvas pageView)
    {
        ClearLinkHighlight();

        selectionDragPage = pageView;
        var localPt = e.GetPosition(pageView);
        // Assumes pageView.Page is set; a null page throws here.
        var (px, py) = pageView.Page!.DeviceToPagePoint(localPt.X, localPt.Y, pageView.Scale);
        // FloatExtent is used as a point here: Width holds x and Height holds y.
        selectionDragStart = new FloatExtent { Width = (float)px, Height = (float)py };
        dragStartPointer = localPt;

        BeginSelection(pageView);
        // Starts with a zero-size rectangle at the press point.
        UpdateSelectionRect(dragStartPointer, dragStartPointer);

        // isAutoSaving serves as the drag-in-progress flag read by the move and release handlers
        // and by IsDragging.
        isAutoSaving = true;
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    private void HandlePointerMoved2(PointerEventArgs e)
    {
        // Moves before a press, or after release, are ignored.
        if (!isAutoSaving || selectionDragPage == null) return;
        // The rectangle stays in pointer coordinates relative to the page view. A page view
        // disposed mid-drag is ignored.
        try
        {
            var currentPt = e.GetPosition(selectionDragPage);
            UpdateSelectionRect(dragStartPointer, currentPt);
            e.Handled = true;
        }
        catch (ObjectDisposedException) { }
    }

    private void HandlePointerReleased(PointerReleasedEventArgs e)
    {
        if (!isAutoSaving) return;
        // Cleared before anything else, so a second release event does nothing.
        isAutoSaving = false;
        e.Pointer.Capture(null);

        if (selectionDragPage?.Page != null)
        {
            var endPt = e.GetPosition(selectionDragPage);
            var (endPx, endPy) = selectionDragPage.Page.DeviceToPagePoint(endPt.X, endPt.Y, selectionDragPage.Scale);
            var endPdf = new FloatExtent { Width = (float)endPx, Height = (float)endPy };

            // Size is measured in page units. For example, a start at (10,20) and an end at
            // (10.5,80) give a width of 0.5, so no prompt appears and the rectangle is removed.
            var width = Math.Abs(endPdf.Width - selectionDragStart.Width);
            var height = Math.Abs(endPdf.Height - selectionDragStart.Height);

            if (width > 1f && height > 1f)
            {
                var pageIndex = selectionDragPage.Page.Index;
                var rect = MakeBounds(selectionDragStart, endPdf);

                // Page index and bounds are captured now because selectionDragPage is cleared below,
                // before the prompt completes. An empty, blank or cancelled (null) entry adds no
                // link; otherwise the trimmed text is used.
                PromptForLinkUrl(null, async url =>
                {
                    // The rectangle stays visible until the prompt finishes.
                    RemoveSelectionRect();
                    if (!string.IsNullOrWhiteSpace(url))
                        await AddLinkAsync(pageIndex, rect, url.Trim());
                });
            }
            else
            {
                RemoveSelectionRect();
            }
        }
        else
        {
            RemoveSelectionRect();
        }

        // Reset on every path so a later move does nothing.
        selectionDragPage = null;
        e.Handled = true;
    }

    /// <summary>
    /// Returns true when the tap lands on a link whose destination is allowed. TryAcquire(0) does
    /// not wait, so a busy gate returns false and leaves any current highlight as it is.
    /// </summary>
    private bool TryHandleLinkTap(SelectionHighlightCanvas pageView, double x, double y)
    {
        var pg = pageView.Page;
        if (pg == null) { ClearLinkHighlight(); return false; }

        if (!PdfiumAdapter.NativeGate.TryAcquire(0)) return false;

        int pageIndex;
        FloatRect? hitRect;
        try
        {
            pageIndex = pg.Index;
            hitRect = FindLinkBounds(pg, x, y);
        }
        catch (ObjectDisposedException) { return false; }
        finally { PdfiumAdapter.NativeGate.Release(); }
        if (hitRect == null) { ClearLinkHighlight(); return false; }

        // A second tap on the link already highlighted keeps the highlight. The match uses the
        // page index and approximately equal bounds.
        if (linkHighlight != null && currentSearchIndex == pageIndex && AreBoundsApproximatelyEqual(activeSearch, hitRect.Value))
            return true;

        ShowLinkHighlight(pageView, pageIndex, hitRect.Value);
        return true;
    }

    private void ShowLinkHighlight(SelectionHighlightCanvas pageView, int pageIndex, FloatRect bounds)
    {
        ClearLinkHighlight();
        // Any old highlight is cleared first, so when the parent is not a Grid, nothing remains
        // shown.
        if (pageView.Parent is not Grid host || pageView.Page == null)
            return;

        // Page-space bounds are turned into view coordinates at the current scale.
        var screenRect = ToScreenRect(pageView.Page, bounds, pageView.Scale);
        linkHighlight = new LinkHoverAdorner { HoverBounds = screenRect };
        linkHighlightHost = host;
        currentSearchIndex = pageIndex;
        activeSearch = bounds;
        host.Children.Add(linkHighlight);
    }

    private void ClearLinkHighlight()
    {
        if (linkHighlight != null && linkHighlightHost != null)
            linkHighlightHost.Children.Remove(linkHighlight);

        linkHighlight = null;
        linkHighlightHost = null;
        // -1 and default bounds make the repeat-tap check fail until a new highlight is shown.
        currentSearchIndex = -1;
        activeSearch = default;
    }

    /// <summary>
    /// Blocks on the gate, unlike TryHandleLinkTap. Scanning from the end means a later annotation
    /// in the list wins where bounds overlap. Destinations are not filtered here.
    /// </summary>
    private (int Index, FloatRect Bounds, string Uri, PdfLinkDestination? Destination)? HitTestLink(SelectionHighlightCanvas pageView, double x, double y)
    {
        var pg = pageView.Page;
        if (pg == null)
            return null;

        PdfiumAdapter.NativeGate.Acquire();
        try
        {
            var annotations = pg.GetAnnotations();
            for (int i = annotations.Count - 1; i >= 0; i--)
            {
                var annot = annotations[i];
                if (annot.AnnotationType != OperationCode.Code2 || !ContainsPoint(annot.Bounds, x, y))
                    continue;

                var destination = pg.GetAnnotationDestination(annot.AnnotationIndex);
                // Non-URI destinations get an empty string and keep the destination itself.
                var uri = destination is PdfLinkDestination.UriDestination uriDestination ? uriDestination.Uri : string.Empty;
                return (annot.AnnotationIndex, annot.Bounds, uri, destination);
            }

            return null;
        }
        catch (ObjectDisposedException)
        {
            return null;
        }
        finally
        {
            PdfiumAdapter.NativeGate.Release();
        }
    }

    /// <summary>
    /// The caller holds the gate. Only the first hit from the end counts: if its destination is not
    /// allowed, the result is null even when an earlier annotation also covers the point.
    /// </summary>
    private static FloatRect? FindLinkBounds(PdfiumPage pg, double x, double y)
    {
        var annotations = pg.GetAnnotations();
        for (int i = annotations.Count - 1; i >= 0; i--)
        {
            var annot = annotations[i];
            if (annot.AnnotationType != OperationCode.Code2)
                continue;

            if (ContainsPoint(annot.Bounds, x, y))
            {
                if (!IsLinkDestinationAllowed(pg.GetAnnotationDestination(annot.AnnotationIndex)))
                    return null;
                return annot.Bounds;
            }
        }

        return null;
    }

    private static bool IsLinkDestinationAllowed(PdfLinkDestination? destination)
    {
        // Page destinations are always allowed. URI destinations need an accepted scheme, and null
        // or other kinds are refused.
        if (destination is PdfLinkDestination.PageDestination)
            return true;

        return destination is PdfLinkDestination.UriDestination uriDestination && IsSafeUri(uriDestination.Uri);
    }

    internal static bool IsSafeUri(string? uri)
    {
        if (string.IsNullOrWhiteSpace(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out var parsed))
            return false;

        var scheme = parsed.Scheme;
        return scheme == "http" || scheme == "https" || scheme == "mailto";
    }

    private void ActivateLink(PdfLinkDestination destination)
    {
        // URIs wait for user confirmation. Other destinations are raised at once.
        if (destination is PdfLinkDestination.UriDestination uriDestination)
        {
            ConfirmAndOpenUri(uriDestination.Uri);
            return;
        }

        OnLinkClicked(destination);
    }

    private void ConfirmAndOpenUri(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return;

        ShowOpenLinkDialog(url, confirmed =>
        {
            if (confirmed)
                OnLinkClicked(new PdfLinkDestination.UriDestination(url));
        });
    }

    /// <summary>
    /// Resets state and records the bounds and content even when no Grid host exists. Then it adds
    /// a locked rectangle frame without a rotate handle, whose Resized event goes to
    /// OnAnnotationShapeChanged.
    /// </summary>
    private void BeginAnnotationCreate(SelectionHighlightCanvas pageView, int annotationIndex, FloatRect bounds, string content)
    {
        if (pageView.Page == null)
            return;

        ClearLinkHighlight();
        ResetAnnotationState();
        CurrentPageIndex = annotationIndex;
        activeAnnotationIndex = pageView.Page.Index;
        annotationMode = OperationCode.Code2;
        annotationRect = bounds;
        annotationContent = content;

        if (pageView.Parent is not Grid host)
            return;

        var screenRect = ToScreenRect(pageView.Page, bounds, pageView.Scale);
        currentPage = pageView;
        adornerHost = host;
        activeFrame = new ShapeAdorner
        {
            ShapeBounds = screenRect,
            Shape = ShapeType.Rectangle,
            HideRotateHandle = true,
            IsLocked = true
        };
        activeFrame.Resized += OnAnnotationShapeChanged;
        host.Children.Add(activeFrame);
    }

    private void DetachAnnotationShape()
    {
        // Unsubscribes only in this mode. The frame itself stays in its host.
        if (activeFrame != null && annotationMode == OperationCode.Code2)
            activeFrame.Resized -= OnAnnotationShapeChanged;

        annotationContent = null;
    }

    private void BeginSelection(SelectionHighlightCanvas pageView)
    {
        // Only one selection rectangle exists at a time.
        RemoveSelectionRect();
        if (pageView.Parent is not Grid host)
            return;

        leftDragHandle = new LinkHoverAdorner();
        leftDragGrid = host;
        host.Children.Add(leftDragHandle);
    }

    private void UpdateSelectionRect(Point start, Point end)
    {
        if (leftDragHandle == null)
            return;

        // Normalises the corners so dragging up or left still gives a positive size. For example,
        // start (50,40) and end (20,70) give Rect(20,40,30,30).
        var left = Math.Min(start.X, end.X);
        var top = Math.Min(start.Y, end.Y);
        leftDragHandle.HoverBounds = new Rect(left, top, Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
    }

    private void RemoveSelectionRect()
    {
        if (leftDragHandle != null && leftDragGrid != null)
            leftDragGrid.Children.Remove(leftDragHandle);

        leftDragHandle = null;
        leftDragGrid = null;
    }

    /// <summary>Shows a compact URL prompt and calls <paramref name="onComplete"/> with the user-entered URL or null if cancelled.</summary>
    private void PromptForLinkUrl(string? initialUrl, Action<string?> onComplete)
    {
        var textBox = new TextBox
        {
            PlaceholderText = "https://example.com",
            Text = initialUrl ?? string.Empty,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        textBox.Classes.Add("pdf-dialog-input");

        // Confirming passes the raw text, which may be empty or untrimmed. Cancelling passes null.
        ShowDialog(
            Strings.AddLink,
            Strings.EnterLinkUrl,
            textBox,
            Strings.OK,
            true,
            () => onComplete(textBox.Text),
            () => onComplete(null),
            textBox,
            true);
    }
}
