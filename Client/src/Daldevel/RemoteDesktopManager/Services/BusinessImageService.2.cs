/*
 * Supplies images for repositories and users, preferring custom or stored images and falling back
 * to bundled SVG resources. A size of 16 selects the small variants; any other size selects the
 * large ones.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessImageService : BusinessImageServiceBase
{
    public override string GetImageNameFromDefaultDirectory(string fileName)
    {
        return FileManager.GetImageNameFromDefaultDirectory(fileName);
    }

    /// <summary>
    /// Tries three sources in order and returns the first image found: the custom image named by
    /// the entity, then the entity's own image bytes at the requested size, then the blue
    /// "Repository" SVG. For example, an entity with no name and no bytes gets the SVG.
    /// </summary>
    public override Daldevel.Drawing.Image GetRepositoryImage(RepositoryEntity entity, int size)
    {
        if (entity == null)
        {
            return null;
        }

        Daldevel.Drawing.Image image = null;

        if (!string.IsNullOrEmpty(entity.ImageName))
        {
            if (size == 16)
            {
                image = CustomImageManager.LoadCustomSmallImage(entity.ImageName);
            }
            else
            {
                image = CustomImageManager.LoadCustomLargeImage(entity.ImageName);
            }

            if (image != null)
            {
                return image;
            }
        }

        image = ImageManager.GetImageFromImageBytes(entity.ImageBytes, size);

        if (image != null)
        {
            return image;
        }

        return ImageResources.GetSvgImage("Repository", ImagePaletteType.Blue, size);

    }

    public override Daldevel.Drawing.Image GetRepositoryImage(string displayName, int size)
    {
        return GetAvatarImage(displayName, true, size);
    }

    /// <summary>
    /// Role entities get the roles icon; other users are passed on to the display-name overload,
    /// which returns the generic user icon.
    /// </summary>
    public override Daldevel.Drawing.Image GetUserImage(UserEntity entity, int size)
    {
        if (entity == null)
        {
            return null;
        }

        if (entity is RoleEntity)
        {
            if (size == 16)
            {
                return ImageResources.GetSvgSmallImage(SvgNames.Roles);
            }
            return ImageResources.GetSvgLargeImage(SvgNames.Roles);
        }

        return GetUserImage(entity.Display, size, entity.UserProfile.GravatarEmail, entity.UserAccount.Email);
    }

    public override Daldevel.Drawing.Image GetUserImage(string display, int size, string email = null, string gravatarEmail = null)
    {
        return GetAvatarImage(display, false, size);
    }

    /// <summary>
    /// Only size decides the result: 16 gives the small user SVG, any other value gives the large
    /// one.
    /// </summary>
    private Daldevel.Drawing.Image GetAvatarImage(string displayName, bool round, int size)
    {
        if (size == 16)
        {
            return ImageResources.GetSvgSmallImage(SvgNames.User);
        }

        return ImageResources.GetSvgLargeImage(SvgNames.User);
    }
}
