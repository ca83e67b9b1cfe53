/*
 * Implements the image utility service for GTK by working on Gdk pixbufs, either directly or
 * through the shared ImageUtils helpers.
 */
using Daldevel.RemoteDesktopManager.Services;
using Client.Messages;
using Daldevel.Cadeau;
using Daldevel.Drawing;
using Daldevel.Graphics;
using Daldevel.Utils;
using Gdk;
using System.Drawing.Imaging;

namespace Client
{
    // @start RPC_IDmit
    public class ImageUtilsService : IImageUtilsService
    {
        public string ServiceName => "ImageUtilsService";

        // @start RPC_skipmit
        public void GetImageDimensions(Image image, out int width, out int height)
        {
            // When the image is null, or its native image is null, both dimensions come out as 0
            // rather than throwing.
            var nativeImage = ((INativeImage)image)?.NativeImage;
            width = nativeImage?.Width ?? 0;
            height = nativeImage?.Height ?? 0;
        }
        // @end RPC_skipmit

        public Image GetImageFromBytes(byte[] bytes)
        {
            // Pixbuf parses the encoded image bytes itself, so the byte array is expected to hold
            // a complete image file such as PNG or JPEG data.
            return new Pixbuf(bytes);
        }

        public string ImageToBase64(Image image, ImageFormat format)
        {
            return ImageUtils.ImageToBase64(image, format);
        }

        public Image ResizeImage(Image srcImage, int newWidth, int newHeight)
        {
            // The source image is converted to a Pixbuf first, because the resize helper works on
            // that type.
            return ImageUtils.ResizeImage(srcImage.ToPixbuf(), newWidth, newHeight);
        }
    }
    // @end RPC_IDmit
}
