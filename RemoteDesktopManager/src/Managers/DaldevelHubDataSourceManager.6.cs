/*
 * Moves connection data between local Connection objects and hub entries, using a client obtained
 * per data source. Saving splits a connection's semicolon-separated group list: the first group is
 * where the connection itself is placed, and each later group gets a shortcut entry. Any virtual
 * group folders met on the way are first turned into real entries and added to the working list.
 * Reading converts entries back, rebuilding group paths from parent chains and mapping vault and
 * entry permissions onto security rights. Shared per-data-source caches hold overrides,
 * connections and password and sensitive keys; opened-connection logs and overrides are serialized
 * to JSON and encrypted with the hub key before sending.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Serves from the override cache when it holds a list for this data source; only a null
        /// result goes to the hub. A cached empty list is returned as is and does not cause a
        /// refetch. On a miss, the current user's overrides are fetched, converted one by one and
        /// stored, so the next call skips the round-trip.
        /// </summary>
        public static List<BaseConnectionOverride> GetUserConnectionOverrides(Guid dataSourceID)
        {
            var cachedOverrides = GetConnectionOverrides(dataSourceID);

            if (cachedOverrides is not null)
            {
                return cachedOverrides;
            }

            var client = GetClient(dataSourceID);
            // The user's Id is read without a null check, so a current user must already be in the
            // cache for this data source.
            var cachedUser = GetCurrentUserFromCache(dataSourceID, false);

            var userConnectionOverrides = client.GetUserEntryOverrides(cachedUser.Id)
                .Select(eo => ConvertEntryOverrideToConnectionOverride(dataSourceID, eo))
                .ToList();

            SetUserConnectionOverride(dataSourceID, userConnectionOverrides);

            return userConnectionOverrides;
        }

        /// <summary>
        /// Sends an opened-connection record to the hub, keyed by the log entity's ID. Without a
        /// ResultID only an error message is shown and nothing is sent.
        /// </summary>
        public static void OpenConnection(Guid dataSourceID, LogConnectionOpenedInfo info)
        {
            if (info.ResultID == null)
            {
                UIManager.ShowErrorMessage(MsgResources.NoConnectionIDSpecified);
                return;
            }
            var entry = ConvertConnectionLogEntityToOpenedEntry(dataSourceID, info.ToConnectionLogEntity());
            GetClient(dataSourceID).PutOpenEntry(entry.Id, entry);
        }

        public static bool RestoreDeletedEntry(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            // Any HTTP status below 400 counts as restored, so both 2xx and 3xx responses give
            // true.
            return GetClient(dataSourceID).RestoreDeletedEntry(repositoryID, connectionID).StatusCode < 400;
        }

        public static void RestoreEntry(Guid dataSourceID, Guid repositoryID, Guid connectionID, int version)
        {
            GetClient(dataSourceID).RestoreEntry(repositoryID, connectionID, version);
        }

        /// <summary>
        /// Saves one connection together with the group structure it needs. Example: Group "A\B;C"
        /// gives the segments ["A\B", "C"]. Virtual folders returned for either segment are stored
        /// first, then a shortcut is placed in "C". Finally the connection itself is saved with
        /// Group set to "A\B". Returns only the outcome of that last save.
        /// </summary>
        public static bool SaveConnection(Guid dataSourceID, Guid repositoryID, Connection toSave)
        {
            var conns = GetCurrentConnections(dataSourceID, repositoryID);

            // A missing engine is only logged at error level; the save still goes ahead.
            if (EngineCurrencyManager.Engine(dataSourceID) == null)
            {
                LogManager.LogDebug($"{nameof(DaldevelHubDataSourceManager)} - DataSourceID not found: {dataSourceID.ToString()}", DebugLevel.Error);
            }

            var groupsSplit = toSave.Group.Split(';').ToList();
            foreach (var group in groupsSplit)
            {
                foreach (var conn in GroupConnectionManager.SplitInGroupConnections(conns, group, toSave.ConnectionType == ConnectionType.MacroConnection).Where(c => c.GroupDetails.IsVirtual))
                {
                    // The virtual flag is cleared before saving, so the folder is stored as a real
                    // group entry.
                    conn.GroupDetails.IsVirtual = false;
                    SaveConnectionAsEntry(dataSourceID, repositoryID, conn, conns.ToArray());
                    AddToCurrentConnections(dataSourceID, repositoryID, conn);
                    // Appending to conns means the next group segment and the final save get the
                    // new folder in the connection array they receive.
                    conns.Add(conn);
                }
            }
            
            // Every segment after the first becomes a shortcut entry pointing at toSave, written
            // directly with PutEntry.
            foreach (var shortcutGroup in groupsSplit.Skip(1))
            {
                var shortcut = CreateShortcut(conns, toSave, shortcutGroup);
                GetClient(dataSourceID).PutEntry(repositoryID, shortcut.Id, shortcut);
            }

            // This changes the caller's object: after the call, Group holds only its first
            // segment.
            toSave.Group = groupsSplit.First();
            var savedSuccessfully = SaveConnectionAsEntry(dataSourceID, repositoryID, toSave, conns.ToArray());
            toSave.PrepareSensitives();
            toSave.PreparePasswords();
            return savedSuccessfully;
        }

        /// <summary>
        /// Prepares each connection, converts it to a portable entry using the ID mapping, and
        /// imports the whole set in one call tagged with the message ID. Returns true when the
        /// import report has at least one item. An empty array makes Last() throw
        /// InvalidOperationException.
        /// </summary>
        public static bool SaveConnectionsFromMessage(Guid dataSourceID, Guid repositoryId, Connection[] connectionsToSave, Guid messageId, Dictionary<string, string> idMaping)
        {
            var client = GetClient(dataSourceID);

            // ToArray forces the lazy Select, so every connection passed in is prepared (and
            // changed) before the import request is made.
            var entriesToSave = connectionsToSave.Select(c =>
            {
                c.PrepareSensitives();
                c.PreparePasswords();
                return ConvertConnectionToPortableEntry(c, repositoryId, connectionsToSave, idMaping);
            }).ToArray();

            var importReport = client.ImportEntriesFromMessage(repositoryId, connectionsToSave.Last().ID, messageId, entriesToSave);
            return importReport.Count > 0;
        }

        /// <summary>
        /// Builds one batch request for many connections and returns the IDs the hub rejected.
        /// Entries are collected in a dictionary keyed by ID, and TryAdd keeps the first entry seen
        /// for each ID. A virtual folder reached from several connections, or a connection listed
        /// twice, is therefore sent once.
        /// </summary>
        public static Guid[] SaveConnectionsBatch(Guid dataSourceID, Guid repositoryID, Connection[] connectionsBatch,
            Connection[] allConnections, EntryBatchOperationType type)
        {
            if (EngineCurrencyManager.Engine(dataSourceID) == null)
            {
                LogManager.LogDebug($"{nameof(DaldevelHubDataSourceManager)} - DataSourceID not found: {dataSourceID.ToString()}", DebugLevel.Error);
            }

            // Batch members are combined with the existing connections so that group splitting and
            // entry conversion can see connections from the same batch.
            var conns = allConnections.Concat(connectionsBatch).ToArray();
            var entryDictionary = new Dictionary<Guid, Entry>();

            foreach (var connection in connectionsBatch)
            {
                var groupsSplit = connection.Group.Split(';').ToList();
                foreach (var group in groupsSplit)
                {
                    var virtualConnections = GroupConnectionManager.SplitInGroupConnections(conns.ToList(), group, connection.ConnectionType == ConnectionType.MacroConnection).Where(c => c.GroupDetails.IsVirtual);
                    foreach (var conn in virtualConnections)
                    {
                        conn.GroupDetails.IsVirtual = false;
                        entryDictionary.TryAdd(conn.ID, ConvertConnectionToEntry(dataSourceID, repositoryID, conn, false, conns));
                        // conns is rebuilt with the new folder so later groups and later
                        // connections in the loop see it.
                        conns = conns.Concat([conn]).ToArray();
                    }
                }

                // Shortcuts are created only when the connection's own entry was newly added. A
                // repeated connection ID therefore does not produce a second set of shortcuts.
                if (entryDictionary.TryAdd(connection.ID, ConvertConnectionToEntry(dataSourceID, repositoryID, connection, false, conns)))
                {
                    foreach (var shortcutGroup in connection.Group.Split(';').Skip(1))
                    {
                        var shortcut = CreateShortcut(conns.ToList(), connection, shortcutGroup);
                        entryDictionary.TryAdd(shortcut.Id, shortcut);
                    }
                }
            }

            var entries = entryDictionary.Keys.ToArray();
            
            // The batch is built from the collected IDs, their entries and the operation type;
            // only the Rejected IDs come back to the caller.
            return GetClient(dataSourceID).PostEntryBatch(repositoryID, ConvertToEntryBatch(entries, type, entryDictionary)).Rejected.ToArray();
        }

        /// <summary>
        /// Only Name search items feed the criteria; other item types are ignored. With several
        /// Name items, the last one wins. The search result can cover many vaults, and only those
        /// listed in vaultIDs are kept here.
        /// </summary>
        public static Connection[] SearchMultiVault(Guid dataSourceID, List<Guid> vaultIDs,
            MultiVaultSearchItemParameters parameters, Guid userVaultId)
        {
            var client = GetClient(dataSourceID);
            var criteria = new EntrySearchCriteria();
            foreach (var data in parameters.Data)
            {
                if (data.SearchItemType == SearchItemType.Name)
                {
                    criteria.Name = data.Value;
                }
            }

            var searchResults =  client.SearchEntries(criteria);

            List<Connection> connections = new();
            foreach (var result in searchResults)
            {
                if (vaultIDs.Contains(result.VaultId))
                {
                    foreach (var entry in result.Results)
                    {
                        // Each entry is converted on its own, with a fresh empty entry dictionary.
                        var connection = ConvertEntryToConnection(dataSourceID, result.VaultId, entry, new Dictionary<Guid, Entry>());
                        // Marks results from the caller's own vault as private.
                        connection.IsPrivate = result.VaultId.Equals(userVaultId);
                        connections.Add(connection);
                    }
                }
            }

            return connections.ToArray();
        }

        public static void SetConnectionCache(Guid dataSourceID, Guid repositoryID,
            Dictionary<Guid, Connection> connections)
        {
            connectionsCache.Set(dataSourceID, repositoryID, connections);
        }

        /// <summary>
        /// Moves connections to another vault in a single MoveRequest. The first connection is the
        /// main entry and the rest become destination entries. IDs are regenerated before
        /// conversion, and each request carries its pre-change ID as OriginalId. An empty array
        /// makes First() throw.
        /// </summary>
        public static void TransferConnectionsRemotely(Guid dataSourceID, Connection[] connectionsToTransfer,
            Guid sourceRepositoryID, Guid destinationRepositoryID)
        {
            var client = GetClient(dataSourceID);

            MoveRequest moveRequest = new()
            {
                SourceVaultId = sourceRepositoryID,
                DestinationVaultId = destinationRepositoryID,
                DestinationEntryRequests = new List<EntryRequest>()
            };

            // Read before the IDs change, because ChangeConnectionsIDs replaces the array.
            var originalMainConnectionId = connectionsToTransfer.First().ID;

            connectionsToTransfer = ConnectionManager.ChangeConnectionsIDs(connectionsToTransfer, out var mapping);
            var mainConnection = connectionsToTransfer.First();

            // Inverts the mapping from ChangeConnectionsIDs and parses both sides to Guid. A
            // connection's current ID then looks up the ID it was paired with. Duplicate values in
            // the mapping would make ToDictionary throw.
            var originalIdsMapping =
                mapping.ToDictionary(keyValuePair => keyValuePair.Value.ToGuid(), keyValuePair => keyValuePair.Key.ToGuid());

            // The main entry is converted without the other connections. The remaining entries
            // below are given connectionsToTransfer as context.
            moveRequest.MainEntryRequest = new EntryRequest
            {
                OriginalId = originalMainConnectionId,
                Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID,
                    destinationRepositoryID, mainConnection, true)
            };

            foreach (var connection in connectionsToTransfer.Skip(1))
            {
                // When the reverse lookup has no match, the connection's current ID is used as its
                // OriginalId.
                var entryRequest = new EntryRequest
                {
                    OriginalId = originalIdsMapping.TryGetValue(connection.ID, out var id) ? id : connection.ID,
                    Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID,
                        destinationRepositoryID, connection, true, connectionsToTransfer)
                };
                moveRequest.DestinationEntryRequests.Add(entryRequest);
            }

            client.MoveEntry(moveRequest);
        }

        /// <summary>
        /// When no engine exists for this repository, nothing is added.
        /// </summary>
        private static void AddToCurrentConnections(Guid dataSourceID, Guid repositoryID, Connection connection)
        {
            var engine = GetConnectionEngine(dataSourceID, repositoryID);
            engine?.InternalConnectionList.Add(connection);
        }

        /// <summary>
        /// Copies audit data onto the connection. Creator and modifier IDs are turned into names
        /// through the history dictionary, and an unknown ID gives an empty string rather than a
        /// raw ID. Both timestamps are converted to UTC.
        /// </summary>
        private static void ApplyAuditToConnection(Entry entry, Connection connection,
            Dictionary<Guid, UserHistory> histories)
        {
            if (histories.TryGetValue(entry.Audit.CreatedBy, out var userCreatedBy))
            {
                connection.CreatedBy = userCreatedBy.Name;
            }
            else
            {
                connection.CreatedBy = string.Empty;
            }

            connection.CreationDateTime = entry.Audit.CreatedDate.ToUniversalTime();

            if (histories.TryGetValue(entry.Audit.ModifiedBy, out var userModifiedBy))
            {
                connection.UpdatedBy = userModifiedBy.Name;
            }
            else
            {
                connection.UpdatedBy = string.Empty;
            }

            connection.UpdateDateTime = entry.Audit.ModifiedDate.ToUniversalTime();
        }

        /// <summary>
        /// Vault-level variant. Vault shortcuts also get aggregated hub permissions built from the
        /// vault permission. The entry-level rights are then applied, and four vault-only rights
        /// are appended with Disable override.
        /// </summary>
        private static void ApplyPermissionsToConnection(Business.Connection connection, User user,
            VaultPermission permissions)
        {
            if (connection.ConnectionType == ConnectionType.VaultShortcut)
            {
                connection.Hub.AggregatedUserPermissions = ConvertEntryPermissionRoleToHubEntryPermission(string.Empty, permissions.ToEntryPermission());
            }

            // The entry overload replaces the Permissions array, so the vault rights must be
            // appended after this call and not before.
            ApplyPermissionsToConnection(connection, user, permissions.ToEntryPermission());
            
            // Manage vault connections permissions
            connection.Security.Permissions = connection.Security.Permissions.Concat(
            [
                CreateAPermission(SecurityRoleRight.ExportConnections, permissions.ExportEntries, user.Id, SecurityRoleOverride.Disable),
                CreateAPermission(SecurityRoleRight.AddOrEditConnection, permissions.EditEntries, user.Id, SecurityRoleOverride.Disable),
                CreateAPermission(SecurityRoleRight.ViewLogs, permissions.ViewActivityLogs, user.Id, SecurityRoleOverride.Disable),
                CreateAPermission(SecurityRoleRight.CanManageSecurityRole, permissions.ManageVault, user.Id, SecurityRoleOverride.Disable)
            ]).ToArray();
        }

        /// <summary>
        /// Sets the security mode and replaces the whole Permissions array with one right per entry
        /// permission. Several rights share a source flag: ViewEntries drives ViewConnection,
        /// ViewSecurity, CreateDeleteOrEditGroup and GeneratePAM. EditEntries drives
        /// ConnectionModify, ConnectionModifyMayNotEditPermission, EditPermission and
        /// EditCheckoutParameters. ManageDocumentation drives both EditDocumentation and
        /// ViewDocumentation.
        /// </summary>
        private static void ApplyPermissionsToConnection(Business.Connection connection, User user, EntryPermission entryPermissions)
        {
            connection.Security.RoleOverride = SecurityRoleOverride.Enabled;
            connection.Security.ViewOverride = SecurityRoleOverride.AllowInheritance;
            connection.Security.AllowOffline = user.CanAccessOffline ? AllowOffline.AllowsOffline : AllowOffline.NotAllowOffline;
            connection.Security.TemporaryAccessMode = TemporaryAccessMode.NoTempAccess;
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.System;

            // Vault shortcuts get Disable on every right; all other types Inherit from their
            // group.
            var groupOverride = connection.ConnectionType == ConnectionType.VaultShortcut ? SecurityRoleOverride.Disable : SecurityRoleOverride.Inherit;
            // AddConnection is built from the parent, with this flag true for every type except
            // macros and vault shortcuts.
            var creatingInVirtualGroup = connection.ConnectionType != ConnectionType.MacroConnection && connection.ConnectionType != ConnectionType.VaultShortcut;

            var viewPermission = entryPermissions.ViewEntries;
            connection.Security.Permissions = 
            [
                CreateAPermission(SecurityRoleRight.ViewConnection, viewPermission, user.Id,
                    groupOverride),
                CreateAPermissionBasedOnParent(
                    SecurityRoleRight.AddConnection,
                    entryPermissions.AddEntries,
                    user.Id,
                    creatingInVirtualGroup
                ),
                CreateAPermission(SecurityRoleRight.ViewAudit, entryPermissions.ViewEntryHistory, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.DeleteConnection, entryPermissions.DeleteEntries, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ConnectionModifyMayNotEditPermission,
                    entryPermissions.EditEntries,
                    user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ManageAttachements, entryPermissions.ManageAttachments,
                    user.Id, groupOverride),
                CreateAPermission(SecurityRoleRight.EditPermission, entryPermissions.EditEntries, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.EditDocumentation,
                    entryPermissions.ManageDocumentation, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ConnectionModify, entryPermissions.EditEntries, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ConnectionExecute,
                    entryPermissions.ExecuteEntries,
                    user.Id, groupOverride),
                CreateAPermission(SecurityRoleRight.ViewSecurity, viewPermission, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ViewDocumentation,
                    entryPermissions.ManageDocumentation,
                    user.Id, groupOverride),
                CreateAPermission(SecurityRoleRight.CreateDeleteOrEditGroup, viewPermission,
                    user.Id, groupOverride),
                CreateAPermission(SecurityRoleRight.ViewConnectionPassword,
                    entryPermissions.ViewSensitive, user.Id, groupOverride),
                CreateAPermission(SecurityRoleRight.ViewPassword, entryPermissions.ViewPassword, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ViewPasswordHistory,
                    entryPermissions.ViewPasswordHistory, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ViewLogs, entryPermissions.ViewEntryLogs, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ApproveCheckout,
                    entryPermissions.ApproveCheckout, user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.ForceCheckIn, entryPermissions.ForceCheckin,
                    user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.EditCheckoutParameters,
                    entryPermissions.EditEntries,
                    user.Id,
                    groupOverride),
                CreateAPermission(SecurityRoleRight.GeneratePAM, viewPermission, user.Id, groupOverride)
            ];
        }
        /// <summary>
        /// Derives a group from an already converted parent connection. At vault version 1 or
        /// lower, the stored group is kept, and an entry without a parent gets an empty group. A
        /// folder appends "\Name" to the parent's group; other entries take the parent's group
        /// unchanged. Example: parent group "Servers" and folder "Web" give "Servers\Web". If the
        /// parent is missing, the result is "\Web".
        /// </summary>
        private static string BuildConnectionGroup(IReadOnlyDictionary<Guid, Connection> connections, Entry entry, string originalGroup)
        {
            if ((int)entry.Metadata.VaultVersion <= 1)
            {
                return originalGroup;
            }

            if (!entry.Metadata.ParentId.HasValue)
            {
                return string.Empty;
            }

            var parentConnection = connections.TryGetValue(entry.Metadata.ParentId.Value, out var parentEntry) ? parentEntry : null;
            return (parentConnection?.Group ?? string.Empty) +
                   (entry.Metadata.Type == EntryType.Folder ? $"\\{entry.Metadata.Name}" : string.Empty);
        }

        /// <summary>
        /// Rebuilds a group path by walking parent entries upward. The path starts with the entry's
        /// own name for folders and roots, and is empty otherwise. Folder parents are always put in
        /// front; any other parent only when its Data is empty. Example: folder C under folder B
        /// under folder A, where A has no parent, gives "A\B\C".
        /// </summary>
        public static string BuildConnectionGroup(IDictionary<Guid, Entry> entriesDictionnary, Entry entry,
            string originalGroup)
        {
            if ((int)entry.Metadata.VaultVersion <= 1)
            {
                return originalGroup;
            }

            // Shortcut entries keep the group they were stored with.
            if (entry.Metadata.ConnectionType == (int)ConnectionType.Shortcut)
            {
                return originalGroup;
            }

            var newGroup = entry.Metadata.Type == EntryType.Folder || entry.Metadata.Type == EntryType.Root
                ? entry.Metadata.Name
                : string.Empty;
            // The entry's own segment is kept as the fallback when the chain is too deep.
            var result = newGroup;

            var parentId = entry.Metadata.ParentId;
            var iteration = 0;
            // The post-increment allows at most MAX_NESTED_FOLDERS + 1 parent lookups. When the
            // chain ends normally, iteration equals the number of parents walked.
            while (parentId.HasValue && iteration++ <= MAX_NESTED_FOLDERS)
            {
                var parentEntry = entriesDictionnary.TryGetValue(parentId.Value, out var tempParentEntry) ? tempParentEntry : null;
                if (parentEntry is null)
                {
                    // A parent missing from the dictionary ends the walk with the path built so
                    // far; the depth check below is not applied.
                    return newGroup.Replace(";", "");
                }

                parentId = parentEntry.Metadata.ParentId;

                if (parentEntry.Metadata.Type != EntryType.Folder)
                {
                    // A non-folder parent with Data is left out of the path;
                    // BuildConnectionParentID returns its ID instead.
                    if (string.IsNullOrEmpty(parentEntry.Data))
                        newGroup = string.IsNullOrEmpty(newGroup) ? parentEntry.Metadata.Name : $"{parentEntry.Metadata.Name}\\{newGroup}";
                }
                else
                {
                    newGroup = string.IsNullOrEmpty(newGroup) ? parentEntry.Metadata.Name : $"{parentEntry.Metadata.Name}\\{newGroup}";
                }
            }
            // Semicolons separate groups in Group, so they are removed from the built path.
            if(newGroup.Contains(';'))
                newGroup = newGroup.Replace(";", "");
            
            // A chain of MAX_NESTED_FOLDERS or more parents yields only the entry's own segment.
            return iteration < MAX_NESTED_FOLDERS ? newGroup : result;
        }
        /// <summary>
        /// Returns the parent's ID only when the parent exists, has non-empty Data and is not a
        /// Folder; in every other case it returns an empty string. These are the parents that
        /// BuildConnectionGroup leaves out of the path.
        /// </summary>
        public static string BuildConnectionParentID(Entry entry, IDictionary<Guid, Entry> entriesDictionnary)
        {
            var parentId = entry.Metadata.ParentId;
            if (!parentId.HasValue)
            {
                return string.Empty;
            }

            var parentEntry = entriesDictionnary.TryGetValue(parentId.Value, out var tempParentEntry) ? tempParentEntry : null;
            if (parentEntry is null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(parentEntry.Data))
            {
                return string.Empty;
            }

            if (parentEntry.Metadata.Type != EntryType.Folder)
            {
                return parentEntry.Id.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Base64-encodes both keys, stores them as a version 1 record under data source,
        /// repository and connection, and returns the same object it cached.
        /// </summary>
        private static EntryPassword CacheConnectionPasswordKey(byte[] passwordKey, byte[] sensitiveKey,
            Guid dataSourceID, Guid repositoryIDAsGuid, Guid connectionID)
        {
            var sensitiveKeyData = new EntryPassword
            {
                SensitiveKey = Cryptography.Utils.EncodeToBase64String(sensitiveKey),
                PasswordKey = Cryptography.Utils.EncodeToBase64String(passwordKey),
                Version = 1
            };

            passwordKeys.Set(dataSourceID, repositoryIDAsGuid, connectionID, sensitiveKeyData);

            return sensitiveKeyData;
        }

        /// <summary>
        /// Same as the password variant, but holds only the sensitive key.
        /// </summary>
        private static EntrySensitive CacheConnectionSensitiveKey(byte[] sensitiveKey, Guid dataSourceID,
            Guid repositoryIDAsGuid, Guid connectionID)
        {
            var sensitiveKeyData = new EntrySensitive
            {
                SensitiveKey = Cryptography.Utils.EncodeToBase64String(sensitiveKey),
                Version = 1
            };

            sensitiveKeys.Set(dataSourceID, repositoryIDAsGuid, connectionID, sensitiveKeyData);

            return sensitiveKeyData;
        }

        /// <summary>
        /// Serializes the log entity to compact JSON, encrypts it with the data source's hub key,
        /// and sends it as Base64 in Data. A null connection or repository ID becomes Guid.Empty.
        /// </summary>
        private static OpenedEntry ConvertConnectionLogEntityToOpenedEntry(Guid dataSourceID,
            ConnectionLogEntity connectionLogEntity)
        {
            var key = GetHubKey(dataSourceID);
            var serializedConnectionLog = JsonManager.SaveObjectToString(connectionLogEntity, Formatting.None);
            var data = serializedConnectionLog.EncryptWithKey(key).EncodeToBase64String();

            var openedEntry = new OpenedEntry
            {
                Id = connectionLogEntity.ID,
                EntryId = connectionLogEntity.ConnectionID ?? Guid.Empty,
                VaultId = connectionLogEntity.RepositoryID ?? Guid.Empty,
                Data = data,
                Name = connectionLogEntity.ConnectionName,
            };

            return openedEntry;
        }

        /// <summary>
        /// The JSON is turned explicitly into UTF-8 bytes before encryption with the hub key, then
        /// Base64-encoded. The entry is bound to the override's connection and the given vault.
        /// </summary>
        private static EntryOverride ConvertConnectionOverrideToEntryOverride(Guid dataSourceID, Guid repositoryId,
            BaseConnectionOverride connectionOverride)
        {
            var key = GetHubKey(dataSourceID);
            var serializedConnectionOverride = JsonManager.SaveObjectToString(connectionOverride, Formatting.None);
            var data = Cryptography.Utils.StringToUtf8ByteArray(serializedConnectionOverride).EncryptWithKey(key).EncodeToBase64String();
            return new EntryOverride
            {
                Data = data,
                EntryId = connectionOverride.ConnectionID,
                VaultId = repositoryId
            };
        }
    }
}
