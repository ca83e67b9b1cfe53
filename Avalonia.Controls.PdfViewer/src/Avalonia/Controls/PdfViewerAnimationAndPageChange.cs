/*
 * Swaps the viewer's single displayed page to a freshly rendered bitmap, either at once or through
 * an animated move between the old and new page images. Both paths build a grid that stacks a
 * shadow border, the page image and whichever overlay controls the owner's factory methods return.
 * That grid goes into the shared clipping panel, and the panel becomes the pages container's only
 * item. The animated path keeps the old image on screen until the transition finishes, then
 * disposes the earlier bitmaps and records the new overlays in the owner's lists. A second context
 * class holds the fields for a left and right page pair.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private sealed partial class PageRenderContext2
    {
        /// <summary>
        /// Works from the context's bitmap, page, scale and annotation fields, and ends by
        /// scheduling a scroll restore on both paths.
        /// </summary>
        internal async Task TransitionAsync()
        {
            // Animation needs a direction and a preview image that already shows something, so the
            // first page displayed never slides.
            var animating = animationDirection != 0 && owner.previewImage?.Source != null;

            // The panel is created once and reused by every later call.
            if (owner.thumbnailContainer == null)
            {
                owner.thumbnailContainer = new Panel { ClipToBounds = true, HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Center, VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center };
            }

            if (!animating || owner.previewImage == null)
            {
                // Detaching the source first means the image no longer points at bitmaps that the
                // following clear calls drop.
                if (owner.previewImage != null) owner.previewImage.Source = null;
                owner.ClearPages();
                owner.ClearRenderedBitmaps();
                if (owner.previewImage == null)
                    owner.previewImage = owner.CreatePageImage();
                else
                    RemoveFromParent(owner.previewImage);
                owner.previewImage.Source = bitmap;
                SizeImageToPage(owner.previewImage, page, owner.ZoomLevel);
                owner.previewImage.RenderTransform = null;
                // Tracking the bitmap here lets a later animated transition dispose it in its
                // cleanup loop.
                owner.renderedBitmaps.Add(bitmap);

                // The event and the bookmark indicator take CurrentPage - 1, so page 3 becomes
                // index 2.
                owner.RaisePageRendered(owner.CurrentPage - 1);
                var searchHighlightOverlay = owner.CreatePageView(pdfiumPage, bitmap, scale);
                owner.activePage = owner.CreateSelectionCanvas(pdfiumPage, bitmap, scale);
                owner.focusedPage = owner.CreatePageItem(pdfiumPage, bitmap, scale, overlayAnnotations);
                owner.selectedAnnotationItem = owner.CreateAnnotationItem(pdfiumPage, bitmap, scale, overlayAnnotations);
                owner.currentPageImage = pdfiumPage;
                // Overlay factories may return null, and only non-null overlays are recorded in
                // the owner's lists.
                if (searchHighlightOverlay != null) owner.pageLinks.Add(searchHighlightOverlay);
                if (owner.focusedPage != null) owner.outlineNodes.Add(owner.focusedPage);
                if (owner.selectedAnnotationItem != null) owner.annotationItems.Add(owner.selectedAnnotationItem);
                owner.ClearBookmarkIndicators();

                var singleContent = new Grid { Margin = new global::Avalonia.Thickness(0, 0, 0, 40) };
                // Child order sets the drawing order: the shadow is at the back, then the image,
                // then the overlays on top.
                singleContent.Children.Add(owner.CreateShadowBorder(owner.previewImage));
                singleContent.Children.Add(owner.previewImage);
                if (searchHighlightOverlay != null) singleContent.Children.Add(searchHighlightOverlay);
                if (owner.activePage != null) singleContent.Children.Add(owner.activePage);
                if (owner.focusedPage != null) singleContent.Children.Add(owner.focusedPage);
                if (owner.selectedAnnotationItem != null) singleContent.Children.Add(owner.selectedAnnotationItem);
                owner.AddBookmarkIndicator(singleContent, owner.CurrentPage - 1);

                owner.thumbnailContainer.Children.Clear();
                owner.thumbnailContainer.Children.Add(singleContent);
                // A one-element array makes the clipping panel the container's only item.
                owner.pagesContainer.ItemsSource = new[] { owner.thumbnailContainer };
                owner.ScheduleScrollRestore();
            }
            else
            {
                // The finally block clears this flag and restores clipping even if the transition
                // throws.
                owner.isPageTransitionActive = true;
                try
                {
                    // The current image becomes the outgoing one and gets a fresh
                    // TranslateTransform that TransitionPages can move.
                    owner.thumbnailImage = owner.previewImage;
                    RemoveFromParent(owner.thumbnailImage);
                    owner.thumbnailImage.RenderTransform = new TranslateTransform();
                    // A new control is needed because the old and new images are visible at the
                    // same time.
                    owner.previewImage = owner.CreatePageImage();
                    owner.previewImage.Source = bitmap;
                    SizeImageToPage(owner.previewImage, page, owner.ZoomLevel);
                    owner.previewImage.RenderTransform = new TranslateTransform();

                    owner.RaisePageRendered(owner.CurrentPage - 1);
                    var searchHighlightOverlay = owner.CreatePageView(pdfiumPage, bitmap, scale);
                    // Overlays stay in locals until the animation ends, so the owner's fields and
                    // lists still describe the old page while it slides.
                    var textSelectionOverlay = owner.CreateSelectionCanvas(pdfiumPage, bitmap, scale);
                    var annotationOverlay = owner.CreatePageItem(pdfiumPage, bitmap, scale, overlayAnnotations);
                    var annotationCanvas = owner.CreateAnnotationItem(pdfiumPage, bitmap, scale, overlayAnnotations);
                    owner.ClearBookmarkIndicators();

                    var pageContent = new Grid();
                    pageContent.Children.Add(owner.CreateShadowBorder(owner.previewImage));
                    pageContent.Children.Add(owner.previewImage);
                    if (searchHighlightOverlay != null) pageContent.Children.Add(searchHighlightOverlay);
                    if (textSelectionOverlay != null) pageContent.Children.Add(textSelectionOverlay);
                    if (annotationOverlay != null) pageContent.Children.Add(annotationOverlay);
                    if (annotationCanvas != null) pageContent.Children.Add(annotationCanvas);
                    owner.AddBookmarkIndicator(pageContent, owner.CurrentPage - 1);

                    owner.thumbnailContainer.Children.Clear();
                    owner.thumbnailContainer.Children.Add(pageContent);
                    // Added after the new content, so the outgoing image is drawn above it.
                    owner.thumbnailContainer.Children.Add(owner.thumbnailImage);

                    owner.pagesContainer.ItemsSource = new[] { owner.thumbnailContainer };
                    // Clipping is turned off on the panel, the container and the scroll viewer so
                    // that moving images are not cut off at their bounds.
                    owner.thumbnailContainer.ClipToBounds = false;
                    if (owner.pagesContainer != null) owner.pagesContainer.ClipToBounds = false;
                    if (owner.scrollViewer != null) owner.scrollViewer.ClipToBounds = false;

                    await owner.TransitionPages(owner.thumbnailImage, pageContent, animationDirection);

                    owner.thumbnailContainer.Children.Remove(owner.thumbnailImage);
                    owner.thumbnailImage.Source = null;
                    owner.thumbnailImage = null;

                    // Old pages and bitmaps are released only after the animation, because the
                    // outgoing image was still showing one of them.
                    owner.ClearPages();

                    foreach (var oldBitmap in owner.renderedBitmaps)
                    {
                        oldBitmap.Dispose();
                    }
                    owner.renderedBitmaps.Clear();
                    owner.currentPageImage = pdfiumPage;
                    owner.activePage = textSelectionOverlay;
                    owner.focusedPage = annotationOverlay;
                    owner.selectedAnnotationItem = annotationCanvas;
                    if (searchHighlightOverlay != null) owner.pageLinks.Add(searchHighlightOverlay);
                    if (annotationOverlay != null) owner.outlineNodes.Add(annotationOverlay);
                    if (annotationCanvas != null) owner.annotationItems.Add(annotationCanvas);
                    // The new bitmap is added after the dispose loop, so it survives until the
                    // next transition.
                    owner.renderedBitmaps.Add(bitmap);
                }
                finally
                {
                    // This restores the clipped state that the immediate path relies on.
                    if (owner.thumbnailContainer != null) owner.thumbnailContainer.ClipToBounds = true;
                    if (owner.pagesContainer != null) owner.pagesContainer.ClipToBounds = true;
                    if (owner.scrollViewer != null) owner.scrollViewer.ClipToBounds = true;

                    owner.isPageTransitionActive = false;
                }

                owner.ScheduleScrollRestore();
            }
        }
    }

    private sealed partial class PageRenderContext3
    {
        /// <summary>
        /// Carries the state for rendering a left and right page pair. The left side holds both an
        /// IPdfPage and a PdfiumPage, while the right side has only a PdfiumPage.
        /// </summary>
        public CancellationToken cancellationToken;
        public PdfViewer owner = null!;
        public Bitmap? leftBitmap;
        public IPdfPage? leftPdfPage;
        public Bitmap? rightBitmap;
        public global::PdfiumPage? rightPdfiumPage;
        public int animationDirection;
        public double scale;
        public global::PdfiumPage? leftPdfiumPage;
        /// <summary>
        /// Each side keeps its own annotation list and index, so the two pages are rendered
        /// independently.
        /// </summary>
        public IReadOnlyList<global::AnnotationInfo>? leftOverlayAnnotations;
        public int leftIndex;
        public IReadOnlyList<global::AnnotationInfo>? rightOverlayAnnotations;
        public int rightIndex;
    }
}
