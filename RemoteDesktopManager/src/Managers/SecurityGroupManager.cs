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

        /// <summary>
        /// Sets each group's rights as a user or role editor shows them: an administrator has all; otherwise the
        /// groups it belongs to are viewed, and in those groups add, edit and delete follow the editor's flags
        /// unless the custom security denies them for that group.
        /// </summary>
        public static void FillGroupInfoAttributes(GroupInfoEntity[] groupInfos, bool isAdministrator, Business.CustomSecurity customSecurityInfo, System.Collections.Generic.List<Guid> userGroupInfos, bool canAdd, bool canEdit, bool canDelete)
        {
            foreach (var groupInfo in groupInfos ?? Array.Empty<GroupInfoEntity>())
            {
                var id = groupInfo.ID.ToString();
                groupInfo.View = isAdministrator || (userGroupInfos != null && userGroupInfos.Contains(groupInfo.ID));
                groupInfo.Add = isAdministrator || (groupInfo.View && canAdd && !IsDenied(customSecurityInfo?.DenyAdd, id));
                groupInfo.Edit = isAdministrator || (groupInfo.View && canEdit && !IsDenied(customSecurityInfo?.DenyEdit, id));
                groupInfo.Delete = isAdministrator || (groupInfo.View && canDelete && !IsDenied(customSecurityInfo?.DenyDelete, id));
            }
        }

        private static bool IsDenied(string[] deniedGroupIDs, string groupID) =>
            deniedGroupIDs != null && deniedGroupIDs.Any(d => string.Equals(d, groupID, StringComparison.OrdinalIgnoreCase));

        private static bool HasRight(Guid securityGroupID, Func<GroupInfoEntity, bool> right)
        {
            if (!SecurityManager.UserInfoID.HasValue || SecurityManager.IsAdministrator)
                return true;

            var groups = GroupInfoManager.GetGroupInfos(SecurityManager.UserInfoID.Value);
            return groups != null && groups.Any(g => g.ID == securityGroupID && right(g));
        }
    }
}
