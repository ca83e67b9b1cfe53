/*
 * Keeps local offline copies of connection data in step with the online data sources, and moves
 * the application between online and offline states. Connection writes become sync actions on a
 * blocking queue. Two foreground threads started by the static constructor work through the
 * queues: one writes connection batches into each engine's offline store, the other expands
 * background vault syncs into reloads of single vaults. Each enqueue raises the engine's queue
 * count and ProcessQueue lowers it after handling, so WaitForEmptyQueue can block until pending
 * writes land. Going online collects offline edits, lets the user accept or reject them and
 * replays them through ConnectionManager, while activity logged offline is kept in encrypted files
 * and replayed later.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime;


namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The UI thread, thread-pool work from Save and the two sync threads all share this static
    /// state. Of the plain collections here, only _engineMappings is read and written under a lock.
    /// </summary>
    public static class OfflineManager
    {
        public delegate void OfflineSaveEventHandler(ConnectionEngine engine);

        /// <summary>
        /// Common payload for both sync queues. Engine selects which offline store and which queue
        /// count the action affects. EndBatch marks an action whose only job is to close an open
        /// offline batch. The generic constraint on ProcessQueue relies on this base to lower
        /// engine counts.
        /// </summary>
        internal class BaseSyncAction
        {
            public Boolean EndBatch { get; set; }
            public ConnectionEngine Engine { get; set; }
        }

        /// <summary>
        /// Queued by SynchronizeToOffline with the entries to write, or by EndBatchAsync with no
        /// entries and EndBatch set. OfflineSyncMergeThread drops actions that have neither.
        /// </summary>
        internal class OfflineSyncAction : BaseSyncAction
        {
            public Connection[] Connections { get; set; }
        }

        /// <summary>
        /// Two shapes travel through the vault queue. BackgroundSyncVaults queues a request that
        /// carries Repositories and a mode. VaultSyncMergeThread turns it into actions for single
        /// vaults, with Repositories left null and RepositoryName set for logging.
        /// </summary>
        internal class VaultSyncAction : BaseSyncAction
        {
            public Business.Entities.RepositoryEntity[] Repositories { get; set; }
            public VaultSyncMode VaultSyncMode { get; set; }
            public string RepositoryName { get; set; }
        }

        /// <summary>
        /// Snapshot of one offline store to re-save in ChangeOfflineSecurity. The connection string
        /// and password are captured before the options change. SaveMeta is passed on to
        /// SavePassword. PleaseDispose marks data source clones made for this snapshot alone, which
        /// are disposed right after they are saved.
        /// </summary>
        private sealed class DataSourceOfflineInstance
        {
            public DataSourceOfflineInstance(BaseConnectionDataSource dataSource, String connectionString, SecureString offlinePassword, Boolean saveMeta = true, Boolean pleaseDispose = false)
            {
                DataSource = dataSource;
                ConnectionString = connectionString;
                OfflinePassword = offlinePassword;
                SaveMeta = saveMeta;
                PleaseDispose = pleaseDispose;
            }

            public String ConnectionString { get; }

            public BaseConnectionDataSource DataSource { get; }

            public SecureString OfflinePassword { get; }

            public Boolean PleaseDispose { get; }

            public Boolean SaveMeta { get; }
        }

        /// <summary>
        /// Managed thread IDs of the two sync threads, added by StartThread. IsOfflineThread
        /// searches this list so that WaitForEmptyQueue never blocks the very thread that lowers
        /// the counts.
        /// </summary>
        private static List<int> backgroundThreadIDs = [];
        /// <summary>
        /// Offline engines cached by MappingKey: one per data source and repository, plus one meta
        /// entry per data source. Every access takes _engineMappingsLock, because lookups come from
        /// the UI, thread-pool and sync threads.
        /// </summary>
        private static Dictionary<string, BaseOfflineEngine> _engineMappings = [];
        private static object _engineMappingsLock = new();

        /// <summary>
        /// Used only by the TimedCacheDisabler scopes that wrap GoOffline and GoOnline for the
        /// whole state change.
        /// </summary>
        private static TimedCache<bool> _isOfflineTimedCache = new(200, false);
        /// <summary>
        /// Connection writes and end-batch markers. Only OfflineSyncMergeThread consumes them, and
        /// that thread ends only after VaultSyncMergeThread stops this queue.
        /// </summary>
        private static BlockingQueue<OfflineSyncAction> _offlineSyncQueue = new();
        /// <summary>
        /// Vault sync requests and the actions for single vaults made from them.
        /// VaultSyncMergeThread consumes this queue and also adds to it while draining it, so one
        /// request can produce many items.
        /// </summary>
        private static BlockingQueue<VaultSyncAction> _vaultSyncQueue = new();
        /// <summary>
        /// True only while LoadSecurity applies offline security info to the engine.
        /// SetUserOverrides returns at once while it is set, so overrides pushed during that call
        /// are not written into the offline engine.
        /// </summary>
        private static bool isLoadingSecurity;

        /// <summary>
        /// Suffix that keeps offline log file names apart when several entries are written within
        /// the same second. It starts at 1 and is raised after each name is built.
        /// </summary>
        private static int OfflineOperationCounter = 1;

        /// <summary>
        /// The static constructor runs on first use of the class, so both worker threads exist
        /// before any action can be queued. Close stops the vault queue, and the vault thread stops
        /// the offline queue as it ends, which gives the shutdown order.
        /// </summary>
        static OfflineManager()
        {
            StartThread("Offline Merge Sync", OfflineSyncMergeThread);
            StartThread("Background Vault Sync", VaultSyncMergeThread);
        }

        /// <summary>
        /// Indicates whether there are items to sync from the Background Vault Sync queue.
        /// </summary>
        public static bool HasVaultSyncs => _vaultSyncQueue.HasItems;

        /// <summary>
        /// Reads the current data source engine, not an engine passed by the caller. GoOffline,
        /// SyncOfflineChanges and the other checks here use this to see the state of the data
        /// source shown in the UI.
        /// </summary>
        public static bool IsOffline => EngineCurrencyManager.DataSourceEngine.IsOffline;

        /// <summary>
        /// Whether the current data source allows the given offline mode.
        /// </summary>
        public static bool AllowOffline(OfflineMode offlineMode) => EngineCurrencyManager.DataSourceEngine?.AllowOffline(offlineMode) ?? false;

        /// <summary>
        /// While offline an export reads the local copy, so it is allowed where the offline mode
        /// gives read access to it.
        /// </summary>
        public static bool AllowExport => IsOffline && AllowOffline(OfflineMode.ReadOnly);

        /// <summary>
        /// True on either sync thread. The test is a plain list search on the current managed
        /// thread ID.
        /// </summary>
        public static bool IsOfflineThread => backgroundThreadIDs.Contains(Environment.CurrentManagedThreadId);

        public static bool IsOnlineOrWritableOffline => EngineCurrencyManager.DataSourceEngine.IsOnlineOrWritableOffline;

        /// <summary>
        /// False when there is no current data source engine, rather than throwing.
        /// </summary>
        public static bool IsSupported => EngineCurrencyManager.DataSourceEngine?.OfflineModeAvailable() ?? false;

        public static bool OfflineModeAvailable(BaseConnectionDataSource dataSource) => EngineCurrencyManager.Engine(dataSource)?.OfflineModeAvailable() ?? false;

        public static bool OfflineModeAvailable(BaseConnectionDataSource dataSource, bool acceptUnknownLastKnownOfflineMode, string repoID) => EngineCurrencyManager.Engine(dataSource)?.OfflineModeAvailable(acceptUnknownLastKnownOfflineMode, repoID) ?? false;

        /// <summary>
        /// True for the whole of SyncOfflineChanges. While it is set, a nested SyncOfflineChanges
        /// returns at once, and InternalHasOfflineChanges reports no changes, so prompts do not
        /// fire during a merge.
        /// </summary>
        public static bool IsSyncingChanges { get; private set; }

        /// <summary>
        /// The stored hash of the offline password when offline security is Password, and an empty
        /// secure string for every other mode.
        /// </summary>
        public static SecureString Password => OptionManager.OptionSensitive.OfflineSecurity != OfflineSecurity.Password ? StringUtils.EmptySecureString : OptionManager.OptionSensitive.OfflinePassword;

        /// <summary>
        /// SaveOfflineData checks this flag and writes no offline log file while it is true.
        /// </summary>
        internal static bool LogToOfflineDisabled { get; set; }

        /// <summary>
        /// Queues a single request to refresh the given vaults in the background.
        /// VaultSyncMergeThread later expands it into one action per vault, plus the global and
        /// personal vaults.
        /// </summary>
        public static void BackgroundSyncVaults(ConnectionEngine engine, Business.Entities.RepositoryEntity[] repositories, VaultSyncMode mode)
        {
            // With nothing to expand, no action is queued and the engine's queue count is left
            // unchanged.
            if (repositories.IsNullOrEmpty())
            {
                return;
            }

            if (engine?.DataSource is null)
            {
                return;
            }

            // Custom offline providers keep their own offline data, so background vault sync is
            // not queued for them.
            if (engine.DataSource.IsCustomOffline)
            {
                return;
            }

            VaultSyncAction vaultAction = new VaultSyncAction()
            {
                Repositories = repositories,
                Engine = engine,
                VaultSyncMode = mode,
            };

            // The count is raised before the enqueue. ProcessQueue lowers it after the request
            // runs, so WaitForEmptyQueue cannot see zero while the request is pending.
            engine.IncrementQueueCount();

            _vaultSyncQueue.Enqueue(vaultAction);
        }

        /// <summary>
        /// Opens a batch on the data source's offline engine, and any null along the chain makes
        /// this a no-op. Callers pair it with EndBatchAsync, which closes the batch later on the
        /// offline sync thread.
        /// </summary>
        public static void BeginBatch(ConnectionEngine engine)
        {
            engine?.DataSource?.OfflineEngine?.BeginBatch();
        }

        /// <summary>
        /// Decides whether an entry's attached document can be opened while offline. The choice
        /// depends on the document sync mode, the size limit in the data source settings, and
        /// whether an offline copy was already stored.
        /// </summary>
        public static Boolean CanOpenDocumentInOfflineMode(Connection currentConnection, ConnectionEngine currentEngine)
        {
            // When online, or when the entry has no attached document, opening is never blocked
            // here.
            if (!currentEngine.IsOffline || !currentConnection.HasAttachedDocument)
            {
                return true;
            }

            // The limit is in megabytes. The document size is converted to megabytes before the
            // comparison below.
            Int32 maxSize = currentEngine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize;
            SynchronizeDocumentToOfflineMode syncDocument = GetSynchronizeDocumentToOfflineMode(currentEngine, currentConnection);
            // forced is true when sync is Disabled, or when it is Enabled and the file is over the
            // limit. Force mode never sets it. Example: with a limit of 10, a 15 MB document in
            // Enabled mode gives forced = true.
            Boolean forced = syncDocument == SynchronizeDocumentToOfflineMode.Disabled || FileManager.GetFileSizeInMB(currentConnection.DocumentSize) > maxSize && syncDocument == SynchronizeDocumentToOfflineMode.Enabled;
            // Openable when the offline copy already holds document information, or when the
            // document lives in the database or is embedded and was not excluded above. Example:
            // the 15 MB Enabled document with no stored offline copy returns false.
            Boolean hasDocument = currentConnection.OfflineEmbeddedDataInfo.HasDocumentInformation() || (currentConnection.DocumentDataMode is DocumentDataMode.Database or DocumentDataMode.Embedded && !forced);
            return hasDocument;
        }

        /// <summary>
        /// Offline, only tunnel entries can be refused synchronization here. Every other entry
        /// type, and every case while online, returns true.
        /// </summary>
        public static Boolean CanSynchronizeInOfflineMode(Connection currentConnection, ConnectionEngine currentEngine)
        {
            if (!currentEngine.IsOffline || currentConnection.ConnectionType != ConnectionType.Tunnel)
            {
                return true;
            }

            // An offline tunnel needs offline editing allowed on the default engine, an engine
            // that is not read-only, and a data source that is not in limited registration mode.
            return currentEngine.DefaultEngine.AllowOfflineEdit && !currentEngine.IsReadOnly && !RegistrationManager.IsLimitedMode(currentEngine.DataSource);
        }

        /// <summary>
        /// Re-saves every known offline store after the offline security mode or password changes.
        /// Each store is captured with its current password first, the new hash is written to the
        /// options, and then every store is re-saved. A store that fails is cleared so it does not
        /// linger under old settings.
        /// </summary>
        public static void ChangeOfflineSecurity(OfflineSecurity offlineSecurity, String offlinePassword, Boolean promptForPassword)
        {
            // The wait dialog stays up until the finally block below, even if a store throws while
            // being re-saved.
            UIManager.ShowWaitProgress(MsgResources.ConfiguringOfflineDataSecuritySettings + "...");

            try
            {
                // Snapshot taken before the options change. Each entry holds a clone of its data
                // source together with the connection string and password read now. SaveMeta
                // records whether offline sync without hash creation is allowed for that data
                // source.
                List<DataSourceOfflineInstance> instances = DataSourceManager.DataSources.Select(ds =>
                new DataSourceOfflineInstance(
                    ds.Clone(),
                    ConnectionString(ds),
                    ds.OfflinePassword,
                    ds.Engine.AllowOffline(OfflineMode.SyncNoCreateHash))).ToList();

                // The loop walks a copy, because it both removes entries from instances and
                // appends vault stores to it.
                DataSourceOfflineInstance[] clonedInstances = instances.ToArray();
                foreach (DataSourceOfflineInstance instance in clonedInstances)
                {
                    // A data source that does not allow offline sync is not re-saved itself. Its
                    // personal, global and repository vaults below are still examined, since there
                    // is no continue here.
                    if (!instance.SaveMeta)
                    {
                        instances.Remove(instance);
                    }

                    // Without security support there are no personal, global or repository vaults
                    // to add.
                    if (!instance.DataSource.IsSecuritySupported)
                    {
                        continue;
                    }

                    // The personal vault store is added only when both personal vault flags are
                    // set. It is saved with SaveMeta false.
                    if (instance.DataSource.Security.IsPrivateVaultSupported &&
                        instance.DataSource.Security.IsPrivateVaultDatabaseSupported)
                    {
                        BaseConnectionDataSource dataSource = PrivateConnectionManager.GetPrivateDataSource(instance.DataSource);
                        if (dataSource != null)
                        {
                            instances.Add(new DataSourceOfflineInstance(
                            dataSource,
                            ConnectionString(dataSource),
                            dataSource.OfflinePassword,
                            false));
                        }
                    }

                    // The global vault store, when one exists, is also added with SaveMeta false.
                    if (instance.DataSource.IsGlobalVaultSupported)
                    {
                        BaseConnectionDataSource dataSource = instance.DataSource.GlobalVaultDataSource;
                        if (dataSource != null)
                        {
                            instances.Add(new DataSourceOfflineInstance(
                            dataSource,
                            ConnectionString(dataSource),
                            dataSource.OfflinePassword,
                            false));
                        }
                    }

                    if (instance.DataSource.Security.IsRepositorySupported)
                    {
                        // Walks the repositories that have offline stores. The repository the data
                        // source already points at is covered by the instance itself and is
                        // skipped.
                        var repositories = instance.DataSource.MetaOfflineEngine.GetOfflineRepositories();

                        // At most one extra repository is saved with metadata: the first one
                        // added, and only when the parent instance is not saving metadata.
                        // Example: parent SaveMeta false and repositories A and B both qualify, so
                        // A gets true and B false.
                        Boolean saveMeta = !instance.SaveMeta;
                        foreach (RepositoryEntity repository in repositories)
                        {
                            if (!String.Equals(repository.IDString, instance.DataSource.RepositoryID, StringComparison.OrdinalIgnoreCase))
                            {
                                // Each repository gets its own clone, so changing RepositoryID
                                // does not touch the data source in the snapshot. Clones that are
                                // queued are disposed after saving through PleaseDispose. The
                                // others are disposed right here.
                                BaseConnectionDataSource dataSource = instance.DataSource.Clone();
                                dataSource.RepositoryID = repository.IDString;
                                // Only repositories whose offline file already exists and that
                                // allow offline sync are re-saved.
                                if (FileUtils.Exists(dataSource.OfflineEngine.OfflineFileName) && dataSource.Engine.AllowOffline(OfflineMode.SyncNoCreateHash))
                                {
                                    instances.Add(new DataSourceOfflineInstance(
                                    dataSource,
                                    ConnectionString(dataSource),
                                    dataSource.OfflinePassword,
                                    saveMeta,
                                    true));

                                    saveMeta = false;
                                }
                                else
                                {
                                    dataSource.Dispose();
                                }
                            }
                        }
                    }
                }

                // From here on offlinePassword holds the hash. The options compare and store the
                // hash, never the clear text.
                offlinePassword = Managers.EncryptionManager.CreateHash(offlinePassword);
                OptionManager.Options.PromptForOfflineAccess = promptForPassword;
                // Security mode and password are rewritten only when the mode or the hash differs.
                // PromptForOfflineAccess above is set in every case, and SaveOptions runs either
                // way.
                if (OptionManager.OptionSensitive.OfflineSecurity != offlineSecurity || StringUtils.FromSecureString(OptionManager.OptionSensitive.OfflinePassword) != offlinePassword)
                {
                    OptionManager.OptionSensitive.OfflineSecurity = offlineSecurity;
                    // Any mode other than Password stores an empty secure string in place of a
                    // hash.
                    OptionManager.OptionSensitive.OfflinePassword = offlineSecurity == OfflineSecurity.Password ? offlinePassword.ToSecureString() : StringUtils.EmptySecureString;
                }

                // The options are persisted before any store is re-saved.
                OptionManager.SaveOptions();

                instances.ForEach(instance =>
                {
                    try
                    {
                        // The password is reset on the data source first. SavePassword then
                        // receives the connection string and old password captured in the
                        // snapshot, together with the SaveMeta flag.
                        instance.DataSource.ResetOfflinePassword();
                        instance.DataSource.OfflineEngine.SavePassword(instance.ConnectionString, instance.OfflinePassword, instance.SaveMeta);
                        if (instance.PleaseDispose)
                        {
                            instance.DataSource.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            // A store that cannot be re-saved is cleared, metadata included. If
                            // clearing also fails, both errors are logged together as one
                            // AggregateException and the remaining instances still run.
                            instance.DataSource.OfflineEngine.ClearOfflineFile(false, true);
                        }
                        catch (Exception clearFileError)
                        {
                            LogManager.LogSilentError(new AggregateException(e, clearFileError), true);
                        }
                    }

                    return;
                });

                // Disposes every snapshot clone taken at the start, including those removed from
                // instances. Repository clones were disposed in the loop above or when they were
                // saved.
                foreach (DataSourceOfflineInstance clonedInstance in clonedInstances)
                {
                    clonedInstance.DataSource.Dispose();
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

        }

        /// <summary>
        /// Resets an engine's offline state in memory. The connection cache ID and version are
        /// reset too, unless clearDataSourceCache is false.
        /// </summary>
        public static void Clear(ConnectionEngine engine = null, Boolean clearDataSourceCache = true)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            // A data source without offline sync has no offline engine state to clear.
            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return;
            }

            // Only ClearEngine runs here. ClearOfflineFile is not called, so the file on disk is
            // left as it is.
            engine.OfflineEngine.ClearEngine();

            // With false, the connection engine keeps its cached ID and version. Otherwise both
            // are reset below, the version to eight zeroed bytes.
            if (!clearDataSourceCache)
            {
                return;
            }

            // Reset the cache ID so is is re-fetch from source the next time.
            engine.ConnectionCacheID = null;
            // Clear the connection cache version.
            engine.ConnectionCacheVersion = new Byte[8];
        }

        /// <summary>
        /// Runs ClearOfflineFile on every registered data source behind one wait dialog. The
        /// minimum display time is passed as 500.
        /// </summary>
        public static void ClearAllOfflineFiles()
        {
            UIManager.ShowWaitProgress(MsgResources.ClearingOfflineData, 500);

            try
            {
                // Each data source is handled through its own engine, which for context vaults
                // also covers their global and personal vault engines.
                DataSourceManager.DataSources.ForEach(ds => ClearOfflineFile(ds.Engine));
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Deletes the offline file of a data source and creates a new one. The result is true when
        /// the file is gone or was recreated, and false when deletion is deferred to the next
        /// startup. Cached engines for the data source are dropped on every path that gets past the
        /// null check.
        /// </summary>
        public static Boolean ClearCache(BaseConnectionDataSource dataSource, Action<string> report = null)
        {
            // Nothing to clear counts as success. The finally block below does not run in this
            // case, because the return comes before the try.
            if (dataSource is null)
            {
                return true;
            }

            LogManager.LogDebug($"Clear cache: {dataSource.Name} [{dataSource.DataSourceType}]", DebugLevel.Offline);

            var offlineEngine = dataSource.OfflineEngine;

            try
            {
                // The path comes from the offline engine and is checked before any release work.
                var fileName = OfflineFileName(offlineEngine);

                if (!File.Exists(fileName))
                {
                    LogOrReport($"ClearCache - File does not exist ({fileName})", report);
                    // A missing file is a success, but the finally block still drops the cached
                    // engines and the vault dictionary entries for this data source.
                    return true;
                }

                // Two attempts in all. Each IOException uses one up, while any other exception is
                // logged and rethrown at once.
                var retry = 2;
                var cleared = false;

                while (retry > 0)
                {
                    try
                    {
                        // The engine's resources are released, then a full garbage collection and
                        // finalizers run between short sleeps, so objects still holding the file
                        // can close it before it is deleted.
                        offlineEngine.ReleaseResources();

                        Thread.Sleep(100);

                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        Thread.Sleep(100); // Ensure file locks are landed

                        offlineEngine.ClearOfflineFile(true);
                        offlineEngine.ClearEngine();

                        LogOrReport("ClearCache - Offline file has been deleted, recreating new file", report);

                        retry = 0;
                        cleared = true;

                        // Drops the regular and meta engine cache entries for the data source.
                        // Initialize(true) is then called on the data source's offline engine,
                        // after the log line that announces the new file.
                        RemoveMapping(dataSource);

                        dataSource.OfflineEngine.Initialize(true);
                    }
                    catch (IOException ioEx)
                    {
                        LogOrReport($"ClearCache - {fileName}", report);
                        LogOrReport(ioEx, report);

                        // After a second IOException the count reaches zero, and the loop ends
                        // with cleared still false.
                        --retry;
                    }
                    catch (Exception ex)
                    {
                        LogOrReport($"ClearCache - {fileName}", report);
                        LogOrReport(ex, report);

                        // Non-IO failures propagate after logging. The finally block still drops
                        // the mappings.
                        throw;
                    }
                }

                if (cleared)
                {
                    return true;
                }

                // Already on the startup delete list: report failure without saving the options
                // again.
                if (OptionManager.Options.DeleteOnStartUp.Contains(fileName))
                {
                    return false;
                }

                // Create a file on startup will not succeed, have to delete it on startup.
                OptionManager.Options.DeleteOnStartUp.Add(fileName);
                // Saves the list right away. ProcessOfflineData also skips files on this list, so
                // the name stays unused until startup deletes it.
                OptionManager.SaveOptions();

                return false;
            }
            finally
            {
                // Runs after every path past the null check, thrown errors included. Every cached
                // engine whose key starts with the data source's IDString is cleared with metadata
                // and removed from the cache.
                List<KeyValuePair<string, BaseOfflineEngine>> keyValues;

                lock (_engineMappingsLock)
                {
                    // The matching entries are copied while the lock is held, and the file
                    // clearing below runs outside it, taking the lock again only to remove each
                    // key.
                    keyValues = _engineMappings.Where(kv => kv.Key.StartsWith(dataSource.IDString, StringComparison.OrdinalIgnoreCase)).ToList();
                }

                foreach (var kv in keyValues)
                {
                    kv.Value.ClearOfflineFile(false, true);

                    lock (_engineMappingsLock)
                    {
                        _engineMappings.Remove(kv.Key);
                    }
                }

                // The data source is also removed from the dictionaries of the global and personal
                // vault managers.
                GlobalConnectionManager.RemoveFromDictionary(dataSource);
                PrivateConnectionManager.RemoveFromDictionary(dataSource);
            }
        }

        /// <summary>
        /// Deletes the offline file of an engine and, for a context vault, of its related vaults.
        /// Engines that do not allow offline sync are skipped one by one, and custom offline
        /// providers are initialized but never deleted.
        /// </summary>
        public static void ClearOfflineFile(ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            // The target engine always comes first in the list and is processed first.
            List<ConnectionEngine> engineList = [engine];
            var dataSource = engine.DataSource;
            // For the context vault, the global vault engine is added when supported. The personal
            // vault engine is added when a personal data source is found.
            if (dataSource.VaultMode == VaultMode.Context) // aka the openned vault
            {
                if (dataSource.IsGlobalVaultSupported)
                {
                    engineList.Add(dataSource.GlobalVaultDataSource.Engine);
                }

                if (dataSource.UserVaultMode)
                {
                    return;
                }

                var dataSourceToClear = PrivateConnectionManager.GetPrivateDataSource(dataSource);
                if (dataSourceToClear != null)
                {
                    engineList.Add(dataSourceToClear.Engine);
                }
            }

            engineList.ForEach(e =>
            {
                // An engine without offline sync is skipped, and the rest of the list still runs.
                if (!e.AllowOffline(OfflineMode.SyncNoCreateHash))
                {
                    return;
                }

                dataSource = e.DataSource;
                // The connection cache is reset and the offline engine initialized before the
                // custom-provider check, so custom providers still get this reset.
                dataSource.ResetConnectionCache(null);
                BaseOfflineEngine offlineEngine = e.OfflineEngine;
                offlineEngine.Initialize();

                // When using a custom offline provider, we should never clear the offline cache.
                // This may break the application beceause of missing information to operate.
                if (dataSource.IsCustomOffline)
                    return;

                // The file is deleted with ClearOfflineFile(true), then the engine state is
                // cleared. Reset uses the same pair with different arguments.
                offlineEngine.ClearOfflineFile(true);
                offlineEngine.ClearEngine();
            });
        }

        /// <summary>
        /// Stops only the vault queue. When the vault thread has drained it, that thread stops the
        /// offline queue, so writes queued during vault processing are still handled.
        /// </summary>
        public static void Close()
        {
            _vaultSyncQueue.Stop();
        }

        /// <summary>
        /// Hashes the entered password with the same CreateHash that ChangeOfflineSecurity uses,
        /// and compares the result with the hash stored in the options.
        /// </summary>
        public static Boolean CompareAndMigrateOfflinePassword(SecureString password)
        {
            String hash = Managers.EncryptionManager.CreateHash(StringUtils.FromSecureString(password));
            String original = StringUtils.FromSecureString(OptionManager.OptionSensitive.OfflinePassword);

            if (hash == original)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive ordinal comparison. Two nulls compare equal, and null against a value
        /// does not. It is also used to compare override hashes.
        /// </summary>
        public static Boolean CompareCacheID(String originalId, String currentId)
        {
            return String.Equals(originalId, currentId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null for a null data source. Otherwise the offline engine's connection string, which
        /// ChangeOfflineSecurity captures before the options change.
        /// </summary>
        public static String ConnectionString(BaseConnectionDataSource dataSource)
        {
            return dataSource?.OfflineEngine.ConnectionString;
        }

        /// <summary>
        /// Opens the diagnose window that matches the offline engine type. Other types, such as
        /// Redis, open nothing, and the result is true in every case.
        /// </summary>
        public static Boolean DiagnoseOfflineCache(BaseConnectionDataSource dataSource)
        {
            switch (dataSource.OfflineEngine.OfflineEngineType)
            {
                case RemoteDesktopManager.OfflineEngineType.SQLite:
                    ShowDiagnoseSQLiteOfflineCache(dataSource, true);
                    break;

                case RemoteDesktopManager.OfflineEngineType.OpenMCDFv2:
                    ShowDiagnoseMCDFOfflineCache(dataSource);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Queues an end-batch marker instead of closing the batch here, so the batch is closed on
        /// the offline sync thread. The engine's queue count is raised as for any other action.
        /// </summary>
        public static void EndBatchAsync(ConnectionEngine engine)
        {
            OfflineSyncAction action = new OfflineSyncAction() { Engine = engine, EndBatch = true };
            engine.IncrementQueueCount();
            _offlineSyncQueue.Enqueue(action);
        }

        /// <summary>
        /// Returns data source settings for an engine. Settings already loaded in the context win.
        /// Otherwise they are read from the offline store, and null means neither source has them.
        /// </summary>
        public static DataSourceSettings GetDataSourceSettings(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return null;
            }

            // Settings already loaded online or earlier are returned straight from the engine.
            if (engine.Context.IsDataSourceSettingsLoaded)
            {
                return engine.DataSourceSettings;
            }

            BaseOfflineEngine offlineEngine = engine.OfflineEngine;

            // No offline store exists, so there is nothing to read.
            if (!offlineEngine.Exists)
            {
                return null;
            }

            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return null;
            }

            using (DebugStopwatchManager.Create("OfflineManager.GetDataSourceSettings"))
            {
                offlineEngine.Initialize();

                // Checked again after Initialize, in case the settings were loaded in the
                // meantime.
                if (engine.Context.IsDataSourceSettingsLoaded)
                {
                    return engine.DataSourceSettings;
                }

                String value = offlineEngine.GetDataSourceSettings();

                // Empty stored settings give null, not a default instance.
                if (String.IsNullOrEmpty(value))
                {
                    return null;
                }

                try
                {
                    return SerializationManager.LoadObjectFromString<DataSourceSettings>(value);
                }
                catch (Exception exception)
                {
                    LogManager.LogError(exception);
                    // Settings that cannot be read are logged and replaced by a default instance,
                    // so callers get a non-null object in this case.
                    return new DataSourceSettings();
                }
            }
        }

        /// <summary>
        /// Uses the separate meta key for the data source, so it never replaces the engine cached
        /// for a repository of the same data source.
        /// </summary>
        public static BaseOfflineEngine GetMetaOfflineEngine(BaseConnectionDataSource dataSource)
        {
            return InternalGetOfflineEngine(null, dataSource, true);
        }

        /// <summary>
        /// Collects every pending offline edit of a data source across its repositories, its global
        /// vault and its personal vault. Each change is tagged with its engine for
        /// SyncOfflineChanges.
        /// </summary>
        public static List<OfflineChange> GetOfflineEdits(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create())
            {
                List<OfflineChange> changes = new List<OfflineChange>();

                var dataSource = engine.DataSource;
                // Without repository support only the default engine is read.
                if (!dataSource.Security.IsRepositorySupported)
                {
                    engine = engine.DefaultEngine;
                    // Each engine's pending queue is drained first, so edits still waiting to be
                    // written are included.
                    WaitForEmptyQueue(engine);
                    GetOfflineEdits(engine, changes, engine.Repository?.Name);
                }
                else
                {
                    // One engine per repository in the context. The variable engine ends up
                    // holding the engine of the last repository.
                    foreach (RepositoryEntity repository in engine.Context.Repositories)
                    {
                        engine = EngineCurrencyManager.Engine(dataSource, repository);
                        WaitForEmptyQueue(engine);
                        GetOfflineEdits(engine, changes, engine.Repository?.Name);
                    }
                }

                // Global and personal vault edits come from the engine last assigned above and
                // carry their own display names. Their queues are not waited on here.
                if (dataSource.IsGlobalVaultSupported)
                {
                    GetOfflineEdits(engine.GlobalEngine, changes, UIResources.gbGlobalVault);
                }

                if (PrivateConnectionManager.IsSupported(dataSource))
                {
                    GetOfflineEdits(engine.UserVaultEngine, changes, UIResources.gbPersonalVault);
                }

                return changes;
            }
        }

        /// <summary>
        /// Cache lookup keyed by the engine's data source ID and repository. A new offline engine
        /// is created and cached on first use.
        /// </summary>
        public static BaseOfflineEngine GetOfflineEngine(ConnectionEngine engine)
        {
            return InternalGetOfflineEngine(engine, null);
        }

        /// <summary>
        /// The SynchronizeDocumentationToOfflineMode tells if a connection's documentation(s) should be synchronized or forced to synchronize to the offline data of a data source.
        /// </summary>
        /// <param name="engine">
        /// The current engine to use.
        /// </param>
        /// <param name="connection">
        /// The connection of the associated attachment.
        /// </param>
        /// <returns>
        /// Returns the synchronization setting of the documentation. (Enabled, Disabled, Inherit, Force, Parent)
        /// </returns>
        public static SynchronizeDocumentationToOfflineMode GetSynchronizeDocumentationToOfflineMode(ConnectionEngine engine, Connection connection)
        {
            // A missing engine or entry disables documentation sync.
            if (engine is null)
            {
                return SynchronizeDocumentationToOfflineMode.Disabled;
            }

            if (connection is null)
            {
                return SynchronizeDocumentationToOfflineMode.Disabled;
            }

            // A documentation attachment takes the document sync setting, mapped value for value.
            // Values outside the five cases fall through to the entry's own documentation setting
            // below.
            if (connection.Document.DocumentType == DocumentConnectionType.DocumentationAttachment)
            {
                switch (GetSynchronizeDocumentToOfflineMode(engine, connection))
                {
                    case SynchronizeDocumentToOfflineMode.Enabled:
                        return SynchronizeDocumentationToOfflineMode.Enabled;

                    case SynchronizeDocumentToOfflineMode.Disabled:
                        return SynchronizeDocumentationToOfflineMode.Disabled;

                    case SynchronizeDocumentToOfflineMode.Inherit:
                        return SynchronizeDocumentationToOfflineMode.Inherit;

                    case SynchronizeDocumentToOfflineMode.Force:
                        return SynchronizeDocumentationToOfflineMode.Force;

                    case SynchronizeDocumentToOfflineMode.Parent:
                        return SynchronizeDocumentationToOfflineMode.Parent;
                }
            }

            var syncDocumentationMode = connection.Security.SynchronizeDocumentationToOfflineMode;

            if (syncDocumentationMode == SynchronizeDocumentationToOfflineMode.Inherit)
            {
                // Inherit walks the inherited groups from the end of the array toward its start
                // and stops at the first group whose setting is not Inherit. Null slots are
                // skipped. If every group says Inherit, the value stays Inherit.
                Connection[] groups = engine.GetInheritedGroups(connection, true);
                for (Int32 i = groups.Length - 1; i > -1; i--)
                {
                    Connection group = groups[i];
                    if (group is not null)
                    {
                        syncDocumentationMode = group.Security.SynchronizeDocumentationToOfflineMode;

                        if (syncDocumentationMode != SynchronizeDocumentationToOfflineMode.Inherit)
                        {
                            break;
                        }
                    }
                }
            }

            // Parent, or Inherit left over from the walk, resolves to the root setting. Disabled,
            // Enabled and Force are final, and any other value disables sync.
            switch (syncDocumentationMode)
            {
                case SynchronizeDocumentationToOfflineMode.Parent:
                case SynchronizeDocumentationToOfflineMode.Inherit:
                    // Parent or Inherit, handle it the same way.
                    return RootSynchronizeDocumentationToOfflineMode(engine);
                case SynchronizeDocumentationToOfflineMode.Disabled:
                case SynchronizeDocumentationToOfflineMode.Enabled:
                case SynchronizeDocumentationToOfflineMode.Force:
                    return syncDocumentationMode;
                default:
                    return SynchronizeDocumentationToOfflineMode.Disabled;
            }
        }

        /// <summary>
        /// The SynchronizeConnectionToOfflineMode tells if a connection and all of its associated attachments should be synchronized or forced to synchronize to the offline data of a data source.
        /// </summary>
        /// <param name="engine">
        /// The current engine to use.
        /// </param>
        /// <param name="connection">
        /// The Connection to test.
        /// </param>
        /// <returns>
        /// Returns the synchronization setting. (Enabled, Disabled, Inherit, Force, Parent)
        /// </returns>
        public static SynchronizeDocumentToOfflineMode GetSynchronizeDocumentToOfflineMode(ConnectionEngine engine, Connection connection)
        {
            if (engine is null)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            if (connection is null)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            // Only embedded or database documents can have an offline copy. Every other document
            // data mode is Disabled here.
            if (connection.DocumentDataMode != DocumentDataMode.Embedded &&
                connection.DocumentDataMode != DocumentDataMode.Database)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            SynchronizeDocumentToOfflineMode syncDocumentMode = connection.Security.SynchronizeDocumentToOfflineMode;

            if (syncDocumentMode == SynchronizeDocumentToOfflineMode.Inherit)
            {
                // Same walk as for documentation: from the end of the group array toward its
                // start, stopping at the first group that is not Inherit.
                Connection[] groups = engine.GetInheritedGroups(connection, true);

                for (Int32 i = groups.Length - 1; i > -1; i--)
                {
                    Connection group = groups[i];
                    if (group is not null)
                    {
                        syncDocumentMode = group.Security.SynchronizeDocumentToOfflineMode;

                        if (syncDocumentMode != SynchronizeDocumentToOfflineMode.Inherit)
                        {
                            break;
                        }
                    }
                }
            }

            // Parent or unresolved Inherit goes to RootSynchronizeDocumentToOfflineMode. Unknown
            // values disable sync.
            switch (syncDocumentMode)
            {
                case SynchronizeDocumentToOfflineMode.Parent:
                case SynchronizeDocumentToOfflineMode.Inherit:
                    // Parent or Inherit, handle it the same way.
                    return RootSynchronizeDocumentToOfflineMode(engine);
                case SynchronizeDocumentToOfflineMode.Disabled:
                case SynchronizeDocumentToOfflineMode.Enabled:
                case SynchronizeDocumentToOfflineMode.Force:
                    return syncDocumentMode;
                default:
                    return SynchronizeDocumentToOfflineMode.Disabled;
            }
        }

        /// <summary>
        /// Offers to go offline after a failure to reach the server. The result is true when
        /// already offline or when the user accepted. It is false when offline is unsupported, the
        /// server still answers, two-factor must be prompted first, or the user declines.
        /// </summary>
        public static Boolean GoOfflineFromException()
        {
            // Already offline counts as success.
            if (IsOffline)
            {
                return true;
            }

            if (!IsSupported)
            {
                return false;
            }

            var dataSource = ConnectionManager.DataSource;
            var engine = dataSource?.Engine;

            if (engine is null)
            {
                return false;
            }

            // A data source that still answers the ping is reachable, so no switch to offline is
            // offered.
            if (dataSource.SupportPingOnline && dataSource.PingOnline(false))
            {
                return false;
            }

            // The user's own two-factor info is used first. The data source's info replaces it
            // only when the data source requires two-factor and the user's info says None.
            TwoFactorInfo twoFactorInfo = dataSource.Context.CustomSecurity.UserSettings.TwoFactorInfo;

            if (twoFactorInfo != null &&
                dataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None &&
                twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.None)
            {
                // From here the data source's two-factor info is used, with its Duo fields set
                // from the data source's Duo properties.
                twoFactorInfo = dataSource.TwoFactorInfo;
                twoFactorInfo.DuoIntegrationKey = dataSource.DuoIntegrationKey;
                twoFactorInfo.DuoSecretKey = dataSource.DuoSecretKey;
                twoFactorInfo.DuoApiHostname = dataSource.DuoApiHostname;
                twoFactorInfo.DuoUsername = dataSource.DuoUsername;
            }

            // When two-factor is active and the settings demand a prompt before going offline, no
            // automatic switch is made and false is returned.
            if (twoFactorInfo != null && twoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None && engine.DataSourceSettings.PromptForTwoFactorBeforeGoingOffline)
            {
                return false;
            }

            // The last step asks the user. Declining returns false and stays online.
            if (!UIManager.ShowConfirmationMessage(MsgResources.UnableToConnectGoOffline))
            {
                return false;
            }

            // GoOffline runs its own checks and may cancel, but true is returned whatever they
            // decide.
            GoOffline(engine);
            return true;
        }

        /// <summary>
        /// True when any entry would bring documentation offline. The root's documentation setting
        /// is tested first. Then each entry is tested for its own documentation setting, or for
        /// being a documentation attachment that syncs documents.
        /// </summary>
        public static Boolean HasAtLeastOneSyncDocumentationToOffline(ConnectionEngine engine)
        {
            if (!engine.HasConnections)
            {
                return false;
            }

            // A root whose documentation setting is Enabled or Force settles the answer at once.
            Boolean rootConnectionSyncsDocument = engine.HasRootConnection && engine.RootConnection?.Security.SynchronizeDocumentationToOfflineMode is SynchronizeDocumentationToOfflineMode.Enabled or
                                                  SynchronizeDocumentationToOfflineMode.Force;

            if (rootConnectionSyncsDocument)
            {
                return true;
            }

            // The same variable now means the root's document setting is Enabled or Force, which
            // makes every documentation attachment count below.
            rootConnectionSyncsDocument = engine.HasRootConnection && engine.RootConnection?.Security.SynchronizeDocumentToOfflineMode is SynchronizeDocumentToOfflineMode.Enabled or SynchronizeDocumentToOfflineMode.Force;
            // Inherit values are not resolved here; only explicit Enabled or Force count. Example:
            // root document mode Disabled and an attachment entry whose document mode is Force
            // gives true.
            return engine.ConnectionsAllNotSorted.Any((c =>
            {
                Boolean syncsDocumentation = c?.Security?.SynchronizeDocumentationToOfflineMode is SynchronizeDocumentationToOfflineMode.Enabled or SynchronizeDocumentationToOfflineMode.Force;
                if (!syncsDocumentation)
                {
                    Boolean isDocumentationAttachment = c?.Document.DocumentType == DocumentConnectionType.DocumentationAttachment;
                    if (isDocumentationAttachment)
                    {
                        Boolean syncsDocument = rootConnectionSyncsDocument;
                        if (!syncsDocument)
                        {
                            var synchronizeDocumentToOfflineMode = c.Security?.SynchronizeDocumentToOfflineMode;
                            syncsDocument = synchronizeDocumentToOfflineMode is SynchronizeDocumentToOfflineMode.Enabled or SynchronizeDocumentToOfflineMode.Force;
                        }

                        isDocumentationAttachment = syncsDocument;
                    }

                    syncsDocumentation = isDocumentationAttachment;
                }

                return syncsDocumentation;
            }));
        }

        /// <summary>
        /// True when the data source's offline engine reports that its store exists. A null
        /// anywhere gives false.
        /// </summary>
        public static Boolean HasEngine(BaseConnectionDataSource dataSource)
        {
            return dataSource?.OfflineEngine?.Exists ?? false;
        }

        /// <summary>
        /// Reports pending offline edits for a context vault together with its personal vault. Only
        /// engines whose offline mode is Modified are examined.
        /// </summary>
        public static Boolean HasOfflineChanges(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create())
            {
                if (engine is null)
                {
                    return false;
                }

                // VaultMode value both in context engine and user vault engine must be MODIFIED at the same place to compare the right thing.
                if (engine.OfflineMode != OfflineMode.Modified)
                {
                    return false;
                }

                ConnectionEngine userVaultEngine;

                // Either engine may be the personal vault. If the given one is, its parent's
                // engine becomes engine. Otherwise the personal vault engine is looked up, and
                // that lookup may give null.
                if (engine.DataSource.UserVaultMode)
                {
                    userVaultEngine = engine;
                    engine = engine.DataSource.VaultModeParentDataSource.Engine;
                }
                else
                {
                    userVaultEngine = PrivateConnectionManager.GetPrivateDataSource(engine.DataSource)?.Engine;
                }

                // True when either store has changes. A null personal engine counts as no changes.
                return InternalHasOfflineChanges(engine) || InternalHasOfflineChanges(userVaultEngine);
            }
        }

        /// <summary>
        /// Merges the edits made while offline into the offline cache: returns once the current engine's queue
        /// is written, so a reload of the view shows them.
        /// </summary>
        public static void MergeOfflineChanges()
        {
            // Blocks until the queue count of the current engine is zero. On a sync thread it
            // returns at once.
            ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
            if (engine != null)
            {
                WaitForEmptyQueue(engine);
            }
        }

        /// <summary>
        /// True only for the OpenMCDFv2 and SQLite engine types. Redis caching, and OpenMCDF chosen
        /// in the options, report false.
        /// </summary>
        public static Boolean IsManageCacheSupported(BaseConnectionDataSource dataSource)
        {
            OfflineEngineType engineType = OfflineEngineType(dataSource);
            return engineType is RemoteDesktopManager.OfflineEngineType.OpenMCDFv2 or RemoteDesktopManager.OfflineEngineType.SQLite;
        }

        /// <summary>
        /// Loads offline security for the current shared vault from its store and applies it to the
        /// engine. The result is false when no security info is stored or the store has expired,
        /// and true when there is nothing to load.
        /// </summary>
        public static Boolean LoadSecurity(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource is null)
            {
                return false;
            }

            // Engines that are not the current shared vault keep their security untouched and
            // report success.
            if (!engine.IsCurrentSharedVault(dataSource))
            {
                return true;
            }

            // When using a custom offline provider, the security must be managed by the provider.
            if (dataSource.IsCustomOffline)
            {
                return true;
            }

            // The repository is restored from the store before security. A failure there is only
            // logged.
            InternalLoadRepository(engine);

            SecurityInfo securityInfo = InternalLoadSecurity(engine);
            // No stored security info means offline access cannot be granted.
            if (securityInfo is null)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineSecurity))
                {
                    ProfileManager.LogDebug("Not offline security was found, return false", ProfilerLevel.Offline);
                }

                return false;
            }

            if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineSecurity))
            {
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("Offline Security Info"), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">>>>>>>>>>>>>>>>>>>>>"), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanAdd: {0}", securityInfo.CanAdd), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanDelete: {0}", securityInfo.CanDelete), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanEdit: {0}", securityInfo.CanEdit), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("OfflineHash: {0}", securityInfo.OfflineHash), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("OfflineUser: {0}", securityInfo.OfflineUser), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">   SecurityValues:"), ProfilerLevel.Offline);
                if (!securityInfo.SecurityValues.IsNullOrEmpty())
                {
                    securityInfo.SecurityValues.ForEach(v =>
                    {
                        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("    {0}", v), ProfilerLevel.Offline);
                        return;
                    });
                }

                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("UserInfoID: {0}", securityInfo.UserInfoID), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("UserOverrideString: {0}", securityInfo.UserOverrideString), ProfilerLevel.Offline);
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">>>>>>>>>>>>>>>>>>>>>"), ProfilerLevel.Offline);
            }

            BaseOfflineEngine offlineEngine = engine.OfflineEngine;
            if (offlineEngine != null)
            {
                // Hash and user name are copied onto the offline engine, so DoSave can write them
                // back when the engine's own security info lacks them.
                offlineEngine.OfflineHash = securityInfo.OfflineHash;
                offlineEngine.OfflineUserName = securityInfo.OfflineUser;
            }

            // The flag makes SetUserOverrides return early while SetOfflineSecurityInfo runs. The
            // finally block clears it even if that call throws.
            isLoadingSecurity = true;
            try
            {
                engine.SetOfflineSecurityInfo(securityInfo);
            }
            finally
            {
                isLoadingSecurity = false;
            }

            if (offlineEngine == null)
            {
                return true;
            }

            // A store that has not expired keeps the loaded security and reports success.
            if (!offlineEngine.IsExpired)
            {
                return true;
            }

            // An expired store is deleted, together with any vaults ClearOfflineFile adds, and
            // loading fails.
            ClearOfflineFile(engine);

            return false;
        }

        /// <summary>
        /// Writes the closed-connection entry to an encrypted offline file whenever the current
        /// engine allows offline sync with hash. ProcessOfflineData replays these files into the
        /// log while online.
        /// </summary>
        public static void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logConnectionClosedInfo));
        }

        /// <summary>
        /// Same pattern as the other log methods: allowance check on the current engine, then one
        /// encrypted file per entry.
        /// </summary>
        public static void LogConnectionInformation(LogConnectionInformationInfo logConnectionInformationInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logConnectionInformationInfo));
        }

        /// <summary>
        /// Unlike the other log methods, the allowance check can use a given engine instead of the
        /// current one. The stored entry carries the data source and repository from the info.
        /// </summary>
        public static void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo, ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;

            if (!engine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logConnectionOpenedInfo));
        }

        public static void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo logCredentialsSentToPluginInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logCredentialsSentToPluginInfo));
        }

        public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logMacroScriptToolExecutionInfo));
        }

        public static void LogVPNClosed(LogVPNClosedInfo logVpnClosedInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logVpnClosedInfo));
        }

        public static void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
        {
            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            SaveOfflineData(ToOfflineData(logVpnOpenedInfo));
        }

        /// <summary>
        /// Engine type for an engine's data source. A null engine falls back to the current data
        /// source.
        /// </summary>
        public static OfflineEngineType OfflineEngineType(ConnectionEngine engine)
        {
            return OfflineEngineType(engine?.DataSource);
        }

        public static OfflineEngineType OfflineEngineType(BaseConnectionDataSource dataSource)
        {
            // Null falls back to the current data source.
            dataSource ??= ConnectionManager.DataSource;
            // Redis caching overrides every option and maps to MemoryOfflineEngine in
            // GetOfflineEngine.
            if (dataSource.CachingMode == CachingMode.RedisCaching)
            {
                return RemoteDesktopManager.OfflineEngineType.Redis;
            }

            // An explicit engine type in the options applies to every data source that does not
            // use Redis. Default means OpenMCDFv2.
            OfflineEngineType engineType = OptionManager.Options.OfflineEngineType;
            if (engineType != RemoteDesktopManager.OfflineEngineType.Default)
            {
                return engineType;
            }

            return RemoteDesktopManager.OfflineEngineType.OpenMCDFv2;
        }

        /// <summary>
        /// Null for a null engine. Otherwise the offline engine's file path.
        /// </summary>
        public static String OfflineFileName(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return null;
            }

            return OfflineFileName(engine.OfflineEngine);
        }

        public static String OfflineFileName(BaseConnectionDataSource dataSource)
        {
            return OfflineFileName(dataSource.Engine);
        }

        public static Int64 OfflineFileSize(BaseConnectionDataSource dataSource)
        {
            return OfflineFileSize(dataSource.Engine);
        }

        /// <summary>
        /// Zero for a null engine or one that does not allow offline sync. Otherwise the size
        /// FileUtils reports for the offline file.
        /// </summary>
        public static Int64 OfflineFileSize(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return 0;
            }

            if (engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return FileUtils.GetFileSize(OfflineFileName(engine.OfflineEngine));
            }

            return 0;
        }

        /// <summary>
        /// Loads connections from the offline store before or instead of the server. It checks
        /// allowance, store presence and offline security, sets the engine's cache version and ID
        /// from the store, waits for pending writes and then reads the file.
        /// </summary>
        public static IEnumerable<Connection> PreloadConnections(ConnectionEngine engine)
        {
            if (engine is null)
            {
                // Empty results mean nothing to preload. Only a failed read of the offline file
                // below returns null.
                return Array.Empty<Connection>();
            }

            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return Array.Empty<Connection>();
            }

            BaseConnectionDataSource dataSource = engine.DataSource;
            BaseOfflineEngine offlineEngine = engine.OfflineEngine;
            // A missing store with a standard provider resets the engine's cache state, so the
            // next load goes to the source. Custom providers skip this check.
            if (!offlineEngine.Exists && !dataSource.IsCustomOffline)
            {
                Clear(engine);
                return Array.Empty<Connection>();
            }

            // If the engine's offline security does not load, no connections are returned.
            if (!engine.LoadOfflineSecurity())
            {
                return Array.Empty<Connection>();
            }

            // Version and cache ID are taken from the store, so later syncs compare against what
            // was loaded.
            offlineEngine.Initialize();

            engine.ConnectionCacheVersion = offlineEngine.Version;
            engine.ConnectionCacheID = offlineEngine.CacheID.ToString();

            // Pending writes for this engine land in the file before it is read.
            WaitForEmptyQueue(offlineEngine.Engine);

            List<Connection> connectionList = offlineEngine.LoadConnectionsFromOfflineFile()?.ToList();

            if (connectionList is null)
            {
                return null;
            }

            // In a personal vault, every non-template entry is stamped with the engine's
            // repository and marked private, along with any child not yet private.
            if (engine.UserVaultMode)
            {
                connectionList.Where(c => !c.IsTemplate).ToList().ForEach(c =>
                {
                    c.RepositoryID = engine.RepositoryID;
                    c.IsPrivate = true;

                    c.Children?.Where(child => !child.IsPrivate).ForEach(child => { child.IsPrivate = true; return; });
                });
            }

            List<Connection> connections = connectionList.ToList();
            // The provider gets the final list to adjust before it is returned.
            dataSource.Offline.PrepareConnections(engine, connections);
            return connections;
        }

        /// <summary>
        /// Replays offline activity log files into the live log. Each file is deleted after a
        /// successful replay, and also after a failure, so it is never replayed twice.
        /// </summary>
        public static void ProcessOfflineData()
        {
            // Entries are replayed only while online.
            if (IsOffline)
            {
                return;
            }

            if (!EngineCurrencyManager.DataSourceEngine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            String[] dataFiles = FileManager.GetOfflineDataFileNames();

            using (DebugStopwatchManager.Create("OfflineManager.ProcessOfflineData"))
            using (new LogToOfflineDisabler())
            {
                foreach (String file in dataFiles)
                {
                    // Files already on the startup delete list are not replayed.
                    if (OptionManager.Options.DeleteOnStartUp.Contains(file))
                    {
                        continue;
                    }

                    try
                    {
                        ProcessOfflineFile(file);
                    }
                    catch (Exception e)
                    {
                        // A file that fails to replay is logged and deleted. If deletion also
                        // fails, the file is put on the startup delete list, which the check above
                        // honors.
                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                        LogManager.LogDebug($"File: {file}");
                        DeleteOfflineFile(file);
                    }
                }
            }
        }

        public static void RemoveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            dataSource?.OfflineEngine.Remove(connection);
        }

        /// <summary>
        /// Clears the store, metadata included unless includeMeta is false, and then the engine
        /// state. Unlike Clear, it does not check offline allowance or touch the cache ID or
        /// version.
        /// </summary>
        public static void Reset(ConnectionEngine engine, Boolean includeMeta = true)
        {
            BaseOfflineEngine offlineEngine = engine.OfflineEngine;
            offlineEngine.ClearOfflineFile(false, includeMeta);
            offlineEngine.ClearEngine();
        }

        /// <summary>
        /// Undoes a cancelled merge for one engine. The store gets its changes rolled back, its
        /// version restored, and, for the context vault, its user overrides and both hashes
        /// restored from the snapshot.
        /// </summary>
        public static void RevertChanges(OfflineRollback rollback, List<OfflineChange> changes)
        {
            // Nothing can be undone without an offline engine.
            if (rollback?.OfflineEngine is null)
            {
                return;
            }

            // The batch opened here is closed through EndBatchAsync in the finally block, even if
            // a step throws.
            BeginBatch(rollback.Engine);

            try
            {
                if (changes is not null)
                {
                    // With null changes, the version and overrides are still restored below.
                    rollback.OfflineEngine.RollbackChanges(changes);
                }

                rollback.OfflineEngine.SetVersion(rollback.Version);

                // User overrides belong to the context vault only. Other vaults stop after the
                // version is restored.
                if (rollback.Engine.DataSource.VaultMode != VaultMode.Context)
                {
                    return;
                }

                rollback.OfflineEngine.SetUserOverrides(rollback.UserOverrides, rollback.UserOverridesHash,
                    rollback.UserOverridesHashOriginal);
            }
            finally
            {
                EndBatchAsync(rollback.Engine);
            }
        }

        /// <summary>
        /// Documentation setting of the engine's root. The global vault always forces sync, and a
        /// missing root disables it.
        /// </summary>
        public static SynchronizeDocumentationToOfflineMode RootSynchronizeDocumentationToOfflineMode(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return SynchronizeDocumentationToOfflineMode.Disabled;
            }

            if (engine.IsGlobal)
            {
                return SynchronizeDocumentationToOfflineMode.Force;
            }

            if (!engine.HasRootConnection)
            {
                return SynchronizeDocumentationToOfflineMode.Disabled;
            }

            // A root set to Parent has nothing above it, so it disables sync. Any other root
            // value, including Inherit, is returned as it is.
            if (engine.RootConnection.Security.SynchronizeDocumentationToOfflineMode == SynchronizeDocumentationToOfflineMode.Parent)
            {
                return SynchronizeDocumentationToOfflineMode.Disabled;
            }

            return engine.RootConnection.Security.SynchronizeDocumentationToOfflineMode;
        }

        /// <summary>
        /// Document counterpart of the method above, with the same rules.
        /// </summary>
        public static SynchronizeDocumentToOfflineMode RootSynchronizeDocumentToOfflineMode(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            if (engine.IsGlobal)
            {
                return SynchronizeDocumentToOfflineMode.Force;
            }

            if (!engine.HasRootConnection)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            // As for documentation: Parent at the root means Disabled, and any other value is
            // returned unchanged.
            if (engine.RootConnection.Security.SynchronizeDocumentToOfflineMode == SynchronizeDocumentToOfflineMode.Parent)
            {
                return SynchronizeDocumentToOfflineMode.Disabled;
            }

            return engine.RootConnection.Security.SynchronizeDocumentToOfflineMode;
        }

        /// <summary>
        /// Renames a group path in the given entries and writes the changed ones to the offline
        /// store in one batch.
        /// </summary>
        public static void SaveRenameToOffline(BaseConnectionDataSource dataSource, Connection[] connections, String oldValue, String newValue)
        {
            if (dataSource is null)
            {
                return;
            }

            // ReplaceGroup is called on each entry. Only entries for which it returns true are
            // synced.
            var updatedConnections = connections.Where(c => c.ReplaceGroup(oldValue, newValue)).ToArray();
            if (updatedConnections.IsNullOrEmpty())
            {
                return;
            }

            ConnectionEngine engine = dataSource.Engine;

            // The writes are queued between the batch opened here and the end-batch marker queued
            // in the finally block.
            BeginBatch(engine);

            try
            {
                SynchronizeToOffline(engine, updatedConnections);
            }
            finally
            {
                EndBatchAsync(engine);
            }
        }

        /// <summary>
        /// For the current data source's engine.
        /// </summary>
        public static void SetOfflinePasswordHash(SecureString password) => SetOfflinePasswordHash(EngineCurrencyManager.DataSourceEngine, password);

        /// <summary>
        /// Replaces the password hash in the engine's stored security info with the hash of the
        /// given password. It does nothing when no security info is stored.
        /// </summary>
        public static void SetOfflinePasswordHash(ConnectionEngine engine, SecureString password)
        {
            BaseOfflineEngine offlineEngine = engine?.OfflineEngine;
            if (offlineEngine?.SecurityInfoObject is not { } securityInfo)
                return;

            String hash = Managers.EncryptionManager.CreateHash(StringUtils.FromSecureString(password));
            securityInfo.OfflineHash = hash;

            // The updated object is assigned back through the property setter.
            offlineEngine.SecurityInfoObject = securityInfo;
        }

        /// <summary>
        /// Records the user overrides content and its hash in the offline engine. Online, the
        /// original hash moves with the current one. Offline, only the current hash moves, which
        /// lets the merge detect offline edits.
        /// </summary>
        public static void SetUserOverrides(ConnectionEngine engine, String content)
        {
            if (isLoadingSecurity)
            {
                return;
            }

            var offlineEngine = engine?.OfflineEngine;
            if (offlineEngine is null)
            {
                return;
            }

            // Online, pending offline user-specific changes are kept rather than overwritten by
            // the server's content until they are merged.
            if (!IsOffline && offlineEngine.HasOfflineUserSpecificSettingsChanges)
            {
                return;
            }

            if (offlineEngine.Engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                // The hash is a 32-bit string hash of the content. Example: online content A sets
                // both hashes to the hash of A. An offline edit to B leaves the original at A's
                // hash and the current one at B's hash, so SyncOfflineUserOverrideChanges sees a
                // difference.
                offlineEngine.UserOverrides = content;

                if (content.IsNullOrEmpty())
                {
                    // Empty content clears the hashes instead of hashing.
                    offlineEngine.UserOverridesHash = string.Empty;

                    if (!IsOffline)
                    {
                        offlineEngine.UserOverridesHashOriginal = string.Empty;
                    }
                }
                else
                {
                    String hash = content.GetHashCode32().ToString();
                    offlineEngine.UserOverridesHash = hash;

                    if (!IsOffline)
                    {
                        offlineEngine.UserOverridesHashOriginal = hash;
                    }
                }
            }
        }

        /// <summary>
        /// Queues entries to be written to an engine's offline store. The write itself happens on
        /// the offline sync thread in SyncToOfflineFile.
        /// </summary>
        public static void SynchronizeToOffline(ConnectionEngine engine, Connection[] connections)
        {
            if (connections.IsNullOrEmpty())
            {
                return;
            }

            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource is null)
            {
                return;
            }

            // Custom offline providers are not written through this queue.
            if (dataSource.IsCustomOffline)
            {
                return;
            }

            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return;
            }

            // The offline engine is initialized on the calling thread before queuing.
            engine.OfflineEngine.Initialize();

            OfflineSyncAction action = new OfflineSyncAction()
            {
                Connections = connections,
                Engine = engine
            };

            // Raised before the enqueue and lowered by ProcessQueue after the write, so
            // WaitForEmptyQueue covers this action.
            engine.IncrementQueueCount();

            _offlineSyncQueue.Enqueue(action);
        }

        public static void SynchronizeToOffline(ConnectionEngine engine, Connection connection)
        {
            SynchronizeToOffline(engine, [connection]);
        }

        public static void SynchronizeToOffline(BaseConnectionDataSource dataSource, Connection connection)
        {
            SynchronizeToOffline(dataSource?.Engine, [connection]);
        }

        /// <summary>
        /// Only the current shared vault's store keeps data source settings. Other engines are
        /// ignored.
        /// </summary>
        public static void UpdateCurrentOfflineDatasourceSettings(ConnectionEngine engine)
        {
            if (!engine.IsCurrentSharedVault())
            {
                return;
            }

            engine.OfflineEngine?.UpdateDataSourceSettings();
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        internal static void LogOrReport(Exception ex, Action<string> report = null)
        {
            if (ex is null)
            {
                return;
            }

            if (report is null)
            {
                LogManager.LogSilentError(ex);
                return;
            }

            report(ex.Message);
        }

        /// <summary>
        /// Writes the inputs that decide offline availability to the profiler log. Nothing is
        /// written unless the Offline profiler level is on.
        /// </summary>
        internal static void OfflineModeLogMessages(ConnectionEngine engine)
        {
            if (!BusinessManager.OptionService.IsProfilerLevel(ProfilerLevel.Offline))
                return;

            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource == null)
            {
                ProfileManager.LogDebug("    > DataSource : null", ProfilerLevel.Offline, true, true);
                return;
            }

            var context = dataSource.Context;

            ProfileManager.LogDebug($"    > DataSource : {dataSource}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.CachingMode : {dataSource.CachingMode}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.OfflineMode : {dataSource.OfflineMode}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.SupportOfflineMode : {dataSource.SupportOfflineMode}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > Engine.Repository.IsAllowedOffline : {engine.Repository?.IsAllowedOffline.ToString() ?? "null"}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.AllowOfflineCheck : {!dataSource.DisableAllowOfflineCheck}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > PolicyManager.Policy.OfflineMode : {PolicyManager.Policy.OfflineMode}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.IsDataSourceSettingsLoaded : {context.IsDataSourceSettingsLoaded}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.Context.DataSourceSettings.OfflineMode : {context.DataSourceSettings?.OfflineMode.ToString() ?? "null"}", ProfilerLevel.Offline, true, true);
            ProfileManager.LogDebug($"    > DataSource.IsSecuritySupported : {dataSource.IsSecuritySupported}", ProfilerLevel.Offline, true, true);
        }

        /// <summary>
        /// Reads the serialized data source settings from the engine's offline store, changes the
        /// security provider name, and writes them back under the DataSourceSetting property.
        /// </summary>
        internal static void SetSecurityProvider(BaseConnectionDataSource dataSource, String securityProviderName)
        {
            BaseOfflineEngine metaEngine = GetOfflineEngine(dataSource.Engine);
            DataSourceSettings settings = SerializationManager.LoadObjectFromString<DataSourceSettings>(metaEngine.GetDataSourceSettings());
            settings.SecurityProviderName = securityProviderName;
            metaEngine.SetProperty("DataSourceSetting", SerializationManager.SaveObjectToString(settings));
        }

        /// <summary>
        /// Polls every 100 ms for at most 100 rounds, about ten seconds, then returns whether the
        /// queue is empty or not.
        /// </summary>
        internal static void WaitForQueue<T>(BlockingQueue<T> queue) where T : BaseSyncAction
        {
            Boolean progressDisplayed = false;

            try
            {
                if (!queue.HasItems)
                {
                    return;
                }

                for (var i = 0; i < 100; i++)
                {
                    if (!queue.HasItems)
                    {
                        return;
                    }

                    // The wait dialog appears on the third round, about 200 ms in, so short waits
                    // show nothing.
                    if (i > 1 && !progressDisplayed)
                    {
                        progressDisplayed = true;
                        UIManager.ShowWaitProgress(MsgResources.SavingOfflineFile, WaitProgressMode.Full);
                    }

                    System.Threading.Thread.Sleep(100);
                }
            }
            finally
            {
                // The dialog is hidden only if it was shown.
                if (progressDisplayed)
                {
                    UIManager.HideWaitProgress(WaitProgressMode.Full);
                }
            }
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        internal static void LogOrReport(String value, Action<string> report = null)
        {
            if (String.IsNullOrEmpty(value))
            {
                return;
            }

            if (report is null)
            {
                LogManager.LogInfo(value);
                return;
            }

            report(value);
        }

        internal static String OfflineFileName(BaseOfflineEngine offlineEngine)
        {
            return offlineEngine.OfflineFileName;
        }

        /// <summary>
        /// Deletes a replayed offline log file. On any failure, the path is added to the startup
        /// delete list once and the options are saved.
        /// </summary>
        private static void DeleteOfflineFile(String file)
        {
            try
            {
                File.Delete(file);
            }
            catch
            {
                if (!OptionManager.Options.DeleteOnStartUp.Contains(file))
                {
                    OptionManager.Options.DeleteOnStartUp.Add(file);
                    OptionManager.SaveOptions();
                }
            }
        }

        /// <summary>
        /// Writes an engine's state to its offline store on a thread-pool thread: for the current
        /// shared vault its settings and security info, then the repository, cache ID, version and
        /// expiration, all in one batch.
        /// </summary>
        private static void DoSave(Object item)
        {
            // Passed in as an object by ThreadPool, so anything other than an engine is ignored.
            if (item is not ConnectionEngine engine)
            {
                return;
            }

            BaseOfflineEngine offlineEngine = engine.OfflineEngine;
            var isCurrentSharedVault = engine.IsCurrentSharedVault();

            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return;
            }

            var txtCurrentVault = isCurrentSharedVault ? " - Context" : String.Empty;

            using (DebugStopwatchManager.Create("OfflineManager.Save" + txtCurrentVault + " - " + engine.Repository?.Name))
            {
                offlineEngine.Initialize();

                try
                {
                    // All writes below happen in one offline batch, which the finally block closes
                    // even on failure.
                    offlineEngine.BeginBatch();

                    // Settings and security info are written only for the current shared vault.
                    if (isCurrentSharedVault)
                        using (DebugStopwatchManager.Create("DataSourceSettings"))
                        {
                            UpdateCurrentOfflineDatasourceSettings(engine);
                        }

                    if (isCurrentSharedVault)
                        using (DebugStopwatchManager.Create("SaveSecurityInfo"))
                        {
                            var securityInfo = engine.GetOfflineSecurityInfo();
                            var previousSecurityInfo = offlineEngine.SecurityInfoObject ?? new SecurityInfo();

                            // The user name from the engine's info wins, then the offline
                            // engine's, then the one stored before. The hash always comes from the
                            // offline engine when it has one, else from the stored info.
                            securityInfo.OfflineUser ??= offlineEngine.OfflineUserName ?? previousSecurityInfo.OfflineUser;
                            securityInfo.OfflineHash = offlineEngine.OfflineHash ?? previousSecurityInfo.OfflineHash;

                            offlineEngine.SecurityInfoObject = securityInfo;
                        }

                    using (DebugStopwatchManager.Create("Repository"))
                    {
                        // The repository is serialized into the store, so InternalLoadRepository
                        // can restore it offline.
                        offlineEngine.Repository = SerializationManager.SaveObjectToString(engine.Repository);
                    }

                    using (DebugStopwatchManager.Create("Expiration"))
                    {
                        Int32 daysExpiration = engine.DataSourceSettings.OfflineModeExpiration;
                        // A value below 1 means one year from now. Otherwise it is now plus that
                        // many days. Example: 30 gives thirty days from now, and 0 gives one year.
                        DateTime dateExpiration = daysExpiration < 1 ? DateTime.Now.AddYears(1) : DateTime.Now.AddDays(daysExpiration);
                        // On a development computer, a setting of exactly 0 becomes one minute
                        // instead of a year.
                        if (SystemManager.IsDevelopmentComputer)
                        {
                            if (daysExpiration == 0)
                            {
                                dateExpiration = DateTime.Now.AddMinutes(1);
                            }
                        }

                        // Cache ID and version are written along with the expiration through
                        // UpdateOffline.
                        UpdateOffline(engine, engine.ConnectionCacheID, engine.ConnectionCacheVersion, dateExpiration);
                    }
                }
                finally
                {
                    offlineEngine.EndBatch();
                }
            }
        }

        /// <summary>
        /// Appends an engine's offline edits to the shared list, each tagged with its engine,
        /// repository display name and repository ID.
        /// </summary>
        private static void GetOfflineEdits(ConnectionEngine engine, List<OfflineChange> changes, String name)
        {
            if (engine is null)
            {
                return;
            }

            List<OfflineChange> offlineEdits = engine.OfflineEngine.GetOfflineEdits();
            if (offlineEdits.IsNullOrEmpty())
            {
                return;
            }

            // SyncOfflineChanges groups changes by this Engine value into rollback snapshots, so
            // the tag must be the engine that owns the store.
            offlineEdits.ForEach(c =>
            {
                c.Engine = engine;
                c.RepositoryName = name;
                // Do NOT replace the c.RepositoryID with a RepositoryEntity.IDString => Add will not work because of unknown incomplete ID.
                c.RepositoryID = engine.RepositoryID;
                c.Offline.RepositoryID = c.RepositoryID;
            });

            changes.AddRange(offlineEdits);
        }

        private static BaseOfflineEngine GetOfflineEngine(ConnectionEngine engine, OfflineEngineType engineType)
        {
            // Picks the offline engine class for the type. SQLite goes through
            // CreateSQLiteOfflineEngine, Redis maps to MemoryOfflineEngine, and unknown types use
            // OpenMCDFv2.
            switch (engineType)
            {
                case RemoteDesktopManager.OfflineEngineType.OpenMCDF:
                    return new OpenMCDFOfflineEngine(engine);

                case RemoteDesktopManager.OfflineEngineType.OpenMCDFv2:
                    return new OpenMCDFv2OfflineEngine(engine);

                case RemoteDesktopManager.OfflineEngineType.SQLite:
                    return CreateSQLiteOfflineEngine(engine);

                case RemoteDesktopManager.OfflineEngineType.Redis:
                    return new MemoryOfflineEngine(engine);

                default:
                    return new OpenMCDFv2OfflineEngine(engine);
            }
        }

        private static Connection GetOriginalConnection(Connection connection, BaseOfflineEngine offlineEngine)
        {
            if (offlineEngine is null)
            {
                return null;
            }

            if (connection is null)
            {
                return null;
            }

            // Deserializes the copy of the entry that the offline engine kept from before the
            // edit. ProcessRejects uses it to restore removed or updated entries.
            return SerializationManager.LoadObjectFromString<Connection>(offlineEngine.GetOriginalData(connection));
        }

        /// <summary>
        /// Leaves offline mode after too many wrong offline passwords. Caches are reset, the store
        /// is unloaded and cleared, and the data source is logged off.
        /// </summary>
        private static void GoDisconnected(ConnectionEngine engine)
        {
            var offlineEngine = engine?.OfflineEngine;
            if (offlineEngine is null)
                return;

            // Memory caches are reset and the store is marked unloaded before Clear runs.
            engine.ResetCache();
            offlineEngine.OfflineUnloaded();
            // #30348 - When going back online, all passwords are blanked. This is caused by the offline file being loaded back in memory.
            // To fix this, we are clearing the offline file when no connection is possible.
            Clear(engine);
            LogManager.LogDebug("OfflineManager GoDisconnected logoff datasource");
            ConnectionManager.Logoff(false, false, engine);
        }

        /// <summary>
        /// Single cache of offline engines. Hits return the stored instance, and misses build one
        /// and store it, all under the lock so every caller with the same key shares one instance.
        /// </summary>
        private static BaseOfflineEngine InternalGetOfflineEngine(ConnectionEngine engine = null, BaseConnectionDataSource dataSource = null, Boolean isMeta = false)
        {
            // NOTE : One of two must be defined.
            if (engine is null && dataSource is null)
            {
                return null;
            }

            // NOTE : Make sure Meta engines are kept in a separate key and don't overwrite the default engine.
            lock (_engineMappingsLock)
            {
                String key = MappingKey(dataSource, isMeta, engine);

                // On a hit, the cached engine is returned, with its connection engine replaced
                // when a different one is given. A meta engine keeps its first connection engine
                // unless that one is null.
                if (_engineMappings.TryGetValue(key, out BaseOfflineEngine offlineEngine))
                {
                    BaseOfflineEngine retVal = offlineEngine;

                    // Only overwrite engine if sent.
                    if (engine is not null && retVal.Engine != engine)
                    {
                        // Allow to override null value.
                        if (!isMeta || retVal.Engine is null)
                        {
                            retVal.Engine = engine;
                        }
                    }

                    return retVal;
                }

                // On a miss without a connection engine, one is built on the default repository
                // ID. The data source, when given, picks the engine type.
                ConnectionEngine newEngine = engine ?? new ConnectionEngine(dataSource, RepositoryManager.DefaultRepositoryID.ToString(), null);

                BaseOfflineEngine retVal2 = GetOfflineEngine(newEngine, OfflineEngineType(dataSource ?? engine.DataSource));
                retVal2.IsMeta = isMeta;
                // Added while still holding the lock, so two callers racing on the same key get
                // the same instance.
                _engineMappings.Add(key, retVal2);
                return retVal2;
            }
        }

        [SuppressMessage("csharpsquid", "S3776:Cognitive Complexity", Justification = "<Pending>")]
        private static Boolean InternalHasOfflineChanges(ConnectionEngine engine)
        {
            if (engine?.OfflineEngine is null)
            {
                return false;
            }

            if (IsSyncingChanges)
            {
                return false;
            }

            if (!engine.OfflineEngine.Exists)
            {
                return false;
            }

            if (!engine.AllowOffline(OfflineMode.SyncNoCreateHash))
            {
                return false;
            }

            return engine.OfflineEngine.HasOfflineChanges;
        }

        /// <summary>
        /// Restores the repository that DoSave wrote. A value that cannot be read is logged at
        /// debug level and the engine keeps its current repository.
        /// </summary>
        private static void InternalLoadRepository(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return;
            }

            try
            {
                RepositoryEntity repository = SerializationManager.LoadObjectFromString<RepositoryEntity>(engine.OfflineEngine.Repository);
                engine.SetRepository(repository);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Errors reading the stored security info are logged and treated as no info.
        /// </summary>
        private static SecurityInfo InternalLoadSecurity(ConnectionEngine engine)
        {
            if (engine is null)
            {
                return null;
            }

            try
            {
                return engine.OfflineEngine.SecurityInfoObject;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        private static String MappingKey(BaseConnectionDataSource dataSource, Boolean isMeta, ConnectionEngine engine = null)
        {
            // The key is the data source ID and an underscore, then either "_META" or the
            // lowercased repository ID. Data source values win over the engine's. Example: ID X
            // and repository "Abc" give "X_abc", and the meta key is "X__META".
            var key = $"{dataSource?.ID.ToString() ?? engine?.DataSourceID.ToString()}_";
            key += isMeta ? "_META" : $"{dataSource?.RepositoryID.ToLower() ?? engine?.RepositoryID.ToLower()}";
            return key;
        }

        /// <summary>
        /// Loop of the offline sync thread. Each pass takes the dequeued actions, filters them,
        /// groups them by engine and writes each group through SyncToOfflineFile.
        /// </summary>
        private static void OfflineSyncMergeThread()
        {
            ProcessQueue(
                _offlineSyncQueue,
                actions =>
                {
                    // Drops nulls, actions without an engine, and actions with neither entries nor
                    // an end-batch flag. The rest are grouped by engine, so each SyncToOfflineFile
                    // call handles one engine.
                    List<IGrouping<ConnectionEngine, OfflineSyncAction>> groups = actions.Where(i => i is not null && (!i.Connections.IsNullOrEmpty() || i.EndBatch) && i.Engine is not null).GroupBy(a => a.Engine).ToList();
                    // With the multi-thread option off, the writes are handed to
                    // ThreadManager.Invoke instead of running on this thread.
                    if (OptionManager.Options.DisableOfflineMultiThread)
                    {
                        ThreadManager.Invoke(() => { groups.ForEach(SyncToOfflineFile); }, true, false);
                    }
                    else
                    {
                        groups.ForEach(SyncToOfflineFile);
                    }
                });
        }

        /// <summary>
        /// Applies accepted offline changes to the live data source. The result is the number of
        /// changes that failed.
        /// </summary>
        private static Int32 ProcessAccepts(OfflineRollback rollback, List<OfflineChange> changes)
        {
            if (changes.IsNullOrEmpty())
            {
                return 0;
            }

            BaseOfflineEngine offlineEngine = rollback?.OfflineEngine;
            if (offlineEngine is null)
            {
                return 0;
            }

            Int32 errorCount = 0;
            // Only accepted changes, ordered: recording outputs first, then plain entries before
            // groups, then removes, adds, updates, and finally by group path. Example: an added
            // group and a removed entry give the removed entry first.
            changes = changes.Where(s => s.Accept.HasValue && s.Accept.Value)
                .OrderByDescending(c => c.Offline.ConnectionType == ConnectionType.RecordingOutput)
                .ThenBy(c => ConnectionDefinitionManager.IsGroupType(c.Offline))
                .ThenBy(c => c.Offline.OfflineAction == OfflineAction.Remove
                    ? 0
                    : c.Offline.OfflineAction == OfflineAction.Add
                        ? 1
                        : 2)
                .ThenBy(c => c.Offline.Group)
                .ToList();

            changes.ForEach(s =>
            {
                var connection = s.Offline;
                try
                {
                    // Each change goes through ConnectionManager on the connection engine of the
                    // snapshot's offline engine.
                    switch (connection.OfflineAction)
                    {
                        case OfflineAction.Remove:
                            ConnectionManager.DeleteConnection(offlineEngine.Engine, connection);
                            break;

                        case OfflineAction.Add:
                            ConnectionManager.AddConnection(offlineEngine.Engine, connection);
                            break;

                        case OfflineAction.Update:
                            ConnectionManager.SaveConnection(offlineEngine.Engine, connection);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failure is counted and logged, and the remaining changes still run.
                    errorCount++;
                    LogManager.LogInfo($"Accept - Offline sync failed for Path\\Name \"{connection}\" - ID \"{connection.ID}\" - Action \"{connection.OfflineAction}\"");
                    LogManager.LogSilentError(e);
                }
            });

            return errorCount;
        }

        /// <summary>
        /// Decrypts one offline log file and replays it through the matching LogManager method,
        /// then deletes the file.
        /// </summary>
        private static void ProcessOfflineFile(String file)
        {
            // A file that does not decrypt to OfflineData is left in place by this method.
            if (Managers.EncryptionManager.LoadObjectFromEncryptedFile<OfflineData>(file, false) is not { } offlineData)
            {
                return;
            }

            switch (offlineData.LogType)
            {
                case LogConnectionInfoType.ConnectionClosed:
                    LogManager.LogConnectionClosed(ToLogConnectionClosedInfo(offlineData), false);
                    break;

                case LogConnectionInfoType.ConnectionOpened:
                    LogManager.LogConnectionOpened(ToLogConnectionOpenedInfo(offlineData), false);
                    break;

                case LogConnectionInfoType.VPNClosed:
                    LogManager.LogVPNClosed(ToLogVPNClosedInfo(offlineData));
                    break;

                case LogConnectionInfoType.VPNOpened:
                    LogManager.LogVPNOpened(ToLogVPNOpenedInfo(offlineData));
                    break;

                case LogConnectionInfoType.MacroScriptTool:
                    LogManager.LogMacroScriptToolExecution(ToLogMacroScriptToolExecutionInfo(offlineData));
                    break;

                case LogConnectionInfoType.CredentialsSentToPlugin:
                    LogManager.LogCredentialsSentToPlugin(offlineData.Connection, false);
                    break;
                case LogConnectionInfoType.ConnectionInformation:
                    LogManager.LogConnectionInformation(ToLogConnectionInformationInfo(offlineData), false);
                    break;
            }
            // Deleted after replay. An unknown log type is deleted without any replay.
            DeleteOfflineFile(file);
        }

        /// <summary>
        /// Worker loop shared by both sync threads. It takes actions off a queue, runs them, logs
        /// failures, and lowers each action's engine count afterwards.
        /// </summary>
        private static void ProcessQueue<T>(BlockingQueue<T> q, Action<List<T>> process, Int32? maxDequeue = null) where T : BaseSyncAction
        {
            // Runs until the queue is both stopped and empty, so items queued before Stop are
            // still handled.
            while (!q.IsStopped || q.HasItems)
            {
                T first = q.Dequeue();

                // A null from Dequeue is skipped.
                if (first is null)
                {
                    continue;
                }

                List<T> list = [first];
                // More items are batched only when maxDequeue is given. The offline queue passes
                // none and the vault queue passes 1, so in both cases each pass handles a single
                // action.
                while (q.HasItems && maxDequeue != null && list.Count < maxDequeue.Value)
                {
                    T next = q.Dequeue();

                    if (next is null)
                    {
                        continue;
                    }

                    list.Add(next);
                }

                // Failures are logged and never stop the thread.
                try
                {
                    process(list);
                }
                catch (Exception e)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                }

                // Each action's engine count is lowered after processing, success or failure,
                // which is what releases WaitForEmptyQueue.
                list.ForEach(a => { a?.Engine?.DecrementQueueCount(); });
            }
        }

        /// <summary>
        /// Undoes rejected offline changes against the live engine, in the same order as accepts.
        /// The result is the number of changes that failed.
        /// </summary>
        private static Int32 ProcessRejects(OfflineRollback rollback, List<OfflineChange> changes)
        {
            if (changes.IsNullOrEmpty())
            {
                return 0;
            }
            BaseOfflineEngine offlineEngine = rollback?.OfflineEngine;
            if (offlineEngine is null)
            {
                return 0;
            }

            Int32 errorCount = 0;

            // Every change not explicitly accepted, undecided ones included, is rejected.
            changes = changes.Where(s => !s.Accept.HasValue || !s.Accept.Value)
            .OrderByDescending(c => c.Offline.ConnectionType == ConnectionType.RecordingOutput)
            .ThenBy(c => ConnectionDefinitionManager.IsGroupType(c.Offline))
            .ThenBy(c => c.Offline.OfflineAction == OfflineAction.Remove
                ? 0
                : c.Offline.OfflineAction == OfflineAction.Add
                    ? 1
                    : 2)
            .ThenBy(c => c.Offline.Group).ToList();

            changes.ForEach(s =>
            {
                var connection = s.Offline;
                try
                {
                    switch (connection.OfflineAction)
                    {
                        case OfflineAction.Remove:
                            // A rejected remove or update merges the copy saved at edit time back
                            // into the engine.
                            ConnectionManager.DoMergeConnections(rollback.Engine, new[] { GetOriginalConnection(connection, rollback.OfflineEngine) }, true);
                            break;

                        case OfflineAction.Add:
                            // A rejected add is removed from the engine and from the offline
                            // store.
                            ConnectionManager.RemoveConnectionByID(connection.ID, rollback.Engine);
                            offlineEngine.Remove(connection);
                            break;

                        case OfflineAction.Update:
                            ConnectionManager.DoMergeConnections(rollback.Engine, new[] { GetOriginalConnection(connection, rollback.OfflineEngine) }, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    errorCount++;
                    LogManager.LogInfo($"Rejects - Offline sync failed for Path\\Name \"{connection}\" - ID \"{connection.ID}\" - Action \"{connection.OfflineAction}\"");
                    LogManager.LogSilentError(e);
                }
            });

            return errorCount;
        }

        /// <summary>
        /// Removes both cache keys of a data source, the repository key and the meta key.
        /// </summary>
        private static void RemoveMapping(BaseConnectionDataSource dataSource)
        {
            lock (_engineMappingsLock)
            {
                String key = MappingKey(dataSource, false);
                _engineMappings.Remove(key);

                key = MappingKey(dataSource, true);
                _engineMappings.Remove(key);
            }
        }

        /// <summary>
        /// Writes one activity log entry to its own encrypted file in the offline data directory,
        /// for ProcessOfflineData to replay later.
        /// </summary>
        private static void SaveOfflineData(OfflineData offlineData)
        {
            if (offlineData is null)
            {
                return;
            }

            // While this flag is set, no file is written.
            if (LogToOfflineDisabled)
            {
                return;
            }

            // The name is the local time in sortable format with colons turned into hyphens, an
            // underscore, the counter padded to four digits, and ".off". A counter of 7 gives a
            // name ending in "_0007.off".
            String file = $"{DateTime.Now.ToString("s").Replace(":", "-")}_{OfflineOperationCounter:0000}{".off"}";
            file = FileUtils.Combine(FileManager.OfflineDataDirectory, file);

            OfflineOperationCounter++;

            // The directory is created on demand before the first write.
            if (!Directory.Exists(FileManager.OfflineDataDirectory))
            {
                Directory.CreateDirectory(FileManager.OfflineDataDirectory);
            }

            Managers.EncryptionManager.SaveObjectToEncryptedFile(file, offlineData, Path.GetFileName(file), false);
        }

        /// <summary>
        /// Creates one sync worker thread at the lowest priority.
        /// </summary>
        private static void StartThread(String name, ThreadStart start)
        {
            // These are foreground threads, so the process stays alive until both loops end, which
            // follows Close stopping the vault queue.
            var t = new Thread(start)
            {
                Priority = ThreadPriority.Lowest,
                IsBackground = false,
                Name = name
            };

            // The ID is recorded before Start. It is already known at construction, so
            // IsOfflineThread matches from the thread's very first pass.
            backgroundThreadIDs.Add(t.ManagedThreadId);

            t.Start();
        }

        /// <summary>
        /// MinValue means unset, so only dates that were set overwrite those in the log info.
        /// </summary>
        private static void SyncDates(OfflineData offlineData, LogConnectionInfo result)
        {
            if (offlineData.EndDateTime != DateTime.MinValue)
                result.EndDateTime = offlineData.EndDateTime;

            if (offlineData.EndDateTimeUtc != DateTime.MinValue)
                result.EndDateTimeUtc = offlineData.EndDateTimeUtc;
            if (offlineData.StartDateTime != DateTime.MinValue)
            {
                result.StartDateTime = offlineData.StartDateTime;
            }
            if (offlineData.StartDateTimeUtc != DateTime.MinValue)
            {
                result.StartDateTimeUtc = offlineData.StartDateTimeUtc;
            }
        }

        /// <summary>
        /// Start dates treat MinValue as unset. End dates treat null as unset.
        /// </summary>
        private static void SyncDates(LogConnectionInfo info, OfflineData result)
        {
            if (info.StartDateTime != DateTime.MinValue)
            {
                result.StartDateTime = info.StartDateTime;
            }
            if (info.StartDateTimeUtc != DateTime.MinValue)
            {
                result.StartDateTimeUtc = info.StartDateTimeUtc;
            }
            if (info.EndDateTime != null)
            {
                result.EndDateTime = info.EndDateTime.Value;
            }
            if (info.EndDateTimeUtc != null)
            {
                result.EndDateTimeUtc = info.EndDateTimeUtc.Value;
            }
        }

        /// <summary>
        /// Copies documentation pages and documentation attachments into the offline embedded info
        /// of entries, according to each entry's documentation sync setting. Stats are updated, and
        /// changed entries are queued through the normal sync path.
        /// </summary>
        private static void SyncDocumentation(ConnectionEngine engine)
        {
            // Runs only for a ready, online data source that supports offline documentation,
            // allows offline sync and has offline mode available.
            if (engine?.DataSource is null)
            {
                return;
            }

            if (!engine.DataSource.IsReady)
            {
                return;
            }

            if (engine.DataSource.IsOffline)
            {
                return;
            }

            if (!engine.DataSource.SupportOfflineDocumentation)
            {
                return;
            }

            if (!engine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            if (!engine.OfflineModeAvailable())
            {
                return;
            }

            // A check of local settings made before any pages are fetched from the data source.
            if (!HasAtLeastOneSyncDocumentationToOffline(engine))
            {
                ProfileManager.LogDebug("Documentation - No entries set to sync offline documentation", ProfilerLevel.Documentation);
                return;
            }

            // Pages and documentation attachments come from the data source, filtered by the size
            // limit in megabytes.
            ConnectionHandbookPage[] documentationPages = engine.DataSource.Handbook.GetAllConnectionsHandbooksBelowMaximumSize(engine.RepositoryID, engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize);
            if (documentationPages.IsNullOrEmpty())
            {
                ProfileManager.LogDebug($"Documentation - No documentaton pages under the maximum size for offline synchronization", ProfilerLevel.Documentation);
                return;
            }

            AttachmentItem[] attachmentDocuments = engine.DataSource.Attachment.GetAllDocumentationAttachmentsInVaultRespectingSizeConstraint(engine.RepositoryID, engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize).ToArray();

            OfflineStats stats = engine.OfflineEngine.Stats;

            List<Connection> documentableConnections = new List<Connection>();

            // Builds the list of distinct entries that own at least one fetched page. Pages whose
            // entry is not found in the engine are skipped.
            foreach (ConnectionHandbookPage handbookPage in documentationPages)
            {
                if (handbookPage is null)
                {
                    continue;
                }

                Connection connection = engine.FindConnection(handbookPage.ConnectionID);

                if (connection is null)
                {
                    continue;
                }

                if (documentableConnections.Any(c => c.ID == connection.ID))
                {
                    continue;
                }

                documentableConnections.Add(connection);
            }

            if (documentableConnections.Count == 0)
            {
                ProfileManager.LogDebug("Documentation - No entries found matching the fetched documentation pages", ProfilerLevel.Documentation);
            }

            // Reset stats counters.
            stats.ResetDocumentation();
            stats.ResetDocumentationAttachments();

            // Label added to log lines once a page or attachment has to be fetched by ID. Once
            // set, it stays set for the rest of the pass.
            String forced = null;
            List<Connection> saves = new List<Connection>();

            foreach (Connection connection in documentableConnections)
            {
                // Entries whose documentation the user may not view are skipped.
                if (!engine.Role.HasAccess(connection, SecurityRoleRight.VaultViewDocumentation))
                {
                    continue;
                }

                SynchronizeDocumentationToOfflineMode syncDocument = GetSynchronizeDocumentationToOfflineMode(engine, connection);

                Boolean connectionSaveRequired = false;

                switch (syncDocument)
                {
                    case SynchronizeDocumentationToOfflineMode.Disabled:
                        {
                            // Disabled: entries with a pending offline action or no embedded info
                            // are left alone. Otherwise their stored pages and attachments are
                            // emptied.
                            if (connection.OfflineAction != OfflineAction.None || !connection.HasOfflineEmbeddedDataInfo)
                            {
                                continue;
                            }

                            ProfileManager.LogDebug($"Documentation - Cleared - {connection.Name}", ProfilerLevel.Documentation);
                            connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages = Array.Empty<ConnectionHandbookPage>();
                            connection.OfflineEmbeddedDataInfo.OfflineDocumentationAttachments = Array.Empty<AttachmentItem>();
                            break;
                        }
                    case SynchronizeDocumentationToOfflineMode.Enabled:
                    case SynchronizeDocumentationToOfflineMode.Force:
                        {
                            // ReSharper disable AccessToModifiedClosure
                            foreach (ConnectionHandbookPage documentationPage in documentationPages
                                .Where(d => string.Equals(d.ConnectionID, connection.IDString, StringComparison.OrdinalIgnoreCase)))
                            {
                                ConnectionHandbookPage currentHandbookPage = documentationPage;

                                // A listed page without data needs its content fetched by ID.
                                Boolean isDataEmpty = string.IsNullOrEmpty(currentHandbookPage.Data);

                                // Without Force, an empty page is not fetched, and any stored copy
                                // of it is removed. Force goes on to fetch it.
                                if (syncDocument != SynchronizeDocumentationToOfflineMode.Force && isDataEmpty)
                                {
                                    if (connection.OfflineEmbeddedDataInfo?.OfflineDocumentationPages != null &&
                                        connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages.Length > 0 &&
                                        connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages.Any(d => d.ID.Equals(currentHandbookPage.ID, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        connection.OfflineEmbeddedDataInfo.RemoveDocumentationPage(currentHandbookPage.ID);
                                        ProfileManager.LogDebug($"Connection {connection.Name} - Cleared Documentation- {currentHandbookPage.Name})", ProfilerLevel.Documentation);
                                    }
                                    continue;
                                }

                                ConnectionHandbookPage offlineDocumentationPage =
                                    connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages.FirstOrDefault(d => d.ID == documentationPage.ID);

                                // Documentation page was already previously stored in the offline meta information data.
                                if (connection.HasOfflineEmbeddedDataInfo && offlineDocumentationPage is not null)
                                {
                                    // Already stored: only counted in the stats, with size taken
                                    // as two bytes per character. Example: 500 characters count as
                                    // 1000 bytes.
                                    if (!string.IsNullOrEmpty(offlineDocumentationPage.Data))
                                    {
                                        long bytesSize = offlineDocumentationPage.Data.Length * 2;
                                        stats.DocumentationOfflineTotalBytes += bytesSize;
                                        stats.DocumentationOfflineCount++;
                                        if (isDataEmpty)
                                        {
                                            stats.DocumentationOfflineForceCount++;
                                        }
                                    }
                                    continue;
                                }

                                // Retrieve the documentation page from the database.
                                if (isDataEmpty)
                                {
                                    // The full page is fetched from the data source by its ID.
                                    currentHandbookPage = engine.DataSource.Handbook.GetHandbookPageByID(documentationPage.ID, connection);
                                }

                                // Attempt to save the data that can be possibly found in the database.
                                if (!string.IsNullOrEmpty(currentHandbookPage.Data))
                                {
                                    stats.DocumentationOfflineTotalBytes += currentHandbookPage.Data.Length * 2;
                                    stats.DocumentationOfflineCount++;

                                    if (isDataEmpty)
                                    {
                                        forced ??= " [" + UIResources.lblForced + "]"; // Has to be done here because of resource manager.
                                        stats.DocumentationOfflineForceCount++;
                                    }

                                    ProfileManager.LogDebug($"Documentation - Synchronized{forced} - {connection.Name} - Documentation Name - ({currentHandbookPage.Name})", ProfilerLevel.Documentation);
                                    // The page array is rebuilt with the new page appended, and
                                    // the entry is marked for saving.
                                    List<ConnectionHandbookPage> pages = connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages.ToList();
                                    pages.Add(currentHandbookPage);
                                    connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages = pages.ToArray();
                                    connectionSaveRequired = true;

                                }
                            }

                            if (attachmentDocuments is null)
                            {
                                continue;
                            }

                            foreach (AttachmentItem documentationAttachment in attachmentDocuments.Where(a => string.Equals(a.ConnectionIDString, connection.IDString, StringComparison.OrdinalIgnoreCase)))
                            {
                                AttachmentItem currentDocumentationAttachment = documentationAttachment;
                                // Attachments follow the same rules as pages, with size counted as
                                // the raw byte length.
                                Boolean isDataEmpty = ArrayUtils.IsNullOrEmpty(currentDocumentationAttachment.AttachmentData);

                                if (syncDocument != SynchronizeDocumentationToOfflineMode.Force && isDataEmpty)
                                {
                                    if (connection.OfflineEmbeddedDataInfo?.OfflineDocumentationAttachments != null &&
                                        connection.OfflineEmbeddedDataInfo?.OfflineDocumentationAttachments.Length > 0 &&
                                        connection.OfflineEmbeddedDataInfo.OfflineDocumentationAttachments.Any(a => a.ID == currentDocumentationAttachment.ID))
                                    {
                                        connection.OfflineEmbeddedDataInfo.RemoveDocumentationAttachment(currentDocumentationAttachment.IDString);
                                        ProfileManager.LogDebug($"Connection {connection.Name} - Cleared Documentation Attachment - {currentDocumentationAttachment.Title})", ProfilerLevel.Documentation);
                                    }
                                    continue;
                                }

                                AttachmentItem offlineDocumentationAttachment =
                                    connection.OfflineEmbeddedDataInfo.OfflineDocumentationAttachments.FirstOrDefault(d => d.ID == currentDocumentationAttachment.ID);

                                // Documentation attachment was already previously stored in the offline meta information data.
                                if (connection.HasOfflineEmbeddedDataInfo && offlineDocumentationAttachment is not null)
                                {
                                    if (!ArrayUtils.IsNullOrEmpty(offlineDocumentationAttachment.AttachmentData))
                                    {
                                        long bytesSize = offlineDocumentationAttachment.AttachmentData.Length;
                                        stats.DocumentationAttachmentsOfflineTotalBytes += bytesSize;
                                        stats.DocumentationAttachmentsOfflineCount++;

                                        if (isDataEmpty)
                                        {
                                            stats.DocumentationAttachmentsOfflineForceCount++;
                                        }
                                    }
                                    continue;
                                }

                                // Some provider needs to retrieve attachment differently
                                // #33303 - When using a connection cache from a Hub, the attachment id is not the real id returned from the Hub.
                                if (isDataEmpty)
                                {
                                    // On a Hub, the data is fetched into the current item.
                                    // Elsewhere, the item is replaced by one loaded with its data
                                    // by ID.
                                    if (DataSourceManager.IsHub)
                                    {
                                        currentDocumentationAttachment.AttachmentData = engine.DataSource.Attachment.GetDocument(currentDocumentationAttachment);
                                    }
                                    else
                                    {
                                        currentDocumentationAttachment = engine.DataSource.Attachment.GetAttachmentWithDataByID(currentDocumentationAttachment.IDString);
                                    }
                                }

                                // Attempt to save the data that can be possibly found in the database.
                                if (!ArrayUtils.IsNullOrEmpty(currentDocumentationAttachment.AttachmentData))
                                {
                                    stats.DocumentationAttachmentsOfflineTotalBytes += currentDocumentationAttachment.AttachmentData.Length;
                                    stats.DocumentationAttachmentsOfflineCount++;

                                    if (isDataEmpty)
                                    {
                                        forced ??= " [" + UIResources.lblForced + "]"; // Has to be done here because of resource manager.
                                        stats.DocumentationAttachmentsOfflineForceCount++;
                                    }

                                    ProfileManager.LogDebug($"Documentation - Synchronized{forced} - {connection.Name} - Documentation Attachment Name - ({currentDocumentationAttachment.Title})", ProfilerLevel.Documentation);
                                    List<AttachmentItem> items = connection.OfflineEmbeddedDataInfo.OfflineDocumentationAttachments.ToList();
                                    items.Add(currentDocumentationAttachment);
                                    connection.OfflineEmbeddedDataInfo.OfflineDocumentationAttachments = items.ToArray();
                                    connectionSaveRequired = true;
                                }
                            }

                            break;
                        }
                }

                if (connectionSaveRequired)
                {
                    // A copy with full serialization is queued, so the object given to the sync
                    // thread is not the live entry.
                    Connection copy = connection.Copy();
                    copy.SerializationMode = SerializationMode.Full;
                    saves.Add(copy);
                }
            }

            // Stats are assigned back to the offline engine after counting.
            engine.OfflineEngine.Stats = stats;

            if (saves.IsNullOrEmpty())
            {
                return;
            }

            if (ProfileManager.IsProfilerLevel(ProfilerLevel.Documentation))
            {
                ProfileManager.LogDebug($"Documentation - Data Source : {engine.DataSource}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation - Root setting : {RootSynchronizeDocumentationToOfflineMode(engine)}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation - Max size : {engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize} {UIResources.lblMB}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation - Size : {FormatManager.FormatFileSize(stats.DocumentationOfflineTotalBytes).Trim()}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation Attachments - Size : {FormatManager.FormatFileSize(stats.DocumentationAttachmentsOfflineTotalBytes).Trim()}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation - Synchronized Count : {stats.DocumentationOfflineCount} ({stats.DocumentationOfflineForceCount})", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Documentation Attachments - Synchronized Count : {stats.DocumentationAttachmentsOfflineCount} ({stats.DocumentationAttachmentsOfflineForceCount})", ProfilerLevel.Documentation);
            }
            
            // Changed entries go through SynchronizeToOffline like any other write.
            SynchronizeToOffline(engine, saves.ToArray());
        }

        /// <summary>
        /// Copies embedded documents into the offline embedded info of entries, by each entry's
        /// document sync setting and the size limit. Stats are updated, and changed entries are
        /// queued for the offline store.
        /// </summary>
        private static void SyncDocuments(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource;
            if (dataSource is null)
            {
                return;
            }

            if (!dataSource.IsReady || dataSource.IsOffline)
            {
                return;
            }

            if (!engine.AllowOffline(OfflineMode.SyncAllowHash))
            {
                return;
            }

            OfflineStats stats = engine.OfflineEngine.Stats;

            // Only entries with an attached embedded document are candidates.
            Connection[] documentList = engine.InternalConnectionList.List.Where(d => d.HasAttachedDocument)
                .Where(d => d.DocumentDataMode == DocumentDataMode.Embedded).ToArray();

            stats.ResetDocuments();
            // DocumentCount counts all candidates, not only those synced.
            stats.DocumentCount = documentList.Length;

            String forced = null;
            List<Connection> saves = new List<Connection>();

            documentList.ForEach(d =>
            {
                SynchronizeDocumentToOfflineMode syncDocument = GetSynchronizeDocumentToOfflineMode(engine, d);

                switch (syncDocument)
                {
                    case SynchronizeDocumentToOfflineMode.Disabled:
                        {
                            // Disabled: entries with a pending offline action or no stored
                            // document are skipped. Otherwise the stored copy is cleared and the
                            // entry is saved.
                            if (d.OfflineAction != OfflineAction.None)
                            {
                                return;
                            }

                            if (!d.HasOfflineEmbeddedDataInfo || !d.OfflineEmbeddedDataInfo.HasDocumentInformation())
                            {
                                return;
                            }

                            ProfileManager.LogDebug($"Document - Cleared - {d.Name}", ProfilerLevel.Documentation);
                            d.OfflineEmbeddedDataInfo.ClearDocumentInformation();
                            break;
                        }
                    case SynchronizeDocumentToOfflineMode.Enabled:
                    case SynchronizeDocumentToOfflineMode.Force:
                        {
                            // Make sure we do not take a gigantic file.
                            Boolean forceSync = d.DocumentSize > engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize * 1024 * 1024;

                            // forceSync is true when the document is larger than the limit
                            // converted to bytes. Example: a limit of 10 is 10,485,760 bytes. Too
                            // large and not Force: a stored copy is cleared and saved, otherwise
                            // the entry is skipped.
                            if (syncDocument != SynchronizeDocumentToOfflineMode.Force && forceSync)
                            {
                                if (d.HasOfflineEmbeddedDataInfo && d.OfflineEmbeddedDataInfo.HasDocumentInformation())
                                {
                                    ProfileManager.LogDebug($"Document - Cleared - {d.Name} ({FormatManager.FormatFileSize(d.DocumentSize).Trim()})", ProfilerLevel.Documentation);
                                    d.OfflineEmbeddedDataInfo.ClearDocumentInformation();
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                // If we already have a document information stored, we can skip.
                                if (d.HasOfflineEmbeddedDataInfo && d.OfflineEmbeddedDataInfo.HasDocumentInformation())
                                {
                                    // Already stored: only counted in stats and returned from, so
                                    // the entry is not saved again.
                                    if (!ArrayUtils.IsNullOrEmpty(d.OfflineEmbeddedDataInfo.Data))
                                    {
                                        stats.DocumentOfflineTotalBytes += d.OfflineEmbeddedDataInfo.Data.Length;
                                        stats.DocumentOfflineCount++;
                                        if (forceSync)
                                        {
                                            forced ??= " [" + UIResources.lblForced + "]"; // Has to be done here because of resource manager.
                                            stats.DocumentOfflineForceCount++;
                                        }
                                    }

                                    return;
                                }

                                // An earlier export that found no bytes is not retried.
                                if (d.OfflineEmbeddedDataInfo.IsEmptyBytes)
                                {
                                    return;
                                }

                                // Retrieve the document stored LOCALLY.
                                var (bytes, fileMetaInformation) = AttachmentManager.ExportEmbeddedAttachment(engine, d.IDString, PrivateAttachmentType.Embedded, true);

                                if (bytes is null)
                                {
                                    ProfileManager.LogDebug("Document - Missing bytes" + forced + " - " + d.Name, ProfilerLevel.Documentation);
                                    // Missing bytes are remembered, so later passes skip this
                                    // entry. The entry is still saved with that flag.
                                    d.OfflineEmbeddedDataInfo.IsEmptyBytes = true;
                                }
                                else
                                {
                                    stats.DocumentOfflineTotalBytes += bytes.Length;
                                    stats.DocumentOfflineCount++;

                                    if (forceSync)
                                    {
                                        stats.DocumentOfflineForceCount++;
                                    }


                                    ProfileManager.LogDebug($"Document - Synchronized{forced} - {d.Name} ({FormatManager.FormatFileSize(d.DocumentSize).Trim()})", ProfilerLevel.Documentation);
                                    d.OfflineEmbeddedDataInfo.Data = bytes;
                                    d.OfflineEmbeddedDataInfo.Path = fileMetaInformation.Filename;
                                    d.OfflineEmbeddedDataInfo.SubType = fileMetaInformation.PrivateSubType;
                                    // A zero-length document is also flagged as empty bytes.
                                    d.OfflineEmbeddedDataInfo.IsEmptyBytes = bytes.Length == 0;
                                }
                            }

                            break;
                        }
                }

                // Every path that reaches here queues a full copy of the entry.
                Connection copy = d.Copy();
                copy.SerializationMode = SerializationMode.Full;
                saves.Add(copy);
            });

            engine.OfflineEngine.Stats = stats;

            if (saves.IsNullOrEmpty())
            {
                return;
            }

            if (ProfileManager.IsProfilerLevel(ProfilerLevel.Documentation))
            {
                ProfileManager.LogDebug($"Document - Data Source : {engine.DataSource}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Document - Root setting : {RootSynchronizeDocumentToOfflineMode(engine)}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Document - Max size : {engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize} {UIResources.lblMB}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Document - Total count : {stats.DocumentCount}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Document - Size : {FormatManager.FormatFileSize(stats.DocumentOfflineTotalBytes).Trim()}", ProfilerLevel.Documentation);
                ProfileManager.LogDebug($"Document - Synchronized Count : {stats.DocumentOfflineCount} ({stats.DocumentOfflineForceCount})", ProfilerLevel.Documentation);
            }

            SynchronizeToOffline(engine, saves.ToArray());
        }

        /// <summary>
        /// Merges user overrides edited offline back to the server. If the online value also
        /// changed since going offline, the user chooses which side wins, and both the store and
        /// the context end up with the chosen content.
        /// </summary>
        private static void SyncOfflineUserOverrideChanges(OfflineRollback rollback)
        {
            if (rollback?.DataSource is null)
            {
                return;
            }

            if (rollback.OfflineEngine is null)
            {
                return;
            }

            // The hashes differ only after an offline edit, because SetUserOverrides moves the
            // original hash only while online.
            if (!CompareCacheID(rollback.UserOverridesHashOriginal, rollback.UserOverridesHash))
            {
                UserEntity user = rollback.DataSource.Security.GetUser(rollback.DataSource.Context.User.UserEntity.ID);
                // Database data sources read the Safe variant of the overrides.
                String userSettings = rollback.DataSource is DatabaseConnectionDataSource ? user?.UserAccount.ConnectionOverridesSafe : user?.UserAccount.ConnectionOverrides;
                String onlineContent = userSettings.IsNullOrEmpty() ? null : userSettings.GetHashCode32().ToString();
                var change = true;
                // An online hash different from the original means the server changed too, so the
                // user is asked. If the online value is unchanged, the offline content wins
                // without a prompt.
                if (!CompareCacheID(onlineContent, rollback.UserOverridesHashOriginal))
                {
                    change =
                        UIManager.ShowYesNoQuestionMessage(MsgResources.YouHaveUserOverridesChangesInBothOfflineAndOnlineWouldYouLikeToOverrideYourOnlineChangesWithTheOfflineChanges) ==
                        DialogResult.Yes;
                }

                if (change)
                {
                    rollback.DataSource.Context.UserOverride.ConnectionUserOverridesSaverString = rollback.UserOverrides;
                    // Offline wins: the content goes to the context, both stored hashes are set to
                    // the offline hash, and it is saved to the server.
                    rollback.OfflineEngine.SetUserOverrides(rollback.UserOverrides, rollback.UserOverridesHash,
                        rollback.UserOverridesHash);
                    rollback.DataSource.SaveConnectionOverrides(rollback.UserOverrides);
                }
                else
                {
                    // Online wins: the store is reset to the server content with both hashes
                    // equal, and the context is updated to match.
                    rollback.OfflineEngine.SetUserOverrides(userSettings, onlineContent, onlineContent);
                    rollback.DataSource.Context.UserOverride.ConnectionUserOverridesSaverString = userSettings;
                }
            }
        }

        /// <summary>
        /// Pushes data source user settings modified offline to the server. Settings without the
        /// offline flag are ignored.
        /// </summary>
        private static void SyncOfflineUserSettingsChanges(OfflineRollback rollback)
        {
            DataSourceUserSettings userSettings = rollback?.UserSettings;

            if (userSettings?.IsModifiedOffline != true)
            {
                return;
            }

            // The flag is cleared before serializing, so the saved copy is no longer marked as
            // modified offline.
            userSettings.IsModifiedOffline = false;
            var dataSource = rollback.DataSource;
            dataSource.Context.CustomSecurity.SetUserSettings(userSettings.ToXml());
            dataSource.Security.SaveUserSettings();
        }

        /// <summary>
        /// Writes one engine's group of actions to its offline store. Entries are added, updated or
        /// removed inside a batch, documents and documentation are then refreshed, and the engine's
        /// batch is closed when an end-batch marker is in the group.
        /// </summary>
        private static void SyncToOfflineFile(IEnumerable<OfflineSyncAction> actions)
        {
            // Materialized once, because it is enumerated several times below.
            actions = actions?.ToArray();
            if (actions.IsNullOrEmpty())
            {
                return;
            }

            // All actions share one engine, since the groups come from GroupBy on Engine.
            ConnectionEngine engine = actions.First().Engine;

            if (engine?.DataSource is null)
            {
                return;
            }

            Boolean hasEndBatch = actions.Any(c => c.EndBatch);

            // Copies are written, so later changes to the live entries do not change what is
            // stored.
            List<Connection> connections = actions.Where(c => !c.EndBatch)
                .SelectMany(t => t.Connections)
                .Select(c => c.Copy()).ToList();

            var endBatchLabel = hasEndBatch && connections.IsNullOrEmpty() ? " - [End batch]" : String.Empty;
            var log = DebugStopwatchManager.Create($"Sync to Offline - {engine.DataSource} - {engine.Repository?.Name ?? "{null}"}{endBatchLabel}");

            try
            {
                BaseOfflineEngine offlineEngine = engine.OfflineEngine;
                offlineEngine.Initialize();

                if (!connections.IsNullOrEmpty())
                {
                    var add = 0;
                    var removed = 0;

                    // Writes run inside an offline batch. The finally block queues the matching
                    // end-batch marker through EndBatchAsync instead of closing the batch here.
                    offlineEngine.BeginBatch();
                    try
                    {
                        connections.ForEach(c =>
                        {
                            // Remove requests delete the entry, except recording outputs, which
                            // are added instead.
                            if (c.IntelligentCacheAction == IntelligentCacheAction.Remove)
                            {
                                if (c.ConnectionType != ConnectionType.RecordingOutput)
                                {
                                    removed++;
                                    offlineEngine.Remove(c);
                                    return;
                                }

                                add++;
                                offlineEngine.Add([c]);
                                return;
                            }

                            add++;
                            // Entries with a pending offline action pass along the original data
                            // already stored, so a later reject can restore it.
                            String originalData = c.OfflineAction != OfflineAction.None ? offlineEngine.GetOriginalData(c) : null;

                            offlineEngine.AddOrUpdate(c, originalData);
                        });
                    }
                    finally
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        EndBatchAsync(engine);
                    }

                    log.Count = add + removed;
                    ProfileManager.LogDebug($"Add: {add} Remove: {removed}", ProfilerLevel.OfflineSync);

                    // After writing, documents and documentation for the engine are refreshed.
                    // Entries they change are queued as new actions on this same queue.
                    SyncDocuments(engine);
                    SyncDocumentation(engine);
                }

                // An end-batch marker in the group closes the offline engine's batch.
                if (hasEndBatch)
                {
                    offlineEngine.EndBatch();
                }
            }
            finally
            {
                log?.Dispose();
            }
        }

        private static LogConnectionClosedInfo ToLogConnectionClosedInfo(OfflineData offlineData)
        {
            LogConnectionClosedInfo logInfo = new LogConnectionClosedInfo(offlineData.ResultID, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Connection, offlineData.ClosePrompt, false, offlineData.ActiveTime, offlineData.ProcessExitCode);
            SyncDates(offlineData, logInfo);
            if (offlineData.ActiveTime != null)
            {
                logInfo.ActiveTime = offlineData.ActiveTime.Value;
            }
            // Replayed entries are built with HandleException false, as in every conversion below
            // except the one for connection information.
            logInfo.HandleException = false;
            return logInfo;
        }

        private static LogConnectionInformationInfo ToLogConnectionInformationInfo(OfflineData offlineData)
        {
            LogConnectionInformationInfo logInfo = new LogConnectionInformationInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message);
            SyncDates(offlineData, logInfo);
            return logInfo;
        }

        private static LogConnectionOpenedInfo ToLogConnectionOpenedInfo(OfflineData offlineData)
        {
            LogConnectionOpenedInfo logInfo = new LogConnectionOpenedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message, offlineData.ConnectionUsername, offlineData.ResultIDAsGuid);
            if (!string.IsNullOrEmpty(offlineData.Prompt))
            {
                logInfo.Prompt = offlineData.Prompt;
            }
            SyncDates(offlineData, logInfo);
            logInfo.HandleException = false;
            return logInfo;
        }

        private static LogMacroScriptToolExecutionInfo ToLogMacroScriptToolExecutionInfo(OfflineData offlineData)
        {
            LogMacroScriptToolExecutionInfo logInfo = new LogMacroScriptToolExecutionInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message, offlineData.Comment);
            SyncDates(offlineData, logInfo);
            logInfo.HandleException = false;
            return logInfo;
        }

        private static LogVPNClosedInfo ToLogVPNClosedInfo(OfflineData offlineData)
        {
            LogVPNClosedInfo logInfo = new LogVPNClosedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID);
            SyncDates(offlineData, logInfo);
            logInfo.HandleException = false;
            return logInfo;
        }

        private static LogVPNOpenedInfo ToLogVPNOpenedInfo(OfflineData offlineData)
        {
            LogVPNOpenedInfo logInfo = new LogVPNOpenedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID);
            SyncDates(offlineData, logInfo);
            logInfo.HandleException = false;
            return logInfo;
        }

        private static OfflineData ToOfflineData(LogCredentialsSentToPluginInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.CredentialsSentToPlugin);
        }

        private static OfflineData ToOfflineData(LogVPNOpenedInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.VPNOpened);
        }

        private static OfflineData ToOfflineData(LogMacroScriptToolExecutionInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.MacroScriptTool);
        }

        private static OfflineData ToOfflineData(LogConnectionInformationInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.ConnectionInformation);
        }

        private static OfflineData ToOfflineData(LogVPNClosedInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.VPNClosed);
        }

        private static OfflineData ToOfflineData(LogConnectionOpenedInfo info)
        {
            OfflineData offlineData = ToOfflineDataItem(info, LogConnectionInfoType.ConnectionOpened);
            if (offlineData == null)
            {
                return null;
            }

            offlineData.ConnectionUsername = info.ConnectionUserName;
            offlineData.IsEmbedded = info.IsEmbedded;
            offlineData.OpenConnectionMode = info.OpenConnectionMode;
            offlineData.Prompt = info.Prompt;
            // ResultID is stored as a string, and null stays null.
            offlineData.ResultID = info.ResultID is null ? null : info.ResultID.ToString();
            offlineData.SupportClose = info.SupportClose;
            return offlineData;
        }

        private static OfflineData ToOfflineData(LogConnectionClosedInfo info)
        {
            OfflineData offlineData = ToOfflineDataItem(info, LogConnectionInfoType.ConnectionClosed);
            if (offlineData == null)
            {
                return null;
            }

            offlineData.ActiveTime = info.ActiveTime;
            offlineData.CloseMode = info.CloseMode;
            offlineData.ClosePrompt = info.ClosePrompt;
            offlineData.ResultID = info.ResultID;
            offlineData.ProcessExitCode = info.ProcessExitCode;

            offlineData.StartDateTime = info.StartDateTime;
            offlineData.StartDateTimeUtc = info.StartDateTimeUtc;
            offlineData.EndDateTime = info.EndDateTime;
            offlineData.EndDateTimeUtc = info.EndDateTimeUtc;

            return offlineData;
        }

        private static OfflineData ToOfflineDataItem(LogConnectionInfo info, LogConnectionInfoType logConnectionInfoType)
        {
            // Null info gives null, which SaveOfflineData ignores. The entry is stored by its ID
            // only.
            if (info == null)
            {
                return null;
            }

            OfflineData offlineData = new OfflineData(logConnectionInfoType);
            if (info.Connection != null)
            {
                offlineData.ConnectionID = info.Connection.IDString;
            }
            offlineData.ConnectionUsername = info.ConnectionUserName;
            SyncDates(info, offlineData);
            offlineData.Message = info.Message;
            offlineData.Comment = info.Comment;
            offlineData.DataSourceID = info.DataSourceID;
            offlineData.RepositoryID = info.RepositoryID;
            return offlineData;
        }

        /// <summary>
        /// Writes cache ID, version and expiration to an engine's store after initializing it.
        /// </summary>
        private static void UpdateOffline(ConnectionEngine engine, String connectionCacheID, Byte[] connectionCacheVersion, DateTime expiration)
        {
            if (engine is null)
            {
                return;
            }

            BaseOfflineEngine offlineEngine = engine.OfflineEngine;

            offlineEngine.Initialize();

            offlineEngine.Version = connectionCacheVersion;

            // An empty cache ID is stored as Guid.Empty. Any other value must parse as a GUID,
            // otherwise the Guid constructor throws.
            if (String.IsNullOrEmpty(connectionCacheID))
            {
                offlineEngine.CacheID = Guid.Empty;
            }
            else
            {
                offlineEngine.CacheID = new Guid(connectionCacheID);
            }

            offlineEngine.UpdateOffline(expiration);
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private static void VaultSyncMergeThread()
        {
            ProcessQueue(_vaultSyncQueue, actions =>
            {
                // The icon is reset before and after each pass. In between it shows the number of
                // queued actions.
                UIService.RefreshSyncVaultsIcon(0);
                try
                {
                    foreach (VaultSyncAction action in actions.Where(a => a != null))
                    {
                        UIService.RefreshSyncVaultsIcon(_vaultSyncQueue.Count);

                        // A request carrying repositories is expanded and requeued, then the loop
                        // moves on.
                        if (!action.Repositories.IsNullOrEmpty())
                        {
                            var txtMode = action.VaultSyncMode.ToString();
                            using (var debug = DebugStopwatchManager.Create("Vault Sync - Queueing vaults - " + txtMode))
                            {
                                var dataSource = action.Engine.DataSource;
                                // An engine for each requested repository, paired with the
                                // repository's name.
                                List<(ConnectionEngine, string)> items = action.Repositories.ToList().Select(
                                    r => (EngineCurrencyManager.Engine(dataSource, r), r.Name)
                                ).ToList();

                                if (dataSource.Security.IsUserVaultSupported)
                                {
                                    var personalEngine = action.Engine.UserVaultEngine;

                                    // Inserted at the front. Since the global vault is inserted
                                    // after it, the final order is global vault, personal vault,
                                    // then repositories.
                                    if (personalEngine is not null)
                                        items.Insert(0, (personalEngine, UIResources.gbUserVault));
                                }

                                if (dataSource.IsGlobalVaultSupported)
                                {
                                    var globalEngine = action.Engine.GlobalEngine;

                                    if (globalEngine is not null)
                                        items.Insert(0, (globalEngine, UIResources.gbGlobalVault));
                                }

                                AnalyticsManager.AddFeatureEvent(FeatureType.BackgroundVaultSync, txtMode,
                                    items.Count.ToString());

                                debug.Count = items.Count;

                                foreach (var item in items)
                                {
                                    if (item.Item1 is null)
                                    {
                                        continue;
                                    }
                                    // Each derived action raises its engine's count. ProcessQueue
                                    // lowers it when that action is processed.
                                    item.Item1.IncrementQueueCount();

                                    var syncAction = new VaultSyncAction
                                        { Engine = item.Item1, RepositoryName = item.Item2 };
                                    _vaultSyncQueue.Enqueue(syncAction);
                                }
                            }

                            continue;
                        }
                        // The engine shown in the UI is read again for each action, since it can
                        // change while the queue drains.
                        var currentEngine = EngineCurrencyManager.CurrentUIEngine;

                        // Do NOT refresh if the engine is the currently opened vault or the context vault.
                        // Because this is handle by the open vault code.
                        if (action.Engine == currentEngine || action.Engine.DataSource.ID != currentEngine.DataSource.ID)
                        {
                            continue;
                        }

                        using (DebugStopwatchManager.Create("Vault Sync - " + action.RepositoryName, true, ProfilerLevel.Offline, false, !OptionManager.Options.IsProfilerLevel(ProfilerLevel.AutoGenericCredentialLoading)))
                        {
                            OfflineMode offlineMode = action.Engine.GetOfflineMode();

                            // Modes None, SyncNoCreateHash and NotDefined are skipped.
                            if (offlineMode is OfflineMode.None or OfflineMode.SyncNoCreateHash or OfflineMode.NotDefined)
                            {
                                continue;
                            }

                            // A vault with offline session changes is not reloaded.
                            if (action.Engine.OfflineEngine.HasOfflineSessionChanges)
                            {
                                continue;
                            }

                            ConnectionEngine engine = action.Engine;
                            // The vault's connections are reloaded through
                            // ConnectionManager.LoadConnections.
                            ConnectionManager.LoadConnections(ref engine);
                        }

                    }
                }
                finally
                {
                    UIService.RefreshSyncVaultsIcon(0);
                }
            }, 1);

            // Reached once the vault queue is stopped and drained. Stopping the offline queue here
            // lets that thread finish any writes the vault work queued.
            _offlineSyncQueue.Stop();
        }

        /// <summary>
        /// Blocks the caller until an engine's queue count reaches zero.
        /// </summary>
        private static void WaitForEmptyQueue(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create())
            {
                // A sync thread waiting on a count that only sync threads lower would wait
                // forever, so it returns at once.
                if (IsOfflineThread)
                {
                    return;
                }

                Int32 count = engine.QueueCount;

                // Polls every 10 ms, with no time limit, until the engine's count is zero.
                while (count > 0)
                {
                    ProfileManager.LogDebug($"*** Engine:{engine.Repository?.Name ?? engine.RepositoryID} - Queue Count:{count}", ProfilerLevel.Documentation);
                    System.Threading.Thread.Sleep(10);
                    count = engine.QueueCount;
                }
            }
        }

        /// <summary>
        /// Switches a data source to offline mode. Along the way it loads offline security, prompts
        /// for the offline password, validates stored security, prompts for two-factor and checks
        /// time-based access, then refreshes the UI unless a validation step cancelled.
        /// </summary>
        public static void GoOffline(ConnectionEngine engine, Boolean refresh = true)
        {
            using (new TimedCacheDisabler<Boolean>(_isOfflineTimedCache))
            {
                if (engine?.DataSource is null)
                {
                    return;
                }
                BaseConnectionDataSource dataSource = engine.DataSource;

                // Guard against re-entry: a second call during the switch returns at once, and the
                // outer finally block resets the flag.
                if (dataSource.Context.IsGoingOffline)
                {
                    return;
                }

                dataSource.Context.IsGoingOffline = true;
                try
                {
                    // Returns before the inner try, so no ready flag is set and no refresh
                    // happens.
                    if (!engine.AllowOffline(OfflineMode.SyncAllowHash))
                    {
                        return;
                    }
                    try
                    {
                        // Coming back from a GoOnline in progress: the offline flag is restored
                        // and a refresh is forced.
                        if (dataSource.IsGoingOnline)
                        {
                            dataSource.IsOffline = true;
                            dataSource.IsGoingOnline = false;

                            refresh = true;
                            return;
                        }

                        LoadSecurity(engine);

                        // ReSharper disable once PossibleInvalidOperationException
                        if (OptionService.Options.OfflineSecurity == OfflineSecurity.Password && OptionService.Options.PromptForOfflineAccess)
                        {
                            // Up to three password prompts. Cancelling returns without going
                            // offline. Three mismatches call GoDisconnected.
                            int count = 0;
                            do
                            {
                                if (ShowOfflinePassword(out SecureString password) is false)
                                    return;

                                if (CompareAndMigrateOfflinePassword(password))
                                    break;

                                count++;
                            } while (count < 3);

                            if (count == 3)
                            {
                                GoDisconnected(engine);
                                return;
                            }
                        }

                        // Make sure, we have the DataSource settings.
                        ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);

                        // #27465 - Make all offline validation using the engine and the security manager of the data source
                        // since the password may have changed.
                        if (dataSource.Security.IsOfflinePasswordValidationSupported)
                        {
                            // The provider checks the stored security. A failure counts as a user
                            // cancel and turns off the refresh.
                            if (!dataSource.Security.ValidateOfflinePassword(InternalLoadSecurity(engine)))
                            {
                                dataSource.UserCancelled = true;
                                refresh = false;
                                return;
                            }
                        }

                        // A two-factor prompt required by the settings. Declining it cancels in
                        // the same way.
                        if (dataSource.Context.DataSourceSettings.PromptForTwoFactorBeforeGoingOffline && !dataSource.PromptForTwoFactorBeforeGoingOffline())
                        {
                            dataSource.UserCancelled = true;
                            refresh = false;
                            return;
                        }

                        // The state flips only after the password, security and two-factor checks
                        // pass.
                        dataSource.IsOffline = true;
                        dataSource.IsReady = true;
                        dataSource.Offline.GoOffline();

                        var info = GetOfflineEngine(engine).User;

                        // Time-based access rules from the stored user info are enforced offline
                        // too. A refusal shows a message and marks the data source as cancelled.
                        if (!SecurityManager.VerifyUserTimeBasedAccess(info))
                        {
                            UIService.ShowMessage(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
                            dataSource.UserCancelled = true;
                            return;
                        }

                        SecurityManager.TimeBasedAccessTimer.Start();

                        // #29749
                        if (engine.Context.DataSourceSettings.AutoLockOnGoOffline == DefaultBoolean.True ||
                            engine.Context.DataSourceSettings.AutoLockGoOfflineIfAvailable == DefaultBoolean.True)
                        {
                            // When either auto-lock setting is True and the user is logged in, the
                            // user is logged off right after going offline.
                            if (ConnectionManager.DataSource.IsLogged)
                            {
                                ConnectionManager.Logoff(true);
                            }
                        }
                    }
                    finally
                    {
                        // ConnectionManager is marked ready unless the switch was cancelled.
                        if (!dataSource.UserCancelled)
                        {
                            // [#31233] Fully ready
                            ConnectionManager.IsReady = true;
                        }

                        // The UI refresh is posted through ThreadManager.Invoke. Cancels from
                        // validation or two-factor turn it off.
                        if (refresh)
                        {
                            ThreadManager.Invoke(() =>
                            {
                                RepositoryManager.Refresh();
                                UIService.FrmMain.RefreshDataSources();
                                UIService.FrmMain.RefreshView();
                            }, false, false);
                        }
                        UpdateControlState();
                    }
                }
                finally
                {
                    dataSource.Context.IsGoingOffline = false;
                }
            }
        }

        /// <summary>
        /// Brings a data source back online. It sets the state flags, collects every offline edit
        /// and merges them through SyncOfflineChanges, then reloads the connection views.
        /// </summary>
        public static void GoOnline(BaseConnectionDataSource dataSource = null)
        {
            using (new TimedCacheDisabler<Boolean>(_isOfflineTimedCache))
            {
                dataSource ??= ConnectionManager.DataSource;
                if (dataSource is null)
                {
                    return;
                }

                // A vault other than the context resolves to its parent data source, so the whole
                // data source goes online together.
                if (dataSource.VaultMode != VaultMode.Context)
                {
                    dataSource = dataSource.VaultModeParentDataSource;
                }

                if (!dataSource.IsOffline)
                {
                    return;
                }

                // The server must answer before anything changes.
                if (!DataSourceService.IsDataSourceOnline(dataSource))
                {
                    UIService.ShowErrorMessage(MsgResources.TheDataSourceIsOffline);
                    return;
                }

                try
                {
                    // While IsGoingOnline is set, a GoOffline call during the merge just restores
                    // the offline flag.
                    dataSource.IsGoingOnline = true;
                    dataSource.UserCancelled = false;
                    dataSource.IsOffline = false;
                    dataSource.Offline.GoOnline();

                    // Edits are collected after the offline flag is cleared, then merged before
                    // the views reload.
                    var changes = GetOfflineEdits(dataSource.Engine);
                    SyncOfflineChanges(dataSource, changes);
                    UIService.FrmMain.LoadAllConnectionView(true);

                    UIService.FrmMain.RefreshDataSources();
                }
                finally
                {
                    dataSource.IsGoingOnline = false;
                    UpdateControlState();
                }
            }
        }

        /// <summary>
        /// Runs DoSave on a thread-pool thread. Errors are logged silently and never reach the
        /// caller.
        /// </summary>
        public static void Save(ConnectionEngine engine)
        {
            ThreadPool.QueueUserWorkItem(item =>
            {
                try
                {
                    DoSave(item);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }, engine);
        }

        /// <summary>
        /// Merges offline edits into the live data source after going online. It snapshots each
        /// engine, pairs changes with live entries, shows the merge dialog, then applies rejects
        /// and accepts or reverts everything, and finally merges user overrides and settings and
        /// updates cache IDs.
        /// </summary>
        public static Boolean SyncOfflineChanges(BaseConnectionDataSource dataSource, List<OfflineChange> changes, Boolean showGoOffline = false)
        {
            // A nested call reports success without doing anything.
            if (IsSyncingChanges)
            {
                return true;
            }

            changes ??= new List<OfflineChange>();

            // One rollback snapshot per engine, built before anything changes, so a cancel can
            // restore each store.
            Dictionary<OfflineRollback, List<OfflineChange>> offlineChangeDictionary = changes.GroupBy(c => c.Engine, d => d).ToDictionary(d => new OfflineRollback(d.Key),
                i => i.ToList());
            // Snapshot of the data source context, used for user overrides and user settings.
            OfflineRollback dataSourceRollback = new OfflineRollback(dataSource.Context);

            // Without offline edit rights, nothing is merged and only the views reload.
            if (!dataSource.Engine.AllowOfflineEdit)
            {
                // If no click event has been registrated, this mean that we are running the application as a command line.
                if (UIManager.FrmMain is null)
                {
                    return true;
                }

                try
                {
                    UIService.FrmMain.RefreshDataSources();
                    UIService.FrmMain.RefreshView(true);
                }
                catch (Exception ex)
                {
                    if (!ErrorManager.IsException<UserCancelConnectionException>(ex))
                    {
                        throw;
                    }

                    // Bug 10860 : When user cancel the sync, we are at the same place we were before going online, offline.
                    ConnectionManager.IsReady = true;
                    dataSource.IsOffline = true;
                    UIManager.FrmMain.RefreshDataSources();
                    UIManager.FrmMain.RefreshView();
                    return true;
                }

                return true;
            }

            // From here until the finally block, nested calls and change checks see a merge in
            // progress.
            IsSyncingChanges = true;
            Boolean newChanges = true;
            var showTreeview = true;
            try
            {
                foreach (KeyValuePair<OfflineRollback, List<OfflineChange>> pair in offlineChangeDictionary)
                {
                    ConnectionEngine engine = pair.Key.Engine;
                    if (engine is null)
                    {
                        continue;
                    }

                    if (!showGoOffline)
                    {
                        // Each engine's connections are reloaded from the server, unless the call
                        // comes from a go-offline prompt.
                        ConnectionManager.RefreshConnections(engine);
                    }

                    // Going offline during the reload stops the merge. The finally block still
                    // refreshes.
                    if (IsOffline)
                    {
                        return true;
                    }

                    Connection[] connections = engine.Connections;

                    if (connections.IsNullOrEmpty())
                    {
                        ConnectionManager.RefreshConnections(engine);
                        connections = engine.Connections;
                    }

                    // Pairs each change with its live entry by ID, so the dialog can compare
                    // offline and server versions.
                    if (!changes.IsNullOrEmpty())
                    {
                        // ReSharper disable once AccessToModifiedClosure
                        changes.Where(c =>
                            c.Offline is not null && c.Engine == engine).ForEach(c => c.Live = connections.FirstOrDefault(l => l is not null && l.ID == c.Offline.ID));
                    }
                }

                if (changes.Count != 0)
                {
                    // The dialog returning false cancels. With showGoOffline the data source goes
                    // back offline, otherwise it is just marked offline. Then every engine's store
                    // is reverted to its snapshot.
                    if (!ShowOfflineChanges(changes, showGoOffline))
                    {
                        if (showGoOffline)
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            GoOffline(dataSource.Engine);
                            if (!IsOffline)
                            {
                                // Still online after a cancel: the cancel exception is thrown, and
                                // the catch below clears the current engine and rethrows.
                                throw new UserCancelConnectionException();
                            }
                        }
                        else
                        {
                            dataSource.IsOffline = true;
                        }

                        offlineChangeDictionary.ForEach(offlineChange => { RevertChanges(offlineChange.Key, offlineChange.Value); });
                        return false;
                    }

                    // With showTreeview false, the finally block refreshes connections instead of
                    // reloading the whole view.
                    showTreeview = false;
                    Int32 errorCount = 0;
                    offlineChangeDictionary.ForEach(offlineChange =>
                    {
                        // For each engine, rejects run before accepts. Failures from both are
                        // summed into one message.
                        errorCount += ProcessRejects(offlineChange.Key, offlineChange.Value);
                        errorCount += ProcessAccepts(offlineChange.Key, offlineChange.Value);
                    });

                    if (errorCount > 0)
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.XOfflineEditsFailedToSyncViewTheApplicationLogForMoreInformation, errorCount));
                    }
                }

                SyncOfflineUserOverrideChanges(dataSourceRollback);
                SyncOfflineUserSettingsChanges(dataSourceRollback);

                // After merging, engines take the version and cache ID held by their stores,
                // skipping null versions and empty IDs.
                offlineChangeDictionary.ForEach(offlineChange =>
                {
                    BaseOfflineEngine offlineEngine = offlineChange.Key.OfflineEngine;
                    if (offlineEngine.Version != null)
                    {
                        offlineEngine.Engine.ConnectionCacheVersion = offlineEngine.Version;
                    }

                    if (offlineEngine.CacheID != Guid.Empty)
                    {
                        offlineEngine.Engine.ConnectionCacheID = offlineEngine.CacheID.ToString();
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                if (!ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }
                // A user cancel clears the current engine's offline state and skips the view
                // refresh before rethrowing.
                Clear(null);
                newChanges = false;
                throw;
            }
            finally
            {
                // Views are refreshed only when a main window exists.
                if (UIManager.FrmMain != null)
                {
                    UIManager.FrmMain.RefreshDataSources();

                    if (newChanges)
                    {
                        offlineChangeDictionary.ForEach(offlineChange => { ConnectionManager.RefreshConnections(offlineChange.Key.Engine); });
                        RefreshView(showTreeview);
                    }
                }

                // Cleared on every exit path, exceptions included.
                IsSyncingChanges = false;
            }
        }

        private static Connection[] GetConnections()
        {
            return ConnectionManager.Connections;
        }

        private static BaseOfflineEngine CreateSQLiteOfflineEngine(ConnectionEngine engine)
        {
            return new OpenMCDFv2OfflineEngine(engine);
        }

        /// <summary>
        /// True reloads the main view. False refreshes connections through ActionService.
        /// </summary>
        private static void RefreshView(Boolean canceledSync)
        {
            if (canceledSync)
            {
                UIService.FrmMain.RefreshView(true);
                return;
            }

            ActionService.RefreshConnections(false, false, true);
        }

        private static void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            UIService.ShowDiagnoseMCDFOfflineCache(dataSource);
        }

        private static void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, Boolean cache)
        {
            UIService.ShowDiagnoseSQLiteOfflineCache(dataSource, cache);
        }

        private static Boolean ShowOfflineChanges(List<OfflineChange> changes, Boolean showGoOffline)
        {
            return UIService.ShowSyncOfflineChanges(changes, showGoOffline);
        }

        private static Boolean ShowOfflinePassword(out SecureString password)
        {
            IOfflinePasswordResult result = UIService.ShowOfflinePassword(String.Empty, false);
            // A cancelled prompt gives false and a null password.
            if (result.Canceled)
            {
                password = null;
                return false;
            }

            password = StringUtils.ToSecureString(result.Password);
            return true;
        }

        private static void UpdateControlState()
        {
        }
    }
}
