using System;
using System.Drawing.Imaging;
using Daldevel.Drawing;

namespace Daldevel.Utils
{
    /// <summary>
    /// Resizing and encoding of images, done on the GTK pixbuf that the core image converts to.
    /// </summary>
    public static class ImageUtils
    {
        /// <summary>
        /// A copy scaled to the given size; the image itself when it is null or the size is empty.
        /// </summary>
        public static Image ResizeImage(Image image, int width, int height)
        {
            Gdk.Pixbuf pixbuf = image;
            if (pixbuf == null || width <= 0 || height <= 0)
            {
                return image;
            }

            return pixbuf.ScaleSimple(width, height, Gdk.InterpType.Bilinear);
        }

        /// <summary>
        /// The image encoded in the format (PNG for one the pixbuf can't write) as base64; empty for no image.
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            Gdk.Pixbuf pixbuf = image;
            if (pixbuf == null)
            {
                return string.Empty;
            }

            string type = ImageFormat.Jpeg.Equals(format) ? "jpeg"
                : ImageFormat.Bmp.Equals(format) ? "bmp"
                : ImageFormat.Icon.Equals(format) ? "ico"
                : ImageFormat.Tiff.Equals(format) ? "tiff"
                : "png";
            return Convert.ToBase64String(pixbuf.SaveToBuffer(type));
        }
    }
}
