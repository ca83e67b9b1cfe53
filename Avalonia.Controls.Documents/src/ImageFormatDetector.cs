/// <summary>Recognizes image formats and their pixel sizes by their leading bytes.</summary>
internal static class ImageFormatDetector
{
    internal const string PngMimeType = "image/png";
    internal const string JpegMimeType = "image/jpeg";
    internal const string GifMimeType = "image/gif";
    internal const string BmpMimeType = "image/bmp";
    internal const string WebpMimeType = "image/webp";
    internal const string TiffMimeType = "image/tiff";

    /// <summary>
    /// The signature checks run in a fixed order, and the first match alone picks the reader. A
    /// reader that fails returns false and does not fall through to later formats; both outputs
    /// then stay 0.
    /// </summary>
    internal static bool TryGetDimensions(ReadOnlySpan<byte> content, out int width, out int height)
    {
        width = 0;
        height = 0;
        if (IsPng(content))
            return TryReadPng(content, ref width, ref height);
        if (IsJpeg(content))
            return TryReadJpeg(content, ref width, ref height);
        if (IsGif(content))
            return TryReadGif(content, ref width, ref height);
        if (IsBmp(content))
            return TryReadBmp(content, ref width, ref height);
        if (IsWebP(content))
            return TryReadWebP(content, ref width, ref height);
        return IsTiff(content) && TryReadTiff(content, ref width, ref height);
    }

    /// <summary>Maps recognized file content to a MIME type usable by decoders.</summary>
    internal static string? GetMimeType(ReadOnlySpan<byte> content)
    {
        // Uses the same checks and order as TryGetDimensions but needs no readable size. Content
        // can therefore get a MIME type here yet still fail dimension reading; unrecognized
        // content gives null.
        if (IsPng(content))
            return PngMimeType;
        if (IsJpeg(content))
            return JpegMimeType;
        if (IsGif(content))
            return GifMimeType;
        if (IsBmp(content))
            return BmpMimeType;
        if (IsWebP(content))
            return WebpMimeType;
        return IsTiff(content) ? TiffMimeType : null;
    }

    /// <summary>
    /// Each check first confirms the span holds every byte it indexes, so short or empty input just
    /// fails.
    /// </summary>
    private static bool IsPng(ReadOnlySpan<byte> c) =>
        c.Length >= 8 &&
        c[0] == 0x89 && c[1] == 0x50 && c[2] == 0x4E && c[3] == 0x47 &&
        c[4] == 0x0D && c[5] == 0x0A && c[6] == 0x1A && c[7] == 0x0A;

    private static bool IsJpeg(ReadOnlySpan<byte> c) =>
        c.Length >= 3 && c[0] == 0xFF && c[1] == 0xD8 && c[2] == 0xFF;

    private static bool IsGif(ReadOnlySpan<byte> c) =>
        c.Length >= 6 && c[0] == 0x47 && c[1] == 0x49 && c[2] == 0x46 && c[3] == 0x38 &&
        (c[4] == 0x37 || c[4] == 0x39) && c[5] == 0x61;

    private static bool IsBmp(ReadOnlySpan<byte> c) => c.Length >= 2 && c[0] == 0x42 && c[1] == 0x4D;

    private static bool IsWebP(ReadOnlySpan<byte> c) =>
        c.Length >= 12 && c[0] == 0x52 && c[1] == 0x49 && c[2] == 0x46 && c[3] == 0x46 &&
        c[8] == 0x57 && c[9] == 0x45 && c[10] == 0x42 && c[11] == 0x50;

    private static bool IsTiff(ReadOnlySpan<byte> c) =>
        c.Length >= 4 && ((c[0] == 0x49 && c[1] == 0x49 && c[2] == 0x2A && c[3] == 0x00) ||
            (c[0] == 0x4D && c[1] == 0x4D && c[2] == 0x00 && c[3] == 0x2A));

    /// <summary>
    /// Needs 24 bytes and a fixed chunk type at bytes 12 to 15. The sizes are signed 32-bit
    /// big-endian values, so a set top bit makes one negative and TryAccept rejects it.
    /// </summary>
    private static bool TryReadPng(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        if (c.Length < 24 || c[12] != 0x49 || c[13] != 0x48 || c[14] != 0x44 || c[15] != 0x52)
            return false;
        var w = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(c.Slice(16, 4));
        var h = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(c.Slice(20, 4));
        return TryAccept(ref width, ref height, w, h);
    }

    /// <summary>Walks JPEG marker segments; the frame segment carries the dimensions.</summary>
    private static bool TryReadJpeg(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        // Scanning starts after the two-byte start marker; every segment must begin with 0xFF or
        // the walk gives up.
        var offset = 2;
        while (offset + 4 <= c.Length)
        {
            if (c[offset] != 0xFF)
                return false;
            var marker = c[offset + 1];
            // A repeated 0xFF advances one byte, so that the following byte is read as the marker.
            if (marker == 0xFF)
            {
                offset += 1;
                continue;
            }

            // These markers have no length field, so only the two marker bytes are skipped.
            if (marker == 0x01 || marker >= 0xD0 && marker <= 0xD8)
            {
                offset += 2;
                continue;
            }

            // Reaching either of these markers ends the search without a size.
            if (marker == 0xD9 || marker == 0xDA)
                return false;

            // The next segment starts 2 + length bytes on, so the length excludes the marker; a
            // length below 2 is rejected.
            var length = System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(c.Slice(offset + 2, 2));
            if (length < 2)
                return false;
            // Markers from 0xC0 to 0xCF, except the three excluded ones, carry the size: height at
            // offset+5 and width at offset+7, each unsigned 16-bit big-endian, once those bytes
            // are confirmed to exist.
            var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
            if (isFrame)
            {
                if (offset + 9 > c.Length)
                    return false;
                var h = System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(c.Slice(offset + 5, 2));
                var w = System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(c.Slice(offset + 7, 2));
                return TryAccept(ref width, ref height, w, h);
            }

            offset += 2 + length;
        }

        return false;
    }

    private static bool TryReadGif(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        if (c.Length < 10)
            return false;
        // The sizes are unsigned 16-bit little-endian values at bytes 6 and 8, so zero is the only
        // value TryAccept rejects.
        var w = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(c.Slice(6, 2));
        var h = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(c.Slice(8, 2));
        return TryAccept(ref width, ref height, w, h);
    }

    private static bool TryReadBmp(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        if (c.Length < 18)
            return false;
        // The 32-bit value at byte 14 selects the layout. A value of 12 means 16-bit unsigned
        // sizes at bytes 18 and 20; 40 or more means signed 32-bit sizes at bytes 18 and 22;
        // anything else fails.
        var headerSize = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(c.Slice(14, 4));
        int w, h;
        if (headerSize == 12)
        {
            if (c.Length < 22)
                return false;
            w = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(c.Slice(18, 2));
            h = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(c.Slice(20, 2));
        }
        else if (headerSize >= 40)
        {
            if (c.Length < 26)
                return false;
            w = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(c.Slice(18, 4));
            var rawHeight = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(c.Slice(22, 4));
            // A negative height counts by its magnitude. int.MinValue maps to 0 because Math.Abs
            // throws OverflowException on it, and TryAccept then rejects the 0; a negative width
            // is rejected too.
            h = rawHeight == int.MinValue ? 0 : Math.Abs(rawHeight);
        }
        else
            return false;
        return TryAccept(ref width, ref height, w, h);
    }

    /// <summary>Reads the dimension chunks: lossy, lossless, then extended.</summary>
    private static bool TryReadWebP(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        if (c.Length < 16)
            return false;
        if (c[12] == 0x56 && c[13] == 0x50 && c[14] == 0x38 && c[15] == 0x20)
        {
            if (c.Length < 30)
                return false;
            // Each size is the low 14 bits of a little-endian 16-bit value, so the top two bits
            // are dropped.
            var w = (c[26] | (c[27] << 8)) & 0x3FFF;
            var h = (c[28] | (c[29] << 8)) & 0x3FFF;
            return TryAccept(ref width, ref height, w, h);
        }

        if (c[12] == 0x56 && c[13] == 0x50 && c[14] == 0x38 && c[15] == 0x4C)
        {
            // Needs 25 bytes and a fixed byte at position 20. The word at byte 21 holds width-1 in
            // bits 0 to 13 and height-1 in bits 14 to 27, so 99 | (49 << 14) gives 100 by 50.
            if (c.Length < 25 || c[20] != 0x2F)
                return false;
            var bits = c[21] | (c[22] << 8) | (c[23] << 16) | (c[24] << 24);
            var w = (bits & 0x3FFF) + 1;
            var h = ((bits >>> 14) & 0x3FFF) + 1;
            return TryAccept(ref width, ref height, w, h);
        }

        if (c[12] == 0x56 && c[13] == 0x50 && c[14] == 0x38 && c[15] == 0x58)
        {
            if (c.Length < 30)
                return false;
            // Each size is a 24-bit little-endian value plus one: the bytes FF 01 00 give 511 + 1
            // = 512.
            var w = (c[24] | (c[25] << 8) | (c[26] << 16)) + 1;
            var h = (c[27] | (c[28] << 8) | (c[29] << 16)) + 1;
            return TryAccept(ref width, ref height, w, h);
        }

        return false;
    }

    /// <summary>Walks the first image file directory; the first byte selects the byte order.</summary>
    private static bool TryReadTiff(ReadOnlySpan<byte> c, ref int width, ref int height)
    {
        if (c.Length < 8)
            return false;
        // Byte 0 alone is enough to pick the byte order, because IsTiff has already matched both
        // signature forms.
        var little = c[0] == 0x49;
        // The directory offset may not point into the first 8 bytes; a value above int.MaxValue
        // becomes negative in the cast and fails the same test.
        var offset = (int)ReadUInt32(c, 4, little);
        if (offset < 8 || offset + 2 > c.Length)
            return false;
        var entries = (int)ReadUInt16(c, offset, little);
        var position = offset + 2;
        var w = 0;
        var h = 0;
        // Entries are 12 bytes each. The loop stops at truncated data, or as soon as both sizes
        // are positive.
        for (var i = 0; i < entries; i++)
        {
            var entry = position + (i * 12);
            if (entry + 12 > c.Length)
                break;
            var tag = ReadUInt16(c, entry, little);
            var type = ReadUInt16(c, entry + 2, little);
            // Type 3 values are read as 16 bits and all other types as 32 bits, both at entry+8;
            // tag 256 sets w and tag 257 sets h. A 32-bit value above int.MaxValue turns negative
            // and TryAccept rejects it.
            var value = type == 3 ? (int)ReadUInt16(c, entry + 8, little) : (int)ReadUInt32(c, entry + 8, little);
            if (tag == 256)
                w = value;
            else if (tag == 257)
                h = value;
            if (w > 0 && h > 0)
                break;
        }

        return TryAccept(ref width, ref height, w, h);
    }

    private static uint ReadUInt16(ReadOnlySpan<byte> c, int offset, bool little) =>
        little ? (uint)(c[offset] | (c[offset + 1] << 8)) : (uint)((c[offset] << 8) | c[offset + 1]);

    private static uint ReadUInt32(ReadOnlySpan<byte> c, int offset, bool little) =>
        little
            ? (uint)(c[offset] | (c[offset + 1] << 8) | (c[offset + 2] << 16) | (c[offset + 3] << 24))
            : (uint)((c[offset] << 24) | (c[offset + 1] << 16) | (c[offset + 2] << 8) | c[offset + 3]);

    /// <summary>
    /// Every reader ends here; the outputs change only when both sizes are positive.
    /// </summary>
    private static bool TryAccept(ref int width, ref int height, int w, int h)
    {
        if (w <= 0 || h <= 0)
            return false;
        width = w;
        height = h;
        return true;
    }
}
