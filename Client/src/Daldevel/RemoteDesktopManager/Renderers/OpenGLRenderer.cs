using System;
using Daldevel.RemoteConnections;
using Gdk;

// Moved whole from CairoRenderer.cs, whose CairoRenderer stays out as a copy (CairoRenderer.2.cs is built).
namespace Daldevel.RemoteDesktopManager.Renderers
{
    public class OpenGLRenderer : IRenderer
    {
        public IMemoryBuffer MemoryBuffer { get; }
        public float Zoom { get; set; }
        
        public Pixbuf GetThumbnail(int width, int height)
        {
            throw new NotSupportedException();
        }

        public void Initialize(IMemoryBuffer memoryBuffer, int width, int height)
        {
            throw new NotSupportedException();
        }

        public void RegionUpdated(Gdk.Rectangle rect)
        {
            throw new NotSupportedException();
        }

        public (int X, int Y) ScaleInput(int x, int y)
        {
            throw new NotSupportedException();
        }
    }
}
