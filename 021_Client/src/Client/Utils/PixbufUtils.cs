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
        var byteArray = new byte[pixbuf.ByteLength];
        Marshal.Copy(pixbuf.Pixels, byteArray, 0, byteArray.Length);

        for (var i = 0; i < byteArray.Length; i += pixbuf.NChannels)
        {
            // Red and blue are reversed
            (byteArray[i], byteArray[i + 2]) = (byteArray[i + 2], byteArray[i]);
        }

        var width = pixbuf.Width;
        var height = pixbuf.Height;

        pixbuf.Dispose();
        // Always rebuilt as 8-bit RGBA.
        pixbuf = new Pixbuf(byteArray, Colorspace.Rgb, true, 8, width, height, width * 4);
    }
}
