using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Whether a user or role is a member of a vault, with what the assignment list shows of them.
    /// </summary>
    public class RepositoryAssignmentEntity
    {
        public Guid RepositoryId { get; set; }

        public Guid UserId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string GravatarEmail { get; set; }

        public bool IsAdministrator { get; set; }

        public bool IsMember { get; set; }

        public bool IsRole { get; set; }

        /// <summary>The avatar address the assignment lists show for the member.</summary>
        public string GravatarUrl { get; set; }

        /// <summary>"Role" for a user group, "User" for a user.</summary>
        public string Kind => IsRole ? "Role" : "User";

        /// <summary>The member's type as the assignment lists show it.</summary>
        public string TypeName => IsRole ? UIResources.lblUserGroup : UIResources.lblUser;

        /// <summary>
        /// The roles' icon for a role, else the user's avatar.
        /// </summary>
        public Daldevel.Drawing.Image Image => IsRole
            ? Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.Roles, Managers.ImagePaletteType.MenuSecondaryItemImageColor)
            : Managers.AvatarManager.GetUserSmallImage(Name, Email, GravatarEmail);
    }
}
