/*
 * Edits the backup settings of a connection data source in a Gtk view whose widgets come from a UI
 * builder definition. LoadDataSource copies the stored settings into the widgets and picks the
 * backup mode, and SaveDataSource writes them back. SetControlStates shows the file or online
 * panel and the login controls that match the selected mode. ValidateDataSource saves into a
 * scratch data source, asks the user when no backup is set up and not yet confirmed, and otherwise
 * leaves the check to the backup descriptor. Event handlers fill fields from dialogs, migrate a
 * deprecated backup, and log in or out of the cloud account, then refresh the control states.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Gtk;

namespace Client.Views.DataSources
{
    public class BackupDataSourceView : BgalvoTecSourceView
    {
        /// <summary>
        /// Fields marked with Builder.Object are bound to builder objects, using the given name, or
        /// the field name when none is given.
        /// </summary>
        [Builder.Object] private readonly ListStore backupStore;
        [Builder.Object("cbBackupMode")] private readonly ComboBox cbBackupMode;

        // Files
        [Builder.Object("stackBackup")] private readonly Stack stackBackup;
        [Builder.Object("txtFolder")] private readonly Entry txtFolder;
        [Builder.Object("txtFilename")] private readonly Entry txtFilename;
        [Builder.Object("txtBackupName")] private readonly Entry txtBackupName;
        [Builder.Object("butFolder")] private readonly Button butFolder;
        [Builder.Object("butFilename")] private readonly Button butFilename;
        [Builder.Object("butMasterKeyView")] private readonly Button butMasterKeyView;
        [Builder.Object("butVariables")] private readonly Button butVariables;
        [Builder.Object("butBackupName")] private readonly Button butBackupName;
        [Builder.Object("butMigrate")] private readonly Button butMigrate;
        [Builder.Object("lnkOnlineBackup")] private readonly LinkButton lnkOnlineBackup;
        [Builder.Object("lblExportFileVersion")] private readonly Label lblExportFileVersion;
        [Builder.Object("cbExportFileVersion")] private readonly ComboBox cbExportFileVersion;
        [Builder.Object] private readonly ListStore storeExportFileVersion;
        [Builder.Object("sbInterval")] private readonly SpinButton sbInterval;
        [Builder.Object("cbTimeMode")] private readonly ComboBox cbTimeMode;
        [Builder.Object] private readonly CheckButton chkOnEntryEdited;
        [Builder.Object] private readonly CheckButton chkOnDataSourceChanged;
        [Builder.Object] private readonly CheckButton chkBackupInterval;
        [Builder.Object] private readonly CheckButton chkOnApplicationClose;
        [Builder.Object("boxTriggers")] private readonly Box boxTriggers;

        // Online Backup
        [Builder.Object("boxDaldevelAccount")] private readonly Box boxDaldevelAccount;
        [Builder.Object("butLogout")] private readonly Button butLogout;
        [Builder.Object("butLogin")] private readonly Button butLogin;
        [Builder.Object("lnkCreateAccount")] private readonly LinkButton lnkCreateAccount;
        [Builder.Object("lblAccount")] private readonly Label lblAccount;
        [Builder.Object("imgCloudCheck")]private readonly Image imgCloudCheck;
        /// <summary>
        /// These three are not builder-bound; the constructor wraps raw builder objects into them.
        /// </summary>
        private readonly PasswordEntry txtMasterKey;
        private readonly PasswordEntry txtMasterKeyOnline;
        private readonly InfoTextView lblBackupMigrationWarning;
        
        /// <summary>
        /// Whether the user has answered the "no backup configured" prompt; saved with the data
        /// source so the prompt is not repeated.
        /// </summary>
        private bool backupConfirmed;
        /// <summary>
        /// True while the view configures a migration away from a deprecated backup type; it
        /// changes the offered modes and hides the migrate button.
        /// </summary>
        private bool migration;

        public BackupDataSourceView() : base(default)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butMasterKeyView"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butMasterKeyViewOnline"));
            lblBackupMigrationWarning = new InfoTextView(Builder.GetObject("lblBackupMigrationWarning") as Label);
            txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"), Builder.GetObject("butMasterKeyView") as Button);
            txtMasterKeyOnline = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKeyOnline"), Builder.GetObject("butMasterKeyViewOnline") as Button);
            lnkOnlineBackup.Uri = "https://helpcloud.example/onlinebackup_introduction.htm";

            // Keeps the interval spinner enabled only while interval backups are on;
            // SetControlStates applies the same rule when the view is refreshed.
            chkBackupInterval.Toggled += (sender, args) => sbInterval.Sensitive = chkBackupInterval.Active;
        }

        /// <summary>
        /// The mode currently chosen in the combo box, not the stored one; the properties below
        /// depend on it.
        /// </summary>
        private BackupConnectionType BackupConnectionType => cbBackupMode.GetSelectedValue<BackupConnectionType>();

        private BackupDescriptor CurrentBackupDescriptor => BackupManager.GetBackupDescriptor(Engine);

        private string Folder
        {
            get => txtFolder.Text;
            set => txtFolder.Text = value;
        }

        private string Filename
        {
            get => txtFilename.Text;
            set => txtFilename.Text = value;
        }

        /// <summary>
        /// File and online modes use separate password entries, so the key is read from and written
        /// to the entry of the current mode. With undefined the getter returns an empty string and
        /// the setter ignores the value, so the mode must be selected before a key is assigned.
        /// </summary>
        private string MasterKey
        {
            get => BackupConnectionType switch
            {
                BackupConnectionType.undefined  => string.Empty,
                BackupConnectionType.File => txtMasterKey.Password,
                _ => txtMasterKeyOnline.Password,
            };

            set
            {
                switch (BackupConnectionType)
                {
                    case BackupConnectionType.Online:
                        txtMasterKeyOnline.Password = value;
                        break;
                    case BackupConnectionType.File:
                        txtMasterKey.Password = value;
                        break;
                }
            }
        }

        private string BackupName
        {
            get => txtBackupName.Text;
            set => txtBackupName.Text = value;
        }

        /// <summary>
        /// With a null data source the widgets are reset to defaults: confirmed, empty texts, only
        /// the entry-edited trigger on, and a one-minute interval.
        /// </summary>
        public void LoadDataSource(BaseConnectionDataSource dataSource, bool isMigration = false)
        {
            migration = isMigration;
            if (dataSource != null)
            {
                ConnectionDataSource = dataSource;
                LoadEngine(dataSource.Engine);
                BackupConnectionType backupConnectionType = dataSource.BackupConnectionType;

                // Selects the stored export file version in its combo box.
                cbExportFileVersion.PopulateLocalized<RDMExportVersion>(value => value == dataSource.BackupFileVersion);

                LoadBackupTypes();

                // During migration a deprecated stored type cannot be kept, so File is preselected
                // instead.
                if (migration && BackupManager.Find(backupConnectionType).IsDeprecated)
                {
                    backupConnectionType = BackupConnectionType.File;
                }

                // A source with no type but a stored online backup name is shown as Online.
                if (!migration && backupConnectionType == BackupConnectionType.undefined && !string.IsNullOrEmpty(dataSource.OnlineBackupDataSourceName))
                {
                    backupConnectionType = BackupConnectionType.Online;
                }

                // The mode is selected before MasterKey is set, so the key goes into the password
                // entry of that mode.
                cbBackupMode.SelectValue(backupConnectionType);
                backupConfirmed = dataSource.BackupConfirmed;
                BackupName = dataSource.OnlineBackupDataSourceName;

                Folder = dataSource.BackupDirectory;
                MasterKey = dataSource.BackupMasterkey;
                Filename = dataSource.BackupFileName;

                // This test and the next use the stored type, not the adjusted local one. A source
                // with no backup and no file name gets its own name as the default file name.
                if (dataSource.BackupConnectionType == BackupConnectionType.undefined &&
                    string.IsNullOrEmpty(dataSource.BackupFileName))
                {
                    txtFilename.Text = ConnectionDataSource.Name;
                }

                // Online backups store no triggers, so loading stops here and the trigger widgets
                // keep whatever values they had.
                if (dataSource.BackupConnectionType == BackupConnectionType.Online)
                {
                    SetControlStates();
                    return;
                }

                chkBackupInterval.Active = dataSource.BackupInterval != 0;
                chkOnDataSourceChanged.Active = dataSource.BackupBeforeDataSourceChanged;
                chkOnEntryEdited.Active = dataSource.BackupAfterEntryEdited;
                chkBackupInterval.Active = dataSource.BackupInterval != 0;
                chkOnApplicationClose.Active = dataSource.BackupOnApplicationClose;
                // Stored intervals are in milliseconds and the spinner shows minutes: 300000 /
                // 1000 / 60 = 5.
                double trueInterval = dataSource.BackupInterval / 1000.0 / 60;
                sbInterval.Value = trueInterval;
            }
            else
            {
                backupConfirmed = true;
                BackupName = string.Empty;
                Filename = string.Empty;
                Folder = string.Empty;
                MasterKey = string.Empty;
                chkOnDataSourceChanged.Active = chkBackupInterval.Active = false;
                chkOnEntryEdited.Active = true;
                sbInterval.Value = 1;
            }

            SetControlStates();
        }

        /// <summary>
        /// Refills the mode combo box. In migration mode the array given to PopulateLocalized holds
        /// undefined and every deprecated type, and File is preselected; otherwise the array is
        /// empty and undefined is preselected. Deprecated types get a label made of the translated
        /// name and a deprecated suffix.
        /// </summary>
        private void LoadBackupTypes()
        {
            List<BackupConnectionType> visible = new List<BackupConnectionType>();

            BackupConnectionType[] deprecatedTypes = Enum.GetValues<BackupConnectionType>().Where(type => BackupManager.Find(type).IsDeprecated).ToArray();

            BackupConnectionType toLoad = BackupConnectionType.undefined;
            var text = new Dictionary<BackupConnectionType, string>();

            if (migration)
            {
                visible.AddRange([BackupConnectionType.undefined, ..deprecatedTypes]);
                toLoad = BackupConnectionType.File;
            }

            // add deprecated suffix for deprecated backup options
            foreach (BackupConnectionType type in deprecatedTypes) 
            {
                text.Add(type, $"{LocalizationManager.TranslateEnum(type)} ({UIResources.lblDeprecated})");
            }

            // Emptied first because this runs on every LoadDataSource call.
            backupStore.Clear();

            cbBackupMode.PopulateLocalized<BackupConnectionType>(type=> type == toLoad, visible.ToArray(), text);
        }

        /// <summary>
        /// Does nothing on null. All backup strings are cleared first, so values from a mode that
        /// is not selected are never kept; the confirmed flag and export version are written in
        /// every mode.
        /// </summary>
        public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
        {
            if (connectionDataSource == null)
            {
                return;
            }
            
            connectionDataSource.BackupConnectionType = BackupConnectionType;
            connectionDataSource.OnlineBackupDataSourceName = string.Empty;
            connectionDataSource.BackupFileName = string.Empty;
            connectionDataSource.BackupDirectory = string.Empty;
            connectionDataSource.BackupMasterkey = string.Empty;
            connectionDataSource.BackupConfirmed = backupConfirmed;
            connectionDataSource.BackupFileVersion = cbExportFileVersion.GetSelectedValue<RDMExportVersion>();

            switch (BackupConnectionType)
            {
                // Trigger and interval fields are left as they were on the target object.
                case BackupConnectionType.undefined:
                {
                    //no backup, do nothing
                    break;
                }

                case BackupConnectionType.Online:
                    connectionDataSource.OnlineBackupDataSourceName = BackupName;
                    connectionDataSource.BackupMasterkey = MasterKey;
                    // Online mode saves fixed triggers: no interval, no backup on close or before
                    // a data source change, and backup after each entry edit.
                    connectionDataSource.BackupInterval = 0;
                    connectionDataSource.BackupOnApplicationClose = false;
                    connectionDataSource.BackupBeforeDataSourceChanged = false;
                    connectionDataSource.BackupAfterEntryEdited = true;

                    break;

                case BackupConnectionType.File:
                    connectionDataSource.BackupFileName = Filename;
                    connectionDataSource.BackupDirectory = Folder;
                    connectionDataSource.BackupMasterkey = MasterKey;
                    connectionDataSource.BackupAfterEntryEdited = chkOnEntryEdited.Active;
                    connectionDataSource.BackupBeforeDataSourceChanged = chkOnDataSourceChanged.Active;
                    connectionDataSource.BackupOnApplicationClose = chkOnApplicationClose.Active;
                    
                    if (chkBackupInterval.Active)
                    {
                        // The spinner value is clamped to 1..9999 minutes and turned into
                        // milliseconds, so 0 becomes 60000 and 5 becomes 300000. 9999 minutes is
                        // 599940000, which fits in an int.
                        int val = Math.Max(1, Math.Min(9999, sbInterval.ValueAsInt));
                        connectionDataSource.BackupInterval = (uint)(val * 1000 * 60);
                    }
                    else
                    {
                        connectionDataSource.BackupInterval = 0;
                    }

                    break;
            }

            // The background timer is reset only when the saved object has the same ID as the
            // view's data source, so saving into a scratch object leaves it alone.
            if (ConnectionDataSource.ID.Equals(connectionDataSource.ID))
            {
                BackupManager.ResetBackgroundBackupTimer(Engine.DataSource);
            }
        }

        /// <summary>
        /// Brings the widgets in line with the selected mode and the cloud login state; the event
        /// handlers call it after every change.
        /// </summary>
        public void SetControlStates()
        {
            switch (BackupConnectionType)
            {
                case BackupConnectionType.undefined:
                    stackBackup.Visible = false;
                    boxTriggers.Visible = false;
                    break;
                case BackupConnectionType.File:
                    stackBackup.SetVisibleChildFull("FileStack", StackTransitionType.None);
                    stackBackup.Visible = true;
                    boxTriggers.Visible = true;
                    break;
                case BackupConnectionType.Online:
                    stackBackup.SetVisibleChildFull("OnlineStack", StackTransitionType.None);
                    stackBackup.Visible = true;
                    boxTriggers.Visible = false;
                    // Migration is offered only outside migration mode and only when the stored
                    // data source already uses online backup. Other modes do not change this
                    // button.
                    butMigrate.Visible = !migration && (ConnectionDataSource is { BackupConnectionType: BackupConnectionType.Online });
                    break;
            }

            lblExportFileVersion.Visible = cbExportFileVersion.Visible = BackupConnectionType is BackupConnectionType.File or BackupConnectionType.Online;
            sbInterval.Sensitive = chkBackupInterval.Active;

            lblBackupMigrationWarning.Visible = migration;
            boxDaldevelAccount.Visible = BackupConnectionType == BackupConnectionType.Online;
            // Login and account-creation controls show when logged out; logout, the account name
            // and a success icon show when logged in.
            butLogin.Visible = lnkCreateAccount.Visible = !CloudManager.IsLogged;
            butLogout.Visible = !butLogin.Visible;
            lblAccount.Visible = CloudManager.IsLogged;
            lblAccount.Text = CloudManager.LoggedUserName ?? string.Empty;
            imgCloudCheck.Pixbuf = CloudManager.IsLogged ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Primary) : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error);
        }

        /// <summary>
        /// Saving into a new XmlConnectionDataSource lets the check read the current widget values
        /// without changing the real data source.
        /// </summary>
        public bool ValidateDataSource()
        {
            var dataSource = new XmlConnectionDataSource();
            SaveDataSource(dataSource);

            if (!backupConfirmed && dataSource.BackupConnectionType == BackupConnectionType.undefined)
            {
                // Yes keeps the dialog open so the user can set up a backup. No records the choice
                // and allows saving. Cancel means ask later: the flag stays false so the prompt
                // comes back next time.
                switch (UIManager.ShowYesNoCancelMessage(ImageResources.GetSectionImage(SvgNames.Backup), MsgResources.YouDontHaveBackupConfiguredConfigureNow, UIResources.lblConfigureNow, UIResources.butDontConfigure, UIResources.lblAskLater))
                {
                    case DialogResult.Yes:
                        return false;

                    case DialogResult.No:
                        backupConfirmed = true;
                        return true;

                    case DialogResult.Cancel:
                        backupConfirmed = false;
                        return true;
                }

                return true;
            }

            // With a backup configured, or the prompt already answered, the descriptor for the
            // scratch object's engine decides.
            return BackupManager.GetBackupDescriptor(dataSource.Engine).ValidateDataSource();
        }

        #region Events

        private void OnBackupModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnFolderSetting(object sender, EventArgs args)
        {
            // A blank folder choice leaves the previous folder unchanged.
            UIManager.ShowSelectFolder(filename =>
            {
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return;
                }

                txtFolder.Text = filename;
            }, txtFolder.Text);
        }

        private void OnVariables(object sender, EventArgs args)
        {
            SelectVariableParameter parameter = new()
            {
                IncludeGlobal = true,
                IncludeEnvironment = true,
            };
            
            // A selected variable replaces the master key in the entry of the current mode; a
            // blank result changes nothing.
            String result = Kernel.UIService.SelectVariable(Engine, parameter);

            if (!string.IsNullOrWhiteSpace(result))
            {
                MasterKey = result;
            }
        }

        private void OnBackupName(object sender, EventArgs args)
        {
            string[] backupFiles = OnlineBackupManager.GetBackupDataSources();

            // The selector is only opened when logged in to the cloud account; the accepted name
            // becomes BackupName.
            if (!CloudManager.IsLogged)
                return;

            OnlineBackupSelectorWindow w = new OnlineBackupSelectorWindow(backupFiles);

            if (w.Run() == (int) ResponseType.Accept)
            {
                BackupName = w.BackupDataSourceName;
            }
            
            w.Dispose();
        }

        /// <summary>
        /// Returns early when the stored type is not Online and the current descriptor can already
        /// back up. Otherwise it opens a migration dialog on a clone, so cancelling leaves the real
        /// data source unchanged.
        /// </summary>
        private void OnMigrate(object sender, EventArgs args)
        {
            if (ConnectionDataSource.BackupConnectionType != BackupConnectionType.Online && BackupManager.GetBackupDescriptor(Engine).CanDoBackup())
                return;

            BaseConnectionDataSource sourceDs = ConnectionDataSource;
            BaseConnectionDataSource tempDs = ConnectionDataSource.Clone();
            using BackupConfigurationWindow w = new(tempDs, true);

            if (w.Run() != (int) ResponseType.Ok)
                return;

            // Assign runs only when MigrateTo reports success; the view then reloads from
            // ConnectionDataSource either way.
            if (BackupManager.MigrateTo(sourceDs, tempDs))
            {
                tempDs.Assign(sourceDs);
            }

            LoadDataSource(ConnectionDataSource);
        }

        private void OnLogin(object sender, EventArgs args)
        {
            // The controls are refreshed only after a successful login.
            if (!CloudManager.Login(Engine, true)) return;
            SetControlStates();
        }

        private void OnLogout(object sender, EventArgs args)
        {
            CloudManager.Logout(true);
            SetControlStates();
        }

        private void OnCreateAccount(object sender, ActivateLinkArgs args)
        {
            ActionManager.CreateRDMOAccount();
        }

        #endregion
    }
}
