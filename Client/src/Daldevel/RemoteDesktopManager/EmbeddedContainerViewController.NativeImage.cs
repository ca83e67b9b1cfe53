using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The container's entry image as an AppKit image (the terminal broadcast list shows it).
    /// </summary>
    public static class EmbeddedContainerViewControllerNativeImage
    {
        extension(EmbeddedContainerViewController container)
        {
            public NSImage NativeImage => container.Image.ToNSImage();
        }
    }
}
