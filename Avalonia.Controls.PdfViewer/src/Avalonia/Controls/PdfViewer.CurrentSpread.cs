/*
 * Renders the one or two pages of the current spread to bitmaps and passes them to the interface
 * thread for display. The left page is loaded and rendered first, then the right page if the
 * spread has one in range. Each stage checks cancellation and disposes what it has loaded before
 * rethrowing. All results travel in a PageRenderContext3 whose RenderPageAsync runs on the UI
 * dispatcher, which is where the pages and bitmaps are handed over.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Renders the spread for CurrentPage away from the interface thread, then hands pages,
        /// bitmaps and overlays to the interface thread through the context. Returns early without
        /// rendering when detached, there is no document, the left page is out of range or isPageTransitionActive
        /// is set.
        /// </summary>
        private async Task RenderCurrentSpreadAsync(IPdfAdapterWithBitmapRendering bitmapAdapter, int animationDirection, CancellationToken ct)
        {
            // The context gathers every result so that a single dispatcher call can receive them,
            // and the owner and animationDirection are copied in for that later step.
            var context = new PageRenderContext3();
            context.cancellationToken = ct;
            context.owner = this;
            context.animationDirection = animationDirection;

            // Reading loadedDocument once into a local keeps every later use on the same document,
            // even if the field changes during the awaits.
            IPdfDocument document = loadedDocument;
            if (isDetached || document == null)
                return;

            // GetSpreadPages yields 1-based page numbers, and a right number of 0 or less is
            // mapped to index -1 to mean no right page. For example, left 3 and right 4 become
            // indexes 2 and 3.
            var (leftPage, rightPageNumber) = GetSpreadPages(CurrentPage);
            context.leftIndex = leftPage - 1;
            context.rightIndex = rightPageNumber > 0 ? rightPageNumber - 1 : -1;
            if (context.leftIndex < 0 || context.leftIndex >= document.PageCount)
                return;
            if (isPageTransitionActive)
                return;

            double renderScale = ComputeRenderScale();

            // The left page is loaded before the try block, so a cancellation thrown here leaves
            // nothing to free. Any failure after this point must dispose leftPdfPage.
            context.leftPdfPage = await LoadPageFromDocumentAsync(document, context.leftIndex, context.cancellationToken);
            // This is null when the loaded page is not a PdfiumPage.
            context.leftPdfiumPage = context.leftPdfPage as PdfiumPage;
            try
            {
                context.cancellationToken.ThrowIfCancellationRequested();
                // Only the Pdfium path also returns overlay annotations. Other adapters get an
                // empty array, so the context never carries null annotations.
                if (bitmapAdapter is PdfiumAdapter pdfiumAdapter)
                {
                    var (bitmap, overlayAnnotations) = await pdfiumAdapter.RenderPageWithObjectsAsync(context.leftPdfPage, ZoomLevel, renderScale, context.cancellationToken);
                    context.leftBitmap = bitmap;
                    context.leftOverlayAnnotations = overlayAnnotations;
                }
                else
                {
                    context.leftBitmap = await bitmapAdapter.RenderPageAsync(context.leftPdfPage, ZoomLevel, renderScale, context.cancellationToken);
                    context.leftOverlayAnnotations = Array.Empty<AnnotationInfo>();
                }
                // This check runs again after rendering, so a bitmap that finishes after
                // cancellation is disposed by the catch rather than handed on.
                context.cancellationToken.ThrowIfCancellationRequested();
            }
            catch
            {
                context.leftBitmap?.Dispose();
                context.leftPdfPage.Dispose();
                throw;
            }

            // These defaults mean a single-page spread hands over no right bitmap and an empty
            // annotation list.
            context.rightPdfiumPage = null;
            context.rightBitmap = null;
            context.rightOverlayAnnotations = Array.Empty<AnnotationInfo>();
            IPdfPage rightPage = null;
            // An index of -1 or one at or beyond PageCount skips the right page entirely.
            if (context.rightIndex >= 0 && context.rightIndex < document.PageCount)
            {
                rightPage = await LoadPageFromDocumentAsync(document, context.rightIndex, context.cancellationToken);
                context.rightPdfiumPage = rightPage as PdfiumPage;
                try
                {
                    context.cancellationToken.ThrowIfCancellationRequested();
                    if (bitmapAdapter is PdfiumAdapter pdfiumAdapter)
                    {
                        var (bitmap, overlayAnnotations) = await pdfiumAdapter.RenderPageWithObjectsAsync(rightPage, ZoomLevel, renderScale, context.cancellationToken);
                        context.rightBitmap = bitmap;
                        context.rightOverlayAnnotations = overlayAnnotations;
                    }
                    else
                    {
                        context.rightBitmap = await bitmapAdapter.RenderPageAsync(rightPage, ZoomLevel, renderScale, context.cancellationToken);
                        context.rightOverlayAnnotations = Array.Empty<AnnotationInfo>();
                    }
                    context.cancellationToken.ThrowIfCancellationRequested();
                }
                catch
                {
                    // Both pages and the left bitmap are released here because nothing has taken
                    // them over yet.
                    rightPage.Dispose();
                    context.leftBitmap.Dispose();
                    context.leftPdfPage.Dispose();
                    throw;
                }
            }

            // The control may have been detached during the awaits, so the rendered resources are
            // released instead of being handed over.
            if (isDetached)
            {
                context.leftBitmap.Dispose();
                context.leftPdfPage.Dispose();
                context.rightBitmap?.Dispose();
                rightPage?.Dispose();
                return;
            }

            // ZoomLevel is read again here, at the moment of hand-off.
            context.scale = ZoomLevel;
            // InvokeAsync with a Func<Task> completes only when the asynchronous RenderPageAsync
            // has finished on the interface thread, not merely when it starts.
            await Dispatcher.UIThread.InvokeAsync(new Func<Task>(context.RenderPageAsync));
        }
    }
}
