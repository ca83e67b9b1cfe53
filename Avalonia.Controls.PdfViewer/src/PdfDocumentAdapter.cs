using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// <see cref="IPdfDocument"/> backed by a PDFium document. Owns the native document, the memory or
/// file it reads from, its form-fill environment and the pages it hands out.
/// </summary>
internal sealed class PdfDocumentAdapter : IPdfDocument
{
    private readonly PdfDocumentHandle _handle;
    private readonly string? _path;
    private readonly byte[]? _data;
    private GCHandle _pin;
    private nint _nativeCopy;
    private readonly List<PdfiumPage> _openPages = new();
    private bool _disposed;

    /// <summary>
    /// A document read from a file has a path and no data; one read from memory has the bytes, kept
    /// pinned (or copied to native memory) for as long as the document is open.
    /// </summary>
    public PdfDocumentAdapter(PdfDocumentHandle handle, string? path, byte[]? data, GCHandle pin, nint nativeCopy)
    {
        _handle = handle;
        _path = path;
        _data = data;
        _pin = pin;
        _nativeCopy = nativeCopy;
    }

    internal nint DocumentHandle => _handle.DangerousGetHandle();

    /// <summary>The form-fill environment, null when PDFium could not create one.</summary>
    internal AnnotationStore? FormHandler { get; private set; }

    /// <summary>Fonts embedded for annotation text, freed with the document.</summary>
    internal FontSubsetFactory FontCache { get; } = new();

    internal PdfShapeSubtypeMode ShapeSubtypeMode { get; set; }

    /// <summary>The user bookmarks written to the document's XMP metadata when it is saved.</summary>
    internal IReadOnlyList<PdfUserBookmark> UserBookmarks { get; set; } = [];

    internal bool IsOpen => !_disposed && !_handle.IsClosed;

    /// <summary>Zero-based index of the page the viewer shows, for the form-fill environment.</summary>
    internal int CurrentPage { get; private set; }

    public int PageCount { get; private set; }

    public PdfMetadata Metadata { get; private set; } = new();

    public bool IsPasswordProtected { get; private set; }

    public uint Permissions { get; private set; }

    public string Version { get; private set; } = string.Empty;

    /// <summary>
    /// Reads what the document says about itself and sets up its form-fill environment. Runs once,
    /// inside the native gate, right after loading.
    /// </summary>
    internal void Initialize()
    {
        var doc = DocumentHandle;
        PageCount = _handle.PageCount;
        Permissions = (uint)(_handle.Permissions ?? -1);
        IsPasswordProtected = NativeApi.FPDF_GetSecurityHandlerRevision(doc) != -1;
        Version = NativeApi.FPDF_GetFileVersion(doc, out var version) ? $"{version / 10}.{version % 10}" : string.Empty;
        Metadata = new PdfMetadata
        {
            Title = MetaText("Title"),
            Author = MetaText("Author"),
            Subject = MetaText("Subject"),
            Keywords = MetaText("Keywords"),
            Creator = MetaText("Creator"),
            Producer = MetaText("Producer"),
        };
        FormHandler = AnnotationStore.Create(_handle);
        UserBookmarks = XmpBookmarks.ReadBookmarks(ReadSourceBytes())
            .Where(b => b.PageIndex >= 0 && b.PageIndex < PageCount)
            .Select(b => new PdfUserBookmark(b.PageIndex, b.GuidUpper))
            .ToArray();
    }

    private string? MetaText(string tag)
    {
        var text = NativeApi.ReadString((buffer, length) => NativeApi.FPDF_GetMetaText(DocumentHandle, tag, buffer, length));
        return text.Length == 0 ? null : text;
    }

    private ReadOnlyMemory<byte> ReadSourceBytes()
    {
        if (_data != null)
            return _data;
        return _path != null && File.Exists(_path) ? File.ReadAllBytes(_path) : ReadOnlyMemory<byte>.Empty;
    }

    /// <summary>Runs the document's open actions once the viewer shows it.</summary>
    internal void RunOpenActions()
    {
        if (FormHandler is { } form)
            PdfiumAdapter.RunGatedUnlessNested(() => { form.DoDocumentOpenAction(); return 0; });
    }

    internal void SetCurrentPage(int pageIndex) => CurrentPage = pageIndex;

    /// <summary>
    /// The file behind the document is about to be replaced: its bytes are read into memory first,
    /// so the document keeps reading what it was opened from.
    /// </summary>
    internal void NotifyStreamRewritten() => _handle.Owner?.LoadIntoMemory();

    // ---- Pages -------------------------------------------------------------

    public IPdfPage GetPage(int index) => PdfiumAdapter.RunGatedUnlessNested(() => GetPageAt(index));

    internal async Task<IPdfPage> GetPageAsync(int index, CancellationToken cancellationToken = default)
    {
        await PdfiumAdapter.NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            return GetPageAt(index);
        }
        finally
        {
            PdfiumAdapter.NativeGate.Release();
        }
    }

    /// <summary>
    /// Loads a page; the caller holds the native gate. The text page is loaded lazily by the page
    /// itself, so loadText only documents what the caller needs.
    /// </summary>
    internal IPdfPage GetPageAt(int index, bool loadText = true)
    {
        ThrowIfDisposed();
        if (index < 0 || index >= PageCount)
            throw new ArgumentOutOfRangeException(nameof(index));

        var raw = NativeApi.LoadPage(DocumentHandle, index);
        if (raw == IntPtr.Zero)
            PdfErrorMapper.ThrowLastError();

        var form = FormHandler;
        var page = new PdfiumPage(this, new PdfPageHandle(raw, _handle, form?.Buffer), index);
        form?.OnPageLoaded(raw);
        lock (_openPages)
            _openPages.Add(page);
        return page;
    }

    internal void ReleasePage(PdfiumPage page, nint pageHandle)
    {
        lock (_openPages)
            _openPages.Remove(page);
    }

    public (double Width, double Height) GetPageSize(int index)
    {
        return PdfiumAdapter.RunGatedUnlessNested(() =>
            NativeApi.FPDF_GetPageSizeByIndexF(DocumentHandle, index, out var size) ? ((double)size.Width, (double)size.Height) : (0d, 0d));
    }

    internal string? GetPageLabel(int index)
    {
        if (index < 0 || index >= PageCount)
            return null;
        var label = PdfiumAdapter.RunGatedUnlessNested(() =>
            NativeApi.ReadString((buffer, length) => NativeApi.FPDF_GetPageLabel(DocumentHandle, index, buffer, length)));
        return label.Length == 0 ? null : label;
    }

    /// <summary>The page and position a destination points at, or null when it names no page.</summary>
    internal static PdfLinkDestination.PageDestination? CreatePageDestination(nint document, nint dest)
    {
        var pageIndex = NativeApi.FPDFDest_GetDestPageIndex(document, dest);
        if (pageIndex < 0)
            return null;
        if (!NativeApi.FPDFDest_GetLocationInPage(dest, out var hasX, out var hasY, out var hasZoom, out var x, out var y, out var zoom))
            return new PdfLinkDestination.PageDestination(pageIndex);
        return new PdfLinkDestination.PageDestination(pageIndex, hasX ? x : null, hasY ? y : null, hasZoom ? zoom : null);
    }

    // ---- Outline and bookmarks -----------------------------------------------

    public IReadOnlyList<PdfBookmark> GetOutline()
    {
        return PdfiumAdapter.RunGatedUnlessNested(() => ReadOutline(IntPtr.Zero, 0));
    }

    private IReadOnlyList<PdfBookmark> ReadOutline(nint parent, int depth)
    {
        var list = new List<PdfBookmark>();
        // A depth limit guards against outlines that loop back on themselves.
        if (depth > 64)
            return list;
        var doc = DocumentHandle;
        for (var item = NativeApi.FPDFBookmark_GetFirstChild(doc, parent); item != IntPtr.Zero; item = NativeApi.FPDFBookmark_GetNextSibling(doc, item))
        {
            var title = NativeApi.ReadString((buffer, length) => NativeApi.FPDFBookmark_GetTitle(item, buffer, length));
            var dest = NativeApi.FPDFBookmark_GetDest(doc, item);
            if (dest == IntPtr.Zero && NativeApi.FPDFBookmark_GetAction(item) is var action && action != IntPtr.Zero)
                dest = NativeApi.FPDFAction_GetDest(doc, action);
            var destination = dest != IntPtr.Zero ? CreatePageDestination(doc, dest) : null;
            list.Add(new PdfBookmark(title, destination?.PageIndex, ReadOutline(item, depth + 1)) { Destination = destination });
            if (list.Count > 10000)
                break;
        }
        return list;
    }

    public IReadOnlyList<PdfUserBookmark> GetUserBookmarks() => UserBookmarks;

    // ---- Saving ----------------------------------------------------------------

    /// <summary>
    /// Writes the whole document: PDFium's copy, with shapes kept as stamps rewritten to their
    /// standard subtypes and the user bookmarks in the XMP metadata. The caller holds the gate.
    /// </summary>
    internal void SaveToStream(Stream stream)
    {
        ThrowIfDisposed();
        using var saved = new MemoryStream();
        if (!PdfiumSaver.Save(DocumentHandle, saved, 0u))
            throw new IOException("PDFium could not save the document.");

        using var converted = new MemoryStream();
        AnnotationConverter.ConvertAnnotations(saved.GetBuffer().AsMemory(0, (int)saved.Length), converted,
            ShapeSubtypeMode != PdfShapeSubtypeMode.Auto);
        XmpBookmarks.WriteBookmarks(converted.GetBuffer().AsMemory(0, (int)converted.Length),
            UserBookmarks.Select(b => (b.PageIndex, b.Uuid.ToUpperInvariant())).ToArray(), stream);
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(PdfDocumentAdapter));
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;

        PdfiumPage[] pages;
        lock (_openPages)
            pages = _openPages.ToArray();
        foreach (var page in pages)
            page.Dispose();

        // The form environment is closed before the document, which it refers to.
        FormHandler?.Dispose();
        FontCache.ReleaseAllFonts();
        _handle.Dispose();

        if (_pin.IsAllocated)
            _pin.Free();
        NativeMemory.Free(_nativeCopy);
        _nativeCopy = IntPtr.Zero;
    }
}
