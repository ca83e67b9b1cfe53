/*
 * Builds the spread of one or two pages that the viewer shows, and works out which pages to render
 * around the current one. AnimateContentChangeAsync stacks each page's bitmap under its search,
 * selection and annotation layers. It places the result as the only item of the pages container,
 * sliding it in against the previous content when a direction is given. It then records the new
 * layers and bitmaps in the viewer's shared lists and state fields. ComputeRenderWindow turns the
 * buffer settings into render and retention page ranges, and IsPageReady checks whether a page
 * slot needs a new render at a given scale.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Pdf.Serialization;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Serialization.Annotations;
using FileDialogFileType = Avalonia.Platform.Storage.FilePickerFileType;
using MenuItem = Avalonia.Controls.MenuItem;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Replaces the displayed content with the spread made from bitmap1 and, when present,
        /// bitmap2. leftIndex and rightIndex go to the bookmark indicators of the two pages.
        /// </summary>
        private async Task AnimateContentChangeAsync(
            int animationDirection,
            IPdfPage page1,
            double scale,
            Bitmap bitmap1,
            PdfiumPage pdfiumPage1,
            IReadOnlyList<AnnotationInfo> overlayAnnotations1,
            int leftIndex,
            Bitmap? bitmap2,
            PdfiumPage? pdfiumPage2,
            IReadOnlyList<AnnotationInfo>? overlayAnnotations2,
            int rightIndex)
        {
            // The transition runs only when there is existing content to slide away. On first
            // display, or with direction 0, the new spread is swapped in at once.
            var animate = animationDirection != 0
                && thumbnailContainer is not null
                && thumbnailContainer.Children.Count > 0;

            if (thumbnailContainer is null)
            {
                thumbnailContainer = new Panel
                {
                    ClipToBounds = true,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            // Build a combined content panel with both pages of the spread.
            var combined = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 20d,
                Margin = new Thickness(0, 0, 0, 40d)
            };

            // Old content
            var oldImage = CreatePageImage();
            oldImage.Source = bitmap1;
            SizeImageToPage(oldImage, page1, scale);
            var searchCanvas = CreatePageView(pdfiumPage1, bitmap1, scale);
            var selectionCanvas = CreateSelectionCanvas(pdfiumPage1, bitmap1, scale);
            var annotationOverlay = CreatePageItem(pdfiumPage1, bitmap1, scale, overlayAnnotations1);
            var annotationCanvas = CreateAnnotationItem(pdfiumPage1, bitmap1, scale, overlayAnnotations1);
            // Old bookmark indicators are cleared before the indicators for this spread are added
            // below.
            ClearBookmarkIndicators();
            // A Grid draws its children in the order they are added, so the shadow sits beneath
            // the page image, the optional layers sit above it, and the bookmark indicator is
            // added last.
            var oldGrid = new Grid();
            oldGrid.Children.Add(CreateShadowBorder(oldImage));
            oldGrid.Children.Add(oldImage);
            if (searchCanvas is not null)
                oldGrid.Children.Add(searchCanvas);
            if (selectionCanvas is not null)
                oldGrid.Children.Add(selectionCanvas);
            if (annotationOverlay is not null)
                oldGrid.Children.Add(annotationOverlay);
            if (annotationCanvas is not null)
                oldGrid.Children.Add(annotationCanvas);
            AddBookmarkIndicator(oldGrid, leftIndex);
            combined.Children.Add(oldGrid);

            // New content
            SelectionHighlightCanvas? selectionCanvas2 = null;
            SearchHighlightCanvas? searchCanvas2 = null;
            AnnotationOverlay? annotationOverlay2 = null;
            AnnotationCanvas? annotationCanvas2 = null;
            // The second page is built only for a two-page spread. When pdfiumPage2 is null, its
            // image is not sized to a page.
            if (bitmap2 is not null)
            {
                var newImage = CreatePageImage();
                newImage.Source = bitmap2;
                if (pdfiumPage2 is not null)
                    SizeImageToPage(newImage, pdfiumPage2, scale);
                searchCanvas2 = CreatePageView(pdfiumPage2, bitmap2, scale);
                selectionCanvas2 = CreateSelectionCanvas(pdfiumPage2, bitmap2, scale);
                annotationOverlay2 = CreatePageItem(pdfiumPage2, bitmap2, scale, overlayAnnotations2);
                annotationCanvas2 = CreateAnnotationItem(pdfiumPage2, bitmap2, scale, overlayAnnotations2);

                var img2Grid = new Grid();
                img2Grid.Children.Add(CreateShadowBorder(newImage));
                img2Grid.Children.Add(newImage);
                if (searchCanvas2 is not null)
                    img2Grid.Children.Add(searchCanvas2);
                if (selectionCanvas2 is not null)
                    img2Grid.Children.Add(selectionCanvas2);
                if (annotationOverlay2 is not null)
                    img2Grid.Children.Add(annotationOverlay2);
                if (annotationCanvas2 is not null)
                    img2Grid.Children.Add(annotationCanvas2);
                AddBookmarkIndicator(img2Grid, rightIndex);
                combined.Children.Add(img2Grid);
            }

            if (animate)
            {
                // The flag stays set for the whole transition and is cleared in finally, even if
                // TransitionPages throws.
                isPageTransitionActive = true;
                try
                {
                    // The first child is the content currently on screen, which becomes the
                    // outgoing side of the transition.
                    var animCurrent = thumbnailContainer.Children.Count > 0
                        ? thumbnailContainer.Children[0]
                        : null;
                    if (animCurrent is not null)
                    {
                        animCurrent.RenderTransform = new TranslateTransform();
                        combined.RenderTransform = new TranslateTransform();
                        thumbnailContainer.Children.Clear();
                        // The new spread is added first and the outgoing content after it, so the
                        // outgoing content draws on top while both move.
                        thumbnailContainer.Children.Add(combined);
                        thumbnailContainer.Children.Add(animCurrent);
                        pagesContainer!.ItemsSource = new[] { thumbnailContainer };
                        // Clipping is turned off on the container, the pages container and the
                        // scroll viewer so that translated content stays visible as it moves past
                        // their bounds. The finally block turns clipping back on.
                        thumbnailContainer.ClipToBounds = false;
                        if (pagesContainer is not null)
                            pagesContainer.ClipToBounds = false;
                        if (scrollViewer is not null)
                            scrollViewer.ClipToBounds = false;

                        await TransitionPages(animCurrent, combined, animationDirection);

                        // Once the transition completes, only the new spread is left in the
                        // container.
                        thumbnailContainer.Children.Remove(animCurrent);
                    }
                    else
                    {
                        thumbnailContainer.Children.Clear();
                        thumbnailContainer.Children.Add(combined);
                        pagesContainer!.ItemsSource = new[] { thumbnailContainer };
                    }

                    // Clean up old content
                    ClearPages();
                    // Previous bitmaps are disposed only after the transition, because the
                    // outgoing content shows them until then. The new bitmaps are added to this
                    // list after the loop, so they are not disposed here.
                    foreach (var bmp in renderedBitmaps) bmp.Dispose();
                    renderedBitmaps.Clear();
                }
                finally
                {
                    if (thumbnailContainer is not null)
                        thumbnailContainer.ClipToBounds = true;
                    if (pagesContainer is not null)
                        pagesContainer.ClipToBounds = true;
                    if (scrollViewer is not null)
                        scrollViewer.ClipToBounds = true;

                    isPageTransitionActive = false;
                }

                ScheduleScrollRestore();
            }
            else
            {
                // Without animation the old content is cleared before the new spread is attached.
                if (previewImage is not null)
                    previewImage.Source = null;
                ClearPages();
                ClearRenderedBitmaps();
                thumbnailContainer.Children.Clear();
                thumbnailContainer.Children.Add(combined);
                pagesContainer!.ItemsSource = new[] { thumbnailContainer };
            }

            // previewImage is cleared on both paths, so no preview image stays referenced once the
            // real spread is shown.
            previewImage = null;

            // The left page's objects become the current page, selection canvas and annotation
            // overlay. The right page, if any, is stored as previousPageImage.
            currentPageImage = pdfiumPage1;
            previousPageImage = pdfiumPage2;
            activePage = selectionCanvas;
            focusedPage = annotationOverlay;

            // The new layers are registered after the clean-up above. Each list receives only the
            // layers that were created, and the right page's layers follow the left page's.
            if (selectionCanvas is not null)
                pageImageSources.Add(selectionCanvas);
            if (selectionCanvas2 is not null)
                pageImageSources.Add(selectionCanvas2);
            if (searchCanvas is not null)
                pageLinks.Add(searchCanvas);
            if (annotationOverlay is not null)
                outlineNodes.Add(annotationOverlay);
            if (annotationCanvas is not null)
                annotationItems.Add(annotationCanvas);
            if (annotationOverlay2 is not null)
                outlineNodes.Add(annotationOverlay2);
            if (annotationCanvas2 is not null)
                annotationItems.Add(annotationCanvas2);
            if (searchCanvas2 is not null)
                pageLinks.Add(searchCanvas2);

            // The new bitmaps are recorded so that the next content change can dispose them.
            renderedBitmaps.Add(bitmap1);
            if (bitmap2 is not null)
                renderedBitmaps.Add(bitmap2);

            ScheduleScrollRestore();
        }

        /// <summary>
        /// Returns the range of pages to render, the wider range of pages to keep, the current page
        /// index inside the render range, the zoom and the render scale.
        /// </summary>
        private (int RenderStart, int RenderEnd, int KeepStart, int KeepEnd, int CurrentIndex, double Zoom, double RenderScale) ComputeRenderWindow()
        {
            // A negative PageRenderBuffer counts as 0. The retention buffer is never smaller than
            // the render buffer. For example, settings of -2 and 1 give a render buffer of 0 and a
            // retention buffer of 1.
            var renderBuffer = Math.Max(0, PageRenderBuffer);
            var retentionBuffer = Math.Max(renderBuffer, PageRetentionBuffer);
            var (renderStart, renderEnd) = GetRenderPageRange(renderBuffer);
            var (keepStart, keepEnd) = GetRenderPageRange(retentionBuffer);
            // CurrentPage is one-based. The index is clamped into the render range, so with a
            // range of 3 to 7 and CurrentPage 1, index 0 becomes 3.
            var currentIndex = Math.Max(renderStart, Math.Min(renderEnd, CurrentPage - 1));
            return (renderStart, renderEnd, keepStart, keepEnd, currentIndex, ZoomLevel, ComputeRenderScale());
        }

        /// <summary>
        /// Returns the list that UnloadPagesOutside produces for the given first and last page.
        /// </summary>
        private List<PdfiumPage> GetPagesInRange(int firstPage, int lastPage)
        {
            return UnloadPagesOutside(firstPage, lastPage);
        }

        private bool IsPageReady(int pageIndex, double scale)
        {
            // True only when a slot exists for the index and either has no image yet or was
            // rendered at a scale other than the given one. An index beyond the slots gives false.
            return pageIndex < pageImages.Count
                && (pageImages[pageIndex].Source is null || IsScaleChanged(pageIndex, scale));
        }
    }
}
