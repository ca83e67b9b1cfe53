using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;
using Image = Daldevel.Drawing.Image;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The bitmap wrappers Kernel hands out on macOS: an AppKit image read from a file, or from encoded bytes and
    /// shown at the given size. Every Create builds a new wrapper.
    /// </summary>
    public class BitmapWrapperFactory : IBitmapWrapperFactory
    {
        public string ServiceName => nameof(IBitmapWrapperFactory);

        public IBitmapWrapper Create(string path) => new BitmapWrapper(new NSImage(path));

        public IBitmapWrapper Create(byte[] bytes, int size) => new BitmapWrapper(new NSImage(NSData.FromArray(bytes)) { Size = new CGSize(size, size) });

        private sealed class BitmapWrapper : IBitmapWrapper
        {
            private readonly NSImage image;

            public BitmapWrapper(NSImage image)
            {
                this.image = image;
                ImageName = image.Name;
            }

            public int Height => (int)image.Size.Height;

            public string ImageName { get; set; }

            public int Width => (int)image.Size.Width;

            public Image ToImage() => image;
        }
    }
}
