using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Renders every page inside the current render window, nearest pages first, then
    /// releases the images of pages that fell out of range.
    /// </summary>
    private async Task RenderVisiblePagesAsync(CancellationToken cancellationToken)
    {
        var layout = new LayoutInfo();
        layout.viewer = this;
        var document = loadedDocument;
        // The document is captured once so the whole pass works on one instance even if loadedDocument
        // is replaced meanwhile; a detached viewer or no document means nothing to render.
        if (isDetached || document == null)
        {
            return;
        }

        // The render window is computed on the UI thread because it reads layout state; the rest
        // of the pass runs off it.
        var (start, end, firstPage, lastPage, anchor, scale, outputScale) =
            await Dispatcher.UIThread.InvokeAsync(() => layout.ComputeRenderWindow());
        layout.firstPage = firstPage;
        layout.lastPage = lastPage;
        layout.scale = scale;
        // An empty window (end before start) renders nothing and also skips releasing images.
        if (end < start)
        {
            return;
        }

        foreach (var pageIndex in EnumerateNeighborIndices(anchor, start, end))
        {
            var options = new LayoutOptions();
            options.rangeContext = layout;
            options.pageIndex = pageIndex;
            // Cancellation is checked before each page, so a newer render or search stops the loop
            // between pages, not mid-page.
            cancellationToken.ThrowIfCancellationRequested();
            if (isDetached)
            {
                return;
            }

            // Pages not ready are skipped rather than awaited, so one slow page does not block the
            // rest.
            if (!await Dispatcher.UIThread.InvokeAsync(() => options.IsPageReady()))
            {
                continue;
            }

            await RenderSinglePageAsync(options.pageIndex, cancellationToken, options.rangeContext.scale, outputScale);
        }

        // Stale pages are gathered only after rendering, so images still in range are never freed
        // before their replacements exist.
        var stalePages = await Dispatcher.UIThread.InvokeAsync(() => layout.GetPagesInRange());
        await DisposePagesAsync(stalePages);
    }

    /// <summary>
    /// Runs a search for <paramref name="query"/>, cancelling any search still in flight.
    /// Results are applied only when the query is still current.
    /// </summary>
    private async Task RunSearchAsync(string query)
    {
        var context = new SearchContext();
        context.Owner = this;
        context.query = query;
        // A query superseded before this call started is dropped without cancelling the running
        // search.
        if (SearchQuery != context.query)
        {
            return;
        }

        // Searching reuses the render cancellation source, so starting a search also cancels
        // in-flight page rendering.
        pageRenderCancellation?.Cancel();
        pageRenderCancellation = new CancellationTokenSource();
        context.ct = pageRenderCancellation.Token;

        try
        {
            var options = new SearchOptions
            {
                MatchCase = SearchMatchCase,
                MatchWholeWord = SearchMatchWholeWord
            };
            var progress = new Progress<IReadOnlyList<PdfSearchResult>>(context.OnSearchResultsChunk);
            var results = await SearchInternalAsync(context.query, options, context.ct, progress);
            // Results are applied only if the query is unchanged and not cancelled, so a late
            // search never overwrites newer results.
            if (SearchQuery == context.query && !context.ct.IsCancellationRequested)
            {
                ApplySearchResults(context.query, results);
                UpdateSearchUi();
                if (pageCache.Current != null)
                {
                    ScrollToResult(pageCache.Current);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            SetErrorMessage(string.Format(Strings.SearchFailedFormat, ex.Message));
        }
    }
}
