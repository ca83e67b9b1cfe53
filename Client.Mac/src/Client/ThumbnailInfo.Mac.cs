using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// The macOS edition of a recording view's thumbnail: the frame the recorder takes for one tick, drawn in a bitmap
    /// context (021's ThumbnailInfo is the GTK edition, over a Pixbuf).
    /// </summary>
    public class ThumbnailInfo
    {
        public ThumbnailInfo(IEmbeddedView controller, CGBitmapContext image)
        {
            this.Image = image;
            this.Controller = controller;
        }

        public IEmbeddedView Controller { get; }

        public CGBitmapContext Image { get; }
    }
}
