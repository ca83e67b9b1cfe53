/*
 * Resolves which data source holds the global vault for a given data source, and reloads that
 * vault's connections into its engine. GetGlobalVaultDataSource sends a linked vault to its
 * parent's global vault and treats a global data source as its own vault. For any other data
 * source it keeps one created vault per data source ID in a locked dictionary, and
 * RemoveFromDictionary drops entries from it. Refresh logs in when needed, loads the vault, saves
 * it offline, runs migration and reloads connection images when the list changed; a static flag
 * guards it against re-entry. IsEditSupported and IsConnectionTypeSupported decide what can be
 * edited or placed in the vault.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Image = Daldevel.Drawing.Image;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GlobalConnectionManager
    {
        /// <summary>
        /// Keyed by the ID of the data source the vault was created for. An entry is reused only
        /// while it is not disposed, and every read or write happens under
        /// globalVaultDataSourcesLock.
        /// </summary>
        private static readonly Dictionary<Guid, BaseConnectionDataSource> globalVaultDataSources = new Dictionary<Guid, BaseConnectionDataSource>();
        private static readonly object globalVaultDataSourcesLock = new object();

        /// <summary>
        /// Re-entry guard for the global-vault branch of Refresh: a call made while that branch is
        /// running returns at once. The outer finally resets it even when loading throws.
        /// </summary>
        private static bool loading;

        public static Guid GlobalRepositoryID => RepositoryConsts.GlobalRepositoryID;
        public static BaseConnectionDataSource GlobalVaultDataSource => ConnectionManager.DataSource.GlobalVaultDataSource;

        /// <summary>
        /// False when no engine is current, because the null-conditional yields null and null ==
        /// false is false. True only in the global vault view when the engine's settings do not
        /// disable the vault.
        /// </summary>
        public static bool IsCurrent => UIManager.ViewMode == ViewMode.GlobalVault && EngineCurrencyManager.DataSourceEngine?.DataSourceSettings.DisableGlobalVault == false;

        public static bool IsSupported => IsEditSupported(ConnectionManager.DataSource);

        public static BaseConnectionDataSource GetGlobalVaultDataSource(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return null;
            }

            // Linked and Global resolve directly and never touch the dictionary; any other mode
            // falls through to the per-ID cache below.
            switch (dataSource.VaultMode)
            {
                case VaultMode.Linked:
                    return dataSource.VaultModeParentDataSource.GlobalVaultDataSource;
                case VaultMode.Global:
                    return dataSource;
            }

            lock (globalVaultDataSourcesLock)
            {
                // A cached vault that has been disposed counts as missing, so this call creates a
                // fresh one and stores it in the same slot.
                if (globalVaultDataSources.TryGetValue(dataSource.ID, out var globalVaultDataSource) && !globalVaultDataSource.IsDisposed)
                {
                    return globalVaultDataSource;
                }

                return globalVaultDataSources[dataSource.ID] = dataSource.CreateGlobalVaultDataSource();
            }
        }

        public static bool IsConnectionTypeSupported(Connection connection)
        {
            return connection != null && IsConnectionTypeSupported(connection.ConnectionType);
        }

        /// <summary>
        /// Only these four types return true; every other connection type is rejected.
        /// </summary>
        public static bool IsConnectionTypeSupported(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.Meta:
                case ConnectionType.Group:
                case ConnectionType.AzureVmConnection:
                case ConnectionType.MultiRdp:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Editing needs an administrator context on a data source that supports a global vault and
        /// does not disable it in its settings; a hub data source flagged as personal is refused.
        /// Passing null checks the current data source, and if none is loaded the answer is false.
        /// </summary>
        public static bool IsEditSupported(BaseConnectionDataSource dataSource = null)
        {
            // ReSharper disable once BaseMethodCallWithDefaultParameter
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            if (dataSource == null)
            {
                return false;
            }

            if (dataSource.Context.DataSourceSettings.DisableGlobalVault)
            {
                return false;
            }

            return dataSource.Context.IsAdministrator && dataSource.IsGlobalVaultSupported && dataSource is not HubConnectionDataSource { IsHubPersonal: true };
        }

        public static void Refresh(ConnectionEngine engine) => Refresh(engine?.DataSource);

        /// <summary>
        /// With no argument the current global vault data source is refreshed. A data source
        /// without global vault support gets an ordinary connection refresh of its own engine
        /// instead, and the method returns without touching the loading flag.
        /// </summary>
        public static void Refresh(BaseConnectionDataSource dataSource = null)
        {
            // ReSharper disable once BaseMethodCallWithDefaultParameter
            dataSource ??= GlobalVaultDataSource;

            // ReSharper disable once BaseMethodCallWithDefaultParameter
            if (!dataSource.IsGlobalVaultSupported)
            {
                // The view is regenerated only when RefreshConnections reports a change. The
                // finally restores the forced-refresh flag even if RefreshView throws, so later
                // ordinary refreshes are not forced.
                if (ConnectionManager.RefreshConnections(dataSource.Engine))
                {
                    // UIManager.FrmMain.ForceRefreshConnectionView is a crude but efficient way to request a
                    // forced refresh which will check if the current view needs regeneration.
                    UIManager.FrmMain.ForceRefreshConnectionView = true;

                    try
                    {
                        UIManager.RefreshView();
                    }
                    finally
                    {
                        UIManager.FrmMain.ForceRefreshConnectionView = false;
                    }
                }

                return;
            }

            if (loading)
            {
                return;
            }

            loading = true;
            var isLoaded = false;

            try
            {
                if (dataSource is { IsGlobalVaultSupported: false, VaultMode: VaultMode.Global })
                {
                    dataSource = dataSource.VaultModeParentDataSource;
                }

                // ReSharper disable RedundantArgumentDefaultValue
                if (!ConnectionManager.IsReadyOrOffline(null))
                {
                    // Nothing is loaded while the connection manager is neither ready nor offline;
                    // the outer finally still clears the loading flag.
                    return;
                }

                var isConnectionListChanged = false;
                // LoadConnections takes the engine by ref and may replace it, so later steps and
                // the finally block work on whatever engine it leaves here.
                var engine = dataSource.Engine;

                try
                {
                    // The clear marker is logged only when the vault being refreshed belongs to
                    // the engine shown in the UI.
                    if (engine == EngineCurrencyManager.CurrentUIEngine)
                    {
                        LogManager.LogDebug(ProfileManager.CLEAR);
                    }

                    using (DebugStopwatchManager.Create("GlobalConnectionManager.Refresh"))
                    {
                        try
                        {
                            if (dataSource == null)
                            {
                                return;
                            }

                            // An offline data source loads its connections without logging in,
                            // saving or migrating, and still counts as loaded.
                            if (dataSource.IsOffline)
                            {
                                ConnectionManager.LoadConnections(ref engine);
                                isLoaded = true;
                                return;
                            }

                            // When login fails the vault is left unloaded, and IsLoaded keeps its
                            // previous value.
                            if (!IsLogged(dataSource))
                            {
                                return;
                            }

                            if (!dataSource.IsGlobalVaultSupported)
                            {
                                engine.ClearTemplateCache();
                            }

                            isConnectionListChanged = ConnectionManager.LoadConnections(ref engine);
                            isLoaded = true;

                            if (!engine.InternalConnectionList.Any())
                            {
                                LogManager.LogDebug("Empty global vault");
                            }

                            // The connection cache ID for the engine's repository is assigned
                            // before the offline save, so the engine handed to Save already
                            // carries it.
                            engine.ConnectionCacheID = dataSource.GetConnectionCacheID(engine.RepositoryID);
                            OfflineManager.Save(engine);

                            // When migration changes the data source, connections are loaded again
                            // and the change flag takes the result of that second load in place of
                            // the first.
                            if (dataSource.IsGlobalVaultSupported && MigrationConnectionManager.MigrateDataSource(engine))
                            {
                                isConnectionListChanged = ConnectionManager.LoadConnections(ref engine);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors that ErrorManager does not handle reach the caller after the
                            // finally blocks run; handled ones are only logged, and the refresh
                            // ends quietly.
                            if (!ErrorManager.HandleError(ex))
                            {
                                throw;
                            }

                            LogManager.LogDebug(ex);
                        }
                    }
                }
                finally
                {
                    // IsLoaded is only ever raised here, never cleared, so a failed refresh on an
                    // engine that is already loaded leaves it marked loaded.
                    engine.IsLoaded = engine.IsLoaded || isLoaded;

                    // Images are reloaded whenever a load reported a change, even if a later step
                    // such as the offline save threw.
                    if (isConnectionListChanged)
                    {
                        using (DebugStopwatchManager.Create("GlobalConnectionManager.Refresh - LoadConnectionImages"))
                        {
                            ImageService.LoadConnectionImages();
                        }
                    }
                }
            }
            finally
            {
                loading = false;
            }
        }

        /// <summary>
        /// After removal, the next GetGlobalVaultDataSource call for that ID creates a new vault.
        /// </summary>
        public static void RemoveFromDictionary(BaseConnectionDataSource dataSource)
        {
            lock (globalVaultDataSourcesLock)
            {
                globalVaultDataSources.Remove(dataSource.ID);
            }
        }

        private static bool IsLogged(BaseConnectionDataSource dataSource)
        {
            // Login state is read from the vault's parent, and any login attempt is made there,
            // when a parent exists; otherwise the data source itself is used.
            dataSource = dataSource.VaultModeParentDataSource ?? dataSource;

            if (dataSource.IsLogged)
            {
                return true;
            }

            // One login attempt is made, and the result is whatever IsLogged reports afterwards.
            dataSource.Login();

            return dataSource.IsLogged;
        }
    }
}
