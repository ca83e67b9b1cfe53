using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's images, reached through BusinessManager.ImageService.
    /// </summary>
    public class BusinessImageService
    {
        /// <summary>
        /// The default small image of an entry kind (the image service's).
        /// </summary>
        public Image GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultSmallImage(connectionType, connectionSubType);

        /// <summary>
        /// A vault's picture: its custom image (the small one at size 16), else its stored image bytes,
        /// else the repository icon; null for no vault.
        /// </summary>
        public virtual Image GetRepositoryImage(RepositoryEntity entity, int size)
        {
            if (entity == null)
                return null;

            if (!string.IsNullOrEmpty(entity.ImageName))
            {
                var image = size == 16 ? CustomImageManager.LoadCustomSmallImage(entity.ImageName) : CustomImageManager.LoadCustomLargeImage(entity.ImageName);
                if (image != null)
                    return image;
            }

            return ImageManager.GetImageFromImageBytes(entity.ImageBytes, size)
                ?? ImageResources.GetSvgImage(SvgNames.Repository, ImagePaletteType.ConnectionsChromelessRepositoryLarge, size);
        }

        /// <summary>
        /// A vault known only by its name (a PAM vault): the avatar icon, small at size 16.
        /// </summary>
        public virtual Image GetRepositoryImage(string displayName, int size)
        {
            return size == 16 ? ImageResources.GetSvgSmallImage(SvgNames.User, ImagePaletteType.UsersToolbar) : ImageResources.GetSvgLargeImage(SvgNames.User, ImagePaletteType.UsersToolbar);
        }
    }
}
