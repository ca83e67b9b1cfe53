/*
 * Supplies repository and user images to business code. For repositories it falls back from a
 * custom image file, to stored bytes, to a built-in SVG. For custom files and user icons, size 16
 * selects the small variant and any other size the large one.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessImageService : BusinessImageServiceBase
{
    public override string GetImageNameFromDefaultDirectory(string fileName)
    {
        return FileManager.GetImageNameFromDefaultDirectory(fileName);
    }

    public override Image GetRepositoryImage(RepositoryEntity entity, int size)
    {
        // A null entity returns null instead of the default icon.
        if (entity == null) return null;

        // For example, at size 32, if the ImageName's custom large image fails to load, control
        // goes on to the ImageBytes step instead of returning null.
        if (!string.IsNullOrEmpty(entity.ImageName))
        {
            Image image = null;

            if (size == 16)
            {
                image = CustomImageManager.LoadCustomSmallImage(entity.ImageName);
            }
            else
            {
                image = CustomImageManager.LoadCustomLargeImage(entity.ImageName);
            }

            if (image != null)
                return image;
        }

        // Stored bytes are tried at the requested size; if they yield no image, the built-in
        // Repository SVG is the last resort.
        var image2 = ImageManager.GetImageFromImageBytes(entity.ImageBytes, size);
        if (image2 != null)
            return image2;

        return ImageResources.GetSvgImage("Repository", ImagePaletteType.ConnectionsChromelessRepositoryLarge, size);
    }

    /// <summary>
    /// This overload takes a name and returns the generic user icon for the size, through
    /// GetAvatarImage.
    /// </summary>
    public override Image GetRepositoryImage(string displayName, int size)
    {
        return GetAvatarImage(displayName, true, size);
    }

    public override Image GetUserImage(UserEntity entity, int size)
    {
        if (entity == null) return null;
        // Roles get the roles icon and skip the avatar path.
        if (entity is RoleEntity) //Role
        {
            return size == 16 ? ImageResources.GetSvgSmallImage(SvgNames.Roles, ImagePaletteType.UsersToolbar) : ImageResources.GetSvgLargeImage(SvgNames.Roles, ImagePaletteType.UsersToolbar);
        }

        // Any other user delegates to the string overload.
        return GetUserImage(entity.Display, size, entity.UserProfile.GravatarEmail, entity.UserAccount.Email);
    }

    public override Image GetUserImage(string display, int size, string email = null, string gravatarEmail = null)
    {
        return GetAvatarImage(display, false, size);
    }

    /// <summary>
    /// Picks the small user SVG for size 16 and the large one for any other size.
    /// </summary>
    private Image GetAvatarImage(string displayName, bool round, int size)
    {
        return size == 16 ? ImageResources.GetSvgSmallImage(SvgNames.User, ImagePaletteType.UsersToolbar) : ImageResources.GetSvgLargeImage(SvgNames.User, ImagePaletteType.UsersToolbar);
    }
}
