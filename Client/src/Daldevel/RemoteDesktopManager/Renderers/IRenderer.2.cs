/*
 * A renderer for a remote display held in an IMemoryBuffer. Initialize supplies the buffer and its
 * size, RegionUpdated reports changed rectangles, GetThumbnail returns a Pixbuf, and ScaleInput
 * converts input coordinates.
 */
using Daldevel.NativeSessions;
using Client;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ConnectionRemoteDesktop;
using Gdk;
using Rectangle = Gdk.Rectangle;

namespace Daldevel.RemoteDesktopManager.Renderers
{
    public interface IRenderer
    {
        IMemoryBuffer MemoryBuffer { get; }

        float Zoom { get; set; }

        Pixbuf GetThumbnail(int width, int height);

        void Initialize(IMemoryBuffer memoryBuffer, int width, int height);

        /// <summary>
        /// Rectangle here is Gdk.Rectangle, through the alias above.
        /// </summary>
        void RegionUpdated(Rectangle rect);

        (int X, int Y) ScaleInput(int x, int y);
    }
}
