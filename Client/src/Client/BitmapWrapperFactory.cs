using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;
using Image = Daldevel.Drawing.Image;

namespace Client
{
    /// <summary>
    /// The bitmap wrappers Kernel hands out in the GTK front end: a pixbuf read from a file, or from encoded
    /// bytes and scaled to the given size. Every Create builds a new wrapper.
    /// </summary>
    public class BitmapWrapperFactory : IBitmapWrapperFactory
    {
        public string ServiceName => nameof(IBitmapWrapperFactory);

        public IBitmapWrapper Create(string path) => new BitmapWrapper(new Gdk.Pixbuf(path));

        public IBitmapWrapper Create(byte[] bytes, int size) => new BitmapWrapper(new Gdk.Pixbuf(bytes).ScaleSimple(size, size, Gdk.InterpType.Bilinear));

        private sealed class BitmapWrapper : IBitmapWrapper
        {
            private readonly Gdk.Pixbuf pixbuf;

            public BitmapWrapper(Gdk.Pixbuf pixbuf)
            {
                this.pixbuf = pixbuf;
            }

            public int Height => pixbuf.Height;

            public string ImageName { get; set; }

            public int Width => pixbuf.Width;

            public Image ToImage() => pixbuf;
        }
    }
}
