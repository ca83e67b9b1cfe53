/*
 * Builds a new renderer view for the requested rendering engine. Nothing is cached, so each call
 * returns a fresh instance.
 */
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Rendering;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Helpers
{
    public static class RendererHelper
    {
        public static IRendererView GetRendererView(RenderingEngine engine)
        {
            switch (engine)
            {
                case RenderingEngine.CoreGraphics:
                    return new CGRendererView();
                case RenderingEngine.Metal:
                    {
                        // Without Metal support, the fallback is OpenGL rather than CoreGraphics.
                        if (Kernel.SystemService.MetalSupported)
                        {
                            return new MetalRendererView();
                        }

                        return new OpenGLRendererView();
                    }
                // OpenGL is returned without any capability check.
                case RenderingEngine.OpenGl:
                    {
                        return new OpenGLRendererView();
                    }
                // Any other engine value behaves like the Metal case: Metal when the system
                // supports it, otherwise OpenGL.
                default:
                    {
                        if (Kernel.SystemService.MetalSupported)
                        {
                            return new MetalRendererView();
                        }

                        return new OpenGLRendererView();
                    }
            }
        }
    }
}
