/*
 * Edits an online-drive data source. The file browser logs in through a cached drive manager,
 * lists the drives and lets the user pick one as the file name, while the password field is bound
 * to the data source model. AwakeFromNib takes a snapshot of the file name and offline mode.
 * OnBeforeOKClick first validates and normalizes the file name, then compares against that
 * snapshot to flag the offline cache as dirty, so it must run after AwakeFromNib on the same model
 * instance.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.Business.CloudStorage;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Controllers.Events;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UI;
using Daldevel.Utils;
using Foundation;
using AppkitConstants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DaldevelOnlineDriveConnectionTabViewController")]
    public class DaldevelOnlineDriveConnectionTabViewController : BgalvoTecSourceViewController
    {
        #region Fields

        private const string CloudUrl = "https://cloud.example";

        /// <summary>
        /// Created by the file browser on first use and reused across clicks until the data
        /// source's server address changes, so the same server is not logged into again.
        /// </summary>
        private DaldevelOnlineDriveManager _onlineDriveManager;

        /// <summary>
        /// File name at load time; ItemChanged compares against it to decide whether the offline
        /// cache must be marked dirty.
        /// </summary>
        private string _currentFileName;

        /// <summary>
        /// Offline mode at load time, compared by ItemChanged in the same way as the file name.
        /// </summary>
        private bool _currentOfflineModeValue;

        #endregion

        #region Constructors

        public DaldevelOnlineDriveConnectionTabViewController(DaldevelOnlineDriveConnectionDataSource dataSource)
            : base("DaldevelOnlineDriveConnectionTabView", NSBundle.MainBundle, dataSource)
        {
        }

        public DaldevelOnlineDriveConnectionTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DaldevelOnlineDriveConnectionTabViewController(NSCoder coder) : base(coder)
        {
        }

        #endregion

        [Outlet]
        private RDMPasswordView applicationPasswordView
        {
            get;
            set;
        }

        [Outlet]
        private RDMWebLink wlCreateFreeAccount
        {
            get;
            set;
        }

        public new DaldevelOnlineDriveConnectionDataSourceModel ConnectionDataSource
        {
            // The as cast yields null when the base model is of another type, so the members below
            // assume this controller was built with the matching model.
            get { return base.ConnectionDataSource as DaldevelOnlineDriveConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }

        public new DaldevelOnlineDriveConnectionTabView View => (DaldevelOnlineDriveConnectionTabView) base.View;

        #region Events

        [Action("butFileBrowser_Click:")]
        private void butFileBrowser_Click(NSObject sender)
        {
            // The drive manager needs a user name, so without one an error is shown and nothing is
            // fetched.
            if(string.IsNullOrEmpty(ConnectionDataSource.UserName))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            try
            {
                // A new manager is built when none exists or the server address differs from the
                // one it was created with; otherwise the existing one and its login state are
                // reused.
                if (_onlineDriveManager == null || _onlineDriveManager.Server != DataSource.ServerAddress)
                {
                    _onlineDriveManager = new DaldevelOnlineDriveManager(ConnectionDataSource.UserName, DataSource.ServerAddress, ConnectionDataSource.AlwaysAskForPassword);
                }

                RDMODriveDataSourceInfo[] drives = _onlineDriveManager.GetDriveDataSources();

                // A failed or cancelled login ends the click with no message.
                if (!_onlineDriveManager.IsLogged)
                {
                    return;
                }
                // The login's user name replaces the typed one, so the model keeps whatever name
                // the login finished with.
                ConnectionDataSource.UserName = _onlineDriveManager.UserName;

                if (ArrayUtils.IsNullOrEmpty(drives)) return;

                List<string> fileNames = new List<string>();
                // Drive names arrive URL-encoded and are decoded for display; for example
                // "My%20Drive" becomes "My Drive".
                foreach (RDMODriveDataSourceInfo rdmoDriveDataSourceInfo in drives)
                    fileNames.Add(HttpUtility.UrlDecode(rdmoDriveDataSourceInfo.Name));

                using (SelectDataSourceFileViewController dataSourceFileViewController = new SelectDataSourceFileViewController(fileNames))
                {
                    if (DialogHelper.RunSheetForController(dataSourceFileViewController) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Only an OK result writes the selection into FileName; cancelling keeps
                        // the previous value.
                        ConnectionDataSource.FileName = dataSourceFileViewController.SelectedFiles;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure during login, listing or selection is logged without telling the
                // user.
                LogManager.LogSilentError(ex);
            }
        }

        [Action("butNavigate_Click:")]
        private void butNavigate_Click(NSObject sender)
        {
            ConnectionResult e = Kernel.WebBrowserService.OpenBrowser(DaldevelOnlineDriveManager.OnlineServerUrl);
        }

        #endregion

        #region Methods

        private void ButCreateFreeAccountOnClick(object sender, EventArgs eventArgs)
        {
            Kernel.ActionService.CreateRDMOAccount();            
        }

        private void ReleaseDesignerOutlets()
        {
            if(wlCreateFreeAccount != null)
            {
                wlCreateFreeAccount.Dispose();
                wlCreateFreeAccount = null;
            }

            if (applicationPasswordView != null)
            {
                applicationPasswordView.Dispose();
                applicationPasswordView = null;
            }
        }

        #endregion

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            wlCreateFreeAccount.Click += ButCreateFreeAccountOnClick;

            // Reset on every load, so this tab always uses its own credentials rather than the
            // default ones.
            ConnectionDataSource.UseDefaultDaldevelOnlineCredentials = false;
            _currentFileName = ConnectionDataSource.FileName;
            _currentOfflineModeValue = ConnectionDataSource.OfflineModeValue;

            //Bind views
            applicationPasswordView.TextField.Bind(AppkitConstants.Value, DataSourceController, "ConnectionDataSource.MasterKeyPassword", new NSObject.BindingOptions { ContinuouslyUpdatesValue = true });
            applicationPasswordView.ShowToggleButton = true;
            applicationPasswordView.ShowOptionButton = false;
            // The password field is enabled only while PromptForMasterKeyPassword is false,
            // through the negating transformer. The binding above pushes its text to
            // MasterKeyPassword on every keystroke.
            applicationPasswordView.Bind(AppkitConstants.Enabled, this, AppkitConstants.PromptForMasterKeyPasswordName, new NSObject.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
        }
        
        public override bool OnBeforeOKClick()
        {
            // The base validation runs first, and its failure stops the checks below.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.FileName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceFilenameIsRequired);
                return false;
            }

            if (!ValidationUtils.IsValidFileName(ConnectionDataSource.FileName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheFileNameIsInvalid);
                return false;
            }

            // The extension is appended when missing, using an ordinal-style culture-invariant
            // check; for example "Team" becomes "Team" followed by MRDOExtension.
            if (!ConnectionDataSource.FileName.EndsWith(DaldevelOnlineConnectionDataSource.MRDOExtension, StringComparison.InvariantCulture))
            {
                ConnectionDataSource.FileName += DaldevelOnlineConnectionDataSource.MRDOExtension;
            }

            if (ConnectionDataSource.PromptForMasterKeyPassword)
            {
                // When the password is to be asked for at connection time, any password typed here
                // is discarded instead of being saved.
                ConnectionDataSource.MasterKeyPassword = string.Empty;
            }

            // This runs after the extension is appended, so a stored name that lacked the
            // extension counts as changed.
            ConnectionDataSource.IsOfflineCacheDirty = ItemChanged();
            return true;
        }

        private bool ItemChanged()
        {
            if (_currentFileName != ConnectionDataSource.FileName)
            {
                return true;
            }

            if (_currentOfflineModeValue != ConnectionDataSource.OfflineModeValue)
            {
                return true;
            }
            
            return false;
        }

        #endregion
    }
}
