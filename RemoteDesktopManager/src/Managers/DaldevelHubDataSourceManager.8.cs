/*
 * Helpers for the hub data source manager that convert between local connections and hub entries,
 * build permissions and shortcuts, and read or write handbook pages. The password and sensitive
 * key lookups check caches keyed by data source, vault and entry. They reuse a cached key only
 * while its version matches the cached connection's hub version; otherwise they fetch the key from
 * the hub client, validate it and store it again. Connection lookups go through the data source's
 * engine and fall back to the shared connections cache when the engine yields nothing. Handbook
 * content is decrypted with the data source's hub key and then parsed from JSON.
 */
using System;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Utils;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class DaldevelHubDataSourceManager
    {
        private static PasswordComplexityUsage ConvertPasswordComplexityValidationToPasswordComplexityUsage(Connection connection)
        {
            // The mapping reads only the connection's override. Any value not listed above,
            // including the default, maps to UseDataSourceDefault.
            return connection.Security.PasswordComplexityValidationOverride switch
            {
                // None
                PasswordComplexityValidation.None => PasswordComplexityUsage.PasswordNotUsed,

                // Any
                PasswordComplexityValidation.Any => PasswordComplexityUsage.WarningPasswordUnsecure,

                // HighlyRecommendedComplexPassword
                PasswordComplexityValidation.HighlyRecommendedComplexPassword => PasswordComplexityUsage.RecommendedComplexPassword,

                // NeverLogInUnsecurePassword
                PasswordComplexityValidation.NeverLogInUnsecurePassword => PasswordComplexityUsage.RequiredComplexPassword,

                // Default
                _ => PasswordComplexityUsage.UseDataSourceDefault
            };
        }

        private static SELROVIAConnection ConvertRecentEntryToSELROVIAConnection(Guid dataSourceID, RecentEntry recentEntry)
        {
            // The result wraps the converted entry and adds the recent entry's date, converted
            // from its stored form to local time.
            return new SELROVIAConnection(ConvertEntryToSELROVIAConnection(dataSourceID, recentEntry.VaultId, recentEntry.Entry))
            {
                Date = recentEntry.Date.ToLocalTime()
            };
        }

        /// <summary>
        /// One operation of the given type is built per ID, in input order. Each operation carries
        /// its entry when the dictionary has it, and null when it does not or when no dictionary is
        /// passed.
        /// </summary>
        private static EntryBatch ConvertToEntryBatch(Guid[] entriesIds, EntryBatchOperationType type, Dictionary<Guid, Entry>? entries = null)
        {
            var entryBatchOperation = new List<EntryBatchOperation>();

            Entry? entry = null;
            foreach (Guid entryId in entriesIds)
            {
                // When the dictionary lacks the key, TryGetValue resets entry to null. A value
                // from the previous pass therefore never leaks into the next operation. With no
                // dictionary, entry stays null throughout.
                entries?.TryGetValue(entryId, out entry);

                entryBatchOperation.Add(new EntryBatchOperation() { EntryId = entryId, Entry = entry, Type = type });
            }

            return new EntryBatch() { Operations = entryBatchOperation };
        }

        /// <summary>
        /// A granted right always becomes RoleAllows. A refused right takes the override the caller
        /// passes, so each caller chooses how a denial is recorded. The role list holds only the
        /// given user's ID as a string.
        /// </summary>
        private static ConnectionPermission CreateAPermission(SecurityRoleRight right, bool can, Guid userID, SecurityRoleOverride expectedDenied)
        {
            var permission = new ConnectionPermission();
            permission.Override = can ? SecurityRoleOverride.RoleAllows : expectedDenied;
            permission.Right = right;

            permission.Roles = [userID.ToString()];

            return permission;
        }

        private static ConnectionPermission CreateAPermissionBasedOnParent(SecurityRoleRight right, bool can, Guid userID, bool isLeaf)
        {
            var permission = new ConnectionPermission();

            // Three outcomes: granted on a leaf gives Strict, granted on a non-leaf gives
            // RoleAllows, and refused gives Custom whatever isLeaf is.
            permission.Override = can ? (isLeaf ? SecurityRoleOverride.Strict : SecurityRoleOverride.RoleAllows) : SecurityRoleOverride.Custom;
            permission.Right = right;

            permission.Roles = [userID.ToString()];

            return permission;
        }

        /// <summary>
        /// The shortcut receives a fresh ID and points at the source connection through
        /// TargetEntryId. It keeps the source's name. Its parent is resolved from the given path,
        /// and a group-type source is treated as a folder when that parent is resolved.
        /// </summary>
        private static Entry CreateShortcut(List<Connection> connections, Connection connection, string path)
        {
            Entry entry = new();
            entry.Id = Guid.NewGuid();

            entry.Metadata = new EntryMetadata();
            entry.Metadata.Name = connection.Name;
            entry.Metadata.Type = EntryType.Shortcut;
            entry.Metadata.ParentId = FindParentConnectionId([.. connections], path, connection.ConnectionType == ConnectionType.Group);
            entry.Metadata.TargetEntryId = connection.ID;
            entry.Metadata.VaultVersion = VaultVersion.V2;


            // A shortcut carries no payload of its own; its content comes from the target entry.
            entry.Data = null;

            return entry;
        }

        private static Connection? FindConnectionFromId(Guid connectionID)
        {
            // The shared connection list is searched first, so the private list is consulted only
            // when no shared connection has this ID. The result is null when neither list has it.
            return ConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID)) ??
                PrivateConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID));
        }

        public static Guid? FindParentConnectionId(Connection[] connections, Connection child)
        {
            // Only the child's first group is used as its path, so the child must have at least
            // one group.
            return FindParentConnectionId(connections, child.Groups.First(), child.ConnectionType == ConnectionType.Group);
        }

        private static Guid? FindParentConnectionId(Connection[] connections, string group, bool isFolder)
        {
            //Ignore root
            if (string.IsNullOrEmpty(group))
            {
                // An empty path means the item sits at the root, which has no parent connection.
                return null;
            }

            string parentGroup = group;
            // A folder's own path names the folder itself, so its parent is one level up. A
            // non-folder's path already names the folder that contains it. For example, an entry
            // in group "A\B" looks for the group connection whose first group is "A\B".
            if (isFolder)
            {
                parentGroup = GroupConnectionTypeManager.GetParentGroup(group);
            }

            // Only group-type connections are matched. The first match wins, and the result is
            // null when no folder connection has that path.
            return connections.FirstOrDefault(c => c.Groups.First().Equals(parentGroup) && c.ConnectionType == ConnectionType.Group)?.ID;
        }

        private static ConnectionEngine? GetConnectionEngine(Guid dataSourceID, Guid repositoryID)
        {
            // Lookup by data source ID is tried first. When it fails, the repository ID itself is
            // tried as a data source ID, and that data source's user vault data source is used
            // instead.
            var dataSource = DataSourceManager.DataSources.FirstOrDefault(ds => ds.DataSourceID == dataSourceID);

            //This can be a connection from the user or private vault
            if (dataSource is null)
            {
                dataSource = DataSourceManager.DataSources.FirstOrDefault(ds => ds.DataSourceID == repositoryID);

                if (dataSource is null)
                {
                    return null;
                }

                dataSource = dataSource.UserVaultDataSource;
            }

            // The engine is returned only when the resolved data source still points at the
            // requested vault. A mismatch is logged and treated as "no engine", so callers fall
            // back to their own handling.
            if (repositoryID != dataSource.RepositoryID.ToGuid())
            {
                LogManager.LogDebug($"HB -> Desynchronized repository ID from connections. {repositoryID} vs {dataSource.RepositoryID}");
                return null;
            }

            return dataSource.Engine;
        }

        private static List<BaseConnectionOverride> GetConnectionOverrides(Guid dataSourceID)
        {
            // A data source with nothing cached gets null, not an empty list, so callers must
            // check for null.
            if (!userConnectionOverrideCache.Contains(dataSourceID))
            {
                return null;
            }

            return userConnectionOverrideCache.Get(dataSourceID);
        }

        private static EntryPassword GetConnectionPasswordInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
        {
            // Both caches must hold data for the fast path. If the connection has since been
            // removed from the cached vault, or its hub version changed, the key is fetched again.
            if (passwordKeys.Contains(dataSourceId, repositoryID, connectionID) && connectionsCache.Contains(dataSourceId, repositoryID))
            {
                var password = passwordKeys.Get(dataSourceId, repositoryID, connectionID);

                if (connectionsCache.Get(dataSourceId, repositoryID).TryGetValue(connectionID, out var connection) && password.Version == connection.Hub.Version)
                {
                    return password;
                }

            }

            try
            {
                var client = GetClient(dataSourceId);
                var entryPassword = client.GetEntryPasswordKey(repositoryID, connectionID);

                // The fetched key is validated before it is cached, so only keys that pass this
                // check are reused later.
                EnsureValidForDecryption(entryPassword, connectionID);

                passwordKeys.Set(dataSourceId, repositoryID, connectionID, entryPassword);

                return entryPassword;
            }
            catch (ApiException e) when (e.IsNotFound())
            {
                LogManager.LogError($"Password key not found for entry {connectionID} in vault {repositoryID}.");
                // A missing key is logged and returned as a null key with version 0. The result is
                // not cached, so the next call asks the hub again. Other API errors propagate to
                // the caller.
                return new EntryPassword()
                {
                    PasswordKey = null,
                    Version = 0
                };
            }
        }

        private static EntrySensitive GetConnectionSensitiveInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
        {
            if (sensitiveKeys.Contains(dataSourceId, repositoryID, connectionID) && connectionsCache.Contains(dataSourceId, repositoryID))
            {
                var sensitive = sensitiveKeys.Get(dataSourceId, repositoryID, connectionID);

                if (connectionsCache.Get(dataSourceId, repositoryID).TryGetValue(connectionID, out var connection) && sensitive.Version == connection.Hub.Version)
                {
                    return sensitive;
                }
            }

            try
            {
                var client = GetClient(dataSourceId);
                // Same flow as the password lookup, but the sensitive key is requested under the
                // documentation-entries permission type.
                var entrySensitive = client.GetSensitiveKeyPermission(repositoryID, connectionID, EntryPermissionType.DocumentationEntries);

                EnsureValidForDecryption(entrySensitive, connectionID);

                sensitiveKeys.Set(dataSourceId, repositoryID, connectionID, entrySensitive);

                return entrySensitive;
            }
            catch (ApiException e) when (e.IsNotFound())
            {
                LogManager.LogError($"Sensitive key not found for entry {connectionID} in vault {repositoryID}.");
                // As with passwords, a not-found result is returned uncached with a null key and
                // version 0.
                return new EntrySensitive()
                {
                    SensitiveKey = null,
                    Version = 0
                };
            }
        }

        private static List<Connection> GetCurrentConnections(Guid dataSourceID, Guid repositoryID)
        {
            var connections = GetConnectionEngine(dataSourceID, repositoryID)?.ConnectionsAll;

            // Null and empty engine results are treated alike, so an engine that exists but holds
            // no connections also triggers the cache fallback.
            if (!connections.IsNullOrEmpty())
            {
                return connections.ToList();
            }

            //We could not find the connections so we return from the cache
            return !connectionsCache.Contains(dataSourceID, repositoryID) ? [] : connectionsCache.Get(dataSourceID, repositoryID).Values.ToList();

        }

        private static ICollection<Entry> GetVaultEntries(HubClient hubClient, AuthenticatedUser user, Guid repositoryID, Guid? dataSourceVersion = null, long? vaultVersion = null)
        {
            // Users allowed offline access read through the offline endpoint. Others use the
            // regular entries call with the same vault and version filters passed by name.
            if (user.CanAccessOffline)
            {
                return hubClient.GetOfflineVaultEntries(repositoryID, vaultVersion, dataSourceVersion);
            }

            return hubClient.GetEntries(repositoryID, minVaultVersion: vaultVersion, dataSourceId: dataSourceVersion);
        }

        private static bool IsPasswordEncrypted(string password)
        {
            // Null or empty text counts as not encrypted.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            try
            {
                // The text is parsed as a serialized sensitive property. Any parse failure is
                // logged at debug level and reported as not encrypted, so plain-text passwords
                // land here.
                var pwd = JsonManager.LoadObjectFromString<SensitiveProperty>(password);
                return pwd.IsEncrypted();
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return false;
            }
        }

        private static void SanitizeConnectionForHub(Connection connection)
        {
            // Every connection has its security overrides, permissions and temporary-access
            // settings reset to fixed values before any type-specific handling.
            connection.Security.RoleOverride = SecurityRoleOverride.Default;
            connection.Security.Permissions = [];
            connection.Security.TemporaryAccessAuthorizerIDs = [];
            connection.Security.AllowOffline = AllowOffline.Forbidden;
            connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.RoleAdmin;
            connection.Security.TemporaryAccessMode = TemporaryAccessMode.Forbidden;
            connection.Security.ViewOverride = SecurityRoleOverride.Default;

            // Only credentials, data entries and the three command-style types get extra handling.
            // Every other type receives only the common reset above.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Credential:
                    SanitizeCredentialForHub(connection);
                    break;
                case ConnectionType.DataEntry:
                    SanitizeDataEntryForHub(connection);
                    break;
                case ConnectionType.External:
                case ConnectionType.Macro:
                case ConnectionType.MetaExecuteSsh:
                    SanitizeCommandLineForHub(connection);
                    break;
            }
        }

        private static void SanitizeCredentialForHub(Connection connection)
        {

            // Every custom property of every password list item is marked protected. Null lists
            // are skipped.
            connection.Credentials.PasswordList?.ForEach(pl =>
            {
                pl.CustomProperties?.ForEach(c =>
                {
                    c.IsProtected = true;
                });
            });
        }

        private static void SanitizeDataEntryForHub(Connection connection)
        {
            // The sensitive parts of a data entry are forced hidden or protected. Null collections
            // are skipped.
            connection.DataEntry.SecureNoteIsProtected = true;
            connection.DataEntry.CreditCardHideSensitive = true;
            connection.DataEntry.SoftwareHidden = DefaultBoolean.True;
            connection.DataEntry.Alarms?.ForEach(a => { a.IsProtected = true; });
            connection.DataEntry.DoorCodes?.ForEach(d => { d.IsProtected = true; });
            connection.DataEntry.Others?.ForEach(o => { o.IsProtected = true; });
        }

        private static bool SaveConnectionAsEntry(Guid dataSourceID, Guid repositoryID, Connection toSave, Connection[] currentConnections)
        {
            Entry entry;

            try
            {
                // A cryptographic failure during conversion is shown to the user and returns false
                // before anything is sent to the hub.
                entry = ConvertConnectionToEntry(dataSourceID, repositoryID, toSave, false, currentConnections);
            }
            catch (DaldevelCryptoException e)
            {
                UIManager.ShowErrorDetailMessage($"Unable to save connection. ID: {toSave.ID}. Name: {toSave.Name}. Vault: {repositoryID} \nException: {e}`");
                return false;
            }

            var client = GetClient(dataSourceID);

            var putEntry = client.PutEntry(repositoryID, id: toSave.ID, entry);

            // The entry state is read again after the write. A broken mark is cleared unless the
            // connection's status equals the specific status value compared here.
            if (client.GetEntryState(repositoryID, toSave.ID).IsBroken && toSave.Status != "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}")
            {
                RemoveMarkAsBroken(dataSourceID, repositoryID, toSave.ID);
            }

            // The in-memory copy of an existing connection gets the saved name and group. The
            // engine's list is marked dirty so the change is picked up.
            var oldConnection = currentConnections.FirstOrDefault(c => c.ID.Equals(toSave.ID));
            if (oldConnection is not null)
            {
                oldConnection.Name = toSave.Name;
                oldConnection.Group = toSave.Group;
                GetConnectionEngine(dataSourceID, repositoryID)?.InternalConnectionList.MarkAsDirty();
            }

            // Returns true only when the written entry's audit created and modified dates are
            // equal.
            return putEntry.Audit.CreatedDate.Equals(putEntry.Audit.ModifiedDate);
        }

        private static void SetEntryShortcutsToConnections(Dictionary<Guid, HashSet<Entry>> entriesWithShortcuts, Dictionary<Guid, Connection> connections, Dictionary<Guid, Entry> entryDictionary,
            Dictionary<Guid, UserHistory> users, AuthenticatedUser user, bool isExport = false)
        {
            // For each target entry that has shortcuts and is present as a connection, one
            // read-only shortcut connection is added per shortcut entry. entryDictionary must then
            // hold every such target ID.
            foreach (Guid entryId in entriesWithShortcuts.Keys)
            {
                if (connections.TryGetValue(entryId, out var connection))
                {
                    var entry = entryDictionary[entryId];
                    foreach (var shortcutEntry in entriesWithShortcuts[entryId])
                    {
                        string group = BuildConnectionGroup(connections, shortcutEntry);

                        // No shortcut is added when the target connection already sits in the
                        // shortcut's group, which would make a duplicate in the same folder.
                        if (!connection.Groups.Contains(group))
                        {
                            Connection shortcut = ConnectionManager.CreateConnectionInstance(ConnectionType.Shortcut, promptToAddCredential: false);
                            shortcut.ID = shortcutEntry.Id;
                            shortcut.Name = connection.Name;
                            shortcut.Group = group;
                            shortcut.IsReadOnly = true;
                            shortcut.Shortcut.SourceID = shortcutEntry.Metadata.TargetEntryId.ToString();
                            // Audit data comes from the target's entry, not from the shortcut
                            // entry.
                            ApplyAuditToConnection(entry, shortcut, users);

                            // Exports skip permission handling. Otherwise the shortcut allows
                            // viewing only, plus deletion when the shortcut entry's aggregated
                            // permissions allow it, defaulting to false when those permissions are
                            // absent.
                            if (!isExport)
                            {
                                var permissions = new EntryPermission()
                                {
                                    ViewEntries = true,
                                    AddEntries = false,
                                    EditEntries = false,
                                    DeleteEntries = shortcutEntry.AggregatedUserPermissions?.DeleteEntries ?? false,
                                    ExecuteEntries = false,
                                    ViewPassword = false,
                                    ViewPasswordHistory = false,
                                    ViewEntryLogs = false,
                                    ViewEntryHistory = false,
                                    ManageAttachments = false,
                                    ManageDocumentation = false
                                };
                                ApplyPermissionsToConnection(shortcut, user, permissions);
                            }

                            // Dictionary.Add throws if a connection with this shortcut ID is
                            // already present.
                            connections.Add(shortcut.ID, shortcut);
                        }
                    }
                }
            }
        }

        private static void SetUserConnectionOverride(Guid dataSourceID, List<BaseConnectionOverride> overrides)
        {
            userConnectionOverrideCache.Set(dataSourceID, overrides);
        }

        public static void CreateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
        {
            // Creation uses the same update path, so a new page is written the same way as an
            // edited one.
            UpdateHandbookPage(dataSourceID, repositoryID, connectionID, handbook);
        }

        public static void DeleteHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            var client = GetClient(dataSourceID);
            client.DeleteHandbookPage(repositoryID, connectionID, handbookPageID);
        }

        public static void DeleteHandbookPageHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID, int version)
        {
            var client = GetClient(dataSourceID);
            client.DeleteHandbookPageHistory(repositoryID, connectionID, handbookPageID, version);
        }

        public static ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(Guid dataSourceId, Guid repositoryId, int maxSizeMb)
        {
            var connectionsHandbooks = GetAllConnectionsHandbooksFromVault(dataSourceId, repositoryId);

            // Pages are kept only when their data length is strictly below maxSizeMb × 1,048,576.
            // For example, 2 gives a limit of 2,097,152, and a page of exactly that length is
            // excluded.
            var validConnectionHandbooks = connectionsHandbooks
                .Where(handbook => handbook.Data.Length < maxSizeMb * 1024 * 1024)
                .ToArray();

            return validConnectionHandbooks;
        }

        public static ConnectionHandbookPage[] GetAllConnectionsHandbooksFromVault(Guid dataSourceId, Guid repositoryID)
        {
            // An empty vault ID returns an empty array without contacting the hub.
            if (repositoryID == Guid.Empty)
            {
                return [];
            }

            var client = GetClient(dataSourceId);

            var result = client.GetHandbookPagesFromVaultV3(repositoryID);

            // Pages whose connection is not among the vault connections (cached, or else current)
            // are dropped after decryption.
            var connections = connectionsCache.Contains(dataSourceId, repositoryID)
                ? connectionsCache.Get(dataSourceId, repositoryID).Keys.ToHashSet()
                : GetCurrentConnections(dataSourceId, repositoryID).Select(c => c.ID).ToHashSet();

            var handbooks = new List<ConnectionHandbookPage>();
            foreach (var page in result)
            {
                // Each page is decrypted with the data source's hub key and parsed before its
                // connection ID can be checked, so every page is decrypted, including those later
                // dropped.
                var handbook = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(Managed.DecryptWithKeyAsUtf8String(page.Data, GetHubKey(dataSourceId)));

                if (connections.Contains(handbook.ConnectionID.ToGuid()))
                {
                    handbooks.Add(handbook);
                }
            }

            return handbooks.ToArray();
        }

        public static ConnectionHandbookPage GetHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            var client = GetClient(dataSourceID);
            var page = client.GetHandbookPage(repositoryID, connectionID, handbookPageID);

            // A single page goes through the same decryption and parsing as the bulk read, with no
            // check against the vault's connections.
            return JsonManager.LoadObjectFromString<ConnectionHandbookPage>(Managed.DecryptWithKeyAsUtf8String(page.Data, GetHubKey(dataSourceID)));
        }

        public static ConnectionHandbookPageHistory[] GetHandbookPageHistories(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            var client = GetClient(dataSourceID);

            // The user list is fetched once per call and reused for every history item.
            var usersHistory = client.GetUsersHistory();

            return client.GetHandbookPageHistories(repositoryID, connectionID, handbookPageID)
                .Select(history =>
                {
                    // Version 1 is labelled "i" and every later version "u". Every item is marked
                    // revertable, and dates are converted to local time.
                    var pageHistory = new ConnectionHandbookPageHistory()
                    {
                        ConnectionID = connectionID.ToString(),
                        ConnectionHandbookPageID = handbookPageID.ToString(),
                        Version = history.Version,
                        HistoryType = history.Version == 1 ? "i" : "u",
                        IsRevertable = true,
                        Name = history.Name,
                        ModifiedDate = history.Audit.ModifiedDate.ToLocalTime()
                    };
                    // A modifier missing from the history list leaves the names null.
                    pageHistory.ModifiedUsername = pageHistory.ModifiedLoggedUsername = usersHistory.FirstOrDefault(u => u.Id.Equals(history.Audit.ModifiedBy))?.Email;
                    // The decrypted text is a whole serialized page. The next line parses it and
                    // keeps only the page's inner data, so Data ends up holding content rather
                    // than JSON.
                    pageHistory.Data = Managed.DecryptWithKeyAsUtf8String(history.Data, GetHubKey(dataSourceID));
                    pageHistory.Data = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(pageHistory.Data).Data;
                    return pageHistory;
                })
                .ToArray();
        }
    }
}
