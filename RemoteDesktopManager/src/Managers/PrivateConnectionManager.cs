/*
 * Keeps a private-vault companion data source for each main data source and loads and searches
 * that vault's entries. A static dictionary, guarded by a lock, caches each companion under the
 * main data source's ID; GetPrivateDataSource builds it on demand and replaces it once it is
 * disposed or no longer matches. Refresh loads the private engine through ConnectionManager,
 * stores the cache ID, saves an offline copy and reloads after a migration, with a static flag
 * blocking nested refreshes. Connections and FindConnectionIDByName call Refresh first when the
 * engine isn't loaded, then read from Engine. GetConnectionByName turns a variable-expanded name
 * into an entry and falls back to a selection dialog according to the user's options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PrivateConnectionManager
    {
        public const string GroupPrefix = "(PrivateVault)\\";

        /// <summary>
        /// Keyed by the main data source's ID, not the private one's. Entries are overwritten by
        /// GetPrivateDataSource, emptied by ClearDataSources and removed one at a time by
        /// RemoveFromDictionary.
        /// </summary>
        private static readonly Dictionary<Guid, BaseConnectionDataSource> privateDataSources = new();
        /// <summary>
        /// Every read and write of privateDataSources in this class happens inside a lock on this
        /// object.
        /// </summary>
        private static readonly object privateDataSourcesLock = new();
        /// <summary>
        /// True while Refresh runs, so a nested Refresh, for example one reached through the
        /// Connections getter during loading, returns at once. It is read and written without the
        /// lock.
        /// </summary>
        private static bool loading;
        /// <summary>
        /// One instance is shared by every data source whose user ID is null. It is reconfigured on
        /// each such call and is never stored in privateDataSources.
        /// </summary>
        private static NoUserVaultConnectionDataSource tempNotLoggedPrivateDataSource;

        public class Mapping
        {
            public Guid OldID { get; set; }
            public Guid NewID { get; set; }
        }

        /// <summary>
        /// Lookups scan the list in insertion order, and duplicates are allowed. If old ID A is
        /// added with B and then with C, TryGetNewID(A) gives B.
        /// </summary>
        public class MappingList : IEnumerable<Mapping>
        {
            private readonly List<Mapping> mappingList = new();

            public void Add(Guid oldID, Guid newID)
            {
                this.mappingList.Add(new Mapping
                {
                    OldID = oldID,
                    NewID = newID,
                });
            }

            public IEnumerator<Mapping> GetEnumerator()
            {
                return this.mappingList.GetEnumerator();
            }

            /// <summary>
            /// Returns false with Guid.Empty when no pair has this old ID, so callers must check
            /// the result before using newID.
            /// </summary>
            public bool TryGetNewID(Guid oldID, out Guid newID)
            {
                var mapping = this.mappingList.FirstOrDefault(x => x.OldID == oldID);
                if (mapping == null)
                {
                    newID = Guid.Empty;
                    return false;
                }

                newID = mapping.NewID;
                return true;
            }

            /// <summary>
            /// The reverse of TryGetNewID: it matches on NewID and returns the first pair's OldID.
            /// </summary>
            public bool TryGetOldID(Guid newID, out Guid oldID)
            {
                var mapping = this.mappingList.FirstOrDefault(x => x.NewID == newID);
                if (mapping == null)
                {
                    oldID = Guid.Empty;
                    return false;
                }

                oldID = mapping.OldID;
                return true;
            }

            global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
            {
                return this.mappingList.GetEnumerator();
            }
        }


        /// <summary>
        /// Returns the selected entry's ID string, or null when the dialog returns no entry. The
        /// title, the add-new option and the jump-host filter apply only when isJumpPrompt is true;
        /// showOnlyJumpHosts is ignored otherwise.
        /// </summary>
        public static string BrowseSessions(List<Connection> connectionList, bool isJumpPrompt = false, bool showOnlyJumpHosts = false)
        {
            string title = null;
            bool showAddNew = false;
            Connection[] connections = connectionList.ToArray();
            if (isJumpPrompt)
            {
                title = UIResources.lblMatchingEntrieslist;
                showAddNew = true;
                if (showOnlyJumpHosts)
                {
                    connections = connections.Where(c => c.MetaInformation.IsJumpHost).ToArray();
                }
            }
            var entry = UIService.ShowSelectEntry(connections, showAddNew, title);
            return entry?.IDString;
        }

        private static string BrowseCredentials(List<Connection> connectionList)
        {
            // Same contract as BrowseSessions: null means nothing was chosen.
            var entry = ActionService.BrowseCredentials(connectionList.ToArray());
            return entry?.IDString;
        }

        /// <summary>
        /// Builds a new Guid from a fixed literal on each read. It is passed as the vault ID when
        /// the shared not-logged-in data source is configured.
        /// </summary>
        private static Guid TEMP_USER_ID => new("DBCEE967-6B0F-47B7-903F-533FFA3441C6");

        #region Properties


        /// <summary>
        /// Returns an empty array when the private vault isn't supported, and loads the engine on
        /// first use. The internal list is sorted in place except during a batch on the private
        /// data source. The caller gets a copy, not the live list.
        /// </summary>
        public static Connection[] Connections
        {
            get
            {
                if (!IsSupported())
                {
                    return Array.Empty<Connection>();
                }
                if (!IsLoaded)
                {
                    Refresh();
                }

                if (PrivateDataSource == null || !PrivateDataSource.IsInBatch)
                {
                    Engine.InternalConnectionList.Sort();
                }

                return Engine.InternalConnectionList.ToArray();
            }
        }

        /// <summary>
        /// Flattens one level: every top-level entry first, then the sorted children of each entry
        /// that has legacy children, in parent order. It reads Engine.Connections directly, so
        /// unlike Connections it never triggers Refresh.
        /// </summary>
        public static Connection[] ConnectionWithSubConnections
        {
            get
            {
                var connectionList = new List<Connection>();
                var connections = Engine.Connections;
                connectionList.AddRange(connections);
                foreach (var connection in connections.Where(connection => connection.HasChildrenLegacy))
                {
                    connectionList.AddRange(connection.GetChildrenSorted());
                }

                return connectionList.ToArray();
            }
        }

        public static ConnectionEngine Engine => EngineCurrencyManager.PrivateVaultEngine;

        /// <summary>
        /// True only in user view mode, with a data source engine whose settings don't disable the
        /// private vault and whose security supports it. The user-access check runs only when
        /// restrictions are supported, and it fails only on an explicit false; a null user entity
        /// passes.
        /// </summary>
        public static bool IsCurrent
        {
            get
            {
                if (UIManager.ViewMode != ViewMode.User)
                    return false;

                ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
                if (engine == null)
                    return false;

                if (engine.DataSourceSettings.DisablePrivateVault)
                    return false;

                if ((engine.DataSource?.IsUserVaultRestrictionSupported ?? false) && engine.Context.User.UserEntity?.UserSecurity.HasUserVaultAccess == false)
                    return false;

                return engine.DataSource?.Security.IsPrivateVaultSupported ?? false;
            }
        }

        public static bool IsLoaded => Engine?.IsLoaded ?? false;

        /// <summary>
        /// Also needs the main ConnectionManager to be ready, and a signed-in session when the
        /// private source is online-drive based.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                var privateDataSource = PrivateDataSource;

                if (privateDataSource == null)
                    return false;

                if (!ConnectionManager.IsReady)
                    return false;

                if (privateDataSource is DaldevelOnlineDriveConnectionDataSource doDataSource && !doDataSource.IsLogged)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Each read goes through GetPrivateDataSource, which may create and cache a new companion.
        /// </summary>
        public static BaseConnectionDataSource PrivateDataSource => GetPrivateDataSource(ConnectionManager.DataSource);


        #endregion

        /// <summary>
        /// Cleans each cached companion before the dictionary is emptied.
        /// </summary>
        public static void ClearDataSources()
        {
            lock (privateDataSourcesLock){
                privateDataSources.Values.ForEach(d =>
                {
                    d.Clean();
                });
                privateDataSources.Clear();
            }
        }

        /// <summary>
        /// Returns null when the private vault isn't supported. Otherwise every match is collected,
        /// and the choice between exact and partial matches is left to PrivateSearchStringResult.
        /// </summary>
        public static PrivateSearchStringResult FindConnectionIDByName(PrivateVaultSearchParameter parameter)
        {
            if (!IsSupported(Engine.DataSource))
                return null;

            if (!IsLoaded)
                Refresh(Engine.DataSource);

            // This changes the caller's parameter object. With an empty search string, every name
            // starts with it, so each filtered entry becomes at least a partial match.
            parameter.SearchString ??= string.Empty;

            var connectionsMatching = Engine.Connections.Where(c =>
            {
                // A null or empty filter array accepts every value, and the VPN check applies only
                // when VPNApplication has a value.
                if (ArrayUtils.IsNullOrEmpty(parameter.ConnectionTypes) || parameter.ConnectionTypes.Contains(c.ConnectionType))
                {
                    if (ArrayUtils.IsNullOrEmpty(parameter.CredentialResolverTypes) ||
                        parameter.CredentialResolverTypes.Contains(c.Credentials.CredentialType))
                    {
                        return !parameter.VPNApplication.HasValue || VPNManager.IsLinkableVPN(c, parameter.VPNApplication);
                    }
                }

                return false;
            }).ToArray();

            var searchResults = new List<(string ConnectionID, PrivateSearchStringResultType TypeResult)>();

            foreach (var connection in connectionsMatching)
            {
                if (string.Equals(connection.Name, parameter.SearchString, StringComparison.OrdinalIgnoreCase))
                {
                    searchResults.Add((connection.IDString, PrivateSearchStringResultType.ExactMatch));
                }
                else if (connection.Name.StartsWith(parameter.SearchString, StringComparison.OrdinalIgnoreCase))
                {
                    searchResults.Add((connection.IDString, PrivateSearchStringResultType.PartialMatch));
                }

                // Children are checked whether or not their parent's name matched, but only under
                // parents that passed the filters; the children themselves are not filtered.
                foreach (var child in connection.Children)
                {
                    if (string.Equals(child.Name, parameter.SearchString, StringComparison.OrdinalIgnoreCase))
                    {
                        searchResults.Add((child.IDString, PrivateSearchStringResultType.ExactMatch));
                    }
                    else if (child.Name.StartsWith(parameter.SearchString, StringComparison.OrdinalIgnoreCase))
                    {
                        searchResults.Add((child.IDString, PrivateSearchStringResultType.PartialMatch));
                    }
                }
            }

            return new PrivateSearchStringResult(searchResults);
        }

        /// <summary>
        /// Variables in SearchString are expanded in place, using the given connection. A null ID
        /// means the search was cancelled; an empty string or the empty-GUID string means nothing
        /// was found, and the user option decides what follows.
        /// </summary>
        public static Connection GetConnectionByName(Connection connection, PrivateVaultSearchParameter parameter)
        {
            parameter.SearchString = VariableManager.ReplaceVariables(parameter.SearchString, connection, 0);

            var match = FindConnectionIDByName(parameter);
            var connID = match?.GetConnectionID(true, true, true);

            if (connID == null)
                throw new UserCancelConnectionException();

            // Message when no id is found and if allow, open browse sessions
            if (connID == string.Empty || connID == GuidExtensions.EmptyGuidString)
            {
                switch (OptionManager.Options.EmptyUserVaultSearchPromptForCredentials)
                {
                    case EmptyUserVaultSearchPromptForCredentials.Never:
                        break;
                    // When the user answers Yes, this case shares the Always body. On No, matching
                    // goes on to the plain Prompt case, which throws a cancel exception.
                    case EmptyUserVaultSearchPromptForCredentials.Prompt when
                        UIManager.ShowYesNoQuestionMessage(
                            string.Format(MsgResources.UnableToFindThePrivateVaultEntryXDoYouWantToSelectAnotherEntry, parameter.SearchString)) ==
                        DialogResult.Yes :
                    case EmptyUserVaultSearchPromptForCredentials.Always:
                        // Same filters as FindConnectionIDByName, applied to top-level entries of
                        // the private vault engine only.
                        var connectionList = EngineCurrencyManager.PrivateVaultEngine.Connections.Where(c =>
                        {
                            if (ArrayUtils.IsNullOrEmpty(parameter.ConnectionTypes) || parameter.ConnectionTypes.Contains(c.ConnectionType))
                            {
                                if (ArrayUtils.IsNullOrEmpty(parameter.CredentialResolverTypes) ||
                                    parameter.CredentialResolverTypes.Contains(c.Credentials.CredentialType))
                                {
                                    return !parameter.VPNApplication.HasValue || VPNManager.IsLinkableVPN(c, parameter.VPNApplication);
                                }
                            }

                            return false;
                        }).ToList();

                        // Opened in jump-prompt mode, so the title and add-new option appear, but
                        // jump hosts aren't filtered.
                        connID = BrowseSessions(connectionList, true);
                        if (connID == null)
                        {
                            throw new UserCancelConnectionException();
                        }

                        break;
                    case EmptyUserVaultSearchPromptForCredentials.Prompt:
                        throw new UserCancelConnectionException();
                    default:
                        // Option values not listed above end the lookup with null.
                        return null;
                }
            }

            // The Never case leaves connID empty, so it also ends here with null. The final lookup
            // goes through the data source engine.
            return connID is "" or GuidExtensions.EmptyGuidString ? null : EngineCurrencyManager.DataSourceEngine.FindConnection(connID);
        }

        /// <summary>
        /// A cached companion is reused when it isn't disposed and, for the RDM vault type, when
        /// its repository ID equals the parent's private vault ID. Otherwise the code falls through
        /// and overwrites the cache entry.
        /// </summary>
        public static BaseConnectionDataSource GetPrivateDataSource(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return null;
            lock (privateDataSourcesLock)
            {
                if (privateDataSources.TryGetValue(dataSource.ID, out var currentDataSource) && currentDataSource is { IsDisposed: false })
                {
                    if (dataSource.PrivateVaultConnectionTypeResolved != PrivateVaultConnectionType.RDM)
                        return currentDataSource;

                    if (currentDataSource.RepositoryID.ToGuid() == dataSource.GetPrivateVaultID())
                        return currentDataSource;
                }
            }

            // With no logged-in user, the shared placeholder is returned under the temporary user
            // ID, and the cache is left untouched.
            if (dataSource.Context.User.UserID == null)
            {
                tempNotLoggedPrivateDataSource ??= new NoUserVaultConnectionDataSource();
                tempNotLoggedPrivateDataSource.ConfigureVaultMode(dataSource, TEMP_USER_ID);
                return tempNotLoggedPrivateDataSource;
            }

            // A placeholder is cached under the parent's ID if the vault is unsupported or
            // disabled, or if user-vault access isn't explicitly true. A null user, entity or
            // security object counts as no access.
            if (!dataSource.Security.IsPrivateVaultSupported ||
                dataSource.Context.DataSourceSettings.DisablePrivateVault ||
                dataSource.Context.User?.UserEntity?.UserSecurity?.HasUserVaultAccess != true)
            {
                var noUserVaultDataSource = new NoUserVaultConnectionDataSource();
                noUserVaultDataSource.ConfigureVaultMode(dataSource, dataSource.ID);
                lock (privateDataSourcesLock)
                {
                    privateDataSources[dataSource.ID] = noUserVaultDataSource;
                    return privateDataSources[dataSource.ID];
                }
            }

            lock (privateDataSourcesLock)
            {
                privateDataSources[dataSource.ID] = dataSource.CreateUserVaultDataSource();
                return privateDataSources[dataSource.ID];
            }
        }

        public static Image GetRepositoryImage(int size)
        {
            return ImageResources.GetSvgImage(SvgNames.PrivateVaultRepository, ImagePaletteManager.DefaultColor, size);
        }

        /// <summary>
        /// Whether the entry belongs to a private vault.
        /// </summary>
        public static bool IsPrivateConnection(Connection connection) => connection?.IsPrivate == true;

        /// <summary>
        /// A null argument falls back to the current main data source. A source already in
        /// user-vault mode is accepted before any settings or access checks.
        /// </summary>
        public static bool IsSupported(BaseConnectionDataSource dataSource = null)
        {
            dataSource ??= ConnectionManager.DataSource;

            if (dataSource == null)
                return false;

            if (dataSource.UserVaultMode)
                return true;

            if (dataSource.Context.DataSourceSettings.DisablePrivateVault)
                return false;

            if (dataSource.IsUserVaultRestrictionSupported)
            {
                if (dataSource.Context.User.UserEntity?.UserSecurity.HasUserVaultAccess == false)
                    return false;
            }

            return dataSource.Security.IsPrivateVaultSupported;
        }

        public static void Refresh(ConnectionEngine engine) => Refresh(engine?.DataSource);

        /// <summary>
        /// A null argument resolves to PrivateDataSource and its engine. The outer finally resets
        /// loading on every exit, including the early return for unsupported or not-ready states.
        /// </summary>
        public static void Refresh(BaseConnectionDataSource dataSource = null)
        {
            if (loading)
                return;

            dataSource ??= PrivateDataSource;
            var engine = dataSource?.Engine;

            loading = true;

            var loaded = false;

            try
            {
                if (!IsSupported(dataSource)
                    || !ConnectionManager.IsReadyOrOffline())
                {
                    return;
                }

                var impactsInterface = false;

                try
                {
                    if (engine == EngineCurrencyManager.CurrentUIEngine)
                    {
                        LogManager.LogDebug(ProfileManager.CLEAR);
                    }

                    using var sw = DebugStopwatchManager.Create("PrivateConnectionManager.Refresh");
                    try
                    {
                        if (dataSource == null)
                        {
                            return;
                        }

                        // Offline sources load right away and skip the login, cache ID, offline
                        // save and migration steps.
                        if (dataSource.IsOffline)
                        {
                            impactsInterface = ConnectionManager.LoadConnections(ref engine);
                            loaded = true;
                            return;
                        }

                        // This may start a login; if the source still isn't logged in, nothing is
                        // loaded.
                        if (!IsLogged(dataSource))
                            return;

                        impactsInterface = ConnectionManager.LoadConnections(ref engine);
                        loaded = true;

                        // The cache ID is set before OfflineManager.Save so the saved copy carries
                        // it.
                        engine.ConnectionCacheID = dataSource.GetConnectionCacheID(engine.RepositoryID);

                        OfflineManager.Save(engine);

                        // A migration that changes data is followed by a second load, so the
                        // engine reflects the migrated entries.
                        if (MigrationConnectionManager.MigrateDataSource(engine))
                        {
                            impactsInterface = ConnectionManager.LoadConnections(ref engine);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors that ErrorManager handles are logged and swallowed; any other
                        // error is rethrown after the finally blocks run.
                        if (ErrorManager.HandleError(ex)) LogManager.LogDebug(ex);
                        else throw;
                    }
                }
                finally
                {
                    // Because of the OR, a failed refresh never clears an earlier loaded state.
                    engine.IsLoaded |= loaded;

                    // Connection images are reloaded only when the last load reported a change to
                    // the interface.
                    if (impactsInterface)
                    {
                        using var sw = DebugStopwatchManager.Create("PrivateConnectionManager.Refresh - LoadConnectionImages");
                        ImageService.LoadConnectionImages();
                    }
                }
            }
            finally
            {
                loading = false;
            }
        }

        private static bool IsLogged(BaseConnectionDataSource dataSource)
        {
            // For a vault-mode source, the login state of its parent is checked and used.
            dataSource = dataSource.VaultModeParentDataSource ?? dataSource;
            if (dataSource.IsLogged)
            {
                return true;
            }

            // One login attempt; the result is the state after that attempt.
            dataSource.Login();
            return dataSource.IsLogged;
        }

        /// <summary>
        /// Unlike ClearDataSources, this drops the entry without calling Clean on it.
        /// </summary>
        public static void RemoveFromDictionary(BaseConnectionDataSource dataSource)
        {
            lock (privateDataSourcesLock){
                privateDataSources.Remove(dataSource.ID);
            }
        }

        /// <summary>
        /// Writes through the main data source's security object. Nothing is written when the
        /// private vault is unsupported or the application is offline.
        /// </summary>
        public static void SaveConnectionContent(string content)
        {
            if (!IsSupported())
            {
                return;
            }

            if (!OfflineManager.IsOffline)
            {
                ConnectionManager.DataSource.Security.SavePersonalConnections(content);
            }
        }

        /// <summary>
        /// A null or empty list returns the empty-GUID string, which differs from the null a dialog
        /// returns on cancel. The lookup results for the IDs are passed to the dialog as they are,
        /// and isJumpSearch matters only for session searches.
        /// </summary>
        public static string SelectConnectionFromList(List<string> connectionIDs, bool isSessionSearch = false, bool isJumpSearch = false)
        {
            if (connectionIDs is not { Count: > 0 })
                return GuidExtensions.EmptyGuidString;

            var connections = new List<Connection>();

            foreach (var connectionId in connectionIDs)
            {
                connections.Add(Engine.FindConnection(connectionId));
            }

            return !isSessionSearch ? BrowseCredentials(connections) : BrowseSessions(connections, isJumpSearch);
        }
    }
}
