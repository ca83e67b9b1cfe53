/*
 * Two renderer choices, Cairo and OpenGL, with implicit values zero and one.
 */
namespace Client.Enums;

public enum RendererType
{
    Cairo,
    OpenGL
}
