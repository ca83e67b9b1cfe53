/*
 * Converts between Avalonia bitmaps and PixelHolder. TryGetPixels copies a bitmap's pixels into a
 * new, tightly packed array through a temporarily pinned handle. ToBitmap locks a holder and
 * builds a Bitmap from the locked address.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

internal static class BitmapFactory
{
    public static bool TryGetPixels(IImage? image, out PixelHolder pixels)
    {
        pixels = default;

        // Only a Bitmap can copy its pixels out. Any other image, or a bitmap with no area, yields
        // false and a default holder.
        if (image is not Bitmap bitmap)
        {
            return false;
        }

        var pixelSize = bitmap.PixelSize;
        if (pixelSize.Width <= 0 || pixelSize.Height <= 0)
        {
            return false;
        }

        var format = bitmap.Format ?? PixelFormats.Bgra8888;
        // Bits are rounded up to whole bytes: 32 bits gives 4 and 24 gives (24+7)/8 = 3. Rows
        // carry no padding, so a 100-pixel-wide Bgra8888 bitmap has stride 400, and checked
        // arithmetic throws on overflow instead of wrapping.
        var bytesPerPixel = (format.BitsPerPixel + 7) / 8;
        var stride = checked(pixelSize.Width * bytesPerPixel);
        var data = new byte[checked(stride * pixelSize.Height)];

        // Avalonia bitmaps specify alpha-premultiplied colors if any.
        const AlphaFormat alphaFormat = AlphaFormat.Premul;
        var dpi = bitmap.Dpi;

        // Bitmap does not allow to copy to a byte[] as it's typed as void*/IntPtr. We chose pinning it for this scenario.
        var handle = GCHandle.Alloc(data, GCHandleType.Pinned);

        try
        {
            bitmap.CopyPixels(new PixelRect(pixelSize), handle.AddrOfPinnedObject(), data.Length, stride);
        }
        finally
        {
            // The pin is released even when CopyPixels throws.
            handle.Free();
        }

        pixels = new PixelHolder(data, pixelSize, stride, format, alphaFormat, dpi);

        return true;
    }

    public static Bitmap ToBitmap(PixelHolder pixels)
    {
        if (pixels.IsEmpty)
        {
            throw new InvalidOperationException("Cannot create a bitmap from an empty PixelHolder.");
        }

        // The framebuffer, and with it the pin, is disposed when the method returns.
        using var framebuffer = pixels.Lock();

        return new Bitmap(pixels.Format, pixels.AlphaFormat, framebuffer.Address, pixels.Size, pixels.Dpi, pixels.Stride);
    }
}
