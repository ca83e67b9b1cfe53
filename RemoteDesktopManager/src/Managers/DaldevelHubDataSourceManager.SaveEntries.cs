/*
 * Converts connections to Hub entries and Hub entries back to connections, and uses those
 * conversions to save, search and move entries through the client that GetClient returns for a
 * data source. Saves first give each connection its sensitive data and passwords, then convert it
 * to an entry and send the entries to the Hub in one import call or one batch call. On the way
 * back, entries become connections whose group paths are rebuilt by walking parent links. Audit
 * names and per-user permissions are applied to those connections. The static connectionsCache,
 * passwordKeys and sensitiveKeys stores are keyed by data source and repository, and the two key
 * stores also by connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using PasswordManagerAccess;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;
using HubUser = Daldevel.Hub.Clients.User;
using Daldevel.Hub.Clients;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// This class is specific to Daldevel Hub Repository
    /// </summary>
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Save connections as MessageData that will be redistributed to other connected clients by the Hub
        /// </summary>
        /// <param name="dataSourceID"></param>
        /// <param name="repositoryId"></param>
        /// <param name="connectionsToSave"></param>
        /// <param name="messageId">Will be set as OriginMessageId for all entries and can be used later to retrieve the list of modified entries from the hub</param>
        /// <param name="idMaping"></param>
        public static bool SaveConnectionsFromMessage(Guid dataSourceID, Guid repositoryId, Connection[] connectionsToSave,
            Guid messageId, Dictionary<string, string> idMaping)
        {
            var client = GetClient(dataSourceID);
            // Sensitives and passwords are prepared before each conversion so the portable entry
            // carries them. ToArray runs every conversion now, before the import call, and the
            // full array is passed as context for resolving related connections.
            var entries = connectionsToSave.Select(c =>
            {
                c.PrepareSensitives();
                c.PreparePasswords();

                return ConvertConnectionToPortableEntry(c, repositoryId, connectionsToSave, idMaping);
            }).ToArray();

            // Index from end: the last connection's ID is sent as lastEntryId. An empty
            // connectionsToSave throws here, before anything is imported.
            var lastEntryId = connectionsToSave[^1].ID;

            // Returns true only when the import result holds at least one item.
            return client.ImportEntriesFromMessage(repositoryId, lastEntryId, messageId, entries).Count > 0;
        }

        public static Guid[] SaveConnectionsBatch(Guid dataSourceID, Guid repositoryID, Connection[] connectionsBatch, Connection[] allConnections, EntryBatchOperationType type)
        {
            // A missing engine is only logged; the batch is still converted and posted.
            if (EngineCurrencyManager.Engine(dataSourceID) == null)
            {
                LogManager.LogDebug("DaldevelHubDataSourceManager - DataSourceID not found: " + dataSourceID.ToString());
            }
            // The batch is joined to allConnections so group lookups can see batch members. This
            // array grows as virtual groups are turned into real entries below.
            Connection[] currentConnections = allConnections.Concat(connectionsBatch).ToArray();
            var entriesDic = new Dictionary<Guid, Entry>();

            foreach (var connection in connectionsBatch)
            {
                // A connection may list several groups separated by ';', so "A\B;C" is handled as
                // "A\B" and then "C".
                foreach (var connectionGroupName in connection.Group.Split(';').ToList())
                {
                    // Only virtual groups along the path are kept. Each one is marked non-virtual,
                    // stored as a real entry and appended to currentConnections so later
                    // connections in the batch resolve it. TryAdd keeps the first entry stored for
                    // a group ID.
                    foreach (var group in GroupConnectionManager.SplitInGroupConnections(currentConnections.ToList(), connectionGroupName, connection.ConnectionType == RemoteDesktopManager.ConnectionType.Group).Where(c => c.GroupDetails.IsVirtual))
                    {
                        group.GroupDetails.IsVirtual = false;

                        entriesDic.TryAdd(group.ID, ConvertConnectionToEntry(dataSourceID, repositoryID, group, false, currentConnections));
                        currentConnections = currentConnections.Concat(new Connection[] {group}).ToArray();
                    }
                }
                
                // TryAdd fails when this ID is already in the dictionary. In that case no
                // shortcuts are made, so a repeated connection in the batch does not duplicate its
                // shortcuts.
                if(entriesDic.TryAdd(connection.ID, ConvertConnectionToEntry(dataSourceID, repositoryID, connection, false, currentConnections)))
                {
                    // The first group is the connection's real location and every further group
                    // gets a shortcut entry. For example, Group "A;B;C" yields shortcuts in B and
                    // C.
                    foreach (var connectionGroupName in connection.Group.Split(';').Skip(1))
                    {
                        var shortcut = CreateShortcut(currentConnections.ToList(), connection, connectionGroupName);
                        entriesDic.TryAdd(shortcut.Id, shortcut);
                    }
                }
            }

            // The IDs cover materialized groups, the connections and their shortcuts, in insertion
            // order.
            var idsToSave = entriesDic.Keys.ToArray();

            // The caller receives the IDs the Hub lists as rejected in the batch response.
            return
            GetClient(dataSourceID)
                .PostEntryBatch(repositoryID, ConvertToEntryBatch(idsToSave, type, entriesDic)).Rejected.ToArray();

        }

        public static Connection[] SearchMultiVault(Guid dataSourceID, List<Guid> vaultIDs, MultiVaultSearchItemParameters parameters, Guid userVaultId)
        {
            var client = GetClient(dataSourceID);
            var entryParameters = new EntrySearchCriteria();

            // Only Name criteria are used and other search item types are ignored. If several Name
            // items are present, the last one wins.
            foreach (var item in parameters.Data)
            {
                if (item.SearchItemType == SearchItemType.Name)
                {
                    entryParameters.Name =  item.Value;
                }
            }

            var results = client.SearchEntries(entryParameters);
            var connections = new List<Connection>();

            foreach (var searchVaultResponse in results)
            {
                // Results from vaults outside vaultIDs are dropped.
                if (vaultIDs.Contains(searchVaultResponse.VaultId))
                {
                    foreach (var entry in searchVaultResponse.Results)
                    {
                        // An empty entry dictionary is passed, so no other entries are available
                        // to this conversion.
                        var connection = ConvertEntryToConnection(dataSourceID, searchVaultResponse.VaultId, entry, new Dictionary<Guid, Entry>());
                        // A result counts as private only when it comes from the user's own vault.
                        connection.IsPrivate = searchVaultResponse.VaultId.Equals(userVaultId);
                        connections.Add(connection);
                    }
                }
            }
            return connections.ToArray();
        }

        public static void SetConnectionCache(Guid dataSourceID, Guid repositoryID, Dictionary<Guid, Connection> connections)
        {
            // Replaces the cached connections for this data source and repository pair.
            connectionsCache.Set(dataSourceID, repositoryID, connections);
        }

        public static void TransferConnectionsRemotely(Guid dataSourceID, Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
        {
            HubClient client = GetClient(dataSourceID);

            var request = new MoveRequest
            {
                SourceVaultId = sourceRepositoryID,
                DestinationVaultId = destinationRepositoryID,
                DestinationEntryRequests = new List<EntryRequest>(),
            };

            // The first connection is the main entry. Its ID is captured before
            // ChangeConnectionsIDs gives the connections new IDs. An empty array throws here.
            var mainEntryID = connectionsToTransfer.First().ID;

            connectionsToTransfer = ConnectionManager.ChangeConnectionsIDs(connectionsToTransfer, out var mapping);

            var mainEntry = connectionsToTransfer.First();
            // Inverts the mapping so a new ID looks up its original ID. The mapping keys are the
            // old IDs and the values are the new ones.
            var mappingToGuidId = mapping.ToDictionary(keyValuePair => keyValuePair.Value.ToGuid(), keyValuePair => keyValuePair.Key.ToGuid());

            request.MainEntryRequest = new EntryRequest
            {
                OriginalId = mainEntryID,
                Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID, destinationRepositoryID, mainEntry, true, null)
            };

            foreach (var connection in connectionsToTransfer.Skip(1))
            {
                var entryRequest = new EntryRequest
                {
                    OriginalId = mappingToGuidId.TryGetValue(connection.ID, out var originalGuid) ? originalGuid : connection.ID,
                    Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID, destinationRepositoryID, connection, true, connectionsToTransfer),
                };

                request.DestinationEntryRequests.Add(entryRequest);
            }

            // All entries go to the Hub in a single move request.
            client.MoveEntry(request);
        }

        #region Connections

        private static void AddToCurrentConnections(Guid dataSourceID, Guid repositoryID, Connection connection)
        {
            var engine = GetConnectionEngine(dataSourceID, repositoryID);
            // Does nothing when no engine exists for this data source and repository.
            engine?.InternalConnectionList.Add(connection);
        }

        /// <summary>
        /// Appied Session audits such as created/ by to a connection
        /// </summary>
        private static void ApplyAuditToConnection(Entry entry, Connection connection, Dictionary<Guid, UserHistory> histories)
        {
            // Creator and modifier names come from the histories dictionary, and an unknown user
            // leaves an empty string. Both dates are stored as UTC.
            connection.CreatedBy = histories.TryGetValue(entry.Audit.CreatedBy, out var connectionCreatedBy) ? connectionCreatedBy.Name : string.Empty;
            connection.CreationDateTime = entry.Audit.CreatedDate.ToUniversalTime();

            connection.UpdatedBy = histories.TryGetValue(entry.Audit.ModifiedBy, out var connectionUpatedBy) ? connectionUpatedBy.Name : string.Empty;
            connection.UpdateDateTime = entry.Audit.ModifiedDate.ToUniversalTime();
        }

        private static void ApplyPermissionsToConnection(Connection connection, HubUser user, VaultPermission permissions)
        {
            // Only vault connections get aggregated user permissions, built from the vault
            // permissions with no role name.
            if (connection.ConnectionType == ConnectionType.Vault)
            {
                connection.Hub.AggregatedUserPermissions = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, permissions.ToEntryPermission(), null, null);
            }

            // The entry overload replaces the whole Permissions array. The four vault-level rights
            // are therefore concatenated afterwards, or they would be lost.
            ApplyPermissionsToConnection(connection, user, permissions.ToEntryPermission());

            // Export, edit, activity-log and manage-vault flags map to these four rights, always
            // with Allow regardless of connection type.
            connection.Security.Permissions = connection.Security.Permissions.Concat(new []
            {
                CreateAPermission(SecurityRoleRight.ManageCompanysLoginAccount, permissions.ExportEntries, user.Id, SecurityRoleOverride.Allow),
                CreateAPermission(SecurityRoleRight.InheritOrSpecifyUpdateConnectionPermissions, permissions.EditEntries, user.Id, SecurityRoleOverride.Allow),
                CreateAPermission(SecurityRoleRight.ViewSessionsAuditTrail, permissions.ViewActivityLogs, user.Id, SecurityRoleOverride.Allow),
                CreateAPermission(SecurityRoleRight.ViewOtherUsersPrivateConnections, permissions.ManageVault, user.Id, SecurityRoleOverride.Allow)
            }).ToArray();
        }

        private static void ApplyPermissionsToConnection(Connection connection, HubUser user, EntryPermission entryPermissions)
        {
            // Explicit permissions override role permissions, and view access is denied unless
            // granted here, with no inheritance.
            connection.Security.RoleOverride = SecurityRoleOverride.Override;
            connection.Security.ViewOverride = SecurityRoleOverride.DenyAndNoInheritance;

            // Offline use follows the user's CanAccessOffline flag, while temporary access is
            // always set to revoked with no authorizer.
            connection.Security.AllowOffline = user.CanAccessOffline ? AllowOffline.Enabled : AllowOffline.Disabled;
            connection.Security.TemporaryAccessMode = TemporaryAccessMode.Revoked;
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.None;

            // Vaults grant their rights directly with Allow. Other connections use Inherit, so
            // their rights come from a parent.
            var roleOverride = connection.ConnectionType == ConnectionType.Vault
                ? SecurityRoleOverride.Allow
                : SecurityRoleOverride.Inherit;
            
            // Only connections that are neither groups nor vaults create the sub-item permission
            // based on their parent.
            var useParentAsRight = connection.ConnectionType != ConnectionType.Group && connection.ConnectionType != ConnectionType.Vault;
            var viewEntries = entryPermissions.ViewEntries;
            // Several rights share one flag: EditEntries drives update, move, duplicate, automatic
            // check-in and the sub-item creation row uses AddEntries. ApproveCheckout drives
            // AllowOfflineUsage.
            connection.Security.Permissions = new[]
            {
                CreateAPermission(SecurityRoleRight.ConnectUsingConnection, viewEntries, user.Id, roleOverride),
                
                CreateAPermissionBasedOnParent(SecurityRoleRight.ManageSubitemCreateGroupVirtualGroup, entryPermissions.AddEntries, user.Id,  useParentAsRight),
                CreateAPermission(SecurityRoleRight.ViewAuditTrailOfConnectionAndView, entryPermissions.ViewEntryHistory, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.DeleteConnectionOrGroupOrVirtual, entryPermissions.DeleteEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.UpdateConnectionGroupVirtual, entryPermissions.EditEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ManageCredentialEntryAttachment, entryPermissions.ManageAttachments, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.MoveConnectionGroupVirtual, entryPermissions.EditEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ManageDocumentation, entryPermissions.ManageDocumentation, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.DuplicateConnectionGroupVirtual, entryPermissions.EditEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ExecutePowerShellScript, entryPermissions.ExecuteEntries, user.Id, roleOverride),
                
                CreateAPermission(SecurityRoleRight.ViewPropertiesExceptSensitiveInformation, viewEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.UpdateDocumentationOther, entryPermissions.ManageDocumentation, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.View, viewEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ViewSensitiveInformation, entryPermissions.ViewSensitive, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ViewPasswords, entryPermissions.ViewPassword, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ViewPasswordHistory, entryPermissions.ViewPasswordHistory, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ViewSessionsAuditTrail, entryPermissions.ViewEntryLogs, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.AllowOfflineUsage, entryPermissions.ApproveCheckout, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ForceCheckinConnection, entryPermissions.ForceCheckin, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.CheckinAllowceAutomaticConnection, entryPermissions.EditEntries, user.Id, roleOverride),
                CreateAPermission(SecurityRoleRight.ManageAllowTemporaryAccessConnection, viewEntries, user.Id, roleOverride)
            };
        }

        /// <summary>
        /// Build a group wrapped between connections + connection group attribute <br/>
        /// It will basically result in appended group like "HubGroup\HubGroup\Myconnection"
        /// </summary>
        private static string BuildConnectionGroup(IReadOnlyDictionary<Guid, Connection> connections, Entry entry, string originalGroup = null)
        {
            // Vault version 1 or lower keeps the group passed in, which may be null.
            if ((int)entry.Metadata.VaultVersion <= 1) return originalGroup;

            // Root-level entries have no group, except folders, which take their own name.
            if (!entry.Metadata.ParentId.HasValue) return entry.Metadata.Type == EntryType.Folder ? entry.Metadata.Name : string.Empty;

            // The parent's group is read from connections already built, so parents must be
            // converted before their children. A missing parent gives an empty group.
            var group = connections.TryGetValue(entry.Metadata.ParentId.Value, out var connectionParent) ? connectionParent.Group : string.Empty;

            if (entry.Metadata.Type != EntryType.Folder) return group;
            // Non-folders sit in their parent's group, while a folder appends its own name. For
            // example, parent group "Servers" and folder "Web" give "Servers\Web".
            return string.IsNullOrEmpty(group) ? entry.Metadata.Name : $"{group}\\{entry.Metadata.Name}";
        }


        /// <summary>
        /// Build a group wrapped between connections + connection group attribute <br/>
        /// It will basically result in appended group like "HubGroup\HubGroup\Myconnection"
        /// </summary>
        private static string BuildConnectionGroup(IDictionary<Guid, Entry> entriesDictionnary, Entry entry, string originalGroup)
        {
            // Vault version 1 or lower, or connection type 126, returns originalGroup unchanged.
            if ((int)entry.Metadata.VaultVersion <= 1 || entry.Metadata.ConnectionType == 126)
            {
                return originalGroup;
            }

            // Folders and groups start the path with their own name; other entries start empty.
            // That start value is also kept as the fallback.
            var groupBuilder = (entry.Metadata.Type == EntryType.Folder || entry.Metadata.Type == EntryType.Group) ? entry.Metadata.Name : string.Empty;
            var backupGroupBuilder = groupBuilder;
            Guid? parentID = entry.Metadata.ParentId;
            var counter = 0;
            // Walks up parent links at most MAX_NESTED_FOLDERS + 1 times. The counter is checked
            // before it is incremented, and it is not incremented once the parent ID is null.
            while (parentID.HasValue && counter++ <= MAX_NESTED_FOLDERS)
            {
                var parent = entriesDictionnary.TryGetValue(parentID.Value, out var parentEntry) ? parentEntry : null;

                if (parent == null)
                {
                    // A parent absent from the dictionary ends the walk early, returning the path
                    // built so far with ';' removed.
                    return groupBuilder.Replace(";", "");
                }

                parentID = parent.Metadata.ParentId;
                // A parent is prepended when it is a folder or when it is a non-folder whose Data
                // is empty. Non-folder parents that have Data are skipped without ending the walk.
                if (parent.Metadata.Type != EntryType.Folder && string.IsNullOrEmpty(parent.Data))
                {
                    groupBuilder = string.IsNullOrEmpty(groupBuilder) ? $"{parent.Metadata.Name}" : $"{parent.Metadata.Name}\\{groupBuilder}";
                }
                else if(parent.Metadata.Type == EntryType.Folder)
                {
                    groupBuilder = string.IsNullOrEmpty(groupBuilder) ? $"{parent.Metadata.Name}" : $"{parent.Metadata.Name}\\{groupBuilder}";
                }
            }

            if (groupBuilder.Contains(';'))
            {
                // ';' separates multiple groups in a connection's Group, so it is stripped from
                // names inside a single path.
                groupBuilder = groupBuilder.Replace(";", "");
            }

            // Example: group "Db" under folder "Prod" under root folder "Eu" builds "Eu\Prod\Db"
            // with counter 2, returned when that is below MAX_NESTED_FOLDERS. A chain as long as
            // the limit, or a cycle in parent links, falls through to the fallback.
            if (counter < MAX_NESTED_FOLDERS)
            {
                return groupBuilder;
            }

            // dont fail, return constructed name. It will make acess possible but in bad state
            return backupGroupBuilder;
        }

        /// <summary>
        /// Append only Group and Connection to this value
        /// </summary>
        private static string BuildConnectionParentID(Entry entry, IDictionary<Guid, Entry> entriesDictionary)
        {
            // Only a non-folder parent that is found and has non-empty Data yields an ID. Root
            // entries, unknown parents, parents without Data and folders all give an empty string.
            if (entry.Metadata.ParentId == null) return string.Empty;

            var parent = entriesDictionary.TryGetValue(entry.Metadata.ParentId.Value, out var parentEntry) ? parentEntry : null;

            if (parent == null) return string.Empty;
            if (string.IsNullOrEmpty(parent.Data)) return string.Empty;
            if (parent.Metadata.Type != EntryType.Folder) return parent.Id.ToString();

            return string.Empty;
        }

        private static EntryPassword CacheConnectionPasswordKey(byte[] passwordKey, byte[] sensitiveKey, Guid dataSourceID, Guid repositoryIDAsGuid, Guid connectionID)
        {
            // Both keys are stored as Base64 with version 1 under data source, repository and
            // connection, and the cached object itself is returned.
            var keys = new EntryPassword();

            keys.SensitiveKey = sensitiveKey.EncodeToBase64String();
            keys.PasswordKey = passwordKey.EncodeToBase64String();
            keys.Version = 1;

            passwordKeys.Set(dataSourceID, repositoryIDAsGuid, connectionID, keys);

            return keys;
        }

        private static EntrySensitive CacheConnectionSensitiveKey(byte[] sensitiveKey, Guid dataSourceID, Guid repositoryIDAsGuid, Guid connectionID)
        {
            // Same scheme as the password key cache but holding only the sensitive key, in the
            // sensitiveKeys store.
            var keys = new EntrySensitive();

            keys.SensitiveKey = sensitiveKey.EncodeToBase64String();
            keys.Version = 1;

            sensitiveKeys.Set(dataSourceID, repositoryIDAsGuid, connectionID, keys);

            return keys;
        }

        private static OpenedEntry ConvertConnectionLogEntityToOpenedEntry(Guid dataSourceID, ConnectionLogEntity connectionLogEntity)
        {
            var key = GetHubKey(dataSourceID);

            // The log entity is serialized to JSON, encrypted with the data source's Hub key and
            // Base64-encoded into Data.
            var encryptedJson = Managed.EncryptWithKey(JsonManager.SaveObjectToString(connectionLogEntity), key)
                .EncodeToBase64String();

            return new OpenedEntry()
            {
                Id = connectionLogEntity.ID,
                EntryId = connectionLogEntity.ConnectionID ?? Guid.Empty,
                VaultId = connectionLogEntity.RepositoryID ?? Guid.Empty,
                Data = encryptedJson,
                Name = connectionLogEntity.ConnectionName
            };
        }

        private static EntryOverride ConvertConnectionOverrideToEntryOverride(Guid dataSourceID, Guid repositoryId, BaseConnectionOverride connectionOverride)
        {
            var key = GetHubKey(dataSourceID);
            // The override is serialized to JSON, converted to UTF-8 bytes, encrypted with the Hub
            // key and Base64-encoded.
            var encryptedJson =
                Managed.EncryptWithKey(Daldevel.Cryptography.Utils.StringToUtf8ByteArray(JsonManager.SaveObjectToString(connectionOverride)), key)
                    .EncodeToBase64String();

            return new EntryOverride
            {
                Data = encryptedJson,
                EntryId = connectionOverride.ConnectionID,
                VaultId = repositoryId,
            };
        }

        private static ConnectionHistoryEntity ConvertConnectionToConnectionHistoryEntity(Entry previousEntry, Connection connection, ICollection<UserHistory> users)
        {
            // The history ID is the previous entry's version number. Guid.Parse throws when the
            // connection's RepositoryID is not a valid GUID.
            var connectionHistoryEntity = new ConnectionHistoryEntity
            {
                ID = previousEntry.Metadata.Version,
                ConnectionID = connection.ID,
                RepositoryID = Guid.Parse(connection.RepositoryID)
            };

            // Marked "i" when the previous entry was never modified after creation (equal dates),
            // otherwise "u".
            connectionHistoryEntity.HistoryType = previousEntry.Audit.CreatedDate == previousEntry.Audit.ModifiedDate
                ? "i"
                : "u";

            connectionHistoryEntity.ConnectionType = (int)connection.ConnectionType;
            connectionHistoryEntity.ConnectionSubType = connection.ConnectionSubType;
            connectionHistoryEntity.GroupName = connection.Group;
            connectionHistoryEntity.Name = connection.Name;
            connectionHistoryEntity.CreationDate = connection.CreationDateTime;
            // The modified date is converted to local time, while CreationDate is copied from the
            // connection as is.
            connectionHistoryEntity.ModifiedDate = previousEntry.Audit.ModifiedDate.ToLocalTime();
            // A modifying user missing from users leaves the names null.
            connectionHistoryEntity.ModifiedUsername = users.FirstOrDefault(u => u.Id.Equals(previousEntry.Audit.ModifiedBy))?.Name;
            connectionHistoryEntity.ModifiedLoggedUserName = users.FirstOrDefault(u => u.Id.Equals(previousEntry.Audit.ModifiedBy))?.Email;
            // Data holds the whole connection serialized, so the history keeps a full snapshot.
            connectionHistoryEntity.Data = SerializationManager.SaveObjectToString(connection);
            // A ParentID that does not parse as a GUID is stored as null.
            connectionHistoryEntity.ParentID = Guid.TryParse(connection.ParentID, out var parentID) ? parentID : null;

            return connectionHistoryEntity;
        }

        private static Entry ConvertConnectionToEntry(Guid dataSourceID, Guid repositoryID, Connection connection, bool excludeSensitivesOrPasswords = false, Connection[] currentConnections = null)
            => ConvertConnectionToEntryForTransfer(dataSourceID, repositoryID, null, connection, excludeSensitivesOrPasswords, currentConnections);

        #endregion
    }
}
