/*
 * Connects the app's access-request entities to the Hub client's temporary access API, one data
 * source and vault at a time. Each public method gets a client from GetClient and converts an
 * AccessRequestEntity into a Hub TemporaryAccessRequest, or back again, using the Hub user list to
 * fill in names. It then calls the matching Hub operation to create, grant, approve, deny, cancel,
 * revoke or list requests. GetTempAccessAuthorizersForEntry combines system and vault permissions
 * with folder and entry permissions to list the user IDs that may approve a request, and narrows
 * that list across linked entries. Small helpers store per-data-source Hub keys, versions and
 * transaction state in shared static caches, prompt for an offline private key, and rewrite
 * command-line parameter types.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Collections.Generic;
    using System.Linq;
    using Business.Entities;
    using Daldevel.Hub.Clients;
    using Business;
    using Utils;
    using System;
    using Core;
    using Daldevel.Hub.Lucid.Clients;
    using Business.Hub;

    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Changes the passed connection in place: every command parameter typed String becomes
        /// PasswordValue, both the five numbered parameters and each element of
        /// ExtraParametersData. Parameters of any other type keep their type, so a second call
        /// changes nothing more.
        /// </summary>
        private static void SanitizeCommandLineForHub(Connection connection)
        {
            if (connection.Cmd.Parameter1DataType == CmdParamDataType.String)
            {
                connection.Cmd.Parameter1DataType = CmdParamDataType.PasswordValue;
            }

            if (connection.Cmd.Parameter2DataType == CmdParamDataType.String)
            {
                connection.Cmd.Parameter2DataType = CmdParamDataType.PasswordValue;
            }

            if (connection.Cmd.Parameter3DataType == CmdParamDataType.String)
            {
                connection.Cmd.Parameter3DataType = CmdParamDataType.PasswordValue;
            }

            if (connection.Cmd.Parameter4DataType == CmdParamDataType.String)
            {
                connection.Cmd.Parameter4DataType = CmdParamDataType.PasswordValue;
            }

            if (connection.Cmd.Parameter5DataType == CmdParamDataType.String)
            {
                connection.Cmd.Parameter5DataType = CmdParamDataType.PasswordValue;
            }

            for (int i = 0; i < connection.Cmd.ExtraParametersData.Length; i++)
            {
                if (connection.Cmd.ExtraParametersData[i].Type == CmdParamDataType.String)
                {
                    connection.Cmd.ExtraParametersData[i].Type = CmdParamDataType.PasswordValue;
                }
            }
        }

        /// <summary>
        /// Stores the key in the shared hubKeys cache under the data source ID, so later lookups
        /// for that data source see this key.
        /// </summary>
        private static void SetHubKey(Guid dataSourceId, byte[] hubKey)
        {
            hubKeys.Set(dataSourceId, hubKey);
        }

        /// <summary>
        /// Only the System part of the given states is copied into the cached states for this data
        /// source; the other parts keep their current values.
        /// </summary>
        private static void SetSystemTransactionState(Guid dataSourceID, TransactionStates states)
        {
            var transactionState = GetCachedTransactionStates(dataSourceID);
            transactionState.System = states.System;
        }

        /// <summary>
        /// Records the Hub version in the shared hubVersions cache, keyed by data source ID like
        /// hubKeys.
        /// </summary>
        private static void SetVersion(Guid dataSourceId, Version version)
        {
            hubVersions.Set(dataSourceId, version);
        }

        /// <summary>
        /// Prompts for the offline password through the UI service. A cancelled prompt gives false
        /// with null bytes; otherwise it gives true with the prompt result's private key bytes, so
        /// callers must check the return value before using the bytes.
        /// </summary>
        private static bool TryGetHubOfflinePrivateKeyBytes(EncryptionContext encryptionContext, out byte[] passwordBytes)
        {
            var passwordResult = Kernel.UIService.ShowHubOfflinePassword(encryptionContext);
            if (passwordResult.Canceled)
            {
                passwordBytes = null;
                return false;
            }
            passwordBytes = passwordResult.PrivateKeyBytes;
            return true;
        }

        /// <summary>
        /// Builds the Hub request from the entity, then replaces the fields the conversion took
        /// from the request side. The approver becomes the currently authenticated user, and start
        /// and end come from the authorization dates rather than the requested ones. A missing
        /// authorization date becomes default(DateTime) rather than an error.
        /// </summary>
        public static void ApproveTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID);
            temporaryAccessRequest.ApproverId = ((User)GetAuthenticatedUser(dataSourceID, false)).Id;
            temporaryAccessRequest.StartTime = accessRequest.AuthorizationDate.GetValueOrDefault();
            temporaryAccessRequest.EndTime = accessRequest.AuthorizationExpirationDate.GetValueOrDefault();
            client.ApproveTemporaryAccess(vaultID, temporaryAccessRequest.Id, temporaryAccessRequest.ToDTOApprove());
        }

        public static void CancelRequest(Guid dataSourceID, Guid vaultID, Guid requestID)
        {
            var client = GetClient(dataSourceID);
            client.CancelTemporaryAccess(vaultID, requestID);
        }

        /// <summary>
        /// Connection IDs of the linked entities become the request's linked entry IDs, and the
        /// requested permission is copied from the converted entry permission before the create DTO
        /// is built. Returns true only for status code 200; any other code, including other 2xx
        /// codes, gives false.
        /// </summary>
        public static bool CreateTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest, AccessRequestEntity[] linkedAccessRequests = null)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID, linkedAccessRequests);
            temporaryAccessRequest.RequestedEntryPermission = temporaryAccessRequest.EntryPermission;
            return client.PostTemporaryAccess(vaultID, temporaryAccessRequest.ToDTOCreate()).StatusCode == (int)System.Net.HttpStatusCode.OK;
        }

        /// <summary>
        /// The Hub call uses temporaryRequestID, not the ID inside accessRequest; the entity only
        /// supplies the rest of the deny DTO.
        /// </summary>
        public static void DenyTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, Guid temporaryRequestID, AccessRequestEntity accessRequest)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID);
            client.DenyTemporaryAccess(vaultID, temporaryRequestID, temporaryAccessRequest.ToDTODeny());
        }

        /// <summary>
        /// Computes the authorizers for the entry and then for each linked connection, and keeps
        /// only the IDs found in every set. The result therefore names people who can approve the
        /// whole group. Example: an entry with {A,B,C} and one linked entry with {B,C,D} gives
        /// {B,C}; with no linked connections the entry's own set is returned.
        /// GetAuthorizersFromEntry also sets TemporaryAccessAuthorizer on each connection passed
        /// in.
        /// </summary>
        public static string[] GetTempAccessAuthorizersForEntry(Guid dataSourceId, Guid vaultId, Connection connection, Connection[] linkedConnections)
        {
            var vault = GetVaultFromCache(dataSourceId, vaultId);
            var users = GetUsers(dataSourceId);
            var groups = GetGroups(dataSourceId).ToDictionary(g => g.Id, g => g);
            // Entries are keyed by ID so that parent folders can be found while walking up the
            // folder hierarchy.
            var entries = GetVaultEntries(GetClient(dataSourceId), GetCurrentUserFromCache(dataSourceId, false), vaultId).ToDictionary(e => e.Id, e => e);

            var (vaultAndSystem, usersInVaultAndSystem) = GetVaultAndSystemTemporaryAccessAuthorizers(dataSourceId, vault, users, groups);

            entries.TryGetValue(connection.ID, out var entry);

            var authorizers = GetAuthorizersFromEntry(connection, vaultAndSystem, usersInVaultAndSystem, entry, groups, entries);
            var union = authorizers.AsEnumerable();

            foreach (var c in linkedConnections)
            {
                entries.TryGetValue(c.ID, out var linkedEntry);
                var connections = GetAuthorizersFromEntry(c, vaultAndSystem, usersInVaultAndSystem, linkedEntry, groups, entries);

                // Intersect is lazy and yields distinct items; the whole chain is evaluated only
                // by ToArray below.
                union = union.Intersect(connections);
            }

            return union.ToArray();
        }

        /// <summary>
        /// Fetches the request and the full Hub user list, so the requester and approver IDs can be
        /// turned into names and emails.
        /// </summary>
        public static AccessRequestEntity GetTemporaryAccessRequest(Guid dataSourceID, Guid vaultID, Guid tempRequestID)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequest = client.GetTemporaryAccessRequest(vaultID, tempRequestID);
            var users = client.GetUsers();

            return ConvertTemporaryAccessRequestToRDMAccessRequestEntity(temporaryAccessRequest, users);
        }

        /// <summary>
        /// Flattens the Hub list. Each request gives its own entity, followed by one clone per
        /// linked entry ID, with ParentID set to the request ID and ConnectionID set to the linked
        /// entry. Example: a request with two linked entries gives three entities. Linked names
        /// come from connectionsCache when this vault is cached there; otherwise the dictionary
        /// stays empty.
        /// </summary>
        public static AccessRequestEntity[] GetTemporaryAccessRequests(Guid dataSourceID, Guid vaultID)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequests = client.GetTemporaryAccessRequests(vaultID);
            var users = client.GetUsers();
            var connections = new Dictionary<Guid, RemoteDesktopManager.Business.Connection>();
            if (connectionsCache.Contains(dataSourceID, vaultID))
            {
                connections = connectionsCache.Get(dataSourceID, vaultID);
            }

            var tempRequestsList = new List<AccessRequestEntity>();
            foreach (var temporaryAccessRequest in temporaryAccessRequests)
            {
                var accessRequestEntity = ConvertTemporaryAccessRequestToRDMAccessRequestEntity(temporaryAccessRequest, users);
                tempRequestsList.Add(accessRequestEntity);
                if (temporaryAccessRequest.LinkedEntriesIds.Count > 0)
                {
                    foreach (var linkedEntryID in temporaryAccessRequest.LinkedEntriesIds)
                    {
                        var linkedAccessRequestEntity = accessRequestEntity.Clone();
                        linkedAccessRequestEntity.ParentID = temporaryAccessRequest.Id.ToString();
                        linkedAccessRequestEntity.ConnectionID = linkedEntryID.ToString();
                        // A linked entry that is not among the cached connections gets an empty
                        // name instead of causing a failure.
                        linkedAccessRequestEntity.ConnectionName = connections.TryGetValue(linkedEntryID, out var connection) ? connection.Name : string.Empty;
                        tempRequestsList.Add(linkedAccessRequestEntity);
                    }
                }
            }

            return tempRequestsList.ToArray();
        }

        /// <summary>
        /// Reads the system settings from the Hub on every call. It feeds the system vault
        /// permissions, then the vault's own permissions, into two accumulating sets, each time
        /// splitting them into direct user permissions and group permissions. Every administrator
        /// ID in users is added to usersWithSystemOrVaultPermisionSet. The tuple returns that set
        /// first and authorizers second.
        /// </summary>
        public static (HashSet<string>, HashSet<string>) GetVaultAndSystemTemporaryAccessAuthorizers(Guid dataSourceID, Vault vault, IEnumerable<User> users, Dictionary<Guid, Group> groups)
        {
            var authorizers = new HashSet<string>();
            var usersWithSystemOrVaultPermisionSet = new HashSet<string>();

            var systemSettings = GetClient(dataSourceID).GetSystemSettings();

            SetAuthorizersAndUsersFromVaultPermissions(systemSettings.SystemVaultPermissions.Users, usersWithSystemOrVaultPermisionSet, authorizers);
            SetAuthorizersAndUsersFromGroupsFromVaultPermissions(systemSettings.SystemVaultPermissions.Groups, usersWithSystemOrVaultPermisionSet, authorizers, groups);
            SetAuthorizersAndUsersFromVaultPermissions(vault.VaultPermissions.Users, usersWithSystemOrVaultPermisionSet, authorizers);
            SetAuthorizersAndUsersFromGroupsFromVaultPermissions(vault.VaultPermissions.Groups, usersWithSystemOrVaultPermisionSet, authorizers, groups);

            foreach (var u in users)
            {
                if (u.IsAdministrator)
                {
                    usersWithSystemOrVaultPermisionSet.Add(u.Id.ToString());
                }
            }

            return (usersWithSystemOrVaultPermisionSet, authorizers);
        }

        /// <summary>
        /// Unlike approval, the approver stays the entity's RequestedToID. Start and end come from
        /// the authorization dates, with default values when they are absent. The method returns
        /// true whenever the client call returns.
        /// </summary>
        public static bool GrantTemporaryAccess(Guid dataSourceID, Guid vaultID, AccessRequestEntity accessRequest, AccessRequestEntity[] linkedAccessRequests = null)
        {
            var client = GetClient(dataSourceID);
            var temporaryAccessRequest = ConvertAccessRequestToTemporaryAccessRequest(accessRequest, vaultID, linkedAccessRequests);
            temporaryAccessRequest.StartTime = accessRequest.AuthorizationDate.GetValueOrDefault();
            temporaryAccessRequest.EndTime = accessRequest.AuthorizationExpirationDate.GetValueOrDefault();
            client.GrantTemporaryAccess(vaultID, temporaryAccessRequest.ToDTOGrant());
            return true;
        }

        /// <summary>
        /// Sends only the vault and request IDs to the Hub; no entity is converted and no cache is
        /// touched.
        /// </summary>
        public static void RevokeRequest(Guid dataSourceID, Guid vauldID, Guid requestID)
        {
            var client = GetClient(dataSourceID);
            client.RevokeTemporaryAccess(vauldID, requestID);
        }

        /// <summary>
        /// CustomTimeFrame is true only when both requested dates are set; otherwise the missing
        /// dates are sent as default(DateTime). ExpiresInMinutes rounds the authorized duration
        /// with Convert.ToInt32, which rounds halves to even: 90.5 minutes becomes 90 and 91.5
        /// becomes 92. Callers override ApproverId, StartTime or EndTime as their operation needs.
        /// </summary>
        private static Daldevel.Hub.Clients.TemporaryAccessRequest ConvertAccessRequestToTemporaryAccessRequest(AccessRequestEntity accessRequest, Guid vaultID, AccessRequestEntity[] linkedAccessRequests = null)
        {
            var customTimeFrame = accessRequest.RequestedDate.HasValue && accessRequest.RequestedExpirationDate.HasValue;
            var temporaryAccessRequest = new Daldevel.Hub.Clients.TemporaryAccessRequest
            {
                Id = accessRequest.ID.ToGuid(),
                ApproverId = accessRequest.RequestedToID.ToGuid(),
                EntryId = accessRequest.ConnectionID.ToGuid(),
                RequestFor = accessRequest.RequestedUserID.ToGuid(),
                RequesterMessage = accessRequest.RequestMessage,
                RequestedMinutes = (int?)accessRequest.RequestedDuration,
                VaultId = vaultID,
                ExpiresInMinutes = Convert.ToInt32(accessRequest.AuthorizedDuration.TotalMinutes),
                ApproverMessage = accessRequest.AuthorizationMessage,
                EntryName = accessRequest.ConnectionName,
                StartTime = accessRequest.RequestedDate.GetValueOrDefault(),
                EndTime = accessRequest.RequestedExpirationDate.GetValueOrDefault(),
                CustomTimeFrame = customTimeFrame,
                EntryPermission = ConvertHubEntryPermissionToEntryPermission(accessRequest.HubEntryPermission)
            };

            // LinkedEntriesIds is left unset when no linked requests are passed; ToHashSet drops
            // duplicate connection IDs.
            if (linkedAccessRequests != null)
            {
                temporaryAccessRequest.LinkedEntriesIds = linkedAccessRequests.Select(r => r.ConnectionID.ToGuid()).ToHashSet();
            }

            return temporaryAccessRequest;
        }

        /// <summary>
        /// Maps Hub entry rights onto the local permission flags. View is always granted.
        /// ManageDocumentation drives all three handbook flags and ManageAttachments both
        /// attachment flags. EditEntries also grants ResetPassword, and ViewEntries grants
        /// Checkout.
        /// </summary>
        private static PermissionSet ConvertHubEntryPermissionsToPermissionSet(EntryPermission entryPermission)
        {
            return new PermissionSet
            {
                Attachment = entryPermission.ManageAttachments,
                Add = entryPermission.AddEntries,
                ConnectionHistory = entryPermission.ViewEntryHistory,
                Delete = entryPermission.DeleteEntries,
                Edit = entryPermission.EditEntries,
                EditAttachment = entryPermission.ManageAttachments,
                EditHandbook = entryPermission.ManageDocumentation,
                Execute = entryPermission.ExecuteEntries,
                Handbook = entryPermission.ManageDocumentation,
                DeleteHandbook = entryPermission.ManageDocumentation,
                View = true,
                ViewSensitiveInformation = entryPermission.ViewSensitive,
                ViewPassword = entryPermission.ViewPassword,
                ReadLogs = entryPermission.ViewEntryLogs,
                ForceCheckin = entryPermission.ForceCheckin,
                ResetPassword = entryPermission.EditEntries,
                Checkout = entryPermission.ViewEntries
            };
        }

        /// <summary>
        /// Accepted maps to Completed. Any value not listed here maps to Cancelled.
        /// </summary>
        private static AccessRequestStatus ConvertTemporaryAccessRequestStatus(Daldevel.Hub.Clients.TemporaryAccessRequestStatus status)
        {
            return status switch
            {
                Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Denied => AccessRequestStatus.Denied,
                Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Invalid => AccessRequestStatus.Invalid,
                Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Pending => AccessRequestStatus.Pending,
                Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Cancelled => AccessRequestStatus.Cancelled,
                Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Accepted => AccessRequestStatus.Completed,
                _ => AccessRequestStatus.Cancelled
            };
        }

        /// <summary>
        /// Requester and approver are matched by ID in users; when a match is missing the user is
        /// null, and the user fields it would fill stay null. With a custom time frame the
        /// requested dates are kept and the duration is 0. Without one the dates are null and the
        /// duration is the requested minutes, or 0. RequestedAction is always EditEntry.
        /// </summary>
        private static AccessRequestEntity ConvertTemporaryAccessRequestToRDMAccessRequestEntity(Daldevel.Hub.Clients.TemporaryAccessRequest temporaryAccessRequest, ICollection<User> users)
        {
            var requester = users.FirstOrDefault(u => u.Id == temporaryAccessRequest.RequestFor);
            var approver = users.FirstOrDefault(u => u.Id == temporaryAccessRequest.ApproverId);
            var accessRequestEntity = new AccessRequestEntity
            {
                ID = temporaryAccessRequest.Id.ToString(),
                RequestedExpirationDate = !temporaryAccessRequest.CustomTimeFrame ? null : temporaryAccessRequest.EndTime,
                RequestedDate = !temporaryAccessRequest.CustomTimeFrame ? null : temporaryAccessRequest.StartTime,
                RequestedDuration = temporaryAccessRequest.CustomTimeFrame ? 0 : temporaryAccessRequest.RequestedMinutes.GetValueOrDefault(),
                RequestedUserID = requester?.Id.ToString(),
                RequestedLoggedUserName = requester?.Name,
                RequestedUserName = requester?.Email,
                RequestedAction = AccessRequestAction.EditEntry,
                RepositoryID = temporaryAccessRequest.VaultId.ToString(),
                ConnectionID = temporaryAccessRequest.EntryId.ToString(),
                ConnectionName = temporaryAccessRequest.EntryName,
                RequestMessage = temporaryAccessRequest.RequesterMessage,
                HubEntryPermission = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, temporaryAccessRequest.EntryPermission, temporaryAccessRequest.EntryPermission.RoleId)
            };

            // Authorization message, names and dates are filled only for Accepted requests; for
            // other statuses they keep their defaults.
            if (temporaryAccessRequest.TemporaryAccessRequestStatus == Daldevel.Hub.Clients.TemporaryAccessRequestStatus.Accepted)
            {
                accessRequestEntity.AuthorizationMessage = temporaryAccessRequest.ApproverMessage;
                // The approver's name and email are blank when the approver is also the requester.
                // They are also blank when neither user is found, since two null IDs compare
                // equal.
                accessRequestEntity.AuthorizedLoggedUserName = requester?.Id != approver?.Id ? approver?.Name : string.Empty;
                accessRequestEntity.AuthorizedUserName = requester?.Id != approver?.Id ? approver?.Email : string.Empty;
                accessRequestEntity.AuthorizationDate = temporaryAccessRequest.StartTime;
                accessRequestEntity.AuthorizationExpirationDate = temporaryAccessRequest.EndTime;
            }

            // Status and PermissionSet are set after the initializer, from the same Hub request.
            accessRequestEntity.Status = ConvertTemporaryAccessRequestStatus(temporaryAccessRequest.TemporaryAccessRequestStatus);
            accessRequestEntity.PermissionSet = ConvertHubEntryPermissionsToPermissionSet(temporaryAccessRequest.EntryPermission);

            return accessRequestEntity;
        }
        /*
         * 1. Set the token access for the entry as default
         * 2. Get the permission list for users defined in the entry
         * Set them as authorizers if they are in the possibleAuthorizer (from vault/system)
         *
         * EntryPermission = Default Entry Token Access Request => all authorizers defined in the entry itself.
         * Vault/System perms  users + groups => Everyone that can approve in the vault it belongs to
         * {entry}Token == \{Vault/System users and groups}
         * {entry permissions}\ {vault/system users and groups} == will give all admins in entry defining users in perm that doesn't have token declined.
         */
        private static HashSet<string> GetAuthorizersFromEntry(Business.Connection connection, HashSet<string> vaultAndSystemAuthorizers, HashSet<string> usersInVaultAndSystemPermissions, Entry entry, Dictionary<Guid, Group> groups, Dictionary<Guid, Entry> entries)
        {
            // The connection is marked as taking its authorizers from the vault before anything
            // else, credentials included, so every call changes the caller's connection.
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.FromVault;
            // Credential entries skip folder and entry permissions and get back the passed vault
            // and system set itself, not a copy.
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                return vaultAndSystemAuthorizers;
            }
            var authorizers = new HashSet<string>();
            // Walks up from the entry's parent folder. In a folder, a user counts only if present
            // in usersInVaultAndSystemPermissions and either flagged as approver or holding the
            // entry manager role. A qualifying group adds all its members without that membership
            // check.
            if (entry.Metadata.ParentId.HasValue && entries.TryGetValue(entry.Metadata.ParentId.Value, out var e))
            {
                // The walk stops when a parent ID is not among the vault entries, or after
                // MAX_NESTED_FOLDERS folders have been visited, so a chain of parents that loops
                // back cannot run forever.
                var loopLimit = 0; // avoid infinite loop
                do
                {
                    // users
                    foreach (var userPermissionKeyPair in e.Metadata.Permissions.Users)
                    {
                        if (!usersInVaultAndSystemPermissions.Contains(userPermissionKeyPair.Key))
                        {
                            continue;
                        }

                        //check for token access right or entry manager role 
                        if (userPermissionKeyPair.Value.TemporaryAccessApprover || (userPermissionKeyPair.Value.RoleId == EntryManagersPredefinedRole))
                        {
                            authorizers.Add(userPermissionKeyPair.Key);
                        }
                    }

                    // groups
                    foreach (var groupPermissionKeyPair in e.Metadata.Permissions.Groups)
                    {
                        if (!groupPermissionKeyPair.Value.TemporaryAccessApprover && groupPermissionKeyPair.Value.RoleId != EntryManagersPredefinedRole)
                        {
                            continue;
                        }

                        // FirstOrDefault on a dictionary yields a default pair when no key
                        // matches, so Value is null for an unknown group and the null check skips
                        // it. The scan goes through all groups instead of using a keyed lookup.
                        var group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                        if (group != null)
                        {
                            authorizers.UnionWith(group.UserIds.Select(usersId => usersId.ToString()));
                        }
                    }
                    // A folder without a parent gives Guid.Empty here, which ends the walk unless
                    // some entry has that ID.
                    if (!entries.ContainsKey(e.Metadata.ParentId.GetValueOrDefault()))
                    {
                        break;
                    }
                    e = entries[e.Metadata.ParentId.GetValueOrDefault()];
                    loopLimit++;
                } while (e is not null && loopLimit < MAX_NESTED_FOLDERS);
            }


            //The same thing but checking the entry's permissions.
            foreach (var userPermissionKeyPair in entry.Metadata.Permissions.Users)
            {
                // On the entry itself only the approver flag counts. Unlike in folders, the entry
                // manager role does not make a user or a group an authorizer here.
                if (!usersInVaultAndSystemPermissions.Contains(userPermissionKeyPair.Key))
                {
                    continue;
                }

                //check for token access rights
                if (userPermissionKeyPair.Value.TemporaryAccessApprover)
                {
                    authorizers.Add(userPermissionKeyPair.Key);
                }
            }

            // groups
            foreach (var groupPermissionKeyPair in entry.Metadata.Permissions.Groups)
            {
                //That's the step checking token access right in groups
                if (!groupPermissionKeyPair.Value.TemporaryAccessApprover)
                {
                    continue;
                }

                // Group members are added without being checked against the vault and system
                // users.
                var group = groups.FirstOrDefault(g => g.Key == groupPermissionKeyPair.Key.ToGuid()).Value;
                //No need to check if groups are in the "TemporaryAccessList", as the Hub didn't make that list defining groups
                if (group != null)
                {
                    authorizers.UnionWith(group.UserIds.Select(usersId => usersId.ToString()));
                }
            }

            //In "All except the requester user", We should get all the users with token access right and/or that has entry/vault manager right - including users and groups.
            authorizers.UnionWith(vaultAndSystemAuthorizers);
            // For non-credential entries the vault and system authorizers are always merged in, so
            // the result is never smaller than that set.
            return authorizers;
        }

        /// <summary>
        /// For each permission key found in groups, adds every member of that group to
        /// usersWithSystemOrVaultPermisisons when the role grants ViewVault or has a non-empty role
        /// ID. Members are added to authorizers when the role is the vault manager role or is
        /// flagged as approver. Keys not found in groups are ignored, and one group can add its
        /// members to both sets.
        /// </summary>
        private static void SetAuthorizersAndUsersFromGroupsFromVaultPermissions(IDictionary<string, VaultPermissionRole> usersPermissions, HashSet<string> authorizers, HashSet<string> usersWithSystemOrVaultPermisisons, Dictionary<Guid, Group> groups)
        {
            foreach (var userPermissionKeyPair in usersPermissions)
            {
                if (groups.ContainsKey(userPermissionKeyPair.Key.ToGuid()))
                {
                    var group = groups[userPermissionKeyPair.Key.ToGuid()];
                    var groupUserIds = group.UserIds;
                    //Get groups that can see the vault 
                    if (userPermissionKeyPair.Value.ViewVault || userPermissionKeyPair.Value.RoleId != Guid.Empty)
                    {
                        foreach (var userId in groupUserIds)
                        {
                            usersWithSystemOrVaultPermisisons.Add(userId.ToString());
                        }
                    }

                    //Get Groups with Vault Manager role as authorizers
                    if (userPermissionKeyPair.Value.RoleId == VaultManagersPredefinedRole || userPermissionKeyPair.Value.TemporaryAccessApprover)
                    {
                        foreach (var userId in groupUserIds)
                        {
                            authorizers.Add(userId.ToString());
                        }
                    }
                }
            }
        }
    }
}
