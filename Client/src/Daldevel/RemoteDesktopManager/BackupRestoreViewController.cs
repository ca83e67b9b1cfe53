/*
 * Drives the dialog that restores a backup into the current data source, into a new data source,
 * or into an encrypted file. The dialog opens with or without a chosen backup, and the Select
 * Backup button can pick one or replace it. Three restore-mode flags are kept mutually exclusive
 * by their setters. The name, master key and mode setters call SetControlStates, which makes
 * bindings re-read the computed canFinish that enables the OK button and swaps the ID and Path
 * fields. OnBeforeOKClick checks CanFinish again and then runs the restore for the chosen mode
 * inside a wait-progress call.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("BackupRestoreViewController")]
    public class BackupRestoreViewController : BaseViewController
    {
        /// <summary>
        /// Stays null when the dialog is opened without a backup, until the Select Backup button
        /// fills it together with BackupHistoryModel.
        /// </summary>
        BackupHistory history;
        /// <summary>
        /// Set in the constructor and again when a backup is picked. It decides whether the ID
        /// fields or the Path fields are shown.
        /// </summary>
        bool isFileBackup;
        /// <summary>
        /// Backing field for MasterKey; bound to the password view's text field in AwakeFromNib.
        /// </summary>
        string masterKey;
        /// <summary>
        /// Backing field for NewDataSourceName; CanFinish needs it to be non-empty when
        /// NewDataSource is chosen.
        /// </summary>
        string newDataSourceName;

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        NSTextField IDTextField { get; set; }

        [Outlet]
        NSTextField lblID { get; set; }

        [Outlet]
        NSTextField lblPath { get; set; }

        [Outlet]
        NSTextField PathTextField { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvMasterKey { get; set; }

        /// <summary>
        /// Disposes each outlet wrapper and sets it to null; the null checks let a second call pass
        /// over outlets already released.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (headerView != null)
            {
                headerView.Dispose ();
                headerView = null;
            }

            if (pvMasterKey != null)
            {
                pvMasterKey.Dispose ();
                pvMasterKey = null;
            }

            if (IDTextField != null)
            {
                IDTextField.Dispose ();
                IDTextField = null;
            }

            if (lblPath != null)
            {
                lblPath.Dispose ();
                lblPath = null;
            }

            if (lblID != null)
            {
                lblID.Dispose ();
                lblID = null;
            }

            if (PathTextField != null)
            {
                PathTextField.Dispose ();
                PathTextField = null;
            }
        }

        public BackupRestoreViewController (ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public BackupRestoreViewController (NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// When history is null, BackupHistoryModel stays null, so CanFinish returns false and OK
        /// stays disabled until a backup is picked. isFileBackup also stays false, so the ID fields
        /// are shown.
        /// </summary>
        public BackupRestoreViewController (ConnectionEngine engine, BackupHistory history) : base(engine, "BackupRestoreView", NSBundle.MainBundle)
        {
            if (history != null)
            {
                this.history = history;
                this.BackupHistoryModel = new BackupHistoryModel(Engine, history);
                this.isFileBackup = history is FileBackupHistory;
            }
        }

        /// <summary>
        /// Exposes the Select Backup button to the dialog host as its only extra control.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSControl [] { this.butSelectBackup };
            }
        }

        /// <summary>
        /// Starts as true; OnBeforeOKClick reads it only when restoring into the current data
        /// source.
        /// </summary>
        [Export ("backupBeforeRestore")]
        bool BackupBeforeRestore
        {
            get
            {
                return this.backupBeforeRestore;
            }
            set
            {
                this.WillChangeValue ("backupBeforeRestore");
                this.backupBeforeRestore = value;
                this.DidChangeValue ("backupBeforeRestore");
            }
        }

        string BackupDataSourceName
        {
            get
            {
                return Engine.DataSource.BackupFileName;
            }
        }

        [Export ("backupHistoryModel")]
        BackupHistoryModel BackupHistoryModel
        {
            get
            {
                return this.backupHistoryModel;
            }
            set
            {
                this.WillChangeValue ("backupHistoryModel");
                this.backupHistoryModel = value;
                this.DidChangeValue ("backupHistoryModel");
            }
        }

        /// <summary>
        /// Yields an empty string for non-file backups and for a file backup whose Path is null, so
        /// the bound field gets text rather than nil.
        /// </summary>
        [Export ("backupHistoryPath")]
        string BackupHistoryPath
        {
            get
            {
                if (history is FileBackupHistory fileBackupHistory)
                {
                    return fileBackupHistory.Path ?? string.Empty;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Computed value behind the OK button's enabled binding. It is refreshed through the KVO
        /// notifications in SetControlStates. Example: with NewDataSource set and an empty name it
        /// returns false. If no mode flag is set, it returns true once a model exists.
        /// </summary>
        [Export ("canFinish")]
        bool CanFinish
        {
            get
            {
                if (this.BackupHistoryModel == null)
                {
                    return false;
                }

                if (this.CurrentDataSource)
                {
                    return true;
                }
                else if (this.NewDataSource)
                {
                    return !string.IsNullOrEmpty (this.NewDataSourceName);
                }
                else if (this.FileWithEncryption)
                {
                    return !string.IsNullOrEmpty (this.MasterKey);
                }

                return true;
            }
        }

        [Export ("currentDataSource")]
        bool CurrentDataSource
        {
            get
            {
                return this.currentDataSource;
            }
            // Only setting true clears the other two flags. Those setters receive false and so do
            // not cascade back, which ends the recursion.
            set
            {
                this.WillChangeValue ("currentDataSource");
                this.currentDataSource = value;

                if (this.currentDataSource)
                {
                    this.NewDataSource = false;
                    this.FileWithEncryption = false;

                    this.SetControlStates ();
                }

                this.DidChangeValue ("currentDataSource");
            }
        }

        [Export ("fileWithEncryption")]
        bool FileWithEncryption
        {
            get
            {
                return this.fileWithEncryption;
            }
            set
            {
                this.WillChangeValue ("fileWithEncryption");
                this.fileWithEncryption = value;

                if (this.fileWithEncryption)
                {
                    this.CurrentDataSource = false;
                    this.NewDataSource = false;

                    this.SetControlStates ();
                }

                this.DidChangeValue ("fileWithEncryption");
            }
        }

        [Export ("masterKey")]
        string MasterKey
        {
            get
            {
                return this.masterKey;
            }
            // Every change, each keystroke included because of the continuous binding,
            // re-evaluates CanFinish through SetControlStates.
            set
            {
                this.WillChangeValue ("masterKey");
                this.masterKey = value;
                this.SetControlStates ();
                this.DidChangeValue ("masterKey");
            }
        }

        [Export ("newDataSource")]
        bool NewDataSource
        {
            get
            {
                return this.newDataSource;
            }
            set
            {
                this.WillChangeValue ("newDataSource");
                this.newDataSource = value;

                if (this.newDataSource)
                {
                    this.CurrentDataSource = false;
                    this.FileWithEncryption = false;

                    this.SetControlStates ();
                }

                this.DidChangeValue ("newDataSource");
            }
        }

        [Export ("newDataSourceName")]
        string NewDataSourceName
        {
            get
            {
                return this.newDataSourceName;
            }
            set
            {
                this.WillChangeValue ("newDataSourceName");
                this.newDataSourceName = value;
                this.SetControlStates ();
                this.DidChangeValue ("newDataSourceName");
            }
        }

        /// <summary>
        /// Built in code rather than in the nib; AdditionalDialogControls hands it to the dialog
        /// host.
        /// </summary>
        private readonly NSButton butSelectBackup = new NSButton ();
        bool backupBeforeRestore = true;
        BackupHistoryModel backupHistoryModel = null;
        /// <summary>
        /// Defaults to true, so a new dialog starts in current-data-source mode with the other two
        /// flags off.
        /// </summary>
        bool currentDataSource = true;
        bool fileWithEncryption = false;
        bool newDataSource = false;

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            this.headerView.Title = StaticResources.DaldevelBackup;
            this.headerView.Image = ImageResources.RibbonRDMOBackupRestoreLarge;

            this.pvMasterKey.ShowOptionButton = true;
            this.pvMasterKey.ShowToggleButton = true;
            // The continuous-update option pushes each keystroke into MasterKey, not only when
            // editing ends.
            this.pvMasterKey.TextField.Bind ("value".ToNSString (), this, "masterKey", NSDictionary.FromObjectAndKey (
                NSNumber.FromBoolean (true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The password view is enabled only while the encrypted-file mode is chosen.
            this.pvMasterKey.Bind ("enabled".ToNSString (), this, "fileWithEncryption", ObjectHelper.NSDictionaryEmpty);

            this.butSelectBackup.Title = UIResources.lblSelectBackup;
            this.butSelectBackup.BezelStyle = NSBezelStyle.Rounded;
            this.butSelectBackup.Bordered = true;
            this.butSelectBackup.Font = NSFont.SystemFontOfSize (13);
            this.butSelectBackup.SetButtonType (NSButtonType.MomentaryPushIn);

            // The subscription goes through EventSubscriptionHandler, which is given the add and
            // remove delegates for the Activated event.
            EventSubscriptionHandler.RegisterEventHandler (butSelectClick,
                handler => this.butSelectBackup.Activated += handler,
                handler => this.butSelectBackup.Activated -= handler);
            
            // Ties OK to the computed canFinish key, which only updates when SetControlStates
            // posts its change notifications.
            DialogHost.OKButton.Bind ("enabled".ToNSString (), this, "canFinish", ObjectHelper.NSDictionaryEmpty);

            // Sets the first visibility of the ID and Path fields from isFileBackup and refreshes
            // canFinish once the outlets exist.
            SetControlStates ();
        }

        public override bool OnBeforeOKClick ()
        {
            var result = base.OnBeforeOKClick ();

            if (!result)
            {
                return false;
            }

            // Rechecks the rule in case the binding state is stale, and refreshes it before
            // refusing.
            if (!CanFinish)
            {
                SetControlStates ();
                return false;
            }

            // Each mode flag is tested on its own, but the setters allow at most one to be true.
            // result already holds true from the base call, and each branch overwrites it. The
            // value returned is whatever result holds after ShowWaitProgress returns.
            Kernel.UIService.ShowWaitProgress (MsgResources.RestoringCloudBackup, () =>
            {
                if (CurrentDataSource)
                {
                    // A forced backup of the current data source runs before it is overwritten by
                    // the restore.
                    if (BackupBeforeRestore)
                    {
                        BackupManager.BackupForce (this.Engine, true);
                    }

                    BackupManager.Restore (this.history);

                    Kernel.UIService.RefreshView ();
                    result = true;
                }

                if (NewDataSource)
                {
                    BackupManager.RestoreToNewDatasource (this.history, this.NewDataSourceName);

                    Kernel.UIService.RefreshView ();
                    result = true;
                }

                if (FileWithEncryption)
                {
                    // MasterKey is non-empty here because CanFinish required it for this mode.
                    // Only this branch can set result to false, when the restore reports failure.
                    var restore = BackupManager.RestoreToSecureRdmFile (this.history, this.MasterKey.ToSecureString ());
                    if (restore)
                    {
                        Kernel.UIService.RefreshView ();
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Opens the backup history in restore mode as a sheet. Only an OK result replaces history,
        /// the file/ID choice and the model, and then refreshes the controls; a cancel leaves
        /// everything as it was.
        /// </summary>
        void butSelectClick (object sender, EventArgs e)
        {
            var controller = new BackupHistoryViewController (this.Engine);
            controller.LoadBackupHistory (this.Engine, BackupHistoryViewController.BackupHistoryMode.Restore);

            if (DialogHelper.RunSheetForController (controller, true) == System.Windows.Forms.DialogResult.OK)
            {
                this.history = controller.SelectedBackupHistory;
                this.isFileBackup = this.history is FileBackupHistory;
                this.BackupHistoryModel = new BackupHistoryModel (Engine, controller.SelectedBackupHistory);
                this.SetControlStates ();
            }
        }

        void SetControlStates ()
        {
            // The empty will/did pair makes observers of the computed canFinish, the OK button
            // among them, read it again.
            var canfinish = "canFinish";
            this.WillChangeValue (canfinish);
            this.DidChangeValue (canfinish);

            // A file backup hides the ID label and field and shows the Path ones; any other backup
            // does the reverse.
            this.lblID.Hidden = this.IDTextField.Hidden = isFileBackup;
            this.lblPath.Hidden = this.PathTextField.Hidden = !isFileBackup;
        }
    }
}
