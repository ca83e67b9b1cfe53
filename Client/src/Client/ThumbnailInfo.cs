/*
 * Pairs an embedded view with either a captured pixbuf or a live flag; IsValid is true when there
 * is something to show, either a live view or a non-null image.
 */
using Gdk;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Client
{
    public class ThumbnailInfo
    {
        public ThumbnailInfo(IEmbeddedView controller, Pixbuf image)
        {
            this.Image = image;
            this.Controller = controller;
        }

        public ThumbnailInfo(BaseEmbeddedView controller, bool isLive)
        {
            this.Image = null;
            this.IsLive = isLive;
            this.Controller = controller;
        }

        public IEmbeddedView Controller { get; }
        public Pixbuf Image { get; }
        public bool IsLive { get; }

        public bool IsValid => this.IsLive || this.Image != null;
    }
}
