/*
 * Runs a four-page wizard: file selection, backup folder, migration with one progress bar per
 * file, then a result summary. It hands the checked drive data sources of the given connection to
 * a migrator, which creates a data source and migrates into it. OnNext advances the step by one in
 * enum order, and SetControlStates shows the stack page named after the step and enables the
 * buttons that step allows. While the dialog is open, sync and the connection refresh timer are
 * forced off, and OnWindowClosed turns each back on only if it was on at open. Progress reports
 * fill the shared progresses and exceptions maps, which decide when Next unlocks and what the
 * result page counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Extensions;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Client.Widgets;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.DataSources
{
    public class MigrateDODToHubPersonalWindow : BaseModalDialog
    {
        [Builder.ObjectAttribute]
        private readonly Button butCancel;
        [Builder.ObjectAttribute]
        private readonly Button butFinish;
        [Builder.ObjectAttribute]
        private readonly Button butNext;
        [Builder.ObjectAttribute]
        private readonly Grid gridMigration;
        [Builder.ObjectAttribute]
        private readonly Grid gridResult;
        [Builder.ObjectAttribute]
        private readonly Grid gridBackup;
        [Builder.ObjectAttribute]
        private readonly Label lblSuccessCount;
        [Builder.ObjectAttribute]
        private readonly Label lblErrorsCount;
        [Builder.ObjectAttribute]
        private readonly Label lblSkipCount;
        [Builder.ObjectAttribute]
        private readonly ListStore storeSelectDataSources;
        [Builder.ObjectAttribute]
        private readonly Stack stackDisplay;
        [Builder.ObjectAttribute]
        private readonly TextView txtResultMessage;
        [Builder.ObjectAttribute]
        private readonly TreeView tvSelectDataSources;
        [Builder.ObjectAttribute]
        private readonly Entry txtBackupPath;
        [Builder.ObjectAttribute]
        private readonly CheckButton chkEncryptWithMasterkey;

        private readonly PasswordEntry txtMasterkey;

        /// <summary>
        /// The numeric order is the wizard order, because OnNext moves forward by adding one:
        /// FileSelection 0, Backup 1, Migration 2, Result 3.
        /// </summary>
        private enum MigrationStep
        {
            FileSelection = 0,
            Backup,
            Migration,
            Result,
        }

        /// <summary>
        /// Global flag values captured at construction, so Migrate and OnWindowClosed put each flag
        /// back only to the state it had when the dialog opened.
        /// </summary>
        private readonly bool connectionRefreshDisabled;
        private readonly bool dataSourceChangedDisabled;
        private readonly DaldevelOnlineDriveConnectionDataSource source;
        private readonly bool syncManagerDisabled;

        private MigrationStep currentMigrationStep;
        /// <summary>
        /// Keyed by file name; a later error for the same file replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, Exception> exceptions = new Dictionary<string, Exception>();

        private bool migrationCompleted;
        /// <summary>
        /// One bar per file name, added when a report or error first mentions the file. Its count
        /// is the total used on the result page.
        /// </summary>
        private readonly Dictionary<string, MigrationProgress> progresses = new Dictionary<string, MigrationProgress>();

        /// <summary>
        /// Equal to the store's checked-flag and data-source-info column indices; column 0 holds
        /// the display name.
        /// </summary>
        private const int SELECTDATASOURCES_CHECKED = 0x01;
        private const int SELECTDATASOURCES_FILE = 0x02;

        public MigrateDODToHubPersonalWindow(DaldevelOnlineDriveConnectionDataSource source) : this(source, BuilderHelper.CreateBuilder())
        {
        }

        private MigrateDODToHubPersonalWindow(DaldevelOnlineDriveConnectionDataSource source, Builder builder) : base(builder.GetRawOwnedObject("MigrateDODToHubPersonalWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(gridResult);
            BuilderHelper.Translate(gridBackup);

            this.source = source;

            this.Destroyed += OnWindowClosed;

            this.currentMigrationStep = MigrationStep.FileSelection;

            // Each page is registered under its step name so SetControlStates can select it with
            // MigrationStep.ToString().
            this.stackDisplay.AddNamed(tvSelectDataSources, MigrationStep.FileSelection.ToString());
            this.stackDisplay.AddNamed(gridMigration, MigrationStep.Migration.ToString());
            this.stackDisplay.AddNamed(gridResult, MigrationStep.Result.ToString());
            this.stackDisplay.AddNamed(gridBackup, MigrationStep.Backup.ToString());

            this.gridBackup.Attach(
                new InfoTextView()
                {
                    Text = MsgResources.PleaseSelectADestinationToBackupYourEntriesBeforeMigrating
                }, 0, 0, 2, 1
            );

            this.txtMasterkey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterkey"),
                new PasswordbuttonBox(builder.GetRawOwnedObject("boxPasswordButtons"), true, false));

            // The current values are saved before the sync manager and refresh timer are forced
            // off. Without them the close handler could not tell which ones to turn back on.
            this.connectionRefreshDisabled = ConnectionManager.DisableRefreshTimer;
            this.dataSourceChangedDisabled = DataSourceManager.DisableDataSourceChanged;
            this.syncManagerDisabled = SyncTypeManager.Disabled;
            SyncTypeManager.Disabled = true;
            ConnectionManager.DisableRefreshTimer = true;

            // Every drive data source starts checked, so Next is enabled at once unless the list
            // is empty.
            foreach (var r in source.Client.GetDriveDataSources())
            {
                this.storeSelectDataSources.AppendValues(r.Name, true, r);
            }

            this.SetControlStates();

            AnalyticsManager.AddFeatureEvent(FeatureType.DatabaseEditor, "Opened", "", "");
        }

        /// <summary>
        /// A second call for a file that already has a bar does nothing. This lets both progress
        /// reports and the error path call it freely.
        /// </summary>
        private void CreateWaitProgess(string name)
        {
            if (this.progresses.ContainsKey(name))
            {
                return;
            }
            
            MigrationProgress progress = new MigrationProgress();
            progress.Text = name;
            progress.Value = 0; // Set initial value to 0

            this.gridMigration.Add(progress);
            this.progresses.Add(name, progress);
        }

        private void Migrate(IProgress<DataSourceMigratorProgress> progress)
        {
            this.gridMigration.ClearWidgets();
            this.progresses.Clear();

            var files = new List<string>();
            // The callback returns false to keep walking, so every row is visited. A row counts
            // only when it is checked and its column 2 holds an RDMODriveDataSourceInfo.
            this.storeSelectDataSources.Foreach((model, _, iter) =>
            {
                if (((bool)model.GetValue(iter, 1)) && (model.GetValue(iter, 2) is RDMODriveDataSourceInfo item))
                {
                    files.Add(item.Name);
                }

                return false;
            });


            using(DODToHubPersonalMigrator migrator = new DODToHubPersonalMigrator(source, files.ToArray()))
            { 
                try
                { 
                    BaseConnectionDataSource dataSource;
                    
                    // Data source change notifications are turned on only while the new data
                    // source is created. They are then turned back off if they were off when the
                    // dialog opened.
                    try
                    {
                        DataSourceManager.DisableDataSourceChanged = false;
                        dataSource = migrator.CreateDataSource(progress, source.IsDefault);
                    }
                    finally
                    {
                        if (dataSourceChangedDisabled)
                        {
                            DataSourceManager.DisableDataSourceChanged = true;
                        }
                    }
                    
                    // A null data source ends the dialog with a Close response before anything is
                    // migrated.
                    if (dataSource == null)
                    {
                        this.Respond(ResponseType.Close);
                        return;
                    }

                    migrator.Migrate(progress, dataSource);

                    this.SetControlStates();

                }
                catch (Exception ex)
                {
                    // Failures are logged, every file that did not finish is reported with the
                    // error, and the wizard moves on to the Result step.
                    LogManager.LogSilentError(ex);
                    // Each selected file gets a bar. A file that had not reached 100 and had no
                    // error of its own is charged with this exception, and OnNext then moves from
                    // Migration to Result.
                    foreach (var file in files)
                    {
                        this.CreateWaitProgess(file);
                        if (this.progresses[file].Value < 100 && !this.exceptions.ContainsKey(file))
                        {
                            this.exceptions[file] = ex;
                        }
                    }
                    this.OnNext(this, EventArgs.Empty);
                }
            }


        }

        private void OnNext(object sender, EventArgs args)
        {
            this.currentMigrationStep = (MigrationStep)((int)this.currentMigrationStep + 1);

            SetControlStates();

            switch (this.currentMigrationStep)
            {
                case MigrationStep.Migration:
                    var progress = new Progress<DataSourceMigratorProgress>();
                    progress.ProgressChanged += UpdateProgress;
                    Migrate(progress);
                    break;
                case MigrationStep.Result:
                    // Every error key also has a bar, because both UpdateProgress and the catch in
                    // Migrate create the bar first, so the subtraction cannot go negative. For
                    // example, 5 bars with one failure and one user cancellation show 3 succeeded,
                    // 1 skipped and 1 error.
                    int success = this.progresses.Count;
                    int errors = this.exceptions.Count(x => !(x.Value is UserCancelConnectionException));
                    int skip = this.exceptions.Count(x => x.Value is UserCancelConnectionException);
                    this.lblSuccessCount.Text = $"{success - errors - skip}";
                    this.lblSkipCount.Text = $"{skip}";
                    this.lblErrorsCount.Text = $"{errors}";


                    // With no failures or skips the success message is shown. Otherwise each
                    // failed file is listed as its name, a colon and the exception message, one
                    // per line.
                    this.txtResultMessage.Buffer.Text = (errors + skip == 0 ? MsgResources.AllFilesWereMigratedSuccessfully : MsgResources.TheFollowingFilesWerentSuccessfullyMigrated+" " +String.Join("\r\n",this.exceptions.Select(x=>x.Key + " : "+ x.Value.Message)));
                    break;
            }
        }

        /// <summary>
        /// Progress&lt;T&gt; posts its reports instead of calling the handler inline, so bars may
        /// keep changing after Migrate has returned. A report of 0 never overwrites a value already
        /// shown.
        /// </summary>
        private void UpdateProgress(object sender, DataSourceMigratorProgress report)
        {
            this.CreateWaitProgess(report.Name);
            if (report.Progress > 0)
            {
                this.progresses[report.Name].Value = report.Progress;
            }

            if (report.Exception !=null)
            {
                this.exceptions[report.Name] = report.Exception;
            }

            // The migration counts as complete only when every bar has reached 100, which is what
            // unlocks Next on the Migration page.
            this.migrationCompleted = this.progresses.All(p => p.Value.Value >= 100);
            
            this.SetControlStates();
        }

        private void SetControlStates()
        {
            bool isAnyChecked = false;
            
            switch (this.currentMigrationStep)
            {
                case MigrationStep.FileSelection: 
                    this.stackDisplay.SetVisibleChildFull(MigrationStep.FileSelection.ToString(), StackTransitionType.None);
                    // Returning the flag stops the walk at the first checked row. isAnyChecked
                    // therefore ends true only if some row is checked, and false for an empty
                    // store.
                    this.storeSelectDataSources.Foreach((model, path, iter) =>
                    {
                        isAnyChecked = (bool)model.GetValue(iter, 1);
                        return isAnyChecked;

                    });
                    break;
                case MigrationStep.Migration:
                    this.stackDisplay.SetVisibleChildFull(MigrationStep.Migration.ToString(), StackTransitionType.None);
                    break;
                case MigrationStep.Result:
                    this.stackDisplay.SetVisibleChildFull(MigrationStep.Result.ToString(), StackTransitionType.None);
                    break;
                case MigrationStep.Backup:
                    this.stackDisplay.SetVisibleChildFull(MigrationStep.Backup.ToString(), StackTransitionType.None);
                    break;
            }

            // && binds tighter than ||, so each clause applies to its own step. FileSelection
            // needs a checked row, Backup needs a non-empty path that exists on disk, and
            // Migration needs every bar at 100.
            this.butNext.Sensitive = (this.currentMigrationStep == MigrationStep.FileSelection && isAnyChecked) ||
                                     this.currentMigrationStep == MigrationStep.Backup && !string.IsNullOrEmpty(this.txtBackupPath.Text) && System.IO.Path.Exists(txtBackupPath.Text)
                                     || this.currentMigrationStep == MigrationStep.Migration && this.migrationCompleted;
            // Cancel is offered only on the first page; Finish appears only on the result page.
            this.butCancel.Sensitive = this.currentMigrationStep == MigrationStep.FileSelection;
            this.butFinish.Visible = this.butFinish.Sensitive = this.currentMigrationStep == MigrationStep.Result;
        }

        private void OnCellToggled(object sender, ToggledArgs args)
        {
            TreeIter iter;
            // The toggle event carries the row path as a string, and a path with no row is
            // ignored.
            if (!storeSelectDataSources.GetIter(out iter, new TreePath(args.Path)))
            {
                return;
            }

            object checkboxValue = storeSelectDataSources.GetValue(iter, 1);
            if (checkboxValue is bool checkBoxValue)
            {
                checkBoxValue = !checkBoxValue;
                storeSelectDataSources.SetValue(iter, 1, checkBoxValue);
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Runs on Destroyed. Change notifications are held off while the main window reloads its
        /// data sources, then re-enabled only if they were on at open. Sync and the refresh timer
        /// are likewise restored only if they were not already disabled before the dialog opened.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs args)
        {
            DataSourceManager.DisableDataSourceChanged = true;
            
            try
            {
                UIService.FrmMain.RefreshDataSources();
            }
            finally
            {
                if (!dataSourceChangedDisabled)
                {
                    DataSourceManager.DisableDataSourceChanged = false;
                }   
            }
            
            if (ConnectionManager.IsReady)
            {
                UIService.FrmMain.RefreshView(true);
            }

            if (!this.syncManagerDisabled)
            {
                SyncTypeManager.Disabled = false;
            }
            if (!this.connectionRefreshDisabled)
            {
                ConnectionManager.DisableRefreshTimer = false;
            }
            
        }

        private void OnBackupPathClick(object sender, EventArgs args)
        {
            txtBackupPath.Text = UIService.ShowSelectFolder(this.txtBackupPath.Text);
        }

        /// <summary>
        /// Re-evaluating on every change keeps Next on the Backup page in step with whether the
        /// typed or chosen path exists.
        /// </summary>
        private void OnBackupPathChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
