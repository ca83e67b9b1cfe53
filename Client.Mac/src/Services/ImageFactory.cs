using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;
using Image = Daldevel.Drawing.Image;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The images Kernel's factory makes on macOS: the core's image, which the front end draws from its name
    /// (as an AppKit image of that name) once the caller names it.
    /// </summary>
    public class ImageFactory : IImageFactory
    {
        public string ServiceName => nameof(IImageFactory);

        public IImage Create() => new Image((IImage)null);
    }
}
