/*
 * Declares an IService for RoleEntity records: listing roles and role names, mapping role ids to
 * names, deleting a role, and saving one along with its user group Guids.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRoleService : IService
    {
        bool DeleteRole(RoleEntity role);
        string[] GetAllRoleNames();
        RoleEntity[] GetAllRoles();
        string[] GetRoleNames(string[] roleIDs);
        SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos, SaveRoleElement saveElement);
    }
}
