/*
 * Decodes SPICE display-channel draw commands from raw little-endian message buffers and paints
 * them onto surface bitmaps with SkiaSharp. Most public Process methods follow the same path: they
 * parse a header of surface id, bounding rect and clip descriptor, then read command fields and
 * offsets that point elsewhere in the same buffer. Where a command carries an image,
 * DecodeImageRaw decodes it through SpiceCodecs, or fetches it from the Spice object's image,
 * palette and surface stores. The draw runs under a clip that is saved before and restored after,
 * and then NotifyFrameReady is called. Each command catches and logs its own exceptions, so a
 * malformed message abandons only that draw.
 */
using System.Buffers.Binary;
using SkiaSharp;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Display channel code that handles the SPICE DRAW commands and image decoding.
/// </summary>
internal class SpiceDisplayChannel
{
    /// <summary>Codec of a video stream that the client decodes (the others are dropped).</summary>
    internal const uint SPICE_VIDEO_CODEC_TYPE_MJPEG = 1;

    /// <summary>
    /// Owning session object. It supplies surfaces, the image and palette caches, the cache-miss
    /// counter, logging and the frame-ready notification that ends each successful draw.
    /// </summary>
    private readonly Spice spice;
    /// <summary>
    /// One codec instance handles every compressed pixel format. It is exposed to the rest of the
    /// assembly through Codecs.
    /// </summary>
    private readonly SpiceCodecs codecs = new SpiceCodecs();
    internal SpiceCodecs Codecs => codecs;
    /// <summary>
    /// Incremented by every DecodeImageRaw call that gets past the 18-byte header check. That
    /// includes cache lookups and types that decode to nothing. LogImageStats returns early while
    /// it is zero.
    /// </summary>
    private int totalImagesDecoded;
    /// <summary>
    /// Decode count keyed by the image type byte. DecodeImageRaw fills it and LogImageStats walks
    /// it, highest count first.
    /// </summary>
    private readonly Dictionary<byte, int> imageTypeCounters = new();

    // Cached SKPaint instances reused across draw calls
    private SKPaint? _paintSrc;
    private SKPaint? _paintSrcOver;
    /// <summary>
    /// Each paint is created on first use and then shared by every draw of this instance. Src
    /// overwrites destination pixels including alpha, while SrcOver blends by source alpha.
    /// </summary>
    private SKPaint PaintSrc => _paintSrc ??= new SKPaint { BlendMode = SKBlendMode.Src };
    private SKPaint PaintSrcOver => _paintSrcOver ??= new SKPaint { BlendMode = SKBlendMode.SrcOver };

    public SpiceDisplayChannel(Spice spice)
    {
        this.spice = spice;
    }

    /// <summary>
    /// Passes the format string and arguments unchanged to the session's Log.
    /// </summary>
    private void Log(string format, params object[] args) => spice.Log(format, args);

    #region QUIC Images

    /// <summary>
    /// Walks the per-type decoded image counters, most frequent first.
    /// </summary>
    public void LogImageStats()
    {
        // With no decodes recorded the counters are empty, so the walk is skipped.
        if (totalImagesDecoded == 0) return;

        foreach (var kvp in imageTypeCounters.OrderByDescending(x => x.Value))
        {
            // Known type codes get a fixed label; any other code gets a label that carries its
            // number.
            string typeName = kvp.Key switch
            {
                0 => "BITMAP", 1 => "QUIC", 101 => "LZ_RGB", 100 => "LZ_PLT",
                102 => "GLZ_RGB", 107 => "ZLIB_GLZ_RGB", 109 => "LZ4",
                105 => "JPEG", 108 => "JPEG_ALPHA", 103 => "FROM_CACHE",
                106 => "FROM_CACHE_LOSSLESS", 104 => "SURFACE",
                _ => $"INCONNU({kvp.Key})"
            };
        }
    }

    #endregion
    #region Image Decoding

    /// <summary>
    /// Decodes image data directly from the raw image descriptor.
    /// Layout shared by all DRAW_* commands:
    /// [8 bytes] id [1 byte] type [1 byte] flags [4 bytes] width [4 bytes] height [pixel data...].
    /// </summary>
    private (SKBitmap? bitmap, bool isCached) DecodeImageRaw(ReadOnlySpan<byte> imageData, bool preserveAlpha = false)
    {
        // 18 bytes is the fixed header: 8 for the id, 1 for the type, 1 for the flags, 4 for the
        // width and 4 for the height. A shorter buffer is neither counted nor decoded.
        if (imageData.Length < 18)
            return (null, false);

        // All header fields are little-endian. For example, bytes 10–13 of 0x40 0x01 0x00 0x00
        // give a width of 320.
        ulong id = BinaryPrimitives.ReadUInt64LittleEndian(imageData);
        byte type = imageData[8];
        byte flags = imageData[9];
        uint width = BinaryPrimitives.ReadUInt32LittleEndian(imageData[10..]);
        uint height = BinaryPrimitives.ReadUInt32LittleEndian(imageData[14..]);
        int pixelDataOffset = 18;

        // The counters are updated before the cache and decode branches, so cache hits, misses and
        // failed decodes are all counted.
        totalImagesDecoded++;
        imageTypeCounters[type] = imageTypeCounters.GetValueOrDefault(type) + 1;

        // FROM_CACHE and FROM_CACHE_LOSSLESS: no pixel data, the image must be in the cache
        if (type == 103 || type == 106)
        {
            // An id of 0 is never looked up and goes straight to the miss path.
            if (id != 0)
            {
                // A cache hit returns isCached = true. Callers then leave that bitmap alone
                // instead of disposing it.
                var cached = spice.GetCachedImage(id);
                if (cached != null) return (cached, true);
            }
            // Both a missing entry and a zero id bump the session miss counter, and the command
            // draws nothing.
            spice._fromCacheMissCount++;
            return (null, false);
        }

        // A descriptor that has a header but no pixel bytes yields null for every non-cache type.
        if (imageData.Length <= pixelDataOffset)
            return (null, false);

        var pixelData = imageData[pixelDataOffset..];
        // Dispatch is by type byte, with width and height cast to int. LZ_RGB skips its 4-byte
        // data_size prefix while GLZ_RGB does not. The JPEG variants take their size from the
        // stream. Unknown types give null. preserveAlpha reaches only the BITMAP decoder.
        SKBitmap? bitmap = type switch
        {
            0 => codecs.DecodeBitmap(pixelData, (int)width, (int)height, preserveAlpha), // BITMAP
            101 => codecs.DecodeLzRgb(pixelData[4..], (int)width, (int)height),  // LZ_RGB (after its data_size)
            102 => codecs.DecodeLzRgb(pixelData, (int)width, (int)height),  // GLZ_RGB (same format que LZ_RGB after decode GLZ)
            107 => codecs.DecodeZlibGlzRgb(pixelData, (int)width, (int)height), // ZLIB_GLZ_RGB
            1 => codecs.DecodeQuic(pixelData, (int)width, (int)height),  // QUIC
            109 => codecs.DecodeLz4(pixelData, (int)width, (int)height),  // LZ4
            105 => codecs.DecodeJpeg(pixelData),         // JPEG
            108 => codecs.DecodeJpegAlpha(pixelData),    // JPEG_ALPHA
            100 => DecodeLzPltImage(pixelData),          // LZ_PLT
            104 => DecodeSurfaceImage(pixelData),         // SURFACE
            _ => null
        };

        // Cache the decoded image if the CACHE_ME flag is set
        if (bitmap != null && id != 0 && (flags & 5) != 0)
            spice.CacheImage(id, bitmap);

        // The store just above runs when the bitmap is non-null, the id is nonzero and flag bit 0
        // or bit 2 is set (mask 5). Either way, a freshly decoded bitmap is returned with isCached
        // = false.
        return (bitmap, false);
    }

    /// <summary>
    /// Image SPICE_IMAGE_TYPE_SURFACE: [4-byte surface_id].
    /// Refers to un canvas pixel existente en lugar de datos decodificables.
    /// </summary>
    private SKBitmap? DecodeSurfaceImage(ReadOnlySpan<byte> pixelData)
    {
        // Fewer than 4 bytes cannot hold a surface id.
        if (pixelData.Length < 4) return null;
        uint surface_id = BinaryPrimitives.ReadUInt32LittleEndian(pixelData);
        // A missing surface makes the ?. chain return null, so the caller draws nothing.
        var surface = spice.GetSurface(surface_id);
        return surface?.Bitmap.Copy(); // copy so the caller can dispose it safely
    }

    /// <summary>
    /// Decodes a SPICE_IMAGE_TYPE_LZ_PLT pixel part: flags(1) + data_size(4) + data/palette.
    /// Flags: PAL_CACHE_ME=1, PAL_FROM_CACHE=2.
    /// </summary>
    private SKBitmap? DecodeLzPltImage(ReadOnlySpan<byte> pixelData)
    {
        // 9 bytes is the smallest buffer either layout needs: the flags byte, the 4-byte data_size
        // and 4 more bytes.
        if (pixelData.Length < 9) return null;
        byte lzFlags = pixelData[0];
        // data_size(4), then either a cached palette id(8) or the data followed by pal_id(8) + nEntries(2) + entries(nEntries*4)
        uint dataSize = BinaryPrimitives.ReadUInt32LittleEndian(pixelData[1..]);
        // Bit 1 (value 2) means the palette is fetched by id. Bit 0 (value 1) asks for an inline
        // palette to be stored.
        bool palFromCache = (lzFlags & 2) != 0;
        bool palCacheMe = (lzFlags & 1) != 0;

        uint[] palette;
        int dataStart;

        // In this case bytes 5–12 hold the palette id and the indices start at byte 13. An id
        // missing from the cache yields null, so the image is not drawn.
        if (palFromCache)
        {
            if (pixelData.Length < 13) return null;
            ulong palId = BinaryPrimitives.ReadUInt64LittleEndian(pixelData[5..]);
            dataStart = 13;
            var cached = spice.GetCachedPalette(palId);
            if (cached == null) return null;
            palette = cached;
        }
        else
        {
            // Inline case: the indices start at byte 9 and bytes 5–8 are not read. The palette
            // follows the indices. For example, a data_size of 100 puts the palette id at 109, the
            // entry count at 117 and the entries from 119.
            dataStart = 9;
            int palOff = dataStart + (int)dataSize;
            if (palOff + 10 > pixelData.Length) return null;
            ulong palId = BinaryPrimitives.ReadUInt64LittleEndian(pixelData[palOff..]);
            var nEntries = BinaryPrimitives.ReadUInt16LittleEndian(pixelData[(palOff + 8)..]);
            // Every entry must fit. With 16 entries and data_size 100, the buffer needs 119 + 64 =
            // 183 bytes or the image is dropped.
            if (palOff + 10 + nEntries * 4 > pixelData.Length) return null;
            palette = new uint[nEntries];
            for (int i = 0; i < nEntries; i++)
                palette[i] = BinaryPrimitives.ReadUInt32LittleEndian(pixelData[(palOff + 10 + i * 4)..]);
            // The palette is stored only when PAL_CACHE_ME is set and the id is nonzero. Later
            // FROM_CACHE images can then reuse it.
            if (palCacheMe && palId != 0) spice.CachePalette(palId, palette);
        }

        // This check covers both branches: the index run must lie inside the buffer before it is
        // sliced.
        if (dataStart + (int)dataSize > pixelData.Length) return null;
        ReadOnlySpan<byte> indices = pixelData.Slice(dataStart, (int)dataSize);

        // Mapping indices through the palette to pixels is left to the codec.
        return codecs.DecodeLzPlt(indices, palette);
    }

    /// <summary>
    /// Applies a mask over the srcArea part of a bitmap.
    /// maskFlags bit 0: INVERT.
    /// maskPosX/maskPosY: offset del origen del mask relativo a srcArea.left/srcArea.top.
    /// The mask is a decoded 32-bit bitmap; a pixel counts as set when its alpha is above zero.
    /// </summary>
    private unsafe SKBitmap? ApplyMask(SKBitmap source, SpiceRect srcArea, SKBitmap mask, byte maskFlags, int maskPosX, int maskPosY)
    {
        // The result has exactly the size of srcArea. An empty or negative area returns null, and
        // every caller then skips the draw.
        int width = srcArea.Width;
        int height = srcArea.Height;
        if (width <= 0 || height <= 0) return null;

        // The result is always BGRA premultiplied, so a cleared pixel (all zero bytes) is fully
        // transparent.
        var result = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
        bool invert = (maskFlags & 1) != 0; // SPICE_MASK_FLAGS_INVERT

        // Raw pointers are used. The loops index source, result and mask as 4 bytes per pixel,
        // with rows exactly width × 4 bytes apart.
        byte* srcPixels = (byte*)source.GetPixels().ToPointer();
        byte* dstPixels = (byte*)result.GetPixels().ToPointer();
        byte* maskPixels = (byte*)mask.GetPixels().ToPointer();

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Source pixels are read at srcArea's absolute position. Positions outside the
                // source bitmap become transparent without consulting the mask.
                int absX = srcArea.left + x;
                int absY = srcArea.top + y;
                int dstIdx = (y * width + x) * 4;

                if (absX < 0 || absX >= source.Width || absY < 0 || absY >= source.Height)
                {
                    dstPixels[dstIdx + 0] = 0;
                    dstPixels[dstIdx + 1] = 0;
                    dstPixels[dstIdx + 2] = 0;
                    dstPixels[dstIdx + 3] = 0;
                    continue;
                }

                int srcIdx = (absY * source.Width + absX) * 4;
                dstPixels[dstIdx + 0] = srcPixels[srcIdx];
                dstPixels[dstIdx + 1] = srcPixels[srcIdx + 1];
                dstPixels[dstIdx + 2] = srcPixels[srcIdx + 2];
                dstPixels[dstIdx + 3] = srcPixels[srcIdx + 3];

                // The mask is sampled relative to the result pixel, shifted by the mask position.
                // For example, with maskPosX = 2, result column 0 reads mask column 2.
                int maskX = x + maskPosX;
                int maskY = y + maskPosY;

                bool maskBit = false;
                // Mask pixels outside the mask bitmap count as unset. Only a nonzero alpha byte
                // counts as set.
                if (maskX >= 0 && maskX < mask.Width && maskY >= 0 && maskY < mask.Height)
                {
                    int maskIdx = (maskY * mask.Width + maskX) * 4;
                    maskBit = maskPixels[maskIdx + 3] > 0;
                }

                // With INVERT, set and unset swap. An out-of-range mask position then keeps the
                // source pixel.
                if (invert) maskBit = !maskBit;

                // Unset pixels are cleared to transparent. Drawn with SrcOver or Difference, they
                // leave the destination unchanged.
                if (!maskBit)
                {
                    dstPixels[dstIdx + 0] = 0;
                    dstPixels[dstIdx + 1] = 0;
                    dstPixels[dstIdx + 2] = 0;
                    dstPixels[dstIdx + 3] = 0;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Clamps the requested source area to the bitmap. For example, srcArea (left −5, top 0, right
    /// 50, bottom 20) on a 40×30 bitmap gives (0, 0, 40, 20).
    /// </summary>
    private static SKRect ComputeSrcRect(SpiceRect srcArea, SKBitmap bitmap)
    {
        var rect = new SKRect(
            Math.Clamp(srcArea.left, 0, bitmap.Width),
            Math.Clamp(srcArea.top, 0, bitmap.Height),
            Math.Clamp(srcArea.right, 0, bitmap.Width),
            Math.Clamp(srcArea.bottom, 0, bitmap.Height));
        // If clamping leaves no width or height, as with an all-zero area or one lying fully
        // outside, the whole bitmap is used instead.
        if (rect.Width <= 0 || rect.Height <= 0)
            rect = new SKRect(0, 0, bitmap.Width, bitmap.Height);
        return rect;
    }

    /// <summary>
    /// Maps the same type codes as LogImageStats to shorter labels. Unknown codes are shown with a
    /// "?" prefix.
    /// </summary>
    private static string ImageTypeName(byte type) => type switch
    {
        0   => "BITMAP",  1 => "QUIC",
        101 => "LZ_RGB", 100 => "LZ_PLT", 102 => "GLZ_RGB", 107 => "ZLIB_GLZ",
        109 => "LZ4",    105 => "JPEG",   108 => "JPEG_A",  103 => "CACHE",
        106 => "CACHE_LL", 104 => "SURFACE",
        _   => $"?{type}"
    };

    #endregion

    #region Draw Commands

    /// <summary>DRAW_BLEND - copies the source (Src), or the masked source with SrcOver when a mask is present.</summary>
    public void ProcessDrawBlend(ReadOnlySpan<byte> data)
    {
        try
        {
            // Buffers under 25 bytes are rejected; the surface id, bbox and clip type byte alone
            // take 21.
            if (data.Length < 25) return;
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            // Rects arrive as top, left, bottom, right (see ReadRect).
            var destRect = ReadRect(data[off..]);
            off += 16;

            // Only the clip descriptor is inline. The returned offset points past it, and any rect
            // list is read from its own offset within data.
            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // 36 bytes covers the source offset (4), source area (16), rop (2), scale mode (1),
            // mask flags (1), mask position (8) and mask offset (4).
            if (off + 36 > data.Length) return;

            // Image and mask offsets are byte positions counted from the start of data.
            uint dataOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var srcArea = ReadRect(data[off..]);
            off += 16;

            off += 2; // rop descriptor (unused)
            off += 1; // scale mode (unused)

            // SPICE_QMASK struct: flags(1) + pos(8) + bitmap offset(4)
            byte maskFlags = data[off]; // SPICE_MASK_FLAGS: bit 0 = INVERT
            off += 1;
            int maskPosX = BinaryPrimitives.ReadInt32LittleEndian(data[off..]);
            int maskPosY = BinaryPrimitives.ReadInt32LittleEndian(data[(off + 4)..]);
            off += 8;
            uint maskOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);

            // A zero or out-of-range source offset means there is no image to draw.
            if (dataOffset == 0 || dataOffset >= data.Length) return;
            ReadOnlySpan<byte> imageData = data[(int)dataOffset..];

            // The bbox's right and bottom edges, floored at 1, are passed as the surface width and
            // height.
            int w = Math.Max(destRect.right, 1);
            int h = Math.Max(destRect.bottom, 1);
            // The surface is fetched before decoding, so a missing surface returns without any
            // decode work.
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) return;

            // Decode source image
            var (srcBitmap, srcIsCached) = DecodeImageRaw(imageData);
            if (srcBitmap == null) return;

            // The clamped source rect is used by both the masked and the unmasked path.
            var srcRect = ComputeSrcRect(srcArea, srcBitmap);
            var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);

            // The canvas wraps the surface bitmap directly, so drawing changes the surface in
            // place. It is disposed when the method exits.
            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);

            // If mask data present: apply mask then draw with SrcOver
            SKBitmap? maskBitmap = null;
            bool maskIsCached = false;
            // The mask is a second image descriptor inside the same buffer. An offset of 0 means
            // no mask.
            if (maskOffset != 0 && maskOffset < data.Length)
            {
                (maskBitmap, maskIsCached) = DecodeImageRaw(data[(int)maskOffset..]);
            }

            if (maskBitmap != null)
            {
                // The clamped float rect is turned back into ints so the mask crops exactly the
                // pixels the unmasked path would sample.
                var srcR = new SpiceRect
                {
                    top = (int)srcRect.Top, left = (int)srcRect.Left,
                    bottom = (int)srcRect.Bottom, right = (int)srcRect.Right
                };
                // The masked result is already cropped to the source rect. It is therefore
                // stretched whole into dstRect with SrcOver, and cleared pixels keep what the
                // surface had.
                var masked = ApplyMask(srcBitmap, srcR, maskBitmap, maskFlags, maskPosX, maskPosY);
                if (masked != null)
                {
                    canvas.DrawBitmap(masked, dstRect, PaintSrcOver);
                    masked.Dispose();
                }
            }
            else
            {
                // Src replaces destination pixels, so even transparent source pixels overwrite the
                // surface.
                canvas.DrawBitmap(srcBitmap, srcRect, dstRect, PaintSrc);
            }

            // The clip is restored before cleanup. Bitmaps that came from the cache are not
            // disposed.
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!srcIsCached) srcBitmap.Dispose();
            if (!maskIsCached && maskBitmap != null) maskBitmap.Dispose();
            spice.NotifyFrameReady();
        }
        catch (Exception ex)
        {
            // Any exception, such as a read past the end of a truncated buffer, ends this command
            // after its message is logged.
            Log("[Display] DRAW_BLEND erreur: {0}", ex.Message);
        }
    }

    /// <summary>DRAW_ROP3 - approximation: traite como DRAW_COPY simple.</summary>
    public void ProcessDrawRop3(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var destRect = ReadRect(data[off..]);
            off += 16;

            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // The source offset and source area must both be present.
            if (off + 20 > data.Length) return; // SrcBitmap(4) + SrcArea(16)
            uint srcOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var srcArea = ReadRect(data[off..]);
            off += 16;
            // The brush type decides how far to skip: 4 bytes for solid, 12 for pattern, nothing
            // for other types. Neither the brush nor the rop changes how the source is drawn.
            if (off >= data.Length) return;
            byte brushType = data[off]; off++; // SPICE_BRUSH_TYPE
            // SPICE_BRUSH: SOLID=1 → [4 byte color]; PATTERN=2 → [12 bytes]
            if (brushType == 1) off += 4; // SPICE_BRUSH_SOLID: uint32 color
            else if (brushType == 2) off += 12; // SPICE_BRUSH_PATTERN
            off += 2; // ropDesc (ignored)

            // A zero or out-of-range source offset means there is no image.
            if (srcOffset == 0 || srcOffset >= data.Length) return;
            ReadOnlySpan<byte> imageData = data[(int)srcOffset..];

            // Unlike DRAW_BLEND, this decodes before fetching the surface, so the bitmap is
            // disposed if the surface is missing.
            var (bitmap, isCached) = DecodeImageRaw(imageData);
            if (bitmap == null) return;

            int w = Math.Max(destRect.right, 1);
            int h = Math.Max(destRect.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null)
            {
                if (!isCached) bitmap.Dispose();
                return;
            }

            var srcRect = ComputeSrcRect(srcArea, bitmap);
            var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);
            // The default paint blends with SrcOver, so source alpha is respected here, unlike the
            // Src copy in DRAW_BLEND.
            canvas.DrawBitmap(bitmap, srcRect, dstRect);
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!isCached) bitmap.Dispose();

            spice.NotifyFrameReady();
        }
        catch (Exception ex)
        {
            Log("[Display] DRAW_ROP3 erreur: {0}", ex.Message);
        }
    }

    /// <summary>DRAW_FILL - dibuja un brush SOLID en un area del surface.</summary>
    public void ProcessDrawFill(ReadOnlySpan<byte> data)
    {
        // This length check runs before the try, so it is the one check here that never reaches
        // the error log.
        if (data.Length < 24) return;
        try
        {
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var fillRect = ReadRect(data[off..]);
            off += 16;

            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // The brush follows the clip. Its end offset becomes the start of the fore and back
            // mode bytes.
            var (brushType, brushColor, brushOffset) = ReadBrush(data, off);
            off = brushOffset;

            // The two mode bytes are skipped only when present, so a buffer ending after the brush
            // still draws.
            if (off + 2 <= data.Length) off += 2; // fore/back modes

            // Solo leer mask_offset si los bytes están disponibles
            byte maskFlags = 0;
            int maskPosX2 = 0, maskPosY2 = 0;
            uint maskOffset = 0;
            // The 13-byte mask (flags, x, y, offset) is read only when all of it is present.
            // Otherwise the fill is unmasked.
            if (off + 13 <= data.Length)
            {
                maskFlags = data[off]; off += 1;
                maskPosX2 = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskPosY2 = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            }

            int w = Math.Max(fillRect.right, 1);
            int h = Math.Max(fillRect.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) return;

            // Only a SOLID brush draws. Any other brush type returns without drawing or notifying.
            if (brushType == 1)
            {
                // SOLID: llena el area with the brush color, optionally masked
                var color = ColorFromUint32(brushColor);
                using var canvas = new SKCanvas(surface.Bitmap);
                int clipSaved = ApplyClip(canvas, clipRects);
                SKBitmap? maskBitmap = null;
                bool maskIsCached = false;
                if (maskOffset != 0 && maskOffset < data.Length)
                    (maskBitmap, maskIsCached) = DecodeImageRaw(data[(int)maskOffset..]);

                if (maskBitmap != null)
                {
                    // Crear bitmap temporal with the color filled and apply the mask
                    int fw = fillRect.Width;
                    int fh = fillRect.Height;
                    if (fw > 0 && fh > 0)
                    {
                        var tmp = new SKBitmap(fw, fh, SKColorType.Bgra8888, SKAlphaType.Premul);
                        using (var tCanvas = new SKCanvas(tmp)) { tCanvas.Clear(color); }
                        var maskArea = new SpiceRect { left = 0, top = 0, right = fw, bottom = fh };
                        var masked = ApplyMask(tmp, maskArea, maskBitmap, maskFlags, maskPosX2, maskPosY2);
                        tmp.Dispose();
                        if (masked != null)
                        {
                            canvas.DrawBitmap(masked,
                                new SKRect(fillRect.left, fillRect.top, fillRect.right, fillRect.bottom),
                                PaintSrcOver);
                            masked.Dispose();
                        }
                    }
                }
                else
                {
                    // Without a mask, the fill is a plain opaque rectangle drawn with a default
                    // paint.
                    using var paint = new SKPaint { Color = color };
                    canvas.DrawRect(fillRect.left, fillRect.top, fillRect.Width, fillRect.Height, paint);
                }

                if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
                if (!maskIsCached && maskBitmap != null) maskBitmap.Dispose();
                spice.NotifyFrameReady();
            }
        }
        catch (Exception ex)
        {
            Log("[Display] DRAW_FILL erreur: {0}", ex.Message);
        }
    }


    /// <summary>
    /// Processa SPICE_MSG_DISPLAY_DRAW_ALPHA_BLEND.
    /// Structure: Drawable header + alpha(1) + src offset(4) + src area(16).
    /// </summary>
    public void ProcessDrawAlphaBlend(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var destRect = ReadRect(data[off..]);
            off += 16;

            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // Fields:
            // - uint32 surface_id (4)
            // - Rect bbox (16)
            // - Clip (1 + optional)
            // - uint8 alpha (1)
            // - uint32 src_bitmap offset (4) + Rect src_area (16)
            if (off + 1 > data.Length) return;
            // The global alpha factor, from 0 (invisible) to 255 (the bitmap's own alpha only).
            byte alpha = data[off]; off++; // alpha es el factor

            if (off + 20 > data.Length) return; // src offset(4) + src area(16)
            uint srcOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var srcArea = ReadRect(data[off..]);
            off += 16;

            if (srcOffset == 0 || srcOffset >= data.Length) return;
            ReadOnlySpan<byte> imageData = data[(int)srcOffset..];

            // Decode the source image
            var (bitmap, isCached) = DecodeImageRaw(imageData, preserveAlpha: true);
            if (bitmap == null) return;

            int w = Math.Max(destRect.right, 1);
            int h = Math.Max(destRect.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null)
            {
                if (!isCached) bitmap.Dispose();
                return;
            }

            // Draw with SrcOver + global alpha factor applied via paint.Color alpha channel
            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);
            using var paint = new SKPaint();
            paint.BlendMode = SKBlendMode.SrcOver;
            // The paint color's alpha scales the bitmap's alpha as it is drawn. For example, alpha
            // 128 composites an opaque pixel at about half strength. At 255 the paint keeps its
            // default opaque color.
            if (alpha < 255)
                paint.Color = new SKColor(0xFF, 0xFF, 0xFF, alpha);

            // The clamping and whole-bitmap fallback match ComputeSrcRect.
            var srcClamped = new SKRect(
                Math.Clamp(srcArea.left, 0, bitmap.Width),
                Math.Clamp(srcArea.top, 0, bitmap.Height),
                Math.Clamp(srcArea.right, 0, bitmap.Width),
                Math.Clamp(srcArea.bottom, 0, bitmap.Height));
            if (srcClamped.Width <= 0 || srcClamped.Height <= 0)
                srcClamped = new SKRect(0, 0, bitmap.Width, bitmap.Height);

            var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);
            canvas.DrawBitmap(bitmap, srcClamped, dstRect, paint);
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!isCached) bitmap.Dispose();

            spice.NotifyFrameReady();
        }
        catch (Exception ex)
        {
            Log("[Display] DRAW_ALPHA_BLEND erreur: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Processa SPICE_MSG_DISPLAY_DRAW_COMPOSITE.
    /// Reads the effect flags and the source image offset, then draws the source image.
    /// </summary>
    public void ProcessDrawComposite(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var destRect = ReadRect(data[off..]);
            off += 16;

            // base Drawable = surface_id(4)+bbox(16)+clip(1+opt)
            // then: effect_flags(4) + src offset(4)
            // then (optional): composite data according to the effect flags
            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // After the clip come the effect flags (4 bytes) and the source offset (4 bytes). Both
            // must be present.
            if (off >= data.Length) return;
            int effectFlags = 0;
            uint srcOffset = 0;

            if (off + 4 > data.Length) return;
            effectFlags = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            if (off + 4 > data.Length) return;
            srcOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;

            // Flag bits 19, 20 and 21 each add an optional field of 4, 24 and 24 bytes. Only the
            // source image is drawn.
            if ((effectFlags & (1 << 19)) != 0) off += 4;
            if ((effectFlags & (1 << 20)) != 0) off += 24;
            if ((effectFlags & (1 << 21)) != 0) off += 24;

            // A zero or out-of-range source offset means there is nothing to draw. Otherwise the
            // whole decoded image is stretched into destRect, with no source area or blend mode
            // applied.
            if (srcOffset == 0 || srcOffset >= data.Length) return;
            ReadOnlySpan<byte> imageData = data[(int)srcOffset..];

            // Delegate source drawing to ProcessImage
            ProcessImage(surfaceId, destRect, imageData, clipRects);
        }
        catch (Exception ex)
        {
            Log("[Display] DRAW_COMPOSITE erreur: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Wraps the draw in its own exception handler, so callers get a log entry rather than a thrown
    /// exception.
    /// </summary>
    private void ProcessImage(uint surfaceId, SpiceRect destRect, ReadOnlySpan<byte> imageData, SpiceRect[]? clipRects = null)
    {
        try { ProcessImageInternal(surfaceId, destRect, imageData, clipRects); }
        catch (Exception ex) { Log("[Display] ProcessImage erreur: {0}", ex.Message); }
    }

    private void ProcessImageInternal(uint surfaceId, SpiceRect destRect, ReadOnlySpan<byte> imageData, SpiceRect[]? clipRects = null)
    {

        // Same 18-byte header minimum as DecodeImageRaw. Checking it first avoids touching the
        // surface for an unusable descriptor.
        if (imageData.Length < 18) return;

        // Obtain target surface canvas
        int w = Math.Max(destRect.right, 1);
        int h = Math.Max(destRect.bottom, 1);
        // The surface is fetched before decoding, so a missing surface skips the decode.
        var surface = spice.GetOrCreateSurface(surfaceId, w, h);
        if (surface?.Bitmap == null) return;

        var (decodedImage, isCached) = DecodeImageRaw(imageData);
        if (decodedImage == null) return;

        // Draw this image over the surface
        using (var surfaceCanvas = new SKCanvas(surface.Bitmap))
        {
            int clipSaved = ApplyClip(surfaceCanvas, clipRects);
            var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);
            // A null paint draws with default SrcOver, stretching the full decoded bitmap to
            // dstRect.
            surfaceCanvas.DrawBitmap(decodedImage, dstRect, null);
            if (clipSaved >= 0) surfaceCanvas.RestoreToCount(clipSaved);
            if (!isCached) decodedImage.Dispose(); // don't dispose cached images
            spice.NotifyFrameReady();
        }
    }

    #endregion

    #region New DRAW commands

    /// <summary>
    /// Handle SPICE_MSG_DISPLAY_DRAW_COPY: same layout as DRAW_BLEND (source image, source area,
    /// rop, scale mode, mask), drawn the same way.
    /// </summary>
    public void ProcessDrawCopy(ReadOnlySpan<byte> data) => ProcessDrawBlend(data);

    /// <summary>
    /// Handle SPICE_MSG_DISPLAY_DRAW_OPAQUE — draws the source image like DRAW_COPY; the brush is not rendered.
    /// </summary>
    public void ProcessDrawOpaque(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;

            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            off += 4;
            var destRect = ReadRect(data[off..]);
            off += 16;
            var (clipOffset, clipRects) = ReadClip(data, off);
            off = clipOffset;

            // Only the source offset and area are read. The brush, rop and mask that follow are
            // not parsed.
            if (off + 20 > data.Length) return;
            uint srcOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var srcArea = ReadRect(data[off..]); off += 16;

            if (srcOffset == 0 || srcOffset >= data.Length) return;
            var (bitmap, cached) = DecodeImageRaw(data[(int)srcOffset..]);
            if (bitmap == null) return;

            int w = Math.Max(destRect.right, 1), h = Math.Max(destRect.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) { if (!cached) bitmap.Dispose(); return; }

            // The clamping and whole-bitmap fallback match ComputeSrcRect.
            var srcRect = new SKRect(
                Math.Clamp(srcArea.left, 0, bitmap.Width), Math.Clamp(srcArea.top, 0, bitmap.Height),
                Math.Clamp(srcArea.right, 0, bitmap.Width), Math.Clamp(srcArea.bottom, 0, bitmap.Height));
            if (srcRect.Width <= 0 || srcRect.Height <= 0) srcRect = new SKRect(0, 0, bitmap.Width, bitmap.Height);
            var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);
            // Drawn with the default SrcOver paint, like DRAW_ROP3.
            canvas.DrawBitmap(bitmap, srcRect, dstRect);
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!cached) bitmap.Dispose();
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] DRAW_OPAQUE erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// Processes SPICE_MSG_DISPLAY_DRAW_TRANSPARENT.
    /// extra fields: src_color(4) + true_color(4) after src descriptor.
    /// </summary>
    public unsafe void ProcessDrawTransparent(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var destRect = ReadRect(data[off..]); off += 16;
            var (clipOffset2, clipRects2) = ReadClip(data, off);

            off = clipOffset2;

            // Layout after the clip: src_bitmap(4) · src_area(16) · src_color(4) · true_color(4)
            if (off + 24 > data.Length) return;
            uint srcOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var srcArea = ReadRect(data[off..]); off += 16;

            // Pixels of the source matching true_color become transparent.
            off += 4; // skip src_color
            // If the buffer ends right after src_color, true_color stays 0.
            uint trueColor = 0;
            if (off + 4 <= data.Length)
                trueColor = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);

            if (srcOffset == 0 || srcOffset >= data.Length) return;
            // preserveAlpha keeps the decoded alpha. Every pixel that survives the keying is still
            // forced opaque below.
            var (bitmap, cached) = DecodeImageRaw(data[(int)srcOffset..], preserveAlpha: true);
            if (bitmap == null) return;

            int w = Math.Max(destRect.right, 1), h = Math.Max(destRect.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) { if (!cached) bitmap.Dispose(); return; }

            // Temporary color-keyed bitmap: pixels equal to trueColor become transparent
            byte ktR = (byte)(trueColor), ktG = (byte)(trueColor >> 8), ktB = (byte)(trueColor >> 16);
            // The keyed copy has the source's size. The cached source bitmap is therefore never
            // modified.
            var keyed = new SKBitmap(bitmap.Width, bitmap.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
            {
                byte* srcP = (byte*)bitmap.GetPixels().ToPointer();
                byte* dstP = (byte*)keyed.GetPixels().ToPointer();
                // Pixels are walked as one contiguous run of 4-byte entries, width × height long.
                int total = bitmap.Width * bitmap.Height;
                for (int i = 0; i < total; i++)
                {
                    int idx = i * 4;
                    if (srcP[idx] == ktR && srcP[idx + 1] == ktG && srcP[idx + 2] == ktB)
                    {
                        // A match on all three bytes gives a fully transparent pixel. Any other
                        // pixel keeps its three color bytes and gets alpha 255.
                        dstP[idx] = dstP[idx + 1] = dstP[idx + 2] = dstP[idx + 3] = 0;
                    }
                    else
                    {
                        dstP[idx] = srcP[idx]; dstP[idx + 1] = srcP[idx + 1]; dstP[idx + 2] = srcP[idx + 2]; dstP[idx + 3] = 255;
                    }
                }
            }

            using (var canvas = new SKCanvas(surface.Bitmap))
            {
                int clipSaved = ApplyClip(canvas, clipRects2);
                var srcRect = new SKRect(
                    Math.Clamp(srcArea.left, 0, keyed.Width), Math.Clamp(srcArea.top, 0, keyed.Height),
                    Math.Clamp(srcArea.right, 0, keyed.Width), Math.Clamp(srcArea.bottom, 0, keyed.Height));
                if (srcRect.Width <= 0 || srcRect.Height <= 0) srcRect = new SKRect(0, 0, keyed.Width, keyed.Height);
                var dstRect = new SKRect(destRect.left, destRect.top, destRect.right, destRect.bottom);
                // SrcOver lets the keyed-out pixels show the existing surface.
                canvas.DrawBitmap(keyed, srcRect, dstRect, PaintSrcOver);
                keyed.Dispose();
                if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
                if (!cached) bitmap.Dispose();
                spice.NotifyFrameReady();
            }
        }
        catch (Exception ex) { Log("[Display] DRAW_TRANSPARENT erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// Processes SPICE_MSG_DISPLAY_DRAW_STROKE — parses a byte-packed path and strokes it.
    /// The wire format includes LineAttr and Brush between the Drawable header and the path.
    /// </summary>
    public void ProcessDrawStroke(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var bbox = ReadRect(data[off..]); off += 16;

            var (clipOff, clipRects) = ReadClip(data, off);
            off = clipOff;

            // Layout:
            // surface_id(4) · bbox(16) · clip(1+opt)
            // path offset(4)
            // LineAttr:  flags(1) [+ style_nseg(1) + style ptr(4)]
            // Brush:     type(1) + color(4)[SOLID] / 12 bytes [PATTERN]
            if (off + 4 > data.Length) return;
            uint pathOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            // Line attributes are skipped, so the style does not affect the stroke.
            off = SkipLineAttr(data, off);

            // Only the brush's type and color are used. Nothing after the brush is read.
            var (brushType, brushColor, brushOffset) = ReadBrush(data, off);

            if (pathOffset == 0 || pathOffset >= data.Length) return;
            var pathData = data[(int)pathOffset..];

            // Decodificar SPICE_PATH: uint32 num_segments + segmentos [uint32 flags + uint32 num_points + [int32 x/16 + int32 y/16]...]
            if (pathData.Length < 4) return;
            // The path lives at its own offset within data: a segment count, then for each segment
            // flags, a point count and the points.
            uint numSegs = BinaryPrimitives.ReadUInt32LittleEndian(pathData);
            int pOff = 4;

            using var path = new SKPath();
            for (uint s = 0; s < numSegs; s++)
            {
                // A truncated segment header ends path building, and the segments read so far are
                // still stroked.
                if (pOff + 8 > pathData.Length) break;
                uint segFlags = BinaryPrimitives.ReadUInt32LittleEndian(pathData[pOff..]); pOff += 4;
                uint numPts = BinaryPrimitives.ReadUInt32LittleEndian(pathData[pOff..]); pOff += 4;

                bool begin = (segFlags & 0x1) != 0; // SPICE_PATH_BEGIN
                bool close = (segFlags & 0x8) != 0; // SPICE_PATH_CLOSE
                bool bezier = (segFlags & 0x10) != 0; // SPICE_PATH_BEZIER

                // The point count is capped by the bytes left, at 8 per point. For example, 10
                // points with 40 bytes remaining gives 5 points.
                int maxPts = (int)Math.Min(numPts, (uint)(pathData.Length - pOff) / 8);
                float[] ptsX = new float[maxPts], ptsY = new float[maxPts];
                for (int i = 0; i < maxPts; i++)
                {
                    int px = BinaryPrimitives.ReadInt32LittleEndian(pathData[pOff..]); pOff += 4;
                    int py = BinaryPrimitives.ReadInt32LittleEndian(pathData[pOff..]); pOff += 4;
                    // Coordinates are fixed point with 4 fractional bits, so a raw value of 168
                    // becomes 10.5 pixels.
                    ptsX[i] = px / 16f; ptsY[i] = py / 16f;
                }
                // Skipping the unread points moves pOff past the buffer end. The next segment
                // header check then stops the loop.
                int remaining = (int)numPts - maxPts;
                pOff += remaining * 8; // skip unparsed points if truncated

                int idx = 0;
                // MoveTo happens only with the BEGIN flag. Without it, the first point continues
                // from the path's current point.
                if (begin && maxPts > 0) { path.MoveTo(ptsX[0], ptsY[0]); idx = 1; }
                if (bezier)
                {
                    // Bezier points are taken in triples. For example, 7 points with BEGIN give
                    // MoveTo p0, then CubicTo p1–p3 and p4–p6. One or two leftover points are
                    // dropped.
                    for (; idx + 2 < maxPts; idx += 3)
                        path.CubicTo(ptsX[idx], ptsY[idx], ptsX[idx+1], ptsY[idx+1], ptsX[idx+2], ptsY[idx+2]);
                }
                else
                {
                    for (; idx < maxPts; idx++)
                        path.LineTo(ptsX[idx], ptsY[idx]);
                }
                if (close) path.Close();
            }

            // The surface is requested only after the path is built, so a bad path offset never
            // touches the surface store.
            int w = Math.Max(bbox.right, 1), h = Math.Max(bbox.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) { path.Dispose(); return; }

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);
            // The stroke is always 1 pixel wide and antialiased. A non-solid brush draws in black.
            using var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1,
                IsAntialias = true,
                Color = brushType == 1 ? ColorFromUint32(brushColor) : SKColors.Black
            };
            canvas.DrawPath(path, paint);
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] DRAW_STROKE erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// Processa SPICE_MSG_DISPLAY_DRAW_TEXT — renderiza glyph bitmaps no surface.
    /// </summary>
    public unsafe void ProcessDrawText(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 25) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var bbox = ReadRect(data[off..]); off += 16;

            var (clipOff, clipRects) = ReadClip(data, off);
            off = clipOff;

            // Strings pointer
            if (off + 4 > data.Length) return;
            // This is the offset of the string data within the buffer.
            uint strPtr = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;

            // back_area rect (16), then fore_brush and back_brush
            SpiceRect backArea = default;
            // The back area is read only when 16 bytes remain. Otherwise it stays empty and no
            // background is painted.
            if (off + 16 <= data.Length)
            {
                backArea = ReadRect(data[off..]);
                off += 16;
            }

            // Read fore_brush for the color
            var (forBrushType, forBrushColor, forBrushEnd) = ReadBrush(data, off);
            off = forBrushEnd;
            var (backBrushType, backBrushColor, _) = ReadBrush(data, off);

            int w = Math.Max(bbox.right, 1), h = Math.Max(bbox.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) return;

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);

            // Fill the background area with a solid back brush
            if (backBrushType == 1 && backArea.Width > 0 && backArea.Height > 0)
            {
                // The background is filled before any glyph, and only for a solid back brush over
                // a non-empty area.
                using var backPaint = new SKPaint { Color = ColorFromUint32(backBrushColor) };
                canvas.DrawRect(backArea.left, backArea.top, backArea.Width, backArea.Height, backPaint);
            }

            // With no usable string, the background is still reported as a frame.
            if (strPtr == 0 || strPtr >= data.Length) { spice.NotifyFrameReady(); return; }
            var strData = data[(int)strPtr..];

            // SPICE_STRING: uint16 length + uint8 flags + glyphs
            if (strData.Length < 3) { spice.NotifyFrameReady(); return; }
            // The string header is a 2-byte glyph count followed by 1 flags byte. Glyph records
            // start at offset 3.
            ushort strLen = BinaryPrimitives.ReadUInt16LittleEndian(strData);
            byte strFlags = strData[2];
            int gOff = 3;

            // Handle font rendering pixel format based on flags
            int bytesPerGlyphPixel;
            // The flag bits are checked in order 0x1, 0x2, 0x4, and the first one set picks the
            // raster format. Vector strings draw no glyphs.
            if ((strFlags & 0x1) != 0) bytesPerGlyphPixel = 1;       // SPICE_STRING_FLAGS_RASTER_A1: 1bpp
            else if ((strFlags & 0x2) != 0) bytesPerGlyphPixel = 4;  // SPICE_STRING_FLAGS_RASTER_A4: 4bpp
            else if ((strFlags & 0x4) != 0) bytesPerGlyphPixel = 8;  // SPICE_STRING_FLAGS_RASTER_A8: 8bpp
            else { spice.NotifyFrameReady(); return; } // vectorial - not supported
            bool glyphTopDown = (strFlags & 0x8) != 0; // SPICE_STRING_FLAGS_TOP_DOWN

            // A non-solid fore brush gives black glyphs.
            var fgColor = forBrushType == 1 ? ColorFromUint32(forBrushColor) : SKColors.Black;
            byte fgR = fgColor.Red, fgG = fgColor.Green, fgB = fgColor.Blue;

            for (int gi = 0; gi < strLen; gi++)
            {
                // Each glyph needs its 20-byte header: x, y, 8 bytes that are not read, then width
                // and height. A truncated header ends the string.
                if (gOff + 20 > strData.Length) break;
                // Glyph header: x(4) + y(4) + 8 bytes + width(2) + height(2)
                int gx = BinaryPrimitives.ReadInt32LittleEndian(strData[gOff..]);
                int gy = BinaryPrimitives.ReadInt32LittleEndian(strData[(gOff + 4)..]);
                ushort glW = BinaryPrimitives.ReadUInt16LittleEndian(strData[(gOff + 16)..]);
                ushort glH = BinaryPrimitives.ReadUInt16LittleEndian(strData[(gOff + 18)..]);
                gOff += 20;

                // Row sizes in bytes: for A1, width 10 gives 2; for A4, width 5 gives 3; for A8
                // the width itself.
                int rowBytesGlyph = bytesPerGlyphPixel switch
                {
                    1 => (glW + 7) / 8,
                    4 => (glW + 1) / 2,
                    _ => glW
                };
                int rasterSize = rowBytesGlyph * glH;
                // A raster running past the buffer ends the string, and glyphs already drawn stay.
                if (gOff + rasterSize > strData.Length) break;
                // Zero-sized glyphs draw nothing but still skip their raster bytes.
                if (glW <= 0 || glH <= 0) { gOff += rasterSize; continue; }

                // Each glyph gets its own premultiplied bitmap, which is disposed at the end of
                // the iteration.
                using var glyphBmp = new SKBitmap(glW, glH, SKColorType.Bgra8888, SKAlphaType.Premul);
                var rasterData = strData.Slice(gOff, rasterSize);

                byte* gp = (byte*)glyphBmp.GetPixels().ToPointer();
                int bytesPerRow = bytesPerGlyphPixel switch { 1 => (glW + 7) / 8, 4 => (glW + 1) / 2, _ => glW };
                for (int row = 0; row < glH; row++)
                {
                    // bottom-up by default; TOP_DOWN flag indicates top-down rows
                    int srcRow = glyphTopDown ? row : glH - 1 - row;
                    for (int col = 0; col < glW; col++)
                    {
                        byte alpha;
                        if (bytesPerGlyphPixel == 1)
                        {
                            // A1 bits are read most significant first. For example, column 9 is
                            // byte 1, bit 6.
                            int byteIdx = srcRow * bytesPerRow + col / 8;
                            int bitIdx = 7 - (col % 8);
                            alpha = (byte)(((rasterData[byteIdx] >> bitIdx) & 1) * 255);
                        }
                        else if (bytesPerGlyphPixel == 4)
                        {
                            int byteIdx = srcRow * bytesPerRow + col / 2;
                            // Even columns use the high nibble. Multiplying by 17 maps 0–15 onto
                            // 0–255 (15 × 17 = 255).
                            alpha = col % 2 == 0
                                ? (byte)((rasterData[byteIdx] >> 4) * 17)
                                : (byte)((rasterData[byteIdx] & 0x0F) * 17);
                        }
                        else
                        {
                            alpha = rasterData[srcRow * glW + col];
                        }
                        // Color is premultiplied by coverage to suit the Premul bitmap. For
                        // example, red 200 at alpha 128 is stored as 100.
                        int outIdx = (row * glW + col) * 4;
                        gp[outIdx + 0] = (byte)(fgB * alpha / 255);
                        gp[outIdx + 1] = (byte)(fgG * alpha / 255);
                        gp[outIdx + 2] = (byte)(fgR * alpha / 255);
                        gp[outIdx + 3] = alpha;
                    }
                }
                // The glyph is placed with its top-left at (gx, gy), unscaled, and blended with
                // SrcOver.
                canvas.DrawBitmap(glyphBmp, (float)gx, (float)gy, PaintSrcOver);
                gOff += rasterSize;
            }

            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] DRAW_TEXT erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// SPICE_MSG_DISPLAY_DRAW_BLACKNESS — fills area black (with optional mask).
    /// SPICE_MSG_DISPLAY_DRAW_WHITENESS — fills area white (with optional mask).
    /// Both share the same structure: surface_id(4) + bbox(16) + clip(1+) + optional mask(13).
    /// </summary>
    public void ProcessDrawBlackness(ReadOnlySpan<byte> data) => ProcessDrawSolidColor(data, SKColors.Black, "BLACKNESS");
    /// <summary>
    /// Both commands forward here with a fixed color. cmdName is used only in the error log.
    /// </summary>
    public void ProcessDrawWhiteness(ReadOnlySpan<byte> data) => ProcessDrawSolidColor(data, SKColors.White, "WHITENESS");

    private void ProcessDrawSolidColor(ReadOnlySpan<byte> data, SKColor color, string cmdName)
    {
        try
        {
            // surface_id(4) + bbox(16) + clip(1) = 21 bytes mínimo
            if (data.Length < 21) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var bbox = ReadRect(data[off..]); off += 16;
            var (clipOff, clipRects) = ReadClip(data, off);
            off = clipOff;

            byte maskFlags = 0;
            int maskPosX = 0, maskPosY = 0;
            uint maskOffset = 0;
            // The optional 13-byte mask is read only when all of it is present, as in DRAW_FILL.
            if (off + 13 <= data.Length)
            {
                maskFlags = data[off]; off += 1;
                maskPosX = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskPosY = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            }

            int w = Math.Max(bbox.right, 1), h = Math.Max(bbox.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) return;

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);

            SKBitmap? maskBitmap = null;
            bool maskIsCached = false;
            if (maskOffset != 0 && maskOffset < data.Length)
                (maskBitmap, maskIsCached) = DecodeImageRaw(data[(int)maskOffset..]);

            if (maskBitmap != null)
            {
                // As in DRAW_FILL, the masked fill goes through a bbox-sized temporary bitmap. The
                // mask position is relative to the bbox's top-left corner.
                int fw = bbox.Width, fh = bbox.Height;
                if (fw > 0 && fh > 0)
                {
                    var tmp = new SKBitmap(fw, fh, SKColorType.Bgra8888, SKAlphaType.Premul);
                    using (var tc = new SKCanvas(tmp)) { tc.Clear(color); }
                    var maskArea = new SpiceRect { left = 0, top = 0, right = fw, bottom = fh };
                    var masked = ApplyMask(tmp, maskArea, maskBitmap, maskFlags, maskPosX, maskPosY);
                    tmp.Dispose();
                    if (masked != null)
                    {
                        canvas.DrawBitmap(masked,
                            new SKRect(bbox.left, bbox.top, bbox.right, bbox.bottom),
                            PaintSrcOver);
                        masked.Dispose();
                    }
                }
            }
            else
            {
                // Without a mask, the whole bbox is filled with the opaque color.
                using var paint = new SKPaint { Color = color };
                canvas.DrawRect(bbox.left, bbox.top, bbox.Width, bbox.Height, paint);
            }

            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!maskIsCached && maskBitmap != null) maskBitmap.Dispose();
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] DRAW_{0} erreur: {1}", cmdName, ex.Message); }
    }

    /// <summary>SPICE_MSG_DISPLAY_DRAW_INVERS — inverts the area (difference with white), optionally masked.</summary>
    public void ProcessDrawInvers(ReadOnlySpan<byte> data)
    {
        try
        {
            if (data.Length < 21) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var bbox = ReadRect(data[off..]); off += 16;
            var (clipOff, clipRects) = ReadClip(data, off);
            off = clipOff;

            byte maskFlags = 0;
            int maskPosX = 0, maskPosY = 0;
            uint maskOffset = 0;
            if (off + 13 <= data.Length)
            {
                maskFlags = data[off]; off += 1;
                maskPosX = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskPosY = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
                maskOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]);
            }

            int w = Math.Max(bbox.right, 1), h = Math.Max(bbox.bottom, 1);
            var surface = spice.GetOrCreateSurface(surfaceId, w, h);
            if (surface?.Bitmap == null) return;

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);

            SKBitmap? maskBitmap = null;
            bool maskIsCached = false;
            if (maskOffset != 0 && maskOffset < data.Length)
                (maskBitmap, maskIsCached) = DecodeImageRaw(data[(int)maskOffset..]);

            if (maskBitmap != null)
            {
                int fw = bbox.Width, fh = bbox.Height;
                if (fw > 0 && fh > 0)
                {
                    var tmp = new SKBitmap(fw, fh, SKColorType.Bgra8888, SKAlphaType.Premul);
                    // The temporary bitmap is white, so the pixels the mask keeps act as full
                    // inverters.
                    using (var tc = new SKCanvas(tmp)) { tc.Clear(SKColors.White); }
                    var maskArea = new SpiceRect { left = 0, top = 0, right = fw, bottom = fh };
                    var masked = ApplyMask(tmp, maskArea, maskBitmap, maskFlags, maskPosX, maskPosY);
                    tmp.Dispose();
                    if (masked != null)
                    {
                        // With Difference, each kept white pixel turns a destination channel into
                        // 255 minus itself; for example, 0x30 becomes 0xCF. Cleared mask pixels
                        // leave the destination unchanged.
                        using var invPaint = new SKPaint { BlendMode = SKBlendMode.Difference };
                        canvas.DrawBitmap(masked,
                            new SKRect(bbox.left, bbox.top, bbox.right, bbox.bottom),
                            invPaint);
                        masked.Dispose();
                    }
                }
            }
            else
            {
                // INVERS without mask: difference with white over the whole area
                using var paint = new SKPaint { Color = new SKColor(0xFF, 0xFF, 0xFF, 255), BlendMode = SKBlendMode.Difference };
                // An opaque white rectangle drawn with Difference inverts every channel in the
                // bbox.
                canvas.DrawRect(bbox.left, bbox.top, bbox.Width, bbox.Height, paint);
            }

            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            if (!maskIsCached && maskBitmap != null) maskBitmap.Dispose();
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] DRAW_INVERS erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// SPICE_MSG_DISPLAY_DRAW_COPY_BITS — copies an area of the surface to the bbox position.
    /// Structure: surface_id(4) + bbox(16) + clip(1+) + SpicePoint src_pos(8)
    /// </summary>
    public unsafe void ProcessCopyBits(ReadOnlySpan<byte> data)
    {
        try
        {
            // 29 bytes is the surface id, bbox and clip type byte, plus the 8-byte source point.
            if (data.Length < 29) return;
            int off = 0;
            uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[off..]); off += 4;
            var bbox = ReadRect(data[off..]); off += 16;
            var (clipOff, clipRects) = ReadClip(data, off);
            off = clipOff;

            if (off + 8 > data.Length) return;
            int srcX = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;
            int srcY = BinaryPrimitives.ReadInt32LittleEndian(data[off..]); off += 4;

            // GetSurface is used rather than GetOrCreateSurface, so a missing surface means
            // nothing is copied.
            var surface = spice.GetSurface(surfaceId);
            if (surface?.Bitmap == null) return;

            // The bbox size is the copy size, and an empty bbox copies nothing.
            int w = bbox.Width, h = bbox.Height;
            if (w <= 0 || h <= 0) return;

            // bitmap temporal de la area fuente
            var tempBmp = new SKBitmap(w, h, surface.Bitmap.ColorType, surface.Bitmap.AlphaType);

            // Pixels are staged in a temporary bitmap with the surface's color type. This way,
            // overlapping source and destination areas in the same bitmap read the original
            // pixels.
            byte* surfPixels = (byte*)surface.Bitmap.GetPixels().ToPointer();
            byte* tmpPixels = (byte*)tempBmp.GetPixels().ToPointer();
            // Row strides come from RowBytes. Column offsets assume 4 bytes per pixel.
            int surfStride = surface.Bitmap.RowBytes;
            int tmpStride = tempBmp.RowBytes;
            int surfWidth = surface.Bitmap.Width;

            // Horizontal part of the source area that lies inside the surface
            long colStartL = Math.Max(0L, -(long)srcX);
            // Only the columns that fall inside the surface are copied. For example, srcX = −3, w
            // = 10 and a surface width of 100 copy temp columns 3–9 from surface columns 0–6.
            long colEndL = Math.Min((long)w, (long)surfWidth - srcX);
            if (colEndL > colStartL)
            {
                int colStart = (int)colStartL;
                int colEnd = (int)colEndL;
                int copyBytes = (colEnd - colStart) * 4;
                for (int row = 0; row < h; row++)
                {
                    long srcRow = (long)srcY + row;
                    // Source rows above or below the surface are skipped. Those temp rows stay as
                    // allocated.
                    if (srcRow < 0 || srcRow >= surface.Bitmap.Height) continue;
                    long srcOff = srcRow * surfStride + ((long)srcX + colStart) * 4;
                    long dstOff = (long)row * tmpStride + colStart * 4L;
                    // The destination size passed is the bytes left in that temp row from
                    // colStart. The copy length covers only the in-range columns.
                    Buffer.MemoryCopy(surfPixels + srcOff, tmpPixels + dstOff, tmpStride - colStart * 4L, copyBytes);
                }
            }

            using var canvas = new SKCanvas(surface.Bitmap);
            int clipSaved = ApplyClip(canvas, clipRects);
            // The temp bitmap has the bbox's size, so it lands 1:1. Src overwrites the
            // destination, including alpha.
            canvas.DrawBitmap(tempBmp, new SKRect(bbox.left, bbox.top, bbox.right, bbox.bottom), PaintSrc);
            tempBmp.Dispose();
            if (clipSaved >= 0) canvas.RestoreToCount(clipSaved);
            spice.NotifyFrameReady();
        }
        catch (Exception ex) { Log("[Display] COPY_BITS erreur: {0}", ex.Message); }
    }

    /// <summary>
    /// Decodes SpiceClip — for SPICE_CLIP_TYPE_RECTS (1), reads the offset of the
    /// rectangle list (formato: uint32 num_rects + num_rects×16 bytes Rect).
    /// Returns (new_offset, rects[]).
    /// </summary>
    internal static (int newOffset, SpiceRect[]? clipRects) ReadClip(ReadOnlySpan<byte> data, int offset)
    {
        // With no clip type byte left, there is no clip and the offset does not move.
        if (offset >= data.Length) return (offset, null);
        // The type byte is always consumed. Clip types other than 1 consume nothing more and give
        // no clip.
        byte clipType = data[offset++];
        if (clipType == 1) // SPICE_CLIP_TYPE_RECTS
        {
            // Type 1 is followed by a 4-byte offset to the rect list. The returned offset points
            // past it whether or not the list is usable.
            if (offset + 4 > data.Length) return (offset, null);
            uint rectsOffset = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]);
            offset += 4;
            // The rect list offset is absolute within data and must leave room for the 4-byte
            // count.
            if (rectsOffset > 0 && rectsOffset + 4 <= (uint)data.Length)
            {
                uint numRects = BinaryPrimitives.ReadUInt32LittleEndian(data[(int)rectsOffset..]);
                int rOff = (int)rectsOffset + 4;
                // Only lists of 1 to 255 rects that lie wholly inside the buffer are used.
                // Otherwise the draw runs unclipped.
                if (numRects > 0 && numRects < 256 && rOff + numRects * 16 <= data.Length)
                {
                    var rects = new SpiceRect[numRects];
                    for (int i = 0; i < (int)numRects; i++)
                        rects[i] = ReadRect(data[(rOff + i * 16)..]);
                    return (offset, rects);
                }
            }
        }
        return (offset, null);
    }

    internal static int ApplyClip(SKCanvas canvas, SpiceRect[]? clipRects)
    {
        // No rects means no save. The -1 tells callers to skip RestoreToCount.
        if (clipRects == null) return -1;
        // The save count is returned so the caller can undo exactly this clip after drawing.
        int saved = canvas.Save();
        using var region = new SKRegion();
        // The rects are joined as a union. For example, (0,0)–(10,10) and (20,0)–(30,10) allow two
        // separate strips.
        foreach (var r in clipRects)
            region.Op(new SKRectI(r.left, r.top, r.right, r.bottom), SKRegionOperation.Union);
        // The region is intersected with the canvas's current clip.
        canvas.ClipRegion(region);
        return saved;
    }

    /// <summary>
    /// Reads 16 bytes in wire order: top, left, bottom, right. Callers must make sure 16 bytes are
    /// available, since a shorter span makes the read throw.
    /// </summary>
    internal static SpiceRect ReadRect(ReadOnlySpan<byte> data) => new()
    {
        top    = BinaryPrimitives.ReadInt32LittleEndian(data),
        left   = BinaryPrimitives.ReadInt32LittleEndian(data[4..]),
        bottom = BinaryPrimitives.ReadInt32LittleEndian(data[8..]),
        right  = BinaryPrimitives.ReadInt32LittleEndian(data[12..])
    };

    /// <summary>
    /// Reads SpiceBrush: type(1) + SOLID→color(4) / PATTERN→12 bytes.
    /// Returns (type, color_if_solid, new_offset).
    /// </summary>
    private static (byte type, uint color, int offset) ReadBrush(ReadOnlySpan<byte> data, int offset)
    {
        // At or past the end of the buffer, the brush is reported as type 0 with color 0 and the
        // offset unchanged.
        if (offset >= data.Length) return (0, 0, offset);
        byte brushType = data[offset]; offset += 1;
        uint color = 0;
        if (brushType == 1) // SPICE_BRUSH_SOLID
        {
            // A solid brush with its color cut off keeps color 0, and the offset stays just past
            // the type byte.
            if (offset + 4 <= data.Length) { color = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4; }
        }
        else if (brushType == 2) // SPICE_BRUSH_PATTERN: pattern offset(4) + pos(8) = 12 bytes
        {
            // The pattern's 12 bytes are skipped without a bounds check, so callers check the
            // returned offset themselves.
            offset += 12; // not needed for simple fill
        }
        return (brushType, color, offset);
    }

    /// <summary>Salta SPICE_LINE_ATTR: flags(1) + opcional style_nseg(1) + style ptr(4).</summary>
    private static int SkipLineAttr(ReadOnlySpan<byte> data, int offset)
    {
        if (offset >= data.Length) return offset;
        byte flags = data[offset]; offset += 1;
        // Flag bit 0x8 means a style follows: a 1-byte count plus a 4-byte offset, 5 bytes in all.
        // Other flags add nothing.
        if ((flags & 0x8) != 0) // style_start
        {
            offset += 1;  // style_count
            offset += 4;  // array ptr
        }
        return offset;
    }

    /// <summary>
    /// Unpacks 0x00RRGGBB and ignores the top byte; for example, 0x00336699 gives R 0x33, G 0x66, B
    /// 0x99, alpha 255.
    /// </summary>
    private static SKColor ColorFromUint32(uint color)
        => new((byte)(color >> 16), (byte)(color >> 8), (byte)color, 255);
}
#endregion
