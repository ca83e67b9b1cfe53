/*
 * Sorts users from a per-user vault permission map into caller-supplied sets, and points a
 * connection's temporary-access approval at the current user. Both helpers fill collections or
 * settings owned by the caller instead of returning values.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        private static void SetAuthorizersAndUsersFromVaultPermissions(IDictionary<string, VaultPermissionRole> usersPermissions,
            HashSet<string> authorizers, HashSet<string> usersWithSystemOrVaultPermisisons)
        {
            foreach (var permission in usersPermissions)
            {
                // A user counts if they can view the vault or hold any role other than Guid.Empty.
                // Duplicate keys are ignored by the HashSet.
                if (permission.Value.ViewVault || !permission.Value.RoleId.Equals(Guid.Empty))
                {
                    usersWithSystemOrVaultPermisisons.Add(permission.Key);
                }

                // The approver flag or the vault-managers role qualifies a user, and a user may be
                // added to both sets.
                if (permission.Value.TemporaryAccessApprover || permission.Value.RoleId.Equals(VaultManagersPredefinedRole))
                {
                    authorizers.Add(permission.Key);
                }
            }
        }

        private static void SetCurrentUserAsAuthorizer(Connection connection, Guid dataSourceId)
        {
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.SpecificUsers;
            // The mode switches to specific users even when this check fails, and in that case any
            // existing authorizer IDs are left unchanged.
            if (connection.Hub.AggregatedUserPermissions.TemporaryAccessApprover)
            {
                connection.Security.TemporaryAccessAuthorizerIDs = new string[] { GetCurrentUserFromCache(dataSourceId, false).Id.ToString() };
            }
        }
    }
}
