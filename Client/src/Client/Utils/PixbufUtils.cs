using System.Runtime.InteropServices;
using Gdk;

namespace Client.Utils;

public static class PixbufUtils
{
    /// <summary>
    /// Disposes the passed pixbuf and replaces it, so other references to the old one become
    /// invalid.
    /// </summary>
    public static void SwitchRedAndBlue(ref Pixbuf pixbuf)
    {
        // A pixbuf without alpha gets one first, so every row holds 4 bytes a pixel.
        if (!pixbuf.HasAlpha)
        {
            var withAlpha = pixbuf.AddAlpha(false, 0, 0, 0);
            pixbuf.Dispose();
            pixbuf = withAlpha;
        }

        var byteArray = new byte[pixbuf.ByteLength];
        Marshal.Copy(pixbuf.Pixels, byteArray, 0, byteArray.Length);

        var width = pixbuf.Width;
        var height = pixbuf.Height;
        var rowstride = pixbuf.Rowstride;
        var packed = new byte[width * height * 4];

        for (var y = 0; y < height; y++)
        {
            // Rows are copied without their padding, width * 4 bytes each.
            Array.Copy(byteArray, y * rowstride, packed, y * width * 4, width * 4);
        }

        for (var i = 0; i < packed.Length; i += 4)
        {
            // Red and blue are reversed
            (packed[i], packed[i + 2]) = (packed[i + 2], packed[i]);
        }

        pixbuf.Dispose();
        // Always rebuilt as 8-bit RGBA.
        pixbuf = new Pixbuf(packed, Colorspace.Rgb, true, 8, width, height, width * 4);
    }
}
