/*
 * Edits one SQL Server or Azure SQL data source in a form: LoadDataSource copies the stored object
 * into the widgets and SetControlStates, ValidateDataSource checks them, and Save writes them back
 * through SaveDataSource. Each connection action (test server, test database, browse, create,
 * upgrade, validate, email schema, view script) builds a fresh SQLServerConnectionDataSource with
 * SaveDataSource(…, true) and then adjusts its Database, password and login. An empty Database
 * gives a server-level connection string, and the expanded database name gives one for the
 * database. The custom-login credentials live in dbLoginUserName and dbLoginPassword, apart from
 * the popover entries. ConnectionDataSource must be set by LoadDataSource before any of this runs.
 */
#nullable disable 
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System.IO;
using System.Linq;
using System;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Control = Gtk.Widget;
using Button = Gtk.Button;
using Label = Gtk.Label;
using Window = Gtk.Window;
using VBox = Gtk.VBox;
using Notebook = Gtk.Notebook;
using ArrayUtils = Daldevel.Utils.ArrayUtils;
using System.Data;


namespace Client.Views.DataSources
{
    public class SQLServerConnectionView : BgalvoTecSourceView
    {
	    /// <summary>
	    /// Names rejected by ValidateDataSource, compared case-insensitively, so "Master" or
	    /// "TEMPDB" is refused as well.
	    /// </summary>
	    private static readonly string[] systemDatabases = new[]
	    {
		    "master",
		    "tempdb",
		    "msdb",
		    "model"
	    };

		/// <summary>
		/// Index of the model column that holds the enum value for each combo box; the typed
		/// properties below read the selection from this column.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Fields
        /// <summary>
        /// Passed to DatabaseAdvancedSettingsWindow in OnAdvancedSettings as the list of settings
        /// it offers.
        /// </summary>
        private readonly string[] availableSettings;

        [Builder.Object] private readonly Notebook notebook;
        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Label lblUserName;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUser;
        [Builder.Object] private readonly Entry txtDatabase;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkAllowChangeUserName;
        [Builder.Object] private readonly ComboBox cbSqlServerDataSourceType;
        [Builder.Object] private readonly ComboBox cbLoginMode;
        [Builder.Object] private readonly Button butSettings;
        [Builder.Object] private readonly Button butBrowseDatabase;
        [Builder.Object] private readonly Button butTestHost2;
        /// <summary>
        /// Not bound by Builder.Object, unlike the entries around it. Its Password is read for
        /// validation, readiness and every connection string.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [Builder.Object] private readonly Image imgSettings;

        [Builder.Object] private readonly Entry txtDepartment;
        [Builder.Object] private readonly CheckButton chkAutoGoOffline;
        [Builder.Object] private readonly ComboBox cbPingMethod;
        [Builder.Object] private readonly Button butTestHost;
        [Builder.Object] private readonly Button butCreateDatabase;
        [Builder.Object] private readonly Button butUpdateDatabase;
        [Builder.Object] private readonly Button butTestDatabase;
        [Builder.Object] private readonly Button butEmailSchema;
        [Builder.Object] private readonly Button butViewUpgradeScript;

        [Builder.Object] private readonly Image imgAdvanced;
        [Builder.Object] private readonly CheckButton chkPromptOfflineOnStartup;
        [Builder.Object] private readonly ComboBox cbCachingMode;
        [Builder.Object] private readonly SpinButton sbConnectionTimeout;
        [Builder.Object] private readonly SpinButton sbCommandTimeout;
        [Builder.Object] private readonly SpinButton sbAutoRefresh;
        [Builder.Object] private readonly CheckButton chkAllowBetaUpgrade;
        [Builder.Object] private readonly Button butManageCache;
        [Builder.Object] private readonly ComboBox cbTrustCertificate;
        /// <summary>
        /// The store behind cbTrustCertificate; TrustCertificate reads the selected value from it
        /// directly rather than through the combo's Model.
        /// </summary>
        [Builder.Object] private readonly Gtk.ListStore storeTrustCertificate;

        [Builder.Object] private readonly Popover popCustomLogin;
        [Builder.Object] private readonly Entry txtCustomUsername;
        /// <summary>
        /// Popover entry for the custom-login password; its value only reaches dbLoginPassword when
        /// the popover's connect button closes it.
        /// </summary>
        private readonly PasswordEntry txtCustomPassword;
        [Builder.Object] private readonly Button butCustomCancel;
        [Builder.Object] private readonly Button butCustomLoginConnect;

        /// <summary>
        /// Committed custom-login password. It is filled by LoadDataSource and OnCustomLoginClose
        /// and written to DBLoginPassword on save. It replaces the user's password in connection
        /// strings when LoginMode is CustomLogin.
        /// </summary>
        private System.Security.SecureString dbLoginPassword;
        private string dbLoginUserName;
        /// <summary>
        /// Login modes left out of cbLoginMode for non-Azure sources; Azure sources exclude only
        /// WindowsAuthentication instead.
        /// </summary>
        private readonly SqlServerLoginMode[] rejectedLoginModes;
        /// <summary>
        /// Ping methods left out of cbPingMethod whenever it is populated.
        /// </summary>
        private readonly PingOnlineMethod[] rejectPings;
	    private TwoFactorInfo twoFactorInfo;

        /// <summary>
        /// Sub-view that takes part in every stage here: LoadDataSource, SaveDataSource,
        /// ValidateDataSource and SetControlStates each call into it.
        /// </summary>
        private PrivateVaultDataSourceView privateVaultView;
        #endregion

        #region Properties
        public override DataSourceType DataSourceType => DataSourceType.SQLServer;
        /// <summary>
        /// Null when ConnectionDataSource is null or of another type; LoadDataSource relies on that
        /// to choose between loading and defaults.
        /// </summary>
        private SQLServerConnectionDataSource DataSource => this.ConnectionDataSource as SQLServerConnectionDataSource;
        /// <summary>
        /// Each typed selection property returns the enum stored in COMBOBOX_COLUMN_VALUE of the
        /// active row, or a fixed default when no row is active.
        /// </summary>
        private CachingMode CachingMode
        {
            get
            {
                if (this.cbCachingMode.GetActiveIter(out var iter))
                    return (CachingMode)(this.cbCachingMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE));

                return CachingMode.Default;
            }
        }

        /// <summary>
        /// With no active row this yields SqlServerAuthentication, so validation and readiness then
        /// require a user name and password.
        /// </summary>
        private SqlServerLoginMode LoginMode
        {
            get
            {
                if (this.cbLoginMode.GetActiveIter(out var iter))
                    return (SqlServerLoginMode)(this.cbLoginMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE));

                return SqlServerLoginMode.SqlServerAuthentication;
            }
        }

        private PingOnlineMethod PingOnlineMethod
        {
            get
            {
                if (this.cbPingMethod.GetActiveIter(out var iter))
                    return (PingOnlineMethod)(this.cbPingMethod.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE));

                return PingOnlineMethod.UsePing;
            }
        }

        private SqlServerDataSourceType SqlServerDataSourceType
        {
            get
            {
                if (this.cbSqlServerDataSourceType.GetActiveIter(out var iter))
                    return (SqlServerDataSourceType)(this.cbSqlServerDataSourceType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE));

                return SqlServerDataSourceType.SQLServer;
            }
        }

        /// <summary>
        /// Reads through storeTrustCertificate with the iterator taken from cbTrustCertificate;
        /// with no selection it is Default.
        /// </summary>
        private DefaultBoolean TrustCertificate
        {
            get
            {
                if (this.cbTrustCertificate.GetActiveIter(out var iter))
                    return (DefaultBoolean)(this.storeTrustCertificate.GetValue(iter, COMBOBOX_COLUMN_VALUE));

                return DefaultBoolean.Default;
            }
        }

        /// <summary>
        /// Follows the current combo selection, not the stored SqlAzure flag, so switching the type
        /// in the form changes icons and buttons at once.
        /// </summary>
        private bool IsAzure => this.SqlServerDataSourceType == SqlServerDataSourceType.Azure;
        #endregion

        #region Base Implementation
        /// <summary>
        /// Keeps a deep clone of the object before overwriting it, so OfflineCacheDirty can compare
        /// the old and new settings. masterMode false means the password is stored only where
        /// DataSourceManager allows it.
        /// </summary>
        public override void Save()
        {
            var oldDataSource = this.DataSource.Clone(true);

            SaveDataSource(this.DataSource, false);

            this.DataSource.OfflineCacheDirty(oldDataSource);
        }

        /// <summary>
        /// Copies widget values onto the given object and returns it, or returns null for a null or
        /// non-SQL Server object. It does not set Password, AlwaysAskForPassword or
        /// AdvancedParameters; SaveDataSource and the connection-string helpers handle those.
        /// </summary>
        public override BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
        {
            if (!(dataSource is SQLServerConnectionDataSource sqlServerConnectionDataSource)) return null;

            sqlServerConnectionDataSource.Name = this.txtName.Text;
            sqlServerConnectionDataSource.Server = this.txtHost.Text;
            sqlServerConnectionDataSource.Database = this.txtDatabase.Text;
            sqlServerConnectionDataSource.LoginMode = this.LoginMode;
            sqlServerConnectionDataSource.User = this.txtUser.Text;
            sqlServerConnectionDataSource.AutoGoOffline = this.chkAutoGoOffline.Active;
            sqlServerConnectionDataSource.PingOnlineMethod = this.PingOnlineMethod;
            sqlServerConnectionDataSource.CachingMode = this.CachingMode;
            sqlServerConnectionDataSource.TrustServerCertificateMode = this.TrustCertificate;
            // Derived from the caching choice: CachingMode.None gives OfflineMode.Offline, and any
            // other mode gives OfflineMode.Cached.
            sqlServerConnectionDataSource.OfflineMode = this.CachingMode == CachingMode.None ? OfflineMode.Offline : OfflineMode.Cached;
            sqlServerConnectionDataSource.PromptForOfflineMode = this.chkPromptOfflineOnStartup.Active;
            sqlServerConnectionDataSource.Timeout = this.sbConnectionTimeout.ValueAsInt;
            sqlServerConnectionDataSource.CommandTimeout = this.sbCommandTimeout.ValueAsInt;
            sqlServerConnectionDataSource.AutoRefreshInterval = this.sbAutoRefresh.ValueAsInt;
            sqlServerConnectionDataSource.SqlServerDataSourceType = this.SqlServerDataSourceType;
            sqlServerConnectionDataSource.UserNameEditable = this.chkAllowChangeUserName.Active;
            sqlServerConnectionDataSource.AllowBetaDatabaseUpgrade = this.chkAllowBetaUpgrade.Active;
            sqlServerConnectionDataSource.DBLoginUserName = this.dbLoginUserName;
            sqlServerConnectionDataSource.DBLoginPassword = this.dbLoginPassword.FromSecureString();
	        // The department field is split on semicolons, so "Sales;IT" becomes ["Sales", "IT"].
	        // An empty field becomes ArrayUtils.Empty. LoadDataSource joins the array back with
	        // ";".
	        sqlServerConnectionDataSource.Filters.Departments = string.IsNullOrEmpty(txtDepartment.Text) ? ArrayUtils.Empty : txtDepartment.Text.Split(';');

            return sqlServerConnectionDataSource;
        }

        /// <summary>
        /// Full validation including the name; OnTestDataBase calls the overload with skipName true
        /// instead.
        /// </summary>
        public override bool ValidateDataSource()
        {
            return this.ValidateDataSource(false);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows one error
        /// message. The order is name, host, database, reserved name, user, password, custom login
        /// and then the private vault view.
        /// </summary>
        public bool ValidateDataSource(bool skipName)
        {
            if (!skipName && string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtDatabase.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDatabaseNameIsRequired);
                return false;
            }

            // Compares the raw text, before variable expansion, against the reserved names.
            if (systemDatabases.Any(d => (string.Compare(this.txtDatabase.Text, d, StringComparison.OrdinalIgnoreCase) == 0)))
	        {
		        UIManager.ShowErrorMessage(MsgResources.ThisDatabaseIsASystemReservedDatabase);
		        return false;
	        }

            var loginMode = this.LoginMode;

            // Windows, integrated and managed-identity modes need no typed user name. For other
            // modes an empty user is accepted only when the user may change the name later.
            switch (loginMode)
            {
                case SqlServerLoginMode.WindowsAuthentication:
                case SqlServerLoginMode.AzureActiveDirectoryIntegrated:
                case SqlServerLoginMode.AzureActiveDirectoryManagedIdentity:
                    break;
                default:
                    if (string.IsNullOrEmpty(this.txtUser.Text) && !this.chkAllowChangeUserName.Active)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                        return false;
                    }
                    break;
            }

            // A password is required only when it is stored, meaning "always ask" is off, and only
            // for modes that use one.
            if (!this.chkAlwaysAskPassword.Active)
            {
                switch (loginMode)
                {
                    case SqlServerLoginMode.WindowsAuthentication:
                    case SqlServerLoginMode.AzureActiveDirectoryIntegrated:
                    case SqlServerLoginMode.AzureActiveDirectoryManagedIdentity:
                        break;
                    default:
                        if (string.IsNullOrEmpty(txtPassword.Password))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                            return false;
                        }

                        break;
                }
            }

            // Custom login additionally needs both committed credentials from the popover,
            // regardless of the modes above.
            if (loginMode == SqlServerLoginMode.CustomLogin)
            {
                if (string.IsNullOrEmpty(this.dbLoginUserName) || this.dbLoginPassword.IsNullOrEmpty())
                {
                    UIManager.ShowErrorMessage(MsgResources.DatabaseLoginUsernameAndPasswordArerequiredWhenUsingCustomLogin);
                    return false;
                }
            }

            // On a private vault failure the notebook is switched to page index 3 before returning
            // false.
            if (!this.privateVaultView.ValidateDataSource())
            {
                this.notebook.Page = 3;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the dialog is not confirmed with OK, which makes CreateDatabase stop.
        /// Otherwise it creates the database under the expanded name, using the server-level
        /// connection string and the dialog's size, edition and service objective.
        /// </summary>
        bool CreateAzureDatabase(SQLServerConnectionDataSource sqlServerConnectionDataSource)
        {
            using (var dlg = new DataSourceAzureDatabaseCreationWindow())
            {
                var result = dlg.Run();

                if (result != (int)ResponseType.Ok) return false;

                SqlClientUtils.CreateAzureDatabase(VariableManager.ExpandVariables(this.Engine, this.txtDatabase.Text), sqlServerConnectionDataSource.SqlServerConnectionString, dlg.MaxSize, dlg.Edition, dlg.ServiceObjective);

                return true;
            }
        }

        /// <summary>
        /// Tests the server first, then gets a name and the creation settings from the user, and
        /// rejects names with invalid characters. It refuses to create a database that already
        /// exists. It then creates the database, runs the init script and a silent upgrade, and
        /// applies the chosen settings only if the upgrade succeeds.
        /// </summary>
        void CreateDatabase()
        {
            var messageConnect = DataSource.TestConnection(GetMasterConnectionString());

            // The database field may contain variables; the expanded value is the name that is
            // created, checked and upgraded.
            var databaseName = VariableManager.ExpandVariables(this.Engine, this.txtDatabase.Text);

            if (!string.IsNullOrEmpty(messageConnect))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + messageConnect);
                return;
            }

            // With no name typed, a dialog asks for one and writes it back into the database
            // field. Cancelling the dialog ends the operation.
            if (string.IsNullOrEmpty(databaseName))
            {
                using (var dlg = new NewNameWindow
                {
                    HeaderTitle = StaticResources.SQLServer,
                    HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.DataSource, palette: ImagePaletteType.DialogTitleBar).ToPixbuf(),
                    Label = UIResources.lblDatabaseName + ":"
                })
                {
                    if (dlg.Run() != (int)ResponseType.Ok)
                        return;

                    this.txtDatabase.Text = dlg.NewName;
                    databaseName = dlg.NewName;
                }
            }

            // Filled in by CreateDatabaseWindow and applied only after a successful upgrade.
            var databaseSettings = new CreateDatabaseSettings();

            using (CreateDatabaseWindow window = new CreateDatabaseWindow(databaseSettings))
            {
                // Only the Apply response its OK button sends goes on; any other response,
                // including closing the window, aborts.
                if (window.Run() != (int)ResponseType.Apply)
                {
                    return;
                }
            }

            // The name is checked against Path.GetInvalidFileNameChars; the message shows a fixed
            // list of characters.
            if (!string.IsNullOrEmpty(databaseName) && databaseName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
				var invalidCharacters = "<, >, :, \", /, \\, |, ?, *";
                UIManager.ShowValidationMessage(string.Format(MsgResources.DatabaseNameContainsInvalidCharactersX, invalidCharacters));
                return;
            }

            var dataSource = new SQLServerConnectionDataSource();

            SaveDataSource(dataSource, true);
            // The new database does not exist yet, so the first connection string must target the
            // server rather than a database.
            dataSource.Database = string.Empty;

            try
            {
                // An existing database is never created or upgraded; the user only gets a message.
                if (SqlClientUtils.DatabaseExists(databaseName, GetMasterConnectionString()))
                {
                    UIManager.ShowValidationMessage(MsgResources.DatabaseAlreadyExists);

                    return;
                }

                if (IsAzure)
                {
                    if (!CreateAzureDatabase(dataSource)) return;

                    UIManager.ShowWaitProgress(MsgResources.CreatingDatabase + "...");

                    try
                    {
                        // Despite its name, this connection string targets the new database; it is
                        // used to ask whether Azure has finished provisioning it.
                        var connectionStringMaster = SqlClientUtils.ChangeConnectionStringDatabase(dataSource.SqlServerConnectionString, databaseName);

                        // Polls up to 90 times, sleeping via UIManager.Sleep(1000) after each
                        // not-ready answer. The loop ends silently after the 90th attempt even if
                        // the database never reported ready.
                        for (int i = 0; i < 90; i++)
                        {
                            if (SqlClientUtils.CheckAzureDatabaseReady(databaseName, connectionStringMaster)) break;
                            UIManager.Sleep(1000);
                        }
                    }
                    finally
                    {
                        UIManager.HideWaitProgress();
                    }
                }
                else
                {
                    // On a non-Azure server the database is created in a single call, followed by
                    // one fixed pause.
                    SqlClientUtils.CreateDatabase(databaseName, dataSource.SqlServerConnectionString);

                    UIManager.Sleep(1000);
                }

                // Saving again restores the other fields, and Database is set to the expanded name,
                // so the init script and the upgrade run inside the new database instead of at
                // server level.
                SaveDataSource(dataSource, true);
                dataSource.Database = databaseName;

                // The init script runs against the new database before the upgrader brings its
                // schema up to date.
                SqlClientUtils.ExecuteNonQuery(dataSource.Upgrader.DBScriptInit, dataSource.SqlServerConnectionString);

                // Marked silent before Upgrade(true) runs.
                dataSource.SilentUpdate = true;

                // The creation settings are applied only when the upgrade reports success; a false
                // result ends without any message.
                if (dataSource.Upgrader.Upgrade(true))
                {
                    // Settings are applied using the engine of the edited data source, not the
                    // temporary one.
                    dataSource.ApplyCreateDatabaseSettings(this.DataSource.Engine, databaseSettings, dataSource.SqlServerConnectionString);

                    UIManager.ShowMessage(MsgResources.DatabaseCreationSuccessful);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the existence check, creation, init script or upgrade is logged
                // and shown instead of propagating out of the button handler.
                LogManager.LogError(ex);
                UIManager.ShowValidationMessage(MsgResources.UnableToCreateDatabaseCrLfCrLf + ex.Message);
            }
        }

        /// <summary>
        /// Builds a server-level connection string from the form: Database is empty and the typed
        /// password is set as ConnectionPassword. Custom login swaps in the committed custom
        /// credentials. Advanced parameters are copied from the edited data source, without
        /// failover lines.
        /// </summary>
        private string GetMasterConnectionString()
        {
            var datasource = new SQLServerConnectionDataSource();

            SaveDataSource(datasource, true);

            datasource.Database = string.Empty;
            datasource.ConnectionPassword = this.txtPassword.Password.ToSecureString();

            if (this.LoginMode == SqlServerLoginMode.CustomLogin)
            {
                datasource.User = this.dbLoginUserName;
                datasource.Password = this.dbLoginPassword.FromSecureString();
            }

            // A data source that is not SQL Server returns the string without any advanced
            // parameters.
            if (!(this.ConnectionDataSource is SQLServerConnectionDataSource sqlServerConnectionDataSource)) return datasource.SqlServerConnectionString;

            // Advanced parameters are newline-separated lines. Those starting with "FAILOVER" in
            // any case are dropped for the server connection. For example, "Failover
            // Partner=b\nEncrypt=true" keeps only "Encrypt=true".
            var advanceParameterList = sqlServerConnectionDataSource.AdvancedParameters.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            datasource.AdvancedParameters = advanceParameterList.Where(item => !item.ToUpper().StartsWith("FAILOVER")).ToArray().Concat("\n");

            return datasource.SqlServerConnectionString;
        }

        /// <summary>
        /// Same construction as GetMasterConnectionString, but Database is the expanded database
        /// name and every advanced parameter line is kept.
        /// </summary>
        private string GetTestConnectionString()
        {
            var datasource = new SQLServerConnectionDataSource();

            SaveDataSource(datasource, true);

            datasource.Database = VariableManager.ExpandVariables(this.Engine, this.txtDatabase.Text);
            datasource.ConnectionPassword = this.txtPassword.Password.ToSecureString();

            if (this.LoginMode == SqlServerLoginMode.CustomLogin)
            {
                datasource.User = this.dbLoginUserName;
                datasource.Password = this.dbLoginPassword.FromSecureString();
            }

            if (this.ConnectionDataSource is SQLServerConnectionDataSource sqlServerConnectionDataSource)
            {
                datasource.AdvancedParameters = sqlServerConnectionDataSource.AdvancedParameters;
            }

            return datasource.SqlServerConnectionString;
        }


        /// <summary>
        /// Decides whether the connection buttons are enabled. A host is always required.
        /// SqlServerAuthentication and AzureActiveDirectoryPassword also need a user, a typed
        /// password and "always ask" off. CustomLogin needs both committed custom credentials. Any
        /// other mode is ready with just a host; for example, Windows authentication with host
        /// "srv" returns true.
        /// </summary>
        private bool IsReadyToConnect()
        {
            var ready = !string.IsNullOrEmpty(this.txtHost.Text);
            if (!ready) return false;

            var loginMode = this.LoginMode;

            switch (loginMode)
            {
                case SqlServerLoginMode.SqlServerAuthentication:
                case SqlServerLoginMode.AzureActiveDirectoryPassword:
                    ready = !string.IsNullOrEmpty(this.txtUser.Text) && !string.IsNullOrEmpty(this.txtPassword.Password) && !this.chkAlwaysAskPassword.Active;
                    break;
                case SqlServerLoginMode.CustomLogin:
                    ready = !string.IsNullOrEmpty(this.dbLoginUserName) && !this.dbLoginPassword.IsNullOrEmpty();
                    break;
            }

            return ready;
        }

        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            // Must come first, because the DataSource property and SetControlStates read
            // ConnectionDataSource.
            this.ConnectionDataSource = connectionDataSource;
            this.imgGeneral.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();
            this.imgAdvanced.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();
            this.imgSettings.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();

            var dataSource = this.DataSource;
            if (dataSource != null)
            {
                this.txtName.Text = dataSource.Name;
                this.txtHost.Text = dataSource.Server;
                this.txtDatabase.Text = dataSource.Database;
                this.txtUser.Text = dataSource.User;
                this.chkAlwaysAskPassword.Active = dataSource.AlwaysAskForPassword;
                this.txtPassword.Password = dataSource.Password;
                this.dbLoginUserName = dataSource.DBLoginUserName;
                this.dbLoginPassword = dataSource.DBLoginPassword.ToSecureString();
                this.txtCustomUsername.Text = this.dbLoginUserName ?? string.Empty;
                // The popover entries start with the committed custom credentials, so opening it
                // shows what will be saved.
                this.txtCustomPassword.Password = this.dbLoginPassword.FromSecureString();

                WidgetUtils.PopulateLocalized(this.cbPingMethod, pingMethod => pingMethod == dataSource.PingOnlineMethod, rejectPings);
                this.chkPromptOfflineOnStartup.Active = dataSource.PromptForOfflineMode;

                this.sbConnectionTimeout.Value = dataSource.Timeout;
                this.sbCommandTimeout.Value = dataSource.CommandTimeout;
                this.sbAutoRefresh.Value = dataSource.AutoRefreshInterval;

                WidgetUtils.PopulateLocalized(this.cbCachingMode, cachingMode => cachingMode == dataSource.CachingMode);
                // The type combo is selected from the stored SqlAzure flag, and UnsupportedOnX86
                // is never offered.
                WidgetUtils.PopulateLocalized(this.cbSqlServerDataSourceType, value => value == (dataSource.SqlAzure ? SqlServerDataSourceType.Azure : SqlServerDataSourceType.SQLServer), new[] { SqlServerDataSourceType.UnsupportedOnX86 });
                WidgetUtils.PopulateLocalized(this.cbTrustCertificate, trustCertificate => trustCertificate == dataSource.TrustServerCertificateMode);

                // The login combo is cleared before each fill so repeated loads do not append
                // duplicate rows. Azure sources exclude only WindowsAuthentication, and other
                // sources exclude rejectedLoginModes.
                if (dataSource.SqlAzure)
                {
                    (this.cbLoginMode.Model as Gtk.ListStore)?.Clear();
                    WidgetUtils.PopulateLocalized(this.cbLoginMode, loginMode => loginMode == dataSource.LoginMode, new[] { SqlServerLoginMode.WindowsAuthentication });
                }
                else
                {
                    (this.cbLoginMode.Model as Gtk.ListStore)?.Clear();
                    WidgetUtils.PopulateLocalized(this.cbLoginMode, loginMode => loginMode == dataSource.LoginMode, this.rejectedLoginModes);
                }

                this.chkAllowChangeUserName.Active = dataSource.UserNameEditable;
                this.chkAutoGoOffline.Active = dataSource.AutoGoOffline;
	            if (ArrayUtils.IsNullOrEmpty(dataSource.Filters.Departments))
	            {
		            this.txtDepartment.Text = string.Empty;
	            }
	            else
	            {
		            // Joins the department array with ";", for example ["Sales", "IT"] becomes
		            // "Sales;IT", mirroring the split on save.
		            this.txtDepartment.Text = dataSource.Filters.Departments.Aggregate((p, n) => p + ";" + n);
	            }
                this.chkAllowBetaUpgrade.Active = dataSource.AllowBetaDatabaseUpgrade;
            }
            else
            {
                // Without an SQL Server data source the form gets defaults: connection timeout 30,
                // command timeout 60, auto refresh 0 and SQL Server authentication. "Always ask
                // for password" follows the local password policy.
                this.txtName.Text = string.Empty;
                this.txtHost.Text = string.Empty;
                this.txtDatabase.Text = string.Empty;
                this.txtPassword.Password = string.Empty;
                this.txtUser.Text = string.Empty;
                this.chkAlwaysAskPassword.Active = PolicyManager.AllowRDPLocalPasswordPolicy;

                WidgetUtils.PopulateLocalized(this.cbPingMethod, pingMethod => pingMethod == PingOnlineMethod.UsePing, this.rejectPings);
                this.chkPromptOfflineOnStartup.Active = false;

                this.sbConnectionTimeout.Value = 30;
                this.sbCommandTimeout.Value = 60;
                this.sbAutoRefresh.Value = 0;

                WidgetUtils.PopulateLocalized(this.cbSqlServerDataSourceType, auth => auth == SqlServerDataSourceType.SQLServer, new[] { SqlServerDataSourceType.UnsupportedOnX86 });
                WidgetUtils.PopulateLocalized(this.cbCachingMode, cachingMode => cachingMode == CachingMode.Default);
                WidgetUtils.PopulateLocalized(this.cbLoginMode, loginMode => loginMode == SqlServerLoginMode.SqlServerAuthentication, this.rejectedLoginModes);
                WidgetUtils.PopulateLocalized(this.cbTrustCertificate, trustCertificate => trustCertificate == DefaultBoolean.Default);

                this.chkAllowChangeUserName.Active = false;
                this.chkAutoGoOffline.Active = false;
                this.chkAllowBetaUpgrade.Active = false;
            }

            // The sub-view receives the same possibly null object, so it can apply its own
            // defaults.
            this.privateVaultView.LoadDataSource(dataSource);

            // Runs last because it reads the combo selections and entries filled above.
            this.SetControlStates();
        }

        /// <summary>
        /// Copies the form onto the object and then decides the password. The password is stored
        /// only when "always ask" is off and either the data source may save passwords or
        /// masterMode is true. Otherwise it is cleared and AlwaysAskForPassword is set. masterMode
        /// lets the temporary objects used for connection actions carry the typed password even
        /// where saving it is not allowed.
        /// </summary>
        private void SaveDataSource(SQLServerConnectionDataSource dataSource, bool masterMode)
        {
	        dataSource = (SQLServerConnectionDataSource)this.SaveDataSourceObject(dataSource);

            if (dataSource == null) return;

            if (!this.chkAlwaysAskPassword.Active && (DataSourceManager.CanSaveDataSourcePassword(this.ConnectionDataSource) || masterMode))
            {
                dataSource.Password = this.txtPassword.Password;
                dataSource.AlwaysAskForPassword = false;
            }
            else
            {
                dataSource.Password = string.Empty;
                dataSource.AlwaysAskForPassword = true;
            }

            this.privateVaultView.SaveDataSource(dataSource);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Recomputes icons, visibility and sensitivity from the current widget values. OnChanged
        /// calls it after every edit, and loading and the custom-login popover call it too.
        /// </summary>
        private void SetControlStates()
        {
            var dataSource = this.ConnectionDataSource as SQLServerConnectionDataSource;

            // These icons replace the ones LoadDataSource took from the data source, following the
            // current type selection.
            if (this.IsAzure)
            {
                this.imgGeneral.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Azure, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
                this.imgAdvanced.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Azure, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
                this.imgSettings.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Azure, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
            }
            else
            {
                this.imgGeneral.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.SQLServer, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
                this.imgAdvanced.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.SQLServer, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
                this.imgSettings.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.SQLServer, palette: ImagePaletteType.ConnectionTypeBorderList).ToPixbuf();
            }

            this.butSettings.Visible = this.LoginMode == SqlServerLoginMode.CustomLogin;

            this.txtName.Sensitive = !this.upgradeDatabaseMode;

            this.cbSqlServerDataSourceType.Sensitive = !this.upgradeDatabaseMode;
            this.txtHost.Sensitive = !this.upgradeDatabaseMode;

            var loginMode = this.LoginMode;

            // The user row is hidden for Windows and integrated Azure AD logins. The password row
            // is additionally hidden for managed identity, which keeps only the user name.
            var useUserSection = loginMode != SqlServerLoginMode.WindowsAuthentication && loginMode != SqlServerLoginMode.AzureActiveDirectoryIntegrated;

            this.lblUserName.Visible = useUserSection;
            this.txtUser.Visible = useUserSection;
            this.chkAllowChangeUserName.Visible = useUserSection;
            this.chkAllowChangeUserName.Sensitive = this.chkAlwaysAskPassword.Active || loginMode == SqlServerLoginMode.AzureActiveDirectoryManagedIdentity;

            var show = useUserSection && loginMode != SqlServerLoginMode.AzureActiveDirectoryManagedIdentity;
            this.lblPassword.Visible = show;
            this.txtPassword.Visible = show;
            // The password can be typed only when it will be stored: "always ask" is off and the
            // data source may save passwords.
            this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active && DataSourceManager.CanSaveDataSourcePassword(this.ConnectionDataSource);
            this.lblPassword.Sensitive = !this.chkAlwaysAskPassword.Active && DataSourceManager.CanSaveDataSourcePassword(this.ConnectionDataSource);
            this.chkAlwaysAskPassword.Visible = show;
            this.chkAlwaysAskPassword.Sensitive = DataSourceManager.CanSaveDataSourcePassword(this.ConnectionDataSource);

            this.chkPromptOfflineOnStartup.Sensitive = this.CachingMode != CachingMode.None;

            var enabled = this.IsReadyToConnect();
            // Database browsing is offered only for plain SQL Server. It needs a host, connection
            // readiness and no database-upgrade mode.
            this.butBrowseDatabase.Visible = this.SqlServerDataSourceType == SqlServerDataSourceType.SQLServer;
            this.txtDatabase.Sensitive = !this.upgradeDatabaseMode;
            this.butBrowseDatabase.Sensitive = (!this.upgradeDatabaseMode && !string.IsNullOrEmpty(this.txtHost.Text)) && enabled;
            var isAzure = this.IsAzure;
            // Host tests are shown only for an existing, non-Azure data source.
            this.butTestHost.Visible = dataSource != null && !isAzure;
            this.butTestHost2.Visible = dataSource != null && !isAzure;
            this.butTestHost.Sensitive = enabled && (dataSource != null && !isAzure);
            this.butTestHost2.Sensitive = enabled && (dataSource != null && !isAzure);
            this.butEmailSchema.Sensitive = enabled && dataSource != null;
            this.butCreateDatabase.Sensitive = enabled;
            // Updating and testing the database also need a database name in the form.
            this.butUpdateDatabase.Sensitive = enabled && !string.IsNullOrEmpty(this.txtDatabase.Text);
            this.butTestDatabase.Sensitive = enabled && !string.IsNullOrEmpty(this.txtDatabase.Text);

            this.butManageCache.Visible = OfflineManager.IsManageCacheSupported(this.DataSource);

            this.privateVaultView.SetControlStates();

            this.butViewUpgradeScript.Visible = SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// Shows a progress indicator around the data source's own validation and hides it in
        /// finally on every path. Returns false on failure or exception. The exception is logged
        /// and shown with the "unable to update" message. silent suppresses the success message,
        /// and showUpgrade is passed through to the data source.
        /// </summary>
        private bool ValidateDatabase(DatabaseConnectionDataSource datasource, string databaseOrSchema, bool silent = false, bool showUpgrade = false)
        {
            UIManager.ShowWaitProgress(string.Format(MsgResources.ValidatingX, databaseOrSchema));

            try
            {
                if (!datasource.ValidateDatabase(null, this.Window.ToIWindow(), showUpgrade))
                {
                    return false;
                }

                if (!silent)
                {
                    UIManager.ShowMessage(string.Format(MsgResources.XPassedBasicValidation, databaseOrSchema));
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, databaseOrSchema) + ex.Message);

                return false;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        #endregion

        #region Events

        private void OnAdvancedSettings(object sender, EventArgs args)
        {
            // Works only on an existing SQL Server data source. On OK the edited parameters are
            // written straight into that object, where the connection-string helpers read them.
            if (!(this.ConnectionDataSource is SQLServerConnectionDataSource dataSource)) return;

            using (var dlg = new DatabaseAdvancedSettingsWindow(this.availableSettings) { AdvancedSettings = dataSource.AdvancedParameters })
            {
                if (dlg.Run() == (int)ResponseType.Ok)
                {
                    dataSource.AdvancedParameters = dlg.AdvancedSettings;
                }
            }
		}

		/// <summary>
		/// Opens the Azure app settings help page through TrackingManager with the help campaign
		/// tag.
		/// </summary>
		private void OnAzureAppSettingsHelp(object sender, EventArgs args)
		{
			TrackingManager.OpenUrl("https://docs.example/redirection/azure-app-settings", TrackingManager.CampaignHelp);
		}

		/// <summary>
		/// Lists databases over the server-level connection after a successful test, and copies the
		/// chosen database_name into the field. A null table or a cancelled selection leaves the
		/// field unchanged.
		/// </summary>
		private void OnBrowseDatabase(object sender, EventArgs args)
        {
            var connectionString = GetMasterConnectionString();
            var messageConnect = new SQLServerConnectionDataSource().TestConnection(connectionString);

            if (!string.IsNullOrEmpty(messageConnect))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + messageConnect);

                return;
            }

            var table = SQLServerConnectionDataSource.GetDatabases(connectionString);

            if (table == null) return;

            ColumnBinding[] columnBindings =
            {
                new ColumnBinding
                {
                    Name = "colDatabaseName",
                    HeaderText = UIResources.lblDatabaseName,
                    DataPropertyName = "database_name",
                    Width = 250
                },
            };

            var row = UIManager.ShowSelectFromList(table, columnBindings, UIResources.gbSelectFromList_SelectDatabaseFromList, ImageResources.GetSvgLargeImage(SvgNames.SQLServer, palette: ImagePaletteType.DialogTitleBar));

            if (row == null) return;

            this.txtDatabase.Text = (string)row["database_name"];
        }

        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnCreateDatabase(object sender, EventArgs args)
        {
            this.CreateDatabase();
        }

        private void OnCustomLogin(object sender, EventArgs args)
        {
            this.popCustomLogin.Show();
        }

        /// <summary>
        /// Only the connect button commits the popover values. Any other sender, such as cancel,
        /// resets the popover entries to the committed credentials, so a discarded edit does not
        /// reappear.
        /// </summary>
        private void OnCustomLoginClose(object sender, EventArgs args)
        {
            this.popCustomLogin.Hide();

            if (sender == this.butCustomLoginConnect)
            {
                this.dbLoginUserName = this.txtCustomUsername.Text;
                this.dbLoginPassword = this.txtCustomPassword.Password.ToSecureString();
            }
            else
            {
                this.txtCustomUsername.Text = this.dbLoginUserName ?? string.Empty;
                this.txtCustomPassword.Password = this.dbLoginPassword.FromSecureString() ?? string.Empty;
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Tests the database connection under a wait cursor and returns silently if the user
        /// cancelled. Otherwise it shows the error, or sends the schema from a temporary copy built
        /// from the form.
        /// </summary>
        private void OnEmailSchema(object sender, EventArgs args)
        {
            Exception ex;

            using (new WaitCursor())
            {
                ex = SQLServerConnectionDataSource.TestDatabaseConnection(this.GetTestConnectionString());

                if (ErrorManager.IsException<UserCancelConnectionException>(ex)) return;
            }

            if (ex != null)
            {
                UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + ex.Message);

                return;
            }

            var datasource = new SQLServerConnectionDataSource();

            this.SaveDataSource(datasource, true);
            datasource.SendSchemaToSupport(this.Engine);
        }

        private void OnManageCache(object sender, EventArgs args)
        {
            ActionService.DiagnoseOfflineCache(this.ConnectionDataSource);
        }

        /// <summary>
        /// Validates everything except the name, then tests a connection to the named database. A
        /// user-cancelled connection produces no message.
        /// </summary>
        private void OnTestDataBase(object sender, EventArgs args)
        {
            if (!this.ValidateDataSource(true)) return;

            var ex = SQLServerConnectionDataSource.TestDatabaseConnection(this.GetTestConnectionString());

            if (ex == null)
            {
                UIManager.ShowMessage(MsgResources.ConnectionToTheDatabaseSuccessful);
            }
            else
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex)) return;

                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + ex.Message);
            }
        }

        /// <summary>
        /// Tests only the server-level connection, so a wrong database name does not fail this
        /// test.
        /// </summary>
        private void OnTestServer(object sender, EventArgs args)
        {
            var message = this.DataSource.TestConnection(this.GetMasterConnectionString());

            if (string.IsNullOrEmpty(message))
            {
                UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + message);
            }
        }

        /// <summary>
        /// Upgrades an existing database. It tests the server, checks that the expanded database
        /// name exists at server level, and returns without a message when no upgrade is required.
        /// It then runs the init script and upgrades silently.
        /// </summary>
        private void OnUpdateDatabase(object sender, EventArgs args)
        {
            // Holding Control skips the pre-upgrade validation below; the key state is read once,
            // at the start.
            var isControlPressed = UIService.ControlPressed;
            var dataSource = new SQLServerConnectionDataSource();
            var message = this.DataSource.TestConnection(this.GetMasterConnectionString());

            if (!string.IsNullOrEmpty(message))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + message);

                return;
            }

            try
            {
                this.SaveDataSource(dataSource, true);

                dataSource.Database = string.Empty;

                if (!SqlClientUtils.DatabaseExists(VariableManager.ExpandVariables(this.Engine, this.txtDatabase.Text), dataSource.SqlServerConnectionString))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheDatabaseDoesNotExist);
                    return;
                }

                dataSource.Database = VariableManager.ExpandVariables(this.Engine, this.txtDatabase.Text);

                if (!dataSource.Upgrader.IsUpgradeRequired)
                {
                    return;
                }

                SqlClientUtils.ExecuteNonQuery(dataSource.Upgrader.DBScriptInit, dataSource.SqlServerConnectionString);
                dataSource.SilentUpdate = true;

                // Pre-upgrade validation runs only when Control was not held and the upgrader
                // reports a database version of at least 500. It runs silently, with showUpgrade
                // true, and a failure stops the upgrade.
                if (!isControlPressed && dataSource.Upgrader.DatabaseVersion >= 500)
                {
                    if (!this.ValidateDatabase(dataSource, UIResources.lblDatabase.ToLower(), true, true)) return;
                }

                if (dataSource.Upgrader.Upgrade(true))
                {
                    UIManager.ShowMessage(string.Format(MsgResources.XUpdateSuccessful, UIResources.lblDatabase));
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIService.ShowValidationMessage(MsgResources.UnableToUpdateDatabaseCrLfCrLf + ex.Message);
            }
        }

        /// <summary>
        /// Tests and validates using a temporary copy with the database field as typed, not
        /// variable-expanded, and without the custom-login or advanced-parameter adjustments of the
        /// connection-string helpers.
        /// </summary>
        private void OnValidateDatabase(object sender, EventArgs args)
        {
            var datasource = new SQLServerConnectionDataSource();

            this.SaveDataSource(datasource, true);

            var message = this.DataSource.TestConnection(datasource.SqlServerConnectionString);

            if (!string.IsNullOrEmpty(message))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + message);

                return;
            }

            this.ValidateDatabase(datasource, UIResources.lblDatabase.ToLower());
        }
        /// <summary>
        /// Shows the full upgrade script of a temporary copy in the log viewer. masterMode is false
        /// here, as no connection is made.
        /// </summary>
        private void OnViewScript(object sender, EventArgs args)
        {
            var dataSource = new SQLServerConnectionDataSource();

            SaveDataSource(dataSource, false);

            UIManager.ShowLogFile(dataSource.Upgrader.DBScriptFullUpgrade, string.Empty, false);
        }

        #endregion
    }
}
