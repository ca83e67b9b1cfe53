using AppKit;

namespace Client.Controls
{
    /// <summary>
    /// The name an image was loaded by (NSImage.ImageNamed), which the toolbar compares to tell which image a
    /// button shows.
    /// </summary>
    public static class NSImageNameExtensions
    {
        extension(NSImage image)
        {
            public string ImageName => image.Name;
        }
    }
}
