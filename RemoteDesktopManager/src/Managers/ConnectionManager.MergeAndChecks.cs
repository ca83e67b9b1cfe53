/*
 * Merges entries loaded from a data source into a connection engine's list, and runs the checks
 * and adjustments made before an entry is opened or saved. DoMergeConnections prepares and orders
 * the incoming entries. It sends shared templates, global images, global repositories and the
 * attached-file root away from the entry list. It then either adds a first full load in one call
 * or merges each entry through MergeWithList, and finally rebuilds the list through the role and
 * data source filters. Other methods change an entry before opening (open modes, gateway host
 * restore) or before saving (clear-text password, password history, group normalization), or ask
 * whether to warn about an opened session or go offline. The static DataSource, each engine's
 * InternalConnectionList and the offline copy kept by OfflineManager are the state these methods
 * share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using KoenZomers.OneDrive.Api.Entities;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;

// ReSharper disable RedundantJumpStatement
// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Picks the log-close mode for an opened session. An embedded result that is still open
        /// asks the type manager for the embedded mode. Otherwise a running external process that
        /// is not SystemManager.Process asks for the external mode. Every other case, including a
        /// closed embedded session whose process has exited, gets None.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogClose(Connection connection, ConnectionResult connectionResult)
        {
            // Missing arguments, and entries excluded from opened sessions, get None before any
            // process is inspected.
            if (connection == null || connectionResult == null || connection.ExludeFromOpenedSession)
                return ConnectionLogCloseMode.None;

            var casted = connectionResult as EmbeddedConnectionResult;
            // A closed embedded result is not returned here; it falls through to the process check
            // below.
            if (casted != null && !casted.IsClosed)
            {
                return ConnectionTypeManager.SupportLogCloseEmbedded(connection.ConnectionType, connection.ConnectionSubType);
            }

            // Reading HasExited or Id on a Process can throw, for instance when the process can't
            // be queried. The exception is only logged at debug level and the method falls back to
            // None.
            try
            {
                // A result whose process ID equals SystemManager.Process's ID is not treated as an
                // external session.
                if (connectionResult.Process != null && !connectionResult.Process.HasExited && connectionResult.Process.Id != SystemManager.Process.Id)
                {
                    return ConnectionTypeManager.SupportLogCloseExternal(connection.ConnectionType, connection.ConnectionSubType);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            return ConnectionLogCloseMode.None;
        }

        /// <summary>
        /// Copies Host and HostPort back from the stored copy of the same entry. This happens only
        /// when a VPN is configured and its application is the gateway; any other entry, or a null
        /// one, is left untouched.
        /// </summary>
        public static void UnprepareDaldevelGatewayVPN(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            if (connection.VPN.Mode == VPNMode.None || connection.VPN.Application != VPNApplication.DaldevelGateway)
            {
                return;
            }

            // Private entries are looked up by ID in the private vault engine, all others in the
            // data source engine.
            var source = connection.IsPrivate
                ? EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.ID)
                : EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID);

            // With no stored copy of the ID, the in-memory host and port are kept as they are.
            if (source == null)
            {
                return;
            }

            connection.Host = source.Host;
            connection.HostPort = source.HostPort;
        }

        /// <summary>
        /// Unseals through the current data source and refreshes the view only when that succeeded;
        /// the data source's result is returned unchanged.
        /// </summary>
        public static bool UnsealEntry(Connection connection)
        {
            var retVal = DataSource.UnsealConnection(connection);
            if (retVal)
            {
                UIManager.RefreshView();
            }

            return retVal;
        }

        /// <summary>
        /// Replaces a document entry's content with the file at path; a null or empty path does
        /// nothing. Blob documents keep the file bytes inside the entry and are saved to the static
        /// DataSource. Other document types are written as an attachment through the entry's own
        /// engine, and only when the type supports attached documents.
        /// </summary>
        public static void UpdateDocument(Connection connection, String path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (connection.Document.DocumentType == DocumentConnectionType.Blob)
            {
                // The whole file is loaded into memory and stored in the entry. Filename keeps
                // only the name part, so "C:\Docs\a.pdf" is stored as "a.pdf".
                connection.Document.Data = FileUtils.ReadAllBytes(path);
                connection.Document.Filename = Path.GetFileName(path);
                LogManager.LogDocumentUpdated(connection);
                SaveConnection(DataSource, connection, null, true, true);
            }
            else
            {
                // The attachment is described by the file path, with an empty string as the second
                // value.
                var data = new EmbeddedDataInfo(path, string.Empty);
                var engine = connection.EngineOrDefault();

                if (ConnectionTypeManager.SupportAttachedDocument(connection))
                {
                    // Filename, the log and the entry save run only after the attachment write
                    // reports success. A failed write therefore leaves the entry as it was.
                    if (DoSaveConnectionPrivateAttachment(engine, connection, data))
                    {
                        string fileName = Path.GetFileName(path);
                        // In AttachedFilePath mode the full path is kept as the file name.
                        // Otherwise the bare file name goes through ReduceFileNameToSizeX with
                        // 150.
                        connection.Document.Filename = connection.Document.DocumentDataMode == DocumentDataMode.AttachedFilePath 
                            ? path 
                            : FileManager.ReduceFileNameToSizeX(fileName, 150);
                        LogManager.LogDocumentUpdated(connection);
                        SaveConnection(engine, connection, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the engine's entries with the list, without the cache merge: null entries are
        /// skipped, an attached-file entry becomes the engine's root and a data source without a
        /// global vault sets its shared templates and global images apart as in the merge, and the
        /// whole list is written to the offline copy.
        /// </summary>
        private static void DoSetConnections(ConnectionEngine engine, Connection[] connectionList)
        {
            // A null list becomes an empty array and null items are dropped, so a null argument
            // empties the engine's list.
            var connections = connectionList?.Where(c => c != null).ToArray() ?? [];
            var dataSource = engine.DataSource;
            // As in the merge: outside an embedded vault, a data source without a global vault reads
            // its shared templates and global images with its entries; they go to the templates and
            // the images, not among the entries.
            var setApart = dataSource.VaultMode != VaultMode.Embedded && !dataSource.IsGlobalVaultSupported;

            // The list is cleared before refilling, so entries not in the new list leave the
            // engine.
            engine.InternalConnectionList.Clear();
            // With several attached-file entries, each one is assigned in turn and the last one
            // stays as root. With none, RootConnection is left unchanged.
            foreach (var root in connections.Where(c => c.ConnectionType == ConnectionType.AttachedFile))
                engine.RootConnection = root;

            var entries = new List<Connection>();
            foreach (var connection in connections.Where(c => c.ConnectionType != ConnectionType.AttachedFile))
            {
                // The shared-template test runs first, so an entry that is both a shared template
                // and a global image goes only to the templates.
                if (setApart && connection.SharedTemplate)
                    TemplateManager.LegacyAddTemplate(connection, false);
                else if (setApart && connection.IsGlobalCustomImage())
                    CustomImageManager.SaveImage(connection, true);
                else
                    entries.Add(connection);
            }

            engine.InternalConnectionList.AddRange(entries.ToArray());
            // The offline copy receives the full filtered input, including the root and the
            // set-apart entries, not only the entries added to the list.
            OfflineManager.SynchronizeToOffline(engine, connections);
        }

        /// <summary>
        /// Merges one entry read through the intelligent cache into the engine's list. The first copy of
        /// an ID in the batch (replaceExisting) removes the entries of that ID the engine held, taken from
        /// existingByID when the caller grouped them; later copies of the ID (the entry shown in other
        /// groups) are added beside it. An entry the data source reports deleted is only removed. With
        /// mergeToOffline the offline copy follows.
        /// </summary>
        private static void MergeWithList(ConnectionEngine engine, Connection connection, bool mergeToOffline, bool replaceExisting = false, Dictionary<Guid, List<Connection>> existingByID = null)
        {
            if (replaceExisting)
            {
                // Without the grouped dictionary, the whole list is scanned on every call.
                // DoMergeConnections builds the dictionary once. A snapshot is enough there
                // because each ID reaches this replacing path only once per batch.
                var existing = existingByID == null
                    ? engine.InternalConnectionList.List.Where(c => c != null && c.ID == connection.ID).ToList()
                    : existingByID.GetValueOrDefault(connection.ID) ?? [];

                // Removal goes by reference, so only the exact objects found before the merge are
                // removed. Copies of the same ID added earlier in this batch stay.
                foreach (var previous in existing)
                    engine.InternalConnectionList.RemoveByReference(previous);
            }

            // A Delete or Remove action only removes. For an ID held twice in the list, a Delete
            // copy with replaceExisting leaves zero entries of that ID.
            if (connection.IntelligentCacheAction is not (IntelligentCacheAction.Delete or IntelligentCacheAction.Remove))
                engine.InternalConnectionList.Add(connection);

            // The offline copy is told about deleted and removed entries too, not only about added
            // ones.
            if (mergeToOffline)
                OfflineManager.SynchronizeToOffline(engine, connection);
        }

        /// <summary>
        /// Sorts the current engine's entries again, after a save changed a name or a group.
        /// </summary>
        private static void ReSortConnections()
        {
            // Does nothing when there is no current data source or engine.
            DataSource?.Engine?.InternalConnectionList.Sort(true);
        }

        /// <summary>
        /// Merges a batch of loaded or cache-changed entries into the engine. It then rebuilds the
        /// engine's list from the role and data source filters and ensures a root entry exists.
        /// mergeToOffline controls whether the merged entries are also written to the offline copy.
        /// </summary>
        internal static void DoMergeConnections(ConnectionEngine engine, Connection[] connectionList, bool mergeToOffline = true)
        {
            try
            {
                // IsLoading stays true for the whole merge and is reset in the finally block. This
                // holds on the early return and on exceptions too.
                Connection.IsLoading = true;
                Connection[] sortedByNullCacheActionConnectionList;

                using (DebugStopwatchManager.Create("PrepareConnectionList"))
                {
                    // A null or empty prepared list ends the method here, before the filter step,
                    // so the engine's list and root are not touched at all.
                    connectionList = PrepareConnectionList(engine, connectionList, true);
                }

                if (connectionList == null || connectionList.Length == 0)
                {
                    return;
                }

                // Entries are ordered by cache action, then by ID so that copies of one ID sit
                // next to each other. Within an ID, the copy whose GroupMain is the first of
                // several groups comes first. For an entry shown in groups A and B, the copy with
                // GroupMain A sorts ahead and becomes the copy that replaces existing entries.
                sortedByNullCacheActionConnectionList = connectionList
                        .Where(c => c != null)
                        .OrderBy(c => c.IntelligentCacheAction)
                        .ThenBy(c => c.ID)
                        .ThenBy(c => c.Groups.Length > 1 && c.GroupMain == c.Groups[0] ? 0 : 1)
                        .ToArray();

                // A full merge applies only when the engine holds nothing and every entry is a
                // plain load. In that case nothing needs replacing, so entries are gathered and
                // added with one AddRange instead of one merge per entry.
                var mergeFullList = engine.InternalConnectionList.Count == 0 && sortedByNullCacheActionConnectionList.All(c => c.IntelligentCacheAction == IntelligentCacheAction.Null);
                // The first copy of an ID added to done takes the replacing path. Later copies of
                // that ID are added beside it.
                var done = new HashSet<Guid>();
                List<Connection> fullList = new List<Connection>();
                List<Connection> synToOfflineConnectionList = new List<Connection>();
                var dataSource = engine.DataSource;

                using (var stopwatchLoop = DebugStopwatchManager.Create("Loop"))
                {
                    // Built lazily on the first replacing merge, from the list as it stood before
                    // any entry of this batch was added.
                    Dictionary<Guid, List<Connection>> preProcessMergeWithList = null;

                    // Each stopwatch adds up the time of one step across all iterations through
                    // Run and Pause, nested under the loop stopwatch.
                    using (var mergeWithListStopwatch2 = DebugStopwatchManager.Create("Merge With List", stopwatchLoop))
                        using (var stopwatch3 = DebugStopwatchManager.Create("Merge With List - Contains", stopwatchLoop))
                            using (var stopwatch4 = DebugStopwatchManager.Create("OfflineManager.SynchronizeToOffline", stopwatchLoop))
                                using (var stopwatch5 = DebugStopwatchManager.Create("Migrate Connection", stopwatchLoop))
                                    using (var stopwatchInitialize = DebugStopwatchManager.Create("Initialize", stopwatchLoop))
                                    {
                                        foreach (Connection connection in sortedByNullCacheActionConnectionList)
                                        {
                                            if(connection == null)
                                                continue;

                                            // Only plain loaded entries are migrated, initialized
                                            // and given default values. Entries carrying a cache
                                            // action skip these steps.
                                            if (connection.IntelligentCacheAction == IntelligentCacheAction.Null)
                                            {
                                                stopwatch5.Run();
                                                MigrationConnectionManager.MigrateConnection(engine, connection);
                                                stopwatch5.Pause();

                                                stopwatchInitialize.Run();
                                                connection.Initialize();

                                                if (connection.HasMetaInformation && connection.IsExpired && connection.IsDefault())
                                                {
                                                    //Expired connection with unknown status are mark as expired
                                                    connection.Status = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
                                                }

                                                // A missing creator is shown with the localized
                                                // "unknown" label.
                                                if (string.IsNullOrEmpty(connection.CreatedBy))
                                                {
                                                    connection.CreatedBy = UIResources.lblUnknown;
                                                }
                                                stopwatchInitialize.Pause();
                                            }

                                            //Check for global vault
                                            if (dataSource.VaultMode != VaultMode.Embedded)
                                            {
                                                // For now, Template and custom image aren't supported anymore in old data source.
                                                if (!dataSource.IsGlobalVaultSupported)
                                                {
                                                    // Without a global vault, a shared template goes to
                                                    // the templates and the offline copy. Its ID is
                                                    // never added to done and it never enters the list.
                                                    if (connection.SharedTemplate)
                                                    {
                                                        stopwatch4.Run();
                                                        TemplateManager.LegacyAddTemplate(connection, false);
                                                        OfflineManager.SynchronizeToOffline(engine, connection);
                                                        stopwatch4.Pause();
                                                        continue;
                                                    }
                                                    // Global custom images are handled the same way:
                                                    // saved as images, synchronized offline, and kept
                                                    // out of the list.
                                                    if (connection.IsGlobalCustomImage())
                                                    {
                                                        stopwatch4.Run();
                                                        CustomImageManager.SaveImage(connection, true);
                                                        OfflineManager.SynchronizeToOffline(engine, connection);
                                                        stopwatch4.Pause();
                                                        continue;
                                                    }
                                                }

                                                // Outside an embedded vault, global repository
                                                // entries are skipped entirely here. They are not
                                                // added to the list and not synchronized offline.
                                                bool isGlobalRepo = RepositoryManager.IsGlobal(connection);

                                                //Special Repo logic for global vault
                                                if (isGlobalRepo)
                                                {
                                                    continue;
                                                }
                                            }

                                            // The attached-file entry never enters the list or the
                                            // done set. A plain load makes it the root; a
                                            // cache-changed copy is only synchronized offline.
                                            if (connection.ConnectionType == ConnectionType.AttachedFile)
                                            {
                                                if (connection.IntelligentCacheAction == IntelligentCacheAction.Null)
                                                {
                                                    engine.RootConnection = connection;
                                                }

                                                stopwatch4.Run();
                                                OfflineManager.SynchronizeToOffline(engine, connection);
                                                stopwatch4.Pause();
                                            }
                                            else if (!done.Add(connection.ID))
                                            {
                                                // A repeated ID is another copy of the same entry.
                                                // It is added without replacing anything and without
                                                // its own offline sync. In a full merge it joins
                                                // fullList but not the offline list.
                                                if (mergeFullList)
                                                {
                                                    fullList.Add(connection);
                                                }
                                                else
                                                {
                                                    stopwatch3.Run();
                                                    MergeWithList(engine, connection, false, false, null);
                                                    stopwatch3.Pause();
                                                }
                                            }
                                            else
                                            {
                                                // The first copy of each ID is the only one that
                                                // replaces existing entries and carries the offline
                                                // synchronization.
                                                if (mergeFullList)
                                                {
                                                    fullList.Add(connection);

                                                    if (mergeToOffline)
                                                    {
                                                        synToOfflineConnectionList.Add(connection);
                                                    }
                                                }
                                                else
                                                {
                                                    mergeWithListStopwatch2.Run();
                                                    // The grouping by ID is built once per merge, not
                                                    // per entry. Null list items are left out of it.
                                                    preProcessMergeWithList ??= engine.InternalConnectionList.List
                                                        .Where(t => t != null).GroupBy(t => t.ID, r => r).ToDictionary(t => t.Key, f => f.ToList());
                                                    MergeWithList(engine, connection, mergeToOffline, true, preProcessMergeWithList);
                                                    mergeWithListStopwatch2.Pause();
                                                }
                                            }
                                        }
                                    }
                }

                // A full merge adds all gathered entries at once and sends only the first copy of
                // each ID to the offline copy.
                if (mergeFullList)
                {
                    using (var stopwatchFullList = DebugStopwatchManager.Create("Merge Full List"))
                    {
                       using (var stopwatch3 = DebugStopwatchManager.Create("Connections", stopwatchFullList))
                       using (var stopwatch4 = DebugStopwatchManager.Create("Offline", stopwatchFullList))
                       {
                           stopwatch3.Run();
                           engine.InternalConnectionList.AddRange(fullList.ToArray());
                           stopwatch3.Pause();

                           if (mergeToOffline)
                           {
                               stopwatch4.Run();
                               OfflineManager.SynchronizeToOffline(engine, synToOfflineConnectionList.ToArray());
                               stopwatch4.Pause();
                           }
                       }
                    }
                }

                // This step runs in both merge modes, after the entry list is complete.
                using (DebugStopwatchManager.Create("Filter"))
                {
                    // The private vault mode is applied to the engine's entries before security
                    // filtering.
                    engine.SetConnectionsPrivateVaultModeIfRequired();

                    // The protected-group content goes through the role's security filter and then
                    // the data source's own filters. It is then passed with the filtered result to
                    // ExtractProtectedGroups.
                    var protectedGroupsContent = engine.Security.InjectProtectedGroups();

                    var filteredConnectionList = engine.Role.FilterSecurity(protectedGroupsContent);
                    filteredConnectionList = dataSource.ApplyDataSourceFilters(filteredConnectionList);

                    engine.Security.ExtractProtectedGroups(protectedGroupsContent, filteredConnectionList);

                    // The filtered entries are added back only after engine.Reset, which runs once
                    // filtering has finished with the engine's content.
                    engine.Reset();
                    engine.InternalConnectionList.AddRange(filteredConnectionList);
                }

                // The root check runs last, on the list as it stands after filtering.
                engine.EnsureRootConnectionExists();

            }
            finally
            {
                Connection.IsLoading = false;
            }
        }

        /// <summary>
        /// Removes every copy of the ID, one per group it appears in. The current UI engine is used
        /// when none is given, and an empty Guid removes nothing.
        /// </summary>
        internal static void RemoveConnectionByID(Guid id, ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            if (id == Guid.Empty)
                return;

            engine.InternalConnectionList.RemoveAll(x => x.ID == id);
        }

        /// <summary>
        /// Removes from result, in place, the entries inside the folder of connectionGroup, and
        /// reports whether any were removed. A null group, a null list or an empty list returns
        /// false. Entries with the Disable cache action and attached-file entries are always kept.
        /// </summary>
        internal static bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result)
        {
            if (connectionGroup == null || result == null || result.Count == 0)
            {
                return false;
            }

            var groupMainSlash = connectionGroup.GroupMain.EnsureTraillingSlash();
            string s = connectionGroup.Group;
            bool atLeastOne = false;

            // The loop walks backwards so that RemoveAt never shifts an item that has not been
            // visited yet.
            for (var i = result.Count - 1; i > -1; i--)
            {
                var connection = result[i];
                // The first-character compare is a quick reject ahead of the two StartsWith tests.
                // Adding the trailing slash keeps sibling folders out: for a group "Servers", an
                // entry in "Servers" + separator + "Web" matches, while one in "ServersOld" does
                // not.
                if (connection.IntelligentCacheAction != IntelligentCacheAction.Disable && connection.ConnectionType != ConnectionType.AttachedFile && !string.IsNullOrEmpty(connection.GroupMain)
                    && !string.IsNullOrEmpty(s) && connection.GroupMain[0] == s[0] && connection.GroupMain.StartsWith(s, StringComparison.Ordinal)
                    && connection.GroupMain.EnsureTraillingSlash().StartsWith(groupMainSlash, StringComparison.Ordinal))
                {
                    result.RemoveAt(i);
                    atLeastOne = true;
                }
            }

            return atLeastOne;
        }

        #region Open Connection

        /// <summary>
        /// Process an openConnectionMode command like OpenConnectionMode.OpenWithCredential or OpenConnectionMode.OpenWithEmptyCredential
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="openConnectionMode"></param>
        /// <returns></returns>
        private static bool ApplyOpenConnectionMode(Connection connection, ref OpenConnectionMode openConnectionMode)
        {
            // Returning false cancels the open. The mode is passed by ref because the credential
            // cases can switch it to Normal for the caller.
            switch (openConnectionMode)
            {
                case OpenConnectionMode.AlternateOpenMode:
                    {
                        // A custom open that its type manager refuses stops the open.
                        if (!ConnectionTypeManager.PrepareCustomOpen(connection))
                        {
                            return false;
                        }

                        break;
                    }
                case OpenConnectionMode.Administrator:
                    {
                        connection.AlternateHostMode = AlternateHostMode.OverrideCredententials;
                        break;
                    }
                case OpenConnectionMode.EmbeddedClickAndConnect:
                case OpenConnectionMode.Reconnect:
                case OpenConnectionMode.OpenWithCredential:
                    {
                        // All stored credentials and credential links are cleared first, so the
                        // open never falls back to the entry's saved credentials.
                        connection.HostDomain = string.Empty;
                        connection.HostPassword = string.Empty;
                        connection.HostUserName = string.Empty;
                        connection.CredentialConnectionID = string.Empty;
                        connection.PersonalConnectionID = string.Empty;
                        connection.PromptCredentials = true;

                        // For Remote Desktop with host-handled prompting, PromptCredentials stays
                        // true and the mode is kept. Every other case prompts here, continues in
                        // Normal mode with the typed values, and stops if the prompt is cancelled.
                        if (connection.ConnectionType != ConnectionType.RemoteDesktop || !OptionManager.Options.RDPOpenPromptCredentialHandleByHost)
                        {
                            connection.PromptCredentials = false;
                            openConnectionMode = OpenConnectionMode.Normal;

                            if (!TryPromptUserLogin(out var username, out var domain, out var password, connection))
                            {
                                return false;
                            }

                            connection.HostUserName = username;
                            connection.HostDomain = domain;
                            connection.HostPassword = password;
                        }

                        break;
                    }
                case OpenConnectionMode.AskCredentialsPerConnection:
                    {
                        connection.DisableUserSpecificSettings = true;
                        break;
                    }

                case OpenConnectionMode.LocalWindowsRestrictedAdmin:
                    {
                        connection.DisableUserSpecificSettings = true;
                        // A fixed credential ID string is assigned, and user-specific settings are
                        // disabled.
                        connection.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                        break;
                    }

                case OpenConnectionMode.UseGroupCredential:
                    {
                        connection.DisableUserSpecificSettings = true;
                        // UseGroupCredential and UseGroupCredentialAsk set the same fields here:
                        // an empty-GUID credential ID plus the entry's own group as credential
                        // group.
                        connection.CredentialConnectionID = GuidExtensions.EmptyGuidString;
                        connection.CredentialConnectionGroup = connection.Group;
                        break;
                    }

                case OpenConnectionMode.UseGroupCredentialAsk:
                    {
                        connection.DisableUserSpecificSettings = true;
                        connection.CredentialConnectionID = GuidExtensions.EmptyGuidString;
                        connection.CredentialConnectionGroup = connection.Group;
                        break;
                    }

                case OpenConnectionMode.ConnectionGroupShared:
                    {
                        connection.DisableUserSpecificSettings = true;
                        connection.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
                        break;
                    }

                case OpenConnectionMode.Pin:
                    {
                        connection.PinEmbeddedMode = DefaultBoolean.True;
                        break;
                    }

                // These modes need no change here. They, and any mode with no case, return true
                // with the entry untouched.
                case OpenConnectionMode.PurgeHistory:
                case OpenConnectionMode.AuthAgent:
                case OpenConnectionMode.DisableAutoPlay:
                case OpenConnectionMode.ExpiringSession:
                case OpenConnectionMode.DisableWindowsKey:
                case OpenConnectionMode.HyperV:
                case OpenConnectionMode.ControlMaster:
                case OpenConnectionMode.ClearCache:
                case OpenConnectionMode.ExpiringJITSession:
                case OpenConnectionMode.DisableClipboard:
                    {
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Set last settings for pasword history after other pasword are set
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="connection"></param>
        public static void DoSavePasswordHistory(BaseConnectionDataSource dataSource, Connection connection)
        {
            // When password and entry histories are linked, nothing is recorded by this method.
            if (!dataSource.PasswordHistory.ArePasswordAndEntryHistoriesLinked)
            {
                string userName = dataSource.Context.User.CurrentLoggedUserName;

                // A password-list credential records its whole list. Other entries record the old
                // password first only when their history is still empty, then the current host
                // password. A new entry therefore gets two records.
                if (connection.ConnectionType == ConnectionType.Credential &&
                    connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    connection.MetaInformation.SavePasswordHistory(connection.Credentials.PasswordList, SecurityManager.CurrentWindowsUserName, userName);
                }
                else
                {
                    if (connection.MetaInformation.PasswordHistory.Length == 0)
                    {
                        //save previously saved password
                        connection.MetaInformation.SavePasswordHistory(connection.OldPassword, true, SecurityManager.CurrentWindowsUserName, userName);
                    }

                    connection.MetaInformation.SavePasswordHistory(connection.GetHostPassword(), false, SecurityManager.CurrentWindowsUserName, userName);
                }

                // Each child entry follows the same empty-history rule on its own, whatever the
                // parent's credential type.
                foreach (var subConnection in connection.Children)
                {
                    if (subConnection.MetaInformation.PasswordHistory.Length == 0)
                    {
                        //save previously saved password
                        subConnection.MetaInformation.SavePasswordHistory(subConnection.OldPassword, true, SecurityManager.CurrentWindowsUserName, userName);
                    }

                    subConnection.MetaInformation.SavePasswordHistory(subConnection.GetHostPassword(), false, SecurityManager.CurrentWindowsUserName, userName);
                }
            }
        }

        /// <summary>
        /// Prepares an entry for saving: it sets ClearTextPassword, records password history, then
        /// normalizes the group. The mode is read from the static DataSource, while
        /// ClearTextFromSource asks the dataSource argument. Modes not listed leave
        /// ClearTextPassword as it was, and a null entry is skipped.
        /// </summary>
        private static void BeforeSaveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            switch (DataSource.ClearTextPasswordMode)
            {
                case ClearTextPasswordMode.Hide:
                    {
                        connection.ClearTextPassword = string.Empty;
                        break;
                    }
                case ClearTextPasswordMode.ClearTextRecomputed:
                    {
                        // NullToEmpty stores an empty string instead of null when no password
                        // resolves.
                        connection.ClearTextPassword = connection.GetHostPassword(CredentialResolveMode.Full).NullToEmpty();
                        break;
                    }
                case ClearTextPasswordMode.ClearTextFromSource:
                    {
                        connection.ClearTextPassword = dataSource.GetClearTextPassword(connection).NullToEmpty();
                        break;
                    }
            }

            DoSavePasswordHistory(dataSource, connection);
            connection.NormalizeGroup();
        }

        /// <summary>
        /// Returns true when the open may go on. That happens without a prompt when there is no
        /// engine or entry, the warning is off, the log is unsupported, the application is offline,
        /// or no opened session is reported. Otherwise only the first reported session is shown,
        /// and the user's answer is returned.
        /// </summary>
        private static bool CheckAlreadyOpened(Connection connection, ConnectionEngine engine = null)
        {
            BaseConnectionDataSource dataSource = DataSource;

            if(engine == null)
                engine = dataSource?.Engine;

            if (engine == null || connection == null || !connection.Events.WarnIfAlreadyOpened || !dataSource.Log.IsSupported || OfflineManager.IsOffline)
            {
                return true;
            }

            var result = dataSource.Log.GetOpenedConnectionInfo(engine, connection.ID);

            if (result == null || result.Length == 0)
            {
                return true;
            }

            string username = result[0].Username;
            string loggedUserName = result[0].LoggedUserName;
            string connectionUserName = result[0].ConnectionUsername;
            string machineName = result[0].MachineName;
            // A missing start date formats as the default DateTime value.
            string dateTime = result[0].StartDateTime.GetValueOrDefault().ToString(FormatManager.GetDateTimeFormat(false));
            string prompt = result[0].Prompt;

            // The name shown is "?" for an unnamed entry, or for example "Web01 (Servers)" when
            // GroupMain is set.
            string connectionName = "?";
            if (!string.IsNullOrEmpty(connection.Name))
            {
                connectionName = connection.Name;

                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    connectionName += " (" + connection.GroupMain + ")";
                }
            }

            return ShowConnectionAlreadyOpenedConfirmation(connection, username, loggedUserName, connectionUserName,
                machineName, dateTime, prompt, connectionName, engine);
        }

        /// <summary>
        /// Runs the VPN check with a fresh result. The finally block sets VPN.Mode to None
        /// afterwards, even if the check throws, so later steps see no VPN on this jump host entry.
        /// </summary>
        private static bool CheckOpenVPNJumpHost(Connection connection)
        {
            try
            {
                VpnResult result = null;
                return CheckOpenVPN(connection, ref result);
            }
            finally
            {
                connection.VPN.Mode = VPNMode.None;
            }
        }

        /// <summary>
        /// Returns true only when the user accepts and going offline actually took effect; in that
        /// case IsReady is also set.
        /// </summary>
        private static bool CheckPromptForOfflineMode(ConnectionEngine engine)
        {
            var dataSource = engine?.DataSource;
            if (dataSource == null)
            {
                return false;
            }

            // Data source settings are loaded from the offline copy, when not yet loaded, before
            // PromptForOfflineMode is read.
            LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);

            if (!dataSource.PromptForOfflineMode)
            {
                return false;
            }

            if (dataSource.HasVerifiedPromptForOfflineMode || DataSourceManager.ChangingDataSourceFromSave_RDMW16784)
            {
                return false;
            }

            // The flag is set before the remaining checks. The question is therefore considered at
            // most once per data source, even when a later check returns false.
            dataSource.HasVerifiedPromptForOfflineMode = true;

            if (dataSource.IsGoingOnline || dataSource.IsOffline)
            {
                return false;
            }

            // The question is offered only when the offline mode is available and the offline
            // engine already holds sessions.
            if (!engine.OfflineModeAvailable(true) || !dataSource.OfflineEngine.HasSessions)
            {
                return false;
            }

            //Need to make sure the profiler have the correct line
            DebugStopwatchManager.Suspend(null);
            // Profiling is suspended while the modal question waits, and resumed in the finally
            // block even if going offline throws.
            try
            {
                if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToConnectInOfflineMode) == DialogResult.Yes)
                {
                    OfflineManager.GoOffline(engine, true);

                    // GoOffline may leave the application online, so IsOffline is checked before
                    // the method reports success.
                    if (OfflineManager.IsOffline)
                    {
                        IsReady = true;
                        return true;
                    }
                }
            }
            finally
            {
                DebugStopwatchManager.Resume(null);
            }
            return false;
        }

        #endregion
    }
}
