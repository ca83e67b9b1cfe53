using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The images that stand for a vault or a user: the front end draws the avatar of the name it carries.
    /// </summary>
    public static class AvatarManager
    {
        public const int MediumSize = 24;

        /// <summary>
        /// The vault's avatar at medium size; with isSvgName, name is the SVG art to draw instead.
        /// </summary>
        public static Image GetRepositoryMediumImage(string name, bool isSvgName = false)
        {
            return isSvgName ? ImageResources.GetSvgImage(name, ImagePaletteType.None, MediumSize) : new Image(name, MediumSize);
        }

        /// <summary>
        /// The vault's avatar at large size, drawn from its name.
        /// </summary>
        public static Image GetRepositoryLargeImage(string name)
        {
            return new Image(name, ImageResources.LargeSize);
        }

        /// <summary>
        /// The user's avatar at small size, drawn from the name: no picture service is asked for the e-mail addresses.
        /// </summary>
        public static Image GetUserSmallImage(string name, string email, string gravatarEmail)
        {
            return new Image(name, ImageResources.SmallSize);
        }
    }
}
