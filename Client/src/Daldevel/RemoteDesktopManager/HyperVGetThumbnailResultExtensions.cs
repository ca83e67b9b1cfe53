using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Hyper-V thumbnail command's result as the macOS views show it.
    /// </summary>
    public static class HyperVGetThumbnailResultExtensions
    {
        /// <summary>
        /// The thumbnail's image; null when the command returned no image data.
        /// </summary>
        public static NSImage GetNSImage(this HyperVGetThumbnailResult result)
        {
            if (result?.ImageData == null || result.ImageData.Length == 0)
            {
                return null;
            }

            return new NSImage(NSData.FromArray(result.ImageData));
        }
    }
}
