using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// ImageResources' SVG lookup in the form the front end calls it: on the SVG name itself.
    /// </summary>
    public static class SvgNameExtensions
    {
        public static Image GetSvgSmallImage(this string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None)
        {
            return ImageResources.GetSvgSmallImage(svgName, imagePaletteType);
        }
    }
}
