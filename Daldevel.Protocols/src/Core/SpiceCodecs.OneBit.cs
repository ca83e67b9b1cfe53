using System.Buffers.Binary;
using SkiaSharp;

namespace Daldevel.Protocols.Core;

internal partial class SpiceCodecs
{
    /// <summary>
    /// Décode un bitmap SPICE 1 bit (format 1 = 1BIT_LE, bit de poids faible à gauche; format 2 =
    /// 1BIT_BE, bit de poids fort à gauche). Même en-tête que DecodePaletteBitmap; sans palette,
    /// 0 est noir et 1 blanc.
    /// </summary>
    private unsafe SKBitmap? Decode1BitBitmap(ReadOnlySpan<byte> data, int width, int height)
    {
        byte format = data[0];
        byte flags = data[1];
        int headerWidth = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(2));
        int headerHeight = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(6));
        int stride = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(10));
        if (headerWidth > 0 && headerWidth <= 8192) width = headerWidth;
        if (headerHeight > 0 && headerHeight <= 8192) height = headerHeight;
        if (stride < (width + 7) / 8) stride = (width + 7) / 8;

        uint[] palette = { 0xFF000000, 0xFFFFFFFF };
        int pixelDataOffset = 18;
        if ((flags & 0x02) != 0)
        {
            if (data.Length < 22) return null;
            pixelDataOffset = 22;
            var cached = GetCachedPalette?.Invoke(BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(14)));
            if (cached is { Length: >= 2 }) palette = cached;
        }
        else
        {
            uint palStart = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(14));
            if (palStart > 0 && palStart + 18 <= (uint)data.Length && BinaryPrimitives.ReadUInt16LittleEndian(data.Slice((int)palStart + 8)) >= 2)
            {
                palette = new[]
                {
                    BinaryPrimitives.ReadUInt32LittleEndian(data.Slice((int)palStart + 10)),
                    BinaryPrimitives.ReadUInt32LittleEndian(data.Slice((int)palStart + 14)),
                };
                ulong paletteId = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice((int)palStart));
                if ((flags & 0x01) != 0 && paletteId != 0) CachePalette?.Invoke(paletteId, palette);
            }
        }

        ReadOnlySpan<byte> pixelData = data.Slice(pixelDataOffset);
        height = Math.Min(height, pixelData.Length / stride);
        if (width <= 0 || height <= 0) return null;

        var result = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Opaque);
        uint* dst = (uint*)result.GetPixels().ToPointer();
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                byte b = pixelData[y * stride + (x >> 3)];
                int bit = format == 1 ? (b >> (x & 7)) & 1 : (b >> (7 - (x & 7))) & 1;
                dst[y * width + x] = palette[bit] | 0xFF000000;
            }
        }

        return result;
    }
}
