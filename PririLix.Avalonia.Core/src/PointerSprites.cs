/*
 * Converts straight-alpha RGBA bytes into a premultiplied BGRA bitmap, first packing
 * channel-swapped, alpha-multiplied pixels into a buffer, then copying it row by row into the
 * locked bitmap.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace PririLix.Avalonia.Core;

/// <summary>Builds the small RGBA sprites used for remote pointer shapes.</summary>
public static class PointerSprites
{
    /// <summary>Creates a premultiplied-alpha cursor bitmap from RGBA sprite data.</summary>
    public static WriteableBitmap CreateBitmap(int width, int height, ReadOnlySpan<byte> rgba)
    {
        var bitmap = new WriteableBitmap(
            new PixelSize(width, height),
            new Vector(96, 96),
            PixelFormat.Bgra8888,
            AlphaFormat.Premul);
        var converted = new byte[width * height * 4];
        // Stops at the shorter of the input and the buffer, so missing pixels stay zero
        // (transparent) and extra input is ignored.
        for (var source = 0; source + 3 < rgba.Length && source + 3 < converted.Length; source += 4)
        {
            var red = rgba[source];
            var green = rgba[source + 1];
            var blue = rgba[source + 2];
            var alpha = rgba[source + 3];
            // Integer premultiply truncates: blue 200 at alpha 128 gives 200*128/255 = 100.
            converted[source] = (byte)(blue * alpha / 255);
            converted[source + 1] = (byte)(green * alpha / 255);
            converted[source + 2] = (byte)(red * alpha / 255);
            converted[source + 3] = alpha;
        }

        using var target = bitmap.Lock();
        var rowBytes = width * 4;
        for (var row = 0; row < height; row++)
        {
            // The destination advances by the bitmap's stride, which may be larger than the packed
            // row width.
            Marshal.Copy(converted, row * rowBytes, target.Address + (row * target.RowBytes), rowBytes);
        }

        return bitmap;
    }
}
