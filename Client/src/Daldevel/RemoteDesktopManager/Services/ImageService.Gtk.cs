using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The image service's Linux piece (the shared part is the macOS program's ImageService.cs): a GTK image's bytes.
    /// </summary>
    public partial class ImageService
    {
        /// <summary>
        /// The image's encoded bytes; a GTK image's as PNG.
        /// </summary>
        public byte[] GetImageBytes(Image image) => image == null ? null : image.Data ?? ((Gdk.Pixbuf)image)?.SaveToBuffer("png");
    }
}
