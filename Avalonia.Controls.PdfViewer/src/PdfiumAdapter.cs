/*
 * Provides PDFium-backed loading, rendering, text extraction, search, annotation editing,
 * redaction and saving as async methods over pages and documents that this adapter produced. Most
 * operations follow the same pattern. Each checks for disposal, checks that the page or document
 * is a PdfiumPage or PdfDocumentAdapter, awaits the static NativeGate, runs the native work with
 * Task.Run, and releases the gate in finally. Because the gate is static, native calls from every
 * adapter instance and every caller of the RunGated helpers are serialized. Loading from a path, a
 * stream or memory ends in a PdfDocumentAdapter wrapping a native handle plus whatever keeps the
 * source bytes reachable: a file accessor, a pinned array or a native copy. Redaction works on a
 * reloaded copy of the saved document and returns the original and redacted bytes, leaving the
 * open document unchanged.
 */
using System.Runtime.InteropServices;
using System.Text;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// Full PDF adapter backed by the PDFium native library via P/Invoke.
/// Supports document loading, page rendering, text extraction, search, annotations and redaction.
/// </summary>
internal sealed class PdfiumAdapter : IPdfAdapter, IDisposable, IPdfAdapterWithBitmapRendering, IPdfAdapterWithTextExtraction
{
    /// <summary>
    /// Static, so one gate is shared by all adapter instances and by code that calls RunGated,
    /// RunGatedUnlessNested or RunGatedAction. Each acquire, synchronous or awaited, is paired with
    /// a Release in a finally block so that an exception cannot leave the gate held.
    /// </summary>
    internal static readonly AsyncLock NativeGate = new();

    /// <summary>
    /// Annotation subtypes kept in the list handed to the renderer and returned to callers, whether
    /// or not they carry a URI. Annotations outside this set are kept only when GetAnnotationUri
    /// returns non-null for them.
    /// </summary>
    private static readonly HashSet<OperationCode> s_hiddenSubtypes =
    [
        OperationCode.Code4,
        OperationCode.Code5,
        OperationCode.Code6,
        OperationCode.Code7,
        OperationCode.Code15,
        OperationCode.Code3,
        OperationCode.Code1,
    ];

    /// <summary>
    /// Synchronous counterpart of the WaitAsync/Release pattern used by the async methods below. It
    /// blocks the calling thread until the gate is free, runs func, and returns its result.
    /// </summary>
    internal static T RunGated<T>(Func<T> func)
    {
        // Acquire happens before the try so that Release in finally runs only once the gate is
        // actually held.
        NativeGate.Acquire();
        try
        {
            return func();
        }
        finally
        {
            NativeGate.Release();
        }
    }

    /// <summary>
    /// Runs <paramref name="func"/> under the native gate. If the gate is already held,
    /// <paramref name="func"/> is run directly without acquiring it again.
    /// </summary>
    internal static T RunGatedUnlessNested<T>(Func<T> func)
    {
        // The check reads only the gate's state. If the gate is already held, func runs without
        // waiting on it.
        if (!NativeGate.IsHeld)
            return RunGated(func);

        return func();
    }

    /// <summary>
    /// Same as RunGated for work with no result.
    /// </summary>
    internal static void RunGatedAction(Action action)
    {
        NativeGate.Acquire();
        try
        {
            action();
        }
        finally
        {
            NativeGate.Release();
        }
    }
    /// <summary>
    /// Set only after PdfiumLoader.Initialize succeeds. Dispose reads it so that Release is called
    /// only when an Initialize call was successful.
    /// </summary>
    private bool _pdfiumInitialized;
    private bool _disposed;

    /// <summary>
    /// The constructor never throws on a native load failure. The exception is passed to the Error
    /// event, and IsInitialized stays false.
    /// </summary>
    public PdfiumAdapter()
    {
        try
        {
            PdfiumLoader.Initialize();
            _pdfiumInitialized = true;
        }
        catch (Exception ex)
        {
            RaiseError("Failed to initialize PDFium: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public bool IsInitialized => _pdfiumInitialized;

    /// <inheritdoc />
    public event EventHandler<PdfErrorEventArgs>? Error;

    // ---- Document loading -----------------------------------------------

    /// <inheritdoc />
    public async Task<IPdfDocument> LoadDocumentAsync(
        string path,
        string? password = null,
        CancellationToken cancellationToken = default)
    {
        // Every public operation starts with this check, so any call after Dispose throws
        // ObjectDisposedException.
        ThrowIfDisposed();
        // Waits for the loader's completion task before any native call is made.
        await PdfiumLoader.GetCompletedTask().ConfigureAwait(false);

        if (OperatingSystem.IsBrowser())
        {
            // On the browser, read the file through a stream and use the stream overload.
            using var fileStream = File.OpenRead(path);
            // Returns before the gate is acquired below, because the stream overload ends in the
            // memory overload, which acquires the gate itself.
            return await LoadDocumentAsync(fileStream, password, cancellationToken).ConfigureAwait(false);
        }

        // The gate stays held across the whole Task.Run and the adapter's Initialize call, so no
        // other native work interleaves with the load.
        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var (docHandle, error, accessor) = await Task.Run(() =>
            {
                // Checked again inside the pooled work, because time can pass between the gate
                // being granted and this delegate running.
                cancellationToken.ThrowIfCancellationRequested();
                PdfFileAccessor fileAccessor;
                try
                {
                    fileAccessor = new PdfFileAccessor(path);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // A file that cannot be opened or read is reported as CommandId.Read. Below,
                    // this becomes the exception built by PdfErrorMapper, instead of the raw IO
                    // exception.
                    return (IntPtr.Zero, CommandId.Read, (PdfFileAccessor?)null);
                }
                var h = NativeApi.LoadCustomDocument(ref fileAccessor.Document, password);
                if (h == IntPtr.Zero)
                {
                    // The native error is read right after the failed load, before the accessor is
                    // disposed.
                    var loadError = PdfErrorMapper.GetLastError();
                    fileAccessor.Dispose();
                    return (h, loadError, (PdfFileAccessor?)null);
                }
                // On success the accessor is not disposed. It is returned so that
                // PdfDocumentHandle can hold it together with the native handle.
                return (h, CommandId.Unset, (PdfFileAccessor?)fileAccessor);
            }, cancellationToken).ConfigureAwait(false);

            if (docHandle == IntPtr.Zero)
                throw PdfErrorMapper.CreateException(error);

            // A path-loaded document has a file accessor and a path, but no managed byte array, GC
            // handle or native data pointer.
            var adapter = new PdfDocumentAdapter(new PdfDocumentHandle(docHandle, accessor), path, null, default(GCHandle), 0);
            adapter.Initialize();
            // If cancellation arrives after the load, the finished adapter is disposed first, so
            // the native document it wraps is not left open, and then cancellation is thrown.
            if (cancellationToken.IsCancellationRequested)
            {
                adapter.Dispose();
                cancellationToken.ThrowIfCancellationRequested();
            }
            return adapter;
        }
        finally
        {
            NativeGate.Release();
        }
    }

    /// <inheritdoc />
    public async Task<IPdfDocument> LoadDocumentAsync(
        Stream stream,
        string? password = null,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        ArgumentNullException.ThrowIfNull(stream);

        // The whole stream is read into memory before any native call. The memory overload below
        // does all of the loading.
        var data = await ReadStreamBytesAsync(stream, cancellationToken).ConfigureAwait(false);

        return await LoadDocumentAsync((ReadOnlyMemory<byte>)data, password, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the remaining bytes of the stream to its end, handling short reads.
    /// </summary>
    internal static async Task<byte[]> ReadStreamBytesAsync(Stream stream, CancellationToken cancellationToken)
    {
        // A seekable stream whose position is already at its end is rewound and read in full. For
        // example, a 100-byte stream at position 100 is read from position 0. A zero-length stream
        // at position 0 is not rewound and yields an empty array.
        if (stream.CanSeek && stream.Position >= stream.Length && stream.Position > 0)
            stream.Position = 0;

        int remainingLength;
        // The fast path applies only when the remaining length is known and fits in an int, so the
        // buffer can be allocated once. Non-seekable or very large streams go through the
        // MemoryStream copy below.
        if (stream.CanSeek && stream.Length - stream.Position <= int.MaxValue)
        {
            remainingLength = (int)(stream.Length - stream.Position);
            var data = new byte[remainingLength];
            int totalRead = 0;
            while (totalRead < remainingLength)
            {
                int n = await stream.ReadAsync(data.AsMemory(totalRead), cancellationToken).ConfigureAwait(false);
                // A zero read means the stream ended early. The loop stops instead of spinning.
                if (n <= 0)
                    break;
                totalRead += n;
            }
            // If the stream delivers fewer bytes than Length promised, only the bytes actually
            // read are returned. For example, with 100 expected and 60 read, data[..60] is copied
            // out.
            return totalRead == remainingLength ? data : data[..totalRead];
        }

        using var ms = new MemoryStream();
        await stream.CopyToAsync(ms, cancellationToken).ConfigureAwait(false);
        return ms.ToArray();
    }

    /// <inheritdoc />
    public async Task<IPdfDocument> LoadDocumentAsync(
        ReadOnlyMemory<byte> data,
        string? password = null,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        // Like the path overload, this waits for the loader and then holds the gate for the entire
        // load and Initialize.
        await PdfiumLoader.GetCompletedTask().ConfigureAwait(false);

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var (docHandle, error, pinned, gcHandle, pinnedData) = await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The caller's array is reused only when the memory covers it exactly. The native
                // call receives the array's start address and managed.Length. For example, memory
                // spanning 5 bytes at offset 2 of a 10-byte array does not match, so the 5 bytes
                // are copied into a new array.
                byte[] managed = MemoryMarshal.TryGetArray(data, out ArraySegment<byte> segment)
                    && segment.Offset == 0 && segment.Count == segment.Array!.Length
                    ? segment.Array
                    : data.ToArray();

                GCHandle gcHandle = default;
                nint pinnedData = IntPtr.Zero;
                // Exactly one of the two buffers is set up here: a native copy on the browser, a
                // pinned GCHandle elsewhere. dataPtr takes whichever one exists.
                if (OperatingSystem.IsBrowser())
                {
                    // Browser: copy into native memory instead of pinning the managed array.
                    pinnedData = NativeMemory.AllocCopy(managed);
                }
                else
                {
                    gcHandle = GCHandle.Alloc(managed, GCHandleType.Pinned);
                }
                nint dataPtr = pinnedData != IntPtr.Zero
                    ? pinnedData
                    : gcHandle.AddrOfPinnedObject();
                // The array stays pinned, or the native copy stays allocated, after this call. On
                // success both go to PdfDocumentAdapter together with the handle.
                var h = NativeApi.LoadMemDocument(dataPtr, (nuint)managed.Length, password);
                if (h == IntPtr.Zero)
                {
                    // The last error is captured before the buffers are released. Both releases
                    // run so that a failed load keeps nothing pinned or allocated.
                    var loadError = PdfErrorMapper.GetLastError();
                    if (gcHandle.IsAllocated) gcHandle.Free();
                    NativeMemory.Free(pinnedData);
                    // On failure an empty GCHandle and a zero pointer are returned, so no released
                    // buffer reaches the adapter constructor.
                    return (h, loadError, managed, default(GCHandle), IntPtr.Zero);
                }
                return (h, CommandId.Unset, managed, gcHandle, pinnedData);
            }, cancellationToken).ConfigureAwait(false);

            if (docHandle == IntPtr.Zero)
                throw PdfErrorMapper.CreateException(error);

            // A memory-loaded document has no file accessor and no path. The adapter receives the
            // managed array, the GC handle and the native data pointer.
            var adapter = new PdfDocumentAdapter(new PdfDocumentHandle(docHandle, null), null, pinned, gcHandle, pinnedData);
            adapter.Initialize();
            if (cancellationToken.IsCancellationRequested)
            {
                adapter.Dispose();
                cancellationToken.ThrowIfCancellationRequested();
            }
            return adapter;
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Bitmap rendering ------------------------------------------------

    /// <inheritdoc />
    public async Task<Avalonia.Media.Imaging.Bitmap> RenderPageAsync(
        IPdfPage page,
        double scale,
        double dpiScale = 1.0,
        CancellationToken cancellationToken = default)
    {
        // Renders through the same path as RenderPageWithObjectsAsync and discards the annotation
        // list.
        var (bmp, _) = await RenderPageWithObjectsAsync(page, scale, dpiScale, cancellationToken)
            .ConfigureAwait(false);
        return bmp;
    }

    internal async Task<(Avalonia.Media.Imaging.Bitmap Bitmap, IReadOnlyList<AnnotationInfo> Annotations)>
        RenderPageWithObjectsAsync(
            IPdfPage page,
            double scale,
            double dpiScale = 1.0,
            CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        // Only pages produced by this PDFium adapter are accepted. Pages from any other
        // implementation are rejected with ArgumentException before the gate is touched.
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // All annotations on the page are loaded first. The loop then keeps only those
                // whose subtype is in s_hiddenSubtypes or that have a URI at their index.
                var allAnnotations = pdfiumPage.LoadAnnotations();
                var clickableAnnotations = new List<AnnotationInfo>();
                foreach (var r in allAnnotations)
                {
                    if (s_hiddenSubtypes.Contains(r.AnnotationType) || pdfiumPage.GetAnnotationUri(r.AnnotationIndex) != null)
                        clickableAnnotations.Add(r);
                }
                // The filtered list is passed to RenderPageScaled and returned unchanged, so the
                // renderer and the caller see the same set of annotations.
                var bitmap = pdfiumPage.RenderPageScaled(scale, dpiScale, clickableAnnotations);
                return (bitmap, (IReadOnlyList<AnnotationInfo>)clickableAnnotations);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    /// <inheritdoc />
    public async Task<Avalonia.Media.Imaging.Bitmap> RenderPageRegionAsync(
        IPdfPage page,
        double scale,
        Avalonia.Rect region,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Renders only the given region at the given scale. Unlike
                // RenderPageWithObjectsAsync, no annotations are loaded or filtered.
                return pdfiumPage.RenderRegion(scale, region);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Text extraction -------------------------------------------------

    /// <inheritdoc />
    public async Task<string?> ExtractTextAsync(
        IPdfPage page,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Reads text from a page object the caller already holds. The page is not disposed
                // here.
                return pdfiumPage.GetText();
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    /// <summary>
    /// Opens the page by index just for this call, with loadText false, and disposes it through
    /// using once GetText returns.
    /// </summary>
    public async Task<string?> ExtractPageTextAsync(
        IPdfDocument document,
        int pageIndex,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (document is not PdfDocumentAdapter pdfiumDocument)
            throw new ArgumentException("Document must be from a PDFium adapter.", nameof(document));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                using var pdfiumPage = (PdfiumPage)pdfiumDocument.GetPageAt(pageIndex, loadText: false);
                return pdfiumPage.GetText();
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Text search -----------------------------------------------------

    /// <inheritdoc />
    public Task<IReadOnlyList<PdfSearchResult>> SearchAsync(
        IPdfDocument document,
        string query,
        SearchOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        // Same search without progress reporting.
        return SearchInternalAsync(document, query, options, null, cancellationToken);
    }

    /// <summary>
    /// Searches pages in order from StartPage, stopping at the last page or once MaxResults hits
    /// have been gathered. The gate is taken once per page, not for the whole search, so other
    /// gated operations can run between pages.
    /// </summary>
    public async Task<IReadOnlyList<PdfSearchResult>> SearchInternalAsync(
        IPdfDocument document,
        string query,
        SearchOptions? options,
        IProgress<IReadOnlyList<PdfSearchResult>>? progress,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (document is not PdfDocumentAdapter pdfiumDocument)
            throw new ArgumentException("Document must be from a PDFium adapter.", nameof(document));

        // A null or empty query returns an empty list without allocating the query buffer or
        // touching the gate.
        if (string.IsNullOrEmpty(query))
            return [];

        options ??= new SearchOptions();

        // Set up search flags
        var flags = AccessFlags.None;
        // MatchCase adds AccessFlags.Read and MatchWholeWord adds AccessFlags.Write. The combined
        // value goes unchanged to each page's SearchText call.
        if (options.MatchCase) flags |= AccessFlags.Read;
        if (options.MatchWholeWord) flags |= AccessFlags.Write;

        // A negative StartPage is clamped to 0. A MaxResults of zero or below means no limit.
        int startPage = Math.Max(0, options.StartPage);
        int maxResults = options.MaxResults > 0 ? options.MaxResults : int.MaxValue;

        var results = new List<PdfSearchResult>();
        // The query is encoded as UTF-16 with a trailing null character, copied to native memory
        // once, reused for every page, and freed in the outer finally.
        var queryBytes = Encoding.Unicode.GetBytes(query + '\0');
        var queryPtr = NativeMemory.AllocCopy(queryBytes);
        try
        {
            int pageCount = pdfiumDocument.PageCount;
            for (int i = startPage; i < pageCount && results.Count < maxResults; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Caps each page's results at the number still needed. For example, with
                // MaxResults 10 and 7 hits so far, the next page may return at most 3.
                int remaining = maxResults - results.Count;
                // A copy of i is captured by the lambda, so the delegate reads this iteration's
                // index.
                int pageIndex = i;

                IReadOnlyList<PdfSearchResult> pageResults;
                await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    pageResults = await Task.Run(() =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Each page is opened without text loading and disposed at the end of the
                        // delegate, so at most one searched page is open at a time.
                        using var page = (PdfiumPage)pdfiumDocument.GetPageAt(pageIndex, loadText: false);
                        return page.SearchText(queryPtr, flags, remaining);
                    }, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    NativeGate.Release();
                }

                if (pageResults.Count > 0)
                {
                    results.AddRange(pageResults);
                    // Progress receives a fresh array of all hits so far, not the live list. It is
                    // reported only when a page added at least one hit.
                    progress?.Report(results.ToArray());
                }
            }
        }
        finally
        {
            NativeMemory.Free(queryPtr);
        }

        return results;
    }

    // ---- Page objects ---------------------------------------------------

    public async Task<IReadOnlyList<AnnotationInfo>> GetPageObjectsAsync(
        IPdfPage page,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Returns every annotation on the page, without the subtype and URI filtering
                // applied during rendering.
                return pdfiumPage.LoadAnnotations();
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Annotation methods -----------------------------------

    public async Task<int> AddMarkupAnnotationAsync(
        IPdfPage page,
        OperationCode subtype,
        IReadOnlyList<FloatQuad> quadPoints,
        PdfAnnotationColor color,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Returns the int produced by AddMarkupAnnotation for the given subtype, quads and
                // color.
                return pdfiumPage.AddMarkupAnnotation(subtype, quadPoints, color);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddInkAnnotationAsync(
        IPdfPage page,
        IReadOnlyList<IReadOnlyList<FloatExtent>> strokes,
        PdfAnnotationColor color,
        float borderWidth,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Ink strokes are added with fixed values for the last three arguments: false, 0d
                // and null.
                return pdfiumPage.AddInkAnnotation(strokes, color, borderWidth, false, 0d, null);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddNoteAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        string? contents,
        PdfAnnotationColor? color = null,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Adds the note through AddTextAnnotation. The color may be null.
                return pdfiumPage.AddTextAnnotation(rect, contents, color);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task SetNoteContentsAsync(
        IPdfPage page,
        int annotIndex,
        string? contents,
        PdfAnnotationColor? color,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Updates the contents, and the color if given, of the annotation at annotIndex on
                // this page.
                pdfiumPage.SetAnnotationContents(annotIndex, contents, color);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task RemoveAnnotationAsync(
        IPdfPage page,
        int annotIndex,
        FloatRect rect,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Delegates to PdfAnnotationHelper.SetAnnotationRect with the given index and
                // rectangle, under the gate.
                PdfAnnotationHelper.SetAnnotationRect(pdfiumPage, annotIndex, rect);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddArrowAnnotationAsync(
        IPdfPage page,
        FloatExtent start,
        FloatExtent end,
        PdfAnnotationColor? strokeColor,
        float borderWidth,
        bool hasArrowHead,
        CancellationToken cancellationToken = default,
        FloatExtent? controlPoint = null)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Passes the optional control point, the arrow-head flag and a fixed 0d as the
                // last argument to AddLineAnnotation.
                return pdfiumPage.AddLineAnnotation(start, end, strokeColor, borderWidth, hasArrowHead, controlPoint, 0d);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddLinkAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        string uri,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Delegates to AddStickyNoteAnnotation with the rectangle and the URI string.
                return pdfiumPage.AddStickyNoteAnnotation(rect, uri);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddRectangleAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float borderWidth,
        CancellationToken cancellationToken = default,
        double cornerRadius = 0)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The corner radius defaults to 0. The final argument passed to
                // AddRectangleAnnotation is fixed at 0d.
                return pdfiumPage.AddRectangleAnnotation(rect, strokeColor, fillColor, borderWidth, cornerRadius, 0d);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddEllipseAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float borderWidth,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Same as the rectangle case, but with no corner radius.
                return pdfiumPage.AddEllipseAnnotation(rect, strokeColor, fillColor, borderWidth, 0d);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddPolygonAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float borderWidth,
        int sides,
        double cornerRadius,
        bool isStar = false,
        int spikes = 5,
        double innerRatio = 0.5,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The sides, cornerRadius, isStar, spikes and innerRatio settings are forwarded
                // unchanged to AddPathAnnotation, with a fixed 0d as the last argument.
                return pdfiumPage.AddPathAnnotation(rect, strokeColor, fillColor, borderWidth, sides, cornerRadius, isStar, spikes, innerRatio, 0d);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddTextBoxAnnotationAsync(
        IPdfPage page,
        FloatRect rect,
        string contents,
        string? font,
        float fontSize,
        Avalonia.Controls.FontAttributes fontAttributes,
        PdfAnnotationColor? textColor,
        PdfAnnotationColor? strokeColor = null,
        PdfAnnotationColor? fillColor = null,
        float borderWidth = 0,
        Avalonia.Controls.TextAnnotationAlignment alignment = Avalonia.Controls.TextAnnotationAlignment.Left,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // All font and styling arguments are forwarded unchanged. strokeColor, fillColor
                // and borderWidth default to none.
                return pdfiumPage.AddFreeTextAnnotation(rect, contents, font, fontSize, fontAttributes,
                    textColor, strokeColor, fillColor, borderWidth, alignment);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddHighlightByCharsAsync(
        IPdfPage page,
        int startCharIndex,
        int charCount,
        PdfAnnotationColor color,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Character indices are turned into quads on this page. If none are produced, -1
                // is returned and no annotation is created.
                var quads = pdfiumPage.GetQuads(startCharIndex, charCount);
                if (quads.Count == 0)
                    return -1;
                // Always uses subtype OperationCode.Code9. AddMarkupByCharsAsync is the same flow
                // with a caller-chosen subtype.
                return pdfiumPage.AddMarkupAnnotation(OperationCode.Code9, quads, color);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<int> AddMarkupByCharsAsync(
        IPdfPage page,
        OperationCode subtype,
        int startCharIndex,
        int charCount,
        PdfAnnotationColor color,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var quads = pdfiumPage.GetQuads(startCharIndex, charCount);
                if (quads.Count == 0)
                    return -1;
                // Same -1 result as the highlight case when the character range yields no quads.
                return pdfiumPage.AddMarkupAnnotation(subtype, quads, color);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Redaction -------------------------------------------------------

    public async Task<RedactionResult?> RedactAsync(
        IPdfDocument document,
        IPdfPage page,
        int startCharIndex,
        int charCount,
        PdfAnnotationColor color,
        CancellationToken cancellationToken = default,
        bool removeHiddenInformation = true)
    {
        ThrowIfDisposed();
        if (page is not PdfiumPage pdfiumPage)
            throw new ArgumentException("Page must be from a PDFium document.", nameof(page));

        // Unlike most operations, the quad lookup and the whole redaction run on the calling
        // thread while the gate is held, without Task.Run.
        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var quads = pdfiumPage.GetQuads(startCharIndex, charCount);
            // An empty character range returns null before any save or reload happens.
            if (quads.Count == 0)
                return null;
            // The document type is checked inside ApplyRedaction. A mismatch throws while the gate
            // is held, and the finally block below still releases it.
            return ApplyRedaction(document, page.Index, quads, color, cancellationToken, removeHiddenInformation);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    public async Task<RedactionResult?> RedactQuadsAsync(
        IPdfDocument document,
        IPdfPage page,
        IReadOnlyList<FloatQuad> quadPoints,
        PdfAnnotationColor color,
        CancellationToken cancellationToken = default,
        bool removeHiddenInformation = true)
    {
        ThrowIfDisposed();
        // An empty quad list returns null before the gate is acquired. Only page.Index is used
        // from the page, so its concrete type is not checked here.
        if (quadPoints.Count == 0)
            return null;

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return ApplyRedaction(document, page.Index, quadPoints, color, cancellationToken, removeHiddenInformation);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    /// <summary>
    /// Builds the redaction on a separate native copy of the document. The caller's open document
    /// is saved to bytes, reloaded, edited on one page, saved again and compacted. The caller must
    /// already hold NativeGate. Returns null if reloading, loading the page or saving the copy
    /// fails.
    /// </summary>
    private RedactionResult? ApplyRedaction(
        IPdfDocument document,
        int pageIndex,
        IReadOnlyList<FloatQuad> quadPoints,
        PdfAnnotationColor color,
        CancellationToken cancellationToken,
        bool removeHiddenInformation)
    {
        if (document is not PdfDocumentAdapter pdfiumDoc)
            throw new ArgumentException("Document must be from a PDFium adapter.", nameof(document));

        cancellationToken.ThrowIfCancellationRequested();

        // Each quad becomes its axis-aligned bounding rectangle, with Top taken as the smallest Y
        // and Bottom as the largest. For example, corners (1,2), (5,2), (1,8), (5,8) give Left 1,
        // Top 2, Right 5, Bottom 8.
        var redactRects = new List<FloatRect>(quadPoints.Count);
        foreach (var q in quadPoints)
        {
            var minX = Math.Min(Math.Min(q.X1, q.X2), Math.Min(q.X3, q.X4));
            var maxX = Math.Max(Math.Max(q.X1, q.X2), Math.Max(q.X3, q.X4));
            var minY = Math.Min(Math.Min(q.Y1, q.Y2), Math.Min(q.Y3, q.Y4));
            var maxY = Math.Max(Math.Max(q.Y1, q.Y2), Math.Max(q.Y3, q.Y4));
            redactRects.Add(new FloatRect { Left = minX, Top = minY, Right = maxX, Bottom = maxY });
        }

        // Write the original doc to a MemoryStream
        var sourceMs = new MemoryStream();
        try
        {
            pdfiumDoc.SaveToStream(sourceMs);
            // sourceBytes is both the input to the reload and the original returned in
            // RedactionResult.
            var sourceBytes = sourceMs.ToArray();

            // Cancellation is checked only here and on entry. Once the copy is loaded, the
            // redaction runs to completion.
            cancellationToken.ThrowIfCancellationRequested();

            // The bytes stay pinned until after CloseDocument runs in the inner finally, because
            // the native copy reads from this buffer while it is open.
            var pinned = GCHandle.Alloc(sourceBytes, GCHandleType.Pinned);
            try
            {
                var destDoc = NativeApi.LoadMemDocument(pinned.AddrOfPinnedObject(), (nuint)sourceBytes.Length, null);
                if (destDoc == IntPtr.Zero)
                    return null;

                try
                {
                    var destPage = NativeApi.LoadPage(destDoc, pageIndex);
                    if (destPage == IntPtr.Zero)
                        return null;

                    try
                    {
                        // Every rectangle is applied to the same page of the copy. The page is
                        // closed in finally even if one replacement throws, and it is closed
                        // before the document is saved.
                        foreach (var r in redactRects)
                            PdfAnnotationHelper.ReplaceAnnotationsInArea(destDoc, destPage, r, color);
                    }
                    finally
                    {
                        NativeApi.ClosePage(destPage);
                    }

                    using var outMs = new MemoryStream();
                    if (!PdfiumSaver.Save(destDoc, outMs, 0u))
                        return null;

                    // GetBuffer avoids copying the saved output. It is sliced to outMs.Length
                    // because the underlying buffer can be larger than the data written.
                    var redactedBytes = PdfCompactor.Compact(
                        outMs.GetBuffer().AsMemory(0, (int)outMs.Length), pageIndex, removeHiddenInformation);

                    // The quads are copied into a new list, so later changes to the caller's list
                    // do not affect the result.
                    return new RedactionResult(sourceBytes, redactedBytes,
                        new List<FloatQuad>(quadPoints));
                }
                finally
                {
                    NativeApi.CloseDocument(destDoc);
                }
            }
            finally
            {
                pinned.Free();
            }
        }
        finally
        {
            sourceMs.Dispose();
        }
    }

    // ---- Document save ---------------------------------------------------

    public async Task SaveToStreamAsync(
        IPdfDocument document,
        Stream stream,
        CancellationToken cancellationToken = default)
    {
        ThrowIfDisposed();
        if (document is not PdfDocumentAdapter pdfiumDocument)
            throw new ArgumentException("Document must be from a PDFium adapter.", nameof(document));

        await NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Writes the document to the caller's stream on a pool thread while the gate is
                // held. The stream is not disposed or rewound here.
                pdfiumDocument.SaveToStream(stream);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            NativeGate.Release();
        }
    }

    // ---- Helpers ---------------------------------------------------------

    private void RaiseError(string message, Exception? ex = null)
    {
        // Does nothing when no handler is attached.
        Error?.Invoke(this, new PdfErrorEventArgs(message, ex));
    }

    private void ThrowIfDisposed()
    {
        if (_disposed) throw new ObjectDisposedException(nameof(PdfiumAdapter));
    }

    // ---- IDisposable -----------------------------------------------------

    /// <inheritdoc />
    public void Dispose()
    {
        // Calling Dispose again returns immediately, so PdfiumLoader.Release runs at most once per
        // adapter.
        if (_disposed) return;

        // Release is called only when Initialize succeeded in the constructor, keeping the two
        // calls paired. Documents loaded through this adapter are not closed here.
        if (_pdfiumInitialized)
            PdfiumLoader.Release();

        _disposed = true;
    }
}
