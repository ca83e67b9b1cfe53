/*
 * Hands out images that start with no bitmap and no name.
 */
using Android.Graphics;

using Daldevel.RemoteDesktopManager.Services;

using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Client
{
    public class ImageFactory : IImageFactory
    {
        public IImage Create()
        {
            return new Image();
        }

        /// <summary>
        /// A fixed name that identifies this factory as a service.
        /// </summary>
        public string ServiceName
        {
            get { return "RemoteImage"; }
        }
    }
}
