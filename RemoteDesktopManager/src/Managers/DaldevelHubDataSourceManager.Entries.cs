/*
 * Reads and writes a hub data source's entries, each through a client obtained per data source ID,
 * and turns the hub's entries, versions, deleted items, open logs and recent items into the
 * application's connection and history objects. GetConnections is the main load path: it fetches
 * the vault's entries, sets shortcuts aside by target, converts the rest, and applies permissions,
 * audit data and root handling. It then stores the result with SetConnectionCache. SaveConnection
 * goes the other way, first saving any virtual groups the connection's paths need, then shortcuts
 * for extra groups, then the connection itself. User override lookups are served from a
 * per-data-source cache that DeleteUserConnectionOverride clears.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using System;
using System.Collections.Generic;
using System.Linq;
using Type = Daldevel.RemoteDesktopManager.ConnectionType;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region DaldevelHubDataSourceManager.cs

    public static partial class DaldevelHubDataSourceManager
    {
        public static void DeleteUserConnectionOverride(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID)
        {
            // The override is removed for the cached current user, not for a user passed in.
            var client = GetClient(dataSourceID);

            var currentUser = GetCurrentUserFromCache(dataSourceID);

            client.DeleteUserEntryOverride(currentUser.Id, repositoryID, connectionID);
            // Runs only after the hub delete returns, so a later GetUserConnectionOverrides call
            // fetches the list again instead of returning the one that still holds the deleted
            // override.
            userConnectionOverrideCache.Remove(dataSourceID);
        }

        public static ConnectionHistoryEntity[] GetConnectionHistories(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID)
        {
            var client = GetClient(dataSourceID);

            var cons = GetCurrentConnections(dataSourceID, repositoryID).ToArray();

            // User history is fetched once per call and shared by every version converted below,
            // rather than looked up per version.
            var users = client.GetUsersHistory();

            return
                client
                .GetEntryHistory(repositoryID, connectionID)
                .Select(previousEntry =>
                {
                    // Each historical version is converted against the vault's current
                    // connections, so every version yields its own connection object for that
                    // point in time.
                    var con = ConvertEntryToConnection(dataSourceID, repositoryID, previousEntry, cons);

                    return ConvertConnectionToConnectionHistoryEntity(previousEntry, con, users);
                })
                .ToArray();
        }

        public static ConnectionHistoryEntity GetConnectionHistory(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID,
            int version)
        {
            var client = GetClient(dataSourceID);

            var cons = GetCurrentConnections(dataSourceID, repositoryID).ToArray();

            var users = client.GetUsersHistory();

            // Only the one requested version is fetched, while user history is still loaded in
            // full to resolve who made it.
            var entry = client.GetEntryHistoryVersion(repositoryID, connectionID, version);

            var entryCon = ConvertEntryToConnection(dataSourceID, repositoryID, entry, cons);

            return ConvertConnectionToConnectionHistoryEntity(entry, entryCon, users);
        }

        public static PasswordHistory[] GetConnectionPasswordHistory(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID)
        {
            var client = GetClient(dataSourceID);

            var cons = GetCurrentConnections(dataSourceID, repositoryID).ToArray();

            var users = client.GetUsersHistory();

            return
                client
                .GetEntryHistory(repositoryID, connectionID)
                .Select(history =>
                {
                    var con = ConvertEntryToConnection(dataSourceID, repositoryID, history, cons);

                    // A user who made a version but is missing from the user history leaves the
                    // names null.
                    var user = users.FirstOrDefault(u => u.Id.Equals(history.Audit.ModifiedBy));

                    // ItemID holds the version number as text, and the password is read from the
                    // version's connection in static credential mode; entries start hidden with
                    // IsRevealed false.
                    return new PasswordHistory()
                    {
                        IsRevealed = false,
                        ItemID = history.Metadata.Version.ToString(),
                        LoggedModifiedBy = user?.Email,
                        ModifiedBy = user?.Name,
                        ModifiedDateTime =
                            history
                            .Audit
                            .ModifiedDate
                            .ToUniversalTime(),
                        Password =
                            ConnectionManager.ExtractPassword(con, CredentialResolveMode.Static)
                    };
                })
                .ToArray();
        }

        public static Connection[] GetConnections(
            Guid dataSourceID,
            Guid repositoryID,
            Guid dataSourceVerison,
            long repositoryVersion,
            bool isHubPersonal = false)
        {
            // Everything below runs inside the stopwatch's using block, so the timing covers
            // fetching, converting, root repair and caching.
            using (var stopwatch = DebugStopwatchManager.Create("HB -> GetConnections", level: ProfilerLevel.Critical, writeStartMessage: true))
            {
                var client = GetClient(dataSourceID);

                var hasRoot = false;

                var user = GetAuthenticatedUser(dataSourceID);

                var userHistory = GetUserHistory(dataSourceID);

                // Vault-level permissions are the fallback for entries that carry none of their
                // own and are always used for roots.
                var vaultPermission = GetVault(dataSourceID, repositoryID).AggregatedUserPermissions;
                var transactionStates = GetTransactionStates(dataSourceID);
                SetVaultTransactionState(dataSourceID, repositoryID, transactionStates);

                var entries = GetVaultEntries(client, user, repositoryID, dataSourceVerison, repositoryVersion);
                // ToDictionary throws ArgumentException if the hub returns two entries with the
                // same Id.
                var entriesById = entries.ToDictionary(e => e.Id);

                var statesById = client.GetEntryStates(repositoryID).ToDictionary(state => state.EntryId);

                // Shortcuts are set aside here and attached to their target connections only after
                // every real entry has been converted, since a target can appear later in the loop
                // than its shortcut.
                var shortcutEntriesByConnectionEntryId = new Dictionary<Guid, HashSet<Entry>>();
                var connectionsByEntriesId = new Dictionary<Guid, Connection>();
                var hubEntriesByConnectionId = new Dictionary<Guid, Entry>();

                var rootCons = new List<Connection>();

                foreach (var entry in entriesById.Values)
                {
                    hubEntriesByConnectionId.Add(entry.Id, entry);
                    if (entry.Metadata.Type == EntryType.Shortcut)
                    {
                        // A shortcut with no target ID is dropped: it is neither grouped nor
                        // converted.
                        if (entry.Metadata.TargetEntryId != null)
                        {
                            if (!shortcutEntriesByConnectionEntryId.TryGetValue(entry.Metadata.TargetEntryId.Value, out var shortcutEntries))
                            {
                                shortcutEntries = new HashSet<Entry>();
                                shortcutEntriesByConnectionEntryId.Add(entry.Metadata.TargetEntryId.Value, shortcutEntries);
                            }
                            shortcutEntries.Add(entry);
                        }
                        continue;
                    }

                    Connection con;
                    // The filters split by mode: outside the personal hub only crypto failures are
                    // caught, shown to the user and skipped, and any other exception propagates;
                    // in the personal hub any exception is only logged and the entry is skipped.
                    try
                    {
                        con = ConvertEntryToConnection(dataSourceID, repositoryID, entry, entriesById);
                    }
                    catch (Daldevel.Cryptography.DaldevelCryptoException ex) when (!isHubPersonal)
                    {
                        UIManager.ShowErrorDetailMessage($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}.\nException: {ex}`");
                        continue;
                    }
                    catch (Exception ex) when (isHubPersonal)
                    {
                        LogManager.LogError($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}.\nException: {ex}`");
                        continue;
                    }

                    // Shared templates are logged and left out of the returned connections and the
                    // cache.
                    if (con.SharedTemplate)
                    {
                        LogManager.LogError($"Ignored template `{con.TemplateName}|{con.Name}` in connections.");
                        continue;
                    }

                    // Entries with no state record leave state null, so the null-conditional check
                    // treats them as not broken.
                    statesById.TryGetValue(entry.Id, out EntryState state);
                    if (state?.IsBroken == true)
                    {
                        con.Status = "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}";
                    }

                    // Any of three markers makes a root, including folder entries, and each is
                    // forced to the Root type so later logic sees a single kind.
                    if (con.ConnectionType == Type.Root || entry.Metadata.Type == EntryType.Folder || entry.Metadata.ConnectionType == (int)Type.Root)
                    {
                        hasRoot = true;
                        con.ConnectionType = Type.Root;

                        ApplyPermissionsToConnection(con, user, vaultPermission);
                        rootCons.Add(con);
                    }
                    else
                    {
                        // Ordinary entries use their own aggregated permissions when present and
                        // otherwise inherit the vault's.
                        if (entry.AggregatedUserPermissions == null)
                        {
                            ApplyPermissionsToConnection(con, user, vaultPermission);
                        }
                        else
                        {
                            ApplyPermissionsToConnection(con, user, entry.AggregatedUserPermissions);
                        }
                    }

                    SetCurrentUserAsAuthorizer(con, dataSourceID);
                    ApplyAuditToConnection(entry, con, userHistory);
                    con.PrepareSensitives();
                    con.PreparePasswords();
                    // The map is keyed by the connection's ID rather than the entry's, which is
                    // also the key used to remove duplicate roots below.
                    connectionsByEntriesId.Add(con.ID, con);
                }

                SetEntryShortcutsToConnections(
                    shortcutEntriesByConnectionEntryId,
                    connectionsByEntriesId,
                    entriesById,
                    userHistory,
                    user);

                // Sorting by creation time newest first means the loop below deletes from the
                // newest end. For example, with roots created at t1 < t2 < t3, the t3 and t2 roots
                // are deleted and the t1 root stays.
                rootCons = rootCons.OrderByDescending(c => c.CreationDateTime).ToList();

                if (rootCons.Count > 1)
                {
                    LogManager.LogInfo($"Multiple roots found: {string.Join(";", rootCons.Select(r => r.ID))}");
                }

                // Each extra root is deleted on the hub and dropped from the result, leaving
                // exactly one root whenever at least one was found.
                while (rootCons.Count > 1)
                {
                    var root = rootCons.First();
                    LogManager.LogInfo($"Deleting root {root.ID}");
                    DeleteConnection(dataSourceID, repositoryID, root.ID);
                    connectionsByEntriesId.Remove(root.ID);
                    rootCons.Remove(root);
                }

                // hasRoot stays false only when no entry qualified as a root, including when every
                // root failed to convert, so a fresh root is built here.
                if (!hasRoot)
                {
                    var root = Connection.CreateRoot();
                    LogManager.LogInfo($"No root found. Creating one. ID: {root.ID}");

                    // The new root's data version is set to the number of known migration actions.
                    root.Root.DataVersion = MigrationConnectionManager.Actions.Length;
                    ApplyPermissionsToConnection(root, user, vaultPermission);

                    connectionsByEntriesId.Add(root.ID, root);

                    // Without the vault's add-entries permission the new root is not saved and
                    // exists only in the returned array and the cache.
                    if (vaultPermission.AddEntries)
                    {
                        LogManager.LogInfo($"Saving root {root.ID}");

                        SaveConnection(dataSourceID, repositoryID, root);
                    }
                }

                // The cache receives the same map that is returned, after duplicate roots are
                // removed and any new root is added.
                SetConnectionCache(dataSourceID, repositoryID, connectionsByEntriesId);
                return connectionsByEntriesId.Values.ToArray();
            }
        }

        public static List<Connection> GetConnectionsFromVaultForExport(
            Guid dataSourceId,
            Guid vaultId,
            Connection[] connectionsToExport)
        {
            var shortcutEntriesByConnectionEntryId = new Dictionary<Guid, HashSet<Entry>>();
            var entriesByEntriesId = new Dictionary<Guid, Entry>();

            var userHistory = GetUserHistory(dataSourceId);
            var user = GetAuthenticatedUser(dataSourceId);

            var entriesById =
                GetClient(dataSourceId)
                .GetVaultEntriesForExport(vaultId)
                .ToDictionary(e => e.Id);

            // A null or empty array means every entry is exported; otherwise only entries whose
            // IDs match a passed connection are kept.
            var shouldFilterOutSessions =
                connectionsToExport?.Length > 0;

            var connectionsByEntriesId = new Dictionary<Guid, Connection>();
            var exportIdsHash = new HashSet<Guid>();

            var ids = connectionsToExport?.Select(c => c.ID) ?? Array.Empty<Guid>();
            foreach (var id in ids)
            {
                exportIdsHash.Add(id);
            }

            var entryIdsToExport = exportIdsHash;

            // Unlike GetConnections, this path applies no permissions, audit data, broken-state
            // status or root handling.
            foreach (var entry in entriesById.Values)
            {
                if (shouldFilterOutSessions && !entryIdsToExport.Contains(entry.Id))
                {
                    continue;
                }

                entriesByEntriesId.Add(entry.Id, entry);

                if (entry.Metadata.Type == EntryType.Shortcut)
                {
                    if (entry.Metadata.TargetEntryId != null)
                    {
                        if (!shortcutEntriesByConnectionEntryId.TryGetValue(entry.Metadata.TargetEntryId.Value, out var shortcutEntries))
                        {
                            shortcutEntries = new HashSet<Entry>();
                            shortcutEntriesByConnectionEntryId.Add(entry.Metadata.TargetEntryId.Value, shortcutEntries);
                        }
                        shortcutEntries.Add(entry);
                    }
                    continue;
                }

                // Conversion gets the full unfiltered entry map, while shortcut resolution below
                // gets only the filtered map.
                var con =
                    ConvertEntryToConnectionForExport(
                        dataSourceId,
                        vaultId,
                        entry,
                        entriesById);

                con.PrepareSensitives();
                con.PreparePasswords();

                connectionsByEntriesId.Add(con.ID, con);
            }

            // A shortcut is kept only if its own ID passed the filter; its target must also be
            // among the converted connections for it to be attached.
            SetEntryShortcutsToConnections(
                shortcutEntriesByConnectionEntryId,
                connectionsByEntriesId,
                entriesByEntriesId,
                userHistory,
                user,
                isExport: true);

            return connectionsByEntriesId.Values.ToList();
        }

        public static ConnectionHistoryEntity[] GetDeletedEntries(
            Guid dataSourceID,
            Guid repositoryID)
        {
            var client = GetClient(dataSourceID);

            var users = client.GetUsersHistory();

            return
                client
                .GetDeletedEntries(repositoryID)
                .Select(de => ConvertDeletedEntryToConnectionHistoryEntry(de, repositoryID, users))
                .ToArray();
        }

        public static ConnectionLogEntity[] GetOpenedConnections(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID)
        {
            var client = GetClient(dataSourceID);

            // ToDictionary throws if user history holds two users with the same Id.
            var usersById =
                client
                .GetUsersHistory()
                .ToDictionary(u => u.Id);

            // Lists opens of one entry; the two overloads below widen the scope to a whole vault
            // and to the whole hub.
            return
                client
                .GetEntryOpenEntries(repositoryID, connectionID)
                .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, usersById))
                .ToArray();
        }

        public static ConnectionLogEntity[] GetOpenedConnections(
            Guid dataSourceID,
            Guid repositoryID)
        {
            var client = GetClient(dataSourceID);

            var usersById =
                client
                .GetUsersHistory()
                .ToDictionary(u => u.Id);

            return
                client
                .GetVaultOpenEntries(repositoryID)
                .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, usersById))
                .ToArray();
        }

        public static ConnectionLogEntity[] GetOpenedConnections(
            Guid dataSourceID)
        {
            var client = GetClient(dataSourceID);

            var usersById =
                client
                .GetUsersHistory()
                .ToDictionary(u => u.Id);

            return
                client
                .GetHubOpenEntries()
                .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, usersById))
                .ToArray();
        }

        public static List<SELROVIAConnection> GetRecentlyUsed(
            Guid dataSourceID,
            Guid userID)
        {
            var recentEntries =
                GetClient(dataSourceID)
                .GetUserRecentEntries(userID)
                .ToList();

            // Comparing B to A sorts descending, so the most recently used entries come first.
            recentEntries.Sort((a, b) =>
            {
                var localTimestampA = a.Date.ToLocalTime();
                var localTimestampB = b.Date.ToLocalTime();
                return DateTime.Compare(localTimestampB, localTimestampA);
            });

            // Entries with empty data are filtered out before Take, so the option's maximum counts
            // only usable entries.
            return
                recentEntries
                .Where(recentEntry => !string.IsNullOrEmpty(recentEntry.Entry.Data))
                .Take(OptionManager.Options.SELROVIAMaxItem)
                .Select(recentEntry => ConvertRecentEntryToSELROVIAConnection(dataSourceID, recentEntry))
                .ToList();
        }

        public static List<BaseConnectionOverride> GetUserConnectionOverrides(Guid dataSourceID)
        {
            // A non-null cached list, even an empty one, is returned without calling the hub.
            var overrides = GetConnectionOverrides(dataSourceID);
            if (overrides != null)
            {
                return overrides;
            }

            var client = GetClient(dataSourceID);

            var currentUser = GetCurrentUserFromCache(dataSourceID);

            overrides =
                client
                .GetUserEntryOverrides(currentUser.Id)
                .Select(eo => ConvertEntryOverrideToConnectionOverride(dataSourceID, eo))
                .ToList();

            // Caches the freshly fetched list so later calls return it until
            // DeleteUserConnectionOverride clears it.
            SetUserConnectionOverride(dataSourceID, overrides);
            return overrides;
        }

        public static void OpenConnection(
            Guid dataSourceID,
            LogConnectionOpenedInfo info)
        {
            // Without a result ID nothing is sent to the hub; the user only sees an error message.
            if (info.ResultID == null)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.NoConnectionIDSpecified);
                return;
            }

            var entry = ConvertConnectionLogEntityToOpenedEntry(dataSourceID, info.ToConnectionLogEntity());

            var client = GetClient(dataSourceID);
            // The opened-entry record is stored under its own Id as created by the conversion.
            client.PutOpenEntry(entry.Id, entry);
        }

        public static bool RestoreDeletedEntry(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID)
        {
            var hubResult =
                GetClient(dataSourceID)
                .RestoreDeletedEntry(repositoryID, connectionID);

            // Any status below 400 counts as success: 204 returns true, while 404 or 500 return
            // false.
            return hubResult.StatusCode < 400;
        }

        public static void RestoreEntry(
            Guid dataSourceID,
            Guid repositoryID,
            Guid connectionID,
            int version)
        {
            // Unlike RestoreDeletedEntry, no result is returned, so the caller cannot tell whether
            // the restore worked.
            GetClient(dataSourceID)
                .RestoreEntry(repositoryID, connectionID, version);
        }

        public static bool SaveConnection(
            Guid dataSourceID,
            Guid repositoryID,
            Connection toSave)
        {
            // This list is added to as groups are created below, so later steps see groups saved
            // earlier in the same call.
            var connections = GetCurrentConnections(dataSourceID, repositoryID);

            // A missing engine is only logged at critical debug level; the save still continues.
            if (EngineCurrencyManager.Engine(dataSourceID) == null)
            {
                LogManager.LogDebug($"DaldevelHubDataSourceManager - DataSourceID not found: {dataSourceID}", level: DebugLevel.Critical);
            }

            // Group holds one or more group paths separated by semicolons. For "A;B", group paths
            // are prepared for both A and B, A becomes the connection's own group and a shortcut
            // is created for B.
            var list = toSave.Group.Split(';').ToList();
            foreach (var g in list)
            {
                // Only virtual groups, meaning groups implied by a path but not yet existing, are
                // saved; each is marked non-virtual first so it is stored as a real group.
                foreach (var tempGroup in GroupConnectionManager.SplitInGroupConnections(connections, g, toSave.ConnectionType == Type.Report).Where(c => c.GroupDetails.IsVirtual))
                {
                    tempGroup.GroupDetails.IsVirtual = false;
                    SaveConnectionAsEntry(dataSourceID, repositoryID, tempGroup, connections.ToArray());

                    AddToCurrentConnections(dataSourceID, repositoryID, tempGroup);
                    connections.Add(tempGroup);
                }
            }

            // Shortcuts are built from the connection list after the loop above has added every
            // needed group.
            foreach (var secondGroupId in list.Skip(1))
            {
                var shortcut = CreateShortcut(connections, toSave, secondGroupId);
                GetClient(dataSourceID).PutEntry(repositoryID, shortcut.Id, shortcut);
            }

            // The connection itself is saved with only its first group; the other groups are
            // reached through the shortcuts.
            toSave.Group = list.First();
            var mostInRaw = SaveConnectionAsEntry(dataSourceID, repositoryID, toSave, connections.ToArray());
            // Both calls run only after the save, on the same object the caller passed in.
            toSave.PrepareSensitives();
            toSave.PreparePasswords();
            return mostInRaw;
        }
    }

    #endregion DaldevelHubDataSourceManager.cs
}
