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
        /// Moves the images the vault's entries hold themselves into the system vault's custom images: the user picks
        /// the images and the destination folder; an image the system vault already holds is used, copied or ignored
        /// as the user answers; each entry showing a migrated image is then linked to it.
        /// </summary>
        internal static void MigrateCustomImages(ConnectionEngine engine)
        {
            var entries = engine.InternalConnectionList.List
                .Where(c => c.ConnectionType != ConnectionType.Image && c.Image != null && c.Image.Length > 0 && !c.HasLinkedImage)
                .ToList();
            var selection = UIService.ShowMigrateCertainCustomImages(entries.Select(c => c.Image).ToList());
            if (selection == null || selection.Canceled || selection.Images == null)
            {
                return;
            }

            int? answerForAll = null;
            foreach (var info in selection.Images)
            {
                var image = engine.GlobalCustomImages.FirstOrDefault(i => i.ImageMD5 == info.MD5);
                if (image != null)
                {
                    var answer = answerForAll;
                    if (answer == null)
                    {
                        var duplicate = UIService.ShowMigrateDuplicateCustomImages(info.Image, selection.Folder);
                        answer = duplicate.Result;
                        if (duplicate.ApplyToAllDuplicates)
                        {
                            answerForAll = answer;
                        }
                    }

                    if (answer == (int)ImageMigrationHelper.EImageDuplicateAction.Ignore)
                    {
                        continue;
                    }

                    if (answer == (int)ImageMigrationHelper.EImageDuplicateAction.CreateCopy)
                    {
                        image = null;
                    }
                    else if (answer != (int)ImageMigrationHelper.EImageDuplicateAction.UseImageAlreadyInTheSystemVault)
                    {
                        return;
                    }
                }

                var users = entries.Where(c => EncryptionManager.CalculateMD5(c.Image) == info.MD5).ToList();
                if (image == null)
                {
                    image = new Connection
                    {
                        ID = System.Guid.NewGuid(),
                        ConnectionType = ConnectionType.Image,
                        Name = users.Select(c => c.Name).FirstOrDefault() ?? info.Text,
                        Group = selection.Folder,
                        CustomImage = { Image = info.OriginalByteArray, ImageMD5 = info.MD5 }
                    };
                    engine.SaveImage(image);
                }

                foreach (var entry in users)
                {
                    entry.Image = null;
                    entry.ImageMD5 = string.Empty;
                    entry.CustomImageID = image.ID.ToString();
                    engine.SaveConnection(entry);
                }
            }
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
