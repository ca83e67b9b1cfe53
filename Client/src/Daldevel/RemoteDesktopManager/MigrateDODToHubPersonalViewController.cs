/*
 * Runs a macOS wizard dialog that migrates chosen files from an online drive data source into a
 * new hub personal data source. Each press of Next goes through Next_Click, which advances
 * currentMigrationStep and switches tabs: file selection, backup destination, migration, then
 * result. During migration the checked files go to a migrator, and its progress reports fill a
 * per-file progress list and an exception map. The result step reads that map to count successes,
 * skips and errors. The global DataSourceManager.DisableDataSourceChanged flag is captured at
 * construction and restored after each temporary change.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MigrateDODToHubPersonalViewController")]
    public class MigrateDODToHubPersonalViewController : BaseViewController
    {
        /// <summary>
        /// Value of DataSourceManager.DisableDataSourceChanged captured at construction; Migrate
        /// and the Result step use it to put the global flag back after changing it.
        /// </summary>
        private readonly bool dataSourceChangedDisabled;
        /// <summary>
        /// Every URL-decoded name returned by the drive, including empty ones, which LoadFiles
        /// later skips when building the list.
        /// </summary>
        private readonly List<string> files;
        /// <summary>
        /// Filled only at the Migration step from the checked rows, then handed to the migrator as
        /// an array.
        /// </summary>
        private readonly List<string> selectedFiles;
        private readonly DaldevelOnlineDriveConnectionDataSource source;

        private readonly NSButton butNext = new NSButton();
        /// <summary>
        /// Keyed by file name, so a second exception for the same name replaces the first; the
        /// Result step derives its error and skip counts from this map.
        /// </summary>
        private readonly Dictionary<string, Exception> exceptions = new Dictionary<string, Exception>();
        /// <summary>
        /// One FileProgress per reported name, so repeated reports for a file update the same row
        /// in acProgress instead of adding another.
        /// </summary>
        private readonly Dictionary<string, FileProgress> progresses = new Dictionary<string, FileProgress>();
        /// <summary>
        /// Next_Click advances this with ++, so it depends on the declaration order of
        /// MigrationStep.
        /// </summary>
        private MigrationStep currentMigrationStep;

        private string backupDestination;
        private string backupPassword;
        /// <summary>
        /// Number of checked files at the Migration step; the success count is this minus errors
        /// and skips.
        /// </summary>
        private int fileCount;

        public MigrateDODToHubPersonalViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MigrateDODToHubPersonalViewController(NSCoder coder) : base(coder)
        { }

        public MigrateDODToHubPersonalViewController(DaldevelOnlineDriveConnectionDataSource source) : base("MigrateDODToHubPersonalView", NSBundle.MainBundle)
        {
            this.source = source;
            this.currentMigrationStep = MigrationStep.FileSelection;
            this.selectedFiles = new List<string>();
            this.files = new List<string>();
            this.dataSourceChangedDisabled = DataSourceManager.DisableDataSourceChanged;
        }

        #region Binding

        /// <summary>
        /// Raises key-value change notifications around the assignment so observers of the exported
        /// key see the new value.
        /// </summary>
        [Export("backupDestination")]
        public string BackupDestination
        {
            get
            {
                return backupDestination;
            }
            set
            {
                WillChangeValue("backupDestination");
                backupDestination = value;
                DidChangeValue("backupDestination");
            }
        }

        /// <summary>
        /// Bound two-way to the password view's text field in AwakeFromNib; with
        /// ContinuouslyUpdatesValue each keystroke updates it.
        /// </summary>
        [Export("backupPassword")]
        public string BackupPassword
        {
            get
            {
                return backupPassword;
            }
            set
            {
                WillChangeValue("backupPassword");
                backupPassword = value;
                DidChangeValue("backupPassword");
            }
        }

        #endregion Binding

        #region Outlets

        [Outlet]
        private NSArrayController acProgress { get; set; }

        [Outlet]
        private NSArrayController arrayController { get; set; }

        [Outlet]
        private RDMPasswordView backupPasswordView { get; set; }

        [Outlet]
        private NSTabViewItem backupTab { get; set; }

        [Outlet]
        private NSCollectionView collectionView { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTextField lblErrors { get; set; }

        [Outlet]
        private NSTextField lblResult { get; set; }

        [Outlet]
        private NSTextField lblSkipped { get; set; }

        [Outlet]
        private NSTextField lblSuccess { get; set; }

        [Outlet]
        private NSTabViewItem secondTab { get; set; }

        [Outlet]
        private NSTabView tabView { get; set; }

        [Outlet]
        private NSTabViewItem thirdTab { get; set; }

        [Outlet]
        private NSTextField txtDetails { get; set; }

        #endregion Outlets

        /// <summary>
        /// Puts the Next button among the dialog host's own controls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { butNext };

        public new MigrateDODToHubPersonalView View => (MigrateDODToHubPersonalView)base.View;
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var defaultOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            };

            headerView.Title = UIResources.mnuMigrateToHubPersonal;
            headerView.Image = ImageResources.DashboardMigrateDatabaseLarge;

            // The OK button becomes Finish and stays disabled until the Result step, or until data
            // source creation returns null.
            DialogHost.OKButton.Title = UIResources.lblFinish;
            DialogHost.OKButton.Enabled = false;

            butNext.SetButtonType(NSButtonType.MomentaryPushIn);
            butNext.BezelStyle = NSBezelStyle.Rounded;

            butNext.Title = UIResources.lblNext;

            // Subscribes Next_Click through add and remove delegates, so the handler subscription
            // is managed by EventSubscriptionHandler.
            EventSubscriptionHandler.RegisterEventHandler(Next_Click,
                handler =>
                    butNext.Activated += handler, handler => butNext.Activated -= handler);
            
            backupPasswordView.ShowToggleButton = true;
            backupPasswordView.ShowOptionButton = false;

            backupPasswordView.TextField.Bind("value", this, "backupPassword", defaultOptions);

            // Fills the file list through ThreadManager.Invoke after a 100 ms delay instead of
            // synchronously during AwakeFromNib.
            Task.Delay(100).ContinueWith(_ => ThreadManager.Invoke(LoadFiles));

            AnalyticsManager.AddFeatureEvent(FeatureType.Dashboard_v2, "Opened");
        }

        /// <summary>
        /// A null data source list leaves the list empty. A name such as "My%20File" is shown as
        /// "My File". Every row starts checked.
        /// </summary>
        private void LoadFiles()
        {
            var dataSources = this.source.Client.GetDriveDataSources();
            if (dataSources != null)
            {
                this.files.AddRange(dataSources.Select(dataSourceInfo => WebUtility.UrlDecode(dataSourceInfo.Name)));
            }

            var fileArray = new NSMutableArray();
            foreach (var file in this.files)
            {
                if (string.IsNullOrEmpty(file))
                    continue;

                var fileData = new FileData(file);
                fileArray.Add(fileData);
            }
            
            this.arrayController.Content = fileArray;
        }

        /// <summary>
        /// Creates the target data source, then migrates selectedFiles into it, with progress
        /// reported through the given IProgress.
        /// </summary>
        void Migrate(IProgress<DataSourceMigratorProgress> progress)
        {
            progresses.Clear();

            // The migrator is disposed once creation and migration are done.
            using (var migrator = new DODToHubPersonalMigrator(source, selectedFiles.ToArray()))
            {
                BaseConnectionDataSource newSource;

                try
                {
                    // The flag is forced off while the data source is created. The finally block
                    // turns it back on only if it was on at construction, so an originally off
                    // flag stays off.
                    DataSourceManager.DisableDataSourceChanged = false;
                    newSource = migrator.CreateDataSource(progress, source.IsDefault);
                }
                finally
                {
                    if (dataSourceChangedDisabled)
                    {
                        DataSourceManager.DisableDataSourceChanged = true;
                    }
                }

                // If creation gives no data source, migration is skipped and Finish is enabled so
                // the dialog can still be closed; Next stays disabled because no progress arrives.
                if (newSource == null)
                {
                    DialogHost.OKButton.Enabled = true;
                    return;
                }

                migrator.Migrate(progress, newSource);
            }
        }

        /// <summary>
        /// The step is incremented before the switch. A press from FileSelection lands on Backup,
        /// and a press past Result matches no case.
        /// </summary>
        void Next_Click(object sender, EventArgs e)
        {
            currentMigrationStep++;
            switch (currentMigrationStep)
            {
                case MigrationStep.Backup:
                    tabView.Select(backupTab);
                    // SelectBackupDestination re-enables Next once a non-empty folder is chosen.
                    butNext.Enabled = false;
                    break;
                case MigrationStep.Migration:
                    tabView.Select(secondTab);
                    butNext.Enabled = false;
                    // Cancel is disabled for the rest of the dialog once migration begins.
                    DialogHost.CancelButton.Enabled = false;

                    acProgress.Content = new NSMutableArray();

                    // Selection of the files to migrate
                    foreach (var item in arrayController.ArrangedObjects())
                    {
                        // Every arranged object is a FileData because LoadFiles filled the
                        // controller with nothing else.
                        var settings = item as FileData;
                        if (settings.IsChecked)
                        {
                            this.fileCount++;
                            this.selectedFiles.Add(settings.File);
                        }
                    }

                    // Progress<T> raises ProgressChanged on the synchronization context captured
                    // here, and Progress_OnProgressChanged touches UI objects.
                    var progress = new Progress<DataSourceMigratorProgress>();
                    progress.ProgressChanged += Progress_OnProgressChanged;
                    Migrate(progress);

                    break;
                case MigrationStep.Result:
                    tabView.Select(thirdTab);
                    butNext.Enabled = false;
                    DialogHost.OKButton.Enabled = true;
                    if (ConnectionManager.IsReady)
                    {
                        ThreadManager.Invoke(UIManager.RefreshView);
                    }

                    // Refreshing happens with the flag on. Afterwards it is set back to off only
                    // if it was off at construction.
                    DataSourceManager.DisableDataSourceChanged = true;
                    try
                    {
                        UIManager.FrmMain.RefreshDataSources();
                    }
                    finally
                    {
                        if (!dataSourceChangedDisabled)
                        {
                            DataSourceManager.DisableDataSourceChanged = false;
                        }
                    }
                    
                    // A UserCancelConnectionException counts as skipped and any other exception as
                    // an error. With 5 files, one cancel and two other failures, the labels read
                    // success 3, skipped 1, errors 2.
                    int errors = this.exceptions.Count(x => !(x.Value is UserCancelConnectionException));
                    int skipped = this.exceptions.Count(x => x.Value is UserCancelConnectionException);
 
                    lblSuccess.StringValue = $"{UIResources.lblSuccess}: {fileCount - errors - skipped}";
                    lblSkipped.StringValue = $"{UIResources.lblSkipped}: {skipped}";
                    lblErrors.StringValue = $"{UIResources.lblErrors}: {errors}";
                    lblResult.StringValue = errors + skipped == 0 ? MsgResources.AllFilesWereMigratedSuccessfully : MsgResources.TheFollowingFilesWerentSuccessfullyMigrated;
                    // One line per failed file, as "name : message", joined with CRLF.
                    txtDetails.StringValue = string.Join("\r\n", this.exceptions.Select(x => x.Key + " : " + x.Value.Message));
                    break;
            }
        }

        /// <summary>
        /// A name not seen before adds a new spinning row. A positive progress value stops that
        /// row's spinner. An exception is recorded under the name. Next is enabled only when no row
        /// is still spinning, so a file whose reports never exceed zero keeps Next disabled.
        /// </summary>
        private void Progress_OnProgressChanged(object sender, DataSourceMigratorProgress report)
        {
            if (!progresses.ContainsKey(report.Name))
            {
                var fileProgress = new FileProgress(report.Name);
                progresses.Add(report.Name, fileProgress);
                acProgress.AddObject(fileProgress);
            }

            if (report.Progress > 0)
            {
                progresses[report.Name].IsAnimated = false;
            }

            if (report.Exception != null)
            {
                exceptions[report.Name] = report.Exception;
            }

            butNext.Enabled = progresses.All(p => !p.Value.IsAnimated);
        }

        /// <summary>
        /// If the folder dialog returns null or an empty path, Next stays disabled and the Backup
        /// step cannot be passed.
        /// </summary>
        [Action("SelectBackupDestination:")]
        private void SelectBackupDestination(NSObject sender)
        {
            BackupDestination = Kernel.UIService.ShowSelectFolder(null);
            butNext.Enabled = !string.IsNullOrEmpty(BackupDestination);
        }

        /// <summary>
        /// Disposes each designer outlet that is set and clears its reference, so a second call
        /// does nothing for outlets already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acProgress != null)
            {
                acProgress.Dispose();
                acProgress = null;
            }

            if (arrayController != null)
            {
                arrayController.Dispose();
                arrayController = null;
            }

            if (backupTab != null)
            {
                backupTab.Dispose();
                backupTab = null;
            }

            if (collectionView != null)
            {
                collectionView.Dispose();
                collectionView = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (lblErrors != null)
            {
                lblErrors.Dispose();
                lblErrors = null;
            }

            if (backupPasswordView != null)
            {
                backupPasswordView.Dispose();
                backupPasswordView = null;
            }

            if (lblResult != null)
            {
                lblResult.Dispose();
                lblResult = null;
            }

            if (lblSkipped != null)
            {
                lblSkipped.Dispose();
                lblSkipped = null;
            }

            if (lblSuccess != null)
            {
                lblSuccess.Dispose();
                lblSuccess = null;
            }

            if (secondTab != null)
            {
                secondTab.Dispose();
                secondTab = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (thirdTab != null)
            {
                thirdTab.Dispose();
                thirdTab = null;
            }

            if (txtDetails != null)
            {
                txtDetails.Dispose();
                txtDetails = null;
            }
        }

        /// <summary>
        /// The order must match the wizard's tab order, because Next_Click moves forward with ++.
        /// </summary>
        private enum MigrationStep
        {
            FileSelection,
            Backup,
            Migration,
            Result
        }

        /// <summary>
        /// Row item for the selection list. It starts checked, and "isChecked" and "name" are
        /// exported for key-value binding.
        /// </summary>
        private class FileData : NSObject
        {
            private bool isChecked;

            public FileData(string file)
            {
                File = file;
                this.isChecked = true;
            }

            public string File { get; private set; }

            [Export("isChecked")]
            public bool IsChecked
            {
                get
                {
                    return isChecked;
                }
                set
                {
                    this.WillChangeValue("isChecked");
                    isChecked = value;
                    this.DidChangeValue("isChecked");
                }
            }

            [Export("name")] private string Name => File;
        }

        /// <summary>
        /// Row item for the progress list. It starts animated and stays so until a report for its
        /// name has progress above zero.
        /// </summary>
        private class FileProgress : NSObject
        {
            private bool isAnimated;

            public FileProgress(string file)
            {
                File = file;
                this.isAnimated = true;
            }

            public string File { get; private set; }

            [Export("isAnimated")]
            public bool IsAnimated
            {
                get
                {
                    return isAnimated;
                }
                set
                {
                    this.WillChangeValue("isAnimated");
                    isAnimated = value;
                    this.DidChangeValue("isAnimated");
                }
            }

            [Export("name")] private string Name => File;
        }
    }
}
