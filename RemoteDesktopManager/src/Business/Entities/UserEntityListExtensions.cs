using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What the user lists show of a user, and the filter they apply to it.
    /// </summary>
    public static class UserEntityListExtensions
    {
        extension(UserEntity user)
        {
            public Daldevel.Drawing.Image LargeImage => ImageResources.GetSvgLargeImage(SvgNames.User);

            /// <summary>
            /// The vaults the user may open, one name a line (see UserSecurityEntity.RepositoryNames).
            /// </summary>
            public string GetRepositoryNames(ConnectionEngine engine = null) => user.UserSecurity?.RepositoryNames ?? string.Empty;

            public string GetUserRoleNames() => user.UserSecurity?.RoleNames ?? string.Empty;

            /// <summary>
            /// An empty filter matches every user; otherwise the user name, full name or e-mail
            /// must contain it, whatever the case.
            /// </summary>
            public bool IsMatchingFilter(string filter)
            {
                return string.IsNullOrEmpty(filter)
                    || Contains(user.UserSecurity?.Name, filter)
                    || Contains(user.UserAccount?.FullName, filter)
                    || Contains(user.UserAccount?.Email, filter);
            }
        }

        private static bool Contains(string value, string filter) => value?.Contains(filter, StringComparison.OrdinalIgnoreCase) ?? false;
    }
}
