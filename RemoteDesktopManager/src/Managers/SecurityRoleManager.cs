using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The built-in side of the permission rules: what a right is worth when no permission on the
    /// data source, the vault or a folder decides it, and which entry rights a permission can set.
    /// </summary>
    public static class SecurityRoleManager
    {
        /// <summary>
        /// Every entry right but None.
        /// </summary>
        public static SecurityRoleRight[] RightsSupported { get; } = Enum.GetValues<SecurityRoleRight>().Where(r => r != SecurityRoleRight.None).ToArray();

        /// <summary>
        /// A right no permission sets is granted, as on a data source without security, where every
        /// check falls back to this value.
        /// </summary>
        public static bool GetDefaultValue(SecurityRoleRight right) => right != SecurityRoleRight.None;

        public static bool GetDefaultValue(SecurityRoleDataSourceRight right) => right != SecurityRoleDataSourceRight.None;

        /// <summary>
        /// The static checks forward to the role rules of the engine that loaded the entry, or of
        /// the current data source when there is none.
        /// </summary>
        public static bool HasAccess(SecurityRoleDataSourceRight right) => EngineCurrencyManager.DataSourceEngine.Role.HasAccess(right);

        public static bool HasAccess(Business.Connection connection, SecurityRoleRight right) => connection.EngineOrDefault().Role.HasAccess(connection, right);

        public static bool CanView(Business.Connection connection, bool defaultRootCanView = true) => connection.EngineOrDefault().Role.CanView(connection, defaultRootCanView);

        public static bool CanViewPassword(Business.Connection connection) => connection.EngineOrDefault().Role.CanViewPassword(connection);

        public static bool CanViewRootDefault => EngineCurrencyManager.DataSourceEngine.Role.CanViewRootDefault;

        /// <summary>
        /// The roles as the UI shows them, joined by commas; a prompt to pick some when there are none.
        /// </summary>
        public static string FormatRoles(string[] roles) => ConnectionManager.DataSource.Context.Role.FormatRoles(roles);

        public static bool UserHasRole(string[] roles, string userInfoID, string userName) => ConnectionManager.DataSource.Context.Role.UserHasRole(roles, userInfoID, userName);

        public static bool CanViewPasswordHistory(Business.Connection connection) => connection.EngineOrDefault().Role.CanViewPasswordHistory(connection);

        public static bool CanViewConnectionHistory(Business.Connection connection) => connection.EngineOrDefault().Role.CanViewConnectionHistory(connection);

        public static bool CanEditSecurity(Business.Connection connection) => connection.EngineOrDefault().Role.CanEditSecurity(connection);

        /// <summary>
        /// Whether the entry may be executed: by the role rules, or, when checkTemporaryAccess is
        /// set, by an approved temporary access; a request still waiting answers RequestPending.
        /// </summary>
        public static CanExecuteResult CanExecute(Business.Connection connection, bool checkTemporaryAccess = true)
        {
            var engine = connection.EngineOrDefault();
            if (engine.Role.CanExecute(connection))
                return CanExecuteResult.Ok;
            if (!checkTemporaryAccess)
                return CanExecuteResult.NotAllowed;
            if (TemporaryAccessManager.CheckForAccessApproved(connection.ID, SecurityRoleRight.Execute, engine))
                return CanExecuteResult.Ok;
            return TemporaryAccessManager.RequestWaitingForApproval(connection.ID, AccessRequestAction.Other, engine) ? CanExecuteResult.RequestPending : CanExecuteResult.NotAllowed;
        }
    }
}
