/*
 * Provides data-source operations against a hub client: user connection overrides, deletions,
 * entry history, opened-entry logs, recently used entries, and loading connections for display or
 * export. Most methods get the client with GetClient and call one or two client methods. They then
 * turn hub Entry objects into Connection or history entities through the Convert helpers. The two
 * override methods clear the data source's userConnectionOverrideCache entry after writing.
 * GetConnections converts and classifies every vault entry, attaches shortcuts, keeps a single
 * root and stores the result with SetConnectionCache; GetConnectionsFromVaultForExport does a
 * filtered version of the same walk.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Clients.Model.Encryption;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Advanced = Daldevel.RemoteDesktopManager.Business.Advanced;
using ExtensionUtils = Daldevel.RemoteDesktopManager.Utils.ExtensionUtils;
using FilePathUtils = Daldevel.RemoteDesktopManager.Utils.FilePathUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
  public static partial class DaldevelHubDataSourceManager
  {
    /// <summary>
    /// Writes the override for the current user, who comes from the cache, not from a request. The
    /// cache entry is removed only after the put returns, so a throwing put leaves the cache as it
    /// was.
    /// </summary>
    public static void AddUserConnectionOverride(Guid dataSourceID, Guid repositoryID, BaseConnectionOverride connectionOverride)
    {
      var client = GetClient(dataSourceID);
      var currentUser = GetCurrentUserFromCache(dataSourceID);
      var entryOverride = ConvertConnectionOverrideToEntryOverride(dataSourceID: dataSourceID, repositoryID: repositoryID, connectionOverride: connectionOverride);

      client.PutUserEntryOverride(userId: currentUser.Id, vaultId: repositoryID, entryId: connectionOverride.ConnectionID, body: entryOverride);

      userConnectionOverrideCache.Remove(dataSourceID);
    }

    /// <summary>
    /// Reads the AddEntries flag of the cached vault's aggregated permissions; no request is made.
    /// </summary>
    public static bool CanSaveToRepository(Guid dataSourceID, Guid repositoryID)
    {
      var vault = GetVaultFromCache(dataSourceID: dataSourceID, vaultId: repositoryID);

      return vault.AggregatedUserPermissions.AddEntries;
    }

    /// <summary>
    /// Always returns true, because the client call's outcome is not inspected.
    /// </summary>
    public static bool ClearAllDeletedEntries(Guid dataSourceID, Guid vaultID)
    {

      var client = GetClient(dataSourceID);
      client.DeleteAllEntriesPermanently(vaultId: vaultID);
      return true;
    }

    /// <summary>
    /// Returns true only for status 200; any other status, including other 2xx codes, yields false.
    /// </summary>
    public static bool ClearConnectionHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
      var client = GetClient(dataSourceID);

      var result = client.DeleteEntryHistory(vaultId: repositoryID, entryId: connectionID);

      return result.StatusCode == 200;
    }

    public static void ClearRecentlyUsed(Guid dataSourceID, Guid userID)
    {
      var client = GetClient(dataSourceID);
      client.DeleteUserRecentEntries(userId: userID);
    }

    public static void CloseConnection(Guid dataSourceID, LogConnectionClosedInfo log)
    {
      var client = GetClient(dataSourceID);
      // Only these fields of the close info are copied into the log entity before it is converted
      // to an opened entry.
      var logEntity = new ConnectionLogEntity
      {
        ConnectionID = log.ConnectionID.ToGuid(),
        RepositoryID = log.RepositoryID.ToGuid(),
        ConnectionName = log.Connection.Name,
        TicketNumber = log.TicketNumber,
        ClosePrompt = log.ClosePrompt,
        ActiveTime = log.ActiveTime,
        ProcessExitCode = log.ProcessExitCode,
      };

      var openedEntry = ConvertConnectionLogEntityToOpenedEntry(dataSourceID: dataSourceID, logEntity: logEntity);
      // Set after conversion so the body Id matches the entryId in the delete call; both come from
      // log.ResultID.
      openedEntry.Id = log.ResultID.ToGuid();

      client.DeleteOpenEntry(entryId: log.ResultID.ToGuid(), body: openedEntry);
    }

    public static bool DeleteConnection(Guid dataSourceId, Guid repositoryId, Guid connectionId)
    {
      var client = GetClient(dataSourceId);
      client.DeleteEntry(vaultId: repositoryId, entryId: connectionId);

      return true;
    }

    public static Guid[] DeleteConnectionsBatch(Guid dataSourceId, Guid repositoryId, Connection[] connectionsToDelete)
    {
      var client = GetClient(dataSourceId);
      // A single batch request deletes all given IDs. A null array throws in Select before any
      // request is made.
      var entryBatch = client.PostEntryBatch(vaultId: repositoryId, body: ConvertToEntryBatch(connectionsToDelete.Select(c => c.ID).ToArray(), EntryBatchOperationType.Delete));
      // The server's rejected IDs are returned, so an empty array means every deletion was
      // accepted.
      return entryBatch.Rejected.ToArray();
    }

    public static void DeleteUserConnectionOverride(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
      var client = GetClient(dataSourceID);
      var currentUser = GetCurrentUserFromCache(dataSourceID);
      // Mirrors AddUserConnectionOverride: delete for the cached current user, then drop that data
      // source's override cache.
      client.DeleteUserEntryOverride(userId: currentUser.Id, vaultId: repositoryID, entryId: connectionID);

      userConnectionOverrideCache.Remove(dataSourceID);
    }

    public static ConnectionHistoryEntity[] GetConnectionHistories(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
      var client = GetClient(dataSourceID);
      // The vault's current connections serve as allEntriesCache, so references inside old
      // versions resolve against present entries.
      var connections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
      var users = client.GetUsersHistory();

      // Produces one history entity per returned version, each converted on its own.
      return client.GetEntryHistory(vaultId: repositoryID, entryId: connectionID)
        .Select(previousEntry =>
        {
          var connection = ConvertEntryToConnection(dataSourceID: dataSourceID, repositoryID: repositoryID, entry: previousEntry, allEntriesCache: connections);

          return ConvertConnectionToConnectionHistoryEntity(entry: previousEntry, connection: connection, users: users);
        }).ToArray();
    }

    public static ConnectionHistoryEntity GetConnectionHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, int version)
    {
      var client = GetClient(dataSourceID);
      var connections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
      var users = client.GetUsersHistory();
      // Fetches one stored version by number and converts it the same way as in
      // GetConnectionHistories.
      var connectionToGet = client.GetEntryHistoryVersion(vaultId: repositoryID, entryId: connectionID, version: version);
      var connectionConverted = ConvertEntryToConnection(dataSourceID: dataSourceID, repositoryID: repositoryID, entry: connectionToGet, allEntriesCache: connections);

      return ConvertConnectionToConnectionHistoryEntity(entry: connectionToGet, connection: connectionConverted, users: users);
    }

    public static PasswordHistory[] GetConnectionPasswordHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
      var client = GetClient(dataSourceID);
      var connections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
      var users = client.GetUsersHistory();

      return client.GetEntryHistory(vaultId: repositoryID, entryId: connectionID)
        .Select(history =>
        {
          var connection = ConvertEntryToConnection(dataSourceID: dataSourceID, repositoryID: repositoryID, entry: history, allEntriesCache: connections);
          // A modifying user missing from the users history leaves the names null.
          var user = users.FirstOrDefault(u => u.Id.Equals(history.Audit.ModifiedBy));

          // ItemID holds the version number as text. The password is taken from each historical
          // connection with TailSource resolution, and IsRevealed starts false.
          return new PasswordHistory
          {
            IsRevealed = false,
            ItemID = history.Metadata.Version.ToString(),
            LoggedModifiedBy = user?.Email,
            ModifiedBy = user?.Name,
            ModifiedDateTime = history.Audit.ModifiedDate.ToUniversalTime(),
            Password = ConnectionManager.ExtractPassword(connection, CredentialResolveMode.TailSource, false)
          };
        })
        .ToArray();
    }

    public static Connection[] GetConnections(Guid dataSourceID, Guid repositoryID, Guid dataSourceVerison, long repositoryVersion, bool isHubPersonal = false)
    {
      using (DebugStopwatchManager.Create($"HB -> {nameof(GetConnections)}"))
      {
        var client = GetClient(dataSourceID);

        // Set when any root is seen, even if duplicates are deleted later, so a new root is only
        // made when none existed.
        var foundRoot = false;

        var currentUser = GetAuthenticatedUser(dataSourceID);
        var userHistory = GetUserHistory(dataSourceID);

        var vaultPermission = GetVault(dataSourceID, repositoryID).AggregatedUserPermissions;

        var transactionStates = GetTransactionStates(dataSourceID);
        // Transaction state for the vault is set before entries are fetched and converted.
        SetVaultTransactionState(dataSourceId: dataSourceID, vaultId: repositoryID, transactionStates: transactionStates);

        // Keyed by entry Id; ToDictionary throws if two entries share an Id.
        var allEntriesCache = GetVaultEntries(
            client: client,
            currentUser: currentUser,
            vaultId: repositoryID,
            optimizedDataSourceVersion: dataSourceVerison,
            optimizedRepositoryVersion: repositoryVersion).ToDictionary(e => e.Id);

        var allEntryStatesCache = client.GetEntryStates(repositoryID).ToDictionary(state => state.EntryId);

        // Shortcuts grouped by target entry, converted non-shortcut connections, and every raw
        // entry by Id; the third lets SetEntryShortcutsToConnections find targets that were not
        // converted.
        var shortcutDestinationCache = new Dictionary<Guid, HashSet<Entry>>();
        var connectionCache = new Dictionary<Guid, Connection>();
        var otherConnectionsCache = new Dictionary<Guid, Entry>();

        var rootConnections = new List<Connection>();

        foreach (var entry in allEntriesCache.Values)
        {
          otherConnectionsCache.Add(entry.Id, entry);

          // Shortcuts are not converted here. A shortcut with no target is only kept in
          // otherConnectionsCache.
          if (entry.Metadata.Type == EntryType.Shortcut)
          {
            if (entry.Metadata.TargetEntryId != null)
            {
              if (!shortcutDestinationCache.TryGetValue(entry.Metadata.TargetEntryId.Value, out var shortcutList))
              {
                shortcutList = new HashSet<Entry>();
                shortcutDestinationCache.Add(entry.Metadata.TargetEntryId.Value, shortcutList);
              }

              shortcutList.Add(entry);
            }
          }
          else
          {
            Connection connection;

            // In a non-personal hub only DaldevelCryptoException is caught, shown to the user and
            // the entry skipped; other exceptions propagate. In a personal hub any exception,
            // crypto included, is logged and the entry skipped.
            try
            {
              connection = ConvertEntryToConnection(dataSourceID: dataSourceID, repositoryID: repositoryID, entry: entry, allEntriesCache: allEntriesCache);
            }
            catch (DaldevelCryptoException e) when (!isHubPersonal)
            {
              UIManager.ShowErrorDetailMessage($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}.\nException: {e}`");
              continue;
            }
            catch (Exception e) when (isHubPersonal)
            {
              LogManager.LogError($"Unable to convert entry to connection. ID: {entry.Id}. Name: {entry.Metadata.Name}.\nException: {e}`");
              continue;
            }

            // Shared templates are logged and left out of connectionCache, so they are not
            // returned.
            if (connection.SharedTemplate)
              LogManager.LogError($"Ignored template `{connection.TemplateName}|{connection.Name}` in connections.");
            else
            {
              allEntryStatesCache.TryGetValue(entry.Id, out var entryState);
              // A missing state leaves entryState null, and the null-conditional comparison treats
              // that as not broken.
              if (entryState?.IsBroken == true)
              {
                connection.Status = "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}";
              }

              // An entry counts as root if the converted type, the metadata type Folder, or the
              // metadata connection type says so. Its type is forced to Root and vault permissions
              // always apply to it.
              if (connection.ConnectionType == ConnectionType.Root || entry.Metadata.Type == EntryType.Folder || entry.Metadata.ConnectionType == (int)ConnectionType.Root)
              {
                foundRoot = true;

                connection.ConnectionType = ConnectionType.Root;
                ApplyPermissionsToConnection(connection, currentUser, vaultPermission);
                rootConnections.Add(connection);
              }
              else
              {
                // Non-root entries use their own aggregated permissions when present and fall back
                // to the vault's otherwise.
                if (entry.AggregatedUserPermissions == null)
                  ApplyPermissionsToConnection(connection, currentUser, vaultPermission);
                else
                  ApplyPermissionsToConnection(connection, currentUser, entry.AggregatedUserPermissions);
              }

              SetCurrentUserAsAuthorizer(connection, dataSourceID);
              ApplyAuditToConnection(entry, connection, userHistory);

              // Both are called on every kept connection before caching.
              connection.PrepareSensitives();
              connection.PreparePasswords();

              // Add throws on a duplicate connection ID.
              connectionCache.Add(connection.ID, connection);
            }

          }
        }

        // Runs after the loop so every target connection is already in connectionCache.
        SetEntryShortcutsToConnections(shortcutDestinationCache, connectionCache, otherConnectionsCache, userHistory, currentUser);

        // Handle multiple root.
        rootConnections = rootConnections.OrderByDescending(c => c.CreationDateTime).ToList();

        // The list is sorted newest first and the first item is deleted each pass, so the oldest
        // root survives. With roots created at t1 < t2 < t3 the order is t3, t2, t1: t3 and t2 are
        // deleted on the server and t1 is kept.
        if (rootConnections.Count >= 2)
        {
          LogManager.LogInfo($"Multiple roots found: {string.Join(";", rootConnections.Select(r => r.ID))}");

          while (rootConnections.Count >= 2)
          {
            var root = rootConnections.First();

            LogManager.LogInfo($"Deleting root {root.ID}");

            DeleteConnection(dataSourceID, repositoryID, root.ID);

            connectionCache.Remove(root.ID);
            rootConnections.Remove(root);
          }
        }
        // Handle no root.
        if (!foundRoot)
        {
          // A root is created when the vault has none. Its DataVersion is set to the count of
          // MigrationConnectionManager.Actions.
          var root = Connection.CreateRoot();

          LogManager.LogInfo($"No root found. Creating one. ID: {root.ID}");

          root.Root.DataVersion = MigrationConnectionManager.Actions.Length;

          ApplyPermissionsToConnection(root, currentUser, vaultPermission);

          connectionCache.Add(root.ID, root);

          // Saved only when the user may add entries; otherwise the new root exists only in the
          // returned array and the connection cache.
          if (vaultPermission.AddEntries)
          {
            LogManager.LogInfo($"Saving root {root.ID}");
            SaveConnection(dataSourceID, repositoryID, root);
          }
        }

        // Stores the final set, including any created root and without deleted duplicates.
        SetConnectionCache(dataSourceID, repositoryID, connectionCache);

        return connectionCache.Values.ToArray();
      }
    }

    public static ConnectionHistoryEntity[] GetDeletedEntries(Guid dataSourceID, Guid repositoryID)
    {
      var client = GetClient(dataSourceID);
      var users = client.GetUsersHistory();

      // Each deleted entry is mapped with the users history for attribution.
      return client.GetDeletedEntries(vaultId: repositoryID)
          .Select(de => ConvertDeletedEntryToConnectionHistoryEntry(deletedEntry: de, repositoryID: repositoryID, users: users))
          .ToArray();

    }

    public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID, Guid repositoryID, Guid connectionID)
    {
      var client = GetClient(dataSourceID);
      // Three overloads cover one entry, one vault or the whole hub. Each builds a user lookup
      // once per call, and ToDictionary throws on duplicate user IDs.
      var usersById = client.GetUsersHistory().ToDictionary(u => u.Id);

      return client.GetEntryOpenEntries(vaultId: repositoryID, entryId: connectionID)
        .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID: dataSourceID, entry: oe, usersById: usersById))
        .ToArray();
    }

    public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID, Guid repositoryID)
    {
      var client = GetClient(dataSourceID);
      var usersById = client.GetUsersHistory().ToDictionary(u => u.Id);

      return client.GetVaultOpenEntries(vaultId: repositoryID)
        .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID: dataSourceID, entry: oe, usersById: usersById))
        .ToArray();
    }

    public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID)
    {
      var client = GetClient(dataSourceID);
      var usersById = client.GetUsersHistory().ToDictionary(u => u.Id);

      return client.GetHubOpenEntries()
        .Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID: dataSourceID, entry: oe, usersById: usersById))
        .ToArray();
    }

    public static List<RemoteDesktopManager.Business.SELROVIAConnection> GetRecentlyUsed(Guid dataSourceID, Guid userID)
    {
      var client = GetClient(dataSourceID);
      var recentEntries = client.GetUserRecentEntries(userId: userID).ToList();
      // Comparing b to a sorts newest first.
      recentEntries.Sort((a, b) => DateTime.Compare(b.Date.ToLocalTime(), a.Date.ToLocalTime()));

      // Entries with empty data are dropped before Take, so they use up no slots.
      return recentEntries.Where(recentEntry => !string.IsNullOrEmpty(recentEntry.Entry.Data))
        .Take(OptionManager.Options.SELROVIAMaxItem)
        .Select(recentEntry => ConvertRecentEntryToSELROVIAConnection(dataSourceID, recentEntry))
        .ToList();
    }

    public static List<Connection> GetConnectionsFromVaultForExport(Guid dataSourceId, Guid vaultId, Connection[] connectionsToExport)
    {
      // Unlike GetConnections, no permissions, audit, entry states or root handling are applied,
      // and conversion errors are not caught.
      var shortcutDestinationCache = new Dictionary<Guid, HashSet<Entry>>();
      var otherConnectionsCache = new Dictionary<Guid, Entry>();

      var currentUserHistory = GetUserHistory(dataSourceId);
      var currentUser = GetAuthenticatedUser(dataSourceId);

      var allEntriesCache = GetClient(dataSourceId).GetVaultEntriesForExport(vaultId: vaultId).ToDictionary(e => e.Id);

      // A null or empty array exports every entry; a non-empty one keeps only the listed IDs.
      var useSelectiveExport = connectionsToExport?.Length > 0;

      var allConnectionsToExport = new Dictionary<Guid, Connection>();

      var connectionsIDsToExport = new HashSet<Guid>(connectionsToExport?.Select(c => c.ID) ?? Array.Empty<Guid>());

      foreach (var entry in allEntriesCache.Values)
      {
        // The filter is checked before shortcut grouping, so a shortcut is exported only if its
        // own ID was selected.
        if (!useSelectiveExport || connectionsIDsToExport.Contains(entry.Id))
        {
          otherConnectionsCache.Add(entry.Id, entry);

          if (entry.Metadata.Type == EntryType.Shortcut)
          {
            if (entry.Metadata.TargetEntryId != null)
            {
              if (!shortcutDestinationCache.TryGetValue(entry.Metadata.TargetEntryId.Value, out var shortcutList))
              {
                shortcutList = new HashSet<Entry>();
                shortcutDestinationCache.Add(entry.Metadata.TargetEntryId.Value, shortcutList);
              }

              shortcutList.Add(entry);
            }
          }
          else
          {
            var connection = ConvertEntryToConnectionForExport(dataSourceId, vaultId, entry, allEntriesCache);

            // && binds tighter than ||. Any vault other than the global repository accepts every
            // converted connection, while the global repository drops shared templates and
            // credentials.
            if (vaultId != RepositoryManager.GlobalRepositoryID || connection.SharedTemplate == false && connection.ConnectionType != ConnectionType.Credentials)
            {
              // Roots and folders are never exported.
              if (connection.ConnectionType != ConnectionType.Root && entry.Metadata.Type != EntryType.Folder)
              {
                connection.PrepareSensitives();
                connection.PreparePasswords();

                allConnectionsToExport.Add(connection.ID, connection);
              }
            }
          }
        }
      }

      // Same shortcut linking as in GetConnections, with isExport set to true.
      SetEntryShortcutsToConnections(shortcutDestinationCache, allConnectionsToExport, otherConnectionsCache, currentUserHistory, currentUser, isExport: true);

      return allConnectionsToExport.Values.ToList();
    }
  }
}
