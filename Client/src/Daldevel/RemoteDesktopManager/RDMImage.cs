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

        /// <summary>
        /// An image given by its interface is kept as the core image it is, or wrapped in one.
        /// </summary>
        public RDMImage(Core.Graphics.IImage image, byte[] svgBytes = null, string colorName = null)
            : this(image as Image ?? (image == null ? null : new Image(image)), svgBytes, colorName)
        {
        }

        #region Properties

        public string ColorName { get; private set; }

        public Image Image { get; private set; }

        public byte[] SvgBytes { get; private set; }

        #endregion Properties
    }
}
