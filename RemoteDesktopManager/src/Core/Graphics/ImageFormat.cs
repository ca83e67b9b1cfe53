/*
 * Image formats known to the graphics layer; Png is the only member, so it is also the default
 * value 0.
 */
namespace Core.Graphics
{
    public enum ImageFormat
    {
        Png
    }
}
