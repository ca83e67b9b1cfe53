/*
 * Wraps a directory group entry, relying on the base classes to load names, account name and
 * description. It then replaces the default icon with a group icon.
 */
using System.DirectoryServices;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectoryGroup : ActiveDirectorySamAccountObject
    {
        /// <summary>
        /// These flag values are distinct single bits, so a scope value can be combined with
        /// GROUP_TYPE_SECURITY by bitwise OR.
        /// </summary>
        public const uint GROUP_SCOPE_DOMAINLOCAL = 0x4;

        public const uint GROUP_SCOPE_GLOBAL = 0x2;

        public const uint GROUP_SCOPE_UNIVERSAL = 0x8;

        /// <summary>
        /// A group that is used to manage security.
        /// </summary>
        public const uint GROUP_TYPE_SECURITY = 0x80000000;

        public ActiveDirectoryGroup(DirectoryEntry directoryEntry, string descriptionAttributeOverride, Action<Exception> errorLogger) : base(directoryEntry, descriptionAttributeOverride, errorLogger)
        {
            // This runs after the base constructors and the ObjectImage initializer, so it
            // overrides the default icon.
            ObjectImage = ImageResources.GetSvgSmallImage(SvgNames.UserGroups, ImagePaletteType.BiColor);
        }
    }
}
