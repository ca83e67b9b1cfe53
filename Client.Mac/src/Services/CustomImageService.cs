using System;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The custom image service Kernel hands out. Images are saved through the data source's engine (its global
    /// vault's, which keeps the custom images). A named custom image is the global custom image of that name or
    /// ID, else the named art of ImageResources (the art itself is not part of this source). The colour
    /// definitions are not part of this source either, so no name has a colour. It calls CustomImageManager
    /// nowhere but for its image list (CustomImageManager hands on to it).
    /// </summary>
    public class CustomImageService : ICustomImageService
    {
        public string ServiceName => "CustomImageService";

        public string GetCustomImageColorHex(string imageName) => null;

        public Image LoadCustomLargeImage(string imageName) => Load(imageName, true);

        public Image LoadCustomSmallImage(string imageName) => Load(imageName, false);

        /// <summary>
        /// With cacheOnly, only the engine's list of custom images takes the image (the data source already holds it).
        /// </summary>
        public void SaveImage(Connection connection, bool cacheOnly = false) => EngineCurrencyManager.DataSourceEngine.SaveImage(connection, cacheOnly);

        private static Image Load(string imageName, bool large)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }

            var bytes = CustomImageManager.Images?.FirstOrDefault(c => string.Equals(c.ID.ToString(), imageName, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Name, imageName, StringComparison.OrdinalIgnoreCase))?.CustomImage.Image;
            if (bytes?.Length > 0)
            {
                return new Image(bytes);
            }

            return large ? ImageResources.GetLargeImage(imageName) : ImageResources.GetSmallImage(imageName);
        }
    }
}
