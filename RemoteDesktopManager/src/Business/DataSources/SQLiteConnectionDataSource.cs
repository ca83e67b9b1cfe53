/*
 * Connects the application's entry store to a local SQLite file and creates or upgrades that
 * file's schema on first use. Initialize runs InitializeDatabase, which makes the file if it is
 * missing, skips setup if a Connections table already answers, and otherwise runs the init script
 * and the upgrader. The ConnectionString getter sits on every database path and may open password
 * dialogs; it caches the accepted password in ConnectionPassword so later calls stay quiet. The
 * file's own encryption password is kept apart from the shared passphrase set through the security
 * provider. The stored file password is saved only in encrypted form, in SafePassword.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Cryptography;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using System.Data.SQLite;
using System.Security.Cryptography.X509Certificates;
using Daldevel.Protocols;
using LicenseManager = Daldevel.RemoteDesktopManager.Managers.LicenseManager;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Local, file-based data source. Settings are XML-serialized, so only public read/write
    /// members without XmlIgnore persist, such as Database, SafePassword and RequiresPassword.
    /// </summary>
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public sealed class SQLiteConnectionDataSource : DatabaseConnectionDataSource, ISQLiteDataSource
    {
        /// <summary>
        /// Set once InitializeDatabase has found or built the schema. It stays false after an empty
        /// path or a failure, so the next Initialize tries again.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Latches after the first creation error, so a failing file logs and shows its message
        /// once per instance instead of on every Initialize.
        /// </summary>
        private bool unableToCreateDatabaseErrorShow;

        /// <summary>
        /// Used when the file does not exist yet, so the user picks a new password through the
        /// change-password dialog. Cancel throws UserCancelConnectionException, which
        /// InitializeDatabase catches and ends quietly.
        /// </summary>
        private static string ManagePassword()
        {
            ISQLiteLoginResult loginResult = UIService.ShowSQLiteChangePassword(true);
            if (loginResult.Cancel)
            {
                throw new UserCancelConnectionException();
            }

            return loginResult.Password;
        }

        /// <summary>
        /// Used for an existing file. Cancel throws the same exception as ManagePassword so the
        /// caller's loop is abandoned.
        /// </summary>
        private static string PromptPassword()
        {
            ISQLiteLoginResult loginResult = UIService.ShowSQLiteLogin();
            if (loginResult.Cancel)
            {
                throw new UserCancelConnectionException();
            }

            return loginResult.Password;
        }

        /// <summary>
        /// The tables a new file gets: the data source's own row (its schema version, the cache ID a load
        /// compares, new whenever an entry is added, saved or deleted, and its settings), the entries, their
        /// attachments and to-dos, their log and history, with the columns their load, save and delete read and write.
        /// </summary>
        private const string SchemaScript = @"
CREATE TABLE DatabaseInfo (
    DatabaseVersion INT NOT NULL,
    ConnectionCacheID UNIQUEIDENTIFIER NOT NULL,
    Settings TEXT
);
INSERT INTO DatabaseInfo (DatabaseVersion, ConnectionCacheID) VALUES (0, randomblob(16));
CREATE TABLE Connections (
    ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Data TEXT,
    Name TEXT,
    ConnectionType INTEGER,
    ConnectionSubType TEXT,
    GroupName TEXT,
    CreationDate DATETIME,
    ModifiedDate DATETIME,
    ModifiedUsername TEXT,
    ModifiedLoggedUserName TEXT,
    ParentID UNIQUEIDENTIFIER,
    UnsafePassword TEXT,
    AttachmentCount INT,
    AttachmentPrivateCount INT
);
CREATE TRIGGER ConnectionsInserted AFTER INSERT ON Connections BEGIN UPDATE DatabaseInfo SET ConnectionCacheID = randomblob(16); END;
CREATE TRIGGER ConnectionsUpdated AFTER UPDATE ON Connections BEGIN UPDATE DatabaseInfo SET ConnectionCacheID = randomblob(16); END;
CREATE TRIGGER ConnectionsDeleted AFTER DELETE ON Connections BEGIN UPDATE DatabaseInfo SET ConnectionCacheID = randomblob(16); END;
CREATE TABLE Attachment (
    ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ConnectionID UNIQUEIDENTIFIER,
    Data TEXT,
    Description TEXT,
    CreationDateTime DATETIME,
    CreationDate DATETIME,
    UserName TEXT,
    AttachmentData BLOB,
    FileSize INT,
    Flags INT,
    GroupName TEXT,
    IsPrivate BIT,
    HistoryID UNIQUEIDENTIFIER,
    PrivateSubType TEXT,
    ModifiedDate DATETIME,
    ModifiedUsername TEXT,
    ModifiedLoggedUserName TEXT,
    IsDeletedByConnection BIT
);
CREATE TABLE Todo (
    ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ConnectionID UNIQUEIDENTIFIER,
    DueDate DATETIME,
    Name TEXT,
    Priority INT,
    Data TEXT,
    UserInfoID UNIQUEIDENTIFIER,
    ClosedDate DATETIME,
    IsPrivate BIT,
    CustomField1 TEXT,
    CustomField2 TEXT,
    CustomField3 TEXT,
    Comment TEXT,
    Status INT,
    AssignedToUserID UNIQUEIDENTIFIER,
    CreationDate DATETIME,
    CreatedByUserName TEXT,
    CreatedByLoggedUserName TEXT,
    ModifiedDate DATETIME,
    ModifiedUsername TEXT,
    ModifiedLoggedUserName TEXT
);
CREATE TABLE ConnectionLog (
    ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Username TEXT,
    MachineName TEXT,
    Message TEXT,
    MessageType INT,
    ConnectionName TEXT,
    ConnectionTypeName TEXT,
    ConnectionID UNIQUEIDENTIFIER,
    ConnectionUserName TEXT,
    StartDateTime DATETIME,
    EndDateTime DATETIME,
    StartDateTimeUTC DATETIME,
    EndDateTimeUTC DATETIME,
    ManualEndDateTime DATETIME,
    ManualClosedBy TEXT,
    GroupName TEXT,
    Comment TEXT,
    LoggedUserName TEXT,
    Prompt TEXT,
    ClosePrompt TEXT,
    TicketNumber TEXT,
    Cost DECIMAL,
    Data TEXT,
    UserInfoID UNIQUEIDENTIFIER,
    SupportClose BIT,
    CloseMode INT,
    OpenMode INT,
    HostName TEXT,
    Application TEXT,
    Version TEXT,
    IsEmbedded BIT,
    TargetName TEXT,
    TargetID TEXT,
    ActiveTime INT,
    Status INT
);
CREATE TABLE ConnectionHistory (
    ID UNIQUEIDENTIFIER NOT NULL,
    ConnectionID UNIQUEIDENTIFIER,
    HistoryType TEXT,
    ConnectionType INTEGER,
    ConnectionSubType TEXT,
    GroupName TEXT,
    Name TEXT,
    Data TEXT,
    CreationDate DATETIME,
    ModifiedDate DATETIME,
    ModifiedUsername TEXT,
    ModifiedLoggedUserName TEXT
);";

        /// <summary>
        /// Shared by ForbiddenCharacters, which lists these for display, and ValidatePassword,
        /// which rejects them.
        /// </summary>
        private static readonly string[] forbiddenPasswordCharacters = { ";" };

        public override Image DashboardImageLarge => ImageResources.DashboardSQLiteLarge;
        public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.SQLite, ImagePaletteType.Normal, ImageEffect.Normal, null);
        public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.SQLite, ImagePaletteType.Normal, ImageEffect.Normal, null);


        public static void SetSharedPasswordSecurityProvider(SQLiteConnectionDataSource dataSource, string passphrase)
        {
            var provider = SecurityProviderManager.CreateSecurityProvider(string.IsNullOrEmpty(passphrase) ? NoSecurityProvider.ProviderName : SharedPasswordSecurityProvider.ProviderName);
            var config = new SharedPasswordSecurityProviderConfiguration(passphrase);
            var result = new SharedPasswordSecurityProviderConfigurationResult(dataSource, passphrase, SerializationManager.SaveObjectToString(config));
            UIManager.ShowWaitProgress(MsgResources.Loading);
            try
            {
                if (dataSource.Security.ChangeSecurityProvider(dataSource, provider, result))
                {
                    // The previous authentication secret no longer matches the new provider, so it
                    // is dropped.
                    dataSource.AuthenticationPassword = null;

                    if (dataSource == ConnectionManager.DataSource)
                    {
                        ConnectionManager.ResetCache(null);
                        ConnectionManager.RefreshDataSourceSettings(null);
                        OfflineManager.UpdateCurrentOfflineDatasourceSettings(dataSource.Engine);
                        ((IConnectionSource)UIManager.FrmMain).RefreshView(false);
                    }

                }
            }
            finally
            {
                // In finally so the wait indicator closes even when the provider change throws.
                UIManager.HideWaitProgress();
            }

            dataSource.SaveConnection();

            OptionManager.SaveOptions();
            UIManager.FrmMain.SetControlStates();
        }

        /// <summary>
        /// Turns the file's own encryption off before applying the chosen password as a shared
        /// passphrase. The password the user types becomes the security provider's passphrase, not
        /// the file key.
        /// </summary>
        public static void ManagePassword(BaseConnectionDataSource baseConnectionDataSource)
        {

            SQLiteConnectionDataSource dataSource = baseConnectionDataSource as SQLiteConnectionDataSource;
            if (dataSource == null)
                return;

            ISQLiteLoginResult loginResult = UIService.ShowSQLiteChangePassword();
            if (loginResult.Cancel)
                return;

            // An encrypted file is rekeyed to an empty password first. If that reports failure or
            // throws, the method returns and the security provider is left unchanged.
            if (dataSource.RequiresPassword)
            {
                try
                {
                    var changedPassword = SQLiteHelper.ChangePassword(dataSource.ConnectionString, StringUtils.ToSecureString(string.Empty));
                    if (!changedPassword)
                    {
                        return;
                    }

                    // Keeps the in-memory flags in step with the now unencrypted file, so
                    // ConnectionString stops prompting and builds a key-less string.
                    dataSource.RequiresPassword = false;
                    dataSource.Password = string.Empty;
                    dataSource.ConnectionPassword = StringUtils.EmptySecureString;
                }
                catch
                {
                    return;
                }
            }

            SetSharedPasswordSecurityProvider(dataSource, loginResult.Password);
        }

        /// <summary>
        /// Quotes each entry and joins them with commas. With the single ';' entry the loop yields
        /// "';' ", and TrimEnd leaves "';'".
        /// </summary>
        public static string ForbiddenCharacters
        {
            get
            {
                string result = string.Empty;
                foreach (var item in forbiddenPasswordCharacters)
                {
                    result = result + "'" + item + "' ";
                }
                return result.TrimEnd().Replace(" ", ", ");
            }
        }

        /// <summary>
        /// Returns an empty string when the connection opens and the exception message when it does
        /// not. The using block closes the connection either way.
        /// </summary>
        public static string TestConnectionString(string connectionString)
        {
            using (var conn = new SQLiteConnection(connectionString))
            {
                try
                {
                    conn.Open();
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// The path is expanded before use because Database may hold variables. A null or empty
        /// password leaves the builder without a Password key, and the finished string then goes
        /// through InjectAdvancedSettings.
        /// </summary>
        private string BuildConnectionString(string password)
        {
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = DatabasePathExpanded
            };

            InitializeDateTime(builder);

            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            return InjectAdvancedSettings(builder.ConnectionString);
        }

        private void InitializeDateTime(SQLiteConnectionStringBuilder builder)
        {
        }

        /// <summary>
        /// The CachingMode assignment goes through the override below and matches what
        /// ShouldSerializeCachingMode treats as the unsaved default.
        /// </summary>
        public SQLiteConnectionDataSource()
        {
            SilentUpdate = true;
            CommandTimeout = 60;


            CachingMode = Daldevel.RemoteDesktopManager.CachingMode.Global;
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        [XmlIgnore]
        public SecretString AuthenticationPassword { get; set; }

        /// <summary>
        /// The setter maps External to Global, so the base never holds External for this source.
        /// </summary>
        public override CachingMode CachingMode
        {
            get
            {
                return base.CachingMode;
            }
            set
            {
                if (value == CachingMode.External)
                {
                    // External caching not supported on local databases
                    value = CachingMode.Global;
                }

                base.CachingMode = value;
            }
        }

        /// <summary>
        /// This getter can block on dialogs: it hides the wait indicator and loops until a password
        /// passes TestPassword or the user cancels, which throws. A missing file skips the test, so
        /// the first password chosen is accepted. Once ConnectionPassword is filled, later calls
        /// reuse it without prompting.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                if (RequiresPassword)
                {
                    if (AlwaysAskForPassword && (StringUtils.IsNullOrEmpty(ConnectionPassword)))
                    {
                        UIManager.HideWaitProgress();

                        while (true)
                        {
                            string txt;
                            if (!File.Exists(DatabasePathExpanded))
                            {
                                txt = ManagePassword();
                            }
                            else
                            {
                                txt = PromptPassword();
                            }

                            string msg = string.Empty;

                            if (File.Exists(DatabasePathExpanded))
                            {
                                msg = TestPassword(txt);
                            }

                            // The underlying error text is added only at the Error debug level or
                            // on a development computer. Otherwise the user sees the generic
                            // message and is asked again.
                            if (!string.IsNullOrEmpty(msg))
                            {
                                if (OptionManager.Options.IsDebugLevel(DebugLevel.Error) || SystemManager.IsDevelopmentComputer)
                                {
                                    UIManager.ShowErrorMessage(MsgResources.TheDatabasePasswordIsInvalid + EnvironmentUtils.NewLine + EnvironmentUtils.NewLine + msg);
                                }
                                else
                                {
                                    UIManager.ShowErrorMessage(MsgResources.TheDatabasePasswordIsInvalid);
                                }
                            }
                            else
                            {
                                ConnectionPassword = StringUtils.ToSecureString(txt);
                                break;
                            }
                        }
                    }
                    else if (StringUtils.IsNullOrEmpty(ConnectionPassword))
                    {
                        ConnectionPassword = StringUtils.ToSecureString(Password);
                    }
                }

                // When RequiresPassword is false, whatever ConnectionPassword holds is still
                // passed, and an empty value yields a string with no password key.
                return BuildConnectionString(StringUtils.FromSecureString(ConnectionPassword));
            }
        }

        /// <summary>
        /// A local file has no server clock, so both times come from this machine.
        /// </summary>
        public override DateTime CurrentServerUtcTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        public override DateTime CurrentUtcTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Database keeps the unexpanded form, with variables intact. File checks and connection
        /// strings use this expanded form.
        /// </summary>
        public string DatabasePathExpanded
        {
            get { return VariableManager.ExpandEnvironmentVariables(Database); }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Local; }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.Database; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Normal; }
        }

        [XmlIgnore]
        public override bool DefaultSettingsRequired
        {
            get
            {
                return string.IsNullOrWhiteSpace(Database);
            }
        }

        public override string Description
        {
            get
            {
                return string.Format(MsgResources.SQLiteConnectionDataSourceDescriptionFormat, base.Description, Database);
            }
        }

        public override bool IsAccessRequestSupported { get { return false; } }

        public override bool IsAdvancedDataSource { get { return true; } }

        public override bool IsAutomaticDatabaseUpgradeSupported { get { return true; } }

        public override bool IsDatabaseUpgradeSupported { get { return true; } }

        public override bool IsDataSourceSettingsSupported { get { return false; } }

        /// <summary>
        /// Depends on the license state at each read, not on this object.
        /// </summary>
        public override bool IsEnterpriseDataSource { get { return LicenseManager.IsDataSourceLicensed(this); } }

        public override bool IsGlobalContactSupported { get { return false; } }

        public override bool IsGlobalVaultSupported { get { return false; } }

        public override bool IsMoveVaultDetectionSupported { get { return false; } }

        public override OfflineMode OfflineMode
        {
            get
            {
                return OfflineMode.Always;
            }
        }

        /// <summary>
        /// The plain password is never serialized: reads decrypt SafePassword and writes encrypt
        /// into it. An empty value clears SafePassword, so ClearCredentials and
        /// DisableDataSourcePassword both end with nothing stored.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(false)]
        public bool RequiresPassword { get; set; }

        public override ServerType ServerType
        {
            get
            {
                return ServerType.SQLite;
            }
        }

        /// <summary>
        /// The getter always answers User. The setter still writes the base value, but this
        /// property never reads it back.
        /// </summary>
        public override SessionCachingType SessionCachingType
        {
            get
            {
                return SessionCachingType.User;
            }
            set
            {
                base.SessionCachingType = value;
            }
        }

        public override bool SharedSettingsSupported { get { return false; } }

        public override bool SupportBackup { get { return true; } }

        public override bool SupportDatabaseAccountSettings { get { return false; } }

        public override bool SupportDatabaseDiagnostic { get { return true; } }

        public override bool SupportDataSourceInfoHtml { get { return true; } }

        public override bool SupportLastUsageLogs { get { return true; } }

        public override bool SupportOfflineMode { get { return false; } }

        public override bool SupportPackDataSource { get { return true; } }

        public override bool SupportsDocumentTemplatesStoredInDatabase => true;

        public override bool SupportStoredDataSourceSettings { get { return true; } }

        public override string SvgName
        {
            get
            {
                return SvgNames.SQLite;
            }
        }
        public override string TypeName { get { return BusinessResources.DataSourceType_SQLite; } }

        /// <summary>
        /// Backed by the AttachmentCount and AttachmentPrivateCount columns in the schema script.
        /// </summary>
        protected override bool SupportAttachmentCount => true;

        /// <summary>
        /// Returns a GUID ready to splice into SQL text: a lowercase, hyphenated GUID wrapped in
        /// single quotes.
        /// </summary>
        internal override string SQLNewGuid
        {
            get
            {
                return "'" + Guid.NewGuid().ToString().ToLowerInvariant() + "'";
            }
        }

        /// <summary>
        /// Copies from this instance into the argument, after the base copy. Non-SQLite targets get
        /// only the base part. ConnectionPassword is copied too, so the target can connect without
        /// prompting again.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);
            SQLiteConnectionDataSource sqliteSource = dataSource as SQLiteConnectionDataSource;

            if (sqliteSource == null) return;

            sqliteSource.Database = Database;
            sqliteSource.SafePassword = SafePassword;
            sqliteSource.AlwaysAskForPassword = AlwaysAskForPassword;
            sqliteSource.ConnectionPassword = ConnectionPassword;
            sqliteSource.CommandTimeout = this.CommandTimeout;
            sqliteSource.AdvancedParameters = AdvancedParameters;
            sqliteSource.RequiresPassword = RequiresPassword;
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            Password = string.Empty;
        }

        /// <summary>
        /// The string comes from the caller unchanged, so it may carry any key, including none.
        /// </summary>
        public override IDbConnection CreateDbConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        /// <summary>
        /// Clears the stored file password and forces a prompt on the next ConnectionString read
        /// when RequiresPassword is set.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();
            SafePassword = string.Empty;
            AlwaysAskForPassword = true;
        }

        /// <summary>
        /// repositoryID is not used. The ConnectionsInserted, ConnectionsUpdated and
        /// ConnectionsDeleted triggers store a fresh random value on each change, so the ID follows
        /// the file's content rather than its location.
        /// </summary>
        public override string GetConnectionCacheID(string repositoryID)
        {
            // Return the id within the database, in case the file is copied from one station to another
            return ExecuteScalar<Guid>("SELECT ConnectionCacheID FROM DatabaseInfo LIMIT 1").ToString();
        }

        public override string GetDataSourceFileName()
        {
            return DatabasePathExpanded;
        }

        public override string GetErrorMessageInformation()
        {
            return "Database path: " + DatabasePathExpanded;
        }

        /// <summary>
        /// No server exists behind a local file, so no version data is returned.
        /// </summary>
        public override byte[][] GetServerVersions()
        {
            return null;
        }

        /// <summary>
        /// Any SQLiteException is reported as an invalid saved master key and counted as handled.
        /// Other exceptions fall back to the base handling.
        /// </summary>
        public override bool HandleLoadError(Exception ex)
        {
            if (ex is SQLiteException)
            {
                LogManager.LogDebug(ex, false, true);
                UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheSQLiteDataSourceTheSavedMasterKeyIsInvalid);
                return true;
            }
            else
            {
                return base.HandleLoadError(ex);
            }
        }

        /// <summary>
        /// Initialize runs first so the file and schema exist before the base reads security data.
        /// </summary>
        public override bool HasSecurityChanged(ConnectionEngine engine)
        {
            Initialize();

            return base.HasSecurityChanged(engine);
        }

        /// <summary>
        /// Returns false if the base refuses. Otherwise the result is the initialized flag, which
        /// stays false when InitializeDatabase stopped or failed.
        /// </summary>
        public override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            if (File.Exists(DatabasePathExpanded))
            {
                InitializeDatabase();

                // Probes an existing file that is not flagged as encrypted with an empty key. The
                // probe repeats on every call until the flag is set, even after initialization.
                if (!RequiresPassword)
                {
                    var testPassword = TestPassword(string.Empty);

                    // Matches SQLite's own error text for a wrong or missing key. Setting both
                    // flags makes the next ConnectionString read prompt for the password.
                    if (testPassword.Contains("file is encrypted or is not a database"))
                    {
                        RequiresPassword = true;
                        AlwaysAskForPassword = true;
                    }
                }
            }
            else
            {
                InitializeDatabase();
            }

            return initialized;
        }

        /// <summary>
        /// Saves the whole batch in one transaction: any exception rolls everything back, shows the
        /// error and returns false. dataSourceSettings is not read here.
        /// </summary>
        public override bool ReSaveConnections(Connection[] connections, DataSourceSettings dataSourceSettings)
        {
            using (IDbConnection conn = CreateDbConnection())
            {
                if (conn == null) return false;

                OpenConnection(conn);
                using (IDbTransaction dbTransaction = conn.BeginTransaction())
                {
                    try
                    {
                        SaveConnections(connections, dbTransaction, Engine.SecurityProvider.Current);

                        dbTransaction.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Rollback(dbTransaction);
                        UIManager.ShowErrorMessage(ex.ToString());
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Emptying ConnectionPassword makes the next ConnectionString read prompt or reload
        /// Password. Clearing the engine's cache ID means a later comparison with
        /// GetConnectionCacheID cannot match.
        /// </summary>
        public override void ResetCredentialCache(bool clearAuthContext = true)
        {
            ConnectionPassword = StringUtils.EmptySecureString;
            Engine.ConnectionCacheID = string.Empty;
        }

        /// <summary>
        /// Deletes every row of Connections and then saves the given entries one by one, outside
        /// any transaction. If the delete fails, the method returns false before anything is saved.
        /// An empty array leaves the table empty.
        /// </summary>
        public override bool? RestoreConnections(Connection[] connections)
        {
            using (IDbConnection connection = CreateDbConnection())
            {
                if (connection == null) return false;

                try
                {
                    OpenConnection(connection);

                    const string sqlDelete =
@"
    DELETE FROM Connections ";
                    ExecuteNonQuery(sqlDelete, connection);
                }
                catch (Exception ex)
                {
                    UIManager.HideWaitProgress();
                    UIManager.ShowErrorMessage(MsgResources.UnableToRestoreDatabase
                        + EnvironmentUtils.NewLine + EnvironmentUtils.NewLine + ex.Message);

                    LogManager.LogDebug(ex, false, true);
                    return false;
                }
            }

            // Runs after the delete's connection is disposed. Each SaveConnection works
            // separately, so an exception part way leaves only the earlier entries restored.
            foreach (Connection connection in connections)
            {
                SaveConnection(connection);
            }

            return true;
        }

        /// <summary>
        /// A policy location, when set, replaces the default folder. The first free name wins: if
        /// Connections.db and Connections1.db exist, the loop stops at Connections2.db. Existence
        /// is checked on the expanded path, but the stored path keeps any variables.
        /// </summary>
        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();

            var folder = FileManager.DataSourceDefaultDirectory;
            if (!string.IsNullOrEmpty(PolicyManager.Policy.SQLiteDefaultLocation))
            {
                folder = PolicyManager.Policy.SQLiteDefaultLocation;
            }

            var filename = Path.Combine(folder, "Connections.db");
            int i = 0;
            while (File.Exists(VariableManager.ExpandEnvironmentVariables(filename)))
            {
                filename = Path.Combine(folder, "Connections" + (++i) + ".db");
            }

            Database = filename;
        }

        public override bool ShouldSerializeCachingMode()
        {
            return CachingMode != Daldevel.RemoteDesktopManager.CachingMode.Global;
        }

        /// <summary>
        /// OfflineMode is fixed, so it is never written.
        /// </summary>
        public override bool ShouldSerializeOfflineMode()
        {
            return false;
        }

        /// <summary>
        /// Ensures the file and schema exist before the base reads settings.
        /// </summary>
        internal override DataSourceSettings GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            Initialize();

            return base.GetDataSourceSettings(dbTransaction);
        }

        /// <summary>
        /// Counts below 1 are raised to 1, so SQLLimit(0) gives " LIMIT 1 " and SQLLimit(5) gives "
        /// LIMIT 5 ". The caller appends the result to its query.
        /// </summary>
        internal override string SQLLimit(int count = 1)
        {
            if (count < 1)
                count = 1;

            return string.Format(" LIMIT {0} ", count);
        }

        /// <summary>
        /// SQLite gives COUNT(*) as a 64-bit integer.
        /// </summary>
        protected override bool ConnectionExists(Guid connectionID, IDbTransaction transaction)
        {
            return ExecuteScalar<long>("SELECT COUNT(*) FROM Connections WHERE ID=?", transaction, new[] { CreateParameter("@ID", GetGuidDBValue(connectionID)) }) > 0;
        }

        /// <summary>
        /// These factories supply the base class with its per-feature helpers. Most are SQLite
        /// variants, while password history uses the shared database one.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new SQLiteAttachmentSubDataSource();
        }

        protected override DashboardSubDataSource CreateDashboardSubDataSource()
        {
            return new SQLiteDashboardSubDataSource();
        }

        /// <summary>
        /// The schema a new file gets (version 0, run as the init script): the tables and columns
        /// the load and save of entries read and write.
        /// </summary>
        protected override DatabaseUpdater CreateDatabaseUpdater()
        {
            return new DatabaseUpdater(this) { Actions = { new DatabaseUpgradeAction(0, SchemaScript) } };
        }

        /// <summary>
        /// A command that is not a SQLiteCommand leaves SelectCommand null.
        /// </summary>
        protected override IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter();
            dataAdapter.SelectCommand = dbCommand as SQLiteCommand;

            return dataAdapter;
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new SQLiteHandbookSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new SQLite.SQLiteInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new SQLiteLogSubDataSource();
        }

        protected override OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new SQLiteOfflineSubDataSource();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new DatabasePasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SQLiteSecuritySubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new SQLite.SQLiteTodoSubDataSource();
        }

        /// <summary>
        /// Supplies the key that Password uses with EncryptBasic and DecryptBasic. It is the same
        /// for every instance, so SafePassword can be read on any machine running this code.
        /// </summary>
        private static string Key()
        {
            return "<OBFUSCATION_KEY>";
        }

        /// <summary>
        /// Runs at most once successfully per instance. An empty Database shows an error and
        /// returns with initialized still false.
        /// </summary>
        private void InitializeDatabase()
        {
            if (initialized)
            {
                return;
            }

            try
            {
                if (string.IsNullOrEmpty(Database))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheDatabaseFilenameIsRequired);
                    return;
                }

                // Reading ConnectionString here can trigger the password dialogs, and a cancel
                // lands in the catch below.
                var shouldCreate = !SQLiteHelper.DatabaseExists(Database, ConnectionString);
                if (shouldCreate)
                {
                    // create empty sqlite db and set password if any
                    SQLiteConnection.CreateFile(DatabasePathExpanded);

                    // The new empty file is keyed right away, before any schema is written into
                    // it.
                    if (RequiresPassword)
                    {
                        SQLiteHelper.SetPassword(ConnectionString);
                    }
                }
                else
                {
                    // Check if maybe the .db file already exists, but with a different schema (for instance on Azure Blobs sync)
                    try
                    {
                        // A file that answers this query is treated as already set up, and no
                        // script runs. If the query fails, for example because Connections is
                        // missing, the file falls through to the init script and upgrade.
                        var exists = SQLiteHelper.ExecuteScalar<object>(ConnectionString, "SELECT 1 FROM Connections");
                        initialized = true;
                        return;
                    }
                    catch
                    {

                    }
                }

                // The init script comes before Upgrade, and initialized is set only after both
                // succeed.
                SQLiteHelper.ExecuteNonQuery(ConnectionString, Upgrader.DBScriptInit);
                Upgrader.Upgrade();

                initialized = true;

            }
            catch (Exception ex)
            {
                // A cancelled password dialog ends initialization quietly, with no log or message,
                // and initialized stays false.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }

                if (!unableToCreateDatabaseErrorShow)
                {
                    LogManager.LogError(ex);
                    UIManager.ShowValidationMessage(MsgResources.UnableToCreateDatabaseCrLfCrLf + ex.Message);
                }

                unableToCreateDatabaseErrorShow = true;
            }

        }

        /// <summary>
        /// Opens a separate connection with the given password and reads sqlite_master, so the
        /// file's contents are actually read and not just opened. Returns an empty string on
        /// success and the error message otherwise, after logging it at debug level.
        /// </summary>
        private string TestPassword(string password)
        {
            try
            {
                using (IDbConnection dbConn = CreateDbConnection(BuildConnectionString(password)))
                {
                    dbConn.Open();
                    ExecuteScalar("SELECT 1 FROM sqlite_master limit 1;", dbConn);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns false when the password contains any forbidden entry, so "a;b" fails and "ab"
        /// passes.
        /// </summary>
        public static bool ValidatePassword(string password)
        {
            return !forbiddenPasswordCharacters.Any(password.Contains);
        }
    }
}
