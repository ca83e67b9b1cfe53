using System;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Client
{
    /// <summary>
    /// Creates empty PngImage instances whose bitmap is later resolved from the ImageName set on
    /// them.
    /// </summary>
    public class PngImageFactory : IImageFactory
    {
        public String ServiceName => nameof(IImageFactory);
        public IImage Create()
        {
            return new PngImage();
        }
    }
}
