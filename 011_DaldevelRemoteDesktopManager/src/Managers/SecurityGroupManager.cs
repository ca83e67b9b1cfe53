using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the logged-in user may do with the entries of a security group: an administrator, or a data source with no
    /// user, may do all; anyone else what the group's rights for that user (GroupInfoManager) allow.
    /// </summary>
    public static class SecurityGroupManager
    {
        public static bool CanAdd(Guid securityGroupID) => HasRight(securityGroupID, g => g.Add);

        public static bool CanEdit(Guid securityGroupID) => HasRight(securityGroupID, g => g.Edit);

        private static bool HasRight(Guid securityGroupID, Func<GroupInfoEntity, bool> right)
        {
            if (!SecurityManager.UserInfoID.HasValue || SecurityManager.IsAdministrator)
                return true;

            var groups = GroupInfoManager.GetGroupInfos(SecurityManager.UserInfoID.Value);
            return groups != null && groups.Any(g => g.ID == securityGroupID && right(g));
        }
    }
}
