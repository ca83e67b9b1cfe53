/*
 * Wraps a paged text view so a document can be paginated once and then drawn page by page, onto a
 * caller's drawing context or into a new bitmap. A job either borrows a host's existing paged view
 * or builds and lays out a private one, and disposal detaches the document only from a private
 * view. PaginateAsync must finish before any page is drawn: it records the page count and the
 * view's layout version, and drawing throws if that version has since changed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

/// <summary>A paginated document ready for platform printing or explicit image rendering.</summary>
internal sealed class DocumentPrintJob : IDisposable
{
    private readonly PagedTextView _view;
    /// <summary>
    /// True only for views built by FromDocument; Dispose clears the document from these, and
    /// borrowed views are left as they are.
    /// </summary>
    private readonly bool _ownsView;
    private bool _paginated;
    private bool _disposed;
    /// <summary>
    /// The value -1 stands for no pagination yet; it is compared with the view's LayoutVersion so
    /// that pages are not drawn from a layout that has changed.
    /// </summary>
    private int _paginatedVersion = -1;

    private DocumentPrintJob(PagedTextView view, bool ownsView)
    {
        _view = view;
        _ownsView = ownsView;
    }

    /// <summary>Creates a print job from a control host and its assigned document.</summary>
    public static DocumentPrintJob FromHost(ITextViewHost host)
    {
        if (host is null)
            throw new ArgumentNullException(nameof(host));

        (host as Control)?.ApplyTemplate();
        // The template is applied first so that TextView exists. A host that already shows a paged
        // view is reused; any other view only supplies its document, which gets a new private
        // view.
        if (host.TextView is PagedTextView pagedView)
            return new DocumentPrintJob(pagedView, false);

        var document = (host.TextView as TextViewBase)?.Document;
        if (document is null)
            throw new InvalidOperationException(
                "The host has no document to print; load the control so its template applies and assign a document.");

        return FromDocument(document);
    }

    /// <summary>Creates a print job from an existing paginated view.</summary>
    public static DocumentPrintJob FromView(PagedTextView view)
    {
        if (view is null)
            throw new ArgumentNullException(nameof(view));
        return new DocumentPrintJob(view, false);
    }

    /// <summary>Creates a print job from a document.</summary>
    public static DocumentPrintJob FromDocument(FlowDocument document)
    {
        if (document is null)
            throw new ArgumentNullException(nameof(document));

        // The private view gets a minimal template whose only part is the named content host, so
        // it can lay out without being placed in a visual tree.
        var view = new PagedTextView
        {
            Template = new FuncControlTemplate<PagedTextView>((_, scope) =>
                new VirtualizingContentHost { Name = "PART_ContentHost" }
                    .RegisterInNameScope(scope))
        };
        view.Document = document;

        // Give the template part a layout cycle outside the Visual tree.
        view.ApplyTemplate();
        // Measuring and arranging at the view's own page size gives it a valid layout before
        // pagination starts.
        var size = view.ViewportPageSize;
        view.Measure(size);
        view.Arrange(new Rect(size));

        return new DocumentPrintJob(view, true);
    }

    public Size DefaultPageSize => _view.ViewportPageSize;

    public Thickness DefaultPageMargin => _view.ResolvedPageMargins;

    public Size GetPageSize(int pageIndex) => _view.GetPageSize(pageIndex);

    public Thickness GetPageMargin(int pageIndex) => _view.GetPageMargins(pageIndex);

    /// <summary>Gets the number of complete pages after <see cref="PaginateAsync"/> has finished.</summary>
    public int PageCount { get; private set; }

    /// <summary>Raised before each page is drawn.</summary>
    public event EventHandler<PageRenderEventArgs>? RenderingPage;

    /// <summary>Raised after each page has been drawn completely.</summary>
    public event EventHandler<PageRenderEventArgs>? RenderedPage;

    /// <summary>Completes document pagination, reporting progress.</summary>
    public async Task PaginateAsync(IProgress<int>? progress = null, CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        // The page count and version are recorded only after pagination completes; if it throws or
        // is cancelled, the job keeps its earlier state.
        await _view.PaginateAsync(progress, cancellationToken);
        PageCount = _view.PageCount;
        _paginatedVersion = _view.LayoutVersion;
        _paginated = true;
    }

    /// <summary>Draws one paginated page onto a UI-thread drawing context.</summary>
    public void RenderPage(DrawingContext context, int pageIndex)
    {
        if (context is null)
            throw new ArgumentNullException(nameof(context));
        ThrowIfDisposed();
        // Drawing touches the view, so it must run on the UI thread; RenderPageToBitmap calls this
        // method and inherits the same requirement.
        Dispatcher.UIThread.VerifyAccess();

        if (!_paginated)
            throw new InvalidOperationException("Call PaginateAsync before rendering pages.");
        if (_view.LayoutVersion != _paginatedVersion)
            throw new InvalidOperationException("The document changed after pagination; call PaginateAsync again.");
        if (pageIndex < 0 || pageIndex >= PageCount)
            throw new ArgumentOutOfRangeException(nameof(pageIndex));

        var pageSize = _view.GetPageSize(pageIndex);
        var margin = _view.GetPageMargins(pageIndex);
        var args = new PageRenderEventArgs(context, pageIndex, pageSize, margin);
        // Both events share one args object and run inside the page clip. Handlers can paint
        // beneath the content before it is drawn and over it afterwards, but not outside the page
        // rectangle.
        using (context.PushClip(new Rect(pageSize)))
        {
            RenderingPage?.Invoke(this, args);
            _view.RenderPage(context, pageIndex);
            RenderedPage?.Invoke(this, args);
        }
    }

    /// <summary>Renders one page into an owned bitmap at the specified resolution.</summary>
    public Task<Bitmap> RenderPageToBitmap(int pageIndex, double dpi = 300)
    {
        ThrowIfDisposed();
        if (dpi <= 0)
            throw new ArgumentOutOfRangeException(nameof(dpi));

        // RenderPage does the index checks; if it throws, the catch below disposes the bitmap. The
        // pixel size is the page size times dpi/96, rounded up, with a minimum of 1: an A4 width
        // of about 793.7 at 300 dpi gives ceil(2480.3) = 2481.
        var size = _view.GetPageSize(pageIndex);
        var bitmap = new RenderTargetBitmap(
            new PixelSize(Math.Max(1, (int)Math.Ceiling(size.Width * dpi / 96)),
                          Math.Max(1, (int)Math.Ceiling(size.Height * dpi / 96))),
            new Vector(dpi, dpi));
        try
        {
            using (var context = bitmap.CreateDrawingContext())
            {
                // The background is filled before anything else, so it lies under whatever the
                // RenderingPage handlers draw.
                var background = _view.PageBackground;
                if (background is not null)
                    context.FillRectangle(background, new Rect(size));
                RenderPage(context, pageIndex);
            }
            // The work is synchronous, so the returned task is already complete; the caller owns
            // the bitmap.
            return Task.FromResult<Bitmap>(bitmap);
        }
        catch
        {
            bitmap.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        if (_ownsView)
            _view.ClearValue(TextViewBase.DocumentProperty);
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(DocumentPrintJob));
    }
}

internal class PageRenderEventArgs : EventArgs
{
    internal PageRenderEventArgs(DrawingContext context, int pageIndex, Size pageSize, Thickness pageMargin)
    {
        Context = context;
        PageIndex = pageIndex;
        PageSize = pageSize;
        PageMargin = pageMargin;
    }

    public DrawingContext Context { get; }

    public int PageIndex { get; }

    public Size PageSize { get; }

    public Thickness PageMargin { get; }
}
