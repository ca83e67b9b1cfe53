/*
 * Renders one PDF page to a bitmap through the adapter, but only when it supports bitmap
 * rendering, then applies that bitmap to the target image on the UI thread. Each call waits on the
 * shared renderLock before rendering and releases it afterwards. isDetached is checked again after
 * the render, because detachment can happen while it runs.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Renders a page using native C++ rendering and applies the bitmap to the given image.
    /// </summary>
    private async Task RenderPageWithNativeAsync(Image? targetImage, PdfiumPage? page)
    {
        if (isDetached || loadedDocument == null) return;

        if (pdfAdapter is not IPdfAdapterWithBitmapRendering nativeAdapter) return;

        if (page == null || targetImage == null)
            return;

        var pageIndex = page.Index;

        await renderLock.WaitAsync();
        try
        {
            try
            {
                // Renders at the current ZoomLevel with a scale argument of 1 and no cancellation
                // token.
                var bitmap = await nativeAdapter.RenderPageAsync(page, ZoomLevel, 1d, default);

                if (isDetached)
                {
                    // No image will take this bitmap, so it is disposed here.
                    bitmap.Dispose();
                    return;
                }

                // Apply the bitmap to the target image on the UI thread
                if (Dispatcher.UIThread.CheckAccess())
                {
                    SwapBitmap(bitmap, targetImage, pageIndex);
                    UpdateSelectionBorder();
                }
                else
                {
                    // The marshalled swap is awaited, so the lock stays held until the image is
                    // updated.
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        SwapBitmap(bitmap, targetImage, pageIndex);
                        UpdateSelectionBorder();
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Ignored
            }
            catch (ObjectDisposedException)
            {
                // Ignored
            }
        }
        finally
        {
            // Released in finally so a failed render still frees the lock for later calls.
            renderLock.Release();
        }
    }
}
