/*
 * Wraps one loaded Pdfium page. It renders the page to Avalonia bitmaps, reads and searches its
 * text, turns selections into character ranges and highlight geometry, resolves links, and adds,
 * edits or removes annotations through PdfAnnotationHelper. The constructor reads the page size,
 * crop box and quarter-turn rotation once, and the rendering and coordinate code depends on those
 * cached values. A text page handle, a column layout and the annotation list are built on first
 * use and kept. The annotation list is kept only until a mutating call clears it. Most members
 * that touch native handles check for disposal first, and Dispose hands the page handle back to
 * the owning PdfDocumentAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Native;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

/// <summary>
/// <see cref="IPdfPage"/> backed by Pdfium. Owns its loaded page handle and releases it through the document on dispose.
/// </summary>
internal sealed class PdfiumPage : IPdfPage, IDisposable
{
    /// <summary>
    /// Upper limit in pixels for either side of a rendered bitmap, enforced by ComputeScale.
    /// </summary>
    internal const int MaxBitmapDimension = 8192;
    /// <summary>
    /// Upper limit on the total pixel count of a rendered bitmap. ComputeScale enforces it together
    /// with MaxBitmapDimension, whichever limit is tighter.
    /// </summary>
    internal const long MaxBitmapPixels = 30000000L;

    /// <summary>
    /// When the switch <c>Avalonia.Controls.PdfViewer.RgbaPageRasters</c> is <c>true</c>, pages are
    /// rendered in RGBA byte order into a <see cref="PixelFormat.Rgba8888"/> bitmap instead of
    /// <see cref="PixelFormat.Bgra8888"/>. Default is on for Android only; set the switch in
    /// <c>AppContext</c> to override.
    /// </summary>
    private static readonly Lazy<bool> UseRgbaPageRasters = new(() =>
        AppContext.TryGetSwitch(
            "Avalonia.Controls.PdfViewer.RgbaPageRasters",
            out var enabled
        ) ? enabled : OperatingSystem.IsAndroid());

    /// <summary>
    /// Document that loaded this page. It supplies the document and form handles and page labels,
    /// and Dispose releases the page handle through it.
    /// </summary>
    private readonly PdfDocumentAdapter _owner;
    private readonly PdfPageHandle _handle;
    private readonly int _index;
    /// <summary>
    /// The label is cached together with _labelComputed so that a null label from the document is
    /// also looked up only once.
    /// </summary>
    private string? _label;
    private bool _labelComputed;
    private bool _disposed;
    /// <summary>
    /// Built from the text page on the first selection or bounds request. Then it is reused for
    /// every later GetMergedRects and FindCharRanges call.
    /// </summary>
    private ColumnLayout? _columnLayout;
    private readonly double _width;
    private readonly double _height;
    /// <summary>
    /// Crop box in PDF units. The transforms below use Right - Left as its width and Bottom - Top
    /// as its height, so they rely on Bottom being at least Top after Normalize.
    /// </summary>
    private readonly FloatRect _cropBox;
    /// <summary>
    /// Rotation in quarter turns, from 0 to 3, as derived by ComputeRotationQuarter.
    /// </summary>
    private readonly int _rotationQuarter;
    // Raw pdfium text page handle. Owned, lazily initialized.
    private IntPtr _textPage;
    /// <summary>
    /// Cached annotation list. A null value means the next GetAnnotations call reloads it from the
    /// page.
    /// </summary>
    private List<AnnotationInfo>? _annotations;

    internal PdfiumPage(PdfDocumentAdapter owner, PdfPageHandle handle, int index)
    {
        _owner = owner;
        _handle = handle;
        _index = index;

        // Size is taken from the handle once, so Width and Height never query native code again.
        _width = handle.Width;
        _height = handle.Height;

        var raw = handle.DangerousGetHandle();
        // The page bounding box becomes the crop box. If Pdfium cannot supply it, the box falls
        // back to the full page size anchored at the origin.
        if (NativeApi.FPDF_GetPageBoundingBox(raw, out var crop))
        {
            _cropBox = crop.Normalize();
        }
        else
        {
            _cropBox = new FloatRect { Left = 0f, Top = 0f, Right = (float)_width, Bottom = (float)_height };
        }

        // The rotation is derived after the crop box is settled, because the probe point is the
        // crop box corner.
        _rotationQuarter = ComputeRotationQuarter(raw, _cropBox);
    }

    /// <summary>
    /// Derives the page's quarter-turn rotation by mapping the crop box origin into a
    /// 1000×1000 device square and checking which quadrant it lands in.
    /// </summary>
    private static int ComputeRotationQuarter(IntPtr page, FloatRect cropBox)
    {
        // The corner (Left, Top) is passed through Pdfium's own page-to-device mapping with a zero
        // extra rotation. Where the corner lands shows how the page's intrinsic rotation turned
        // it. If the mapping fails, the page is treated as unrotated.
        if (!NativeApi.FPDF_PageToDevice(page, 0, 0, 1000, 1000, 0, cropBox.Left, cropBox.Top, out var deviceX, out var deviceY))
        {
            return 0;
        }

        // A 1000 by 1000 square has its midpoint at 500, so each comparison picks a half of the
        // device square. For an unrotated page, the low-y corner lands near (0, 1000): left and
        // bottom, which gives 0.
        var onRight = deviceX > 500;
        var onBottom = deviceY > 500;
        // Each of the other three quadrants maps to one quarter turn: left-top gives 1, right-top
        // gives 2 and right-bottom gives 3.
        if (!onRight)
        {
            return onBottom ? 0 : 1;
        }
        return onBottom ? 3 : 2;
    }

    internal IntPtr PageHandle
    {
        get
        {
            // Raw handle for callers that call Pdfium directly. It refuses to hand out a handle
            // after disposal.
            ThrowIfDisposed();
            return _handle.DangerousGetHandle();
        }
    }

    /// <summary>
    /// Lazily-initialized pdfium text page handle. Disposed alongside the page.
    /// </summary>
    private IntPtr TextPage
    {
        get
        {
            ThrowIfDisposed();
            // The text page is loaded on first access only. If loading returns zero, the next
            // access tries again, and callers treat zero as a page with no text.
            if (_textPage == IntPtr.Zero)
            {
                _textPage = NativeApi.FPDFText_LoadPage(_handle.DangerousGetHandle());
            }
            return _textPage;
        }
    }

    /// <summary>
    /// Returns the cached list when present. Otherwise LoadAnnotations reads the page and stores
    /// the result for later calls.
    /// </summary>
    internal IReadOnlyList<AnnotationInfo> GetAnnotations()
    {
        IReadOnlyList<AnnotationInfo>? cached = _annotations;
        return cached ?? LoadAnnotations();
    }

    /// <summary>
    /// Called by every annotation-changing method before it edits the page, so the next
    /// GetAnnotations call reloads instead of returning entries that no longer match the page.
    /// </summary>
    internal void InvalidateAnnotations()
    {
        _annotations = null;
    }

    internal IntPtr DocumentHandle => _owner.DocumentHandle;

    internal PdfDocumentAdapter Document => _owner;

    public int Index => _index;

    public bool IsDisposed => _disposed;

    public double Width
    {
        get
        {
            ThrowIfDisposed();
            return _width;
        }
    }

    public double Height
    {
        get
        {
            ThrowIfDisposed();
            return _height;
        }
    }

    /// <summary>
    /// Degrees, one of 0, 90, 180 or 270.
    /// </summary>
    public int Rotation => _rotationQuarter * 90;

    internal int RotationSteps => _rotationQuarter;

    public string Label
    {
        get
        {
            // Computed on first read through the owner and kept even when the owner returns null,
            // which is why a separate flag is needed.
            if (!_labelComputed)
            {
                _label = _owner.GetPageLabel(_index);
                _labelComputed = true;
            }
            return _label!;
        }
    }

    #region Links

    /// <summary>
    /// Link collection runs inside PdfiumAdapter.RunGatedUnlessNested, so callers get a finished
    /// list rather than calling CollectLinks directly.
    /// </summary>
    public IReadOnlyList<PdfLink> GetLinks()
    {
        ThrowIfDisposed();
        return PdfiumAdapter.RunGatedUnlessNested<IReadOnlyList<PdfLink>>(CollectLinks);
    }

    private IReadOnlyList<PdfLink> CollectLinks()
    {
        var links = new List<PdfLink>();
        var position = 0;
        // The native enumerator advances position itself and returns false after the last link.
        // Null links and links without a readable rectangle are skipped, not reported.
        while (NativeApi.FPDFLink_Enumerate(_handle.DangerousGetHandle(), ref position, out var link))
        {
            if (link == IntPtr.Zero)
            {
                continue;
            }
            if (!NativeApi.FPDFLink_GetAnnotRect(link, out var rect))
            {
                continue;
            }

            // The annotation rectangle is normalized before it becomes an Avalonia Rect, so width
            // and height are not negative. The area stays in PDF page units.
            var bounds = rect.Normalize();
            var area = new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            links.Add(new PdfLink(area, ResolveLinkDestination(link)));
        }
        return links;
    }

    private PdfLinkDestination ResolveLinkDestination(IntPtr link)
    {
        // Resolution order: a direct destination on the link first, then the link's action.
        // Anything that yields no page, URI or file path falls through to UnsupportedDestination.
        var documentHandle = _owner.DocumentHandle;
        var dest = NativeApi.FPDFLink_GetDest(documentHandle, link);
        if (dest != IntPtr.Zero)
        {
            // CreatePageDestination can return null, for example when the destination cannot be
            // turned into a page. In that case the action is still tried.
            var page = PdfDocumentAdapter.CreatePageDestination(documentHandle, dest);
            if (page != null)
            {
                return page;
            }
        }

        var action = NativeApi.FPDFLink_GetAction(link);
        if (action != IntPtr.Zero)
        {
            // The native action type is cast to ConnectionState, and each case below reads a
            // different kind of target from the action.
            var actionType = (ConnectionState)(uint)NativeApi.FPDFAction_GetType(action).Value;
            switch (actionType)
            {
                case ConnectionState.Opening:
                    // For the Opening case the action carries its own destination, which resolves
                    // to a page the same way as a direct link destination.
                    dest = NativeApi.FPDFAction_GetDest(documentHandle, action);
                    if (dest != IntPtr.Zero)
                    {
                        var page = PdfDocumentAdapter.CreatePageDestination(documentHandle, dest);
                        if (page != null)
                        {
                            return page;
                        }
                    }
                    break;
                case ConnectionState.Closing:
                    // The first call passes no buffer and a zero length only to learn the required
                    // size in bytes. The second call fills a buffer of exactly that size.
                    var uriLength = NativeApi.FPDFAction_GetURIPath(documentHandle, action, IntPtr.Zero, 0u);
                    if (uriLength > 0u)
                    {
                        // The native buffer is freed in finally, so it is released even when
                        // reading the string throws.
                        var buffer = NativeMemory.Alloc((int)uriLength);
                        try
                        {
                            NativeApi.FPDFAction_GetURIPath(documentHandle, action, buffer, uriLength);
                            var uri = NativeMemory.ReadUtf8(buffer, (int)uriLength);
                            // An empty URI is not returned. Control breaks out and the method ends
                            // with UnsupportedDestination.
                            if (!string.IsNullOrEmpty(uri))
                            {
                                return new PdfLinkDestination.UriDestination(uri);
                            }
                        }
                        finally
                        {
                            NativeMemory.Free(buffer);
                        }
                    }
                    break;
                case ConnectionState.Open:
                case ConnectionState.Faulted:
                    // Open and Faulted share this branch. The file path is read with the same
                    // size-then-fill pattern and becomes a FileDestination with no second
                    // argument.
                    var pathLength = NativeApi.FPDFAction_GetFilePath(action, IntPtr.Zero, 0u);
                    if (pathLength > 0u)
                    {
                        var buffer = NativeMemory.Alloc((int)pathLength);
                        try
                        {
                            NativeApi.FPDFAction_GetFilePath(action, buffer, pathLength);
                            var path = NativeMemory.ReadUtf8(buffer, (int)pathLength);
                            if (!string.IsNullOrEmpty(path))
                            {
                                return new PdfLinkDestination.FileDestination(path, null);
                            }
                        }
                        finally
                        {
                            NativeMemory.Free(buffer);
                        }
                    }
                    break;
            }
        }

        // Reached for every case that produced nothing usable, including links with neither a
        // destination nor an action.
        return new PdfLinkDestination.UnsupportedDestination();
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Full-page render at the given scale with a pixel density of 1 and nothing hidden.
    /// </summary>
    internal Bitmap RenderPage(double scale)
    {
        return RenderPageScaled(scale, 1d, null);
    }

    /// <summary>
    /// Like RenderPage, but the given annotations are hidden for the duration of this one render.
    /// </summary>
    internal Bitmap RenderPageWithAnnotations(double scale, IReadOnlyList<AnnotationInfo> hiddenAnnotations)
    {
        return RenderPageScaled(scale, 1d, hiddenAnnotations);
    }

    /// <summary>
    /// Reduces <paramref name="scale"/> so that the rendered bitmap stays within
    /// <see cref="MaxBitmapDimension"/> per side and <see cref="MaxBitmapPixels"/> in total.
    /// </summary>
    internal static double ComputeScale(double width, double height, double scale)
    {
        // Non-positive inputs are returned untouched. RenderPageScaled then reports the zero-size
        // result.
        if (width <= 0d || height <= 0d || scale <= 0d)
        {
            return scale;
        }

        var scaledWidth = width * scale;
        var scaledHeight = height * scale;
        // The factor starts at 1 and only shrinks, so the method never raises the requested scale.
        var factor = 1d;
        var longest = Math.Max(scaledWidth, scaledHeight);
        if (longest > MaxBitmapDimension)
        {
            // Example: a 612 by 792 page at scale 20 is 12240 by 15840. The side limit gives 8192
            // / 15840, which is about 0.517.
            factor = Math.Min(factor, MaxBitmapDimension / longest);
        }
        if (scaledWidth * scaledHeight > MaxBitmapPixels)
        {
            // For the same page, 12240 times 15840 is about 193.9 million pixels. The square root
            // of 30 million divided by that is about 0.393. This smaller factor wins, so the scale
            // becomes about 7.87 and the bitmap about 4814 by 6230.
            factor = Math.Min(factor, Math.Sqrt(MaxBitmapPixels / (scaledWidth * scaledHeight)));
        }
        return scale * factor;
    }

    /// <summary>
    /// Renders the page again, off the UI thread and under the native gate, at the scale and
    /// density of its last render: the form-field refresh redraws what is on screen.
    /// </summary>
    internal Task<Bitmap?> RenderPageToBitmapAsync() =>
        Task.Run(() => (Bitmap?)PdfiumAdapter.RunGated(() => RenderPageScaled(_lastScale, _lastDensity, null)));

    /// <summary>
    /// Scale and density of the most recent RenderPageScaled call. Both start at 1, so an async
    /// re-render before any render uses scale 1.
    /// </summary>
    private double _lastScale = 1d, _lastDensity = 1d;

    /// <summary>
    /// Records the requested scale and density before clamping. The product of scale and density is
    /// then clamped by ComputeScale and truncated to whole pixels. For example, a 612-unit width at
    /// a combined scale of 0.001 gives 0 pixels and throws ArgumentException.
    /// </summary>
    internal Bitmap RenderPageScaled(double scale, double pixelDensity, IReadOnlyList<AnnotationInfo>? hiddenAnnotations)
    {
        ThrowIfDisposed();
        (_lastScale, _lastDensity) = (scale, pixelDensity);
        var effectiveScale = ComputeScale(Width, Height, scale * pixelDensity);
        var pixelWidth = (int)(Width * effectiveScale);
        var pixelHeight = (int)(Height * effectiveScale);
        if (pixelWidth <= 0 || pixelHeight <= 0)
        {
            throw new ArgumentException("Scale results in zero-size bitmap.");
        }

        var page = _handle.DangerousGetHandle();
        // Annotations are hidden before the bitmap is created. The failure branch below must
        // therefore restore their flags itself before throwing, because the finally block is not
        // entered yet.
        var savedFlags = HideAnnotations(page, hiddenAnnotations);
        // The last argument asks Pdfium for a bitmap with an alpha channel, four bytes per pixel,
        // which CreateBitmap copies as width times 4 bytes per row.
        var bitmap = NativeApi.FPDFBitmap_Create(pixelWidth, pixelHeight, 1);
        if (bitmap == IntPtr.Zero)
        {
            RestoreAnnotationFlags(page, savedFlags);
            throw new PdfException("Failed to create bitmap for rendering.");
        }

        try
        {
            // uint.MaxValue sets every channel to 255, giving opaque white regardless of the byte
            // order chosen by RenderFlags.
            NativeApi.FPDFBitmap_FillRect(bitmap, 0, 0, pixelWidth, pixelHeight, uint.MaxValue);
            var flags = RenderFlags;
            NativeApi.FPDF_RenderPageBitmap(bitmap, page, 0, 0, pixelWidth, pixelHeight, 0, flags);
            // Form fields are drawn with the same rectangle and flags as the page, so they line up
            // with the page content.
            DrawFormFields(bitmap, page, 0, 0, pixelWidth, pixelHeight, flags);
            return CreateBitmap(bitmap, pixelWidth, pixelHeight);
        }
        finally
        {
            // The native bitmap is destroyed and the hidden annotations are restored even if
            // rendering or copying throws. The returned Bitmap is a separate managed copy.
            NativeApi.FPDFBitmap_Destroy(bitmap);
            RestoreAnnotationFlags(page, savedFlags);
        }
    }

    internal Bitmap RenderRegion(double scale, Rect region)
    {
        return RenderRegionScaled(scale, region, null);
    }

    internal Bitmap RenderRegionScaled(double scale, Rect region, IReadOnlyList<AnnotationInfo>? hiddenAnnotations)
    {
        ThrowIfDisposed();
        // The clamp is computed from the region size, not the page size, so a small region of a
        // large page can be rendered at a higher scale than the whole page.
        scale = ComputeScale(region.Width, region.Height, scale);
        var pixelWidth = (int)(region.Width * scale);
        var pixelHeight = (int)(region.Height * scale);
        if (pixelWidth <= 0 || pixelHeight <= 0)
        {
            throw new ArgumentException("Region results in zero-size bitmap.");
        }

        var page = _handle.DangerousGetHandle();
        var savedFlags = HideAnnotations(page, hiddenAnnotations);
        var bitmap = NativeApi.FPDFBitmap_Create(pixelWidth, pixelHeight, 1);
        if (bitmap == IntPtr.Zero)
        {
            RestoreAnnotationFlags(page, savedFlags);
            throw new PdfException("Failed to create bitmap for rendering.");
        }

        try
        {
            NativeApi.FPDFBitmap_FillRect(bitmap, 0, 0, pixelWidth, pixelHeight, uint.MaxValue);
            // The whole page is drawn at full scaled size, shifted by the negated region origin,
            // so the region's top-left lands at pixel (0, 0). For example, region X = 100 at scale
            // 2 gives offsetX = -200. Parts outside the bitmap are clipped.
            var offsetX = -(int)(region.X * scale);
            var offsetY = -(int)(region.Y * scale);
            var pageWidth = (int)(Width * scale);
            var pageHeight = (int)(Height * scale);
            var flags = RenderFlags;
            NativeApi.FPDF_RenderPageBitmap(bitmap, page, offsetX, offsetY, pageWidth, pageHeight, 0, flags);
            DrawFormFields(bitmap, page, offsetX, offsetY, pageWidth, pageHeight, flags);
            return CreateBitmap(bitmap, pixelWidth, pixelHeight);
        }
        finally
        {
            NativeApi.FPDFBitmap_Destroy(bitmap);
            RestoreAnnotationFlags(page, savedFlags);
        }
    }

    private void DrawFormFields(IntPtr bitmap, IntPtr page, int x, int y, int width, int height, int flags)
    {
        // Form fields are drawn only when the document has a form handler with a non-zero form
        // handle. Otherwise the render shows the page content alone.
        var formHandle = _owner.FormHandler?.FormHandle ?? IntPtr.Zero;
        if (formHandle != IntPtr.Zero)
        {
            NativeApi.FPDF_FFLDraw(formHandle, bitmap, page, x, y, width, height, 0, flags);
        }
    }

    /// <summary>
    /// Sets the hidden flag on the given annotations for the duration of a render and
    /// returns their original flags so they can be restored.
    /// </summary>
    private static List<(int Index, int Flags)>? HideAnnotations(IntPtr page, IReadOnlyList<AnnotationInfo>? annotations)
    {
        // A null or empty list returns null. RestoreAnnotationFlags treats null as nothing to
        // undo.
        if (annotations == null || annotations.Count == 0)
        {
            return null;
        }

        var saved = new List<(int Index, int Flags)>(annotations.Count);
        foreach (var annotation in annotations)
        {
            // Annotations that cannot be opened are skipped and not recorded, so the restore
            // touches only annotations that were actually changed.
            var annot = NativeApi.FPDFPage_GetAnnot(page, annotation.AnnotationIndex);
            if (annot == IntPtr.Zero)
            {
                continue;
            }

            try
            {
                var flags = NativeApi.FPDFAnnot_GetFlags(annot);
                // 2 = hidden
                NativeApi.FPDFAnnot_SetFlags(annot, flags | 2);
                // The original flags, without the added bit, are recorded by annotation index so
                // the exact prior state can be written back.
                saved.Add((annotation.AnnotationIndex, flags));
            }
            finally
            {
                // The annotation handle is closed right after use in both the success and
                // exception paths. Restore reopens each annotation by index.
                NativeApi.FPDFPage_CloseAnnot(annot);
            }
        }
        return saved;
    }

    /// <summary>
    /// Writes back each saved flag value by annotation index. It is called on every render exit
    /// path after HideAnnotations, including the bitmap-creation failure.
    /// </summary>
    internal static void RestoreAnnotationFlags(IntPtr page, List<(int Index, int Flags)>? saved)
    {
        if (saved == null)
        {
            return;
        }

        foreach (var (index, flags) in saved)
        {
            var annot = NativeApi.FPDFPage_GetAnnot(page, index);
            if (annot == IntPtr.Zero)
            {
                continue;
            }

            try
            {
                NativeApi.FPDFAnnot_SetFlags(annot, flags);
            }
            finally
            {
                NativeApi.FPDFPage_CloseAnnot(annot);
            }
        }
    }

    /// <summary>
    /// Reads the lazily evaluated switch, so the AppContext switch is consulted once per process
    /// and later changes are not seen.
    /// </summary>
    internal static bool UsesRgbaRaster => UseRgbaPageRasters.Value;

    /// <summary>
    /// The Avalonia pixel format must match the byte order Pdfium writes under RenderFlags.
    /// Otherwise red and blue would be swapped in the copied bitmap.
    /// </summary>
    internal static PixelFormat RasterPixelFormat => UsesRgbaRaster ? PixelFormat.Rgba8888 : PixelFormat.Bgra8888;

    // FPDF_ANNOT | FPDF_LCD_TEXT, plus FPDF_REVERSE_BYTE_ORDER for RGBA rasters.
    private static int RenderFlags => 3 | (UsesRgbaRaster ? 16 : 0);

    /// <summary>
    /// Copies the native pixels row by row because Pdfium's stride and the framebuffer's RowBytes
    /// can differ. Each row copies exactly width times 4 bytes and skips any padding on either
    /// side.
    /// </summary>
    private static unsafe Bitmap CreateBitmap(IntPtr bitmap, int width, int height)
    {
        var source = NativeApi.FPDFBitmap_GetBuffer(bitmap);
        var stride = NativeApi.FPDFBitmap_GetStride(bitmap);
        // The result uses 96 DPI and premultiplied alpha. Its pixel format follows the same switch
        // as RenderFlags.
        var result = new WriteableBitmap(new PixelSize(width, height), new Vector(96d, 96d), RasterPixelFormat, AlphaFormat.Premul);
        using (var framebuffer = result.Lock())
        {
            var destination = (byte*)framebuffer.Address;
            for (var row = 0; row < height; row++)
            {
                NativeMemory.ReadBytes(source + row * stride, new Span<byte>(destination + row * framebuffer.RowBytes, width * 4));
            }
        }
        return result;
    }

    #endregion

    #region Text

    internal string GetText()
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return string.Empty;
        }

        // A count of zero or below, including a native error value, yields an empty string without
        // allocating.
        var count = NativeApi.FPDFText_CountChars(textPage);
        if (count <= 0)
        {
            return string.Empty;
        }

        // Two bytes per UTF-16 unit, plus one extra unit for the terminator Pdfium writes after
        // the text.
        var buffer = NativeMemory.Alloc((count + 1) * 2);
        try
        {
            var written = NativeApi.FPDFText_GetText(textPage, 0, count, buffer);
            if (written > 0)
            {
                // The native count includes the terminator, so one unit is dropped. For example, 5
                // characters return 6 written and 5 are read.
                return NativeMemory.ReadUtf16(buffer, written - 1) ?? string.Empty;
            }
            return string.Empty;
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    internal IReadOnlyList<PdfSearchResult> SearchText(IntPtr query, AccessFlags flags, int maxResults)
    {
        ThrowIfDisposed();
        var results = new List<PdfSearchResult>();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return results;
        }

        // The search starts at character 0 using the caller's query pointer and flags. The search
        // handle is closed in finally whatever happens during iteration.
        var searchHandle = NativeApi.FPDFText_FindStart(textPage, query, (uint)flags, 0);
        if (searchHandle == IntPtr.Zero)
        {
            return results;
        }

        try
        {
            // Stops after maxResults hits even if more exist. A maxResults of zero or less returns
            // an empty list.
            while (results.Count < maxResults && NativeApi.FPDFText_FindNext(searchHandle))
            {
                var charIndex = NativeApi.FPDFText_GetSchResultIndex(searchHandle);
                var charCount = NativeApi.FPDFText_GetSchCount(searchHandle);
                if (charCount > 0)
                {
                    // Each hit's characters are turned into one rect per line, snapped to the
                    // column layout, and stored with the page index.
                    var rects = GetMergedRects(textPage, charIndex, charCount);
                    results.Add(new PdfSearchResult(_index, charIndex, charCount, rects));
                }
            }
        }
        finally
        {
            NativeApi.FPDFText_FindClose(searchHandle);
        }

        return results;
    }

    internal int GetCharIndexAt(double pdfX, double pdfY, double tolerance = 10d)
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return -1;
        }
        // The same tolerance is used horizontally and vertically, in PDF units around the point.
        // The native result is returned unchanged, and -1 is returned only when there is no text
        // page.
        return NativeApi.FPDFText_GetCharIndexAtPos(textPage, pdfX, pdfY, tolerance, tolerance);
    }

    internal string GetTextRange(int startIndex, int count)
    {
        ThrowIfDisposed();
        if (count <= 0)
        {
            return string.Empty;
        }

        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return string.Empty;
        }

        var buffer = NativeMemory.Alloc((count + 1) * 2);
        try
        {
            // Same buffer rule as GetText: count units plus a terminator, with the terminator
            // dropped from the result.
            var written = NativeApi.FPDFText_GetText(textPage, startIndex, count, buffer);
            if (written > 0)
            {
                return NativeMemory.ReadUtf16(buffer, written - 1) ?? string.Empty;
            }
            return string.Empty;
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    internal IReadOnlyList<Rect> GetTextBounds(int startIndex, int count)
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return Array.Empty<Rect>();
        }
        // Rects are in PDF page coordinates, one per line after merging and band snapping.
        return GetMergedRects(textPage, startIndex, count);
    }

    internal int CountChars()
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return 0;
        }
        return NativeApi.FPDFText_CountChars(textPage);
    }

    #endregion

    #region Coordinate transform

    /// <summary>
    /// Maps a PDF page point to a pixel position in a bitmap rendered at <paramref name="scale"/>.
    /// </summary>
    internal (double X, double Y) PageToDevicePoint(double pdfX, double pdfY, double scale)
    {
        ThrowIfDisposed();
        // Pixel sizes are truncated the same way RenderPageScaled truncates them, so a point maps
        // onto the same pixel grid the bitmap was rendered with. This holds as long as the same
        // effective scale is passed.
        var bitmapWidthPx = (int)(_width * scale);
        var bitmapHeightPx = (int)(_height * scale);
        var (nx, ny) = PageToNormalized(pdfX, pdfY);
        return (nx * bitmapWidthPx, ny * bitmapHeightPx);
    }

    /// <summary>
    /// Maps a pixel position in a bitmap rendered at <paramref name="scale"/> back to a PDF page point.
    /// </summary>
    internal (double X, double Y) DeviceToPagePoint(double bitmapXPx, double bitmapYPx, double scale)
    {
        ThrowIfDisposed();
        var bitmapWidthPx = (int)(_width * scale);
        var bitmapHeightPx = (int)(_height * scale);
        // A scale that yields a zero-size bitmap would divide by zero, so the crop box corner is
        // returned instead.
        if (bitmapWidthPx <= 0 || bitmapHeightPx <= 0)
        {
            return (_cropBox.Left, _cropBox.Top);
        }
        return NormalizedToPage(bitmapXPx / bitmapWidthPx, bitmapYPx / bitmapHeightPx);
    }

    /// <summary>
    /// Maps a PDF point to the range 0 to 1 across the displayed page. u runs along the displayed
    /// width and v along the displayed height in PDF terms. Both are measured from the crop box
    /// edge chosen for the rotation. For quarter turns 1 and 3 the two spans swap.
    /// </summary>
    private (double X, double Y) PageToNormalized(double pdfX, double pdfY)
    {
        var cropWidth = _cropBox.Right - _cropBox.Left;
        var cropHeight = _cropBox.Bottom - _cropBox.Top;
        double u, v, uSpan, vSpan;
        switch (_rotationQuarter)
        {
            case 1:
                u = pdfY - _cropBox.Top;
                v = _cropBox.Right - pdfX;
                uSpan = cropHeight;
                vSpan = cropWidth;
                break;
            case 2:
                u = _cropBox.Right - pdfX;
                v = _cropBox.Bottom - pdfY;
                uSpan = cropWidth;
                vSpan = cropHeight;
                break;
            case 3:
                u = _cropBox.Bottom - pdfY;
                v = pdfX - _cropBox.Left;
                uSpan = cropHeight;
                vSpan = cropWidth;
                break;
            default:
                // Unrotated example: with crop box (0, 0, 612, 792), the point (0, 792) gives u =
                // 0 and v = 792, so it returns (0, 0). The top-left of the PDF page becomes the
                // device origin.
                u = pdfX - _cropBox.Left;
                v = pdfY - _cropBox.Top;
                uSpan = cropWidth;
                vSpan = cropHeight;
                break;
        }

        // A degenerate crop box returns the origin instead of dividing by zero.
        if (uSpan <= 0d || vSpan <= 0d)
        {
            return (0d, 0d);
        }
        // The v value is flipped because PDF y grows upward while device y grows downward.
        return (u / uSpan, 1d - v / vSpan);
    }

    /// <summary>
    /// Exact inverse of PageToNormalized for the same rotation. It un-flips v, scales by the
    /// rotated spans, and picks the matching crop box edges. Unrotated, (0, 0) returns (Left, Top +
    /// cropHeight), which is the top-left corner.
    /// </summary>
    private (double X, double Y) NormalizedToPage(double nx, double ny)
    {
        var cropWidth = _cropBox.Right - _cropBox.Left;
        var cropHeight = _cropBox.Bottom - _cropBox.Top;
        var swapped = _rotationQuarter == 1 || _rotationQuarter == 3;
        var spanX = swapped ? cropHeight : cropWidth;
        var spanY = swapped ? cropWidth : cropHeight;
        double u = nx * spanX;
        double v = (1d - ny) * spanY;
        switch (_rotationQuarter)
        {
            case 1:
                return (_cropBox.Right - v, _cropBox.Top + u);
            case 2:
                return (_cropBox.Right - u, _cropBox.Bottom - v);
            case 3:
                return (_cropBox.Left + v, _cropBox.Bottom - u);
            default:
                return (_cropBox.Left + u, _cropBox.Top + v);
        }
    }

    #endregion

    #region Selection

    private ColumnLayout GetColumnLayout(IntPtr textPage)
    {
        if (_columnLayout == null)
        {
            _columnLayout = ColumnLayout.Build(textPage);
        }
        return _columnLayout;
    }

    /// <summary>
    /// Collects pdfium's text rects for a char range, merges them into one rect per line
    /// and snaps each line to the vertical extent of its nearest column band.
    /// </summary>
    private List<Rect> GetMergedRects(IntPtr textPage, int startIndex, int count)
    {
        var rects = new List<Rect>();
        // Pdfium's rects are read in PDF coordinates. Each is stored with Y at the lower (bottom)
        // edge and a positive height from bottom to top.
        var rectCount = NativeApi.FPDFText_CountRects(textPage, startIndex, count);
        for (var i = 0; i < rectCount; i++)
        {
            if (NativeApi.FPDFText_GetRect(textPage, i, out var left, out var top, out var right, out var bottom))
            {
                rects.Add(new Rect(left, bottom, right - left, top - bottom));
            }
        }

        // Character rects are first grouped into lines. Each line then keeps its horizontal extent
        // but takes the full vertical extent of the column band nearest its centre, so highlights
        // on one line share the same height.
        var lines = MergeRectsIntoLines(rects);
        var layout = GetColumnLayout(textPage);
        for (var i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            var center = line.Y + line.Height / 2d;
            var bandIndex = layout.FindNearestBand(center);
            // A negative band index means no band was found, and the merged rect is kept as it is.
            if (bandIndex >= 0)
            {
                var band = layout.Bands[bandIndex];
                lines[i] = new Rect(line.X, band.LowerBound, line.Width, band.UpperBound - band.LowerBound);
            }
        }
        return lines;
    }

    private static List<Rect> MergeRectsIntoLines(List<Rect> rects)
    {
        // With fewer than two rects nothing needs merging, and the input list itself is returned.
        if (rects.Count < 2)
        {
            return rects;
        }

        var groups = new List<List<Rect>>();
        foreach (var rect in rects)
        {
            // Each rect joins the first group whose first member's centre lies within 0.6 of the
            // group's tallest height. For example, rects centred at 100 with height 12 and at 105
            // with height 10 merge, because 5 is less than 7.2. A rect centred at 114 starts a new
            // group.
            var center = rect.Y + rect.Height / 2d;
            var added = false;
            foreach (var group in groups)
            {
                var groupCenter = group[0].Y + group[0].Height / 2d;
                var tallest = group.Max(r => r.Height);
                if (Math.Abs(center - groupCenter) < tallest * 0.6)
                {
                    group.Add(rect);
                    added = true;
                    break;
                }
            }

            if (!added)
            {
                groups.Add(new List<Rect> { rect });
            }
        }

        // Each group becomes its bounding box.
        var merged = new List<Rect>();
        foreach (var group in groups)
        {
            var left = group.Min(r => r.X);
            var right = group.Max(r => r.Right);
            var top = group.Min(r => r.Y);
            var bottom = group.Max(r => r.Bottom);
            merged.Add(new Rect(left, top, right - left, bottom - top));
        }

        // Sorted by Y from highest to lowest, which in PDF coordinates puts the topmost line
        // first.
        merged.Sort((first, second) => second.Y.CompareTo(first.Y));
        return merged;
    }

    /// <summary>
    /// Coordinates are PDF points. (x1, y1) is one end of the selection and (x2, y2) the other, in
    /// either order.
    /// </summary>
    internal List<(int Start, int Count)> GetCharRangesInRect(double x1, double y1, double x2, double y2)
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return new List<(int Start, int Count)>();
        }
        return FindCharRanges(textPage, x1, y1, x2, y2);
    }

    /// <summary>
    /// Resolves a selection between two PDF points into per-band char ranges. The first and
    /// last bands are clipped by the points' X coordinates; bands in between are taken whole.
    /// </summary>
    private List<(int Start, int Count)> FindCharRanges(IntPtr textPage, double x1, double y1, double x2, double y2)
    {
        var layout = GetColumnLayout(textPage);
        var ranges = new List<(int Start, int Count)>();
        // A page with no bands yields no ranges, as does a point that matches no band.
        if (layout.Bands.Length == 0)
        {
            return ranges;
        }

        var startBand = layout.FindNearestBand(y1);
        var endBand = layout.FindNearestBand(y2);
        if (startBand < 0 || endBand < 0)
        {
            return ranges;
        }

        int firstBand, lastBand;
        double firstX, lastX;
        // Bands are walked in index order, so the points are ordered by band. Each X stays paired
        // with its own point, and that point decides which X clips the first band and which clips
        // the last.
        if (startBand <= endBand)
        {
            firstBand = startBand;
            lastBand = endBand;
            firstX = x1;
            lastX = x2;
        }
        else
        {
            firstBand = endBand;
            lastBand = startBand;
            firstX = x2;
            lastX = x1;
        }

        for (var bandIndex = firstBand; bandIndex <= lastBand; bandIndex++)
        {
            var band = layout.Bands[bandIndex];
            if (band.Indices.Length == 0)
            {
                continue;
            }

            int first, last;
            // Character centres are tested against the X limits. When both points are in one band,
            // only characters between the two Xs count. In the first band it is characters at or
            // right of its X, in the last band characters at or left of its X. Bands in between
            // take their first through last listed index.
            if (firstBand == lastBand)
            {
                var minX = Math.Min(firstX, lastX);
                var maxX = Math.Max(firstX, lastX);
                (first, last) = FindCharSpan(textPage, band.Indices, center => center >= minX && center <= maxX);
            }
            else if (bandIndex == firstBand)
            {
                (first, last) = FindCharSpan(textPage, band.Indices, center => center >= firstX);
            }
            else if (bandIndex == lastBand)
            {
                (first, last) = FindCharSpan(textPage, band.Indices, center => center <= lastX);
            }
            else
            {
                first = band.Indices[0];
                last = band.Indices[band.Indices.Length - 1];
            }

            // A band where no character passed the test yields -1 and is left out. Each range is
            // contiguous from the lowest to the highest accepted index.
            if (first >= 0 && last >= 0 && last >= first)
            {
                ranges.Add((first, last - first + 1));
            }
        }
        return ranges;
    }

    /// <summary>
    /// Returns the lowest and highest index in the list whose loose character box has an accepted
    /// horizontal centre. It returns (-1, -1) when none qualifies. Characters whose box cannot be
    /// read are skipped.
    /// </summary>
    private static (int First, int Last) FindCharSpan(IntPtr textPage, int[] indices, Func<double, bool> accepts)
    {
        var first = -1;
        var last = -1;
        foreach (var index in indices)
        {
            if (!NativeApi.FPDFText_GetLooseCharBox(textPage, index, out var box))
            {
                continue;
            }
            if (!accepts((box.Left + box.Right) / 2d))
            {
                continue;
            }

            if (first < 0 || index < first)
            {
                first = index;
            }
            if (last < 0 || index > last)
            {
                last = index;
            }
        }
        return (first, last);
    }

    /// <summary>
    /// Concatenates the merged, band-snapped line rects of every range in order, so one range
    /// spanning two lines adds two rects.
    /// </summary>
    internal IReadOnlyList<Rect> GetRangeBounds(List<(int Start, int Count)> ranges)
    {
        ThrowIfDisposed();
        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return Array.Empty<Rect>();
        }

        var bounds = new List<Rect>();
        foreach (var (start, count) in ranges)
        {
            bounds.AddRange(GetMergedRects(textPage, start, count));
        }
        return bounds;
    }

    internal string GetRangesText(List<(int Start, int Count)> ranges)
    {
        ThrowIfDisposed();
        if (ranges.Count == 0)
        {
            return string.Empty;
        }

        var textPage = TextPage;
        if (textPage == IntPtr.Zero)
        {
            return string.Empty;
        }

        // Ranges are joined with a line break between them but not after the last. A range whose
        // text read returns nothing adds only its separator.
        var builder = new StringBuilder();
        for (var i = 0; i < ranges.Count; i++)
        {
            if (i > 0)
            {
                builder.AppendLine();
            }

            var (start, count) = ranges[i];
            // Buffer sized like GetText: one UTF-16 unit per character plus the terminator, freed
            // after each range.
            var buffer = NativeMemory.Alloc((count + 1) * 2);
            try
            {
                var written = NativeApi.FPDFText_GetText(textPage, start, count, buffer);
                if (written > 0)
                {
                    builder.Append(NativeMemory.ReadUtf16(buffer, written - 1));
                }
            }
            finally
            {
                NativeMemory.Free(buffer);
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Like GetRangeBounds, but each line rect is turned into a quad. GetTextBounds loads the text
    /// page and snaps lines to the column layout.
    /// </summary>
    internal IReadOnlyList<FloatQuad> GetQuadsForRanges(List<(int Start, int Count)> ranges)
    {
        ThrowIfDisposed();
        var quads = new List<FloatQuad>();
        foreach (var (start, count) in ranges)
        {
            foreach (var rect in GetTextBounds(start, count))
            {
                quads.Add(ToQuad(rect));
            }
        }
        return quads;
    }

    internal IReadOnlyList<FloatQuad> GetQuads(int startIndex, int count)
    {
        ThrowIfDisposed();
        var bounds = GetTextBounds(startIndex, count);
        var quads = new List<FloatQuad>(bounds.Count);
        foreach (var rect in bounds)
        {
            quads.Add(ToQuad(rect));
        }
        return quads;
    }

    /// <summary>
    /// Rect Y is the bottom edge in PDF coordinates, so Y + Height is the top. Points 1 and 2 are
    /// the top-left and top-right corners, and points 3 and 4 are the bottom-left and bottom-right.
    /// </summary>
    private static FloatQuad ToQuad(Rect rect)
    {
        return new FloatQuad
        {
            X1 = (float)rect.X,
            Y1 = (float)(rect.Y + rect.Height),
            X2 = (float)(rect.X + rect.Width),
            Y2 = (float)(rect.Y + rect.Height),
            X3 = (float)rect.X,
            Y3 = (float)rect.Y,
            X4 = (float)(rect.X + rect.Width),
            Y4 = (float)rect.Y,
        };
    }

    #endregion

    #region Annotations

    internal IReadOnlyList<AnnotationInfo> LoadAnnotations()
    {
        ThrowIfDisposed();
        // Replaces the cache with a freshly loaded list and returns it, so GetAnnotations uses
        // this list until the next invalidation.
        return _annotations = PdfAnnotationHelper.LoadAnnotations(_handle.DangerousGetHandle(), _index);
    }

    internal int GetAnnotationCount()
    {
        ThrowIfDisposed();
        return PdfAnnotationHelper.GetAnnotationCount(_handle.DangerousGetHandle());
    }

    internal int AddMarkupAnnotation(OperationCode kind, IReadOnlyList<FloatQuad> quads, PdfAnnotationColor color)
    {
        ThrowIfDisposed();
        // The cache is cleared before the native change. The next GetAnnotations call then reloads
        // the list including the new annotation.
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateQuadAnnotation(_handle.DangerousGetHandle(), _index, kind, quads, color);
    }

    internal int AddInkAnnotation(IReadOnlyList<IReadOnlyList<FloatExtent>> strokes, PdfAnnotationColor color, float strokeWidth, bool smooth = false, double rotation = 0d, FloatRect? bounds = default)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateInkAnnotation(_handle.DangerousGetHandle(), _index, strokes, color, strokeWidth, smooth, rotation, bounds);
    }

    internal int AddTextAnnotation(FloatRect rect, string contents, PdfAnnotationColor? color = default)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateTextAnnotation(_handle.DangerousGetHandle(), _index, rect, contents, color);
    }

    internal void SetAnnotationContents(int annotationIndex, string contents, PdfAnnotationColor? color)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        PdfAnnotationHelper.UpdateTextAndColor(_handle.DangerousGetHandle(), annotationIndex, contents, color);
    }

    internal int AddLineAnnotation(FloatExtent start, FloatExtent end, PdfAnnotationColor? color, float strokeWidth, bool arrowHead, FloatExtent? controlPoint = default, double rotation = 0d)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateLineAnnotation(_handle.DangerousGetHandle(), _index, start, end, color, strokeWidth, arrowHead, controlPoint, rotation);
    }

    internal int AddRectangleAnnotation(FloatRect rect, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float strokeWidth, double cornerRadius = 0d, double rotation = 0d)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateRectangleAnnotation(_handle.DangerousGetHandle(), _index, rect, strokeColor, fillColor, strokeWidth, cornerRadius, rotation);
    }

    internal int AddEllipseAnnotation(FloatRect rect, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float strokeWidth, double rotation = 0d)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateEllipseAnnotation(_handle.DangerousGetHandle(), _index, rect, strokeColor, fillColor, strokeWidth, rotation);
    }

    internal int AddPathAnnotation(FloatRect rect, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float strokeWidth, int sides, double rotation, bool star = false, int starPoints = 5, double innerRadiusRatio = 0.5, double cornerRadius = 0d)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreatePolygonAnnotation(_handle.DangerousGetHandle(), _index, rect, strokeColor, fillColor, strokeWidth, sides, rotation, star, starPoints, innerRadiusRatio, cornerRadius);
    }

    internal int AddFreeTextAnnotation(FloatRect rect, string text, string fontName, float fontSize, FontAttributes attributes, PdfAnnotationColor? textColor, PdfAnnotationColor? fillColor = default, PdfAnnotationColor? borderColor = default, float borderWidth = 0f, TextAnnotationAlignment alignment = TextAnnotationAlignment.Left)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        // The final argument passes a rotation of 0, so free text created here is never rotated.
        return PdfAnnotationHelper.CreateFreeTextAnnotation(_handle.DangerousGetHandle(), _index, rect, text, fontName, fontSize, attributes, textColor, fillColor, borderColor, borderWidth, alignment, 0d);
    }

    internal int AddStickyNoteAnnotation(FloatRect rect, string contents)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.CreateCommentAnnotation(_handle.DangerousGetHandle(), _index, rect, contents);
    }

    internal bool UpdateAnnotation(int annotationIndex, FloatRect? rect, string contents)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.TryUpdateAnnotation(_handle.DangerousGetHandle(), annotationIndex, rect, contents);
    }

    internal string? GetAnnotationUri(int annotationIndex)
    {
        ThrowIfDisposed();
        // The annotation handle is closed in the outer finally on every return path, including the
        // early null returns.
        var annot = NativeApi.FPDFPage_GetAnnot(_handle.DangerousGetHandle(), annotationIndex);
        if (annot == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            var link = NativeApi.FPDFAnnot_GetLink(annot);
            if (link == IntPtr.Zero)
            {
                return null;
            }

            var action = NativeApi.FPDFLink_GetAction(link);
            if (action == IntPtr.Zero)
            {
                return null;
            }

            // Size-then-fill read as in ResolveLinkDestination. A zero length means the action has
            // no URI and gives null.
            var length = NativeApi.FPDFAction_GetURIPath(_owner.DocumentHandle, action, IntPtr.Zero, 0u);
            if (length == 0u)
            {
                return null;
            }

            var buffer = NativeMemory.Alloc((int)length);
            try
            {
                NativeApi.FPDFAction_GetURIPath(_owner.DocumentHandle, action, buffer, length);
                return NativeMemory.ReadUtf8(buffer, (int)length);
            }
            finally
            {
                NativeMemory.Free(buffer);
            }
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annot);
        }
    }

    internal PdfLinkDestination? GetAnnotationDestination(int annotationIndex)
    {
        ThrowIfDisposed();
        var annot = NativeApi.FPDFPage_GetAnnot(_handle.DangerousGetHandle(), annotationIndex);
        if (annot == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            var link = NativeApi.FPDFAnnot_GetLink(annot);
            if (link == IntPtr.Zero)
            {
                return null;
            }

            // A link with neither a destination nor an action returns null. Callers can thus tell
            // "no target" apart from the UnsupportedDestination that ResolveLinkDestination would
            // return.
            if (NativeApi.FPDFLink_GetDest(_owner.DocumentHandle, link) == IntPtr.Zero && NativeApi.FPDFLink_GetAction(link) == IntPtr.Zero)
            {
                return null;
            }
            return ResolveLinkDestination(link);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annot);
        }
    }

    internal bool RemoveAnnotation(int annotationIndex)
    {
        ThrowIfDisposed();
        InvalidateAnnotations();
        return PdfAnnotationHelper.DeleteAnnotation(_handle.DangerousGetHandle(), annotationIndex);
    }

    #endregion

    /// <summary>
    /// Guard used by most members. Index, IsDisposed, Rotation and Label do not call it.
    /// </summary>
    private void ThrowIfDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(PdfiumPage));
        }
    }

    public void Dispose()
    {
        // A second Dispose returns at once, so the page is released to the owner at most once.
        if (_disposed)
        {
            return;
        }

        // The flag is set first, so any member called during release already sees the page as
        // disposed.
        _disposed = true;
        _owner.ReleasePage(this, _handle.DangerousGetHandle());
        if (_textPage != IntPtr.Zero)
        {
            // The handle is copied to a local and the field cleared before the close is queued.
            // The lambda closes that exact handle, and the field no longer refers to it.
            var textPage = _textPage;
            _textPage = IntPtr.Zero;
            SerializedRunner.RunSerialized(() => NativeApi.FPDFText_ClosePage(textPage));
        }

        // The page handle object is disposed last, after the owner has been told about the release
        // and the text page close has been scheduled.
        _handle.Dispose();
    }
}
