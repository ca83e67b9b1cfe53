/*
 * Provides basic image helpers: reading width and height through out parameters, building an image
 * from bytes, writing an image as Base64 in a chosen ImageFormat, and resizing.
 */
using Daldevel.Drawing;
using System.Drawing.Imaging;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IImageUtilsService : IService
    {
        void GetImageDimensions(Image image, out int width, out int height);

        Image GetImageFromBytes(byte[] bytes);

        string ImageToBase64(Image image, ImageFormat format);

        Image ResizeImage(Image srcImage, int newWidth, int newHeight);
    }
}
