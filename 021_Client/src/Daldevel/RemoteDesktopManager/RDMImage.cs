using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Pairs a raster image with optional SVG bytes and a color name, all fixed at construction.
    /// </summary>
    public class RDMImage
    {
        public RDMImage(Image image, byte[] svgBytes = null, string colorName = null)
        {
            Image = image;
            SvgBytes = svgBytes;
            ColorName = colorName;
        }

        #region Properties

        public string ColorName { get; private set; }

        public Image Image { get; private set; }

        public byte[] SvgBytes { get; private set; }

        #endregion Properties
    }
}
