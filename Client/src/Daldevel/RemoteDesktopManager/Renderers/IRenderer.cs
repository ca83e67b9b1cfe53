/*
 * Rendering contract over a native memory buffer, with zoom, thumbnails, region updates and input
 * coordinate scaling.
 */
using Daldevel.NativeSessions;

namespace Daldevel.RemoteDesktopManager.Renderers
{
    public interface IRenderer
    {
        IMemoryBuffer MemoryBuffer { get; }

        float Zoom { get; set; }
        
        Gdk.Pixbuf GetThumbnail(int width, int height);

        /// <summary>
        /// Takes the memory buffer together with a width and height.
        /// </summary>
        void Initialize(IMemoryBuffer memoryBuffer, int width, int height);

        void RegionUpdated(Gdk.Rectangle rect);

        (int X, int Y) ScaleInput(int x, int y);
    }
}
