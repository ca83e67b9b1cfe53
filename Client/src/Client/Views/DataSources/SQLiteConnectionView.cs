/*
 * A GTK editor for a SQLite connection data source. The constructor adds a backup tab, applies
 * read-only mode, wraps the password entry and copies the data source into the widgets. Save and
 * SaveDataSourceObject copy the widget values back. SaveDataSource then saves the backup settings
 * and, for a new or unprotected file, passes a typed password to the shared password security
 * provider. Password handling depends on whether the path exists and is protected, and
 * SetControlStates checks this again whenever the path changes. The manage-file and vacuum actions
 * work on a temporary data source built from the current, unsaved widget values.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.TwoFactorAuthentication;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.CoreExtension;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.DataSources
{
    public class SQLiteConnectionView : BgalvoTecSourceView
    {
        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Image imgAdvanced;
        [Builder.Object] private readonly Label lblTwoFactor;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtDatabase;
        [Builder.Object] private readonly CheckButton ckbAlwaysAskPassword;
        [Builder.Object] private readonly SpinButton sbAutoRefresh;
        [Builder.Object] private readonly SpinButton sbCommandTimeout;
        [Builder.Object] private readonly Image imgManagePassword;
        [Builder.Object] private readonly CheckButton ckbDisableRevealPassword;
        [Builder.Object] private readonly CheckButton ckbDisableCaching;
        [Builder.Object] private readonly Button butTwoFactor;
        [Builder.Object] private readonly Notebook notebook;
        private readonly PasswordEntry txtPassword;
        private readonly BackupDataSourceView backupView;
        private bool readOnly;
        private bool backupConfirmed;
        private TwoFactorInfo twoFactorInfo;
        private string advancedParameters;
        /// <summary>
        /// Setting names offered by the advanced settings dialog; the text the dialog returns is
        /// kept in advancedParameters until save.
        /// </summary>
        private readonly string[] availableSettings =
        {
            "UseUTF16Encoding",
            "Legacy Format",
            "Pooling",
            "Max Pool Size",
            "Read Only",
            "DateTimeFormat",
            "BinaryGUID",
            "Cache Size",
            "Page Size",
            "Enlist",
            "FailIfMissing",
            "Max Page Count",
            "Journal Mode",
            "Synchronous"
        };
        public override DataSourceType DataSourceType => DataSourceType.SQLite;

        /// <summary>
        /// A path that does not exist counts as unprotected without the file being checked.
        /// </summary>
        private bool IsPasswordProtected => !IsNew && SQLiteHelper.IsPasswordProtected(txtDatabase.Text);

        /// <summary>
        /// Existing protected files enable the password controls only once the typed password
        /// validates. For example, an existing unprotected file gives false, so the controls are
        /// disabled.
        /// </summary>
        private bool IsPasswordEnabled =>
            IsNew || (IsPasswordProtected && SQLiteHelper.IsValidPassword(txtDatabase.Text, txtPassword.Password));

        /// <summary>
        /// True for a new path or an existing unprotected file. In both cases the password is not
        /// stored on the data source and goes to the security provider in SaveDataSource instead.
        /// </summary>
        private bool PreferSecurityProvider => IsNew || !IsPasswordProtected;

        public bool ReadOnly
        {
            get => readOnly;
            // Re-runs SetControlStates so the widget sensitivity follows the new mode.
            set
            {
                readOnly = value;
                SetControlStates();
            }
        }
        /// <summary>
        /// Uses the path exactly as typed and checks the file system on every read, so the
        /// properties above re-check the disk each time.
        /// </summary>
        private bool IsNew => !File.Exists(txtDatabase.Text);

        public SQLiteConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
            : base(dataSource)
        {
            // When this returns early, backupView and txtPassword stay null.
            if (ConnectionDataSource is null)
            {
                return;
            }

            // Backup Tabpage
            backupView = new BackupDataSourceView();
            // Inserted at index 1, which is the page ValidateDataSource switches to when backup
            // validation fails.
            notebook.InsertPage(backupView, new Label { Text = "[Backup]", Name="gbBackup"}, 1);
            
            BuilderHelper.Translate(this);

            if(isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // Must run before ReadOnly is set, because SetControlStates reads txtPassword.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"));
            ReadOnly = isReadOnly;

            // LoadDataSource ends with SetControlStates, so the password state matches the loaded
            // path.
            LoadDataSource(ConnectionDataSource);
        }

        public override void Save()
        {
            base.Save();

            if (ConnectionDataSource is not SQLiteConnectionDataSource dataSource)
            {
                return;
            }

            SaveDataSource(dataSource);
        }

        /// <summary>
        /// Returns null for any non-SQLite data source; otherwise it returns the same object,
        /// filled from the widgets.
        /// </summary>
        public override BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
        {
            if (dataSource is not SQLiteConnectionDataSource sqLiteDataSource)
            {
                return null;
            }

            sqLiteDataSource.Name = txtName.Text;
            sqLiteDataSource.Database = txtDatabase.Text;
            sqLiteDataSource.CommandTimeout = sbCommandTimeout.ValueAsInt;
            sqLiteDataSource.AutoRefreshInterval = sbAutoRefresh.ValueAsInt;
            sqLiteDataSource.CachingMode = ckbDisableCaching.Active ? CachingMode.None : CachingMode.Session;
            sqLiteDataSource.DisableRevealPassword = ckbDisableRevealPassword.Active;
            sqLiteDataSource.AlwaysAskForPassword = ckbAlwaysAskPassword.Active;
            // A password is stored only for an existing protected file when always-ask is off. A
            // new file stores an empty string here, and its password reaches the provider in
            // SaveDataSource.
            sqLiteDataSource.Password = PreferSecurityProvider || ckbAlwaysAskPassword.Active ? string.Empty : txtPassword.Password;
            sqLiteDataSource.AdvancedParameters = advancedParameters;
            sqLiteDataSource.TwoFactorInfo = twoFactorInfo;
            // For example, an existing protected file with always-ask on gives true even when the
            // password box is empty; a new file always gives false.
            sqLiteDataSource.RequiresPassword =
                !PreferSecurityProvider && (!string.IsNullOrEmpty(txtPassword.Password) || ckbAlwaysAskPassword.Active);

            if (sqLiteDataSource.AlwaysAskForPassword)
            {
                // Removes the shared provider's key data for this data source, since the password
                // will be asked for each time.
                SharedPasswordSecurityProvider.DeleteKeyData(dataSource);  
            }

            return sqLiteDataSource;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure. The name rejects whitespace-only
        /// text, but the database path rejects only empty text.
        /// </summary>
        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtDatabase.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataSourceIsRequired);
                return false;
            }

            if (!backupView.ValidateDataSource())
            {
                notebook.Page = 1;
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Both section images use the same SQLite icon.
        /// </summary>
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgGeneral.Pixbuf = SvgNames.SQLite.GetSectionImage().ToPixbuf();
            imgAdvanced.Pixbuf = SvgNames.SQLite.GetSectionImage().ToPixbuf();

            SQLiteConnectionDataSource dataSource = connectionDataSource as SQLiteConnectionDataSource;

            // Backup
            backupView.LoadDataSource(connectionDataSource);

            if (dataSource is not null)
            {
                // Only this branch sets twoFactorInfo and the two-factor button label; for a
                // non-SQLite data source they keep their defaults.
                twoFactorInfo = dataSource.TwoFactorInfo.Clone();
                SetTwoFactorButtonLabel();
                txtName.Text = dataSource.Name;
                txtDatabase.Text = dataSource.Database;
                ckbAlwaysAskPassword.Active = dataSource.AlwaysAskForPassword;
                txtPassword.Password = dataSource.Password;
                sbCommandTimeout.Value = dataSource.CommandTimeout;
                sbAutoRefresh.Value = dataSource.AutoRefreshInterval;
                ckbDisableCaching.Active = dataSource.CachingMode == CachingMode.None;
                ckbDisableRevealPassword.Active = dataSource.DisableRevealPassword;
                advancedParameters = dataSource.AdvancedParameters;
                backupConfirmed = dataSource.BackupConfirmed;
            }
            else
            {
                txtName.Text = string.Empty;
                txtDatabase.Text = string.Empty;
                txtPassword.Password = string.Empty;
                ckbAlwaysAskPassword.Active = false;
                // Defaults for a new data source: a 60 command timeout and 0 auto-refresh.
                sbCommandTimeout.Value = 60;
                sbAutoRefresh.Value = 0;
                ckbDisableCaching.Active = false;
                ckbDisableRevealPassword.Active = false;
                advancedParameters = string.Empty;
            }

            SetControlStates();
        }

        private void SaveDataSource(SQLiteConnectionDataSource dataSource)
        {
            // The cast is safe because SaveDataSourceObject returns its argument unchanged for
            // SQLite data sources.
            dataSource = (SQLiteConnectionDataSource)SaveDataSourceObject(dataSource);

            if(dataSource is null)
            {
                return;
            }

            // Backup settings are written after the main fields.
            backupView.SaveDataSource(dataSource);

            // Only a typed password for a new or unprotected file goes to the provider. A new file
            // is initialized first; an existing one skips Initialize.
            if (!string.IsNullOrEmpty(txtPassword.Password) && PreferSecurityProvider)
            {
                if (IsNew)
                {
                    dataSource.Initialize();
                }
                SQLiteConnectionDataSource.SetSharedPasswordSecurityProvider(dataSource, txtPassword.Password);
            }
        }

        private void SetControlStates()
        {
            butTwoFactor.Visible = true;
            lblTwoFactor.Visible = true;

            // The chained assignment gives all three widgets the same sensitivity.
            txtPassword.Sensitive = ckbAlwaysAskPassword.Sensitive = lblPassword.Sensitive = !ReadOnly && IsPasswordEnabled;
            // Set again on every call for a new path. Because PreferSecurityProvider is always true
            // when IsNew, this is true for a new path in an editable view; an existing file keeps
            // its loaded setting.
            if (IsNew)
            {
                ckbAlwaysAskPassword.Active = !ReadOnly && (IsPasswordProtected || PreferSecurityProvider);
            }

            backupView.SetControlStates();
        }

        private void SetTwoFactorButtonLabel()
        {
            // Any type not listed, including none, uses the None label.
            switch (twoFactorInfo.AuthenticationType)
            {
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull(
                        "LastPassTwoFactorAuthenticationType_GoogleAuthenticator");
                    break;
                case TwoFactorAuthenticationType.Yubikey:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull(
                        "LastPassTwoFactorAuthenticationType_Yubikey");
                    break;
                case TwoFactorAuthenticationType.Duo:
                    butTwoFactor.Label =
                        LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_Duo");
                    break;
                default:
                    butTwoFactor.Label =
                        LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_None");
                    break;
            }
        }
        
        private void OnAdvancedSettings(object sender, EventArgs args)
        {
            // The dialog starts from the current text. Cancel leaves advancedParameters unchanged,
            // and the window is disposed either way.
            DatabaseAdvancedSettingsWindow settings = new DatabaseAdvancedSettingsWindow(availableSettings) { AdvancedSettings = advancedParameters };

            if (settings.Run() == (int)ResponseType.Ok)
            {
                advancedParameters = settings.AdvancedSettings;
            }

            settings.Dispose();
        }

        private void OnBrowseDatabase(object sender, EventArgs args)
        {
            // Used when the typed path is not an existing file name or the browse result is a
            // directory.
            string defaultFileName = "Connections.db";
            string inputText = txtDatabase.Text.Trim();
            // Only "/" is treated as a separator. For example, "/home/u/data/app.db" has its last
            // "/" at index 12, so the substring starts at 13 and gives "app.db".
            int subStrIndex = inputText.LastIndexOf("/", StringComparison.Ordinal) + 1;

            try
            {   
                // GetAttributes throws for a missing path; the catch then keeps the default name.
                // A trailing "/" makes subStrIndex equal the length, which also keeps the default.
                if ((File.GetAttributes(inputText) & FileAttributes.Directory) !=
                    FileAttributes.Directory &&
                    subStrIndex < inputText.Length)
                {
                    defaultFileName = inputText.Substring(subStrIndex);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            UIManager.ShowOpenPanel(new[]{"db"}, false, delegate(string[] filenames)
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                // Only the first selection is used. Picking a directory yields that directory plus
                // the default file name.
                FileAttributes attributes = File.GetAttributes(filenames[0]);

                txtDatabase.Text = (attributes & FileAttributes.Directory) == FileAttributes.Directory
                    ? Path.Combine(filenames[0], defaultFileName)
                    : filenames[0];
            }, txtDatabase.Text);
        }

        private void OnManageFile(object sender, EventArgs args)
        {
            // SaveDataSource runs in full on this temporary object, including the backup and
            // provider steps, so the diagnostic sees the current edits.
            SQLiteConnectionDataSource tempDataSource = new SQLiteConnectionDataSource();
            SaveDataSource(tempDataSource);
            UIManager.ShowDiagnoseSQLiteOfflineCache(tempDataSource, false);
        }

        private void OnTwoFactor(object sender, EventArgs args)
        {
            // window.Info is read whatever Run returns.
            TwoFactorConfigurationWindow window = new TwoFactorConfigurationWindow(ConnectionDataSource, twoFactorInfo);
            window.Run();
            twoFactorInfo = window.Info;
            window.Dispose();
            SetTwoFactorButtonLabel();
        }

        private void OnVacuum(object sender, EventArgs args)
        {
            SQLiteConnectionDataSource tempDataSource = new SQLiteConnectionDataSource();
            SaveDataSource(tempDataSource);

            // Environment variables are expanded before the existence check; if the file is
            // missing, nothing happens.
            string file = VariableManager.ExpandEnvironmentVariables(tempDataSource.Database);
            
            if (!File.Exists(file))
                return;
            
            // Sizes are in megabytes: 5,000,000 bytes gives 5.0.
            double before = (FileUtils.GetFileSize(file) / 1e+6);

            UIService.ShowWaitProgress(MsgResources.ProcessingFile, () =>
            {
                try
                {
                    SQLiteHelper.ExecuteNonQuery(tempDataSource.ConnectionString, "VACUUM;", false);
                    var after = (FileUtils.GetFileSize(file) / 1e+6);
                    // The reduction is before minus after, in the same units.
                    UIManager.ShowErrorMessage(string.Format(MsgResources.TheFileCompressionVacuumOperationWasSuccessfulCurrentFileSizeIsXMBReductionOfYMB, after, before - after));
                }
                catch (UserCancelConnectionException)
                {
                    
                }
                catch (Exception ex)
                {
                    // The error is logged and reported, then rethrown out of the wait-progress
                    // callback. A user cancel, in the branch above, is swallowed silently.
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(string.Format(MsgResources.VacuumOperationFailedContactXSupport, ApplicationManager.Descriptor.ApplicationName));
                    throw;
                }

            });
        }

        private void OnChangedDatabase(object sender, EventArgs args)
        {
            // Runs on each path edit, so the new-file and protection checks and the password
            // controls follow the typed path.
            SetControlStates();
        }

    }
}
