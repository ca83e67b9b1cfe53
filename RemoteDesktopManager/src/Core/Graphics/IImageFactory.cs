using Daldevel.RemoteDesktopManager.Services;

namespace Core.Graphics
{
    /// <summary>
    /// A factory responsible of creating IImage objects.
    /// </summary>
    public interface IImageFactory : IService
    {
        /// <summary>
        /// Returns a new IImage instance on each call, created by the platform's implementation.
        /// </summary>
        IImage Create();
    }
}
