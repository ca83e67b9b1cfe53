/*
 * Brings a newly loaded document into the viewer, then offers helpers that read markup annotations
 * near the selection, launch link URIs and fill bookmark previews. ActivateDocumentAsync resets
 * editing, selection, page and zoom state, builds the layout, renders from the start and refreshes
 * outline and bookmarks before raising DocumentLoaded. The helpers share loadedDocument, the
 * selection and bookmarkTextCache, and take PdfiumAdapter.NativeGate while reading annotations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Steps run in order: PageCount is set before ResetToFirstPage and RebuildPages, and the
        /// first render is awaited before the outline, bookmarks and DocumentLoaded.
        /// </summary>
        private async Task ActivateDocumentAsync(IPdfDocument document)
        {
            SubscribeDocumentEvent();
            IsDirty = false;
            UpdateAnnotationPermissions();
            ClearSelectionIfNotPreserved();
            (document as PdfDocumentAdapter)?.RunOpenActions();
            PageCount = document.PageCount;
            ResetToFirstPage();
            if (ViewMode == PdfViewMode.Continuous) RebuildPages(ZoomLevel);
            ApplyZoomMode2();

            // Reset zoom cache state for new document
            lastZoomLevel = ZoomLevel;
            anchorPageIndex = -1;

            // Update sidebar thumbnails if sidebar is visible
            if (SidebarMode == SidebarMode.Thumbnails)
            {
                // The task is stored rather than awaited, so thumbnails load while the first page
                // renders.
                saveTask = LoadThumbnailsAsync();
            }

            await ScrollAndRenderAsync(0);
            RefreshOutline();
            ReloadBookmarks();
            ApplyShapeSubtypeMode();

            // Raise document loaded event
            DocumentLoaded?.Invoke(this, new PdfDocumentLoadedEventArgs(
                document.PageCount,
                document.Metadata));
            DisposeHandlers();
        }

        /// <summary>
        /// Collect the distinct markup kinds whose quads fall within the page range of the
        /// current text selection.
        /// </summary>
        private async Task<HashSet<OperationCode>> CollectMarkupSubtypesInSelectionRectAsync()
        {
            var result = new HashSet<OperationCode>();
            if (loadedDocument is null || !selection.HasSelection)
            {
                return result;
            }
            // lo and hi are inclusive bounds from the selection; for example, FirstIndex 10 and
            // SpanLength 5 give 10 to 14.
            var pageIndex = selection.AnchorPage;
            var lo = selection.FirstIndex;
            var hi = lo + selection.SpanLength - 1;

            try
            {
                using (var page = await LoadPageAsync(pageIndex, default))
                {
                    if (page is not PdfiumPage rawPage)
                    {
                        return result;
                    }
                    // The gate is held for the whole annotation walk, and the finally block
                    // releases it even if a read throws.
                    await PdfiumAdapter.NativeGate.LockAsync();
                    try
                    {
                        foreach (var a in rawPage.LoadAnnotations())
                        {
                            // Annotations without paths have no quads to test and are skipped.
                            if (a.Paths is null || a.Paths.Count == 0)
                            {
                                continue;
                            }
                            if (a.AnnotationType is not (OperationCode.Code9 or
                                            OperationCode.Code10 or
                                            OperationCode.Code11 or
                                            OperationCode.Code12))
                            {
                                continue;
                            }
                            var (aMin, aMax) = GetQuadPageRange(rawPage, a.Paths);
                            // Negative bounds mean the quads gave no range. Otherwise this is an
                            // interval-overlap test: a range of 12 to 20 overlaps a selection of
                            // 10 to 14, but 15 to 20 does not.
                            if (aMin >= 0 && aMax >= 0 && aMin <= hi && aMax >= lo)
                            {
                                result.Add(a.AnnotationType);
                            }
                        }
                    }
                    finally
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, and any kinds added before the failure are
                // still returned.
                PdfViewerLog.LogOperationFailure(this, "Reading markup subtypes for the selection", ex);
            }
            return result;
        }

        /// <summary>
        /// Hands a URI to the platform launcher of the viewer's <see cref="TopLevel"/>.
        ///
        /// Returns when the platform has handed the URI off; the target app may still take its
        /// own time to actually open it. Failures are logged to <see cref="PdfViewerLog"/>
        /// so silent-failure cases (no launcher, the platform declining the URI) leave a trail.
        /// </summary>
        private async Task OpenLinkAsync(string uri)
        {
            var launcher = TopLevel.GetTopLevel(this)?.Launcher;
            if (launcher is null)
            {
                PdfViewerLog.LogWarning(this, "Link not opened, the viewer has no TopLevel launcher: " + uri);
                return;
            }
            // LaunchUriAsync reports through its bool result when the platform will not open the
            // URI. A string the Uri constructor cannot parse makes it throw, and that exception
            // reaches the caller.
            var ok = await launcher.LaunchUriAsync(new Uri(uri));
            if (!ok)
            {
                PdfViewerLog.LogWarning(this, "The platform declined to open " + uri);
            }
        }

        /// <summary>
        /// Fills the bookmark preview text blocks with the text of their pages.
        /// </summary>
        private async Task LoadBookmarkTextsAsync(List<(int, TextBlock)> pending)
        {
            if (loadedDocument is not null && pdfAdapter is PdfiumAdapter adapter)
            {
                foreach (var (pageIndex, target) in pending)
                {
                    // This is checked again on each item because the awaits below can let the
                    // viewer detach or the document close partway through.
                    if (isDetached || loadedDocument is null)
                    {
                        break;
                    }
                    string previewText;
                    try
                    {
                        var extracted = await adapter.ExtractPageTextAsync(loadedDocument, pageIndex, default);
                        previewText = TruncateText(extracted);
                    }
                    catch
                    {
                        // Any extraction failure leaves an empty preview rather than ending the
                        // loop.
                        previewText = string.Empty;
                    }
                    // Empty results are cached too, so a page that failed or had no text is stored
                    // as empty.
                    bookmarkTextCache[pageIndex] = previewText;
                    if (previewText.Length == 0)
                    {
                        continue;
                    }
                    // The TextBlock is updated on the UI thread.
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        target.Text = previewText;
                    });
                }
            }
        }
    }
}
