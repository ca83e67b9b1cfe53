/*
 * Pairs an embedded view with either a captured pixbuf or a live flag, for use as a thumbnail.
 */
using Client.Interfaces;
using Client.Views.Embedded;
using Gdk;

namespace Client
{
    public class ThumbnailInfo
    {
        public ThumbnailInfo(IEmbeddedView controller, Gdk.Pixbuf image)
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

        /// <summary>
        /// Valid when the thumbnail is live or has an image. The image constructor leaves IsLive
        /// false, so it depends on a non-null pixbuf.
        /// </summary>
        public bool IsValid => IsLive || Image != null;
    }
}
