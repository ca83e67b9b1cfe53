/*
 * Abstracts a bitmap with its height, width and settable name, and converts it to a
 * Daldevel.Drawing.Image on request.
 */
using Daldevel.Drawing;

namespace Core.Graphics
{
    public interface IBitmapWrapper
    {
        int Height { get; }
        string ImageName { get; set; }
        int Width { get; }

        Daldevel.Drawing.Image ToImage();
    }
}
