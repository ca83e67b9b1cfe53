/*
 * Adapts image helpers to the image service interface, working on Gdk pixbufs: it reads sizes,
 * builds an image from encoded bytes, and passes Base64 encoding and resizing to the shared image
 * utilities.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;

namespace Client
{
  public class ImageUtilsService : IImageUtilsService
  {
    public string ServiceName => "ImageUtilsService";

    public void GetImageDimensions(Image image, out int width, out int height)
    {
      // A null image or a null native pixbuf yields 0 by 0 instead of throwing.
      var imageAsPixBuf = image?.NativeImage;
      width = imageAsPixBuf?.Width ?? 0;
      height = imageAsPixBuf?.Height ?? 0;
    }
    public Image GetImageFromBytes(byte[] bytes)
    {
        return new Pixbuf(bytes);
    }
    public string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
    {
      return ImageUtils.ImageToBase64(image, format);
    }

    public Image ResizeImage(Image srcImage, int newWidth, int newHeight)
    {
      return ImageUtils.ResizeImage(srcImage.ToPixbuf(), newWidth, newHeight);
    }
  }
}
