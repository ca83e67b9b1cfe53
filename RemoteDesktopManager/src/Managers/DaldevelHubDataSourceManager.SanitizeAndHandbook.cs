/*
 * Prepares local connections for storage in the hub, reads back per-entry keys and entries, and
 * wraps the hub client's handbook page calls. Before a save, a connection has its local security
 * settings reset and its sensitive fields marked protected; it is then converted to an entry, put
 * through the client, and the manager's in-memory copy is updated. Password and sensitive keys
 * come from per-entry caches only while their version matches the cached connection's hub version;
 * otherwise they are fetched again and cached. Handbook pages travel as JSON encrypted with the
 * hub key: serialized then encrypted on write, decrypted then deserialized on read. Shortcut
 * entries become read-only shortcut connections added to the caller's connection dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class DaldevelHubDataSourceManager
{
    /// <summary>
    /// Builds a permission with the user's ID as its only role string. A true can gives Granted; a
    /// false one gives whatever override the caller passes as expectedDenied.
    /// </summary>
    private static ConnectionPermission CreateAPermission(SecurityRoleRight right, bool can, Guid userID, SecurityRoleOverride expectedDenied)
    {
        ConnectionPermission operation = new ConnectionPermission();
        operation.Override = can ? SecurityRoleOverride.Granted : expectedDenied;
        operation.Right = right;
        operation.Roles = new string[] { userID.ToString() };
        return operation;
    }

    /// <summary>
    /// Parent-relative form of CreateAPermission. A granted right becomes ParentGrantedLeaf for
    /// leaf items and Granted otherwise. A denied right always becomes ParentRestricted.
    /// </summary>
    private static ConnectionPermission CreateAPermissionBasedOnParent(SecurityRoleRight right, bool can, Guid userID, bool isLeaf)
    {
        ConnectionPermission operation = new ConnectionPermission();
        operation.Override = can ? (isLeaf ? SecurityRoleOverride.ParentGrantedLeaf : SecurityRoleOverride.Granted) : SecurityRoleOverride.ParentRestricted;
        operation.Right = right;
        operation.Roles = new string[] { userID.ToString() };
        return operation;
    }

    /// <summary>
    /// Creates a shortcut entry with a fresh ID that points at the connection through TargetEntryId
    /// and carries no data. Its parent folder is resolved from path among the given connections,
    /// with the connection's folder flag deciding the lookup.
    /// </summary>
    private static Entry CreateShortcut(List<Connection> connections, Connection connection, string path)
    {
        Entry entry = new Entry();
        entry.Id = Guid.NewGuid();
        entry.Metadata = new EntryMetadata();
        entry.Metadata.Name = connection.Name;
        entry.Metadata.Type = EntryType.Shortcut;
        entry.Metadata.ParentId = FindParentConnectionId(connections.ToArray(), path, connection.ConnectionType == ConnectionType.Folder);
        entry.Metadata.TargetEntryId = connection.ID;
        entry.Metadata.VaultVersion = VaultVersion.VaultV2;
        entry.Data = null;

        return entry;
    }

    /// <summary>
    /// Searches the shared connection list first and the private list second, returning null when
    /// neither holds the ID.
    /// </summary>
    private static Connection FindConnectionFromId(Guid connectionID)
    {
        var con = ConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID));
        return con ?? PrivateConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID));
    }

    /// <summary>
    /// Uses the child's first group, so a child with an empty Groups list makes First throw.
    /// </summary>
    public static Guid? FindParentConnectionId(Connection[] connections, Connection child)
        => FindParentConnectionId(connections, child.Groups.First(), child.ConnectionType == ConnectionType.Folder);

    /// <summary>
    /// A null or empty group means a top-level item and yields null. A non-folder looks for a
    /// folder whose first group equals its own group. A folder first has its group replaced by
    /// GetParentGroup, so the search targets the enclosing folder.
    /// </summary>
    private static Guid? FindParentConnectionId(Connection[] connections, string group, bool isFolder)
    {
        if (string.IsNullOrEmpty(group))
        {
            return null;
        }

        string parentGroup = group;
        if (isFolder)
        {
            parentGroup = GroupConnectionTypeManager.GetParentGroup(group);
        }

        // The first matching folder wins; when none matches the result is null.
        return connections.FirstOrDefault(c => c.Groups.First().Equals(parentGroup) && c.ConnectionType == ConnectionType.Folder)?.ID;
    }

    /// <summary>
    /// Returns null when no data source matches either way.
    /// </summary>
    private static ConnectionEngine GetConnectionEngine(Guid dataSourceID, Guid repositoryID)
    {
        // Looks first for a data source with this ID, then for a signed-in data source whose user
        // vault has this ID, so user-vault calls resolve to that nested source.
        var dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.ID.Equals(dataSourceID))
                         ?? DataSourceManager.DataSources.FirstOrDefault(d => d.IsLogged && dataSourceID.Equals(d.UserVaultDataSource?.ID))?.UserVaultDataSource;

        if (dataSource is null)
        {
            return null;
        }

        // A repository ID that differs from the data source's makes the method return null, so
        // GetCurrentConnections falls back to the cached connections instead of using the engine's
        // list.
        if (repositoryID != Utils.ExtensionUtils.ToGuid(dataSource.RepositoryID))
        {
            //There is a De-synchronized connections/dataSource 
            LogManager.LogDebug($"HB -> Desynchronized repository ID from connections. {repositoryID} vs {dataSource.RepositoryID}");
            return null;
        }

        return dataSource.Engine;
    }

    /// <summary>
    /// Returns null, not an empty list, when nothing has been cached for the data source.
    /// </summary>
    private static List<BaseConnectionOverride> GetConnectionOverrides(Guid dataSourceID)
    {
        return userConnectionOverrideCache.Contains(dataSourceID)
            ? userConnectionOverrideCache.Get(dataSourceID)
            : null;
    }

    /// <summary>
    /// A cached key is used only when both the key cache and the connections cache hold entries and
    /// the key's Version equals the cached connection's Hub.Version. For example, a cached key at
    /// version 3 with the connection at version 4 forces a new fetch from the server.
    /// </summary>
    private static EntryPassword GetConnectionPasswordInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
    {
        if (passwordKeys.Contains(dataSourceId, repositoryID, connectionID) && connectionsCache.Contains(dataSourceId, repositoryID))
        {
            var cachedPass = passwordKeys.Get(dataSourceId, repositoryID, connectionID);
            if (connectionsCache.Get(dataSourceId, repositoryID).TryGetValue(connectionID, out var cachedConnection) &&
                cachedPass.Version == cachedConnection.Hub.Version)
            {
                return cachedPass;
            }
        }

        try
        {
            // The fetched key passes EnsureValidForDecryption before it is cached, so only keys
            // that pass that check are stored.
            var pass = GetClient(dataSourceId).GetEntryPasswordKey(repositoryID, connectionID);
            EnsureValidForDecryption(pass, connectionID);
            passwordKeys.Set(dataSourceId, repositoryID, connectionID, pass);
            return pass;
        }
        catch (ApiException ex) when (ex.IsNotFound())
        {
            // A not-found response yields a placeholder with a null key and version 0. It is not
            // cached, so the next call asks the server again.
            LogManager.LogError($"Password key not found for entry {connectionID} in vault {repositoryID}.");
            return new EntryPassword { PasswordKey = null, Version = 0 };
        }
    }

    /// <summary>
    /// Same cache-then-fetch rule as GetConnectionPasswordInformation, applied to the sensitive key
    /// requested with the SensitiveKeyRead permission type.
    /// </summary>
    private static EntrySensitive GetConnectionSensitiveInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
    {
        if (sensitiveKeys.Contains(dataSourceId, repositoryID, connectionID) && connectionsCache.Contains(dataSourceId, repositoryID))
        {
            var cachedKey = sensitiveKeys.Get(dataSourceId, repositoryID, connectionID);
            if (connectionsCache.Get(dataSourceId, repositoryID).TryGetValue(connectionID, out var cachedConnection) &&
                cachedKey.Version == cachedConnection.Hub.Version)
            {
                return cachedKey;
            }
        }

        try
        {
            var key = GetClient(dataSourceId).GetSensitiveKeyPermission(repositoryID, connectionID, EntryPermissionType.SensitiveKeyRead);
            EnsureValidForDecryption(key, connectionID);
            sensitiveKeys.Set(dataSourceId, repositoryID, connectionID, key);
            return key;
        }
        catch (ApiException ex) when (ex.IsNotFound())
        {
            LogManager.LogError($"Sensitive key not found for entry {connectionID} in vault {repositoryID}.");
            return new EntrySensitive { SensitiveKey = null, Version = 0 };
        }
    }

    /// <summary>
    /// Prefers the engine's live list. When the engine is missing or its list is null or empty, it
    /// falls back to the cached connections, and then to an empty list. Each call returns a new
    /// list.
    /// </summary>
    private static List<Connection> GetCurrentConnections(Guid dataSourceID, Guid repositoryID)
    {
        var connections = GetConnectionEngine(dataSourceID, repositoryID)?.ConnectionsAll;

        if (!ArrayUtils.IsNullOrEmpty(connections))
        {
            return connections.ToList();
        }

        if (! connectionsCache.Contains(dataSourceID, repositoryID))
        {
            return new List<Connection>();
        }
        return connectionsCache.Get(dataSourceID, repositoryID).Values.ToList();
    }

    /// <summary>
    /// Users allowed offline access are served from the offline entries call, others from the
    /// standard one. Both receive the same vault and data source versions.
    /// </summary>
    private static ICollection<Entry> GetVaultEntries(HubClient hubClient, AuthenticatedUser user, Guid repositoryID, Guid? dataSourceVersion = null, long? vaultVersion = null)
    {
        return user.CanAccessOffline
            ? hubClient.GetOfflineVaultEntries(repositoryID, vaultVersion, dataSourceVersion)
            : hubClient.GetEntries(repositoryID, null, vaultVersion, dataSourceVersion);
    }

    /// <summary>
    /// Returns true only when the text parses as a SensitiveProperty and that property reports
    /// itself encrypted. Empty text and text that fails to parse both count as not encrypted.
    /// </summary>
    private static bool IsPasswordEncrypted(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            return false;
        }
        
        try
        {
            return JsonManager.LoadObjectFromString<SensitiveProperty>(password).IsEncrypted();
        }
        catch (Exception ex)
        {
            //  If we cannot load the password to check if it is already encrypted and reencrypt it for good measure, then do it raw.
            LogManager.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Changes the connection in place. It first resets every security setting that the hub handles
    /// through its own entry permissions to a neutral value. It then runs the step for the
    /// connection's type.
    /// </summary>
    private static void SanitizeConnectionForHub(Connection connection)
    {
        // RoleOverride is related to permission and therefore cannot be sent
        connection.Security.RoleOverride = SecurityRoleOverride.Inherit;

        // RDM Permission are not stored on the HubConnection. User instead Hub Entry Permission
        connection.Security.Permissions = [];

        // Emergency Role shall not be sent
        connection.Security.TemporaryAccessAuthorizerIDs = [];
        connection.Security.AllowOffline = AllowOffline.False;
        connection.Security.TemporaryAccessAuthorizer = TemporaryAccessAuthorizer.None;
        connection.Security.TemporaryAccessMode = TemporaryAccessMode.None;
        connection.Security.ViewOverride = SecurityRoleOverride.Inherit;

        // Types not listed here get only the common security reset above.
        switch (connection.ConnectionType)
        {
            case ConnectionType.Credential:
                SanitizeCredentialForHub(connection);
                break;

            case ConnectionType.CommandLine:
            case ConnectionType.OpenConnectionCommand:
            case ConnectionType.WebBrowser:
                SanitizeCommandLineForHub(connection);
                break;

            case ConnectionType.DataEntry:
                SanitizeDataEntryForHub(connection);
                break;
        }
    }

    /// <summary>
    /// Marks every custom property of every password list item as protected. A null list returns at
    /// once, and items with null CustomProperties are skipped.
    /// </summary>
    private static void SanitizeCredentialForHub(Connection connection)
    {
        var oldPasswordList = connection.Credentials.PasswordList;

        if (oldPasswordList == null)
        {
            return;
        }

        oldPasswordList.ForEach(pl => (pl.CustomProperties ?? []).ForEach(c => c.IsProtected = true));
    }

    private static void SanitizeDataEntryForHub(Connection connection)
    {
        // Forces the hide flags for the secure note, the credit card and the software section. It
        // then protects each alarm, door code and other item. Null lists are treated as empty.
        connection.DataEntry.SecureNoteIsProtected = true;
        connection.DataEntry.CreditCardHideSensitive = true;
        connection.DataEntry.SoftwareHidden = DefaultBoolean.True;
        (connection.DataEntry.Alarms ?? []).ForEach(a => a.IsProtected = true);
        (connection.DataEntry.DoorCodes ?? []).ForEach(d => d.IsProtected = true);
        (connection.DataEntry.Others ?? []).ForEach(o => o.IsProtected = true);
    }

    /// <summary>
    /// Converts and saves the connection. It returns true only when the hub reports equal created
    /// and modified dates, which marks a first save. A crypto failure during conversion shows an
    /// error and also returns false, the same result as an update.
    /// </summary>
    private static bool SaveConnectionAsEntry(Guid dataSourceID, Guid repositoryID, Connection toSave, Connection[] currentConnections)
    {
        Entry entry;
        try
        {
            entry = ConvertConnectionToEntry(dataSourceID, repositoryID, toSave, false, currentConnections);
        }
        catch (DaldevelCryptoException e)
        {
            UIManager.ShowErrorDetailMessage(
                $"Unable to save connection. ID: {toSave.ID}. Name: {toSave.Name}. Vault: {repositoryID} \nException: {e}`");
            return false;
        }

        var client = GetClient(dataSourceID);
        var newEntry = client.PutEntry(repositoryID, toSave.ID, entry);
        var entryState = client.GetEntryState(repositoryID, toSave.ID);
        // Clears the hub's broken mark after the save unless the connection's status equals the
        // status value compared here.
        if (entryState.IsBroken && toSave.Status != "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}")
        {
            RemoveMarkAsBroken(dataSourceID, repositoryID, toSave.ID);
        }

        // Keeps the manager's in-memory copy in step with the saved connection by copying its name
        // and group and marking the engine's list dirty.
        var managerConnection = currentConnections.FirstOrDefault(c => c.ID.Equals(toSave.ID));

        if (managerConnection is not null)
        {
            managerConnection.Name = toSave.Name;
            managerConnection.Group = toSave.Group;
            GetConnectionEngine(dataSourceID, repositoryID)?.InternalConnectionList.MarkAsDirty();
        }

        return newEntry.Audit.CreatedDate.Equals(newEntry.Audit.ModifiedDate);
    }

    /// <summary>
    /// For each target entry found in connections, adds one shortcut connection per shortcut whose
    /// computed group differs from the target's group. Shortcuts in the target's own group, and
    /// targets missing from connections, are skipped. Every target ID must be in entryDictionary,
    /// or the indexer throws.
    /// </summary>
    private static void SetEntryShortcutsToConnections(Dictionary<Guid, HashSet<Entry>> entriesWithShortcuts, Dictionary<Guid, Connection> connections, Dictionary<Guid, Entry> entryDictionary,
        Dictionary<Guid, UserHistory> users, AuthenticatedUser user, bool isExport = false)
    {
        foreach (var entryID in entriesWithShortcuts.Keys)
        {
            if (connections.TryGetValue(entryID, out var targetConnection))
            {
                var targetEntry = entryDictionary[entryID];

                foreach (var shortcutEntry in entriesWithShortcuts[entryID])
                {
                    // Each shortcut takes the target's name and audit data but gets its own ID and
                    // the group built from its own parent chain.
                    var connectionGroup = BuildConnectionGroup(connections, shortcutEntry);
                    if (!connectionGroup.Equals(targetConnection.Group))
                    {
                        var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Shortcut, false, true);
                        connection.ID = shortcutEntry.Id;
                        connection.Name = targetConnection.Name;
                        connection.Group = connectionGroup;
                        connection.IsReadOnly = true;
                        connection.Shortcut.SourceID = shortcutEntry.Metadata.TargetEntryId.ToString();
                        
                        ApplyAuditToConnection(targetEntry, connection, users);

                        if (! isExport)
                        {
                            // Shortcuts are view-only. Delete follows the user's aggregated
                            // permission on the shortcut entry and is false when that is absent.
                            // During export no permissions are applied.
                            var shortcutPermission = new EntryPermission()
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
                                                         ManageDocumentation = false,
                                                     };
                            
                            ApplyPermissionsToConnection(connection, user, shortcutPermission);
                        }

                        // Add throws if a connection with the shortcut's ID is already in the
                        // dictionary.
                        connections.Add(connection.ID, connection);
                    }
                }
            }
        }
    }

    private static void SetUserConnectionOverride(Guid dataSourceID, List<BaseConnectionOverride> overrides)
    {
        userConnectionOverrideCache.Set(dataSourceID, overrides);
    }

    /// <summary>
    /// Creation delegates to UpdateHandbookPage, whose put by page ID covers new pages as well.
    /// </summary>
    public static void CreateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
    {
        UpdateHandbookPage(dataSourceID, repositoryID, connectionID, handbook);
    }

    public static void DeleteHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
    {
        GetClient(dataSourceID).DeleteHandbookPage(repositoryID, connectionID, handbookPageID);
    }
    
    public static void DeleteHandbookPageHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID, int version)
    {
        GetClient(dataSourceID).DeleteHandbookPageHistory(repositoryID, connectionID, handbookPageID, version);
    }

    /// <summary>
    /// Converts megabytes to bytes and keeps pages whose Data length is strictly below that size.
    /// For example, maxSizeMb 5 gives a limit of 5 × 1024 × 1024 = 5,242,880.
    /// </summary>
    public static ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(Guid dataSourceId, Guid repositoryId, int maxSizeMb)
    {
        return GetAllConnectionsHandbooksFromVault(dataSourceId, repositoryId).Where(handbook => handbook.Data.Length < maxSizeMb * 1024 * 1024).ToArray();
    }

    public static ConnectionHandbookPage[] GetAllConnectionsHandbooksFromVault(Guid dataSourceId, Guid repositoryID)
    {
        // An empty repository ID returns an empty array without calling the server.
        if (repositoryID == Guid.Empty)
            return [];

        var client = GetClient(dataSourceId);
        // Servers supporting version 2024.3 or later use the newer vault call; older servers use
        // the obsolete one.
        var vaultHandbooks = IsSupportedByServerSince(dataSourceId, new Version(2024, 3))
            ? client.GetHandbookPagesFromVault(repositoryID)
            : client.GetHandbookPagesFromVaultObsolete(repositoryID);
        // Known connection IDs come from the cache keys when the vault is cached, and otherwise
        // from the current connections.
        var connections = connectionsCache.Contains(dataSourceId, repositoryID)
            ? connectionsCache.Get(dataSourceId, repositoryID).Keys.ToHashSet()
            : GetCurrentConnections(dataSourceId, repositoryID).Select(c => c.ID).ToHashSet();

        var decryptedHandbooks = new List<ConnectionHandbookPage>();

        foreach (var handbook in vaultHandbooks)
        {
            // Each page is decrypted with the hub key and deserialized before its connection is
            // checked.
            var decryptedData = handbook.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceId));
            var serializedHandbook = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(decryptedData);
            // Pages whose connection is not in the vault (cached, or else current) are dropped, so
            // only pages of known entries are returned.
            if (connections.Contains(Utils.ExtensionUtils.ToGuid(serializedHandbook.ConnectionID)))
            {
                decryptedHandbooks.Add(serializedHandbook);
            }
        }

        return decryptedHandbooks.ToArray();
    }

    public static ConnectionHandbookPage GetHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
    {
        var result = GetClient(dataSourceID).GetHandbookPage(repositoryID, connectionID, handbookPageID);

        return JsonManager.LoadObjectFromString<ConnectionHandbookPage>(result.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceID)));

    }

    /// <summary>
    /// User history is fetched once and shared by every history item.
    /// </summary>
    public static ConnectionHandbookPageHistory[] GetHandbookPageHistories(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
    {
        var client = GetClient(dataSourceID);
        var users = client.GetUsersHistory();

        return client.GetHandbookPageHistories(repositoryID, connectionID, handbookPageID).Select(history =>
        {
            var result = new ConnectionHandbookPageHistory()
            {
                ConnectionID = connectionID.ToString(),
                ConnectionHandbookPageID = handbookPageID.ToString(),
                Version = history.Version,
                Name = history.Name
            };

            // Version 1 is recorded as "i" and every later version as "u".
            result.HistoryType = history.Version == 1 ? "i" : "u";
            result.IsRevertable = true;
            // The audit's modified date is converted to local time for display.
            result.ModifiedDate = history.Audit.ModifiedDate.ToLocalTime();
            // A modifying user absent from the user history list leaves the names null.
            result.ModifiedUsername = result.ModifiedLoggedUsername = users.FirstOrDefault(u => u.Id.Equals(history.Audit.ModifiedBy))?.Email;

            // Data first holds the decrypted page JSON and is then replaced by that page's Data
            // field alone.
            result.Data = history.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceID));
            result.Data = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(result.Data).Data;
            
            return result;

        }).ToArray();
    }

    /// <summary>
    /// The client call runs at once, but decryption and deserialization are deferred, so they
    /// repeat on each enumeration of the result.
    /// </summary>
    public static IEnumerable<ConnectionHandbookPage> GetHandbookPages(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
        return GetClient(dataSourceID).GetHandbookPages(repositoryID, connectionID).Select(handbookPage => handbookPage.Data.DecryptWithKeyAsUtf8String(GetHubKey(dataSourceID))).Select(JsonManager.LoadObjectFromString<ConnectionHandbookPage>);
    }

    /// <summary>
    /// Matches the filter as a case-insensitive substring of each page's content under the current
    /// culture.
    /// </summary>
    public static ConnectionHandbookPage[] GetHandbookPagesWithFilter(Guid dataSourceID, Guid repositoryID, Guid connectionID, string filter)
    {
        return GetHandbookPages(dataSourceID, repositoryID, connectionID).Where(handpage =>
            handpage.Data.Contains(filter, StringComparison.CurrentCultureIgnoreCase)).ToArray();
    }

    /// <summary>
    /// The whole handbook object is serialized compactly into Data and then encrypted with the hub
    /// key. Guid.Parse throws if the handbook's ID is not a valid GUID.
    /// </summary>
    public static void UpdateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
    {
        HandbookPage handbookPage = new ()
        {
            Id = Guid.Parse(handbook.ID),
            Name = handbook.Name,
            Data = JsonManager.SaveObjectToString(handbook, Formatting.None)
        };

        handbookPage.Data = handbookPage.Data.EncryptWithKeyAsBase64String(GetHubKey(dataSourceID));

        GetClient(dataSourceID).PutHandbookPage(repositoryID, connectionID, handbookPage.Id, handbookPage);
    }

    /// <summary>
    /// Passes the request straight to the client; no local cache is touched.
    /// </summary>
    public static void DeleteMessage(Guid dataSourceID, Guid messageID)
    {
        GetClient(dataSourceID).DeleteMessage(messageID);
    }
}
