/*
 * Hands a rendered page spread to the owning viewer by passing the left page and an optional right
 * page, with their bitmaps and overlay annotations, to the owner's animated content change while
 * holding the viewer's render lock. If the render was cancelled or the viewer detached, the
 * bitmaps and pages are disposed instead of shown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private sealed partial class PageRenderContext3
        {
            internal async Task RenderPageAsync()
            {
                // Exits early before waiting on the lock. The right side may be null when the
                // spread holds one page, hence the null-conditional disposals.
                if (this.cancellationToken.IsCancellationRequested || this.owner.isDetached)
                {
                    leftBitmap.Dispose();
                    leftPdfPage.Dispose();
                    rightBitmap?.Dispose();
                    rightPdfiumPage?.Dispose();
                    return;
                }

                // Only one holder of renderLock runs its content change at a time.
                await this.owner.renderLock.WaitAsync();
                try
                {
                    // Checked again because cancellation or detaching can happen while waiting for
                    // the lock.
                    if (this.cancellationToken.IsCancellationRequested || this.owner.isDetached)
                    {
                        leftBitmap.Dispose();
                        leftPdfPage.Dispose();
                        rightBitmap?.Dispose();
                        rightPdfiumPage?.Dispose();
                        return;
                    }

                    await owner.AnimateContentChangeAsync(animationDirection, leftPdfPage, scale, leftBitmap, leftPdfiumPage, leftOverlayAnnotations, leftIndex, rightBitmap, rightPdfiumPage, rightOverlayAnnotations, rightIndex);
                }
                finally
                {
                    // Released in finally so a failed animation does not leave later renders
                    // waiting forever.
                    this.owner.renderLock.Release();
                }
            }
        }
    }
}
