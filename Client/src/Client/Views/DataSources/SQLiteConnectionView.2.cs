/*
 * A Gtk editor for a SQLite connection data source. It loads a SQLiteConnectionDataSource into
 * Glade-built widgets and writes the widget values back when saved. Whether the password field is
 * usable, and whether a typed password is stored on the data source or handed to the shared
 * password security provider, depends on whether the file at the typed path exists and is password
 * protected; this is checked again on every state refresh. A backup page is inserted as tab 1 and
 * is loaded, validated, saved and refreshed together with the main fields. The event handlers edit
 * advanced parameters and two-factor settings, browse for the file, and run VACUUM or the
 * offline-cache diagnosis on a throwaway data source filled from the current widgets.
 */
using System;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.TwoFactorAuthentication;
using System.IO;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.DataSources
{
    public class SQLiteConnectionView : BgalvoTecSourceView
    {
        #region Private Fields

        /// <summary>
        /// Connection-string keys offered in DatabaseAdvancedSettingsWindow; the text the user
        /// builds from them is kept in advancedParameters.
        /// </summary>
        private readonly string[] availableSettings = new[] {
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

        #endregion

        #region Glade Data

        /// <summary>
        /// These widget fields are filled by builder.Autoconnect in the constructor, so none of
        /// them can be used before that call.
        /// </summary>
        [Builder.Object] private Image imgGeneral;
        [Builder.Object] private Image imgAdvanced;
        [Builder.Object] private Label lblTwoFactor;
        [Builder.Object] private Label lblPassword;
        [Builder.Object] private Entry txtName;
        [Builder.Object] private Entry txtDatabase;
        [Builder.Object] private CheckButton ckbAlwaysAskPassword;
        [Builder.Object] private SpinButton sbAutoRefresh;
        [Builder.Object] private SpinButton sbCommandTimeout;
        [Builder.Object] private Image imgManagePassword;
        [Builder.Object] private CheckButton ckbDisableRevealPassword;
        [Builder.Object] private CheckButton ckbDisableCaching;
        [Builder.Object] private Button butTwoFactor;
        [Builder.Object] private Notebook notebook;

        #endregion

        #region Private Fields

        /// <summary>
        /// Wraps the Glade "txtPassword" object; it is created in the constructor after translation
        /// and before ReadOnly is first set.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly BackupDataSourceView backupView;
        private bool readOnly, backupConfirmed;
        /// <summary>
        /// Working copy cloned from the data source on load, so two-factor edits reach the data
        /// source only when SaveDataSourceObject assigns it.
        /// </summary>
        private TwoFactorInfo twoFactorInfo;
        private string advancedParameters;

        #endregion

        #region Constructors

        /// <summary>
        /// Public entry point; each view gets its own fresh builder.
        /// </summary>
        public SQLiteConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
            : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        private SQLiteConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            : base(builder.GetRawOwnedObject("SQLiteConnectionView"))
        {
            // Binds the Builder.Object fields and connects the Glade signal handlers, such as
            // OnChangedDatabase, to this instance.
            builder.Autoconnect(this);

            ConnectionDataSource = dataSource;

            // With no data source the view stops here, so the backup page, translation and
            // password entry are not set up.
            if (ConnectionDataSource == null)
            {
                return;
            }

            backupView = new BackupDataSourceView();
            // The backup tab goes in at index 1, which is the page ValidateDataSource switches to
            // when backup validation fails.
            notebook.InsertPage(backupView, new Label { Text = "[Backup]", Name = "gbBackup" }, 1);

            BuilderHelper.Translate(this);
            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // Must exist before ReadOnly is assigned, because that setter runs SetControlStates,
            // which reads txtPassword.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));

            // Runs SetControlStates once here; LoadDataSource runs it again after the loaded path
            // is in txtDatabase.
            ReadOnly = isReadOnly;

            LoadDataSource(ConnectionDataSource);
        }

        #endregion

        #region Properties

        public override DataSourceType DataSourceType { get { return DataSourceType.SQLite; } }

        private bool IsPasswordProtected
        {
            // False whenever no file exists at the typed path; otherwise SQLiteHelper inspects
            // that file.
            get { return !IsNew && SQLiteHelper.IsPasswordProtected(txtDatabase.Text); }
        }

        private bool IsPasswordEnabled
        {
            // For example, an existing unprotected file gives false and disables the password
            // controls, while a protected file enables them only once the typed password
            // validates.
            get { return IsNew || (IsPasswordProtected && SQLiteHelper.IsValidPassword(txtDatabase.Text, txtPassword.Password)); }
        }

        private bool PreferSecurityProvider
        {
            // Cases: no file → true; existing unprotected file → true; existing protected file →
            // false. When true, the password is not kept on the data source.
            get { return IsNew || !IsPasswordProtected; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                SetControlStates();
            }
        }

        private bool IsNew
        {
            // Reads the file system on every access, using the path exactly as typed.
            get { return !File.Exists(txtDatabase.Text); }
        }

        #endregion

        #region DataSourceViewBase

        public override void Save()
        {
            // The base save runs first; the SQLite fields are written only if the data source
            // really is a SQLiteConnectionDataSource.
            base.Save();

            var dataSource = ConnectionDataSource as SQLiteConnectionDataSource;
            if (dataSource == null)
            {
                return;
            }

            SaveDataSource(dataSource);
        }

        /// <summary>
        /// Copies every widget value onto the given data source and returns it, or returns null
        /// without changes when it is not a SQLite data source.
        /// </summary>
        public override BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
        {
            var sqliteConnectionDataSource = dataSource as SQLiteConnectionDataSource;

            if (sqliteConnectionDataSource == null)
            {
                return null;
            }

            dataSource.Name = txtName.Text;
            sqliteConnectionDataSource.Database = txtDatabase.Text;
            sqliteConnectionDataSource.CommandTimeout = sbCommandTimeout.ValueAsInt;
            dataSource.AutoRefreshInterval = sbAutoRefresh.ValueAsInt;
            dataSource.CachingMode = ckbDisableCaching.Active ? CachingMode.Disabled : CachingMode.Default;
            dataSource.DisableRevealPassword = ckbDisableRevealPassword.Active;
            dataSource.AlwaysAskForPassword = ckbAlwaysAskPassword.Active;
            // Example: existing protected file, always-ask off, typed "x" → Password is "x". A new
            // file → empty here, and SaveDataSource passes the password to the shared provider.
            sqliteConnectionDataSource.Password = PreferSecurityProvider || ckbAlwaysAskPassword.Active ? string.Empty : txtPassword.Password;
            sqliteConnectionDataSource.AdvancedParameters = advancedParameters;
            dataSource.TwoFactorInfo = twoFactorInfo;
            // True only for an existing protected file that has a typed password or always-ask
            // checked.
            sqliteConnectionDataSource.RequiresPassword = !PreferSecurityProvider && (!string.IsNullOrEmpty(txtPassword.Password) || ckbAlwaysAskPassword.Active);

            // With always-ask set, any stored credential keys for this data source are removed, so
            // nothing saved remains to bypass the prompt.
            if (dataSource.AlwaysAskForPassword)
            {
                // delete credential keys
                SharedPasswordSecurityProvider.DeleteKeyData(dataSource);
            }

            return sqliteConnectionDataSource;
        }

        public override bool ValidateDataSource()
        {
            // The name must not be blank or whitespace, while the database path is only checked
            // for emptiness.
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

            // Backup settings are checked last; on failure the notebook switches to the backup tab
            // at index 1 so the problem is visible.
            if (!backupView.ValidateDataSource())
            {
                notebook.Page = 1;
                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.SQLite).ToPixbuf();
            imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.SQLite).ToPixbuf();

            var sqliteConnectionDataSource = connectionDataSource as SQLiteConnectionDataSource;

            // The backup view is loaded even when the cast produced null.
            backupView.LoadDataSource(sqliteConnectionDataSource);

            if (sqliteConnectionDataSource != null)
            {
                // Cloned so that cancelling out of the editor leaves the stored two-factor
                // settings untouched.
                twoFactorInfo = sqliteConnectionDataSource.TwoFactorInfo.Clone();
                SetTwoFactorButtonLabel();

                txtName.Text = sqliteConnectionDataSource.Name;
                txtDatabase.Text = sqliteConnectionDataSource.Database;
                ckbAlwaysAskPassword.Active = sqliteConnectionDataSource.AlwaysAskForPassword;
                txtPassword.Password = sqliteConnectionDataSource.Password;
                sbCommandTimeout.Value = sqliteConnectionDataSource.CommandTimeout;
                sbAutoRefresh.Value = sqliteConnectionDataSource.AutoRefreshInterval;
                ckbDisableCaching.Active = sqliteConnectionDataSource.CachingMode == CachingMode.Disabled;
                ckbDisableRevealPassword.Active = sqliteConnectionDataSource.DisableRevealPassword;
                advancedParameters = sqliteConnectionDataSource.AdvancedParameters;
                backupConfirmed = sqliteConnectionDataSource.BackupConfirmed;
            }
            else
            {
                txtName.Text = string.Empty;
                txtDatabase.Text = String.Empty;
                txtPassword.Password = String.Empty;
                ckbAlwaysAskPassword.Active = false;
                // Defaults for a view without a SQLite data source: 60 for command timeout, 0 for
                // auto refresh.
                sbCommandTimeout.Value = 60;
                sbAutoRefresh.Value = 0;
                ckbDisableCaching.Active = false;
                ckbDisableRevealPassword.Active = false;
                advancedParameters = string.Empty;
            }

            // Runs after txtDatabase is filled so IsNew and the protection checks see the loaded
            // path.
            SetControlStates();
        }

        private void SaveDataSource(SQLiteConnectionDataSource dataSource)
        {
            // A null result means the object was not a SQLite data source, and nothing further is
            // saved.
            dataSource = (SQLiteConnectionDataSource)SaveDataSourceObject(dataSource);

            if (dataSource == null)
            {
                return;
            }

            backupView.SaveDataSource(dataSource);

            // Only for a new or unprotected file with a typed password; a new file is initialized
            // before its password is set through the shared provider.
            if (!string.IsNullOrEmpty(txtPassword.Password) && PreferSecurityProvider)
            {
                // we use the shared key because each connection creates its own objects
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

            // One chained assignment keeps the label, entry and always-ask box enabled together:
            // an editable view whose file is new, or protected with a valid typed password.
            lblPassword.Sensitive = txtPassword.Sensitive = ckbAlwaysAskPassword.Sensitive = !ReadOnly && IsPasswordEnabled;
            // Recomputed on every state refresh, including each database path change, only while
            // the file does not yet exist: it ends checked when the view is editable. An existing
            // file keeps its loaded AlwaysAskForPassword value.
            if (IsNew)
            {
                ckbAlwaysAskPassword.Active = !ReadOnly && (IsPasswordProtected || PreferSecurityProvider);
            }

            // The backup page refreshes its own controls each time this view does.
            backupView.SetControlStates();
        }

        private void SetTwoFactorButtonLabel()
        {
            // Any type not listed, including none, falls back to the "None" label.
            switch (twoFactorInfo.AuthenticationType)
            {
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_GoogleAuthenticator", LocalizationManager.UICulture);
                    break;

                case TwoFactorAuthenticationType.Yubikey:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_Yubikey", LocalizationManager.UICulture);
                    break;

                case TwoFactorAuthenticationType.Duo:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_Duo", LocalizationManager.UICulture);
                    break;

                default:
                    butTwoFactor.Label = LocalizationManager.Source.GetTranslationWithNull("LastPassTwoFactorAuthenticationType_None", LocalizationManager.UICulture);
                    break;
            }
        }

        #endregion

        #region Events

        private void OnAdvancedSettings(object sender, EventArgs args)
        {
            // The window starts with the current text; it replaces advancedParameters only on OK
            // and is disposed either way.
            var window = new DatabaseAdvancedSettingsWindow(availableSettings) { AdvancedSettings = advancedParameters };
            if (window.Run() == (int)ResponseType.Ok)
            {
                advancedParameters = window.AdvancedSettings;
            }
            window.Dispose();
        }

        private void OnBrowseDatabase(object sender, EventArgs args)
        {
            // Fallback file name, kept when the current path is a folder, ends in '/', cannot be
            // read, or does not exist.
            var filename = "Connections.db";
            var path = txtDatabase.Text.Trim();
            // Index just past the last '/', or 0 when there is none.
            var pos = path.LastIndexOf("/", StringComparison.Ordinal) + 1;

            try
            {
                // GetAttributes throws for a missing path; the empty catch keeps the fallback.
                // Example: an existing "/home/u/data.db" gives filename "data.db".
                if ((File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory
                    && pos < path.Length)
                {
                    filename = path.Substring(pos);
                }
            }
            catch
            {
            }

            // Starts from the current path; when a folder is picked the remembered file name is
            // appended, e.g. "/tmp" becomes "/tmp/data.db".
            UIManager.ShowOpenPanel(new[] { "db" }, false, filenames =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                var attr = File.GetAttributes(filenames[0]);

                txtDatabase.Text = ((attr & FileAttributes.Directory) == FileAttributes.Directory) ? System.IO.Path.Combine(filenames[0], filename) : filenames[0];
            }, txtDatabase.Text);
        }

        private void OnManageFile(object sender, EventArgs args)
        {
            // A throwaway data source filled through SaveDataSource, which can also initialize the
            // file and set the shared password, before the diagnosis window opens.
            var dataSource = new SQLiteConnectionDataSource();

            SaveDataSource(dataSource);

            UIManager.ShowDiagnoseSQLiteOfflineCache(dataSource, false);
        }

        private void OnTwoFactor(object sender, EventArgs args)
        {
            // The window receives the working copy; its Info is taken back whatever the response,
            // then the button label is refreshed.
            var window = new TwoFactorConfigurationWindow(ConnectionDataSource, twoFactorInfo);
            window.Run();
            twoFactorInfo = window.Info;
            window.Dispose();
            SetTwoFactorButtonLabel();
        }

        private void OnVacuum(object sender, EventArgs args)
        {
            var dataSource = new SQLiteConnectionDataSource();

            SaveDataSource(dataSource);

            // Environment variables in the stored path are expanded; if no file is there, nothing
            // happens.
            var file = Environment.ExpandEnvironmentVariables(dataSource.Database);

            if (!File.Exists(file))
            {
                return;
            }

            // Sizes are in megabytes of 1,000,000 bytes: 5,000,000 bytes before and 3,000,000
            // after give a current 3 MB and a reduction of 2 MB.
            var before = FileUtils.GetFileSize(file) / 1000000.0;

            // The VACUUM and the size report run inside the wait-progress callback.
            Kernel.UIService.ShowWaitProgress(MsgResources.ProcessingFile, () =>
            {
                try
                {
                    SQLiteHelper.ExecuteNonQuery(dataSource.ConnectionString, "VACUUM;", false);

                    var size = FileUtils.GetFileSize(file) / 1000000.0;

                    UIManager.ShowErrorMessage(string.Format(MsgResources.TheFileCompressionVacuumOperationWasSuccessfulCurrentFileSizeIsXMBReductionOfYMB,
                                                      size, (before - size)));
                }
                catch (UserCancelConnectionException)
                {
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(string.Format(MsgResources.VacuumOperationFailedContactXSupport,
                                                      ApplicationManager.Descriptor.ApplicationName));
                    throw;
                }
            });
        }

        private void OnChangedDatabase(object sender, EventArgs args)
        {
            // Each path edit reruns the state refresh, which checks file existence and protection
            // again.
            SetControlStates();
        }

        #endregion
    }
}
