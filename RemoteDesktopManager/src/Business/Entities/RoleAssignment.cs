using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Whether a user is a member of a role, with what the role's member list shows of them.
    /// </summary>
    public class RoleAssignment
    {
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string GravatarEmail { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsMember { get; set; }
        public bool IsRole { get; set; }

        /// <summary>
        /// The roles' icon for a role, else the user's avatar.
        /// </summary>
        public Daldevel.Drawing.Image Image => IsRole
            ? Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.Roles, Managers.ImagePaletteType.MenuSecondaryItemImageColor)
            : Managers.AvatarManager.GetUserSmallImage(Name, Email, GravatarEmail);
    }
}
