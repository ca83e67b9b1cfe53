using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// One image palette's colour, as the front end sets it for its theme (ImagePaletteManager.GetDefinition).
    /// </summary>
    public class ImagePaletteDefinition
    {
        public ImagePaletteDefinition(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
