using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The roles of the current data source, through its role context.
    /// </summary>
    public static class RoleManager
    {
        public static bool DeleteRole(RoleEntity role)
        {
            return ConnectionManager.DataSource.Context.Role.DeleteRole(role);
        }

        /// <summary>
        /// Without all the role information, only the summaries the data source lists.
        /// </summary>
        public static RoleEntity[] GetAllRoles(bool getAllRoleInformation = true)
        {
            return ConnectionManager.DataSource.Context.Role.GetAllRoles(getAllRoleInformation);
        }

        public static RoleEntity GetRole(string roleID)
        {
            return ConnectionManager.DataSource.Context.Role.GetRole(roleID);
        }

        public static string GetRoleName(string roleID)
        {
            return ConnectionManager.DataSource.Context.Role.GetRoleName(roleID);
        }

        public static SaveDataRowResult SaveRole(RoleEntity role, SaveRoleElement saveElement)
        {
            return ConnectionManager.DataSource.Context.Role.SaveRole(role, saveElement);
        }
    }
}
