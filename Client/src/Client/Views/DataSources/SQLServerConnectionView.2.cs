/*
 * Edits a SQL Server or Azure SQL data source in a GTK view built from a layout file: it loads the
 * data source into the widgets, writes the widgets back into a data source, and validates them
 * before saving. Testing, browsing, creating and upgrading a database all go through a temporary
 * SQLServerConnectionDataSource filled by SaveDataSource. The connection string from that
 * temporary object either has its database cleared (the master connection) or keeps the typed
 * database (the test connection). The custom database login is kept in the dbLogin fields and
 * copied from its popover only when Connect is pressed. SetControlStates runs after loading and
 * after every change to recompute which widgets are visible and enabled.
 */
using System;
using System.Drawing;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Commands.Dialog;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UserInterface;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Image = Gtk.Image;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Helpers;
using Client.Utils;
using Client.Windows;

namespace Client.Views.DataSources
{
    public partial class SQLServerConnectionView : BgalvoTecSourceView
    {
        /// <summary>
        /// Public entry point; creates a builder from the layout file path and passes it to the
        /// private constructor, which loads the widgets from it.
        /// </summary>
        public SQLServerConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder(
            "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSources/SQLServerConnectionView.cs"))
        { }

        /// <summary>
        /// Lays out the view from its builder, adds the private vault tab after the general page
        /// and loads the data source; the password entries wrap builder objects and must exist
        /// before LoadDataSource sets them.
        /// </summary>
        private SQLServerConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SQLServerConnectionView)))
        {
            // Binds the [Builder.Object] fields and the signal handlers to this instance, so every
            // widget field below is set before any later line uses it.
            builder.Autoconnect(this);

            ConnectionDataSource = dataSource;
            // Setting keys offered in the advanced settings dialog opened by OnAdvancedSettings;
            // the dialog edits AdvancedParameters on the original data source, and the master and
            // test connection strings read from it.
            availableSettings = new[]
            {
                "LoginTimeout",
                "ConnectionTimeout",
                "CommandTimeout",
                "ConnectionStringEx",
                "ConnectionStringExFormat",
                "Encrypt",
                "PoolEnabled",
                "PoolMaxSize",
                "PoolMinSize",
                "PoolLifeTime",
                "ApplicationName",
            };

            privateVaultView = new PrivateVaultDataSourceView(dataSource);
            // Inserting at index 1 moves the tabs that were after the first page one place to the
            // right.
            notebook.InsertPage(privateVaultView, new Label { Text = UIResources.lblPrivateVault }, 1);

            // Translation runs before SetReadOnly, and both run before the password entries are
            // wrapped and the data is loaded.
            BuilderHelper.Translate(this);
            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));
            txtCustomPassword = new PasswordEntry(builder.GetRawOwnedObject("txtCustomPassword"));

            LoadDataSource(ConnectionDataSource);
        }

        /// <summary>
        /// Marks this view as the editor for SQL Server data sources.
        /// </summary>
        public override DataSourceType DataSourceType => DataSourceType.SqlServer;

        #region Constants
        /// <summary>
        /// Column 1 of each combo box model holds the enum value; the getters below read the active
        /// row from it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        #endregion // Constants

        #region Fields
        /// <summary>
        /// Key list built once in the constructor and passed unchanged to each advanced settings
        /// dialog.
        /// </summary>
        readonly string[] availableSettings;
        [Builder.Object]
        Notebook notebook;

        [Builder.Object]
        Image imgGeneral;
        [Builder.Object]
        Label lblUserName;
        [Builder.Object]
        Label lblPassword;
        [Builder.Object]
        Entry txtName;
        [Builder.Object]
        Entry txtHost;
        [Builder.Object]
        Entry txtUser;
        /// <summary>
        /// Created by hand in the constructor from the builder object, so it carries no
        /// [Builder.Object] attribute.
        /// </summary>
        PasswordEntry txtPassword;
        [Builder.Object]
        Entry txtDatabase;
        [Builder.Object]
        CheckButton chkAlwaysAskPassword;
        [Builder.Object]
        CheckButton chkAllowChangeUserName;
        [Builder.Object]
        ComboBox cbSqlServerDataSourceType;
        [Builder.Object]
        ComboBox cbLoginMode;
        [Builder.Object]
        Button butSettings;
        [Builder.Object]
        Button butBrowseDatabase;
        [Builder.Object]
        Button butTestHost2;

        [Builder.Object]
        Image imgSettings;
        [Builder.Object]
        Entry txtDepartment;
        [Builder.Object]
        CheckButton chkAutoGoOffline;
        [Builder.Object]
        ComboBox cbPingMethod;
        [Builder.Object]
        Button butTestHost;

        [Builder.Object]
        Button butCreateDatabase;
        [Builder.Object]
        Button butUpdateDatabase;
        [Builder.Object]
        Button butTestDatabase;
        [Builder.Object]
        Button butEmailSchema;
        [Builder.Object]
        Button butViewUpgradeScript;

        [Builder.Object]
        Image imgAdvanced;
        [Builder.Object]
        CheckButton chkPromptOfflineOnStartup;
        [Builder.Object]
        ComboBox cbCachingMode;
        [Builder.Object]
        SpinButton sbConnectionTimeout;
        [Builder.Object]
        SpinButton sbCommandTimeout;
        [Builder.Object]
        SpinButton sbAutoRefresh;
        [Builder.Object]
        CheckButton chkAllowBetaUpgrade;
        [Builder.Object]
        Button butManageCache;
        [Builder.Object]
        ComboBox cbTrustCertificate;
        [Builder.Object]
        ListStore storeTrustCertificate;

        [Builder.Object]
        Popover popCustomLogin;
        [Builder.Object]
        Entry txtCustomUsername;
        /// <summary>
        /// Password entry in the custom login popover, also wrapped by hand in the constructor; its
        /// text reaches dbLoginPassword only through OnCustomLoginClose.
        /// </summary>
        PasswordEntry txtCustomPassword;
        [Builder.Object]
        Button butCustomCancel;
        [Builder.Object]
        Button butCustomLoginConnect;

        // Storing SecureString on a control will trigger GTKSharp memmap seg fault during dispose
        System.Security.SecureString dbLoginPassword;
        /// <summary>
        /// Committed custom database login name; the popover's txtCustomUsername can differ from it
        /// until the Connect button is pressed.
        /// </summary>
        string dbLoginUserName;

        readonly SqlServerLoginMode[] rejectedLoginModes;
        readonly PingOnlineMethod[] rejectPings;
        /// <summary>
        /// Names rejected by ValidateDataSource as the target database, compared without regard to
        /// case, so "Master" or "TEMPDB" is refused too.
        /// </summary>
        static readonly string[] systemDatabases = new[] { "master", "tempdb", "msdb", "model" };

        TwoFactorInfo twoFactorInfo;
        PrivateVaultDataSourceView privateVaultView;

        #endregion

        /// <summary>
        /// Null when the edited data source is some other connection type; LoadDataSource then
        /// shows empty defaults.
        /// </summary>
        private SQLServerConnectionDataSource DataSource => ConnectionDataSource as SQLServerConnectionDataSource;

        /// <summary>
        /// With no active row the result is CachingMode.Default, so a blank combo box saves as the
        /// default mode.
        /// </summary>
        private CachingMode CachingMode => cbCachingMode.GetActiveIter(out var iter) ? (CachingMode)cbCachingMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : CachingMode.Default;

        /// <summary>
        /// Falls back to the enum's default value when no login mode is selected.
        /// </summary>
        private SqlServerLoginMode LoginMode => cbLoginMode.GetActiveIter(out var iter) ? (SqlServerLoginMode)cbLoginMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default;

        /// <summary>
        /// Same pattern as LoginMode: the value from column 1 of the active row, or the enum
        /// default.
        /// </summary>
        private PingOnlineMethod PingOnlineMethod => cbPingMethod.GetActiveIter(out var iter) ? (PingOnlineMethod)cbPingMethod.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default;

        /// <summary>
        /// Reads column 1, the same column as COMBOBOX_COLUMN_VALUE, and falls back to Standard
        /// with no selection.
        /// </summary>
        private SqlServerDataSourceType SqlServerDataSourceType => cbSqlServerDataSourceType.GetActiveIter(out var iter) ? (SqlServerDataSourceType)cbSqlServerDataSourceType.Model.GetValue(iter, 1) : SqlServerDataSourceType.Standard;

        /// <summary>
        /// Reads the value straight from the backing list store rather than through the combo box
        /// model, and falls back to No.
        /// </summary>
        private DefaultBoolean TrustCertificate => cbTrustCertificate.GetActiveIter(out var iter) ? (DefaultBoolean)storeTrustCertificate.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.No;

        /// <summary>
        /// Drives the Azure icons, hides the host test buttons and picks the Azure path in
        /// CreateDatabase.
        /// </summary>
        private bool IsAzure => this.SqlServerDataSourceType == SqlServerDataSourceType.Azure;

        public override void Save()
        {
            // The clone keeps the values from before the save so OfflineCacheDirty can compare
            // them with the new values.
            var oldToken = DataSource.Clone();

            // masterMode false means the password is kept only if policy allows saving it and
            // always-ask is off.
            SaveDataSource(DataSource, false);

            DataSource.OfflineCacheDirty(oldToken);
        }

        public override BaseConnectionDataSource SaveDataSourceObject(BaseConnectionDataSource dataSource)
        {
            // Returns null for any other data source type; SaveDataSource then stops without
            // touching the password.
            if (!(dataSource is SQLServerConnectionDataSource sqlServerConnectionDataSource)) return null;

            sqlServerConnectionDataSource.Name = txtName.Text;

            sqlServerConnectionDataSource.Server = txtHost.Text;
            sqlServerConnectionDataSource.Database = txtDatabase.Text;
            sqlServerConnectionDataSource.LoginMode = LoginMode;
            sqlServerConnectionDataSource.User = txtUser.Text;

            sqlServerConnectionDataSource.AutoGoOffline = chkAutoGoOffline.Active;
            sqlServerConnectionDataSource.PingOnlineMethod = PingOnlineMethod;

            sqlServerConnectionDataSource.CachingMode = CachingMode;
            sqlServerConnectionDataSource.TrustServerCertificateMode = TrustCertificate;

            // The offline mode follows the caching mode: CachingMode.None gives OfflineMode.None,
            // and any other mode gives OfflineMode.Enabled.
            sqlServerConnectionDataSource.OfflineMode = CachingMode == CachingMode.None ? OfflineMode.None : OfflineMode.Enabled;
            sqlServerConnectionDataSource.PromptForOfflineMode = chkPromptOfflineOnStartup.Active;

            sqlServerConnectionDataSource.Timeout = sbConnectionTimeout.ValueAsInt;
            sqlServerConnectionDataSource.CommandTimeout = sbCommandTimeout.ValueAsInt;
            sqlServerConnectionDataSource.AutoRefreshInterval = sbAutoRefresh.ValueAsInt;

            sqlServerConnectionDataSource.SqlServerDataSourceType = this.SqlServerDataSourceType;
            sqlServerConnectionDataSource.UserNameEditable = chkAllowChangeUserName.Active;
            sqlServerConnectionDataSource.AllowBetaDatabaseUpgrade = chkAllowBetaUpgrade.Active;

            // Custom DB login credential
            sqlServerConnectionDataSource.DBLoginUserName = dbLoginUserName;
            // Takes the committed dbLogin fields, not the popover entries, so edits in the popover
            // that were not confirmed with Connect are not saved.
            sqlServerConnectionDataSource.DBLoginPassword = dbLoginPassword.FromSecureString();

            // Splits on semicolons: "Sales;IT" becomes ["Sales", "IT"], and an empty box gives an
            // empty array rather than one empty entry.
            sqlServerConnectionDataSource.Filters.Departments = string.IsNullOrEmpty(txtDepartment.Text) ? ArrayUtils.Empty : txtDepartment.Text.Split(';');

            return sqlServerConnectionDataSource;
        }

        public override bool ValidateDataSource()
        {
            // Full validation, including the name check that the database test skips.
            return this.ValidateDataSource(false);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows one error message;
        /// skipName lets the database test run on a data source that has no name yet.
        /// </summary>
        public bool ValidateDataSource(bool skipName)
        {
            if (!skipName && string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtDatabase.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDatabaseNameIsRequired);
                return false;
            }

            // The name is compared as typed, before any variable expansion, against each reserved
            // system name.
            if (systemDatabases.Any(d => string.Compare(txtDatabase.Text, d, StringComparison.OrdinalIgnoreCase) == 0))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisDatabaseIsASystemReservedDatabase);
                return false;
            }

            // These three modes get their identity from the environment or a device code, so the
            // user name and password checks below do not apply.
            var hasSSPDefault = this.LoginMode == SqlServerLoginMode.Sspi || this.LoginMode == SqlServerLoginMode.AzureAuthenticationActiveDirectoryDefault || this.LoginMode == SqlServerLoginMode.AzureAuthenticationActiveDirectoryDeviceCode;

            // Check username if not Windows Authentication
            if (!hasSSPDefault && string.IsNullOrEmpty(txtUser.Text) && !chkAllowChangeUserName.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // Check password if not asking for password
            if (!chkAlwaysAskPassword.Active && !hasSSPDefault && this.LoginMode != SqlServerLoginMode.AzureAuthenticationActiveDirectoryDeviceCode &&
                string.IsNullOrEmpty(txtPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            // Check the DB login credential if Custom login mode is set
            if (this.LoginMode == SqlServerLoginMode.Custom)
            {
                // Uses the committed custom login, so a name typed in the popover without pressing
                // Connect does not satisfy this check.
                if (string.IsNullOrEmpty(dbLoginUserName) || dbLoginPassword.IsNullOrEmpty())
                {
                    UIManager.ShowErrorMessage(MsgResources.DatabaseLoginUsernameAndPasswordArerequiredWhenUsingCustomLogin);
                    return false;
                }
            }

            // The private vault tab validates its own fields; on failure the notebook switches to
            // page index 3 so the user sees the tab.
            if (!privateVaultView.ValidateDataSource())
            {
                notebook.Page = 3;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the user cancels the Azure creation dialog, and true after the
        /// database is created with the dialog's size, edition and service objective.
        /// </summary>
        bool CreateAzureDatabase(SQLServerConnectionDataSource sqlServerConnectionDataSource)
        {
            using var dialog = new DataSourceAzureDatabaseCreationWindow();

            // Cancelling stops here, and CreateDatabase then returns without creating anything.
            if (dialog.Run() != (int)ResponseType.Ok)
                return false;

            // ReSharper disable once PossibleNullReferenceException
            SqlClientUtils.CreateAzureDatabase(VariableManager.ExpandVariables(txtDatabase.Text), sqlServerConnectionDataSource.SqlServerConnectionString, dialog.MaxSize, dialog.Edition,
                dialog.ServiceObjective);

            return true;
        }

        /// <summary>
        /// Creates and initializes a new database: test the server, get a name, confirm the
        /// settings, check the name, create the database (Azure or standard), run the init script,
        /// upgrade the schema, and apply the chosen settings.
        /// </summary>
        private void CreateDatabase()
        {
            // TestConnection returns error text, and an empty string means the server answered;
            // the variable holds that text, not a connection string.
            var masterConnectionString = DataSource.TestConnection(GetMasterConnectionString());

            // Variables in the typed name are expanded, so the database is created under the
            // expanded name.
            var databaseName = VariableManager.ExpandVariables(txtDatabase.Text);

            if (!string.IsNullOrEmpty(masterConnectionString))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + masterConnectionString);
                return;
            }

            // With no name typed, a name dialog runs and its result is written back to
            // txtDatabase, which the later SaveDataSource calls read.
            if (string.IsNullOrEmpty(databaseName))
            {
                using (var newNameWindow = new NewNameWindow
                {
                    HeaderTitle = StaticResources.SQLServer,
                    HeaderImage = ImageResources.RibbonDataSourcesLarge.ToPixbuf(),
                    Label = UIResources.lblDatabaseName + ":"
                })
                {
                    if (newNameWindow.Run() != (int)ResponseType.Ok)
                        return;

                    txtDatabase.Text = newNameWindow.NewName;
                    databaseName = newNameWindow.NewName;
                }
            }

            var createDatabaseSettings = new CreateDatabaseSettings();
            using (var dialog = new CreateDatabaseWindow(createDatabaseSettings))
            {
                // Only the Apply response its OK button sends goes on; closing the window aborts.
                if (dialog.Run() != (int)ResponseType.Apply)
                    return;
            }

            // Rejects names that contain characters not valid in file names; the message lists
            // those characters for the user.
            if (!string.IsNullOrEmpty(databaseName) && databaseName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
            {
                var invalidChars = "<, >, :, \", /, \\, |, ?, *";
                UIManager.ShowValidationMessage(string.Format(MsgResources.DatabaseNameContainsInvalidCharactersX, invalidChars));
                return;
            }

            // Temporary data source with the database cleared, so its connection string targets
            // the server and not the database being created.
            var dataSourceWithMaster = new SQLServerConnectionDataSource();
            SaveDataSource(dataSourceWithMaster, true);
            dataSourceWithMaster.Database = string.Empty;

            try
            {
                // Stops with a message if a database with this name already exists on the server.
                if (SqlClientUtils.DatabaseExists(databaseName, GetMasterConnectionString()))
                {
                    UIManager.ShowValidationMessage(MsgResources.DatabaseAlreadyExists);
                    return;
                }

                if (this.IsAzure)
                {
                    if (this.CreateAzureDatabase(dataSourceWithMaster) == false)
                    {
                        return;
                    }

                    // Azure databases come online after a delay, so a wait indicator stays up
                    // while readiness is polled.
                    UIManager.ShowWaitProgress(MsgResources.CreatingDatabase + "...");

                    try
                    {
                        var databaseConnectionString = SqlClientUtils.ChangeConnectionStringDatabase(dataSourceWithMaster.SqlServerConnectionString, databaseName);

                        // Polls once a second for up to 90 attempts, about a minute and a half,
                        // then continues whether or not the database reported ready.
                        for (var timeout = 0; timeout < 90; timeout++)
                        {
                            if (SqlClientUtils.CheckAzureDatabaseReady(databaseName, databaseConnectionString))
                            {
                                break;
                            }

                            UIManager.Sleep(1000);
                        }
                    }
                    finally
                    {
                        // The finally block hides the wait indicator even when a poll throws.
                        UIManager.HideWaitProgress();
                    }
                }
                else
                {
                    SqlClientUtils.CreateDatabase(databaseName, dataSourceWithMaster.SqlServerConnectionString);

                    // A one-second pause after creating the standard database, before it is used.
                    UIManager.Sleep(1000);
                }

                // Saving again copies txtDatabase back into Database, which was cleared above, so
                // the init script and the upgrade run against the new database.
                SaveDataSource(dataSourceWithMaster, true);

                // The init script runs before the upgrader, so the upgrade starts from an
                // initialized database.
                SqlClientUtils.ExecuteNonQuery(dataSourceWithMaster.Upgrader.DBScriptInit, dataSourceWithMaster.SqlServerConnectionString);

                dataSourceWithMaster.SilentUpdate = true;

                // Settings are applied and success is reported only if the upgrade returns true.
                if (dataSourceWithMaster.Upgrader.Upgrade(true))
                {
                    dataSourceWithMaster.ApplyCreateDatabaseSettings(DataSource.Engine, createDatabaseSettings, dataSourceWithMaster.SqlServerConnectionString);

                    UIManager.ShowMessage(MsgResources.DatabaseCreationSuccessful);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowValidationMessage(MsgResources.UnableToCreateDatabaseCrLfCrLf + ex.Message);
            }
        }

        /// <summary>
        /// Builds a connection string to the server itself: the current fields with the database
        /// cleared, the custom login in place of the user in Custom mode, and the original advanced
        /// parameters minus failover lines.
        /// </summary>
        private string GetMasterConnectionString()
        {

            var dataSource = new SQLServerConnectionDataSource();
            SaveDataSource(dataSource, true);

            dataSource.Database = string.Empty;
            // The typed password also goes into ConnectionPassword, besides what SaveDataSource
            // stored in Password.
            dataSource.ConnectionPassword = StringUtils.ToSecureString(txtPassword.Password);

            // In Custom mode, the committed custom database login replaces the user name and
            // password for this connection.
            if (this.LoginMode == SqlServerLoginMode.Custom)
            {
                dataSource.User = this.dbLoginUserName;
                dataSource.Password = this.dbLoginPassword.FromSecureString();
            }

            // With no original SQL Server data source there are no advanced parameters to copy, so
            // the string is built as is.
            if (!(ConnectionDataSource is SQLServerConnectionDataSource originalDataSource))
                return dataSource.SqlServerConnectionString;

            var lines = originalDataSource.AdvancedParameters.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Lines whose upper-cased text starts with FAILOVER are dropped: "Failover
            // Partner=b\nEncrypt=True" keeps only "Encrypt=True".
            dataSource.AdvancedParameters = StringUtils.Concat(lines.Where(item => !item.ToUpper().StartsWith("FAILOVER")).ToArray(), "\n");

            return dataSource.SqlServerConnectionString;
        }

        /// <summary>
        /// Like GetMasterConnectionString, but keeps the expanded database name and copies every
        /// advanced parameter, failover lines included.
        /// </summary>
        private string GetTestConnectionString()
        {
            var dataSource = new SQLServerConnectionDataSource();

            SaveDataSource(dataSource, true);
            dataSource.Database = VariableManager.ExpandVariables(txtDatabase.Text);
            dataSource.ConnectionPassword = StringUtils.ToSecureString(txtPassword.Password);

            if (this.LoginMode == SqlServerLoginMode.Custom)
            {
                dataSource.User = this.dbLoginUserName;
                dataSource.Password = this.dbLoginPassword.FromSecureString();
            }

            if (ConnectionDataSource is SQLServerConnectionDataSource originalDataSource) dataSource.AdvancedParameters = originalDataSource.AdvancedParameters;

            return dataSource.SqlServerConnectionString;
        }

        /// <summary>
        /// A host is always required; the user/password modes also need a user, a password and
        /// always-ask off, Custom needs a committed custom login, and every other mode needs only
        /// the host.
        /// </summary>
        private bool IsReadyToConnect()
        {
            var isReady = !string.IsNullOrEmpty(txtHost.Text);

            if (!isReady)
                return false;

            switch (this.LoginMode)
            {
                case SqlServerLoginMode.UserPassword:
                case SqlServerLoginMode.AzureAuthenticationActiveDirectoryPassword:
                    // Example: UserPassword mode with user "sa" and a password but always-ask
                    // checked gives false, because nothing can be tested without the password at
                    // hand.
                    isReady = !string.IsNullOrEmpty(txtUser.Text)
                        && !string.IsNullOrEmpty(txtPassword.Password)
                        && !chkAlwaysAskPassword.Active;
                    break;

                case SqlServerLoginMode.Custom:
                    isReady = !string.IsNullOrEmpty(dbLoginUserName) && !dbLoginPassword.IsNullOrEmpty();
                    break;
            }

            return isReady;
        }

        /// <summary>
        /// Loads the data source into the widgets, or sets defaults when it is not a SQL Server
        /// data source, then loads the private vault tab and recomputes widget states.
        /// </summary>
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            // These icons are replaced again in SetControlStates with the SQL Server or Azure icon
            // chosen by the selected type.
            imgGeneral.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();
            imgAdvanced.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();
            imgSettings.Pixbuf = connectionDataSource.ImageLarge.ToPixbuf();

            var dataSource = DataSource;
            if (dataSource != null)
            {
                txtName.Text = dataSource.Name;

                txtHost.Text = dataSource.Server;
                txtDatabase.Text = dataSource.Database;
                txtUser.Text = dataSource.User;
                chkAlwaysAskPassword.Active = dataSource.AlwaysAskForPassword;
                txtPassword.Password = dataSource.Password;

                
                // The committed custom login and the popover entries start equal;
                // OnCustomLoginClose keeps them in step afterwards.
                dbLoginUserName = dataSource.DBLoginUserName;
                dbLoginPassword = StringUtils.ToSecureString(dataSource.DBLoginPassword);
                txtCustomUsername.Text = dbLoginUserName ?? string.Empty;

                txtCustomPassword.Password = dbLoginPassword.FromSecureString();

                WidgetUtils.PopulateLocalized(cbPingMethod, (PingOnlineMethod value) => value == dataSource.PingOnlineMethod, rejectPings);
                chkPromptOfflineOnStartup.Active = dataSource.PromptForOfflineMode;

                sbConnectionTimeout.Value = dataSource.Timeout;
                sbCommandTimeout.Value = dataSource.CommandTimeout;
                sbAutoRefresh.Value = dataSource.AutoRefreshInterval;

                WidgetUtils.PopulateLocalized(cbCachingMode, (CachingMode value) => value == dataSource.CachingMode);
                // Selects by integer value, 1 when SqlAzure is set and 0 otherwise, and passes
                // Azure_IaaS in the list argument.
                WidgetUtils.PopulateLocalized(cbSqlServerDataSourceType, (SqlServerDataSourceType value) => (int)value == (dataSource.SqlAzure ? 1 : 0),
                    new[] { SqlServerDataSourceType.Azure_IaaS, });
                WidgetUtils.PopulateLocalized(cbTrustCertificate, (DefaultBoolean value) => value == dataSource.TrustServerCertificateMode);


                if (dataSource.SqlAzure)
                {
                    (cbLoginMode.Model as ListStore)?.Clear();
                    // For Azure, Sspi is passed in the list argument in place of
                    // rejectedLoginModes.
                    WidgetUtils.PopulateLocalized(cbLoginMode, value => value == dataSource.LoginMode, new[]
                    {
                        SqlServerLoginMode.Sspi
                    });
                }

                else
                {
                    (cbLoginMode.Model as ListStore)?.Clear();
                    WidgetUtils.PopulateLocalized(cbLoginMode, value => value == dataSource.LoginMode, rejectedLoginModes);
                }

                
                chkAllowChangeUserName.Active = dataSource.UserNameEditable;
                chkAutoGoOffline.Active = dataSource.AutoGoOffline;

                txtDepartment.Text = !ArrayUtils.IsNullOrEmpty(dataSource.Filters.Departments) ?
                        ExtensionUtils.Aggregate(dataSource.Filters.Departments, (p, n) => p + ";" + n, string.Empty) : string.Empty;

                chkAllowBetaUpgrade.Active = dataSource.AllowBetaDatabaseUpgrade;
            }
            else
            {
                // Defaults for a new data source: empty fields, always-ask from policy, ping
                // method Ping, 30 and 60 second timeouts, and no auto refresh.
                txtName.Text = string.Empty;

                txtHost.Text = string.Empty;
                txtDatabase.Text = string.Empty;
                txtPassword.Password = string.Empty;
                txtUser.Text = string.Empty;
                // A new data source starts with always-ask set from policy instead of unchecked.
                chkAlwaysAskPassword.Active = PolicyManager.AllowRDPLocalPasswordPolicy;

                WidgetUtils.PopulateLocalized(cbPingMethod, (value) => value == PingOnlineMethod.Ping, rejectPings);
                chkPromptOfflineOnStartup.Active = false;

                sbConnectionTimeout.Value = 30;
                sbCommandTimeout.Value = 60;
                sbAutoRefresh.Value = 0;

                WidgetUtils.PopulateLocalized(cbSqlServerDataSourceType, (value) => value == SqlServerDataSourceType.Standard,
                    new[]
                    {
                        SqlServerDataSourceType.Azure_IaaS
                    });
                WidgetUtils.PopulateLocalized(cbCachingMode, (CachingMode value) => value == CachingMode.Default);

                WidgetUtils.PopulateLocalized(cbLoginMode, value => value == SqlServerLoginMode.UserPassword, rejectedLoginModes);
                WidgetUtils.PopulateLocalized(cbTrustCertificate, (DefaultBoolean value) => value == DefaultBoolean.No);

                chkAllowChangeUserName.Active = false;
                chkAutoGoOffline.Active = false;
                chkAllowBetaUpgrade.Active = false;
            }

            // Called with whatever DataSource gave, null included, so the vault tab also resets
            // for a new data source.
            privateVaultView.LoadDataSource(dataSource);

            // Must run last, since widget visibility depends on the login mode and type that were
            // just selected.
            SetControlStates();
        }
        /// <summary>
        /// Writes the fields into dataSource, then stores the typed password or clears it, then
        /// saves the vault tab; masterMode true keeps the password even where policy forbids saving
        /// it, so temporary connections can log in.
        /// </summary>
        private void SaveDataSource(SQLServerConnectionDataSource dataSource, bool masterMode)
        {
            // The cast gets back the same object; a non-SQL Server argument gives null and ends
            // the method.
            dataSource = (SQLServerConnectionDataSource)SaveDataSourceObject(dataSource);

            if (dataSource == null) return;

            // public database view have a simple boolean value dealing with human assisted password save
            if (!chkAlwaysAskPassword.Active && (DataSourceManager.CanSaveDataSourcePassword(this.ConnectionDataSource) || masterMode == true))
            {
                dataSource.Password = txtPassword.Password;
                dataSource.AlwaysAskForPassword = false;
            }
            else
            {
                dataSource.Password = string.Empty;
                dataSource.AlwaysAskForPassword = true;
            }

            privateVaultView.SaveDataSource(dataSource);
        }

        /// <summary>
        /// Recomputes icons, visibility and enabled state from the current widgets; it runs after
        /// loading, after each change and after the custom login popover closes.
        /// </summary>
        private void SetControlStates()
        {
            var dataSource = ConnectionDataSource as SQLServerConnectionDataSource;

            if (this.IsAzure)
            {
                imgGeneral.Pixbuf = ImageResources.DataSourceAzureLarge.ToPixbuf();
                imgAdvanced.Pixbuf = ImageResources.DataSourceAzureLarge.ToPixbuf();
                imgSettings.Pixbuf = ImageResources.DataSourceAzureLarge.ToPixbuf();
            }
            else
            {
                imgGeneral.Pixbuf = ImageResources.DataSourceSQLServerLarge.ToPixbuf();
                imgAdvanced.Pixbuf = ImageResources.DataSourceSQLServerLarge.ToPixbuf();
                imgSettings.Pixbuf = ImageResources.DataSourceSQLServerLarge.ToPixbuf();
            }

            // The custom login button appears only in Custom mode.
            butSettings.Visible = LoginMode == SqlServerLoginMode.Custom;

            // upgradeDatabaseMode locks the name, type, host and database fields.
            txtName.Sensitive = !upgradeDatabaseMode;
            cbSqlServerDataSourceType.Sensitive = !upgradeDatabaseMode;
            txtHost.Sensitive = !upgradeDatabaseMode;

            // Unlike the check in ValidateDataSource, device code is not included here, so device
            // code mode still shows the user name.
            var hasSSPDefault = this.LoginMode == SqlServerLoginMode.Sspi || this.LoginMode == SqlServerLoginMode.AzureAuthenticationActiveDirectoryDefault;

            lblUserName.Visible = !hasSSPDefault;
            txtUser.Visible = !hasSSPDefault;
            chkAllowChangeUserName.Visible = !hasSSPDefault;
            // The user name option is enabled only when the password is asked each time or device
            // code login is used.
            chkAllowChangeUserName.Sensitive = chkAlwaysAskPassword.Active || this.LoginMode == SqlServerLoginMode.AzureAuthenticationActiveDirectoryDeviceCode;

            var hasUserPassword = !hasSSPDefault && this.LoginMode != SqlServerLoginMode.AzureAuthenticationActiveDirectoryDeviceCode;

            lblPassword.Visible = hasUserPassword;
            txtPassword.Visible = hasUserPassword;
            // Password entry and label are enabled only when always-ask is off and policy allows
            // saving the password.
            txtPassword.Sensitive = !chkAlwaysAskPassword.Active && DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource);
            lblPassword.Sensitive = !chkAlwaysAskPassword.Active && DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource);
            chkAlwaysAskPassword.Visible = hasUserPassword;
            chkAlwaysAskPassword.Sensitive = DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource);

            chkPromptOfflineOnStartup.Sensitive = this.CachingMode != CachingMode.None;

            // Computed once and used by all the action buttons below.
            bool isReady = this.IsReadyToConnect();

            // Database browsing is offered only for the Standard type.
            butBrowseDatabase.Visible = (SqlServerDataSourceType == SqlServerDataSourceType.Standard);
            txtDatabase.Sensitive = !upgradeDatabaseMode;
            butBrowseDatabase.Sensitive = !upgradeDatabaseMode && !string.IsNullOrEmpty(txtHost.Text) && isReady;

            var isAzure = IsAzure;

            // Host test buttons are hidden for Azure and when no SQL Server data source is being
            // edited.
            butTestHost.Visible = dataSource != null && !isAzure;
            butTestHost2.Visible = dataSource != null && !isAzure;
            butTestHost.Sensitive = isReady && dataSource != null && !isAzure;
            butTestHost2.Sensitive = isReady && dataSource != null && !isAzure;
            butEmailSchema.Sensitive = isReady && dataSource != null;
            butCreateDatabase.Sensitive = isReady;

            // Updating and testing also need a database name.
            butUpdateDatabase.Sensitive = isReady && !string.IsNullOrEmpty(txtDatabase.Text);
            butTestDatabase.Sensitive = isReady && !string.IsNullOrEmpty(txtDatabase.Text);

            butManageCache.Visible = OfflineManager.IsManageCacheSupported(DataSource);

            // handle private database vault
            privateVaultView.SetControlStates();

            // The upgrade script viewer is shown only on a development computer.
            butViewUpgradeScript.Visible = SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// Runs the data source's own database validation behind a wait indicator; silent drops the
        /// success message, and showUpgrade is passed through to that validation.
        /// </summary>
        private bool ValidateDatabase(DatabaseConnectionDataSource datasource, string databaseOrSchema, bool silent = false, bool showUpgrade = false)
        {
            UIManager.ShowWaitProgress(string.Format(MsgResources.ValidatingX, databaseOrSchema));
            try
            {

                // A false result returns without a message here; any exception is logged and shown
                // below.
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
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                UIManager.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, databaseOrSchema) + exception.Message);
                return false;
            }
            finally
            {
                // The finally block hides the indicator after success, failure and exceptions
                // alike.
                UIManager.HideWaitProgress();
            }
        }

        #region Event Handlers
        /// <summary>
        /// Edits the advanced parameters of the original data source in place, so the change
        /// applies at once and is used by the next master or test connection string.
        /// </summary>
        void OnAdvancedSettings(object sender, EventArgs args) {
            var dataSource = ConnectionDataSource as SQLServerConnectionDataSource;

            if (dataSource == null) return;

            using (var dialog = new DatabaseAdvancedSettingsWindow(availableSettings) { AdvancedSettings = dataSource.AdvancedParameters })
            {
                // Only OK writes the settings back; any other response leaves them unchanged.
                if (dialog.Run() == (int)ResponseType.Ok)
                {
                    dataSource.AdvancedParameters = dialog.AdvancedSettings;
                }
            }

        }

        /// <summary>
        /// Opens the help page through the tracking manager with the help campaign.
        /// </summary>
        void OnAzureAppSettingsHelp(object sender, EventArgs args) {
            TrackingManager.OpenUrl("https://redirect.example/redirection/8aeef957-e3ec-47fc-8c3a-fa305865cb7a", TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Lists the server's databases and writes the selected name into txtDatabase.
        /// </summary>
        void OnBrowseDatabase(object sender, EventArgs args) {
            var masterConnectionString = GetMasterConnectionString();

            // The server is tested on a fresh data source, and an empty result means the
            // connection worked.
            var exception = new SQLServerConnectionDataSource().TestConnection(masterConnectionString);

            if (!String.IsNullOrEmpty(exception))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + exception);
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            var dataTable = SQLServerConnectionDataSource.GetDatabases(masterConnectionString);

            // A null table ends the browse without a message.
            if (dataTable == null) return;

            var columns = new[]
            {
                new ColumnBinding {Name = "colDatabaseName", HeaderText = UIResources.lblDatabaseName, DataPropertyName = "database_name", Width = 250}
            };

            var row = UIManager.ShowSelectFromList(dataTable, columns, UIResources.gbSelectFromList_SelectDatabaseFromList, ImageResources.GetSvgLargeImage(SvgNames.SQLServer, ImagePaletteType.Palette11));

            // ReSharper disable once PossibleNullReferenceException
            if (row == null) return;

            txtDatabase.Text = (string)row["database_name"];
        }

        void OnChanged(object sender, EventArgs args) {
            // Shared change handler so readiness and visibility follow every edit.
            SetControlStates();
        }

        void OnCreateDatabase(object sender, EventArgs args) {
            CreateDatabase();
        }

        /// <summary>
        /// Opens the custom login popover; its entries are committed or rolled back in
        /// OnCustomLoginClose.
        /// </summary>
        void OnCustomLogin(object sender, EventArgs args)
        {
            popCustomLogin.Show();
        }

        void OnCustomLoginClose(object sender, EventArgs args)
        {
            popCustomLogin.Hide();
            // Only the Connect button commits the popover entries; any other closing sender
            // restores them from the committed values, discarding the edits.
            if (sender == this.butCustomLoginConnect)
            {
                //update the information
                this.dbLoginUserName = this.txtCustomUsername.Text;
                this.dbLoginPassword = StringUtils.ToSecureString(this.txtCustomPassword.Password);
            }
            else
            {
                this.txtCustomUsername.Text = dbLoginUserName ?? string.Empty;
                this.txtCustomPassword.Password = this.dbLoginPassword.FromSecureString() ?? string.Empty;
            }

            // The custom login affects readiness in Custom mode, so button states are recomputed.
            SetControlStates();
        }

        /// <summary>
        /// Tests the database connection under a wait cursor, then sends the schema of a
        /// master-mode copy of the current fields.
        /// </summary>
        void OnEmailSchema(object sender, EventArgs args) {
            Exception exception;

            using (new WaitCursor())
            {
                exception = SQLServerConnectionDataSource.TestDatabaseConnection(GetTestConnectionString());

                // A connection cancelled by the user ends the handler with no message.
                if (ErrorManager.IsException<UserCancelConnectionException>(exception))
                    return;
            }

            if (exception != null)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + exception.Message);
                return;
            }

            var dataSource = new SQLServerConnectionDataSource();
            // Master mode, so the password is kept for this temporary object even where policy
            // forbids saving it.
            SaveDataSource(dataSource, true);

            dataSource.SendSchemaToSupport();
        }

        /// <summary>
        /// Hands the original data source to the offline cache diagnostics.
        /// </summary>
        void OnManageCache(object sender, EventArgs args) {
            Kernel.ActionService.DiagnoseOfflineCache(this.ConnectionDataSource);
        }
        void OnTestDataBase(object sender, EventArgs args) {
            // Validates everything except the name, so an unnamed data source can still be tested.
            if (!ValidateDataSource(true))
                return;

            var exception = SQLServerConnectionDataSource.TestDatabaseConnection(GetTestConnectionString());

            if (exception == null)
            {
                UIManager.ShowMessage(MsgResources.ConnectionToTheDatabaseSuccessful);
                return;
            }

            // A connection cancelled by the user gives no error message.
            if (ErrorManager.IsException<UserCancelConnectionException>(exception))
                return;

            UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + exception.Message);
        }
        /// <summary>
        /// Tests only the server connection, not the database.
        /// </summary>
        void OnTestServer(object sender, EventArgs args)
        {
            var exception = DataSource.TestConnection(GetMasterConnectionString());

            if (String.IsNullOrEmpty(exception))
            {
                UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + exception);
            }
        }
        void OnUpdateDatabase(object sender, EventArgs args)
        {
            // Holding Control while clicking skips the validation below for databases at version
            // 500 or higher.
            bool keepBetaUpgrade = Kernel.UIService.ControlPressed;

            // Temporary object; the master connection is tested on the original data source first.
            var dataSource = new SQLServerConnectionDataSource();
            var error = DataSource.TestConnection(GetMasterConnectionString());

            if (!string.IsNullOrEmpty(error))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + error);
                return;
            }

            try
            {
                SaveDataSource(dataSource, true);
                dataSource.Database = string.Empty;

                if (!SqlClientUtils.DatabaseExists(VariableManager.ExpandVariables(txtDatabase.Text), dataSource.SqlServerConnectionString))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheDatabaseDoesNotExist);
                    return;
                }

                dataSource.Database = VariableManager.ExpandVariables(txtDatabase.Text);

                // Returns quietly when the database is already current.
                if (!dataSource.Upgrader.IsUpgradeRequired)
                    return;

                SqlClientUtils.ExecuteNonQuery(dataSource.Upgrader.DBScriptInit, dataSource.SqlServerConnectionString);

                dataSource.SilentUpdate = true;

                // Example: version 520 without Control held is validated silently with the upgrade
                // shown, and a failed validation stops before the upgrade.
                if (!keepBetaUpgrade && dataSource.Upgrader.DatabaseVersion >= 500)
                {
                    if (!this.ValidateDatabase(dataSource, UIResources.lblDatabase.ToLower(), true, true))
                    {
                        return;
                    }
                }

                // Success is reported only when the upgrade returns true.
                if (dataSource.Upgrader.Upgrade(true))
                {
                    UIManager.ShowMessage(string.Format(MsgResources.XUpdateSuccessful, UIResources.lblDatabase));
                }
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                Kernel.UIService.ShowValidationMessage(MsgResources.UnableToUpdateDatabaseCrLfCrLf + exception.Message);
            }
        }

        /// <summary>
        /// Tests the full connection, database included, and runs validation with a success
        /// message.
        /// </summary>
        void OnValidateDatabase(object sender, EventArgs args) {
            var myDataSource = new SQLServerConnectionDataSource();
            SaveDataSource(myDataSource, true);

            // The test runs on the original data source but uses the connection string of the
            // temporary object.
            var error = DataSource.TestConnection(myDataSource.SqlServerConnectionString);

            if (!String.IsNullOrEmpty(error))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + error);
                return;
            }

            this.ValidateDatabase(myDataSource, UIResources.lblDatabase.ToLower(), false, false);
        }
        #endregion

        /// <summary>
        /// Builds a data source in normal save mode and shows its full upgrade script in the log
        /// viewer.
        /// </summary>
        void OnViewScript(object sender, EventArgs args) {
            var myDataSource = new SQLServerConnectionDataSource();
            SaveDataSource(myDataSource, false);

            UIManager.ShowLogFile(myDataSource.Upgrader.DBScriptFullUpgrade);
        }
    }
}
