/*
 * Records and restores which page sits at the viewport center across zoom changes.
 * CaptureScrollAnchor sums scaled page heights to find the page under the center and stores its
 * index and ratio. RestoreScrollAnchor recomputes that page's top at the current ZoomLevel,
 * scrolls to it, syncs CurrentPage and clears isNarrowLayout.
 */
using System;

namespace Avalonia.Controls;

public partial class PdfViewer 
{
    /// <summary>
    /// Captures the current visual scroll position as raw state (page index, ratio within page).
    /// Uses O(pageCount) iteration with no dictionary lookups.
    /// </summary>
    private void CaptureScrollAnchor()
    {
        var doc = loadedDocument;
        if (scrollViewer == null || doc == null) return;

        double currentY = scrollViewer.Offset.Y;
        double viewportHeight = scrollViewer.Viewport.Height;
        double viewportCenter = currentY + (viewportHeight / 2);

        double accumulatedHeight = 0;
        // Measures with the zoom saved by the previous capture, falling back to ZoomLevel on first
        // use, and saves ZoomLevel at the end for the next call.
        double zoomForLayout = lastZoomLevel > 0 ? lastZoomLevel : ZoomLevel;

        try
        {
            for (int i = 0; i < doc.PageCount; i++)
            {
                // Each page takes its scaled height plus a fixed 20 of spacing; restoring uses the
                // same formula.
                double pageHeight = (doc.GetPageSize(i).Height * zoomForLayout) + 20;
                // Example: pages 800 tall at zoom 1 are 820 each. With the center at 1000, page 0
                // ends at 820, so page 1 is chosen with offset 180 and ratio about 0.22. If no
                // page reaches the center, the previous anchor is kept.
                if (accumulatedHeight + pageHeight > viewportCenter)
                {
                    anchorPageIndex = i;
                    double offsetInPage = viewportCenter - accumulatedHeight;
                    pageOffsetRatio = offsetInPage / pageHeight;
                    break;
                }
                accumulatedHeight += pageHeight;
            }
        }
        catch (ObjectDisposedException) { return; }

        lastZoomLevel = ZoomLevel;
    }

    private void RestoreScrollAnchor()
    {
        var doc = loadedDocument;
        if (scrollViewer == null || doc == null || anchorPageIndex < 0)
        {
            isNarrowLayout = false;
            return;
        }

        double zoom = ZoomLevel;
        double viewportHeight = scrollViewer.Viewport.Height;

        double targetOffset = 0;
        bool isTall;
        double pageH;
        int pi;
        try
        {
            pageH = (doc.GetPageSize(anchorPageIndex).Height * zoom) + 20;
            isTall = pageH > viewportHeight;

            for (int i = 0; i < anchorPageIndex && i < doc.PageCount; i++)
            {
                double ph = doc.GetPageSize(i).Height;
                targetOffset += (ph * zoom) + 20;
            }
        }
        catch (ObjectDisposedException)
        {
            isNarrowLayout = false;
            return;
        }

        // Pages taller than the viewport are aligned near their top with 30 of margin; shorter
        // ones are centered, so a viewport of 1000 and a page of 620 give padding 190.
        if (isTall)
        {
            targetOffset = Math.Max(0, targetOffset - 30);
        }
        else
        {
            double centerPadding = (viewportHeight - pageH) / 2;
            targetOffset = Math.Max(0, targetOffset - centerPadding);
        }

        scrollViewer.Offset = new Avalonia.Vector(scrollViewer.Offset.X, targetOffset);
        pi = anchorPageIndex + 1; // Convert 0-based to 1-based
        if (CurrentPage != pi)
        {
            isMobileLayout = true;
            CurrentPage = pi;
            isMobileLayout = false;
        }
        isNarrowLayout = false;
    }
}
