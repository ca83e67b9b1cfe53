/*
 * Exposes page-level queries on the loaded document (text extraction, bitmap rendering, annotation
 * listing), navigation to link destinations and outline bookmarks, page labels, and a list of user
 * bookmarks with markers drawn on pages. Each page query first checks for a loaded document, a
 * capable adapter and a valid index, returning an empty or null result otherwise. It then loads
 * the page on the UI thread and disposes it in a finally block. User bookmarks live in
 * userBookmarks keyed by zero-based page index, while the public methods take one-based page
 * numbers. Every add and remove goes through NotifyBookmarksChanged, which updates HasBookmarks,
 * copies the list to the document adapter, rebuilds the list view, refreshes the markers, raises
 * BookmarksChanged and starts an autosave.
 */
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Platform;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using Avalonia.Reactive;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using System.Security.Cryptography;
using Avalonia.Controls.Mixins;
using Avalonia.Controls.Templates;
using Avalonia.Input.Platform;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using Path = Avalonia.Controls.Shapes.Path;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Returns an empty string rather than throwing when nothing is loaded, the adapter cannot
    /// extract text, or the index is outside 0..PageCount-1; with PageCount 5, index 5 gives "".
    /// </summary>
    public async Task<string> GetPageTextAsync(int pageIndex, CancellationToken cancellationToken = default)
    {
        if (loadedDocument is not { } document || pdfAdapter is not IPdfAdapterWithTextExtraction textAdapter)
            return string.Empty;

        if (pageIndex < 0 || pageIndex >= document.PageCount)
            return string.Empty;

        // Throws when called off the UI thread, but only after the cheap guards, so rejected calls
        // return without the thread check.
        Dispatcher.UIThread.VerifyAccess();
        var page = await LoadPageAsync(pageIndex, cancellationToken);

        try
        {
            return await textAdapter.ExtractTextAsync(page, cancellationToken);
        }
        finally
        {
            // Runs even when extraction throws or is cancelled, so the page is released on every
            // path once loaded.
            page.Dispose();
        }
    }
    /// <summary>
    /// Extracts pages one after another, awaiting each before starting the next; slot i holds page
    /// index i, and every slot is an empty string when the adapter has no text extraction.
    /// </summary>
    public async Task<IReadOnlyList<string>> GetTextAsync(CancellationToken cancellationToken = default)
    {
        if (loadedDocument is null)
            return Array.Empty<string>();

        var pages = new string[loadedDocument.PageCount];
        for (var i = 0; i < pages.Length; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            pages[i] = await GetPageTextAsync(i, cancellationToken);
        }

        return pages;
    }
    /// <summary>
    /// Throws InvalidOperationException when no document is loaded, which is why every public
    /// caller checks loadedDocument first.
    /// </summary>
    private Task<IPdfPage> LoadPageAsync(int pageIndex, CancellationToken cancellationToken = default) { return LoadPageFromDocumentAsync(loadedDocument ?? throw new InvalidOperationException("No document is loaded."), pageIndex, cancellationToken); }
    /// <summary>
    /// PdfDocumentAdapter pages load asynchronously and honour the token; any other document loads
    /// synchronously through GetPage, wrapped in a completed task, so the token is not observed
    /// there.
    /// </summary>
    private static Task<IPdfPage> LoadPageFromDocumentAsync(IPdfDocument document, int pageIndex, CancellationToken cancellationToken = default) { return document is PdfDocumentAdapter adapter ? adapter.GetPageAsync(pageIndex, cancellationToken) : Task.FromResult(document.GetPage(pageIndex)); }
    /// <summary>
    /// Returns null for no document, an adapter without bitmap rendering, an out-of-range index, or
    /// a scale of zero or less.
    /// </summary>
    public async Task<Bitmap?> RenderPageToImageAsync(int pageIndex, double scale = 1.0, CancellationToken cancellationToken = default)
    {
        if (loadedDocument is not { } document || pdfAdapter is not IPdfAdapterWithBitmapRendering bitmapAdapter)
            return null;

        if (pageIndex < 0 || pageIndex >= document.PageCount || scale <= 0)
            return null;

        Dispatcher.UIThread.VerifyAccess();
        var page = await LoadPageAsync(pageIndex, cancellationToken);

        try
        {
            return await bitmapAdapter.RenderPageAsync(page, scale, 1, cancellationToken);
        }
        finally
        {
            page.Dispose();
        }
    }
    /// <summary>
    /// Annotations are returned only when the adapter is a PdfiumAdapter; any other adapter yields
    /// an empty list, just as a bad index does.
    /// </summary>
    public async Task<IReadOnlyList<PdfAnnotationInfo>> GetAnnotationsAsync(int pageIndex, CancellationToken cancellationToken = default)
    {
        if (pdfAdapter is not PdfiumAdapter pdfiumAdapter || loadedDocument is null)
            return Array.Empty<PdfAnnotationInfo>();

        if (pageIndex < 0 || pageIndex >= loadedDocument.PageCount)
            return Array.Empty<PdfAnnotationInfo>();

        Dispatcher.UIThread.VerifyAccess();
        var page = await LoadPageAsync(pageIndex, cancellationToken);

        try
        {
            var annotations = await pdfiumAdapter.GetPageObjectsAsync(page, cancellationToken);
            // ToList runs the projection here, before the finally block disposes the page.
            return annotations.Select(static a => new PdfAnnotationInfo(a)).ToList();
        }
        finally
        {
            page.Dispose();
        }
    }
    /// <summary>
    /// Reads 0 and ignores writes while the template's scroll viewer is absent; a write keeps the
    /// current horizontal offset.
    /// </summary>
    public double VerticalScrollOffset
    {
        get => scrollViewer?.Offset.Y ?? 0;
        set
        {
            if (scrollViewer is not null)
                scrollViewer.Offset = new Vector(scrollViewer.Offset.X, value);
        }
    }
    public bool NavigateTo(PdfLinkDestination destination)
    {
        // Only page destinations are handled; any other destination kind returns false without
        // moving.
        if (destination is not PdfLinkDestination.PageDestination page)
            return false;

        // A null or non-positive zoom leaves ZoomLevel unchanged.
        if (page.Zoom is { } zoom && zoom > 0)
            ZoomLevel = zoom;

        // GoToPage is one-based while the destination index is zero-based, so index 0 becomes page
        // 1; ScrollToPageOffset takes the zero-based index.
        GoToPage(page.PageIndex + 1);

        ScrollToPageOffset(page.PageIndex, page.X, page.Y);

        return true;
    }
    public bool GoToBookmark(PdfBookmark bookmark)
    {
        ArgumentNullException.ThrowIfNull(bookmark);

        // An explicit destination takes precedence over PageIndex; a bookmark with neither returns
        // false.
        if (bookmark.Destination is { } destination)
            return NavigateTo(destination);

        if (bookmark.PageIndex is { } pageIndex)
        {
            GoToPage(pageIndex + 1);
            return true;
        }

        return false;
    }
    public string? GetPageLabel(int pageNumber)
    {
        // Takes a one-based number; labels exist only on PdfDocumentAdapter documents and are
        // looked up by zero-based index.
        if (loadedDocument is not PdfDocumentAdapter adapter || pageNumber < 1 || pageNumber > adapter.PageCount)
            return null;

        return adapter.GetPageLabel(pageNumber - 1);
    }
    /// <summary>
    /// Falls back to the decimal page number, so page 3 without a label shows "3".
    /// </summary>
    internal string GetPageLabelOrNumber(int pageNumber) { return GetPageLabel(pageNumber) ?? pageNumber.ToString(); }
    public event EventHandler? BookmarksChanged;
    public IReadOnlyList<PdfUserBookmark> Bookmarks => userBookmarks;
    public bool ShowBookmarkIndicators
    {
        get => GetValue(ShowBookmarkIndicatorsProperty);
        set => SetValue(ShowBookmarkIndicatorsProperty, value);
    }

    /// <summary>
    /// Converts the one-based number and scans the whole list; no sorted order is assumed here.
    /// </summary>
    public bool IsPageBookmarked(int pageNumber)
    {
        var pageIndex = pageNumber - 1;
        foreach (var bookmark in userBookmarks)
        {
            if (bookmark.PageIndex == pageIndex)
                return true;
        }
        return false;
    }

    public bool AddBookmark(int pageNumber)
    {
        if (loadedDocument is null || pageNumber < 1 || pageNumber > PageCount)
            return false;

        var pageIndex = pageNumber - 1;

        // One scan both detects a duplicate and finds the first bookmark with a larger index. With
        // indices [1,4], page 3 (index 2) stops at i=1 and gives [1,2,4]. In a sorted list a
        // duplicate is met before any larger index.
        var insertIndex = userBookmarks.Count;
        for (int i = 0; i < userBookmarks.Count; i++)
        {
            if (userBookmarks[i].PageIndex == pageIndex)
                return false;

            if (userBookmarks[i].PageIndex > pageIndex)
            {
                insertIndex = i;
                break;
            }
        }

        userBookmarks.Insert(insertIndex, new PdfUserBookmark(pageIndex, null));
        NotifyBookmarksChanged();
        return true;
    }

    /// <summary>
    /// Removes only the first matching entry and, when none matches, returns false without
    /// notifying.
    /// </summary>
    public bool RemoveBookmark(int pageNumber)
    {
        var pageIndex = pageNumber - 1;
        for (int i = 0; i < userBookmarks.Count; i++)
        {
            if (userBookmarks[i].PageIndex == pageIndex)
            {
                userBookmarks.RemoveAt(i);
                NotifyBookmarksChanged();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the new state: false after removal, true after an add; an add rejected by
    /// AddBookmark also returns false.
    /// </summary>
    public bool ToggleBookmark(int pageNumber)
    {
        if (IsPageBookmarked(pageNumber))
        {
            RemoveBookmark(pageNumber);
            return false;
        }
        return AddBookmark(pageNumber);
    }

    public void ToggleBookmarkCurrentPage()
    {
        if (loadedDocument is not null)
            ToggleBookmark(CurrentPage);
    }

    /// <summary>
    /// Replaces the list with the document's stored bookmarks; unlike NotifyBookmarksChanged, it
    /// does not write them back to the document or trigger autosave.
    /// </summary>
    private void ReloadBookmarks()
    {
        userBookmarks.Clear();
        bookmarkTextCache.Clear();

        if (loadedDocument is not null)
            userBookmarks.AddRange(loadedDocument.GetUserBookmarks());

        HasBookmarks = userBookmarks.Count > 0;
        PopulateUserBookmarks();
        UpdateBookmarkIndicators();
        BookmarksChanged?.Invoke(this, EventArgs.Empty);
        DisposeHandlers();
    }
    /// <summary>
    /// Resets the list and view without raising BookmarksChanged or refreshing the markers.
    /// </summary>
    private void ClearBookmarks()
    {
        userBookmarks.Clear();
        bookmarkTextCache.Clear();
        HasBookmarks = false;
        PopulateUserBookmarks();
    }

    private void NotifyBookmarksChanged()
    {
        HasBookmarks = userBookmarks.Count > 0;
        // The document receives the new list before the view is rebuilt and the autosave starts.
        SyncBookmarksToDocument();
        PopulateUserBookmarks();
        UpdateBookmarkIndicators();
        BookmarksChanged?.Invoke(this, EventArgs.Empty);
        DisposeHandlers();
        // The autosave is not awaited; its faults are observed under the given tag instead of
        // going unobserved.
        TaskExtensions.ObserveTaskFaults(SaveIfAutoSaveAsync(), "OnBookmarksChanged");
    }

    private void SyncBookmarksToDocument()
    {
        if (loadedDocument is PdfDocumentAdapter pdfWorkspace)
            pdfWorkspace.UserBookmarks = userBookmarks.ToArray();
    }

    /// <summary>
    /// The shadow is added first so it draws beneath the outlined shape, offset by 1.5 and 2.5.
    /// Every part is excluded from hit testing so clicks reach the page. The Border is pinned
    /// top-right, and its Tag stores the zero-based page index that UpdateBookmarkIndicators reads
    /// back.
    /// </summary>
    private void AddBookmarkIndicator(Grid grid, int pageIndex)
    {
        var shadow = new Path
        {
            Data = Geometry.Parse("M0,0 L16,0 L16,22 L8,15 L0,22 Z"),
            Fill = GetBrushResourceOrDefault("PdfBookmarkIndicatorShadow", new SolidColorBrush(Color.FromArgb(80, 0, 0, 0))),
            RenderTransform = new TranslateTransform(1.5, 2.5),
            IsHitTestVisible = false
        };

        var box = new Path
        {
            Data = Geometry.Parse("M0,0 L16,0 L16,22 L8,15 L0,22 Z"),
            Fill = GetBrushResourceOrDefault("PdfBookmarkIndicatorBrush", new SolidColorBrush(Color.Parse("#D5D5D5"))),
            Stroke = GetBrushResourceOrDefault("PdfBookmarkIndicatorStroke", new SolidColorBrush(Color.Parse("#333333"))),
            StrokeThickness = 1,
            StrokeJoin = PenLineJoin.Round,
            IsHitTestVisible = false
        };

        var btn = new Panel
        {
            IsHitTestVisible = false
        };
        btn.Children.Add(shadow);
        btn.Children.Add(box);

        var buf = new Border
        {
            Child = btn,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 0, 16, 0),
            IsHitTestVisible = false,
            IsVisible = false,
            Tag = pageIndex
        };

        var indicator = buf;
        grid.Children.Add(indicator);
        bookmarkIndicators.Add(indicator);
        // IsPageBookmarked takes a one-based number, hence the +1.
        indicator.IsVisible = ShowBookmarkIndicators && IsPageBookmarked(pageIndex + 1);
    }

    private void ClearBookmarkIndicators()
    {
        bookmarkIndicators.Clear();
    }

    private void UpdateBookmarkIndicators()
    {
        var show = ShowBookmarkIndicators;
        foreach (var indicator in bookmarkIndicators)
        {
            // Markers whose Tag is not an int keep their current visibility.
            if (indicator.Tag is int pageIndex)
                indicator.IsVisible = show && IsPageBookmarked(pageIndex + 1);
        }
    }

    /// <summary>
    /// True only when an annotation is selected and either the annotation mode is one of
    /// PermanentKinds or a blocking message is set.
    /// </summary>
    internal bool IsActiveOwner => HasSelectedAnnotation && (PermanentKinds.Contains(annotationMode) || blockingMessage != null);

    internal bool HasCopiedAnnotation => copiedAnnotation != null;
}
