/*
 * Works out which users may approve temporary access to a connection and stores the result in the
 * connection's security settings. The two vault-permission methods fill caller-supplied sets: one
 * of approvers and one of users holding any vault or system permission. GetAuthorizersFromEntry
 * takes such sets and adds approvers found on the entry's parent folders and on the entry itself.
 * Group permissions are expanded into their members' user IDs as strings, so every set holds user
 * ID strings. SetCurrentUserAsAuthorizer instead decides from the current user's aggregated
 * permissions alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.Hub.Clients;
using System.Web;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.Utils;
using Newtonsoft.Json;
using Daldevel.Hub.Clients.UserPreferences;
using Daldevel.Server.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        private static HashSet<string> GetAuthorizersFromEntry(Connection connection, HashSet<string> vaultAndSystemAuthorizers, HashSet<string> usersInVaultAndSystemPermissions, Entry entry, Dictionary<Guid, Group> groups, Dictionary<Guid, Entry> entries)
        {
            // The mode is set before the early return, so vault messaging code connections also
            // end up on SpecificPeople.
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.SpecificPeople;

            // For this connection type, folder and entry permissions are ignored and the caller's
            // own set instance is returned.
            if (connection.ConnectionType == ConnectionType.VaultMessagingCode)
            {
                return vaultAndSystemAuthorizers;
            }
            
            HashSet<string> authorizers = new HashSet<string>();
            // Starts at the direct parent. A null ParentId, or a parent missing from entries,
            // gives null and skips the folder walk.
            var parentFolder = entry.Metadata.ParentId == null ? null : entries.TryGetValue(entry.Metadata.ParentId.GetValueOrDefault(), out var entry2) ? entry2 : null;
            var currentlyParsedFolders = 0;
            // The climb stops after MAX_NESTED_FOLDERS levels even if the parent chain is longer.
            while (parentFolder != null && currentlyParsedFolders < MAX_NESTED_FOLDERS)
            {
                foreach (var usersPermissionKeyPair in parentFolder.Metadata.Permissions.Users)
                {
                    // A folder user counts only if they already hold a vault or system permission.
                    if (!usersInVaultAndSystemPermissions.Contains(usersPermissionKeyPair.Key))
                    {
                        continue;
                    }

                    // On folders, the entry managers role qualifies as well as the explicit
                    // approver flag.
                    if (usersPermissionKeyPair.Value.TemporaryAccessApprover
                        || usersPermissionKeyPair.Value.RoleId.Equals(EntryManagersPredefinedRole))
                    {
                        authorizers.Add(usersPermissionKeyPair.Key);
                    }
                }

                foreach (var groupPermissionKeyPair in parentFolder.Metadata.Permissions.Groups)
                {
                    // Group permissions on folders add every member, without the vault or system
                    // check applied to individual users.
                    if (!groupPermissionKeyPair.Value.TemporaryAccessApprover
                        && !groupPermissionKeyPair.Value.RoleId.Equals(EntryManagersPredefinedRole))
                    {
                        continue;
                    }

                    // The string key is converted to a Guid. Groups not in the dictionary add
                    // nobody.
                    var group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                    if (group != null)
                    {
                        authorizers.UnionWith(group.UserIds.Select(usersId => usersId.ToString()));
                    }
                }

                // A null ParentId becomes Guid.Empty here, which ends the walk unless entries
                // happens to contain that key.
                parentFolder = !entries.ContainsKey(parentFolder.Metadata.ParentId.GetValueOrDefault()) ? null : entries[parentFolder.Metadata.ParentId.GetValueOrDefault()];
                currentlyParsedFolders++;
            }

            // On the entry itself, only the explicit approver flag qualifies, not the entry
            // managers role.
            foreach (var userPermissionKeyPair in entry.Metadata.Permissions.Users)
            {
                if (usersInVaultAndSystemPermissions.Contains(userPermissionKeyPair.Key)
                    && userPermissionKeyPair.Value.TemporaryAccessApprover)
                {
                    authorizers.Add(userPermissionKeyPair.Key);
                }
            }

            foreach (var groupPermissionKeyPair in entry.Metadata.Permissions.Groups)
            {
                if (!groupPermissionKeyPair.Value.TemporaryAccessApprover)
                {
                    continue;
                }
                
                var group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                if (group != null)
                {
                    authorizers.UnionWith(group.UserIds.Select(usersId => usersId.ToString()));
                }
            }

            // Vault and system approvers are merged last. The set drops duplicates, so a user
            // found at several levels appears once.
            authorizers.UnionWith(vaultAndSystemAuthorizers);

            return authorizers;
        }

        private static void SetAuthorizersAndUsersFromGroupsFromVaultPermissions(IDictionary<string, VaultPermissionRole> usersPermissions
            , HashSet<string> authorizers, HashSet<string> usersWithSystemOrVaultPermisisons, Dictionary<Guid, Group> groups)
        {
            foreach (var groupPermissionKeyPair in usersPermissions)
            {
                // Keys that don't convert to a known group ID are skipped.
                if (!groups.ContainsKey(groupPermissionKeyPair.Key.ToGuid()))
                {
                    continue;
                }

                var group = groups[groupPermissionKeyPair.Key.ToGuid()].UserIds;
                // Any non-empty role counts as access. For example, a group with ViewVault false
                // but a role set still adds its members.
                if (groupPermissionKeyPair.Value.ViewVault || !groupPermissionKeyPair.Value.RoleId.Equals(Guid.Empty))
                {
                    foreach (var groupUserId in group)
                    {
                        usersWithSystemOrVaultPermisisons.Add(groupUserId.ToString());
                    }
                }

                // This check is independent of the one above, so one group can add its members to
                // both sets.
                if (groupPermissionKeyPair.Value.RoleId.Equals(VaultManagersPredefinedRole)
                    || groupPermissionKeyPair.Value.TemporaryAccessApprover)
                {
                    foreach (var groupUserId in group)
                    {
                        authorizers.Add(groupUserId.ToString());
                    }
                }
            }
        }


        private static void SetAuthorizersAndUsersFromVaultPermissions(IDictionary<string, VaultPermissionRole> usersPermissions
            , HashSet<string> authorizers, HashSet<string> usersWithSystemOrVaultPermisisons)
        {
            foreach (var userPermissionKeyPair in usersPermissions)
            {
                // Same rules as the group version, applied to users directly: ViewVault or any
                // role marks a permitted user.
                if (userPermissionKeyPair.Value.ViewVault 
                    || !userPermissionKeyPair.Value.RoleId.Equals(Guid.Empty))
                {
                    usersWithSystemOrVaultPermisisons.Add(userPermissionKeyPair.Key);
                }

                // Only the approver flag or the vault managers role makes the user an authorizer.
                if (!userPermissionKeyPair.Value.TemporaryAccessApprover
                    && !userPermissionKeyPair.Value.RoleId.Equals(VaultManagersPredefinedRole))
                {
                    continue;
                }

                authorizers.Add(userPermissionKeyPair.Key);
            }
        }
        
        private static void SetCurrentUserAsAuthorizer(Connection connection, Guid dataSourceId)
        {
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.SpecificPeople;
            // If the current user is not an approver, the mode is still set, but the existing
            // authorizer IDs are left unchanged.
            if (connection.Hub.AggregatedUserPermissions.TemporaryAccessApprover)
            {
                // The list is replaced by a single entry, the current user's ID taken from the
                // cache for this data source.
                connection.Security.TemporaryAccessAuthorizerIDs = new[] { GetCurrentUserFromCache(dataSourceId, false).Id.ToString() };
            }
        }
    }
}
