/*
 * Holds small per-callback state objects for PdfViewer, each keeping a reference to the owning
 * viewer and reading or changing its fields directly. A page render job renders one page bitmap,
 * then swaps it into that page's image and stacks overlay layers on the page container. A search
 * context applies streamed result chunks only while its query is still current. A bookmark row
 * context drives a hover-only remove glyph and routes taps back to the viewer, and a thumbnail
 * builder sizes and creates sidebar placeholders. ApplyRenderedPage reads the bitmap, pdfiumPage
 * and pageOverlayAnnotations fields rather than the tuple RenderPageBitmapAsync returns, so those
 * fields must be set before it runs.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Collections;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia;
using Avalonia.Reactive;
using Avalonia.Threading;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

/// <summary>
/// Full-featured PDF viewing control with toolbar, sidebar, and annotation support.
/// </summary>
public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Carries everything one page render needs across awaits and into the later apply step.
    /// </summary>
    private sealed class PageRenderJob
    {
        public Avalonia.Controls.Pdf.Core.IPdfDocument doc;

        public int pageIndex;

        public CancellationToken ct;

        public IPdfAdapterWithBitmapRendering bitmapAdapter;

        public double scale;

        public double dpiScale;

        public PdfViewer Owner;

        public Bitmap bitmap;

        public global::PdfiumPage pdfiumPage;

        public IReadOnlyList<global::AnnotationInfo> pageOverlayAnnotations;

        /// <summary>
        /// Fetches the page asynchronously with cancellation when the document is a
        /// PdfDocumentAdapter, otherwise synchronously. A PdfiumAdapter also returns annotation
        /// info; any other adapter yields an empty list. On success the caller owns the returned
        /// page.
        /// </summary>
        internal async Task<(IPdfPage page, Bitmap bitmap, IReadOnlyList<global::AnnotationInfo> annotations)> RenderPageBitmapAsync()
        {
            global::PdfDocumentAdapter documentAdapter = doc as global::PdfDocumentAdapter;
            IPdfPage page = documentAdapter != null ? (await documentAdapter.GetPageAsync(pageIndex, this.ct)) : doc.GetPage(pageIndex);
            try
            {
                global::PdfiumAdapter pdfiumAdapter = bitmapAdapter as global::PdfiumAdapter;
                if (pdfiumAdapter != null)
                {
                    var (renderedBitmap, annotations) = await pdfiumAdapter.RenderPageWithObjectsAsync(page, scale, dpiScale, this.ct);
                    return (page, renderedBitmap, annotations);
                }
                Bitmap pageBitmap = await bitmapAdapter.RenderPageAsync(page, scale, dpiScale, this.ct);
                return (page, pageBitmap, Array.Empty<global::AnnotationInfo>());
            }
            catch
            {
                // The caller never receives the page when rendering throws, cancellation included,
                // so it is disposed here before rethrowing.
                page.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Each of the three early exits disposes the new bitmap and pdfiumPage, because they will
        /// never be attached to the viewer and nothing else would release them.
        /// </summary>
        internal void ApplyRenderedPage()
        {
            // The page index no longer fits the viewer's image or container lists.
            if (pageIndex >= Owner.pageImages.Count || pageIndex >= Owner.pageContainers.Count)
            {
                bitmap.Dispose();
                pdfiumPage?.Dispose();
                return;
            }
            Image pageImage = Owner.pageImages[pageIndex];
            // The page already shows an image and IsScaleChanged reports no change for this scale,
            // so the new render would add nothing.
            if (pageImage.Source != null && !Owner.IsScaleChanged(pageIndex, scale))
            {
                bitmap.Dispose();
                pdfiumPage?.Dispose();
                return;
            }
            // Drops renders made at an outdated zoom, with a 1E-06 tolerance for rounding: a job
            // rendered at 1.25 while ZoomLevel is now 1.5 is discarded.
            if (Math.Abs(scale - Owner.ZoomLevel) > 1E-06)
            {
                bitmap.Dispose();
                pdfiumPage?.Dispose();
                return;
            }
            // This is null on the page's first render, and then nothing is detached.
            Bitmap previousBitmap = pageImage.Source as Bitmap;
            global::PdfiumPage pageToClose = null;
            // Before the old bitmap is replaced, its overlays and the renderedPdfiumPages entry for this
            // page are detached. Otherwise the new layers below would be stacked on top of stale
            // ones.
            if (previousBitmap != null)
            {
                // The active annotation's elements are about to be removed, so its state is reset
                // first.
                if (Owner.activeAnnotationIndex == pageIndex)
                {
                    Owner.ResetAnnotationState();
                }
                Owner.RemovePageElements(pageIndex);
                // Searches backwards and stops at the first match, so at most one entry for this
                // page is removed.
                for (int i = Owner.renderedPdfiumPages.Count - 1; i >= 0; i--)
                {
                    if (Owner.renderedPdfiumPages[i].Index == pageIndex)
                    {
                        pageToClose = Owner.renderedPdfiumPages[i];
                        Owner.renderedPdfiumPages.RemoveAt(i);
                        break;
                    }
                }
                Owner.renderedBitmaps.Remove(previousBitmap);
            }
            pageImage.Source = bitmap;
            Owner.renderedBitmaps.Add(bitmap);
            Owner.pageHeights[pageIndex] = scale;
            Owner.RaisePageRendered(pageIndex);
            if (previousBitmap != null)
            {
                // The old bitmap is disposed later through the dispatcher at Background priority,
                // after the Source has already been switched to the new one.
                Dispatcher.UIThread.Post(previousBitmap.Dispose, DispatcherPriority.Background);
                if (pageToClose != null)
                {
                    // The replaced page is closed as a fire-and-forget task whose faults are
                    // observed under the given label.
                    global::TaskExtensions.ObserveTaskFaults(PdfViewer.DisposePagesAsync(new List<global::PdfiumPage> { pageToClose }), "RenderPageInContinuousAsync");
                }
            }
            if (Owner.IsLoading)
            {
                Owner.IsLoading = false;
            }
            // The new pdfiumPage is kept in renderedPdfiumPages so a later render of this page can find
            // and close it.
            if (pdfiumPage != null)
            {
                Owner.renderedPdfiumPages.Add(pdfiumPage);
            }
            // Layers are added as search, selection, overlay, then annotation; in a Grid, later
            // children draw above earlier ones. Each Create call may return null, and that layer
            // is then skipped.
            Grid container = Owner.pageContainers[pageIndex];
            global::SearchHighlightCanvas searchCanvas = Owner.CreatePageView(pdfiumPage, bitmap, scale);
            if (searchCanvas != null)
            {
                container.Children.Add(searchCanvas);
                Owner.pageLinks.Add(searchCanvas);
            }
            global::SelectionHighlightCanvas selectionCanvas = Owner.CreateSelectionCanvas(pdfiumPage, bitmap, scale);
            if (selectionCanvas != null)
            {
                container.Children.Add(selectionCanvas);
                Owner.pageImageSources.Add(selectionCanvas);
            }
            global::AnnotationOverlay overlay = Owner.CreatePageItem(pdfiumPage, bitmap, scale, pageOverlayAnnotations);
            if (overlay != null)
            {
                container.Children.Add(overlay);
                Owner.outlineNodes.Add(overlay);
            }
            global::AnnotationCanvas annotationCanvas = Owner.CreateAnnotationItem(pdfiumPage, bitmap, scale, pageOverlayAnnotations);
            if (annotationCanvas != null)
            {
                container.Children.Add(annotationCanvas);
                Owner.annotationItems.Add(annotationCanvas);
            }
        }
    }

    /// <summary>
    /// Ties one search run to the query and token it started with.
    /// </summary>
    private sealed class SearchContext
    {
        public PdfViewer Owner;

        public string query;

        public CancellationToken ct;

        internal void OnSearchResultsChunk(IReadOnlyList<Avalonia.Controls.Pdf.Core.PdfSearchResult> partial)
        {
            // A chunk is applied only if SearchQuery still equals this query and the token is not
            // cancelled, so a superseded search cannot overwrite newer results. Each accepted
            // chunk replaces SearchResults and the page cache results rather than appending.
            if (!(Owner.SearchQuery != query) && !ct.IsCancellationRequested)
            {
                Owner.SearchResults = partial;
                Owner.pageCache.SetResults(partial);
                Owner.UpdateSearchUi();
            }
        }
    }

    /// <summary>
    /// Shows a bookmark's remove glyph only while the pointer is over its ListBoxItem.
    /// </summary>
    private sealed class BookmarkRowContext
    {
        public ListBoxItem hoveredRow;

        public TextBlock removeButton;

        public int pageNumber;

        public TextBlock removeGlyph;

        public PdfViewer Owner;

        internal void OnRowPropertyChanged(object _, AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Property == InputElement.IsPointerOverProperty && hoveredRow != null)
            {
                removeButton.IsVisible = hoveredRow.IsPointerOver;
            }
        }

        /// <summary>
        /// Unsubscribes from any previous row first, so a re-attach never leaves two subscriptions,
        /// then finds the row as the nearest ListBoxItem ancestor and syncs visibility immediately.
        /// </summary>
        internal void OnRowAttached(object sender, VisualTreeAttachmentEventArgs e)
        {
            if (hoveredRow != null)
            {
                hoveredRow.PropertyChanged -= OnRowPropertyChanged;
            }
            hoveredRow = removeButton.FindAncestorOfType<ListBoxItem>();
            if (hoveredRow != null)
            {
                hoveredRow.PropertyChanged += OnRowPropertyChanged;
                removeButton.IsVisible = hoveredRow.IsPointerOver;
            }
        }

        /// <summary>
        /// Drops the subscription so a detached row keeps no handler pointing at this context.
        /// </summary>
        internal void OnRowDetached(object sender, VisualTreeAttachmentEventArgs e)
        {
            if (hoveredRow != null)
            {
                hoveredRow.PropertyChanged -= OnRowPropertyChanged;
            }
            hoveredRow = null;
        }

        internal void OnRemoveBookmarkPressed(object _, PointerPressedEventArgs e)
        {
            // Marked handled so the press is not routed further up to the row.
            e.Handled = true;
            Owner.RemoveBookmark(pageNumber);
        }

        internal void OnBookmarkTapped(object s, TappedEventArgs e)
        {
            // Taps that land on the remove glyph are ignored here, because removal is handled by
            // the pressed handler.
            if (e.Source == removeGlyph)
            {
                return;
            }
            // Navigation happens only when the row's Tag is an int, which is assigned directly to
            // CurrentPage.
            if (s is ListBoxItem { Tag: var tag } && tag is int value)
            {
                Owner.CurrentPage = value;
                Owner.PostFocus();
            }
        }
    }

    private sealed class PreviewTooltip
    {
        public TextBlock target;

        public string previewText;

        /// <summary>
        /// Sets the text before showing the target, so it never appears with stale text.
        /// </summary>
        internal void ShowPreview()
        {
            target.Text = previewText;
            target.IsVisible = true;
        }
    }

    private sealed class ThumbnailBuilder
    {
        public double dpiScale;

        public PdfViewer Owner;

        public double maxThumbnailWidthDips;

        public IPdfDocument doc;

        /// <summary>
        /// Resizes existing placeholders without rebuilding them. dpiScale is capped at 1.5, and
        /// 1.0 is used with no top level: a RenderScaling of 2.0 gives 1.5. Width is SidebarWidth
        /// minus 32 with a floor of 80, so a 200 sidebar gives 168 and a 100 sidebar gives 80.
        /// </summary>
        internal void UpdateThumbnailSizes()
        {
            dpiScale = Math.Min(1.5, TopLevel.GetTopLevel(Owner)?.RenderScaling ?? 1.0);
            maxThumbnailWidthDips = Owner.SidebarWidth - 32;
            double thumbnailWidth = Math.Max(80.0, maxThumbnailWidthDips);
            // Bounded by both counts, so a document with more pages than built borders only
            // resizes the existing ones.
            for (int i = 0; i < Owner.pageBorders.Count && i < doc.PageCount; i++)
            {
                var (pageWidth, pageHeight) = doc.GetPageSize(i);
                Owner.pageBorders[i].Width = thumbnailWidth;
                // Keeps the page aspect ratio: a 612 by 792 page at width 168 gets height about
                // 217.4.
                Owner.pageBorders[i].Height = thumbnailWidth * (pageHeight / pageWidth);
            }
        }

        internal void BuildThumbnails()
        {
            // All three lists are cleared together so they stay index-aligned with page indices.
            Owner.rightCluster.Children.Clear();
            Owner.pageBorders.Clear();
            Owner.thumbnailImages.Clear();
            dpiScale = Math.Min(1.5, TopLevel.GetTopLevel(Owner)?.RenderScaling ?? 1.0);
            maxThumbnailWidthDips = Owner.SidebarWidth - 32;
            double thumbnailWidth = Math.Max(80.0, maxThumbnailWidthDips);
            for (int i = 0; i < doc.PageCount; i++)
            {
                var (pageWidth, pageHeight) = doc.GetPageSize(i);
                double thumbnailHeight = thumbnailWidth * (pageHeight / pageWidth);
                Image thumbnailImage = new Image
                {
                    Stretch = Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                Border pageBorder = new Border
                {
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(0.0),
                    Background = Owner.GetBrushResourceOrDefault("PdfPagePlaceholderBackground", new SolidColorBrush(Color.FromRgb(238, 238, 238))),
                    BoxShadow = BoxShadows.Parse("0 0 0 1 #14000000, 0 4 8 -2 #29000000"),
                    Cursor = new Cursor(StandardCursorType.Hand),
                    Width = thumbnailWidth,
                    Height = thumbnailHeight
                };
                TextBlock pageLabel = new TextBlock
                {
                    Text = string.Format(Owner.Strings.PageLabelFormat, Owner.GetPageLabelOrNumber(i + 1)),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12.0,
                    Foreground = Owner.GetBrushResourceOrDefault("PdfThumbnailLabelColor", new SolidColorBrush(Color.Parse("#4D4D4D"))),
                    Margin = new Thickness(0.0, 8.0, 0.0, 0.0)
                };
                StackPanel thumbnailStack = new StackPanel
                {
                    Orientation = Orientation.Vertical
                };
                thumbnailStack.Children.Add(pageBorder);
                thumbnailStack.Children.Add(pageLabel);
                // Copied per iteration so each handler navigates to its own page. Pages are
                // 1-based: index 0 selects page 1.
                int capturedPageIndex = i;
                pageBorder.PointerPressed += delegate
                {
                    Owner.CurrentPage = capturedPageIndex + 1;
                    Owner.PostFocus();
                };
                // Added in the same order as thumbnailImages, keeping index i for page i in both
                // lists.
                Owner.pageBorders.Add(pageBorder);
                Owner.thumbnailImages.Add(thumbnailImage);
                Owner.rightCluster.Children.Add(thumbnailStack);
            }
        }
    }
}
