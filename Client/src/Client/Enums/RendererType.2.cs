/*
 * Names two renderer kinds, Cairo (0) and OpenGL (1).
 */
namespace Client.Enums
{
    public enum RendererType
    {
        Cairo,
        OpenGL,
    }
}
