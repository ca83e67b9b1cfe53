using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Linq;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over CustomImageService for saving and loading custom connection images.
    /// </summary>
    internal static class CustomImageManager
    {
        /// <summary>
        /// The global custom images of the current data source (its global vault's, when it has one).
        /// </summary>
        internal static Connection[] Images => EngineCurrencyManager.DataSourceEngine.GlobalCustomImages;

        /// <summary>
        /// With cacheOnly set, the flag is passed on so the service can limit the save to its
        /// cache.
        /// </summary>
        internal static void SaveImage(Connection connection,bool cacheOnly = false)
        {
            CustomImageService.SaveImage(connection, cacheOnly);
        }

        /// <summary>
        /// Deletes the custom image entry from the data source (its global vault's, when it has one).
        /// </summary>
        internal static void DeleteImage(Connection connection)
        {
            EngineCurrencyManager.DataSourceEngine.DeleteImage(connection);
        }

        /// <summary>
        /// Large and small images are loaded by separate calls that take the same image name.
        /// </summary>
        internal static Image LoadCustomLargeImage(string imageName)
        {
            return CustomImageService.LoadCustomLargeImage(imageName);
        }

        internal static Image LoadCustomSmallImage(string imageName)
        {
            return CustomImageService.LoadCustomSmallImage(imageName);
        }

        /// <summary>
        /// The built-in images' names are the sample prefix, the icon's name and its colour, the default colour
        /// being black (e.g. SampleLetterSBlack).
        /// </summary>
        internal const string DefaultSamplePrefix = "Sample";

        internal const string DefaultColorName = "Black";

        /// <summary>
        /// An image's name without its colour (SampleLetterSBlack gives SampleLetterS).
        /// </summary>
        internal static string ExtractName(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return imageName;
            }

            foreach (var colorName in Definitions.Select(d => d.Name).Append(DefaultColorName))
            {
                if (!string.IsNullOrEmpty(colorName) && imageName.EndsWith(colorName, System.StringComparison.Ordinal))
                {
                    return imageName.Substring(0, imageName.Length - colorName.Length);
                }
            }

            return imageName;
        }

        /// <summary>
        /// Custom images are managed where the engine's data source supports them.
        /// </summary>
        internal static bool IsImageManagementAvailable(ConnectionEngine engine)
        {
            return engine?.DataSource != null && engine.DataSource.IsCustomImageSupported;
        }

        /// <summary>
        /// The colour variants of the default images. The colour palette is art data the first commit doesn't hold,
        /// so no variant is defined: the default images only.
        /// </summary>
        internal static CustomImageColorDefinition[] Definitions { get; } = new CustomImageColorDefinition[0];

        /// <summary>
        /// The library of built-in custom images. Its art is not in the first commit, so the library is empty.
        /// </summary>
        internal static CustomImageSet[] GetCustomLargesImages() => new CustomImageSet[0];

        /// <summary>
        /// The image of an SVG drawn in the light and the dark appearance. This build has no appearance-dependent
        /// images: the light drawing is the image, under the name given.
        /// </summary>
        internal static Image GetThemedSvgImage(string imageName, string lightSvg, string darkSvg, int size)
        {
            var image = ImageManager.ConvertSvgToImage(lightSvg, size);
            if (image != null)
            {
                ((Core.Graphics.IImage)image).ImageName = imageName;
            }

            return image;
        }

        /// <summary>
        /// A colour variant of the default images: its name and the palette its art is drawn in.
        /// </summary>
        internal class CustomImageColorDefinition
        {
            internal CustomImageColorDefinition(string name, ImagePaletteType color)
            {
                Name = name;
                Color = color;
            }

            public string Name { get; }

            public ImagePaletteType Color { get; }
        }

        /// <summary>
        /// A colour variant with its own palette in the dark appearance.
        /// </summary>
        internal sealed class ThemedCustomImageColorDefinition : CustomImageColorDefinition
        {
            internal ThemedCustomImageColorDefinition(string name, ImagePaletteType color, ImagePaletteType darkColor) : base(name, color)
            {
                DarkColor = darkColor;
            }

            public ImagePaletteType DarkColor { get; }
        }
    }
}
