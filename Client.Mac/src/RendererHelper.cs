/*
 * Creates a new renderer view for the chosen rendering engine on each call.
 */
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
    public static class RendererHelper
    {
        public static IRendererView GetRendererView(RenderingEngine engine)
        {
            switch (engine)
            {
                case RenderingEngine.OpenGL:
                    return new OpenGLRendererView();
                case RenderingEngine.CoreGraphics:
                    return new CGRendererView();
                // Any other engine value picks Metal when the system service reports support for
                // it, and OpenGL otherwise.
                default:
                    if (Kernel.SystemService.MetalSupported)
                    {
                        return new MetalRendererView();
                    }

                    return new OpenGLRendererView();
            }
        }
    }
}
