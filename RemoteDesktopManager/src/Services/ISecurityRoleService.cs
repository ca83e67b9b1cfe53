/*
 * Declares an IService that answers role-based permission questions for a Connection, such as
 * edit, security edit, password view, history, remote tools and inventory. It also formats role
 * lists and tests whether a user holds one of a set of roles.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityRoleService : IService
    {
        bool CanEdit(Connection connection);
        bool CanEditSecurity(Connection connection);
        bool CanExecuteInventoryReport(Connection connection);
        bool CanExecuteRemoteTools(Connection connection);
        bool CanViewConnectionHistory(Connection connection);
        bool CanViewPassword(Connection connection);
        bool CanViewPasswordHistory(Connection connection);
        string FormatRoles(string[] roles);
        InheritedRoleInfo GetInheritedAccessInfo(Connection connection, SecurityRoleRight right);
        /// <summary>
        /// This overload checks a data-source level right and needs no Connection; the next one
        /// checks a right on a specific Connection.
        /// </summary>
        bool HasAccess(SecurityRoleDataSourceRight right);
        bool HasAccess(Connection connection, SecurityRoleRight right);
        bool UserHasRole(string[] roles, string userInfoID, string userName);
    }
}
