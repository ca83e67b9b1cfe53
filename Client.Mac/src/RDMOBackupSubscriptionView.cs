/*
 * Lets the user log in to or out of the online backup account and choose the backup data source
 * name, and saves that name into the current data source settings when OK is pressed. The
 * controller exports key-value properties (backupName, isLogged, loggedUserName and two status
 * images) for the nib's bindings, and every setter brackets its change with WillChangeValue and
 * DidChangeValue so the bindings refresh. LoadSettings reads the stored name and UpdateStatus
 * recomputes the status images from the login state and whether a name is set. Login, logout and
 * picking a name all end in UpdateStatus; nothing is stored until OK.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOBackupSubscriptionView")]
    public class RDMOBackupSubscriptionView : BaseView
    {
        public RDMOBackupSubscriptionView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOBackupSubscriptionView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("RDMOBackupSubscriptionViewController")]
    public class RDMOBackupSubscriptionViewController : BaseViewController
    {
        /// <summary>
        /// Both images are converted once per controller and reused; UpdateStatus switches between
        /// them.
        /// </summary>
        private readonly NSImage failImage = ImageResources.StatusFailSmall.ToNSImage();
        private readonly NSImage successImage = ImageResources.StatusSuccessSmall.ToNSImage();

        /// <summary>
        /// Starts empty, which shows the fail image until a name is loaded.
        /// </summary>
        private string backupName = string.Empty;

        private NSImage backupNamePresentImage;

        private NSImage connectedImage;

        /// <summary>
        /// UpdateStatus assigns this only while logged in, so after logout it keeps the last value.
        /// </summary>
        private string loggedUserName = string.Empty;

        public RDMOBackupSubscriptionViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOBackupSubscriptionViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMOBackupSubscriptionViewController() : base(nameof(RDMOBackupSubscriptionViewController),
            NSBundle.MainBundle)
        {
        }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        [Action("butCreateAFreeAccountClick:")]
        private void CreateAFreeAccountClick(NSObject sender)
        {
            ActionManager.CreateRDMOAccount();
        }

        /// <summary>
        /// Settings are reloaded only when the login call returns true. Any exception is logged at
        /// debug level and swallowed, so a failed login leaves the display unchanged.
        /// </summary>
        [Action("butLogInClick:")]
        private void LogInClick(NSObject sender)
        {
            try
            {
                if (!ActionManager.RDMOLogin())
                {
                    return;
                }

                this.LoadSettings();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        [Action("butLogOffClick:")]
        private void LogOffClick(NSObject sender)
        {
            // Reloading after logout refreshes isLogged and the connected image; unlike login,
            // this path has no exception handling.
            ActionManager.RDMOLogout();
            this.LoadSettings();
        }

        [Action("butSelectBackupNameClick:")]
        private void SelectBackupNameClick(NSObject sender)
        {
            RDMOSelectBackupDataSourceViewController controller =
                new RDMOSelectBackupDataSourceViewController();

            controller.LoadDataSources();

            // Only an OK result takes the selection; it becomes BackupName, whose setter refreshes
            // the status, but it is saved only when this dialog's OK runs.
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                this.BackupName = controller.SelectedDataSource;
            }
        }

        public new RDMOBackupSubscriptionView View => (RDMOBackupSubscriptionView)base.View;

        [Export("backupName")]
        private string BackupName
        {
            get => this.backupName;
            // UpdateStatus runs after the field is set and reads BackupName, so the presence image
            // already reflects the new value when DidChangeValue notifies bindings.
            set
            {
                this.WillChangeValue("backupName");
                this.backupName = value;
                this.UpdateStatus();
                this.DidChangeValue("backupName");
            }
        }

        [Export("backupNamePresentImage")]
        private NSImage BackupNamePresentImage
        {
            get => this.backupNamePresentImage;

            set
            {
                this.WillChangeValue("backupNamePresentImage");
                this.backupNamePresentImage = value;
                this.DidChangeValue("backupNamePresentImage");
            }
        }

        [Export("connectedImage")]
        private NSImage ConnectedImage
        {
            get => this.connectedImage;

            set
            {
                this.WillChangeValue("connectedImage");
                this.connectedImage = value;
                this.DidChangeValue("connectedImage");
            }
        }

        /// <summary>
        /// Not stored here; bindings re-read it only when UpdateStatus announces a change.
        /// </summary>
        [Export("isLogged")]
        private bool IsLogged => RDMOManager.IsLogged;

        [Export("loggedUserName")]
        private string LoggedUserName
        {
            get => this.loggedUserName;

            set
            {
                this.WillChangeValue("loggedUserName");
                this.loggedUserName = value;
                this.DidChangeValue("loggedUserName");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmRDMOBackupSubscription_WizardTitle;
            this.headerView.Image = ImageResources.RibbonRDMOBackupLarge;

            this.LoadSettings();
        }

        /// <summary>
        /// The base class can veto. The name is written even when empty. For a non-empty name with
        /// no backup type set, the online backup descriptor's type is adopted; any other existing
        /// type is kept. Options are then saved.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            ConnectionManager.DataSource.OnlineBackupDataSourceName =
                this.BackupName;

            if (!string.IsNullOrEmpty(ConnectionManager.DataSource.OnlineBackupDataSourceName))
            {
                if (ConnectionManager.DataSource.BackupConnectionType == BackupConnectionType.None)
                {
                    ConnectionManager.DataSource.BackupConnectionType =
                        BackupManager.OnlineBackupDescriptor.BackupConnectionType;
                }
            }

            OptionManager.SaveOptions(false);
            return true;
        }

        private void LoadSettings()
        {
            // The BackupName setter already runs UpdateStatus, so the explicit call that follows
            // repeats it.
            this.BackupName =
                ConnectionManager.DataSource.OnlineBackupDataSourceName;

            this.UpdateStatus();
        }

        private void UpdateStatus()
        {
            // An empty Will/Did pair makes observers re-read IsLogged, which comes straight from
            // RDMOManager.
            this.WillChangeValue("isLogged");
            this.DidChangeValue("isLogged");

            if (RDMOManager.IsLogged)
            {
                this.ConnectedImage = this.successImage;
            }
            else
            {
                this.ConnectedImage = this.failImage;
            }

            // For example, a name of "Backup" selects the success image; null or "" selects the
            // fail image.
            if (!string.IsNullOrEmpty(this.BackupName))
            {
                this.BackupNamePresentImage = this.successImage;
            }
            else
            {
                this.BackupNamePresentImage = this.failImage;
            }

            if (RDMOManager.IsLogged)
            {
                this.LoggedUserName = RDMOManager.LoggedUserName;
            }
        }
    }
}
