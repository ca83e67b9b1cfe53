/*
 * Converts SPICE image payloads into SkiaSharp BGRA bitmaps. The public entry points pick a path
 * by encoding. Uncompressed descriptors go through DecodeBitmap, which hands palette formats to
 * DecodePaletteBitmap. LZ payloads go through DecompressSpiceLz and then either a palette lookup
 * or CreateBitmapFromRgb, with DecompressSpiceLzAlpha adding alpha for RGBA. LZ4 goes through
 * DecompressLz4, and zlib-wrapped data is inflated and passed to DecodeLzRgb. QUIC goes to
 * SpiceQuicDecoder and JPEG goes to SkiaSharp. The host supplies the Log, GetCachedPalette and
 * CachePalette delegates, which are the only shared state. Failures come back as null with a log
 * line, and short input usually yields a truncated image instead.
 */
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Decodeurs d'images SPICE : SPICE LZ, QUIC, LZ4, JPEG.
/// </summary>
internal partial class SpiceCodecs
{
    // Formats d'image LZ SPICE
    private const uint LZ_IMAGE_TYPE_PLT1_LE = 1;
    /// <summary>
    /// These values are the type word read from LZ headers. DecodeLzPlt switches on the named
    /// constants, but DecompressSpiceLz, DecodeLzRgb and its bpp switch compare against the same
    /// numbers as bare literals. Any renumbering must be mirrored in all of those places.
    /// </summary>
    private const uint LZ_IMAGE_TYPE_PLT1_BE = 2;
    private const uint LZ_IMAGE_TYPE_PLT4_LE = 3;
    private const uint LZ_IMAGE_TYPE_PLT4_BE = 4;
    private const uint LZ_IMAGE_TYPE_PLT8 = 5;
    private const uint LZ_IMAGE_TYPE_RGB16 = 6;
    private const uint LZ_IMAGE_TYPE_RGB24 = 7;
    private const uint LZ_IMAGE_TYPE_RGB32 = 8;
    private const uint LZ_IMAGE_TYPE_RGBA = 9;

    // Taille maximale de la fenêtre de copie LZ (8 Ko)
    private const int LZ_MAX_DISTANCE = 8191;

    /// <summary>Logger injecté par le backend pour tracer les événements de décodage.</summary>
    public Action<string, object[]>? Log { get; set; }

    /// <summary>Fonction de lookup du cache de palettes (key → uint[] palette BGRA).</summary>
    public Func<ulong, uint[]?>? GetCachedPalette { get; set; }

    /// <summary>Action de mise en cache d'une palette utilisée pour la première fois.</summary>
    public Action<ulong, uint[]>? CachePalette { get; set; }

    /// <summary>Décode un bitmap SPICE non compressé.</summary>
    public SKBitmap? DecodeBitmap(ReadOnlySpan<byte> data, int width, int height, bool preserveAlpha = false)
    {
        // The 18-byte descriptor holds format, flags, and then width, height and stride as
        // little-endian uint32 at offsets 2, 6 and 10. Four more bytes follow, and the RGB path
        // skips them. A shorter buffer cannot hold the header, so it is rejected before any field
        // is read.
        if (data.Length < 18)
        {
            Log?.Invoke("[Codecs] DecodeBitmap: données trop courtes ({0} < 18)", new object[] { data.Length });
            return null;
        }

        // L'en-tête SPICE_IMAGE_DESCRIPTOR est directement accessible (pas de pointeur)
        byte format = data[0];
        // Only the palette path uses flags. There, bit 0 asks for the inline palette to be cached
        // and bit 1 says the palette comes from the cache.
        byte flags = data[1];

        // Décoder selon le format
        if (format == (byte)1 || format == (byte)2)
        {
            // Formats 1 and 2 are handed to Decode1BitBitmap with the caller's dimensions; this
            // method reads no header fields for them.
            return Decode1BitBitmap(data, width, height);
        }
        else if (format == (byte)3 || format == (byte)4 || format == (byte)5)
        {
            // Formats 3, 4 and 5 read their own header dimensions and palette inside
            // DecodePaletteBitmap, which also needs the flags byte.
            return DecodePaletteBitmap(data, width, height, format, flags);
        }
        else
        {
            // Format RGB (16, 24, 32)

            // Lire les dimensions de l'en-tête
            int headerWidth = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(2));
            // Each uint is cast to int, so a value above int.MaxValue becomes negative. It then
            // fails the > 0 test below and the caller's value is kept.
            int headerHeight = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(6));
            int headerStride = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(10));

            // Utiliser les dimensions de l'en-tête si elles sont plausibles,
            // en ignorant les dimensions aberrantes
            if (headerWidth > 0 && headerWidth <= 8192)
            {
                // Header sizes are trusted only within 1..8192. A header width of 1024 overrides
                // the caller's width, while 0 or 10000 leaves the caller's value in place.
                width = headerWidth;
            }
            // else: Garder width du message DRAW

            if (headerHeight > 0 && headerHeight <= 8192)
            {
                height = headerHeight;
            }
            // else: Garder height du message DRAW

            // Calculer le bytes par pixel selon le format
            int bytesPerPixel = format switch
            {
                8 => 4,   // RGB32
                9 => 4,   // RGBA
                7 => 3,   // RGB24
                6 => 2,   // RGB16
                _ => 4    // Défaut RGB32
            };

            // Calculer stride correct si non fourni ou invalide
            int calculatedStride = width * bytesPerPixel;
            // The header stride is kept only if it lies between the packed row size and 256 bytes
            // of padding beyond it. For example, width 100 in RGB24 packs to 300 bytes, so a
            // stride of 300..556 is kept while 0 or 1000 falls back to 300.
            int stride = (headerStride >= calculatedStride && headerStride <= calculatedStride + 256)
                ? headerStride
                : calculatedStride;

            // Pixels start right after 18-byte header (NO offset pointer in descriptor)
            ReadOnlySpan<byte> pixelData = data.Slice(18);
            int pixelDataLength = data.Length - 18;

            // A buffer of exactly 18 bytes passes the first length check but carries no pixels, so
            // it is rejected here.
            if (pixelDataLength <= 0)
            {
                Log?.Invoke("[Codecs] DecodeBitmap: données pixel absentes (dispo={0})", new object[] { data.Length - 18 });
                return null;
            }

            // Vérifier si on a assez de données
            // Accepter les images partielles si les données sont insuffisantes
            int requiredBytes = stride * height;
            // A buffer holding fewer than stride × height bytes is cut to the whole rows it
            // contains rather than rejected. For example, stride 400, height 300 and 50,100 bytes
            // give height 125, and the last 100 bytes are dropped.
            if (pixelDataLength < requiredBytes && stride > 0)
            {
                // Ajuster la hauteur si les données sont insuffisantes
                height = pixelDataLength / stride;
                // Less than one full row of data leaves nothing to draw, so null is returned.
                if (height <= 0)
                {
                    Log?.Invoke("[Codecs] DecodeBitmap: données insuffisantes pour une seule ligne (dispo={0}, stride={1})", new object[] { pixelDataLength, stride });
                    return null;
                }
                // Continuer avec une image partielle
            }

            // topDown is the constant true here, so every output row y comes from source row y and
            // this method never flips vertically.
            bool topDown = true;
            // With preserveAlpha the bitmap is Unpremul and source alpha bytes are stored as
            // straight alpha. Otherwise it is Opaque and the 4-byte copy goes through
            // CopieBgra32AvecAlpha instead of a raw copy.
            var result = new SKBitmap(width, height, SKColorType.Bgra8888,
                preserveAlpha ? SKAlphaType.Unpremul : SKAlphaType.Opaque);
            // The loops below write into the bitmap's own pixel memory, treating rows as tightly
            // packed at y × width × 4 bytes.
            IntPtr bitmapPixels = result.GetPixels();

            unsafe
            {
                byte* dst = (byte*)bitmapPixels.ToPointer();

                // Formats 8 and 9 both carry four bytes per source pixel, so they share one path
                // that differs only by the alpha mode.
                if (format == 8 || format == 9) // RGB32 ou RGBA
                {
                    fixed (byte* src = &MemoryMarshal.GetReference(pixelData))
                    {
                        if (preserveAlpha)
                            for (int y = 0; y < height; y++)
                            {
                                int srcOffset = y * stride;
                                // Each row copies only the whole pixels left after srcOffset, so a
                                // final row shorter than the stride is still copied in part. Once
                                // srcOffset reaches the end of the data the loop stops, and later
                                // rows are left unwritten.
                                int pixelsInSource = Math.Min(width, (pixelData.Length - srcOffset) / 4);
                                if (pixelsInSource <= 0)
                                    break;
                                // Raw four-byte copy per pixel, so the source alpha byte lands
                                // unchanged in the Unpremul bitmap.
                                Buffer.MemoryCopy(src + srcOffset, dst + y * width * 4, pixelsInSource * 4, pixelsInSource * 4);
                            }
                        else
                            for (int y = 0; y < height; y++)
                            {
                                int srcOffset = y * stride;
                                int pixelsInSource = Math.Min(width, (pixelData.Length - srcOffset) / 4);
                                if (pixelsInSource <= 0)
                                    break;
                                // For the opaque bitmap the helper is given the source row, the
                                // destination row and the pixel count, but no byte bound.
                                SpiceSimd.CopieBgra32AvecAlpha(src + srcOffset, dst + y * width * 4, pixelsInSource);
                            }
                    }
                }
                else if (format == 7) // RGB24
                {
                    fixed (byte* src = &MemoryMarshal.GetReference(pixelData))
                    {
                        for (int y = 0; y < height; y++)
                        {
                            int srcOffset = y * stride;
                            int remainingBytes = pixelData.Length - srcOffset;
                            // Three bytes per source pixel. The helper also receives the bytes
                            // left from this row to the end of the buffer, not just the row
                            // length.
                            int pixelsInSource = Math.Min(width, remainingBytes / 3);
                            if (pixelsInSource <= 0)
                                break;

                            SpiceSimd.ExpansionBgr24VersBgra32(src + srcOffset, dst + y * width * 4, pixelsInSource, remainingBytes);
                        }
                    }
                }
                else if (format == 6) // RGB16
                {
                    fixed (byte* srcSave = &pixelData.GetPinnableReference())
                    {
                        for (int y = 0; y < height; y++)
                        {
                            // With topDown fixed to true this is y × stride, so row order matches
                            // the RGB24 and RGB32 branches.
                            int row = (topDown ? y : (height - 1 - y)) * stride;
                            int pixelsInSource = Math.Min(width, (pixelData.Length - row) / 2);
                            if (pixelsInSource <= 0)
                                break;
                            // Two bytes per source pixel, widened by the helper into four-byte
                            // BGRA output pixels.
                            SpiceSimd.ExpansionRgb16VersBgra32(srcSave + row, dst + y * width * 4, pixelsInSource);
                        }
                    }
                }
                else
                {
                    // Any other format code lands here and fills the whole bitmap with opaque
                    // mid-grey (128,128,128). The caller gets an image of the right size instead
                    // of null.
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int dstIdx = (y * width + x) * 4;
                            dst[dstIdx + 0] = 128;
                            dst[dstIdx + 1] = 128;
                            dst[dstIdx + 2] = 128;
                            dst[dstIdx + 3] = 255;
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Decodes a paletted bitmap (formats 3/4/5: 4-bit LE, 4-bit BE, 8-bit).
    ///
    /// Header layout, 18 bytes:
    ///   [0]=format [1]=flags [2:6]=width [6:10]=height [10:14]=stride [14:18]=palette-ptr
    /// OR if FLAGS_PAL_FROM_CACHE (bit 1) is set:
    ///   [0]=format [1]=flags [2:6]=width [6:10]=height [10:14]=stride [14:22]=palette-id (uint64)
    ///
    /// When palette is inline, the palette structure starts at data offset rawPtr:
    ///   [0:8]  = uniqueID (uint64)
    ///   [8:10] = num_entries (uint16)
    ///   [10...]= entries (int32 array, 0x00RRGGBB)
    /// </summary>
    private unsafe SKBitmap? DecodePaletteBitmap(ReadOnlySpan<byte> data, int width, int height, byte format, byte flags)
    {
        // Bit 1 says the header carries an 8-byte palette id at offset 14 in place of a palette
        // offset. Bit 0 asks that an inline palette be handed to CachePalette.
        bool fromCache = (flags & 0x02) != 0;
        bool caching   = (flags & 0x01) != 0;
        // Constant true, so rows are never flipped in this decoder either.
        bool topDown   = true;

        // These reads need 14 bytes; the caller has already required 18.
        int headerWidth  = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(2));
        int headerHeight = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(6));
        int headerStride = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(10));

        // The same 1..8192 plausibility rule as DecodeBitmap decides between header and caller
        // dimensions.
        if (headerWidth  > 0 && headerWidth  <= 8192) width  = headerWidth;
        if (headerHeight > 0 && headerHeight <= 8192) height = headerHeight;

        // ----------------------------------------------------------------
        // Resolve palette
        // ----------------------------------------------------------------
        uint[] palette;
        int pixelDataOffset;

        if (fromCache)
        {
            // A cached-palette header is 22 bytes because the id is 8 bytes, so pixels start at 22
            // rather than 18.
            if (data.Length < 22) return null;
            ulong cacheKey = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(14));
            pixelDataOffset = 22;
            // If no GetCachedPalette delegate is set, cached is null and the image is rejected,
            // just as for an unknown key.
            var cached = GetCachedPalette?.Invoke(cacheKey);
            if (cached is null)
            {
                Log?.Invoke("[Codecs] DecodePaletteBitmap: palette 0x{0:X16} absente du cache", new object[] { cacheKey });
                return null;
            }
            palette = cached;
        }
        else
        {
            uint rawPaletteOffset = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(14));
            pixelDataOffset = 18;

            // An offset that points inside the buffer is used as is. Otherwise the palette is
            // assumed to follow the pixel rows: offset 0, stride 64 and height 10 give 18 + 640 =
            // 658. The long arithmetic keeps a large stride × height from wrapping.
            long palStartLong = (rawPaletteOffset > 0 && rawPaletteOffset < (uint)data.Length)
                ? rawPaletteOffset
                : pixelDataOffset + (long)headerStride * height;  // fallback: end of pixel data

            // Ten bytes are needed for the 8-byte id and the 2-byte entry count. A fallback offset
            // past the buffer is rejected here as a missing palette.
            if (palStartLong < 0 || palStartLong + 10 > data.Length)
            {
                Log?.Invoke("[Codecs] DecodePaletteBitmap: palette absente (palPtr={0}, taille={1})", new object[] { rawPaletteOffset, data.Length });
                return null;
            }
            int palStart = (int)palStartLong;

            // Palette uniqueID is stored at palStart.
            // Num entries stored at palStart + 8.
            ulong paletteID = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(palStart));
            ushort numEntries = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(palStart + 8));

            // The count is capped at the number of indices the pixels can address: 16 for 4-bit
            // formats and 256 for format 5. A claimed 300 entries in format 5 reads only 256.
            int maxEntries = format == 5 ? 256 : 16;
            if (numEntries > maxEntries) numEntries = (ushort)maxEntries;

            // All capped entries, four bytes each, must lie inside the buffer; a palette cut short
            // rejects the image instead of reading a partial one.
            if (palStart + 10 + numEntries * 4 > data.Length)
            {
                Log?.Invoke("[Codecs] DecodePaletteBitmap: palette tronquée ({0} entrées, dispo={1})", new object[] { numEntries, data.Length - palStart - 10 });
                return null;
            }

            palette = new uint[numEntries];
            for (int i = 0; i < numEntries; i++)
            {
                // Entries are kept exactly as read, as 0x00RRGGBB words with blue in the low byte.
                palette[i] = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(palStart + 10 + i * 4));
            }

            // Only inline palettes with the caching bit set and a non-zero id are stored. The same
            // array instance goes to the cache and is used for the pixels below.
            if (caching && paletteID != 0)
                CachePalette?.Invoke(paletteID, palette);
        }

        // ----------------------------------------------------------------
        // Decode pixel data
        // ----------------------------------------------------------------
        bool pal4  = format == 3 || format == 4;
        // 4-bit rows pack two pixels per byte, rounded up, so width 5 needs 3 bytes.
        int  bpp4  = (width + 1) / 2;   // bytes per row for 4-bit
        int  naturalStride  = pal4 ? bpp4 : width;
        // The same rule as DecodeBitmap: the header stride is kept if it is between the packed row
        // size and 256 bytes more.
        int  pixelStride    = headerStride >= naturalStride && headerStride <= naturalStride + 256
            ? headerStride
            : naturalStride;

        // Validate (or clamp the height to what's left in the buffer) before allocating.
        ReadOnlySpan<byte> pixelData = data.Slice(pixelDataOffset);
        int pixelAvail = pixelData.Length;
        // Less than one row of pixel bytes rejects the image. Otherwise the height below is cut to
        // the whole rows present, as in DecodeBitmap.
        if (pixelAvail < pixelStride && pixelStride > 0)
        {
            Log?.Invoke("[Codecs] DecodePaletteBitmap: données insuffisantes (dispo={0}, stride={1})", new object[] { pixelAvail, pixelStride });
            return null;
        }
        if (pixelAvail < pixelStride * height && pixelStride > 0)
        {
            height = pixelAvail / pixelStride;
        }
        // A non-positive height that came from the caller, because the header height was out of
        // range, ends here with null.
        if (height <= 0) return null;

        var result = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Opaque);
        IntPtr bitmapPixels = result.GetPixels();

        byte* dst = (byte*)bitmapPixels.ToPointer();

        for (int y = 0; y < height; y++)
        {
            // Row start in the pixel span; with topDown constant this is y × pixelStride.
            int localOffset = (topDown ? y : (height - 1 - y)) * pixelStride;

            if (pal4)
            {
                // Format 4 takes the even pixel from the high nibble and format 3 from the low
                // nibble. Byte 0xA3 gives pixels 10 then 3 in format 4, and 3 then 10 in format 3.
                bool upperFirst = format == 4; // BE: upper nibble first
                for (int x = 0; x < width; x++)
                {
                    int byteIdx = localOffset + (x >> 1);
                    // A row that runs past the buffer stops early, and the rest of that output row
                    // is left unwritten.
                    if (byteIdx >= pixelData.Length) break;
                    int idx = (x & 1) == 0
                        ? (upperFirst ? (pixelData[byteIdx] >> 4) & 0xF : pixelData[byteIdx] & 0xF)
                        : (upperFirst ? pixelData[byteIdx] & 0xF : (pixelData[byteIdx] >> 4) & 0xF);
                    // Indices beyond a short palette fall back to entry 0 instead of reading
                    // outside the array.
                    if (idx >= palette.Length) idx = 0;
                    uint rgb = palette[idx];
                    int dstIdx = (y * width + x) * 4;
                    // The 0x00RRGGBB entry's low byte is blue, so the bytes go out as B, G, R, and
                    // alpha is forced to 255.
                    dst[dstIdx+0] = (byte)( rgb        & 0xFF); // B (0x00RRGGBB)
                    dst[dstIdx+1] = (byte)((rgb >> 8)  & 0xFF); // G
                    dst[dstIdx+2] = (byte)((rgb >> 16) & 0xFF); // R
                    dst[dstIdx+3] = 255;
                }
            }
            else
            {
                // 8-bit indexed
                for (int x = 0; x < width; x++)
                {
                    // One byte per pixel in 8-bit mode. Bounds are handled as in the nibble case:
                    // stop at the buffer end and use entry 0 for indices beyond the palette.
                    int idx = localOffset + x;
                    if (idx >= pixelData.Length) break;
                    int colorIdx = pixelData[idx];
                    if (colorIdx >= palette.Length) colorIdx = 0;
                    uint rgb = palette[colorIdx];
                    int dstIdx = (y * width + x) * 4;
                    dst[dstIdx+0] = (byte)( rgb        & 0xFF);
                    dst[dstIdx+1] = (byte)((rgb >> 8)  & 0xFF);
                    dst[dstIdx+2] = (byte)((rgb >> 16) & 0xFF);
                    dst[dstIdx+3] = 255;
                }
            }
        }

        return result;
    }


    /// <summary>Décode une image SPICE LZ avec palette.</summary>
    public unsafe SKBitmap? DecodeLzPlt(ReadOnlySpan<byte> compressedData, uint[] palette)
    {
        // The header words type, width, height, stride and top-down are read little-endian at
        // offsets 8 to 24. The first 8 bytes are not read here, and the LZ stream starts at 28.
        if (compressedData.Length < 28)
            return null;

        // Lire l'en-tête
        uint lzType = BinaryPrimitives.ReadUInt32LittleEndian(compressedData.Slice(8));
        uint width = BinaryPrimitives.ReadUInt32LittleEndian(compressedData.Slice(12));
        uint height = BinaryPrimitives.ReadUInt32LittleEndian(compressedData.Slice(16));
        uint stride = BinaryPrimitives.ReadUInt32LittleEndian(compressedData.Slice(20));
        uint topDown = BinaryPrimitives.ReadUInt32LittleEndian(compressedData.Slice(24));

        // Validate dimensions
        if (width == 0 || height == 0 || stride == 0)
            return null;

        // rowBytes is one packed row for the palette type: width 10 needs 2 bytes at 1 bit, 5 at 4
        // bits and 10 at 8 bits. Other type codes give 0.
        uint rowBytes = lzType switch
        {
            LZ_IMAGE_TYPE_PLT1_LE or LZ_IMAGE_TYPE_PLT1_BE => (width + 7) / 8,
            LZ_IMAGE_TYPE_PLT4_LE or LZ_IMAGE_TYPE_PLT4_BE => (width + 1) / 2,
            LZ_IMAGE_TYPE_PLT8 => width,
            _ => 0
        };

        // Rejects sides over 8192, a stride beyond width × 4 + 256, or a stride shorter than one
        // packed row.
        if (!DimensionsLzPlausibles(width, height, stride) || stride < rowBytes)
        {
            Log?.Invoke("[Codecs] DecodeLzPlt: dimensions invalides ({0}x{1}, stride={2})", new object[] { width, height, stride });
            return null;
        }

        // stride × height is computed in uint and then cast. Within the plausibility bounds the
        // largest case, 33,024 × 8,192 = 270,532,608, still fits an int.
        int expectedSize = (int)(stride * height);

        // Décompresser les données LZ plain
        var decompressed = DecompressSpiceLz(compressedData.Slice(28), expectedSize, lzType, out int _);
        // The consumed byte count is discarded. Only DecodeLzRgb reads a further section after the
        // LZ stream.
        if (decompressed == null)
            return null;

        // Créer le bitmap
        int w = (int)width;
        int h = (int)height;
        // The bitmap size comes from the LZ header alone; this method takes no caller dimensions.
        var result = new SKBitmap(w, h, SKColorType.Bgra8888, SKAlphaType.Opaque);
        byte* pixels = (byte*)result.GetPixels().ToPointer();

        // Convertir les pixels indexés en BGRA
        for (int y = 0; y < h; y++)
        {
            // A top-down word of 0 flips the image, so output row 0 is taken from the last
            // decompressed row.
            int srcY = topDown != 0 ? y : (h - 1 - y);
            int rowOffset = srcY * (int)stride;

            for (int x = 0; x < w; x++)
            {
                int colorIdx;

                switch (lzType)
                {
                    case LZ_IMAGE_TYPE_PLT8:
                        // 8-bit: the byte itself is the palette index.
                        colorIdx = decompressed[rowOffset + x];
                        break;
                    case LZ_IMAGE_TYPE_PLT4_BE:
                        // Big-endian: high nibble first
                        colorIdx = (decompressed[rowOffset + x / 2] >> (4 * (1 - (x % 2)))) & 0x0F;
                        break;
                    case LZ_IMAGE_TYPE_PLT4_LE:
                        // Little-endian: low nibble first
                        colorIdx = (decompressed[rowOffset + x / 2] >> (4 * (x % 2))) & 0x0F;
                        break;
                    case LZ_IMAGE_TYPE_PLT1_BE:
                        // Big-endian 1-bit: MSB first
                        colorIdx = (decompressed[rowOffset + x / 8] >> (7 - (x % 8))) & 0x01;
                        break;
                    case LZ_IMAGE_TYPE_PLT1_LE:
                        // Little-endian 1-bit: LSB first
                        colorIdx = (decompressed[rowOffset + x / 8] >> (x % 8)) & 0x01;
                        break;
                    default:
                        // Other type codes pass the row check with rowBytes 0, and every pixel
                        // takes palette entry 0.
                        colorIdx = 0;
                        break;
                }

                // Lookup palette
                if (colorIdx >= palette.Length)
                    colorIdx = 0; // Default to first color if out of bounds

                uint rgb = palette[colorIdx];

                // Write BGRA
                int dstIdx = (y * w + x) * 4;
                // Palette words keep blue in the low byte, so they are written out directly as B,
                // G, R with opaque alpha.
                pixels[dstIdx + 0] = (byte)(rgb & 0xFF);         // B
                pixels[dstIdx + 1] = (byte)((rgb >> 8) & 0xFF);  // G
                pixels[dstIdx + 2] = (byte)((rgb >> 16) & 0xFF); // R
                pixels[dstIdx + 3] = 255;                         // A
            }
        }

        return result;
    }

    /// <summary>Décode une image SPICE LZ RGB.</summary>
    public SKBitmap? DecodeLzRgb(ReadOnlySpan<byte> data, int width, int height)
    {
        // Seven big-endian words in order: magic, version, type, width, height, stride and
        // top-down. Unlike DecodeLzPlt, these start at offset 0 and use the opposite byte order.
        if (data.Length < 28)
            return null;

        // Lire l'en-tête de l'image compressée (mots big-endian)
        int pos = 0;
        uint magic = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint version = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint type = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint w = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint h = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint stride = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        uint topDown = BinaryPrimitives.ReadUInt32BigEndian(data.Slice(pos));
        pos += 4;

        // Données compressées
        var compressed = data.Slice(pos);

        // The header's own width, height and stride define the image. This check also keeps stride
        // × h inside int range for the size below.
        if (!DimensionsLzPlausibles(w, h, stride))
        {
            Log?.Invoke("[Codecs] DecodeLzRgb: dimensions invalides ({0}x{1}, stride={2})", new object[] { w, h, stride });
            return null;
        }

        // Décompresser avec SPICE LZ
        int expectedSize = (int)(stride * h);
        // bytesConsumed marks where the RGB stream ended within compressed, which is where the
        // RGBA alpha stream begins.
        var decompressed = DecompressSpiceLz(compressed, expectedSize, type, out int bytesConsumed);

        if (decompressed == null)
            return null;

        // Decode alpha section for RGBA type (SPICE_IMAGE_TYPE_LZ_RGBA = 9)
        if (type == 9) // RGBA
        {
            // Alpha goes into byte 3 of each 4-byte pixel that already holds B, G, R. w × h is at
            // most 8192 × 8192 = 67,108,864 here.
            int pixelCount = (int)(w * h);
            var alphaData = compressed.Slice(bytesConsumed);
            DecompressSpiceLzAlpha(alphaData, decompressed, pixelCount);
        }

        // Convertir en bitmap RGB
        uint bpp = type switch
        {
            8 => 32,  // LZ_IMAGE_TYPE_RGB32: BGRX4 (B, G, R, padding)
            9 => 32,  // LZ_IMAGE_TYPE_RGBA: BGRA (B, G, R, Alpha)
            7 => 24,  // LZ_IMAGE_TYPE_RGB24
            6 => 16,  // LZ_IMAGE_TYPE_RGB16
            _ => 32   // Default to RGB32 for all other types
        };

        // Only type 9 keeps alpha in the bitmap. Types 6, 7 and 8 choose 2, 3 or 4 bytes per
        // pixel, and anything else is read as 4-byte pixels.
        return CreateBitmapFromRgb(decompressed, (int)w, (int)h, (int)stride,
            bpp, topDown != 0, type == 9);
    }

    /// <summary>Vérifie que les dimensions d'un en-tête LZ restent dans les bornes acceptées par les décodeurs.</summary>
    private static bool DimensionsLzPlausibles(uint width, uint height, uint stride)
    {
        // Each side is capped at 8192, and the stride at 256 bytes beyond 4 bytes per pixel, so
        // width 1000 allows a stride up to 4256. The width test short-circuits first, so width × 4
        // is only computed for small widths. Zero values pass this check.
        return width <= 8192 && height <= 8192 && stride <= width * 4 + 256;
    }

    /// <summary>Décompresse des données SPICE LZ.</summary>
    private unsafe byte[]? DecompressSpiceLz(ReadOnlySpan<byte> compressed, int expectedSize, uint lzType, out int bytesConsumed)
    {
        // Stays 0 if an exception makes the method return null; only the End label reports the
        // input position.
        bytesConsumed = 0;

        // Constantes par type d'image :
        int pixelSize, indexSize, distBias;
        // pixelSize is the bytes written per pixel, indexSize the bytes read per literal pixel,
        // and distBias is added to every match length. For RGB32 and RGBA, each literal is three
        // input bytes widened to four output bytes.
        switch (lzType)
        {
            case 1: case 2: case 3: case 4: case 5: // PLT1/PLT4/PLT8 (indexed)
                pixelSize = 1; indexSize = 1; distBias = 3; break;
            case 6:                                  // RGB16
                pixelSize = 2; indexSize = 2; distBias = 2; break;
            case 7:                                  // RGB24
                pixelSize = 3; indexSize = 3; distBias = 1; break;
            case 8:                                  // RGB32
                pixelSize = 4; indexSize = 3; distBias = 1; break;
            case 9:                                  // RGBA: RGB in buffer, alpha separate
                pixelSize = 4; indexSize = 3; distBias = 1; break;
            default:                                 // fallback RGB32
                pixelSize = 4; indexSize = 4; distBias = 1; break;
        }

        // The new array starts zeroed. Decoding stops when it is full or the input runs out, so a
        // short stream leaves a zero tail instead of failing.
        var output = new byte[expectedSize];
        int outPos = 0, inPos = 0;

        try
        {
            while (outPos < expectedSize && inPos < compressed.Length)
            {
                // A control byte of 32 or more is a match, with the length in its top three bits
                // and the high distance bits in its low five. Below 32 it is a literal run.
                int token = compressed[inPos++];

                if (token >= 32) // Copie (match) : ctrl >= 32
                {
                    // For example, control 0x45 gives len 2 and distance high part 5 << 8 = 1280;
                    // after the decrement below, len is 1.
                    int len = token >> 5;           // len = ctrl >> 5  (length - 1 indicator)
                    int oflow = (token & 0x1F) << 8; // ofs low = (ctrl & 31) << 8

                    len--;                          // len-- (after extracting from ctrl)

                    // Extended length: len == 6 → keep reading bytes until one < 255.
                    if (len == 6)
                    {
                        // A top field of 7, which is len 6 after the decrement, is followed by
                        // bytes that are added until one is below 255. Bytes 255 and 10 add 265,
                        // making len 271. Running out of input jumps to End with the output so
                        // far.
                        int v;
                        do
                        {
                            if (inPos >= compressed.Length) goto End;
                            v = compressed[inPos++];
                            len += v;
                        } while (v == 255);
                    }

                    // The next byte supplies the low eight bits of the distance.
                    if (inPos >= compressed.Length) goto End;
                    int refByte = compressed[inPos++];
                    oflow += refByte;

                    // Extended distance
                    if (refByte == 255 && oflow - 255 == (31 << 8))
                    {
                        // When the five high bits are all set and this byte is 255, a two-byte
                        // big-endian distance follows and LZ_MAX_DISTANCE is added. Bytes 0x00
                        // 0x10 give 16 + 8191 = 8207.
                        if (inPos + 1 >= compressed.Length) goto End;
                        oflow = compressed[inPos++] << 8;
                        oflow += compressed[inPos++];
                        oflow += LZ_MAX_DISTANCE;
                    }

                    // Lengths carry the per-type bias and distances are stored minus one. For
                    // RGB24, control 0x45 with reference byte 0 becomes len 2 pixels at distance
                    // 1281.
                    len += distBias;
                    oflow++;          // ofs++

                    // Formats sous-octet (PLT4, PLT1) : la sortie reste en octets compactés,
                    // distance et longueur sont donc déjà exprimées en octets.

                    int distBytes = oflow * pixelSize;
                    int srcPos = outPos - distBytes;
                    // A distance reaching before the start of the output leaves the loop. The
                    // partial output is still returned through End.
                    if (srcPos < 0) break;

                    int copyLength = len * pixelSize;

                    // A source at least copyLength bytes behind cannot overlap the destination, so
                    // one block copy is enough. A shorter distance repeats recent bytes: distance
                    // 1 with length 5 in PLT8 copies one byte five times, which needs the byte
                    // loop.
                    if (distBytes >= copyLength)
                    {
                        // No overlap, use optimized memcpy
                        int available = Math.Min(copyLength, expectedSize - outPos);
                        Buffer.BlockCopy(output, srcPos, output, outPos, available);
                        outPos += available;
                    }
                    else
                    {
                        // Overlap: copy byte-by-byte to preserve pattern semantics
                        for (int i = 0; i < copyLength && outPos < expectedSize; i++)
                            output[outPos++] = output[srcPos++];
                    }
                }
                else // Literal : ctrl < 32, count = ctrl + 1
                {
                    // Control values 0..31 mean runs of 1..32 literal pixels.
                    int count = token + 1;

                    // Expansion SIMD pour RGB24 → RGB32
                    if (lzType == 8 || lzType == 9) // RGB32 ou RGBA
                    {
                        // Large RGB32 or RGBA literal runs whose full input and output fit are
                        // widened in one helper call, 3 bytes in to 4 bytes out per pixel. Shorter
                        // runs, or runs near either buffer end, take the per-pixel loop.
                        if (count >= SpiceSimdConfig.SeuilMinimumPixels &&
                            inPos + count * 3 <= compressed.Length &&
                            outPos + count * 4 <= expectedSize)
                        {
                            fixed (byte* pSrc = &compressed[inPos], pDst = &output[outPos])
                            {
                                SpiceSimd.ExpansionBgr24VersBgra32(pSrc, pDst, count, count * 3);
                            }
                            inPos += count * 3;
                            outPos += count * 4;
                            continue; // Skip per-pixel loop
                        }
                    }

                    // Fallback: per-pixel copy (pour les petites zones ou les autres formats)
                    for (int i = 0; i < count && outPos < expectedSize; i++)
                    {
                        // Each literal pixel needs indexSize input bytes. If fewer remain,
                        // decoding ends at End with the output so far.
                        if (inPos + indexSize > compressed.Length)
                            goto End;

                        // RGB16: swap the two bytes of each pixel
                        if (lzType == 6)
                        {
                            // RGB16 bytes are stored swapped, so input 0x12 0x34 is written as
                            // 0x34 0x12. If only one output byte is left, the pixel is skipped
                            // without reading input.
                            if (outPos + 1 < expectedSize)
                            {
                                output[outPos + 1] = compressed[inPos++];
                                output[outPos] = compressed[inPos++];
                                outPos += 2;
                            }
                            continue;
                        }

                        // Copy indexSize bytes
                        for (int j = 0; j < indexSize; j++)
                        {
                            if (outPos < expectedSize)
                                output[outPos++] = compressed[inPos++];
                        }

                        // Pad to pixelSize if needed (e.g., RGB24 → RGB32)
                        for (int j = indexSize; j < pixelSize; j++)
                        {
                            if (outPos < expectedSize)
                                output[outPos++] = 0;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception turns the whole image into null, with the type and output position
            // logged.
            Log?.Invoke("[Codecs] DecompressSpiceLz erreur (type={0}, outPos={1}/{2}): {3}", new object[] { lzType, outPos, expectedSize, ex.Message });
            return null;
        }

    // The normal end and every truncated-input path meet here, returning the possibly partial
    // output and the input position reached.
    End:
        bytesConsumed = inPos;
        return output;
    }

    /// <summary>
    /// Decompress SPICE LZ alpha data for RGBA images.
    /// Uses the same algorithm as DecompressSpiceLz but writes each decoded
    /// byte to the A channel (index 3) of every 4-byte pixel instead of the
    /// pixelSize-3 layout used for the RGB section.
    /// </summary>
    private void DecompressSpiceLzAlpha(ReadOnlySpan<byte> compressed, byte[] output, int numPixels)
    {
        // Positions here count pixels, not bytes: pixel p's alpha is byte p × 4 + 3 of the RGB
        // output buffer.
        int outPos = 0, inPos = 0;

        try
        {
            while (outPos < numPixels && inPos < compressed.Length)
            {
                int token = compressed[inPos++];

                if (token >= 32) // Match / back-reference
                {
                    int len   = token >> 5;
                    int oflow = (token & 0x1F) << 8;

                    len--;

                    // Control, extended length and extended distance are parsed exactly as in
                    // DecompressSpiceLz. Running out of input returns and leaves the remaining
                    // alpha bytes untouched.
                    if (len == 6)
                    {
                        int v;
                        do
                        {
                            if (inPos >= compressed.Length) return;
                            v = compressed[inPos++];
                            len += v;
                        } while (v == 255);
                    }

                    if (inPos >= compressed.Length) return;
                    int refByte = compressed[inPos++];
                    oflow += refByte;

                    if (refByte == 255 && oflow - 255 == (31 << 8))
                    {
                        if (inPos + 1 >= compressed.Length) return;
                        oflow  = compressed[inPos++] << 8;
                        oflow += compressed[inPos++];
                        oflow += LZ_MAX_DISTANCE;
                    }

                    // The bias is fixed at 3 and the distance is in pixels. Control 0x25 with
                    // reference byte 9 gives len 0 + 3 = 3 and distance 1280 + 9 + 1 = 1290.
                    len    += 3;   // indexSize for RGB32-based types
                    oflow  += 1;

                    int srcPos = outPos - oflow;
                    // A distance before the first pixel stops alpha decoding, and the values
                    // already written stay.
                    if (srcPos < 0) return;

                    // Special case: RLE run (distance == 1)
                    if (srcPos == outPos - 1)
                    {
                        // With distance 1, the previous alpha value is read once and repeated. For
                        // example, len 4 after alpha 200 writes 200 into the next four pixels.
                        byte runByte = output[srcPos * 4 + 3];
                        while (len-- > 0 && outPos < numPixels)
                            output[outPos++ * 4 + 3] = runByte;
                    }
                    else
                    {
                        // Otherwise alpha is copied one pixel at a time, so an overlapping
                        // reference still repeats its pattern.
                        while (len-- > 0 && outPos < numPixels)
                            output[outPos++ * 4 + 3] = output[srcPos++ * 4 + 3];
                    }
                }
                else // Literal
                {
                    int count = token + 1;

                    // Each literal byte becomes one pixel's alpha, and a run cut short by the
                    // input returns early.
                    for (int i = 0; i < count && outPos < numPixels; i++, outPos++)
                    {
                        if (inPos >= compressed.Length) return;
                        output[outPos * 4 + 3] = compressed[inPos++];
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged. The RGB buffer keeps whatever alpha was written, and
            // DecodeLzRgb still builds the bitmap.
            Log?.Invoke("[Codecs] DecompressSpiceLzAlpha erreur (pixel {0}/{1}): {2}", new object[] { outPos, numPixels, ex.Message });
        }
    }

    /// <summary>Décode une image SPICE QUIC.</summary>
    public SKBitmap? DecodeQuic(ReadOnlySpan<byte> data, int width, int height)
    {
        try
        {
            // A fresh SpiceQuicDecoder is created for each image, so no decoder instance is shared
            // between calls. Any exception it raises becomes a logged null.
            var decoder = new SpiceQuicDecoder();
            return decoder.Decode(data, width, height);
        }
        catch (Exception ex)
        {
            Log?.Invoke("[Codecs] DecodeQuic erreur: {0}", new object[] { ex.Message });
            return null;
        }
    }

    /// <summary>Décode une image SPICE LZ4 (Simple Streams).</summary>
    public SKBitmap? DecodeLz4(ReadOnlySpan<byte> data, int width, int height)
    {
        if (data.Length < 8)
            return null;

        // The 8-byte prefix holds the uncompressed size and then the compressed size, both
        // little-endian, and the LZ4 block starts at offset 8.
        uint uncompressedSize = BinaryPrimitives.ReadUInt32LittleEndian(data);
        uint compressedSize = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(4));
        var compressed = data.Slice(8);

        // The size is computed in long so it cannot wrap. For example, 50,000 × 4 × 20,000 =
        // 4,000,000,000 is above int.MaxValue and is rejected.
        long neededSize = (long)width * 4 * height;
        if (width < 0 || height < 0 || neededSize > int.MaxValue)
        {
            Log?.Invoke("[Codecs] DecodeLz4: dimensions invalides ({0}x{1})", new object[] { width, height });
            return null;
        }

        // Decompress with LZ4 block format
        var decompressed = DecompressLz4(compressed, (int)Math.Min((long)uncompressedSize, neededSize));
        if (decompressed == null)
            return null;

        // Convert to RGBA (assume RGB32)
        int bytesPerRow = width * 4; // Assume RGB32

        // Rows are read as tightly packed 4-byte pixels, top row first, with alpha discarded.
        return CreateBitmapFromRgb(decompressed, width, height, bytesPerRow, 32, true);
    }

    /// <summary>Décompresse des données LZ4 (LZ4 Block Format standard).</summary>
    private byte[]? DecompressLz4(ReadOnlySpan<byte> compressed, int expectedSize)
    {
        // The new array starts zeroed, so any bytes the block does not produce stay 0 in the
        // bitmap.
        var output = new byte[expectedSize];
        int outPos = 0;
        int inPos = 0;

        try
        {
            while (inPos < compressed.Length && outPos < expectedSize)
            {
                byte token = compressed[inPos++];

                // Extract literal length
                int literalLength = (token >> 4) & 0x0F;

                if (literalLength == 15)
                {
                    // Extended literal length
                    byte b;
                    do
                    {
                        if (inPos >= compressed.Length) break;
                        b = compressed[inPos++];
                        literalLength += b;
                    } while (b == 255);
                }

                // Copy literal bytes
                int literalToCopy = Math.Min(literalLength, Math.Min(compressed.Length - inPos, expectedSize - outPos));
                if (literalToCopy > 0)
                {
                    compressed.Slice(inPos, literalToCopy).CopyTo(output.AsSpan(outPos, literalToCopy));
                    inPos += literalToCopy;
                    outPos += literalToCopy;
                }

                // Stopping when fewer than two bytes remain lets a block end after its final
                // literals, since the last LZ4 sequence carries no offset.
                if (outPos >= expectedSize || inPos + 1 >= compressed.Length)
                    break;

                // Read offset (little-endian)
                int offset = compressed[inPos] | (compressed[inPos + 1] << 8);
                inPos += 2;

                if (offset == 0)
                    break;

                // Extract match length
                int matchLength = (token & 0x0F) + 4;

                if ((token & 0x0F) == 15)
                {
                    // Extended match length
                    byte b;
                    do
                    {
                        if (inPos >= compressed.Length) break;
                        b = compressed[inPos++];
                        matchLength += b;
                    } while (b == 255);
                }

                // Copy match (backward reference)
                int matchPos = outPos - offset;
                // An offset reaching before the output start ends decoding, and the bytes decoded
                // so far are returned.
                if (matchPos < 0) break;

                // The copy goes byte by byte so an offset shorter than the match repeats recent
                // bytes; offset 1 with length 6 repeats one byte six times.
                for (int i = 0; i < matchLength && outPos < expectedSize; i++)
                {
                    output[outPos++] = output[matchPos++];
                }
            }
        }
        catch (Exception ex)
        {
            Log?.Invoke("[Codecs] DecompressLz4 erreur (outPos={0}/{1}): {2}", new object[] { outPos, expectedSize, ex.Message });
            return null;
        }

        return output;
    }

    /// <summary>Décode une image JPEG.</summary>
    public SKBitmap? DecodeJpeg(ReadOnlySpan<byte> data)
    {
        try
        {
            // SKData.CreateCopy copies the span into an SKData before decoding. A null from
            // SKBitmap.Decode and any exception both come back as null.
            using var skData = SKData.CreateCopy(data);
            return SKBitmap.Decode(skData);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Décode un JPEG suivi d'un canal alpha LZ (ignoré) (type BITMAP LZ_RGBA JPEG_ALPHA).
    /// Format : uint32 sizeJpeg + JPEG + données LZ alpha.
    /// </summary>
    public SKBitmap? DecodeJpegAlpha(ReadOnlySpan<byte> data)
    {
        // The layout is a 4-byte little-endian JPEG length, the JPEG, then alpha data this method
        // never reads. The returned bitmap carries no alpha from that section.
        if (data.Length < 4)
            return null;

        uint jpegSize = BinaryPrimitives.ReadUInt32LittleEndian(data);
        // A zero length, or one larger than the bytes after the prefix, is rejected; 10 bytes of
        // data allow at most 6.
        if (jpegSize == 0 || jpegSize > (uint)(data.Length - 4))
        {
            Log?.Invoke("[Codecs] DecodeJpegAlpha: taille JPEG invalide ({0}, dispo={1})", new object[] { jpegSize, data.Length - 4 });
            return null;
        }

        var jpegData = data.Slice(4, (int)jpegSize);
        return DecodeJpeg(jpegData);
    }

    /// <summary>Décode une image ZLIB_GLZ_RGB.</summary>
    public SKBitmap? DecodeZlibGlzRgb(ReadOnlySpan<byte> data, int width, int height)
    {
        try
        {
            // Format ZLIB_GLZ_RGB:
            // uint32 uncomp_size + uint32 comp_size + zlib(SPICE_LZ_RGB)
            if (data.Length < 8)
                return null;

            uint uncompSize = BinaryPrimitives.ReadUInt32LittleEndian(data);
            uint compSize = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(4));
            var compressed = data.Slice(8);

            // Si compSize est défini, utilisez-le pour limiter les données compressées
            if (compSize > 0 && compSize <= compressed.Length)
            {
                // compSize trims trailing bytes only when it fits the data. A value of 0, or one
                // too large, keeps the whole remainder.
                compressed = compressed.Slice(0, (int)compSize);
            }

            // Skip 2-byte zlib header pour utiliser DeflateStream en mode raw
            using var memStream = new MemoryStream(compressed.ToArray());

            // Sauter les 2 premiers bytes (en-tête zlib)
            if (memStream.Length >= 2)
            {
                // The two zlib header bytes are consumed so DeflateStream, which reads raw
                // deflate, starts at the compressed data.
                memStream.ReadByte(); // CMF
                memStream.ReadByte(); // FLG
                // Position is now at start of deflate data
            }

            using var deflateStream = new System.IO.Compression.DeflateStream(memStream, System.IO.Compression.CompressionMode.Decompress);

            using var decompressed = new MemoryStream();
            var chunk = new byte[81920];
            // Reading stops after uncompSize bytes or at end of stream, in 80 KiB chunks. A short
            // stream is passed on as it is.
            long remaining = uncompSize;
            while (remaining > 0)
            {
                int read = deflateStream.Read(chunk, 0, (int)Math.Min(chunk.Length, remaining));
                if (read == 0) break;
                decompressed.Write(chunk, 0, read);
                remaining -= read;
            }

            // Maintenant décompresser le SPICE LZ RGB
            return DecodeLzRgb(decompressed.GetBuffer().AsSpan(0, (int)decompressed.Length), width, height);
        }
        catch (Exception ex)
        {
            Log?.Invoke("[Codecs] DecodeZlibGlzRgb erreur: {0}", new object[] { ex.Message });
            return null;
        }
    }

    /// <summary>Crée un bitmap à partir de données RGB.</summary>
    private unsafe SKBitmap CreateBitmapFromRgb(byte[] data, int width, int height, int stride, uint type, bool topDown, bool preserveAlpha = false)
    {
        var format = SKColorType.Bgra8888;
        var alphaType = preserveAlpha ? SKAlphaType.Unpremul : SKAlphaType.Opaque;
        var bitmap = new SKBitmap(width, height, format, alphaType);
        IntPtr pixels = bitmap.GetPixels();

        // type here is bits per pixel: 24 gives 3 bytes, 16 gives 2 and any other value gives 4.
        int bytesPerPixel = type switch
        {
            24 => 3,  // RGB24
            16 => 2,  // RGB16
            _ => type == 32 ? 4 : 4  // RGB32 or RGBA
        };

        byte* dst = (byte*)pixels.ToPointer();

        if (bytesPerPixel == 4)
        {
            // RGB32 or RGBA - direct copy with SIMD
            fixed (byte* pSrc = data)
            {
                // preserveAlpha copies raw bytes into an Unpremul bitmap; otherwise the SIMD
                // helper fills the opaque one.
                if (preserveAlpha)
                    for (int y = 0; y < height; y++)
                    {
                        // Bottom-up sources are flipped by reading source row height - 1 - y into
                        // output row y. With height 3, source row 2 ends up at the top.
                        int srcY = topDown ? y : (height - 1 - y);
                        int srcOffset = srcY * stride;
                        // Each row copies only the whole pixels left in data, so rows beyond the
                        // data are not read.
                        int pixelsInSource = Math.Min(width, (data.Length - srcOffset) / 4);
                        if (pixelsInSource <= 0)
                            break;
                        Buffer.MemoryCopy(pSrc + srcOffset, dst + y * width * 4, pixelsInSource * 4, pixelsInSource * 4);
                    }
                else
                    for (int y = 0; y < height; y++)
                    {
                        int srcY = topDown ? y : (height - 1 - y);
                        int srcOffset = srcY * stride;
                        int pixelsInSource = Math.Min(width, (data.Length - srcOffset) / 4);
                        if (pixelsInSource <= 0)
                            break;
                        SpiceSimd.CopieBgra32AvecAlpha(pSrc + srcOffset, dst + y * width * 4, pixelsInSource);
                    }
            }
        }
        else if (bytesPerPixel == 3)
        {
            // RGB24 - SIMD expansion vers RGB32
            fixed (byte* pSrc = data)
            {
                for (int y = 0; y < height; y++)
                {
                    int srcY = topDown ? y : (height - 1 - y);
                    int srcOffset = srcY * stride;
                    // Three bytes per source pixel. As in DecodeBitmap, the helper also gets the
                    // bytes left from this row to the end of the buffer.
                    int remainingBytes = data.Length - srcOffset;
                    int pixelsInSource = Math.Min(width, remainingBytes / 3);
                    if (pixelsInSource <= 0)
                        break;

                    SpiceSimd.ExpansionBgr24VersBgra32(pSrc + srcOffset, dst + y * width * 4, pixelsInSource, remainingBytes);
                }
            }
        }
        else if (bytesPerPixel == 2)
        {
            // RGB16 (555 or 565) - expand to RGBA
            fixed (byte* pSrc = data)
            {
                for (int y = 0; y < height; y++)
                {
                    int srcY = topDown ? y : (height - 1 - y);
                    int srcOffset = srcY * stride;
                    // Two bytes per source pixel, widened by the helper into 4-byte output pixels.
                    int pixelsInSource = Math.Min(width, (data.Length - srcOffset) / 2);
                    if (pixelsInSource <= 0)
                        break;

                    SpiceSimd.ExpansionRgb16VersBgra32(pSrc + srcOffset, dst + y * width * 4, pixelsInSource);
                }
            }
        }

        // The caller takes ownership of the returned bitmap.
        return bitmap;
    }
}
