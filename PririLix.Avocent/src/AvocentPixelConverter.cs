/*
 * unpacks each source pixel into red, green and blue bytes and writes them in the byte order of
 * the requested format. Convert gets the pixel size from BytesPerPixel, checks the destination
 * size once up front, and then fills the destination pixel by pixel. The source's top byte is
 * ignored.
 */
using System;
using PririLix.Core;

namespace PririLix.Avocent;

/// <summary>
/// normalises the decoder's packed 32-bit pixels (blue in the low byte, red in bits 16-23) to the
/// consumer's requested <see cref="PixelFormat"/>, writing an opaque alpha for the 32-bit formats
/// and dropping it for <see cref="PixelFormat.Rgb24"/>/<see cref="PixelFormat.Bgr24"/>.
/// </summary>
internal static class AvocentPixelConverter
{
    internal static int BytesPerPixel(PixelFormat format) => format switch
    {
        PixelFormat.Rgba32 or PixelFormat.Bgra32 => 4,
        PixelFormat.Rgb24 or PixelFormat.Bgr24 => 3,
        _ => throw new NotSupportedException($"unsupported pixel format {format}"),
    };

    internal static void Convert(ReadOnlySpan<uint> source, Span<byte> destination, PixelFormat format)
    {
        var bytesPerPixel = BytesPerPixel(format);
        // destination bytes past the converted pixels are left untouched. For example, 10 pixels
        // in Rgb24 need 30 bytes, so a 32-byte buffer passes the check and its last 2 bytes stay
        // as they were.
        if (destination.Length < source.Length * bytesPerPixel)
        {
            throw new ArgumentException("destination buffer is too small for the requested pixel format", nameof(destination));
        }

        for (var index = 0; index < source.Length; index++)
        {
            var pixel = source[index];
            // 0x00112233 unpacks to blue 0x33, green 0x22 and red 0x11. Rgba32 then writes 11 22
            // 33 FF, and Bgr24 writes 33 22 11.
            var blue = (byte)(pixel & 0xFF);
            var green = (byte)((pixel >> 8) & 0xFF);
            var red = (byte)((pixel >> 16) & 0xFF);
            var offset = index * bytesPerPixel;

            switch (format)
            {
                case PixelFormat.Rgba32:
                    destination[offset + 0] = red;
                    destination[offset + 1] = green;
                    destination[offset + 2] = blue;
                    destination[offset + 3] = 0xFF;
                    break;
                case PixelFormat.Bgra32:
                    destination[offset + 0] = blue;
                    destination[offset + 1] = green;
                    destination[offset + 2] = red;
                    destination[offset + 3] = 0xFF;
                    break;
                case PixelFormat.Rgb24:
                    destination[offset + 0] = red;
                    destination[offset + 1] = green;
                    destination[offset + 2] = blue;
                    break;
                case PixelFormat.Bgr24:
                    destination[offset + 0] = blue;
                    destination[offset + 1] = green;
                    destination[offset + 2] = red;
                    break;
                default:
                    throw new NotSupportedException($"unsupported pixel format {format}");
            }
        }
    }
}
