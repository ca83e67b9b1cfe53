/*
 * Queues, writes and restores encrypted backups of a data source's connection tree. It also
 * launches mail, phone, chat and map handlers and reads XML file-backup envelopes. BackupManager
 * keeps one prototype descriptor per backup type. GetBackupDescriptor picks the one matching a
 * data source's BackupConnectionType, clones it and binds it to that data source, and every backup
 * query goes through that result. Automatic backups pass from Backup through PrepareBackup, which
 * serializes a snapshot into a BackupTask, into a list shared under backupLock that a 10-second
 * timer drains through ProcessTask; BackupForce skips the list. A second timer and the
 * application-close and data-source-change handlers trigger forced backups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Xml;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class BackupManager
    {
        #region Variables

        /// <summary>
        /// Drives periodic automatic backups; each tick stops it and ResetBackgroundBackupTimer
        /// starts it again, so it fires once per interval cycle.
        /// </summary>
        private static readonly Timer backgroundBackupTimer = new Timer();
        /// <summary>
        /// Guards every read and change of tasks, across UI, thread-pool and timer threads.
        /// </summary>
        private static readonly object backupLock = new object();
        /// <summary>
        /// Prototype descriptors in the order the static constructor adds them; Find returns the
        /// first whose type matches.
        /// </summary>
        private static readonly List<BackupDescriptor> descriptors = new List<BackupDescriptor>();
        /// <summary>
        /// Pending queued backups; Backup keeps at most one automatic task per data source ID in
        /// it, while manual tasks are never merged.
        /// </summary>
        private static readonly List<BackupTask> tasks = new List<BackupTask>();
        /// <summary>
        /// Drain timer that empties tasks every 10 seconds once started; Timer_Tick re-enables it
        /// after each pass.
        /// </summary>
        private static readonly Timer timer = new Timer();
        private static uint backupInterval;
        /// <summary>
        /// Nesting depth of BeginBatch calls; not locked, so batches are expected on one thread.
        /// </summary>
        private static int beginBatchCount;
        /// <summary>
        /// Cleared for the rest of the process when the deprecation prompt returns -1, and never
        /// set back.
        /// </summary>
        private static bool showDeprecationWarning = true;

        #endregion

        #region Properties & Indexers

        public static event BackupEventHandler BackupEnded;

        public static event BackupEventHandler BackupStarted;

        public static uint BackupInterval
        {
            get => backupInterval;
            // The timer is always stopped first. The value is forced to 0 when the current data
            // source has no backup type, and 0 leaves the timer stopped.
            set
            {
                backgroundBackupTimer.Stop();

                backupInterval = ConnectionManager.DataSource.BackupConnectionType == BackupConnectionType.None
                    ? 0
                    : value;

                // The early return matters because System.Timers.Timer rejects an Interval of zero
                // or less with an exception.
                if (backupInterval == 0)
                {
                    return;
                }

                // The timer reads this as milliseconds, so a data source interval of 60000 means
                // one backup cycle per minute.
                backgroundBackupTimer.Interval = backupInterval;

                // The timer is started on a thread-pool thread, and the setter blocks until that
                // start call has returned.
                System.Threading.Tasks.Task.Run(() => backgroundBackupTimer.Start()).Wait();
            }
        }

        /// <summary>
        /// Each access resolves a descriptor anew for ConnectionManager.DataSource, so the
        /// properties below each do their own lookup.
        /// </summary>
        public static BackupDescriptor Current => GetBackupDescriptor(ConnectionManager.DataSource);

        public static string DestinationName => Current.DestinationName;

        public static FileExportBackupDescriptor FileExportBackupDescriptor { get; set; }

        public static bool HasPendingBackups
        {
            get
            {
                lock (backupLock)
                {
                    return tasks.Count > 0;
                }
            }
        }

        public static HtmlExportBackupDescriptor HtmlExportBackupDescriptor { get; private set; }

        /// <summary>
        /// These checks are chained: connected implies configured, configured implies supported,
        /// and expired is only reported for a connected descriptor.
        /// </summary>
        public static bool IsConfigured => IsSupported && Current.IsConfigured;

        public static bool IsConnected => IsConfigured && Current.IsConnected;

        public static bool IsDeprecated => Current.IsDeprecated;

        public static bool IsExpired => IsConnected && Current.IsExpired;

        public static bool IsInBatch => beginBatchCount > 0;

        public static bool IsSupported => Current.IsSupported;

        public static NoBackupDescriptor NoBackupDescriptor { get; private set; }

        public static OnlineBackupDescriptor OnlineBackupDescriptor { get; private set; }

        
        #endregion

        #region Constructors

        /// <summary>
        /// Descriptors must exist before InitTriggers, whose final ResetBackgroundBackupTimer
        /// resolves one. InitTimer runs first so the background timer's Elapsed handler is wired
        /// before anything can start it.
        /// </summary>
        static BackupManager()
        {
            OnlineBackupDescriptor = new OnlineBackupDescriptor();
            FileExportBackupDescriptor = new FileExportBackupDescriptor();
            NoBackupDescriptor = new NoBackupDescriptor();
            HtmlExportBackupDescriptor = new HtmlExportBackupDescriptor();

            descriptors.Add(OnlineBackupDescriptor);
            descriptors.Add(FileExportBackupDescriptor);
            descriptors.Add(NoBackupDescriptor);
            descriptors.Add(HtmlExportBackupDescriptor);

            InitTimer();
            InitTriggers();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Coalesces automatic backups. A queued automatic task for the same data source gets a
        /// fresh snapshot, not a second entry, so many edits inside 10 seconds produce one write.
        /// </summary>
        public static void Backup(BaseConnectionDataSource dataSource)
        {
            var engine = EngineCurrencyManager.Engine(dataSource);

            lock (backupLock)
            {
                var item = tasks.FirstOrDefault(task => task.DataSourceID == engine.DataSource.ID && task.ManualBackup == false);

                if (item != null)
                {
                    var backuptask = PrepareBackup(engine, false);

                    // If a fresh snapshot cannot be prepared (batch open, not configured, not
                    // ready), the older queued payload stays and the timer is not started.
                    if (backuptask == null)
                    {
                        return;
                    }

                    item.Connections = backuptask.Connections;
                    item.EntryCount = backuptask.EntryCount;
                    item.ItemCount = backuptask.ItemCount;
                }
                else
                {
                    item = PrepareBackup(engine, false);

                    if (item == null)
                    {
                        return;
                    }

                    tasks.Add(item);
                }
            }

            // Started outside the lock; calling Start on an already running timer leaves it
            // running.
            timer.Start();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its exceptions; it only moves
        /// Backup off the calling thread.
        /// </summary>
        public static async void BackupAsync(BaseConnectionDataSource dataSource)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                Backup(dataSource);
            });
        }

        public static bool BackupForce(BaseConnectionDataSource dataSource, bool isManual = true)
        {
            // Bypasses the queue and writes immediately; a null task from PrepareBackup means
            // nothing is backed up and the call reports failure.
            var task = PrepareBackup(EngineCurrencyManager.Engine(dataSource), isManual);

            // ProcessTask runs only for a non-null task, and any result other than Success becomes
            // false.
            return task != null && (ProcessTask(task) == RDMOSaveBackupResult.Success);
        }

        public static async System.Threading.Tasks.Task<bool> BackupForceAsync(BaseConnectionDataSource dataSource, bool isManualBackup = true)
        {
            return await System.Threading.Tasks.Task.Run(() => BackupForce(dataSource, isManualBackup));
        }

        public static void BeginBatch()
        {
            // Must be paired with EndBatch; only the outermost EndBatch can trigger a backup.
            beginBatchCount++;
        }

        public static void DeleteBackupHistory(BaseConnectionDataSource dataSource, BackupHistory backupHistory)
        {
            GetBackupDescriptor(dataSource).DeleteBackupHistory(backupHistory);
        }

        /// <summary>
        /// Example: BeginBatch twice gives 2; the first EndBatch leaves 1 and returns; the second
        /// reaches 0 and queues a backup. An EndBatch at 0 stays at 0 and still queues one.
        /// </summary>
        public static void EndBatch()
        {
            if (IsInBatch)
            {
                beginBatchCount--;
            }

            if (beginBatchCount != 0)
            {
                return;
            }

            var dataSource = ConnectionManager.DataSource;

            if (!IsDataSourceSupported(dataSource))
            {
                return;
            }

            // File-export sources queue a backup only when BackupAfterEntryEdited is set; every
            // other supported type always does.
            if (dataSource.BackupConnectionType == BackupConnectionType.FileExport && !dataSource.BackupAfterEntryEdited)
            {
                return;
            }
            BackupAsync(dataSource);
        }

        public static bool EnsureDataSourceReady(BaseConnectionDataSource dataSource)
        {
            return GetBackupDescriptor(dataSource).EnsureReady();
        }

        public static bool EnsureReady()
        {
            return Current.EnsureReady();
        }

        /// <summary>
        /// Returns the shared prototype itself, not a clone bound to a data source, or null when no
        /// descriptor has that type.
        /// </summary>
        public static BackupDescriptor Find(BackupConnectionType backupType)
        {
            foreach (var descriptor in descriptors)
            {
                if (descriptor.BackupConnectionType == backupType)
                {
                    return descriptor;
                }
            }
            return null;
        }

        /// <summary>
        /// Processes every queued task synchronously while holding the lock, so Backup and
        /// Timer_Tick wait until it finishes; results are ignored. An exception from ProcessTask
        /// propagates before Clear runs.
        /// </summary>
        public static void ForcePendingBackup()
        {
            lock (backupLock)
            {
                foreach (var task in tasks)
                {
                    ProcessTask(task);
                }
                tasks.Clear();
            }
        }

        /// <summary>
        /// A null data source or an unknown backup type yields the shared NoBackupDescriptor,
        /// unbound to any data source. Otherwise the matching prototype is cloned and its
        /// DataSource is set on the clone.
        /// </summary>
        public static BackupDescriptor GetBackupDescriptor(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return NoBackupDescriptor;
            }

            var found = Find(dataSource.BackupConnectionType);

            if (found == null)
            {
                return NoBackupDescriptor;
            }

            var backupDescriptor = found.Clone();

            backupDescriptor.DataSource = dataSource;

            return backupDescriptor;
        }

        public static BackupHistory[] GetBackupHistory(BaseConnectionDataSource dataSource)
        {
            return GetBackupDescriptor(dataSource).GetBackupHistory();
        }

        /// <summary>
        /// Returns true only when the descriptor is both supported and configured;
        /// ResetBackgroundBackupTimer, CanRestore and the triggers use this as their gate.
        /// </summary>
        public static bool IsDataSourceConfigured(BaseConnectionDataSource dataSource)
        {
            var backupDescriptor = GetBackupDescriptor(dataSource);

            return backupDescriptor.IsSupported && backupDescriptor.IsConfigured;
        }

        /// <summary>
        /// Unlike the IsConnected property, this does not check IsSupported; it needs only
        /// configured and connected.
        /// </summary>
        public static bool IsDataSourceConnected(BaseConnectionDataSource dataSource)
        {
            var backupDescriptor = GetBackupDescriptor(dataSource);

            return backupDescriptor.IsConfigured && backupDescriptor.IsConnected;
        }

        public static bool IsDataSourceDeprecated(BaseConnectionDataSource dataSource)
        {
            return GetBackupDescriptor(dataSource).IsDeprecated;
        }

        /// <summary>
        /// Expired is only true for a connected descriptor, which mirrors the IsExpired property.
        /// </summary>
        public static bool IsDataSourceExpired(BaseConnectionDataSource dataSource)
        {
            var backupDescriptor = GetBackupDescriptor(dataSource);

            return backupDescriptor.IsConnected && backupDescriptor.IsExpired;
        }

        public static bool IsDataSourceSupported(BaseConnectionDataSource dataSource)
        {
            return GetBackupDescriptor(dataSource).IsSupported;
        }

        public static bool MigrateTo(BaseConnectionDataSource currentDataSourceSettings, BaseConnectionDataSource newDataSourceSettings)
        {
            //Can only to a backup within the same data source (not the same instance->New connection)
            if (!currentDataSourceSettings.ID.Equals(newDataSourceSettings.ID))
            {
                return false;
            }

            // Each side is resolved with its own backup type, so this moves history between backup
            // types of the same data source. ImportFrom does the copying, and any exception is
            // shown to the user and reported as false.
            try
            {
                var backupDescriptorTarget = GetBackupDescriptor(newDataSourceSettings);
                var backupDescriptorSource = GetBackupDescriptor(currentDataSourceSettings);

                return backupDescriptorTarget.ImportFrom(backupDescriptorSource);
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(ex.Message);
                return false;
            }
        }

        public static void ResetBackgroundBackupTimer(BaseConnectionDataSource dataSource)
        {
            // The data source's interval is used only when its type is not None and it is
            // configured; otherwise 0 stops the timer. A null data source yields 0 on either
            // branch.
            BackupInterval = (dataSource?.BackupConnectionType != BackupConnectionType.None) &&
                             IsDataSourceConfigured(dataSource)
                ? dataSource?.BackupInterval ?? 0 : 0;
        }

        /// <summary>
        /// Restores into the current data source, but only when it is configured and not expired. A
        /// null result from the descriptor's Restore returns false without touching
        /// ConnectionManager.
        /// </summary>
        public static bool Restore(BackupHistory backupHistory)
        {
            if (!CanRestore(ConnectionManager.DataSource))
            {
                return false;
            }

            var connections = Current.Restore(backupHistory);

            if (connections == null)
            {
                return false;
            }

            ConnectionManager.RestoreConnections(connections);
            return true;
        }

        public static void SaveBackupHistoryNote(BaseConnectionDataSource dataSource, BackupHistory backupHistory, string note)
        {
            GetBackupDescriptor(dataSource).SaveBackupHistoryNote(backupHistory, note);
        }

        public static RDMOSaveBackupResult StarBackupHistory(BaseConnectionDataSource dataSource, BackupHistory backupHistory, bool star)
        {
            return GetBackupDescriptor(dataSource).StarBackupHistory(backupHistory, star);
        }

        private static bool CanRestore(BaseConnectionDataSource dataSource)
        {
            if (!IsDataSourceConfigured(dataSource))
            {
                return false;
            }

            return IsDataSourceExpired(dataSource) == false;
        }

        /// <summary>
        /// Returns null when there is no engine, the data source is in a batch, the descriptor is
        /// not configured, or EnsureReady fails.
        /// </summary>
        private static BackupTask PrepareBackup(ConnectionEngine engine, bool isManualBackup)
        {
            if (engine == null)
            {
                return null;
            }

            if (engine.DataSource.IsInBatch)
            {
                return null;
            }

            var backupDescriptor = GetBackupDescriptor(engine.DataSource);

            if (backupDescriptor.IsConfigured == false)
            {
                return null;
            }

            if (backupDescriptor.EnsureReady() == false)
            {
                return null;
            }

            var connections = new List<Connection>();

            connections.Add(engine.RootConnection);

            var tempConnection = engine.InternalConnectionList.ToArray();

            connections.AddRange(tempConnection);

            // Shortcut copies are dropped and shortcut roots kept. Example: a root plus 10
            // connections, of which 3 are shortcuts and 1 is a shortcut root, leaves 9 items.
            var final = connections.Where(s => s.IsShortcut == false || s.IsShortcutRoot == true).ToArray();

            // The snapshot is serialized to a string now, so edits made while the task waits in
            // the queue do not change its payload. EntryCount comes from engine stats and
            // ItemCount is the kept count.
            return new BackupTask(SerializationManager.SaveObjectToString(final), engine.DataSource.ID, engine.Stats.EntryCount, final.Length, isManualBackup);
        }

        private static RDMOSaveBackupResult ProcessTask(BackupTask task)
        {
            // The data source is looked up by ID when the task runs. If it is no longer found,
            // GetBackupDescriptor falls back to NoBackupDescriptor.
            var dataSource = DataSourceManager.FindDataSource(task.DataSourceID);

            var backupDescriptor = GetBackupDescriptor(dataSource);

            try
            {
                // This early Fail still reaches the finally block, so BackupEnded is raised even
                // though BackupStarted was not.
                if (!backupDescriptor.CanDoBackup())
                {
                    return RDMOSaveBackupResult.Fail;
                }

                BackupStarted?.Invoke(dataSource, task.ManualBackup);

                // May prompt the user when no master key is stored; a blank result aborts with an
                // error message.
                var backupPassword = GetBackupPassword(dataSource);

                if (string.IsNullOrWhiteSpace(backupPassword))
                {
                    UIManager.ShowErrorMessage(MsgResources.BackupMasterkeyIsEmpty);
                    return RDMOSaveBackupResult.Fail;
                }

                backupDescriptor.CleanBackups(); //Explicit clean before processing backups

                // The serialized connections are encrypted by the descriptor with the backup
                // password before they are saved.
                var data = backupDescriptor.ProtectBackup(task.Connections, backupPassword);

                // Metadata saved with the payload; new backups start unstarred and are timestamped
                // in UTC.
                var backup = new SaveBackupInfo
                {
                    MachineName = EnvironmentUtils.MachineName,
                    UserName = EnvironmentUtils.UserName,
                    EntryCount = task.EntryCount,
                    ItemCount = task.ItemCount,
                    ManualBackup = task.ManualBackup,
                    Star = false,
                    UtcDate = DateTime.UtcNow
                };

                var result = backupDescriptor.SaveBackupInfo(backup, data);

                

                if (result != RDMOSaveBackupResult.Success)
                {
                    UIManager.ShowErrorMessage(MsgResources.BackupFailed);
                }

                return result;
            }
            finally
            {
                // Raised on every exit, including exceptions, so listeners can always close any
                // progress state.
                BackupEnded?.Invoke(dataSource, task.ManualBackup);
            }
        }

        public static string GetBackupPassword(BaseConnectionDataSource dataSource)
        {
            // Verify if Master Key is empty
            var backupPassword = dataSource.BackupMasterkey;

            // A stored non-blank key is returned without prompting.
            if (!string.IsNullOrWhiteSpace(backupPassword))
            {
                return backupPassword;
            }

            backupPassword = UIService.ShowLoginPassword(UIResources.gbDataSourceBackup, dataSource.ImageLarge, UIResources.lblMasterKey, enableDontAskAgain: true);

            // The entered key is stored on the data source even when it is blank, and options are
            // saved.
            dataSource.BackupMasterkey = backupPassword;

            OptionManager.SaveOptions();

            return backupPassword;
        }

        /// <summary>
        /// Restores a backup into a newly created local database data source and then switches to
        /// it; it uses the same CanRestore gate as Restore.
        /// </summary>
        public static bool RestoreToNewDatasource(BackupHistory backupHistory, string name)
        {
            if (!CanRestore(ConnectionManager.DataSource))
            {
                return false;
            }

            var connections = Current.Restore(backupHistory);

            if (connections == null)
            {
                return false;
            }

            var newDatasource = new SQLiteConnectionDataSource()
            {
                Name = name,
                Database = FileUtils.Combine(FileManager.DataSourceDefaultDirectory, name + ".db")
            };

            // First choice is <name>.db in the default directory. If that file exists, a suffix
            // with the backup's local time in MM-dd-yyyy_HH-mm-ss form is tried. Random GUID names
            // follow until a free path is found.
            if (File.Exists(newDatasource.DatabasePathExpanded))
            {
                name = $"{name}-{backupHistory.UtcDate.ToLocalTime():MM-dd-yyyy_HH-mm-ss}.db";
                newDatasource.Database = Path.Combine(FileManager.DataSourceDefaultDirectory, name);
            }

            while (File.Exists(newDatasource.DatabasePathExpanded))
            {
                newDatasource.Database = Path.Combine(FileManager.DataSourceDefaultDirectory, $"{Guid.NewGuid()}.db");
            }

            // The new data source is initialized, registered in the sensitive options, saved, and
            // the main form's list is refreshed before it is looked up by ID.
            newDatasource.Initialize();

            OptionManager.OptionSensitive.AddOrUpdateDataSource(newDatasource);

            OptionManager.SaveOptionsSensitive();

            UIManager.FrmMain.RefreshDataSources();

            var targetedDataSource = DataSourceManager.DataSources.FirstOrDefault(ds => ds.ID == newDatasource.ID);

            // Returns false when the refreshed data source list does not contain the new ID;
            // nothing is restored in that case.
            if (targetedDataSource == null)
            {
                return false;
            }

            // The switch must happen before RestoreConnections so the restored connections go into
            // the new data source.
            ConnectionManager.DataSource = targetedDataSource;

            ConnectionManager.RestoreConnections(connections);
            return true;
        }

        /// <summary>
        /// Unlike the other restore paths, this one does not check CanRestore; it writes the
        /// restored connections to a file the user picks.
        /// </summary>
        public static bool RestoreToSecureRdmFile(BackupHistory backupHistory, System.Security.SecureString masterKey)
        {
            var connections = Current.Restore(backupHistory);

            if( connections == null )
            {
                return false;
            }

            var defaultFileName = $"Restore-{backupHistory.UtcDate.ToLocalTime():MM-dd-yyyy_HH-mm-ss}{ApplicationManager.Descriptor.DefaultExtension}";
            // The timestamp's characters are passed through ReplaceInvalidChars so the suggested
            // name is valid for the file system.
            defaultFileName = FileManager.ReplaceInvalidChars(defaultFileName);
            var result = false;
            // result becomes true only if the callback gets a non-empty file name and the export
            // returns. It reflects the export only when ShowSavePanel calls back before it
            // returns.
            UIService.ShowSavePanel(ApplicationManager.Descriptor.DefaultFilter, defaultFileName, false, true, fileName =>
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Credentials are included and the file is protected with masterKey; attachments
                // and related items are left out, the export is not logged, and the format version
                // comes from the current data source.
                ImportExportManager.ExportToRDMFile(fileName, connections, new ConnectionExportSettings
                {
                    IncludeCredentials = true,
                    IncludeAttachments = false,
                    LogExport = false,
                    IncludeRelated = false,
                    MasterKey = masterKey,
                    Version = ConnectionManager.DataSource.BackupFileVersion
                });
                result = true;
            });

            return result;
        }

        #endregion

        #region Event Methods

        private static void InitTriggers()
        {
            // Both steps run synchronously on close: an optional forced automatic backup, then the
            // queued tasks, so they finish before closing continues.
            ApplicationManager.ApplicationClosing += (sender, args) =>
            {
                var dataSource = ConnectionManager.DataSource;

                if (dataSource?.BackupConnectionType != BackupConnectionType.None && IsDataSourceConfigured(dataSource))
                {
                    if (dataSource?.BackupOnApplicationClose == true)
                    {
                        BackupForce(dataSource, isManual: false);
                    }
                }

                ForcePendingBackup();
            };

            DataSourceManager.DataSourceChanging += (sender, args) =>
            {
                // Stops the periodic timer before the switch, so it cannot fire against the
                // outgoing data source.
                BackupInterval = 0;

                var dataSource = args.CurrentDataSource;

                if (dataSource?.BackupConnectionType != BackupConnectionType.None && IsDataSourceConfigured(dataSource))
                {
                    if (dataSource?.BackupBeforeDataSourceChanged == true)
                    {
                        // Not awaited: the outgoing data source's backup runs on the thread pool
                        // while the change proceeds.
                        BackupForceAsync(dataSource, false);
                    }
                }
            };

            DataSourceManager.DataSourceChanged += (sender, args)  =>
            {
                var dataSource = args.DataSource;
                // Restarts the periodic timer with the new data source's settings before the
                // deprecation prompt is shown.
                ResetBackgroundBackupTimer(dataSource);
                var descriptor = GetBackupDescriptor(dataSource);

                if (descriptor.IsDeprecated && showDeprecationWarning)
                {
                    var result = UIService.ShowXYZCancelMessage(ImageResources.ErrorLarge,
                        string.Format(MsgResources.TheCurrentBackupMethodXIsDeprecatedPleaseSwitchToAnAlternativeMethod, descriptor.Name), UIResources.lblDontAskAgain, UIResources.lblEdit, UIResources.butContinue);

                    switch (result.Item2)
                    {
                        case 0: // Edit
                        ActionManager.ViewBackupConfiguration();
                        break;
                        case 1: // Continue
                        break;
                        // A result of -1 turns the deprecation prompt off until the process
                        // restarts.
                        case -1:
                        showDeprecationWarning = false;
                        break;
                    }
                }
            };

            // Arms the periodic timer for the data source active when the class is first used.
            ResetBackgroundBackupTimer(ConnectionManager.DataSource);
        }

        private static void InitTimer()
        {
            backgroundBackupTimer.Enabled = false;
            backgroundBackupTimer.Elapsed += BackupTimer_Tick;

            timer.Enabled = false;
            timer.Elapsed += Timer_Tick;
            // 10000 ms, so queued automatic tasks wait up to about 10 seconds before being
            // written.
            timer.Interval = 10000;
        }

        private static void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is disabled while draining so new Elapsed events do not start while tasks
            // are being written.
            timer.Enabled = false;

            lock (backupLock)
            {
                // Snapshotting and clearing under the lock means a Backup call made during the
                // drain waits, then queues a new task for the next tick.
                var list = tasks.ToArray();
                tasks.Clear();

                foreach (var task in list)
                {
                    ProcessTask(task);
                }
            }
            // Re-enabled after every pass, so once started the drain timer keeps polling every 10
            // seconds even with an empty queue.
            timer.Enabled = true;
        }

        private static void BackupTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so it fires once per cycle. A None type leaves it stopped; otherwise
            // ResetBackgroundBackupTimer restarts it with the interval recomputed from the data
            // source.
            backgroundBackupTimer.Stop();

            var dataSource = ConnectionManager.DataSource;

            if (dataSource.BackupConnectionType == BackupConnectionType.None)
            {
                return;
            }
            // The forced automatic backup is not awaited, so the timer restarts while the backup
            // may still be running.
            BackupForceAsync(dataSource, false);

            ResetBackgroundBackupTimer(dataSource);
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Receives the data source found for the task (null if none was found) and whether the
        /// backup was started manually.
        /// </summary>
        public delegate void BackupEventHandler(BaseConnectionDataSource dataSource, bool isManualBackup);

        #endregion

        #region Nested type: BackupTask

        /// <summary>
        /// Queued backup payload. The payload fields stay writable so Backup can refresh a pending
        /// automatic task in place, while the data source ID and manual flag stay fixed.
        /// </summary>
        private sealed class BackupTask
        {

            #region Constructors

            public BackupTask(string connections, Guid dataSourceId, int entryCount, int itemCount, bool manualBackup)
            {
                Connections = connections;
                DataSourceID = dataSourceId;
                ManualBackup = manualBackup;
                EntryCount = entryCount;
                ItemCount = itemCount;
            }

            #endregion

            #region Properties

            public string Connections { get; set; }

            public Guid DataSourceID { get; private set; }

            public int EntryCount { get; set; }

            public int ItemCount { get; set; }

            public bool ManualBackup { get; private set; }

            #endregion

        }
        #endregion
    }

    /// <summary>
    /// Opens external handlers for calls, chats, mail, phone links and map searches, with launch
    /// failures caught.
    /// </summary>
    public static class CallManager
    {
        public static void CustomCall(string number)
        {
            // The data source's custom protocol template gets $PHONE_NUMBER$ replaced by the raw
            // number, which is then started through the shell.
            var arguments = ConnectionManager.DataSourceSettings.CustomCallProtocolHandler.Replace("$PHONE_NUMBER$", number);

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                ShowErrorMessage(MsgResources.UnableToOpenAnErrorHasOccured);
            }
        }

        public static void CustomChat(string chatID)
        {
            var arguments = ConnectionManager.DataSourceSettings.CustomChatProtocolHandler.Replace("$CHAT_ID$", chatID);

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                ShowErrorMessage(MsgResources.UnableToOpenAnErrorHasOccured);
            }
        }

        public static bool CustomMailTo(string email, string subject, string body)
        {
            // The three placeholders are replaced in order with unescaped values. The method
            // returns true only when starting the process does not throw.
            var arguments = ConnectionManager.DataSourceSettings.CustomEmailProtocolHandler.Replace("$EMAIL$", email).Replace("$SUBJECT$", subject).Replace("$BODY$", body);

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                ShowErrorMessage(MsgResources.UnableToOpenPleaseVerifyTheCustomProtocolHandler);
            }

            return false;
        }

        /// <summary>
        /// Example: subject "Hi there" and body "a&amp;b" give
        /// mailto:x?subject=Hi%20there&amp;body=a%26b. The address itself is not escaped, and with
        /// no subject or body the URI ends in a bare "?".
        /// </summary>
        public static bool MailTo(string email, string subject, string body)
        {
            var bodyArguments = string.Empty;

            if (!string.IsNullOrEmpty(subject))
            {
                bodyArguments += "subject=" + Uri.EscapeDataString(subject);
            }

            if (!string.IsNullOrEmpty(body))
            {
                if (!string.IsNullOrEmpty(bodyArguments))
                {
                    bodyArguments += "&";
                }

                bodyArguments += "body=" + Uri.EscapeDataString(body);
            }

            var arguments = $"mailto:{email}?{bodyArguments}";

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds the same query as MailTo, with the address list inserted as given. A failure
        /// returns false without logging.
        /// </summary>
        public static bool MailToMultipleContacts(string emails, string subject, string body)
        {
            var arguments = "mailto:" + emails;
            var bodyArguments = string.Empty;
            if (!string.IsNullOrEmpty(subject))
            {
                bodyArguments += "subject=" + Uri.EscapeDataString(subject);
            }

            if (!string.IsNullOrEmpty(body))
            {
                if (!string.IsNullOrEmpty(bodyArguments))
                {
                    bodyArguments += "&";
                }

                bodyArguments += "body=" + Uri.EscapeDataString(body);
            }

            arguments += "?" + bodyArguments;

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Joins address, zip code and city with commas and URL-encodes the result, so "a b" and
        /// "c" become "a+b%2Cc". That value fills the query placeholder of a map search URL, with
        /// the map type fixed to "m".
        /// </summary>
        public static void OpenMap(string addressBase, string zipCode, string city)
        {
            var result = addressBase;
            if (!string.IsNullOrEmpty(zipCode))
            {
                result += "," + zipCode;
            }

            if (!string.IsNullOrEmpty(city))
            {
                result += "," + city;
            }

            result = System.Net.WebUtility.UrlEncode(result);

            TrackingManager.OpenUrl(
                "https://maps.google.com/maps?f=q&hl=en&geocode=&time=&date=&ttype=&q=@ADDR@&ie=UTF8&t=@TYPE@".Replace(
                    "@ADDR@",
                    result).Replace("@TYPE@", "m"));
        }

        public static bool TelTo(string phoneNumber)
        {
            // The number is appended unescaped; the result is true only if starting the tel: URI
            // does not throw.
            var arguments = "tel:" + phoneNumber;

            try
            {
                ProcessManager.Start(arguments, string.Empty, includeShellExecute: true);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
            return false;
        }

        private static void ShowErrorMessage(string message)
        {
        }
    }

    /// <summary>
    /// Reads XML envelopes written by file-export backups.
    /// </summary>
    public static class FileExportBackupManager
    {
        public static string GetProtectedDataFromXml(string content)
        {
            // A null XmlResolver stops external DTDs and entities from being fetched. LoadXml
            // still throws on malformed input, since this method does not catch it.
            var xmlDoc = new XmlDocument { XmlResolver = null };

            xmlDoc.LoadXml(content);

            if (xmlDoc.DocumentElement != null)
            {
                var nodeType = xmlDoc.DocumentElement.Name;

                // Only the two envelope root names are accepted; any other root, or a missing
                // ProtectedData child, yields an empty string.
                if (nodeType != "FileSaveBackupInfo" && nodeType != "FileBackupHistory")
                {
                    return string.Empty;
                }

                var node = xmlDoc.SelectSingleNode("/" + nodeType + "/ProtectedData");

                if (node != null)
                {
                    return node.InnerText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true only for well-formed XML whose root name equals FileBackupHistory or
        /// FileSaveBackupInfo, via nameof. Renaming those types changes what is recognized, and any
        /// parse failure returns false.
        /// </summary>
        public static bool IsFileBackup(string content)
        {
            if (!SerializationManager.IsXml(content))
            {
                return false;
            }

            try
            {
                var xmlDoc = new XmlDocument { XmlResolver = null };

                xmlDoc.LoadXml(content);

                var node = xmlDoc.DocumentElement;

                return node != null && (node.Name == nameof(FileBackupHistory) || node.Name == nameof(FileSaveBackupInfo));
            }
            catch
            {
                return false;
            }
        }
    }
}
