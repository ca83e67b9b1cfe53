/*
 * Renders one PDF page into a bitmap and animates page scrolling. RenderSinglePageAsync snapshots
 * the page, scale and document into a PageRenderJob, runs the rendering on the thread pool, and
 * then applies the result on the UI thread. AnimateScrollAsync cancels both render token sources,
 * stops the continuous timer, and starts a fresh token. It then renders according to ViewMode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Helpers;
using Avalonia.Controls.Primitives;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    private async Task RenderSinglePageAsync(int pageIndex, CancellationToken ct, double scale, double dpiScale)
    {
        var job = new PageRenderJob();
        job.pageIndex = pageIndex;
        job.ct = ct;
        job.scale = scale;
        job.dpiScale = dpiScale;
        job.Owner = this;
        job.doc = loadedDocument;

        // The document is read into the job first, so a null document or a detached control ends
        // the call before any rendering starts.
        if (isDetached || job.doc == null)
        {
            return;
        }

        job.bitmapAdapter = pdfAdapter as IPdfAdapterWithBitmapRendering;
        if (job.bitmapAdapter == null)
        {
            return;
        }

        (IPdfPage page, Bitmap bitmap, IReadOnlyList<AnnotationInfo> overlayAnnotations) =
            await Task.Run(() => job.RenderPageBitmapAsync(), job.ct);
        job.bitmap = bitmap;
        job.pageOverlayAnnotations = overlayAnnotations;
        job.pdfiumPage = page as PdfiumPage;

        // Results that will never reach ApplyRenderedPage are disposed here, because of
        // cancellation or detachment during rendering.
        if (job.ct.IsCancellationRequested || isDetached)
        {
            job.bitmap.Dispose();
            page.Dispose();
            return;
        }

        // The result is applied through the UI dispatcher because the job's bitmap and annotations
        // are handed over on the UI thread.
        await Dispatcher.UIThread.InvokeAsync(job.ApplyRenderedPage);
    }

    private async Task AnimateScrollAsync(int animationDirection)
    {
        if (isDetached)
        {
            return;
        }

        if (loadedDocument == null || pdfAdapter is not IPdfAdapterWithBitmapRendering bitmapAdapter)
        {
            return;
        }

        if (pagesContainer == null)
        {
            return;
        }

        renderCancellation2?.Cancel();
        renderCancellation?.Cancel();
        continuousTimer?.Stop();
        continuousTickPending = false;
        // Each call replaces this source, so starting a new scroll cancels the token of the
        // previous one.
        renderCancellation2 = new CancellationTokenSource();
        var token = renderCancellation2.Token;

        try
        {
            if (ViewMode == PdfViewMode.SinglePage)
            {
                await RenderCurrentPageAsync(bitmapAdapter, animationDirection, token);
            }
            else if (ViewMode == PdfViewMode.TwoPages)
            {
                await RenderCurrentSpreadAsync(bitmapAdapter, animationDirection, token);
            }
            else
            {
                await RenderVisiblePagesAsync(token);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Cancellation from a newer call is swallowed silently, while any other failure
            // appears as a formatted error message.
            SetErrorMessage(string.Format(Strings.FailedToRenderFormat, ex.Message));
        }
    }
}
