using System.Collections.Generic;

namespace Core.Graphics
{
    /// <summary>
    /// The images of an ImageList, by index.
    /// </summary>
    public class ImageCollection : List<Daldevel.Drawing.Image>
    {
    }
}
