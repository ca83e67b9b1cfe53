/*
 * Lays out, rescales and schedules rendering of PDF pages in a scrolling stack. RebuildPages
 * creates one placeholder Grid holding an Image per page, and ApplyScale later resizes those same
 * elements in place. Render requests go through a 150 ms debounce timer and then a 90 ms repeating
 * timer, each of which starts RenderWindowAsync. UnloadPagesOutside frees bitmaps and per-page
 * overlay state for pages outside the visible window. pageImages and pageContainers share one
 * index per page, so both lists must stay in the same order.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    private void RebuildPages(double scale)
    {
        // A local copy is taken so the whole rebuild works against one document; with nothing
        // loaded, the existing layout is left alone.
        var document = loadedDocument;
        if (document == null) return;

        // Sources are detached first so no Image still holds a bitmap while the collections below
        // are cleared.
        foreach (var pageImage in pageImages)
            pageImage.Source = null;
        if (previewImage != null)
            previewImage.Source = null;

        ClearPages();
        ClearRenderedBitmaps();
        pageImages.Clear();
        pageContainers.Clear();
        pageHeights.Clear();
        pageImageSources.Clear();
        ClearBookmarkIndicators();

        var pagesPanel = new StackPanel
        {
            Orientation = Avalonia.Layout.Orientation.Vertical,
            HorizontalAlignment = Layout.HorizontalAlignment.Center,
        };

        for (int i = 0; i < document.PageCount; i++)
        {
            // Each page gets a placeholder sized before any bitmap exists, so scroll height is
            // right at once; for example, 612×792 at scale 1.5 gives a 918×1188 Image.
            var (pageWidth, pageHeight) = document.GetPageSize(i);
            var pageImage = new Image
            {
                Width = pageWidth * scale,
                Height = pageHeight * scale,
                Stretch = Stretch.Uniform,
                HorizontalAlignment = Layout.HorizontalAlignment.Center,
            };

            var pageContainer = new Grid
            {
                Margin = new Thickness(0, 10),
                HorizontalAlignment = Layout.HorizontalAlignment.Center,
                Background = GetBrushResourceOrDefault("PdfPagePlaceholderBackground", new SolidColorBrush(Color.FromRgb(238, 238, 238), 1)),
            };
            // Child order matters: the shadow sits behind the image, and later overlays are added
            // on top.
            pageContainer.Children.Add(CreateShadowBorder(pageImage));
            pageContainer.Children.Add(pageImage);

            AddBookmarkIndicator(pageContainer, i);

            // pageImages and pageContainers are filled at the same index i, which ApplyScale and
            // RemovePageElements rely on.
            pageImages.Add(pageImage);
            pageContainers.Add(pageContainer);
            pagesPanel.Children.Add(pageContainer);
        }

        // A single-item array replaces the whole item list. The template part must already be
        // bound at this point.
        pagesContainer!.ItemsSource = new[] { pagesPanel };
    }

    private bool IsScaleChanged(int pageIndex, double currentScale)
    {
        // Pages with no recorded entry have never been rendered, so they report no change. The
        // stored value is compared with the scale within a 1e-6 tolerance to absorb floating-point
        // drift.
        if (!pageHeights.TryGetValue(pageIndex, out double rendered)) return false;
        return Math.Abs(rendered - currentScale) > 1e-6;
    }

    /// <summary>
    /// Updates only Width/Height on existing page layout elements without calling ItemsSource.
    /// </summary>
    private void ApplyScale(double scale)
    {
        var document = loadedDocument;
        if (document == null) return;

        try
        {
            // Both bounds are checked so a page count that differs from the built layout cannot
            // index past either list.
            for (int i = 0; i < pageImages.Count && i < document.PageCount; i++)
            {
                var (pageWidth, pageHeight) = document.GetPageSize(i);
                double newWidth = pageWidth * scale;
                double newHeight = pageHeight * scale;

                pageImages[i].Width = newWidth;
                pageImages[i].Height = newHeight;

                if (i < pageContainers.Count)
                {
                    foreach (var child in pageContainers[i].Children)
                    {
                        switch (child)
                        {
                            // Each overlay type uses its own property name for the zoom factor, so
                            // each is matched separately.
                            case SelectionHighlightCanvas selection:
                                selection.Width = newWidth;
                                selection.Height = newHeight;
                                selection.Scale = scale;
                                break;
                            case SearchHighlightCanvas search:
                                search.Width = newWidth;
                                search.Height = newHeight;
                                search.Zoom = scale;
                                break;
                            case AnnotationOverlay overlay:
                                overlay.Width = newWidth;
                                overlay.Height = newHeight;
                                overlay.Zoom = scale;
                                break;
                            case AnnotationCanvas annotations:
                                annotations.Width = newWidth;
                                annotations.Height = newHeight;
                                annotations.Zoom = scale;
                                break;
                        }
                    }
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Document was disposed during zoom — ignore
        }
    }

    private void ScheduleRender()
    {
        // Any in-flight render is cancelled at once, even though the next render waits for the
        // timer.
        renderCancellation?.Cancel();

        idleRefreshTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(150), DispatcherPriority.Background, (_, _) =>
        {
            idleRefreshTimer.Stop();
            StartContinuousRender();
        });

        // Stop then Start restarts the 150 ms countdown, so a burst of calls yields one render,
        // 150 ms after the last call.
        idleRefreshTimer.Stop();
        idleRefreshTimer.Start();
    }

    private void RemovePageElements(int pageIndex)
    {
        if (pageIndex < pageContainers.Count)
        {
            var container = pageContainers[pageIndex];
            // The loop walks backwards so RemoveAt does not shift indices still to be visited. The
            // shadow, image and bookmark indicator are not matched, so they stay.
            for (int i = container.Children.Count - 1; i >= 0; i--)
            {
                var child = container.Children[i];
                if (child is SelectionHighlightCanvas or SearchHighlightCanvas or AnnotationOverlay or AnnotationCanvas)
                    container.Children.RemoveAt(i);
            }
        }

        for (int i = pageImageSources.Count - 1; i >= 0; i--)
        {
            if (pageImageSources[i].Page?.Index == pageIndex)
            {
                // Selection and ActiveSearch are cleared before the entries are dropped from their
                // lists.
                pageImageSources[i].Selection = null;
                pageImageSources.RemoveAt(i);
            }
        }

        for (int i = pageLinks.Count - 1; i >= 0; i--)
        {
            if (pageLinks[i].CurrentPage?.Index == pageIndex)
            {
                pageLinks[i].ActiveSearch = null;
                pageLinks.RemoveAt(i);
            }
        }

        for (int i = outlineNodes.Count - 1; i >= 0; i--)
        {
            if (outlineNodes[i].Page?.Index == pageIndex)
                outlineNodes.RemoveAt(i);
        }

        for (int i = annotationItems.Count - 1; i >= 0; i--)
        {
            if (annotationItems[i].CurrentTransform?.Index == pageIndex)
                annotationItems.RemoveAt(i);
        }
    }

    // Images outside the window keep their layout slot; only their bitmap is released.
    private List<PdfiumPage> UnloadPagesOutside(int firstPage, int lastPage)
    {
        var pagesToKeep = GetPagesToKeep();
        var unloadedPages = new List<PdfiumPage>();

        for (int i = 0; i < pageImages.Count; i++)
        {
            // Pages inside the inclusive range [firstPage, lastPage] are kept, as are those
            // returned by GetPagesToKeep.
            if (i >= firstPage && i <= lastPage)
                continue;
            if (pagesToKeep.Contains(i))
                continue;

            var pageImage = pageImages[i];
            // A page without a Bitmap source is already unloaded, so it is skipped.
            if (pageImage.Source is not Bitmap bitmap)
                continue;

            if (activeAnnotationIndex == i)
                ResetAnnotationState();

            // The Image lets go of the bitmap before Dispose runs, so nothing draws a disposed
            // bitmap.
            pageImage.Source = null;
            RemovePageElements(i);
            renderedBitmaps.Remove(bitmap);
            pageHeights.Remove(i);
            bitmap.Dispose();

            for (int j = renderedPdfiumPages.Count - 1; j >= 0; j--)
            {
                // At most one entry per index is moved to the returned list, which goes back to
                // the caller.
                if (renderedPdfiumPages[j].Index == i)
                {
                    unloadedPages.Add(renderedPdfiumPages[j]);
                    renderedPdfiumPages.RemoveAt(j);
                    break;
                }
            }
        }

        return unloadedPages;
    }

    private HashSet<int> GetPagesToKeep()
    {
        // The current page minus one, clamped at 0, is always kept, so a CurrentPage of 0 still
        // keeps page 0.
        var pages = new HashSet<int> { Math.Max(0, CurrentPage - 1) };
        if (IsFormFocused)
        {
            var focusedPage = focusedFormPage;
            if (focusedPage != null && !focusedPage.IsDisposed)
                pages.Add(focusedFormPage.Index);
        }

        return pages;
    }

    private void StartContinuousRender()
    {
        if (isDetached || ViewMode != PdfViewMode.Continuous)
            return;

        // The flag marks a render request. If the timer is already running, its next tick handles
        // the request, so repeated calls within 90 ms merge into one render.
        continuousTickPending = true;
        continuousTimer ??= CreateContinuousTimer();

        // When the timer is idle, the first request renders at once and starts the timer. The flag
        // is cleared so that tick does not render again.
        if (!continuousTimer.IsEnabled)
        {
            continuousTickPending = false;
            continuousTimer.Start();
            StartWindowRender();
        }
    }

    private void StartWindowRender()
    {
        var task = RenderWindowAsync();
        // The task is kept in annotationTask, and faults are observed so that an exception does
        // not go unobserved.
        annotationTask = task;
        global::TaskExtensions.ObserveTaskFaults(task, "StartWindowRender");
    }

    private DispatcherTimer CreateContinuousTimer()
    {
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(90) };
        timer.Tick += (_, _) =>
        {
            // A tick with a pending request renders and keeps the timer running. A tick without
            // one stops the timer, so it stays idle until StartContinuousRender runs again.
            if (continuousTickPending)
            {
                continuousTickPending = false;
                StartWindowRender();
                return;
            }

            continuousTimer?.Stop();
        };
        return timer;
    }

    private static void SizeImageToPage(Image image, IPdfPage page, double scale)
    {
        // Page size in points is multiplied by scale, as in RebuildPages.
        image.Width = page.Width * scale;
        image.Height = page.Height * scale;
    }

    private Image CreatePageImage()
    {
        // No Width or Height is set here, so the image has no fixed size until it is sized.
        return new Image
        {
            Stretch = Stretch.Uniform,
            HorizontalAlignment = Layout.HorizontalAlignment.Center,
            VerticalAlignment = Layout.VerticalAlignment.Center,
        };
    }
}
