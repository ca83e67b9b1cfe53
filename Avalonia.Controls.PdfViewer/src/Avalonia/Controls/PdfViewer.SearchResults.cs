/*
 * Builds per-page visuals (a shadow border, an annotation overlay and a note canvas), tears down
 * page objects and bitmaps, and drives text search for the viewer. Typed queries go through
 * RestartSearchDebounce, a 300 ms DispatcherTimer, RunSearch and SearchInternalAsync. Results are
 * stored in SearchResults and pageCache, and pageCache's current index then drives next/previous
 * navigation, ScrollToResult and UpdateSearchUi. RunSearch and RestartSearchDebounce share
 * pageRenderCancellation, so a new search or an edited query cancels the running one and its late
 * results are dropped. The public SearchAsync uses the same core but neither creates nor cancels
 * that token source.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Accessibility;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Coordinates;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Pdf.Editing;
using Avalonia.Controls.Pdf.Interaction;
using Avalonia.Controls.Pdf.Layout;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Search;
using Avalonia.Controls.Pdf.Selection;
using Avalonia.Controls.Pdf.Utilities;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Layout.Pdf;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Pdf;
using Avalonia.Platform.Storage;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    #region Page Items

    /// <summary>
    /// Creates a non-interactive border that casts the page shadow behind the given image.
    /// </summary>
    private Border CreateShadowBorder(Image image)
    {
        // The border copies the image's alignment so it sits exactly behind it, and it is excluded
        // from hit testing so pointer input passes through to the page content.
        var shadowBorder = new Border
        {
            HorizontalAlignment = image.HorizontalAlignment,
            VerticalAlignment = image.VerticalAlignment,
            IsHitTestVisible = false
        };

        // A BoxShadows resource named PdfPageShadow for the current theme variant wins; if it is
        // missing or of another type, the built-in literal shadow is parsed instead.
        shadowBorder.BoxShadow = this.TryFindResource("PdfPageShadow", ActualThemeVariant, out var resource) && resource is BoxShadows shadows
            ? shadows
            : BoxShadows.Parse("0 4 16 0 #3D000000");

        // Width and height are bound rather than copied, so the shadow keeps matching the image
        // when the image is resized later.
        shadowBorder.Bind(WidthProperty, image.GetObservable(WidthProperty));
        shadowBorder.Bind(HeightProperty, image.GetObservable(HeightProperty));
        return shadowBorder;
    }

    /// <summary>
    /// Returns page indices starting at the given page and alternating outwards
    /// (before, after, before, ...) until all pages are covered.
    /// </summary>
    private static List<int> BuildPageOrder(int startIndex, int pageCount)
    {
        // The start index is always the first entry, and the capacity is reserved for the full
        // page count.
        var order = new List<int>(pageCount) { startIndex };
        int before = startIndex - 1;
        int after = startIndex + 1;
        bool takeBefore = true;

        // Each pass adds exactly one index, so the loop ends once both sides are used up. For
        // example, startIndex 2 and pageCount 5 gives 2, 1, 3, 0, 4.
        while (before >= 0 || after < pageCount)
        {
            // The first two branches keep the alternation. The last two are fallbacks that drain
            // whichever side is left once the other runs out: startIndex 0 and pageCount 3 gives
            // 0, 1, 2.
            if (takeBefore && before >= 0)
            {
                order.Add(before);
                before--;
            }
            else if (!takeBefore && after < pageCount)
            {
                order.Add(after);
                after++;
            }
            else if (before >= 0)
            {
                order.Add(before);
                before--;
            }
            else if (after < pageCount)
            {
                order.Add(after);
                after++;
            }

            // The flag flips even after a fallback; this is harmless because only one side can
            // still supply indices by then.
            takeBefore = !takeBefore;
        }

        return order;
    }

    /// <summary>
    /// Detaches a control from whatever panel, decorator or content control hosts it.
    /// </summary>
    private static void RemoveFromParent(Control control)
    {
        // The parent kinds are checked in order: panel, then decorator, then content control. A
        // null control or any other kind of parent leaves everything unchanged.
        if (control?.Parent is Panel panel)
        {
            panel.Children.Remove(control);
            return;
        }

        if (control?.Parent is Decorator decorator)
        {
            // The slot is cleared without checking that it still holds this control.
            decorator.Child = null;
            return;
        }

        if (control?.Parent is ContentControl contentControl)
        {
            contentControl.Content = null;
        }
    }

    /// <summary>
    /// Returns null when there is no page or no annotations, so the caller adds no overlay. The
    /// size is the page size times zoom; for example, a 612-point-wide page at zoom 1.5 gives 918.
    /// </summary>
    private AnnotationOverlay? CreatePageItem(PdfiumPage page, Bitmap bitmap, double zoom, IReadOnlyList<AnnotationInfo> annotations)
    {
        if (page == null || annotations == null || annotations.Count == 0)
            return null;

        return new AnnotationOverlay
        {
            Page = page,
            Zoom = zoom,
            Annotations = annotations,
            Width = page.Width * zoom,
            Height = page.Height * zoom,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
    }

    /// <summary>
    /// The canvas is created only if at least one annotation has type OperationCode.Code1; an empty
    /// list yields null through the loop.
    /// </summary>
    private AnnotationCanvas? CreateAnnotationItem(PdfiumPage page, Bitmap bitmap, double zoom, IReadOnlyList<AnnotationInfo> annotations)
    {
        if (page == null || annotations == null)
            return null;

        bool hasNotes = false;
        foreach (var annotation in annotations)
        {
            if (annotation.AnnotationType == OperationCode.Code1)
            {
                hasNotes = true;
                // The scan stops at the first matching annotation, since one is enough.
                break;
            }
        }

        if (!hasNotes)
            return null;

        var canvas = new AnnotationCanvas
        {
            CurrentTransform = page,
            Zoom = zoom,
            Annotations = annotations,
            Width = page.Width * zoom,
            Height = page.Height * zoom,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        // Routes the canvas's click, drag-completed, drag-moved and right-click events to the
        // viewer's sticky-note handlers.
        canvas.SetClickedHandler(new AnnotationCanvas.NoteClickedHandler(OpenStickyNote));
        canvas.SetDragCompletedHandler(new AnnotationCanvas.NoteDragCompletedHandler(HandleStickyNoteMove));
        canvas.SetDragMovedHandler(new AnnotationCanvas.NoteDragMovedHandler(HandleStickyNoteHide));
        canvas.SetRightClickedHandler(new AnnotationCanvas.NoteRightClickedHandler(HandleStickyNoteOpen));
        return canvas;
    }

    /// <summary>
    /// Releases all page items, overlays and page objects.
    /// </summary>
    private void ClearPages()
    {
        // Annotation state is reset first, and selections and search highlights are detached from
        // the canvases while they are still listed, before the lists are emptied.
        this.ResetAnnotationState();

        if (activePage != null)
        {
            activePage.Selection = null;
            activePage = null;
        }

        foreach (var canvas in pageImageSources)
            canvas.Selection = null;

        foreach (var canvas in pageLinks)
            canvas.ActiveSearch = null;

        focusedPage = null;
        outlineNodes.Clear();
        selectedAnnotationItem = null;
        annotationItems.Clear();

        // The current and previous page images are disposed and their fields set to null, so a
        // later call does not dispose them again.
        currentPageImage?.Dispose();
        currentPageImage = null;
        previousPageImage?.Dispose();
        previousPageImage = null;

        // Every PdfiumPage in renderedPdfiumPages is disposed before the list is cleared, so each
        // page is disposed once.
        foreach (var page in renderedPdfiumPages)
            page.Dispose();

        renderedPdfiumPages.Clear();
        pageImageSources.Clear();
        pageLinks.Clear();
    }

    /// <summary>
    /// Disposes the preview bitmap and all rendered bitmaps.
    /// </summary>
    private void ClearRenderedBitmaps()
    {
        // The preview bitmap is disposed here only if renderedBitmaps does not also hold it;
        // otherwise the loop below disposes it, which avoids a double dispose.
        if (previewImage?.Source is Bitmap preview && !renderedBitmaps.Contains(preview))
            preview.Dispose();

        foreach (var bitmap in renderedBitmaps)
            bitmap.Dispose();

        renderedBitmaps.Clear();
    }

    #endregion

    #region Search Overlay

    /// <summary>
    /// Gets or sets whether search should match case.
    /// </summary>
    public bool SearchMatchCase
    {
        get => GetValue(SearchMatchCaseProperty);
        set => SetValue(SearchMatchCaseProperty, value);
    }

    /// <summary>
    /// Gets or sets whether search should match whole words only.
    /// </summary>
    public bool SearchMatchWholeWord
    {
        get => GetValue(SearchMatchWholeWordProperty);
        set => SetValue(SearchMatchWholeWordProperty, value);
    }

    /// <summary>
    /// Performs a search and updates SearchResults with the complete list of matches.
    /// </summary>
    public Task<IReadOnlyList<PdfSearchResult>> SearchAsync(string query, SearchOptions? options = null)
        => SearchAsync(query, options, CancellationToken.None);

    /// <summary>
    /// Performs a cancellable search.
    /// </summary>
    public async Task<IReadOnlyList<PdfSearchResult>> SearchAsync(string query, SearchOptions? options, CancellationToken cancellationToken)
    {
        // A null query throws, while an empty query reaches the core, which returns an empty list
        // that is still applied, with a completion count of 0.
        ArgumentNullException.ThrowIfNull(query);
        // Throws when called off the UI thread, because the results are written to control
        // properties.
        Dispatcher.UIThread.VerifyAccess();

        try
        {
            // No progress reporter is passed; results are applied only once the search has
            // finished.
            var results = await SearchInternalAsync(query, options, cancellationToken, null);
            ApplySearchResults(query, results);
            return results;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown to the caller. Any other error is shown through
            // SetErrorMessage and turned into an empty list without applying it, so the previous
            // SearchResults stay in place.
            throw;
        }
        catch (Exception ex)
        {
            SetErrorMessage(string.Format(Strings.SearchFailedFormat, ex.Message));
            return Array.Empty<PdfSearchResult>();
        }
    }

    /// <summary>
    /// Shared search core used by both SearchAsync and RunSearch.
    /// </summary>
    private async Task<IReadOnlyList<PdfSearchResult>> SearchInternalAsync(string query, SearchOptions? options,
        CancellationToken cancellationToken, IProgress<IReadOnlyList<PdfSearchResult>>? progress = null)
    {
        // With no loaded document or an empty query, pageCache is emptied and an empty list is
        // returned.
        if (loadedDocument == null || string.IsNullOrEmpty(query))
        {
            pageCache.Clear();
            return Array.Empty<PdfSearchResult>();
        }

        // Options passed in explicitly take precedence; otherwise they are built from the current
        // SearchMatchCase and SearchMatchWholeWord property values.
        var config = options ?? new SearchOptions { MatchCase = SearchMatchCase, MatchWholeWord = SearchMatchWholeWord };
        return await SearchInternalAsync(query, config, progress, cancellationToken);
    }

    private void ApplySearchResults(string query, IReadOnlyList<PdfSearchResult> results)
    {
        // Unlike RunSearch, this path does not call HighlightSearchResults.
        SearchResults = results;
        pageCache.SetResults(results);
        this.RaiseSearchCompleted(query, results.Count);
    }

    /// <summary>
    /// Navigates to the next search result.
    /// </summary>
    private void GoToNextResult()
    {
        // pageCache owns the current-match index. State and UI are refreshed before scrolling, and
        // nothing scrolls when there is no current result.
        pageCache.MoveNext();
        this.UpdateSearchState();
        UpdateSearchUi();
        if (pageCache.Current != null)
            ScrollToResult(pageCache.Current);
    }

    /// <summary>
    /// Navigates to the previous search result.
    /// </summary>
    private void GoToPreviousResult()
    {
        // Mirrors GoToNextResult but steps the index backwards.
        pageCache.MovePrevious();
        this.UpdateSearchState();
        UpdateSearchUi();
        if (pageCache.Current != null)
            ScrollToResult(pageCache.Current);
    }

    private void RestartSearchDebounce()
    {
        // Cancel any running search
        pageRenderCancellation?.Cancel();
        // Stopping the timer here makes sure a pending tick cannot start a search for a query that
        // has just been cleared.
        searchDebounceTimer?.Stop();

        // An empty query clears results and the UI at once, without waiting for the debounce.
        if (string.IsNullOrEmpty(SearchQuery))
        {
            pageCache.Clear();
            SearchResults = null;
            UpdateSearchUi();
            return;
        }

        // Debounce via DispatcherTimer — fires on UI thread, no cross-thread concerns
        if (searchDebounceTimer == null)
        {
            // The timer is created once and reused.
            searchDebounceTimer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(300), DispatcherPriority.Background, OnSearchDebounceTick);
        }
        // Stop followed by Start restarts the 300 ms interval, so each keystroke pushes the search
        // back and only a 300 ms pause lets it run.
        searchDebounceTimer.Stop();
        searchDebounceTimer.Start();
    }

    private void OnSearchDebounceTick(object? sender, EventArgs e)
    {
        // Stopping first makes the timer fire once per restart instead of repeating.
        searchDebounceTimer?.Stop();
        // The query is read when the timer fires, not when the debounce began.
        var query = SearchQuery;
        if (!string.IsNullOrEmpty(query))
            _ = RunSearch(query);
    }

    private void ReapplySearch()
    {
        // Does nothing when there is no query; otherwise the search reruns through the debounce.
        if (!string.IsNullOrEmpty(SearchQuery))
            RestartSearchDebounce();
    }

    private async Task RunSearch(string query)
    {
        // Cancels the previous run and gives this run a fresh token, which is also the one
        // RestartSearchDebounce cancels.
        pageRenderCancellation?.Cancel();
        pageRenderCancellation = new CancellationTokenSource();
        var ct = pageRenderCancellation.Token;

        try
        {
            var results = await SearchInternalAsync(query, null, ct);
            // If a newer search or an edited query cancelled this run while it was awaiting, the
            // results are discarded.
            if (ct.IsCancellationRequested) return;

            SearchResults = results;
            pageCache.SetResults(results);
            this.RaiseSearchCompleted(query, results.Count);
            HighlightSearchResults(results);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Errors from a run that was already cancelled are ignored, so they cannot overwrite a
            // newer search's state.
            if (ct.IsCancellationRequested) return;

            SetErrorMessage(string.Format(Strings.SearchFailedFormat, ex.Message));
            pageCache.Clear();
            SearchResults = null;
            UpdateSearchUi();
        }
    }

    /// <summary>
    /// Brings the given search result into view: scrolls it to the middle of the viewport
    /// in continuous mode, otherwise switches to its page.
    /// </summary>
    private void ScrollToResult(PdfSearchResult result)
    {
        var document = loadedDocument;
        if (document == null)
            return;

        // PageIndex is zero-based and CurrentPage is one-based.
        int pageNumber = result.PageIndex + 1;

        if (ViewMode == PdfViewMode.Continuous)
        {
            if (scrollViewer == null)
                return;

            double offset = 0;
            double zoom = ZoomLevel;
            try
            {
                // Sums the scaled heights of all earlier pages plus 20 per page; at zoom 1 with
                // 792-point pages, a match on index 2 starts at 2 × (792 + 20) = 1624.
                for (int i = 0; i < result.PageIndex; i++)
                {
                    double pageHeight = document.GetPageSize(i).Item2;
                    offset += pageHeight * zoom + 20;
                }

                if (result.Bounds.Count > 0)
                {
                    Rect bounds = result.Bounds[0];
                    // The position comes from the first match rectangle: page height minus Top
                    // minus Height, times zoom. For example, 792 − 100 − 12 = 680 at zoom 1. Half
                    // the viewport height is then subtracted to centre the match, and the result
                    // is clamped at 0.
                    double offsetInPage = (document.GetPageSize(result.PageIndex).Item2 - bounds.Top - bounds.Height) * zoom;
                    offset += offsetInPage;
                    offset -= scrollViewer.Viewport.Height / 2;
                    if (offset < 0)
                        offset = 0;
                }
            }
            catch (ObjectDisposedException)
            {
                // If the document was disposed while the offset was being computed, no scrolling
                // happens.
                return;
            }

            scrollViewer.Offset = new Vector(scrollViewer.Offset.X, offset);
            return;
        }

        if (CurrentPage != pageNumber)
        {
            isPageAdjusting = false;
            CurrentPage = pageNumber;
        }
    }

    /// <summary>
    /// Updates the search bar result count and the visibility of its buttons.
    /// </summary>
    private void UpdateSearchUi()
    {
        if (searchResultCountText != null)
        {
            if (pageCache.Count > 0)
                searchResultCountText.Text = $"{pageCache.CurrentIndex + 1} of {pageCache.Count}";
            else if (!string.IsNullOrEmpty(SearchQuery))
                searchResultCountText.Text = Strings.NoResults;
            else
                searchResultCountText.Text = "";
        }

        bool hasResults = pageCache.Count > 0;
        bool isSearchFocused = searchCluster?.IsKeyboardFocusWithin == true;
        // The option toggles stay visible while the search cluster has keyboard focus, even before
        // any query is typed. Previous and next appear only when there are results, and clear
        // appears only when there is a query.
        bool expandSearch = hasResults || !string.IsNullOrEmpty(SearchQuery) || isSearchFocused;

        if (searchPrevButton != null) searchPrevButton.IsVisible = hasResults;
        if (matchCaseToggle != null) matchCaseToggle.IsVisible = expandSearch;
        if (searchWholeWordToggle != null) searchWholeWordToggle.IsVisible = expandSearch;
        if (searchNextButton != null) searchNextButton.IsVisible = hasResults;
        if (searchClearButton != null) searchClearButton.IsVisible = !string.IsNullOrEmpty(SearchQuery);
    }

    /// <summary>
    /// Clears the current search (for public API).
    /// </summary>
    public void ClearSearch()
    {
        // The query, cache and results are all reset before the state and UI are refreshed, so the
        // count text becomes empty.
        SearchQuery = null;
        pageCache.Clear();
        SearchResults = null;
        this.UpdateSearchState();
        UpdateSearchUi();
    }

    private void OnSearchBoxKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Enter goes to the next match and Shift+Enter to the previous one.
            if (e.KeyModifiers.HasFlag(KeyModifiers.Shift))
                GoToPreviousResult();
            else
                GoToNextResult();
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            // In the narrow toolbar, Escape closes the search; otherwise it clears the search.
            // Focus then moves to the viewer itself.
            if (IsNarrowToolbarVisible)
                CloseSearch();
            else
                ClearSearch();

            Focus();
            e.Handled = true;
        }
    }
    #endregion
}
