using AppKit;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The image service's macOS piece: an AppKit image's bytes.
    /// </summary>
    public partial class ImageService
    {
        /// <summary>
        /// The image's encoded bytes; an AppKit image's as TIFF.
        /// </summary>
        public byte[] GetImageBytes(Image image) => image == null ? null : image.Data ?? ((NSImage)image)?.AsTiff()?.ToArray();
    }
}
