using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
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
    }
}
