/*
 * Installs a freshly rendered page bitmap and its overlay layers into the viewer, and serializes
 * asynchronous render requests. UpdatePage swaps the bitmap into the target image's parent Grid
 * and removes the old overlay canvases. It then updates the viewer's per-page lists: in Continuous
 * mode only entries for this page index are replaced, while in other modes all of them are reset
 * for the single displayed page. PageRenderContext2 carries one render request and runs
 * TransitionAsync under the viewer's renderLock, but only if the request is not cancelled and the
 * viewer is not detached. The bitmap previously in the image's Source is disposed only after the
 * new one is installed and tracked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Annotations;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Forms;
using Avalonia.Controls.Pdf.Markup;
using Avalonia.Controls.Pdf.Metadata;
using Avalonia.Controls.Pdf.Navigation;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Security;
using Avalonia.Controls.Pdf.Search;
using Avalonia.Controls.Pdf.Text;
using Avalonia.Data;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.VisualTree;


namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private sealed partial class PageRenderContext
        {
            internal void UpdatePage()
            {
                // Without a Grid parent there is nowhere to place overlays, so the render result
                // is discarded and its bitmap and pdfium page are disposed.
                var container = targetImage.Parent as Grid;
                if (container == null)
                {
                    newBitmap.Dispose();
                    pdfiumPage?.Dispose();
                    return;
                }

                // The previous bitmap is captured before it is replaced so it can be untracked and
                // disposed at the end, once the image no longer shows it.
                var oldPresenterBitmap = targetImage.Source as Avalonia.Media.Imaging.Bitmap;
                targetImage.Source = newBitmap;

                // Remove existing overlays
                for (var z = container.Children.Count - 1; z >= 0; z--)
                {
                    // The loop runs from the end so that RemoveAt does not shift children not yet
                    // visited; the image and any children of other types stay in place.
                    if (container.Children[z] is SelectionHighlightCanvas || container.Children[z] is SearchHighlightCanvas || container.Children[z] is AnnotationOverlay || container.Children[z] is AnnotationCanvas)
                    {
                        container.Children.RemoveAt(z);
                    }
                }

                // Continuous mode shows many pages at once, so each list drops only the entries
                // whose page index equals pageIndex. Selection and ActiveSearch are cleared before
                // removal.
                if (Viewer.ViewMode == PdfViewMode.Continuous)
                {
                    for (int i = Viewer.pageImageSources.Count - 1; i >= 0; i--)
                    {
                        if (Viewer.pageImageSources[i].Page?.Index == pageIndex)
                        {
                            Viewer.pageImageSources[i].Selection = null;
                            Viewer.pageImageSources.RemoveAt(i);
                        }
                    }
                    for (int i = Viewer.pageLinks.Count - 1; i >= 0; i--)
                    {
                        if (Viewer.pageLinks[i].CurrentPage?.Index == pageIndex)
                        {
                            Viewer.pageLinks[i].ActiveSearch = null;
                            Viewer.pageLinks.RemoveAt(i);
                        }
                    }
                    for (int i = Viewer.outlineNodes.Count - 1; i >= 0; i--)
                    {
                        if (Viewer.outlineNodes[i].Page?.Index == pageIndex)
                        {
                            Viewer.outlineNodes.RemoveAt(i);
                        }
                    }
                    for (int i = Viewer.annotationItems.Count - 1; i >= 0; i--)
                    {
                        if (Viewer.annotationItems[i].CurrentTransform?.Index == pageIndex)
                        {
                            Viewer.annotationItems.RemoveAt(i);
                        }
                    }
                    // Only the first matching pdfium page is retired. HandleFocusedPageChanged
                    // receives it before it is disposed, and the new page then takes its place in
                    // the list.
                    for (int i = Viewer.renderedPdfiumPages.Count - 1; i >= 0; i--)
                    {
                        if (Viewer.renderedPdfiumPages[i].Index == pageIndex)
                        {
                            Viewer.HandleFocusedPageChanged(Viewer.renderedPdfiumPages[i]);
                            Viewer.renderedPdfiumPages[i].Dispose();
                            Viewer.renderedPdfiumPages.RemoveAt(i);
                            break;
                        }
                    }
                    // A null pdfiumPage is not added to the list.
                    if (pdfiumPage != null)
                    {
                        Viewer.renderedPdfiumPages.Add(pdfiumPage);
                    }
                }
                else
                {
                    // In other modes the viewer holds only one page, so the lists and focus fields
                    // are reset as a whole rather than filtered by index.
                    if (Viewer.activePage != null)
                    {
                        Viewer.activePage.Selection = null;
                        Viewer.activePage = null;
                    }
                    foreach (var prev in Viewer.pageLinks)
                    {
                        prev.ActiveSearch = null;
                    }
                    Viewer.pageLinks.Clear();
                    Viewer.focusedPage = null;
                    Viewer.outlineNodes.Clear();
                    Viewer.selectedAnnotationItem = null;
                    Viewer.annotationItems.Clear();

                    // The old page is passed to HandleFocusedPageChanged before it is disposed, so
                    // that call still receives an undisposed object.
                    var oldMasterPage = Viewer.currentPageImage;
                    if (oldMasterPage != null)
                    {
                        Viewer.HandleFocusedPageChanged(oldMasterPage);
                        oldMasterPage.Dispose();
                    }
                    Viewer.currentPageImage = pdfiumPage;
                }

                // Any factory may return null, in which case that layer is skipped. Layers are
                // added in this order, so later ones draw above earlier ones in the Grid.
                var searchLayer = Viewer.CreatePageView(pdfiumPage, newBitmap, scale);
                var textLayer = Viewer.CreateSelectionCanvas(pdfiumPage, newBitmap, scale);
                var annotationLayer = Viewer.CreatePageItem(pdfiumPage, newBitmap, scale, overlayAnnotations);

                if (searchLayer != null)
                {
                    container.Children.Add(searchLayer);
                    Viewer.pageLinks.Add(searchLayer);
                }

                if (textLayer != null)
                {
                    container.Children.Add(textLayer);
                    // In Continuous mode the layer joins the per-page list; otherwise it becomes
                    // the single activePage.
                    if (Viewer.ViewMode == PdfViewMode.Continuous)
                    {
                        Viewer.pageImageSources.Add(textLayer);
                    }
                    else
                    {
                        Viewer.activePage = textLayer;
                    }
                }

                if (annotationLayer != null)
                {
                    container.Children.Add(annotationLayer);
                    Viewer.outlineNodes.Add(annotationLayer);
                    if (Viewer.ViewMode != PdfViewMode.Continuous)
                    {
                        Viewer.focusedPage = annotationLayer;
                    }
                }

                // This canvas is added last, so it draws above every other overlay created here.
                var annotationCanvas = Viewer.CreateAnnotationItem(pdfiumPage, newBitmap, scale, overlayAnnotations);
                if (annotationCanvas != null)
                {
                    container.Children.Add(annotationCanvas);
                    Viewer.annotationItems.Add(annotationCanvas);
                    if (Viewer.ViewMode != PdfViewMode.Continuous)
                    {
                        Viewer.selectedAnnotationItem = annotationCanvas;
                    }
                }

                // Tracking is updated before disposal, so renderedBitmaps no longer holds the old
                // bitmap once it is disposed.
                if (oldPresenterBitmap != null)
                {
                    Viewer.renderedBitmaps.Remove(oldPresenterBitmap);
                }
                Viewer.renderedBitmaps.Add(newBitmap);

                if (oldPresenterBitmap != null)
                {
                    oldPresenterBitmap.Dispose();
                }
            }
        }

        private sealed partial class PageRenderContext2
        {
            /// <summary>
            /// Checked both before and after taking renderLock; a request cancelled at either point
            /// never reaches TransitionAsync.
            /// </summary>
            public CancellationToken cancellation;
            public PdfViewer owner;
            public Avalonia.Media.Imaging.Bitmap bitmap;
            public IPdfPage page;
            public int animationDirection;
            public PdfiumPage pdfiumPage;
            public double scale;
            public IReadOnlyList<AnnotationInfo> overlayAnnotations;

            internal async Task RenderWithGateAsync()
            {
                // The early exit avoids waiting on the lock for a request that should not run. The
                // bitmap and page it carries are disposed here because nothing else consumes them.
                if (cancellation.IsCancellationRequested || owner.isDetached)
                {
                    bitmap.Dispose();
                    page.Dispose();
                    return;
                }

                // Only one request at a time runs TransitionAsync. State is checked again after
                // the wait because cancellation or detachment may have happened while this request
                // was waiting.
                await owner.renderLock.WaitAsync();
                try
                {
                    if (cancellation.IsCancellationRequested || owner.isDetached)
                    {
                        bitmap.Dispose();
                        page.Dispose();
                        return;
                    }

                    await TransitionAsync();
                }
                finally
                {
                    // Released in finally so that an exception or an early return inside the try
                    // does not leave later render requests waiting forever.
                    owner.renderLock.Release();
                }
            }
        }
    }
}
