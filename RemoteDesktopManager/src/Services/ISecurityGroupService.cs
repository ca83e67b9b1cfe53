/*
 * Declares an IService with per-group add, edit and delete checks keyed by Guid. A group-name
 * delete check returns a CanSaveResult rather than a bool.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityGroupService : IService
    {
        bool CanAdd(Guid securityGroupId);
        bool CanDelete(Guid securityGroupId);
        CanSaveResult CanDeleteInGroup(string group);
        bool CanEdit(Guid securityGroupId);
        /// <summary>
        /// Fills attributes on the given GroupInfoEntity array using the administrator flag, custom
        /// security, the user's group Guids and the add, edit and delete flags the caller has
        /// already computed.
        /// </summary>
        void FillGroupInfoAttributes(GroupInfoEntity[] groupInfos, bool isAdministrator, CustomSecurity customSecurityInfo, System.Collections.Generic.List<Guid> userGroupInfos, bool canAdd, bool canEdit, bool canDelete);
    }
}
