/*
 * Provides the application's side of the permission analysis defined by
 * PermissionAnalyzerManagerBase. Default values, inherited groups, role formatting and the list of
 * supported rights all come from other managers. GetUserPermissions builds a map from each
 * supported right to whether it is granted for a connection. For most rights, the data source or
 * engine must allow the action and the role must also grant access to it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class PermissionAnalyzerManager : PermissionAnalyzerManagerBase
    {
        public PermissionAnalyzerManager(Func<Connection, string> applyVariableOnName)
                                         : base(applyVariableOnName)
        {
        }

        public override bool GetDefaultValue(SecurityRoleRight right)
        {
            return SecurityRoleManager.GetDefaultValue(right);
        }

        public override Connection[] GetInheritedGroups(Connection connection, bool includeParent)
        {
            return GroupConnectionTypeManager.GetInheritedGroups(connection, includeParent);
        }

        public Dictionary<SecurityRoleRight, bool> GetUserPermissions(Connection connection)
        {
            Dictionary<SecurityRoleRight, bool> userPermissions = new();
            // The engine is resolved once for the connection and reused for every right below.
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Each right is added to the map once; if RightsSupported listed a right twice,
            // Dictionary.Add would throw.
            RightsSupported().ForEach(right =>
            {
                // View is decided only by CanView with the root default, without the HasAccess
                // check the other rights go through.
                if (right == SecurityRoleRight.View)
                {
                    userPermissions.Add(right, engine.Role.CanView(connection, engine.Role.CanViewRootDefault));
                    return;
                }

                // The first condition is a capability gate. The inheritance and permission rights
                // check ConnectionManager's data source rather than this engine's, EditInformation
                // asks the data source engine, and any other right passes the gate and depends
                // only on role access.
                var canDoRight = right switch
                {
                    SecurityRoleRight.Add => engine.DataSource.Context.AllowAdd,
                    SecurityRoleRight.Edit => engine.DataSource.Context.AllowEdit,
                    SecurityRoleRight.Delete => engine.DataSource.Context.AllowDelete,
                    SecurityRoleRight.Move => engine.Security.CanMove(),
                    SecurityRoleRight.CopyPassword => ActionManager.CanCopyPassword(connection, engine),
                    SecurityRoleRight.Execute => engine.Role.CanExecute(connection),
                    SecurityRoleRight.ChangeInheritance or SecurityRoleRight.AssignPermission or SecurityRoleRight.AllowConnectionInheritance or SecurityRoleRight.ResetPermissionChildren => ConnectionManager.DataSource.Context.AllowEdit,
                    SecurityRoleRight.EditInformation => EngineCurrencyManager.DataSourceEngine.Security.EnableEditInformation(connection),
                    _ => true,
                };

                // Both conditions must hold; for example, with AllowEdit true but HasAccess false
                // for Edit, the entry is false.
                userPermissions.Add(right, canDoRight && engine.Role.HasAccess(connection, right));
            });

            return userPermissions;
        }

        public override string[] MapUsersAndRoles(string[] roles)
        {
            return ConnectionManager.DataSource.Context.Role.FormatRolesForStorage(roles);
        }

        public override SecurityRoleRight[] RightsSupported()
        {
            return SecurityRoleManager.RightsSupported;
        }
    }
}
