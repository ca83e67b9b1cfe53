using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    internal static class UserManagerDuplicates
    {
        extension(UserManager)
        {
            /// <summary>
            /// Whether another user of the given manager has that name: the user being edited is excluded by its ID, and
            /// names compare case-insensitively, as GroupInfoManager.DuplicateExists does for groups.
            /// </summary>
            public static bool UserInfoDuplicateExists(string name, string existingID, ISecurityManager manager)
            {
                var all = manager?.GetAllUsers();
                if (all == null || all.Length == 0)
                {
                    return false;
                }

                return all.Any(u => !string.Equals(u.UserSecurity.ID.ToString(), existingID, StringComparison.OrdinalIgnoreCase) && string.Equals(u.UserSecurity.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }
        }
    }
}
