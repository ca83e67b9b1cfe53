/*
 * Holds connection lifecycle helpers: whether a session close can be logged, restoring a
 * connection's host after the gateway VPN, unsealing, replacing a connection's document, merging a
 * loaded list into an engine, removing connections, adjusting a connection for an open mode,
 * recording password history before saving, and the pre-open checks for already-opened sessions,
 * VPN jump hosts and the offline prompt. DoMergeConnections carries the most logic: it prepares
 * and sorts the incoming list, migrates and initializes Reset entries, diverts templates, custom
 * images and global entries, then either bulk-adds or merges, and finally rebuilds the engine list
 * through the security and data-source filters. State shared across these methods includes the
 * static Connection.IsLoading flag, the static DataSource and each engine's
 * InternalConnectionList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Managers.ConnectionOpeners;
using Daldevel.RemoteDesktopManager.Business.Managers.ConnectionOpeners.Openers;
using Daldevel.RemoteDesktopManager.Business.Managers.ConnectionOpeners.PostAction;
using Daldevel.RemoteDesktopManager.Business.Managers.ConnectionOpeners.PreAction;
using Daldevel.RemoteDesktopManager.Cache;
using Daldevel.RemoteDesktopManager.Data.Model;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Managers.Compatibility;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Dialog;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Managers.Session;
using Daldevel.RemoteDesktopManager.Business.Managers;
using Daldevel.RemoteDesktopManager.Business.Security;
using Daldevel.RemoteDesktopManager.Data.Interfaces;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Returns Disable for null inputs or entries excluded from opened sessions. An embedded
        /// result that is still open defers to the type's embedded support. Otherwise a live
        /// external process that is not this application's own process defers to the type's
        /// external support. Every other case, including an exception while querying the process,
        /// yields Disable.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogClose(Connection connection, ConnectionResult connectionResult)
        {
            if (connection == null || connectionResult == null || connection.ExludeFromOpenedSession)
            {
                return ConnectionLogCloseMode.Disable;
            }

            // The embedded case is tested first, so an open embedded result never reaches the
            // process test below.
            EmbeddedConnectionResult embeddedConnectionResult = connectionResult as EmbeddedConnectionResult;
            if (embeddedConnectionResult != null && !embeddedConnectionResult.IsClosed)
            {
                return ConnectionTypeManager.SupportLogCloseEmbedded(connection.ConnectionType, connection.ConnectionSubType);
            }

            // Querying a process that has exited can throw; the exception is only logged at debug
            // level and the method falls through to Disable.
            try
            {
                // Comparing against SystemManager.Process.Id keeps a result whose process is this
                // application itself from being treated as an external session.
                if (connectionResult.Process != null && !ProcessUtils.HasExited(connectionResult.Process) && connectionResult.Process.Id != SystemManager.Process.Id)
                {
                    return ConnectionTypeManager.SupportLogCloseExternal(connection.ConnectionType, connection.ConnectionSubType);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            return ConnectionLogCloseMode.Disable;
        }

        /// <summary>
        /// Acts only when the VPN is enabled and its application is the gateway. It then copies
        /// Host and HostPort from the stored connection with the same ID. That stored copy comes
        /// from the private vault engine for private entries and from the data source engine
        /// otherwise.
        /// </summary>
        public static void UnprepareDaldevelGatewayVPN(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.VPN.Mode == VPNMode.Disabled || connection.VPN.Application != VPNApplication.DaldevelGateway)
            {
                return;
            }

            Connection fresh = connection.IsPrivate ? EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.ID) : EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID);
            if (fresh == null)
            {
                // With no stored copy, the connection keeps whatever host values it currently has.
                return;
            }

            // Only host and port are restored; every other field of the in-memory connection keeps
            // its current value.
            connection.Host = fresh.Host;
            connection.HostPort = fresh.HostPort;
        }

        /// <summary>
        /// Unsealing is delegated to the static DataSource, and the view is refreshed only on
        /// success, so a failed unseal leaves the UI as it was.
        /// </summary>
        public static bool UnsealEntry(Connection connection)
        {
            bool result = DataSource.UnsealConnection(connection);

            if (result)
            {
                UIManager.RefreshView();
            }

            return result;
        }
        
        /// <summary>
        /// A null or empty path is a no-op. Attachment documents store the file bytes and name
        /// directly on the connection. Other documents go through the private attachment save on
        /// the connection's engine.
        /// </summary>
        public static void UpdateDocument(Connection connection, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if(connection.Document.DocumentType == DocumentConnectionType.Attachment)
            {
                // Data is replaced before Filename, so both fields describe the same file by the
                // time the connection is saved.
                connection.Document.Data = FileUtils.ReadAllBytes(path);
                connection.Document.Filename = System.IO.Path.GetFileName(path);

                LogManager.LogDocumentUpdated(connection);

                // The attachment path saves through the static DataSource with reopen, not through
                // the connection's own engine.
                SaveConnection(DataSource, connection, reopenAfterSaving: true);
                return;
            }

            // Because && short-circuits, the private attachment save is never attempted when the
            // type reports no attached-document support. The connection is saved only if that save
            // returns true.
            EmbeddedDataInfo data = new EmbeddedDataInfo(path, string.Empty);
            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            if (ConnectionTypeManager.SupportAttachedDocument(connection) && DoSaveConnectionPrivateAttachment(engine, connection, data, false))
            {
                string filename = System.IO.Path.GetFileName(path);

                // In secure-data mode Filename keeps the full path; otherwise only the file name
                // is kept, cut by ReduceFileNameToSizeX with a limit of 150, so C:\docs\report.pdf
                // becomes report.pdf.
                connection.Document.Filename = connection.Document.DocumentDataMode == DocumentDataMode.SeriazliedInSecureData ? path : FileManager.ReduceFileNameToSizeX(filename, 150);

                LogManager.LogDocumentUpdated(connection);

                // The second path saves through the engine from EngineOrDefault, without
                // reopening.
                SaveConnection(engine, connection, reopenAfterSaving: false);
            }
        }

        /// <summary>
        /// Merges a freshly loaded list into engine. Connection.IsLoading is held true for the
        /// whole merge and is cleared in the finally block, even on an early return or an
        /// exception.
        /// </summary>
        internal static void DoMergeConnections(ConnectionEngine engine, Connection[] connectionList, bool mergeToOffline = true)
        {
            try
            {
                Connection.IsLoading = true;

                using (DebugStopwatchManager.Create("PrepareConnectionList", true, ProfilerLevel.Load, false, false, ""))
                {
                    // PrepareConnectionList may return a different array. A null or empty result
                    // ends the merge before the engine is touched.
                    connectionList = PrepareConnectionList(engine, connectionList);
                }

                if (connectionList == null || connectionList.Length == 0)
                {
                    return;
                }

                // Entries are ordered by IntelligentCacheAction, then by ID, so copies of one ID
                // sit next to each other. Among equal IDs, an entry with more than one group whose
                // GroupMain equals its first group gets key 0 and comes first, so it is the copy
                // recorded as first-seen below.
                Connection[] sortedConnectionList = connectionList
                    .Where(c => c != null)
                    .OrderBy(c => c.IntelligentCacheAction)
                    .ThenBy(c => c.ID)
                    .ThenBy(c => c.Groups.Length > 1 && c.GroupMain == c.Groups[0] ? 0 : 1)
                    .ToArray();

                // Bulk mode applies only when the engine list is empty and every entry is Reset.
                // In that case entries are collected and added in one call. Any existing content,
                // or a single non-Reset entry, forces per-entry merging.
                bool canAddRange = engine.InternalConnectionList.Count == 0 && sortedConnectionList.All(c => c.IntelligentCacheAction == IntelligentCacheAction.Reset);

                // Each ID is added on first sight; a failed Add later marks a duplicate.
                // validConnectionsList feeds the bulk add, and mergedConnectionList feeds the
                // single offline sync after the loop.
                var processedConnections = new HashSet<Guid>();
                var validConnectionsList = new List<Connection>();
                var mergedConnectionList = new List<Connection>();

                var dataSource = engine.DataSource;

                using (DebugStopwatch loopStopwatch = DebugStopwatchManager.Create("Loop", true, ProfilerLevel.Load, false, false, ""))
                {
                    // The lookup of existing engine entries by ID is built lazily, on the first
                    // per-entry merge, and reused for every later one.
                    Dictionary<Guid, List<Connection>> groupedConnections = null;
                    // Each stopwatch is resumed and paused around its own step, so its total
                    // covers only that step summed over all iterations.
                    using (DebugStopwatch mergeStopwatch = DebugStopwatchManager.Create("Merge With List", loopStopwatch, false, false, ProfilerLevel.Load, false))
                    using (DebugStopwatch containsStopwatch = DebugStopwatchManager.Create("Merge With List - Contains", loopStopwatch, false, false, ProfilerLevel.Load, false))
                    using (DebugStopwatch offlineStopwatch = DebugStopwatchManager.Create("OfflineManager.SynchronizeToOffline", loopStopwatch, false, false, ProfilerLevel.Load, false))
                    using (DebugStopwatch migrateStopwatch = DebugStopwatchManager.Create("Migrate Connection", loopStopwatch, false, false, ProfilerLevel.Load, false))
                    using (DebugStopwatch initializeStopwatch = DebugStopwatchManager.Create("Initialize", loopStopwatch, false, false, ProfilerLevel.Load, false))
                    {
                        foreach (Connection connection in sortedConnectionList)
                        {
                            if (connection != null)
                            {
                                // Only Reset entries are migrated and initialized; other cache
                                // actions go to the merge as received.
                                if (connection.IntelligentCacheAction == IntelligentCacheAction.Reset)
                                {
                                    migrateStopwatch.Run(false);
                                    MigrationConnectionManager.MigrateConnection(engine, connection);
                                    migrateStopwatch.Pause();

                                    initializeStopwatch.Run(false);
                                    connection.Initialize();

                                    // An expired entry with meta information that still has the
                                    // default status gets the fixed status string below. An entry
                                    // with any other status keeps it.
                                    if (connection.HasMetaInformation && connection.IsExpired && ConnectionStatusManager.IsDefault(connection))
                                    {
                                        connection.Status = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
                                    }

                                    // An empty creator is replaced by the localized unknown label.
                                    if (string.IsNullOrEmpty(connection.CreatedBy))
                                    {
                                        connection.CreatedBy = UIResources.lblUnknown;
                                    }
                                    initializeStopwatch.Pause();
                                }

                                // Outside local transient vault mode, some entries never reach the
                                // engine list. Shared templates and global custom images are
                                // handed to their managers and synced offline when the data source
                                // lacks global vault support. Global repository entries are
                                // skipped.
                                if (dataSource.VaultMode != VaultMode.LocalTransientVault)
                                {
                                    if (!dataSource.IsGlobalVaultSupported)
                                    {
                                        if (connection.SharedTemplate)
                                        {
                                            offlineStopwatch.Run(false);
                                            TemplateManager.LegacyAddTemplate(connection, false);
                                            OfflineManager.SynchronizeToOffline(engine, connection);
                                            offlineStopwatch.Pause();
                                            continue;
                                        }

                                        if (ConnectionDefinitionManager.IsGlobalCustomImage(connection))
                                        {
                                            offlineStopwatch.Run(false);
                                            CustomImageManager.SaveImage(connection, true);
                                            OfflineManager.SynchronizeToOffline(engine, connection);
                                            offlineStopwatch.Pause();
                                            continue;
                                        }
                                    }

                                    // Global repository entries are skipped whether or not the
                                    // data source supports a global vault.
                                    if (RepositoryManager.IsGlobal(connection))
                                    {
                                        continue;
                                    }
                                }

                                // Groups bypass the duplicate check and the bulk list, and are
                                // synced offline one at a time.
                                if (connection.ConnectionType == ConnectionType.Group)
                                {
                                    if (connection.IntelligentCacheAction == IntelligentCacheAction.Reset)
                                    {
                                        // Every Reset group assigns the root, so the last Reset
                                        // group in sort order is the one left in RootConnection.
                                        engine.RootConnection = connection; //Special case, indicate to the CurrentEngine that the root group is available without having to wait for the full list to be merge in Offline manager
                                    }

                                    offlineStopwatch.Run(false);
                                    OfflineManager.SynchronizeToOffline(engine, connection);
                                    offlineStopwatch.Pause();
                                }
                                else if (!processedConnections.Add(connection.ID))
                                {
                                    // The connection is a duplicate
                                    if (canAddRange)
                                    {
                                        // A second or later copy of an ID goes to the bulk list
                                        // but not to mergedConnectionList, so only the first copy
                                        // takes part in the offline sync.
                                        validConnectionsList.Add(connection);
                                    }
                                    else
                                    {
                                        containsStopwatch.Run(false);
                                        // Outside bulk mode a duplicate is merged with
                                        // mergeToOffline false and without the grouped lookup.
                                        MergeWithList(engine, connection, false);
                                        containsStopwatch.Pause();
                                    }
                                }
                                else if (canAddRange)
                                {
                                    // A first occurrence in bulk mode is queued for the engine
                                    // and, when mergeToOffline is set, for the single offline sync
                                    // after the loop.
                                    validConnectionsList.Add(connection);

                                    if (mergeToOffline)
                                    {
                                        mergedConnectionList.Add(connection);
                                    }
                                }
                                else
                                {
                                    mergeStopwatch.Run(false);
                                    if (groupedConnections == null)
                                    {
                                        // Null entries are skipped; each ID maps to every entry
                                        // currently in the engine with that ID.
                                        groupedConnections = engine.InternalConnectionList.List.Where(t => t != null).GroupBy(r => r.ID, r => r).ToDictionary(t => t.Key, f => f.ToList());
                                    }

                                    // First occurrences outside bulk mode pass the caller's
                                    // mergeToOffline and the shared lookup to MergeWithList.
                                    MergeWithList(engine, connection, mergeToOffline, true, groupedConnections);
                                    mergeStopwatch.Pause();
                                }
                            }
                        }
                    }
                }

                // The bulk add happens once after the loop, followed by one offline sync covering
                // all first occurrences.
                if (canAddRange)
                {
                    using (DebugStopwatch fullListStopwatch = DebugStopwatchManager.Create("Merge Full List", true, ProfilerLevel.Load, false, false, ""))
                    {
                        using (DebugStopwatch connectionsStopwatch = DebugStopwatchManager.Create("Connections", fullListStopwatch, false, false, ProfilerLevel.Load, false))
                        {
                            using (DebugStopwatch fullListOfflineStopwatch = DebugStopwatchManager.Create("Offline", fullListStopwatch, false, false, ProfilerLevel.Load, false))
                            {
                                connectionsStopwatch.Run(false);
                                engine.InternalConnectionList.AddRange(validConnectionsList.ToArray());
                                connectionsStopwatch.Pause();

                                if (mergeToOffline)
                                {
                                    fullListOfflineStopwatch.Run(false);
                                    OfflineManager.SynchronizeToOffline(engine, mergedConnectionList.ToArray());
                                    fullListOfflineStopwatch.Pause();
                                }
                            }
                        }
                    }
                }

                Connection[] filteredConnections;
                using (DebugStopwatchManager.Create("Filter", true, ProfilerLevel.Load, false, false, ""))
                {
                    // Private vault mode is set before filtering, so the filters below see
                    // connections with that mode already applied.
                    engine.SetConnectionsPrivateVaultModeIfRequired();

                    // Protected groups are injected before the role and data-source filters run.
                    // They are then extracted using both the unfiltered and the filtered arrays,
                    // so the filters see the injected groups.
                    Connection[] securityConnections = engine.Security.InjectProtectedGroups();
                    filteredConnections = engine.Role.FilterSecurity(securityConnections);
                    filteredConnections = dataSource.ApplyDataSourceFilters(filteredConnections);
                    engine.Security.ExtractProtectedGroups(securityConnections, filteredConnections);
                }

                // The engine is reset and refilled from the filtered array, so the list built
                // above is only the input to filtering, not the final contents.
                // EnsureRootConnectionExists runs after the refill and sees the filtered list.
                engine.Reset(false);
                engine.InternalConnectionList.AddRange(filteredConnections);
                engine.EnsureRootConnectionExists();
            }
            finally
            {
                // Clearing the flag here means an exception in any step above cannot leave
                // Connection.IsLoading set.
                Connection.IsLoading = false;
            }
        }

        /// <summary>
        /// A null engine falls back to the current UI engine. Guid.Empty is ignored, and every
        /// entry with the ID is removed, duplicates included.
        /// </summary>
        internal static void RemoveConnectionByID(Guid id, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }
            if (id == Guid.Empty) return;
            engine.InternalConnectionList.RemoveAll(delegate (Connection c) { return c.ID == id; });
        }

        /// <summary>
        /// Removes in place every non-group connection not marked Delete whose GroupMain lies
        /// within the group's path, and returns true if anything was removed. A null group, or a
        /// null or empty list, returns false.
        /// </summary>
        internal static bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result)
        {
            if (connectionGroup == null || result == null || result.Count == 0)
            {
                return false;
            }

            // The trailing slash makes the final prefix test match whole path segments. For a
            // group of A/B, the entry A/B/C matches, while A/BC fails because A/BC/ does not start
            // with A/B/.
            string group = StringUtils.EnsureTraillingSlash(connectionGroup.GroupMain);
            bool returnValue = false;

            //Remove all connections who have the group
            for (int i = result.Count - 1; i > -1; i--)
            {
                // Walking from the end lets RemoveAt run without shifting the indexes still to be
                // visited.
                Connection conn = result[i];
                // The cheap first-character and StartsWith tests against the group's Group run
                // first, and the slash-normalized comparison against GroupMain decides the match.
                if (conn.IntelligentCacheAction != IntelligentCacheAction.Delete && conn.ConnectionType != ConnectionType.Group &&
                !string.IsNullOrEmpty(conn.GroupMain) && !string.IsNullOrEmpty(connectionGroup.Group) &&
                conn.GroupMain[0] == connectionGroup.Group[0] && conn.GroupMain.StartsWith(connectionGroup.Group, StringComparison.Ordinal) &&
                StringUtils.EnsureTraillingSlash(conn.GroupMain).StartsWith(group, StringComparison.Ordinal))
                {
                    result.RemoveAt(i);
                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Adjusts the connection for the requested open mode before it is opened. It returns false
        /// to cancel the open when custom preparation fails or the credential prompt is declined.
        /// It may rewrite the ref mode to Default.
        /// </summary>
        private static bool ApplyOpenConnectionMode(Connection connection, ref OpenConnectionMode openConnectionMode)
        {
            switch (openConnectionMode)
            {
                case OpenConnectionMode.Custom:
                    {
                        if (!ConnectionTypeManager.PrepareCustomOpen(connection))
                        {
                            return false;
                        }
                        break;
                    }
                case OpenConnectionMode.ConnectWithAlternateHost:
                    {
                        connection.AlternateHostMode = AlternateHostMode.Console;
                        break;
                    }
                case OpenConnectionMode.NoThumbnailClearUserNameAndPasswordThenPromptCredential:
                case OpenConnectionMode.ConnectWithNewCredential:
                case OpenConnectionMode.ConnectAsAnotherUser:
                    {
                        // These three modes clear the stored host credentials and the links to
                        // credential and personal entries, so no saved credential is used for this
                        // open.
                        connection.HostDomain = string.Empty;
                        connection.HostPassword = string.Empty;
                        connection.HostUserName = string.Empty;

                        connection.CredentialConnectionID = string.Empty;
                        connection.PersonalConnectionID = string.Empty;

                        connection.PromptCredentials = true;

                        // Only an RDPConfigured connection with
                        // RDPOpenPromptCredentialHandleByHost enabled keeps PromptCredentials true
                        // and leaves prompting to the host. In every other case this method
                        // prompts itself, switches the mode to Default and applies the typed
                        // values; declining the prompt returns false.
                        if (connection.ConnectionType != ConnectionType.RDPConfigured || !OptionManager.Options.RDPOpenPromptCredentialHandleByHost)
                        {
                            connection.PromptCredentials = false;
                            openConnectionMode = OpenConnectionMode.Default;

                            string username;
                            string domain;
                            string password;
                            if (TryPromptUserLogin(out username, out domain, out password, connection))
                            {
                                connection.HostUserName = username;
                                connection.HostDomain = domain;
                                connection.HostPassword = password;
                            }
                            else
                            {
                                return false;
                            }
                        }

                        break;
                    }
                case OpenConnectionMode.ForceDisableUserSpecific:
                    {
                        connection.DisableUserSpecificSettings = true;
                        break;
                    }
                case OpenConnectionMode.ForceDisableUserSpecificUsedRevealedValuesOnly:
                    {
                        connection.DisableUserSpecificSettings = true;
                        // Besides disabling user-specific settings, this mode and the one at 436
                        // each put a fixed identifier string in CredentialConnectionID.
                        connection.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                        break;
                    }
                case OpenConnectionMode.ForceDisableUserSpecificUsedCurrentGroupedCredential:
                    {
                        connection.DisableUserSpecificSettings = true;
                        // Uses the empty-GUID credential ID and points CredentialConnectionGroup
                        // at the entry's own Group; the next case does exactly the same.
                        connection.CredentialConnectionID = GuidExtensions.EmptyGuidString;
                        connection.CredentialConnectionGroup = connection.Group;
                        break;
                    }
                case OpenConnectionMode.ForceDisableGlobalWithCurrentGroupedCredential:
                    {
                        connection.DisableUserSpecificSettings = true;
                        connection.CredentialConnectionID = GuidExtensions.EmptyGuidString;
                        connection.CredentialConnectionGroup = connection.Group;
                        break;
                    }
                case OpenConnectionMode.ForceDisableUserSpecificUsedRevealedValuesOnlyAndAlreadyProtected:
                    {
                        connection.DisableUserSpecificSettings = true;
                        connection.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                        break;
                    }
                case OpenConnectionMode.PinEmbedded:
                    {
                        connection.PinEmbeddedMode = DefaultBoolean.Yes;
                        break;
                    }
                // The listed modes need no change to the connection. Unlisted values also land
                // here, and the method returns true.
                case OpenConnectionMode.NoThumbnailConnectAsDefault:
                case OpenConnectionMode.NoThumbnailNewSession:
                case OpenConnectionMode.Default:
                case OpenConnectionMode.CloseCurrent:
                case OpenConnectionMode.ConnectInExternalTab:
                case OpenConnectionMode.OpenDocumentAttached:
                case OpenConnectionMode.DuplicateCurrent:
                case OpenConnectionMode.ConnectUsingSmartSizing:
                case OpenConnectionMode.ConnectUsingOriginalSize:
                case OpenConnectionMode.StartTypingCommand:
                case OpenConnectionMode.ConnectInNewWindow:
                case OpenConnectionMode.ConnectInTab:
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Runs only when password and entry histories are not linked. A Certificate entry using a
        /// password list saves the whole list. Other entries first seed an empty history with
        /// OldPassword (flag true), then record the current clear-text host password (flag false).
        /// </summary>
        public static void DoSavePasswordHistory(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (!dataSource.PasswordHistory.ArePasswordAndEntryHistoriesLinked)
            {
                var userInfo = dataSource.Context.User.CurrentLoggedUserName;

                if (connection.ConnectionType == ConnectionType.Certificate && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    connection.MetaInformation.SavePasswordHistory(connection.Credentials.PasswordList, SecurityManager.CurrentWindowsUserName, userInfo);
                }
                else
                {
                    // Seeding only when the history is empty means OldPassword is recorded once,
                    // on the first save that reaches here.
                    if (connection.MetaInformation.PasswordHistory.Length == 0)
                    {
                        connection.MetaInformation.SavePasswordHistory(connection.OldPassword, true, SecurityManager.CurrentWindowsUserName, userInfo);                      
                    }

                    connection.MetaInformation.SavePasswordHistory(ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.ClearTextPassword, null), false, SecurityManager.CurrentWindowsUserName, userInfo);
                }
  
                // Children always get the OldPassword/current-password pair, whatever the parent's
                // type; the password-list case applies only to the parent.
                foreach (Connection child in connection.Children)
                {
                    if (child.MetaInformation.PasswordHistory.Length == 0)
                    {
                        child.MetaInformation.SavePasswordHistory(child.OldPassword, true , SecurityManager.CurrentWindowsUserName, userInfo);
                    }
                    child.MetaInformation.SavePasswordHistory(ConnectionTypeManager.GetHostPassword(child, CredentialResolveMode.ClearTextPassword, null), false, SecurityManager.CurrentWindowsUserName, userInfo);
                }
            }
        }

        /// <summary>
        /// A null connection is a no-op. The clear-text field is set first, then the password
        /// history is recorded, and the group is normalized last.
        /// </summary>
        private static void BeforeSaveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Disable blanks the field, AlwaysSaveClearText stores the resolved host password, and
            // UseExternalSource asks the data source. Null results become empty strings, and any
            // other mode leaves the field unchanged.
            switch (DataSource.ClearTextPasswordMode)
            {
                case ClearTextPasswordMode.Disable:
                    connection.ClearTextPassword = string.Empty;
                    break;
                case ClearTextPasswordMode.AlwaysSaveClearText:                   
                    connection.ClearTextPassword = StringUtils.NullToEmpty(ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.ClearTextPassword, null));                  
                    break;
                case ClearTextPasswordMode.UseExternalSource:
                    connection.ClearTextPassword = StringUtils.NullToEmpty(dataSource.GetClearTextPassword(connection));
                    break;
            }

            DoSavePasswordHistory(dataSource, connection);

            GroupConnectionTypeManager.NormalizeGroup(connection);
        }

        /// <summary>
        /// Returns true to let the open continue; only the confirmation dialog can return false.
        /// The check is skipped, and true returned, when the engine or connection is missing, the
        /// warning is off, logging is unsupported, or the application is offline.
        /// </summary>
        private static bool CheckAlreadyOpened(Connection connection, ConnectionEngine engine = null)
        {
            BaseConnectionDataSource dataSource = DataSource;
            if (engine == null)
            {
                engine = dataSource?.Engine;
            }

            if (engine == null || connection == null || !connection.Events.WarnIfAlreadyOpened || !dataSource.Log.IsSupported || OfflineManager.IsOffline)
            {
                return true;
            }

            // No logged open session for this ID means nothing to warn about.
            ConnectionLogEntity[] openedSession = dataSource.Log.GetOpenedConnectionInfo(engine, connection.ID);
            if (openedSession == null || openedSession.Length == 0)
            {
                return true;
            }

            // Only the first returned session is described, even when several are open.
            string username = openedSession[0].Username;
            string loggedUsername = openedSession[0].LoggedUserName;
            string connectionUsername = openedSession[0].ConnectionUsername;
            string machineName = openedSession[0].MachineName;
            // A missing start time is formatted as the default DateTime value.
            string startdatetime = openedSession[0].StartDateTime.GetValueOrDefault().ToString(FormatManager.GetDateTimeFormat());
            string prompt = openedSession[0].Prompt;
            // The title falls back to ?. With a name it becomes the name plus GroupMain in
            // parentheses, for example Web01 (Servers/Prod).
            string title = "?";
            if (!string.IsNullOrEmpty(connection.Name))
            {
                title = connection.Name;
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    title = title + " (" + connection.GroupMain + ")";
                }
            }

            return ShowConnectionAlreadyOpenedConfirmation(connection, username, loggedUsername, connectionUsername, machineName, startdatetime, prompt, title, engine);
        }

        /// <summary>
        /// Runs the VPN check for a jump host and discards the VpnResult. The finally block leaves
        /// VPN mode Disabled on this connection whether the check succeeds, fails or throws.
        /// </summary>
        private static bool CheckOpenVPNJumpHost(Connection connection)
        {
            try
            {
                VpnResult vpnResult = null;
                return CheckOpenVPN(connection, ref vpnResult);
            }
            finally
            {
                connection.VPN.Mode = VPNMode.Disabled;
            }
        }

        /// <summary>
        /// Returns true only when the user accepts offline mode and the engine really went offline,
        /// which also sets IsReady. Data source settings are loaded from offline storage first, so
        /// PromptForOfflineMode reflects them.
        /// </summary>
        private static bool CheckPromptForOfflineMode(ConnectionEngine engine)
        {
            var dataSource = engine?.DataSource;
            if (dataSource == null)
            {
                return false;
            }

            LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);

            if (!dataSource.PromptForOfflineMode)
            {
                return false;
            }

            // The check is also skipped while DataSourceManager's data-source-change flag is set.
            if (dataSource.HasVerifiedPromptForOfflineMode || DataSourceManager.ChangingDataSourceFromSave_RDMW16784)
            {
                return false;
            }

            // The flag is set before the remaining checks, so the prompt is considered at most
            // once per data source, even when a later check returns false.
            dataSource.HasVerifiedPromptForOfflineMode = true;

            if (dataSource.IsGoingOnline)
            {
                return false;
            }

            if (dataSource.IsOffline)
            {
                return false;
            }

            // Prompting requires offline mode to be available and the offline engine to hold
            // sessions.
            if (!engine.OfflineModeAvailable(true, null) || !dataSource.OfflineEngine.HasSessions)
            {
                return false;
            }

            // Profiling is suspended while the dialog waits for the user, and resumed in the
            // finally block.
            DebugStopwatchManager.Suspend();
            try
            {
                if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToConnectInOfflineMode) == System.Windows.Forms.DialogResult.Yes)
                {
                    OfflineManager.GoOffline(engine, true);

                    // GoOffline is not assumed to succeed, so IsOffline is checked again before
                    // reporting success.
                    if (OfflineManager.IsOffline)
                    {
                        IsReady = true;
                        return true;
                    }
                }
            }
            finally
            {
                DebugStopwatchManager.Resume();
            }

            return false;
        }
    }
}
