/*
 * Builds the GTK editor for an online drive connection data source: the form loads from the data
 * source, validates it, and writes it back when saved. The constructor loads the builder layout,
 * adds a backup tab from BackupDataSourceView, wraps three password entries, then fills the
 * controls from the data source. LoadDataSource, the check and combo handlers all go through
 * SetControlStates, which shows, hides or greys out controls based on the connection mode and
 * checkboxes. ValidateDataSource is expected before Save, because it may append ".dod" to the file
 * name that Save then stores.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using HttpUtility = System.Web.HttpUtility;
using Client.Windows.Select;

namespace Client.Views.DataSources
{
    public class DODConnectionView : BgalvoTecSourceView
    {
        /// <summary>
        /// Index of the model column in cbConnectionMode that holds the RDMOConnectionMode value
        /// read by ConnectionMode.
        /// </summary>
        private const int CONNECTION_MODE_COLUMN_VALUE = 1;

        #region GTK Fields

#pragma warning disable 0649

        [Builder.Object] private readonly Box boxPowerShell;
        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Image imgAdvanced;
        [Builder.Object] private readonly Image imgPS;
        [Builder.Object] private readonly ComboBox cbConnectionMode;
        [Builder.Object] private readonly CheckButton chkAllowCustomImages;
        [Builder.Object] private readonly CheckButton chkAllowOfflineMode;
        [Builder.Object] private readonly CheckButton chkAutoRefresh;
        [Builder.Object] private readonly CheckButton chkDisableRevealPassword;
        [Builder.Object] private readonly CheckButton chkPromptForCredentials;
        [Builder.Object] private readonly CheckButton chkPromptMasterKey;
        [Builder.Object] private readonly Label createFreeAccount;
        [Builder.Object] private readonly Label lblApplicationPassword;
        [Builder.Object] private readonly Label lblMasterKey;
        [Builder.Object] private readonly Label lblServer;
        [Builder.Object] private readonly Label lblSec;
        [Builder.Object] private readonly SpinButton sbAutoRefreshInterval;
        [Builder.Object] private readonly Entry txtFilename;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPowerShellID;
        [Builder.Object] private readonly Button butNavigate;
        [Builder.Object] private readonly Notebook notebook;

#pragma warning restore 0649

        /// <summary>
        /// Built from raw builder objects in the constructor rather than by Autoconnect, since they
        /// need the PasswordEntry wrapper.
        /// </summary>
        private readonly PasswordEntry txtPowerShellPassword;
        private readonly PasswordEntry txtApplicationPassword;
        private readonly PasswordEntry txtMasterKey;

        #endregion

        private readonly BackupDataSourceView backupView;
        /// <summary>
        /// Kept between browse clicks so a logged-in session is reused; OnBrowseFile replaces it
        /// only when the server, user, key or prompt setting has changed.
        /// </summary>
        private DaldevelOnlineDriveManager daldevelOnlineDriveManager;

        public DODConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
            : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        #region Constructors

        /// <summary>
        /// The root widget "DODConnectionView" goes to the base view, and Autoconnect must run
        /// before any GTK field is touched.
        /// </summary>
        private DODConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            : base(builder.GetRawOwnedObject("DODConnectionView"))
        {
            builder.Autoconnect(this);

            ConnectionDataSource = dataSource;

            // With a null data source this returns before anything is built, so backupView and the
            // three password entries stay null in that case.
            if (ConnectionDataSource == null)
            {
                return;
            }

            backupView = new BackupDataSourceView();
            // The backup tab goes in at index 1; ValidateDataSource relies on that index when it
            // switches to the backup page.
            notebook.InsertPage(backupView, new Label { Text = "[Backup]", Name = "gbBackup" }, 1);
            this.Translate();

            if (isReadOnly)
            {
                this.SetReadOnly();
            }

            var text = createFreeAccount.Text;

            // Turns the label into a link; activating it is handled by OnCreateFreeAccount rather
            // than by opening the href.
            createFreeAccount.Markup = "<a href=\"dummy\">" + text + "</a>";


            #region Built-in Password Entries

            txtPowerShellPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPowerShellPassword)));
            txtApplicationPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtApplicationPassword)));
            txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtMasterKey)));

            #endregion

            // Runs last because it writes into the password entries and backupView created above.
            LoadDataSource(ConnectionDataSource);
        }

        #endregion

        public override DataSourceType DataSourceType => DataSourceType.DevolutionOnlineDrives;

        /// <summary>
        /// Returns the enum default when no row is active; in this file the combo is only populated
        /// in LoadDataSource's non-null branch.
        /// </summary>
        private RDMOConnectionMode ConnectionMode
        {
            get
            {
                if (cbConnectionMode.GetActiveIter(out var iter))
                {
                    return (RDMOConnectionMode)cbConnectionMode.Model.GetValue(iter, CONNECTION_MODE_COLUMN_VALUE);
                }

                return default;
            }
        }

        public override void Save()
        {
            base.Save();

            // Only DaldevelOnlineDriveConnectionDataSource instances are written back; any other
            // type keeps only what base.Save stored.
            if (!(ConnectionDataSource is DaldevelOnlineDriveConnectionDataSource connectionDataSource))
            {
                return;
            }

            // Must run before FileName and OfflineMode are overwritten below, since it compares
            // the stored values with the form; the OR keeps an earlier dirty flag set.
            connectionDataSource.IsOfflineCacheDirty |= IsOfflineCacheDirty(connectionDataSource);

            connectionDataSource.Name = txtName.Text;
            connectionDataSource.UserName = txtUsername.Text;

            var connectionMode = ConnectionMode;

            connectionDataSource.FileName = txtFilename.Text;
            connectionDataSource.ConnectionMode = connectionMode;
            // The application password is only kept in Application mode, and the prompt flag only
            // in Interactive mode, so switching modes clears the other mode's setting.
            connectionDataSource.ApplicationPassword = connectionMode == RDMOConnectionMode.Application ? txtApplicationPassword.Password : string.Empty;
            connectionDataSource.AlwaysAskForPassword = connectionMode == RDMOConnectionMode.Interactive && chkPromptForCredentials.Active;
            connectionDataSource.OfflineMode = chkAllowOfflineMode.Active ? OfflineMode.ValueOnly : OfflineMode.NoOffline;
            connectionDataSource.DisableRevealPassword = chkDisableRevealPassword.Active;


            //The asked data source information and password are the one of the logged user
            connectionDataSource.UseDefaultDaldevelOnlineCredentials = true;

            connectionDataSource.AllowCustomImage = chkAllowCustomImages.Active ? DefaultBoolean.True : DefaultBoolean.False;
            // Zero means auto refresh is off, matching LoadDataSource, which unchecks the box for
            // zero; e.g. an unchecked box with the spinner at 30 saves 0.
            connectionDataSource.AutoRefreshInterval = chkAutoRefresh.Active ? (int)sbAutoRefreshInterval.Value : 0;

            connectionDataSource.Server = txtServer.Text;

            connectionDataSource.PromptForMasterKeyPassword = chkPromptMasterKey.Active;
            // When the master key is prompted for, no stored key is kept.
            connectionDataSource.MasterKeyPassword = chkPromptMasterKey.Active ? string.Empty : txtMasterKey.Password;

            connectionDataSource.ScriptingTenantID = txtPowerShellID.Text;
            connectionDataSource.ScriptingApplicationPassword = txtPowerShellPassword.Password;


            backupView.SaveDataSource(connectionDataSource);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one error message; the name
        /// is checked for whitespace, the file name only for emptiness.
        /// </summary>
        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtFilename.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataSourceFilenameIsRequired);
                return false;
            }

            if (!ValidationUtils.IsValidFileName(txtFilename.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFileNameIsInvalid);
                return false;
            }

            // Modifies the form field, so Save stores the suffixed name: "work" becomes
            // "work.dod". The check is case-sensitive, so "work.DOD" becomes "work.DOD.dod".
            if (!txtFilename.Text.EndsWith(".dod"))
            {
                txtFilename.Text += ".dod";
            }

            if (!backupView.ValidateDataSource())
            {
                // Shows the backup tab inserted at index 1 so the user sees the failing settings.
                notebook.Page = 1;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The offline cache counts as dirty when the file name or the offline setting differs;
        /// e.g. stored ValueOnly with the checkbox now cleared returns true.
        /// </summary>
        private bool IsOfflineCacheDirty(DaldevelOnlineDriveConnectionDataSource dataSource)
        {
            if (dataSource.FileName != txtFilename.Text)
            {
                return true;
            }

            if ((dataSource.OfflineMode == OfflineMode.ValueOnly) != chkAllowOfflineMode.Active)
            {
                return true;
            }

            return false;
        }

        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.DOD).ToPixbuf();
            imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.DOD).ToPixbuf();
            imgPS.Pixbuf = ImageResources.GetSectionImage(SvgNames.PowerShell).ToPixbuf();

            var connection = connectionDataSource as DaldevelOnlineDriveConnectionDataSource;
            // Called even when the cast yields null, so the backup tab is always loaded.
            backupView.LoadDataSource(connection, false);

            if (connection != null)
            {
                txtName.Text = connection.Name;
                txtUsername.Text = connection.UserName;
                txtFilename.Text = connection.FileName;
                txtApplicationPassword.Password = connection.ApplicationPassword;

                chkPromptForCredentials.Active = connection.AlwaysAskForPassword;

                chkAllowOfflineMode.Active = connection.OfflineMode == OfflineMode.ValueOnly;
                chkDisableRevealPassword.Active = connection.DisableRevealPassword;

                // Zero means off; the spinner still receives the stored value, including zero.
                chkAutoRefresh.Active = connection.AutoRefreshInterval != 0;
                sbAutoRefreshInterval.Value = connection.AutoRefreshInterval;

                txtMasterKey.Password = connection.MasterKeyPassword;
                chkPromptMasterKey.Active = connection.PromptForMasterKeyPassword;

                txtPowerShellID.Text = connection.ScriptingTenantID;
                txtPowerShellPassword.Password = connection.ScriptingApplicationPassword;

                // Fills the combo and selects the stored mode, which SetControlStates then reads
                // through ConnectionMode.
                cbConnectionMode.PopulateLocalized<RDMOConnectionMode>(
                    mode => mode == connection.ConnectionMode);

                switch (connection.AllowCustomImage)
                {
                    // Inherited and False both clear the checkbox, and Save writes only True or
                    // False, so an Inherited value becomes False once saved.
                    case DefaultBoolean.Inherited:
                        chkAllowCustomImages.Active = false;
                        break;
                    case DefaultBoolean.True:
                        chkAllowCustomImages.Active = true;
                        break;
                    case DefaultBoolean.False:
                        chkAllowCustomImages.Active = false;
                        break;
                }

                txtServer.Text = connection.Server;
            }
            else
            {
                txtName.Text = string.Empty;
                txtFilename.Text = string.Empty;

                // A non-matching or null data source gets defaults: prompt for the master key, no
                // custom images, empty name and file.
                chkPromptMasterKey.Active = true;
                chkAllowCustomImages.Active = false;
                txtMasterKey.Password = string.Empty;

                txtServer.Text = "https://cloud.example";
            }

            // Runs after every value is set, so visibility and sensitivity match the loaded state.
            SetControlStates();
        }

        /// <summary>
        /// Recomputes control visibility and sensitivity from the current mode and checkboxes; the
        /// handlers below call it whenever one of those inputs changes.
        /// </summary>
        private void SetControlStates()
        {
            var connectionMode = ConnectionMode;

            chkPromptForCredentials.Visible = connectionMode == RDMOConnectionMode.Interactive;

            txtApplicationPassword.Visible = connectionMode == RDMOConnectionMode.Application;
            lblApplicationPassword.Visible = connectionMode == RDMOConnectionMode.Application;

            sbAutoRefreshInterval.Sensitive = chkAutoRefresh.Active;
            lblSec.Sensitive = chkAutoRefresh.Active;

            txtMasterKey.Sensitive = !chkPromptMasterKey.Active;
            lblMasterKey.Sensitive = !chkPromptMasterKey.Active;

            // The server field and its navigate button are only shown on development computers,
            // though Save still stores the server text in every case.
            lblServer.Visible = SystemService.IsDevelopmentComputer;
            txtServer.Visible = SystemService.IsDevelopmentComputer;
            butNavigate.Visible = SystemService.IsDevelopmentComputer;

            backupView.SetControlStates();
        }

        private void OnAlwaysAskMasterKey(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnAutoRefresh(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowseFile(object sender, EventArgs args)
        {
            // The drive listing needs a user name, so browsing stops here with an error when it is
            // empty.
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            try
            {
                // Uses the same rule as Save: the application password only counts in Application
                // mode.
                var configKey = ConnectionMode == RDMOConnectionMode.Application ? txtApplicationPassword.Password : string.Empty;

                if (daldevelOnlineDriveManager == null ||
                    daldevelOnlineDriveManager.Server != txtServer.Text ||
                    daldevelOnlineDriveManager.ApplicationPassword != configKey ||
                    daldevelOnlineDriveManager.UserName != txtUsername.Text ||
                    daldevelOnlineDriveManager.AlwaysAskForPassword != chkPromptForCredentials.Active)
                {
                    daldevelOnlineDriveManager = new DaldevelOnlineDriveManager(txtUsername.Text, txtServer.Text, chkPromptForCredentials.Active, configKey);
                }

                var driveFileInfos = daldevelOnlineDriveManager.GetDriveDataSources();

                // If login did not succeed the method returns without a message, and the file name
                // is left unchanged.
                if (!daldevelOnlineDriveManager.IsLogged)
                {
                    return;
                }

                var files = new List<string>();

                if (driveFileInfos != null)
                {
                    // Drive names are URL-decoded before they are listed, so the selector and
                    // txtFilename get readable names.
                    files.AddRange(driveFileInfos.Select(dataSourceInfo => HttpUtility.UrlDecode(dataSourceInfo.Name)));
                }

                using (var selector = new OnlineDriveSelectorWindow(files.ToArray()))
                {
                    // Only an accepted dialog writes the chosen name; cancelling leaves the
                    // current file name.
                    if (selector.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    txtFilename.Text = selector.DataSourceInfoName;
                }
            }
            catch (Exception e)
            {
                // Any failure in login, listing or the dialog is logged without a message to the
                // user.
                LogManager.LogSilentError(e);
            }
        }

        private void OnClearOfflineCache(object sender, EventArgs args)
        {
            // Acts on the stored data source, not on values still unsaved in the form.
            ActionManager.DeleteOnlineDriveFile(ConnectionDataSource);
        }

        private void OnConnectionModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// ConnectBefore runs this ahead of the default link handler, and setting RetVal to true
        /// marks the link as handled so the label's href is not opened.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnCreateFreeAccount(object sender, ActivateLinkArgs args)
        {
            ActionManager.CreateRDMOAccount();
            args.RetVal = true;
        }

        private void OnNavigate(object sender, EventArgs args)
        {
            // Opens whatever is in the server field, which users only see on development
            // computers.
            WebBrowserService.OpenBrowser(txtServer.Text);
        }
    }
}
