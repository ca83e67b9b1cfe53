namespace Daldevel.RemoteDesktopManager
{
    public enum RenderingEngine
    {
        Undefined,
        Default,
        CoreAnimation,
        CoreGraphics,
        DefaultLowest,
        Gdi,
        Metal,
        OpenGL,
        OpenGl = OpenGL,
    }
}
