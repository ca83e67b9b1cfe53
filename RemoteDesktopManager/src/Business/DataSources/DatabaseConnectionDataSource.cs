/*
 * A shared-database data source that reaches its store through the ADO.NET interfaces, creating
 * SQL Server connections, adapters and parameters unless a subclass overrides those factory
 * methods and the virtual SQL fragments. Connections come from ConnectionString passed through
 * InjectConnectionString, and each new connection refreshes ReadyToQueryDatabase, which
 * DatabaseVersion reads to choose between the live engine and the offline engine. Commands are
 * built in layers: a bare command on a connection, then timeout, parameters and preparation, and
 * optionally a transaction on top. The rest covers server time with a cached clock offset, cache
 * invalidation SQL, user prompts around database upgrades and version management, and a batched
 * check that imported connection IDs do not belong to another vault.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Microsoft.Data.SqlClient;
using Core;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// SQL Server Repository engine, where data is shared using a remote server
    /// </summary>
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        /// <summary>
        /// Column names in DatabaseInfo holding the cache IDs; CacheFieldName picks one, and
        /// ForceSecurityChangeSQL writes both to the same new value.
        /// </summary>
        private const string CONNECTIONCACHEID = "ConnectionCacheID";
        //Cache used for the intelligent loads
        private const string INTELLIGENTCACHEID = "IntelligentCacheID";

        private string advancedParameters;

        [DefaultValue(false)]
        public bool AllowBetaDatabaseUpgrade { get; set; }

        /// <summary>
        /// Line endings are normalized to "\n" on read, so "a\r\nb\rc" comes back as "a\nb\nc"; the
        /// stored value keeps whatever was assigned.
        /// </summary>
        public string AdvancedParameters
        {
            get
            {
                if (string.IsNullOrEmpty(this.advancedParameters))
                    return string.Empty;

                return StringUtils.NullToEmpty(this.advancedParameters).Replace("\r\n", "\n").Replace("\r", "\n");
            }
            set
            {
                this.advancedParameters = value;
            }
        }

        public bool AllowNonUpgradedDataSource => OptionManager.Options.AllowNonUpgradedDataSource;

        public string CacheFieldName
        {
            get
            {
                // Any caching type other than IntelligentCache falls back to the connection cache
                // column.
                return this.SessionCachingType != SessionCachingType.IntelligentCache ? CONNECTIONCACHEID : INTELLIGENTCACHEID;
            }
        }

        public abstract string ConnectionString { get; }

        [XmlIgnore]
        public string ConnectionDomain { get; set; }

        [XmlIgnore]
        public SecureString ConnectionPassword { get; set; }

        public override bool SharedSettingsSupported => true;

        [XmlIgnore]
        public string ConnectionUserName { get; set; }

        public string CurrentLoggedUserName => Context.User.CurrentLoggedUserName;

        public override DateTime CurrentServerUtcTime
        {
            get
            {
                // Offline, the local clock stands in for the server's; otherwise each read costs a
                // round trip.
                if (OfflineManager.IsOffline)
                    return DateTime.UtcNow;

                return ExecuteScalar<DateTime>("SELECT " + this.SQLGetUtcDate);
            }
        }

        public override DateTime CurrentUtcTime
        {
            get
            {
                // The offset stored per data source ID is local minus server time, so subtracting
                // it gives server time without a query. Example: local 12:00:05 and server
                // 12:00:00 store 5 s; a later local 12:10:05 yields 12:10:00.
                TimeSpan? offset = SystemEventsManager.GetTimeOffset(ID);

                if (offset.HasValue)
                    return DateTime.UtcNow - offset.Value;

                // The offline check comes after the cached offset, so a previously measured offset
                // is still applied while offline.
                if (OfflineManager.IsOffline)
                    return DateTime.UtcNow;

                DateTime localUtcTime = DateTime.UtcNow;
                DateTime serverUtcTime = ExecuteScalar<DateTime>("SELECT " + this.SQLGetUtcDate);

                // Measured only once per data source until something else changes the stored
                // offset; query latency is included in the measured difference.
                SystemEventsManager.SetTimeOffset(ID, localUtcTime - serverUtcTime);

                return serverUtcTime;
            }
        }

        public virtual string Database { get; set; }

        public override int DatabaseVersion
        {
            get
            {
                // ReadyToQueryDatabase is refreshed by CreateDbConnection(bool, int?), so before
                // any connection has been made the offline engine's version is reported.
                if (!this.ReadyToQueryDatabase)
                {
                    return OfflineEngine.DatabaseVersion;
                }

                return base.DatabaseVersion;
            }
        }
        /// <summary>
        /// Only the encrypted form in SafeDBLoginPassword is left for XML serialization, because
        /// this property is XmlIgnore; an empty value stays empty instead of being encrypted.
        /// </summary>
        [XmlIgnore]
        public string DBLoginPassword
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeDBLoginPassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeDBLoginPassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafeDBLoginPassword = string.Empty;
                else
                    this.SafeDBLoginPassword = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        public string DBLoginUserName { get; set; }

        /// <summary>
        /// One GUID generated by the database is written to both DatabaseInfo cache columns, the
        /// Repository cache fields and the three named Cache rows, with dates reset and counters
        /// incremented. Table prefix, date function and GUID function come from the virtual
        /// fragments, so subclasses get matching SQL for their dialect.
        /// </summary>
        public virtual string ForceSecurityChangeSQL => $@"DECLARE @CacheID UNIQUEIDENTIFIER = {this.SQLNewGuid};

UPDATE {this.SQLTablePrefix}DatabaseInfo
SET {CONNECTIONCACHEID} = @CacheID
   ,{INTELLIGENTCACHEID} = @CacheID;
   
UPDATE {this.SQLTablePrefix}Repository
SET CacheID = @CacheID
   ,CacheIDDate = {this.SQLGetUtcDate}
   ,CacheIDCount = CacheIDCount + 1;

UPDATE {this.SQLTablePrefix}Cache
SET ID = @CacheID
   ,Date = {this.SQLGetUtcDate}
   ,Count = Count + 1
WHERE Name IN ('{CacheName.Connections}', '{CacheName.DataSourceSettings}', '{CacheName.ConnectionHistory}');";

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when the user settings name a
        /// two-factor type other than None, or when the base class reports two-factor.
        /// </summary>
        public override bool HasTwoFactorConfigured => Context.CustomSecurity.UserSettings != null && Context.CustomSecurity.UserSettings.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None || base.HasTwoFactorConfigured;

        public override bool IsAccessRequestReady => HasValidatedCredentials;

        public override bool IsAccessRequestSupported => true;

        public override bool IsVaultAccessRequestSupported => true;
        public bool IsAdministrator => Context.IsAdministrator;

        public override bool IsAuthenticateSupported => true;

        public override bool IsAutomaticVersionManagementConfigurationSupported => IsConfigureVersionManagementPromptSupported;

        public bool IsDebug => OptionManager.Options.IsDebugLevel(DebugLevel.Debug);

        public bool IsDevelopmentComputer => SystemManager.IsDevelopmentComputer;

        public override bool IsGlobalVaultSupported => true;
        
        public override bool IsGlobalContactSupported => true;

        public override bool IsGrantTemporaryAccessSupported => true;

        public virtual bool IsMoveVaultDetectionSupported => true;

        public virtual bool IsOriginalRepositoryIDSupported => false;

        /// <summary>
        /// In any vault mode other than Normal with a parent data source, readiness is read from
        /// the parent and assignments here are dropped.
        /// </summary>
        [XmlIgnore]
        public override bool IsReady
        {
            get
            {
                if (this.VaultMode != VaultMode.Normal && (this.VaultModeParentDataSource != null))
                    return this.VaultModeParentDataSource.IsReady;

                return base.IsReady;
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal && (this.VaultModeParentDataSource != null))
                    return;

                base.IsReady = value;
            }
        }

        public virtual bool IsSystemAdministrator => false;
        public string SafeLucidClientApp { get; set; }

        public virtual int MaxUpgradeRetry => 0;

        public string SafeDBLoginPassword { get; set; }

        public virtual ServerType ServerType => ServerType.SQLServer;

        [XmlIgnore]
        public bool SilentUpdate { get; set; }

        public virtual string SQLTablePrefix => string.Empty;

        [XmlIgnore]
        public int StopAtStep { get; set; }

        public override bool SupportOfflineMode => true;

        public virtual bool SupportResetConnectionHistorySQL => false;

        public virtual bool SupportStoredDataSourceSettings => true;

        public override bool SupportSubConnectionMigration => true;

        [DefaultValue(false)]
        public virtual bool UseDBLogin { get; set; }

        [DefaultValue(false)]
        public virtual bool UserNameEditable { get; set; }

        /// <summary>
        /// Written on every connection created through CreateDbConnection(bool, int?) and read by
        /// DatabaseVersion.
        /// </summary>
        [XmlIgnore]
        internal bool ReadyToQueryDatabase { get; set; }

        /// <summary>
        /// Dialect fragments spliced into SQL text; overrides let a subclass target another
        /// database engine without rewriting the statements.
        /// </summary>
        internal virtual string SQLGetDataSize => "DATALENGTH";

        internal virtual string SQLGetUtcDate => "GETUTCDATE()";

        internal virtual string SQLCount => "COUNT_BIG(*)";

        internal virtual string SQLIsNullSyntax => string.Empty;

        internal virtual string SQLNewGuid => "NEWID()";

        internal virtual string SQLVariableDeclare => "DECLARE";

        protected virtual string SQLConcatSeparator => "+";

        protected virtual string SQLMaxVersion
        {
            get
            {
                // Without repository support no filter is applied, so the maximum covers every row
                // in both tables.
                if (!Security.IsRepositorySupported)
                {
                    return string.Format(@"SELECT MAX(Version) AS Version, {3} AS [{3}] FROM (
    SELECT MAX(c.Version) AS Version FROM {0}Connections c{1}
    UNION ALL
    SELECT MAX(c.Version) AS VERSION FROM {0}ConnectionHistory c{2}
) a;", SQLTablePrefix, string.Empty, string.Empty, SQLServerCurrentVersion);
                }

                // The repository-filtered form requires the caller to supply @RepositoryID; the
                // history part also unions the maximum of that repository's rows with HistoryType
                // 'M'.
                return string.Format(@"SELECT MAX(Version) AS Version, {3} AS [{3}] FROM (
    SELECT MAX(c.Version) AS Version FROM {0}Connections c{1}
    UNION ALL
    SELECT MAX(c.Version) AS VERSION FROM {0}ConnectionHistory c{2}
) a;", SQLTablePrefix, " WHERE  RepositoryID = @RepositoryID", string.Format(" WHERE RepositoryID = @RepositoryID\r\n    UNION ALL\r\n    SELECT MAX(c.Version) AS Version FROM {0}ConnectionHistory c WHERE RepositoryID = @RepositoryID AND HistoryType = 'M'", SQLTablePrefix), SQLServerCurrentVersion);

            }
        }

        protected bool HasValidatedCredentials
        {
            get
            {
                // Both a password and a user name must be present; IsAccessRequestReady depends on
                // this.
                return !StringUtils.IsNullOrEmpty(this.ConnectionPassword) && !string.IsNullOrEmpty(this.ConnectionUserName);
            }
        }

        protected virtual string SQLServerCurrentVersion => "@@DBTS";

        protected virtual bool SupportAttachmentCount => false;

        protected virtual bool SupportHandbookCount => false;

        protected virtual bool SupportTodoOpenCount => false;

        private static bool RunMultiThreaded => !OptionManager.Options.DisableMultiThreadLoading;

        #region Public Static Method

        /// <summary>
        /// Joins the predicates with " AND " and no parentheses, so ["a = 1", "b = 2"] gives "a = 1
        /// AND b = 2"; null or empty input gives an empty string.
        /// </summary>
        public static string BuildPredicates(List<string> predicates)
        {
            if ((predicates == null) || (predicates.Count == 0))
                return string.Empty;

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            for (int i = 0; i < predicates.Count; i++)
            {
                if (i > 0)
                    result.Append(" AND ");

                result.Append(predicates[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns a boxed Guid when the text parses, otherwise DBNull.Value so the result can go
        /// straight into a parameter.
        /// </summary>
        public static object ToDBGuid(string value)
        {
            Guid guid;
            if (Guid.TryParse(value, out guid))
                return guid;

            return DBNull.Value;
        }

        /// <summary>
        /// Splits on ';' only outside quotes, and the quotes stay in the parts. A quote closes only
        /// on the same character that opened it, so the other kind is literal inside. Example:
        /// "Server=a;Password='x;y';" gives "Server=a" and "Password='x;y'"; parts are not trimmed,
        /// and ";;" yields an empty part.
        /// </summary>
        public static string[] SplitConnectionString(string connectionString)
        {
            List<string> parts = new List<string>();
            bool isInQuote = false;
            char quoteChar = ' ';
            List<char> currentPart = new List<char>();

            foreach (char c in connectionString)
            {
                if (!isInQuote && (c == '\'' || c == '"'))
                {
                    quoteChar = c;
                    currentPart.Add(c);
                    isInQuote = true;
                    continue;
                }

                if (isInQuote && c == quoteChar)
                {
                    quoteChar = ' ';
                    isInQuote = false;
                    currentPart.Add(c);
                }
                else if (!isInQuote && c == ';')
                {
                    parts.Add(new string(currentPart.ToArray()));
                    currentPart.Clear();
                }
                else
                {
                    currentPart.Add(c);
                }
            }

            // A trailing ';' leaves currentPart empty, so no empty final part is added.
            if (currentPart.Count > 0)
                parts.Add(new string(currentPart.ToArray()));

            return parts.ToArray();
        }
        #endregion

        public virtual void AfterUpgrade(bool silent)
        {
            if (silent)
                return;
            
            UIManager.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);

        }

        /// <summary>
        /// Copies from this instance onto the argument. The database login fields are copied only
        /// when the target is also a DatabaseConnectionDataSource.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return;

            base.Assign(dataSource);

            if (!(dataSource is DatabaseConnectionDataSource dataSourceTyped))
                return;

            dataSourceTyped.AllowBetaDatabaseUpgrade = this.AllowBetaDatabaseUpgrade;
            dataSourceTyped.UseDBLogin = this.UseDBLogin;
            dataSourceTyped.SafeDBLoginPassword = this.SafeDBLoginPassword;
            dataSourceTyped.DBLoginUserName = this.DBLoginUserName;
        }

        public virtual void BeforeUpgrade(bool silent)
        {
        }

        public override bool ConnectionIDExists(Guid id)
        {
            string sql = $"SELECT 1 FROM {this.SQLTablePrefix}Connections WHERE ID = @ID;";

            IDbDataParameter[] parameters = { this.CreateParameter("@ID", GetGuidDBValue(id)) };

            // "SELECT 1" yields 1 only when a row with that ID exists.
            return this.ExecuteScalar(sql, parameters) == 1;
        }

        /// <summary>
        /// A null user ID does nothing; otherwise the user's personal connections are cleared and a
        /// fresh cache ID is stored, so any earlier cache ID for that user no longer matches.
        /// </summary>
        public override void ClearOldStyleUserVault(Guid? userID)
        {
            if (!userID.HasValue)
                return;

            string sql = $@"UPDATE {this.SQLTablePrefix}UserAccount
SET PersonalConnections = @PersonalConnections,
    PersonalConnectionCacheID = @PersonalConnectionCacheID
WHERE ID = @ID;";

            IDbDataParameter[] parameters = { this.CreateParameter("@PersonalConnections", DBNull.Value)
                , this.CreateParameter("@PersonalConnectionCacheID", GetGuidDBValue(Guid.NewGuid()))
                , this.CreateParameter("@ID", userID.Value) };

            this.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Without settings, or when the stored limits are already at least as tight as the ones
        /// given, only the success message is shown. Settings already set to automatic skip the
        /// dialog; otherwise Yes, No and the third button map to Automatic, custom minimal and
        /// maximal, and Disable, and Cancel leaves everything unchanged.
        /// </summary>
        public void ConfigureVersionManagementPrompt(Version minVersion, Version maxVersion)
        {
            if (!IsConfigureVersionManagementPromptSupported)
            {
                return;
            }

            DataSourceSettings dataSourceSettings = null;
            
            // A failure to load settings is logged and handled like missing settings rather than
            // aborting the prompt.
            try
            {
                dataSourceSettings = GetDataSourceSettings();
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }
            
            if (dataSourceSettings == null)
            {
                UIManager.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);
                return;
            }

            // The custom option's button text is blank unless this is the data source currently
            // held by ConnectionManager.
            bool isVaultDataSource = ID == ConnectionManager.DataSource?.ID;

            if (IsConfiguredVersionManagementMoreRestrictiveThanProvidedValues(dataSourceSettings, minVersion, maxVersion))
            {
                UIManager.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);
                return;
            }

            VersionManagementConfiguration configuration;
            if (dataSourceSettings.VersionManagementSetToAutomatic)
            {
                configuration = VersionManagementConfiguration.Automatic;
            }
            else
            {
                DialogResult result = UIService.ShowYesNoCancelMessage(
                    ImageResources.RibbonCheckVersionLarge,
                    UIResources.lblYourDatabaseUpgradeWasSuccessfulDoYouWantToConfigureVersionManagementForThisVersion,
                    LocalizationManager.GetEnumText(VersionManagementConfiguration.Automatic),
                    isVaultDataSource ? LocalizationManager.GetEnumText(VersionManagementConfiguration.CustomMinimalAndMaximalVersion) : string.Empty,
                    LocalizationManager.GetEnumText(VersionManagementConfiguration.Disable));

                if (result == DialogResult.Cancel)
                    return;
                
                configuration = result switch
                {
                    DialogResult.Yes => VersionManagementConfiguration.Automatic,
                    DialogResult.No => VersionManagementConfiguration.CustomMinimalAndMaximalVersion,
                    _ => VersionManagementConfiguration.Disable
                };
            }
            
            ProcessVersionManagementConfigurationResult(configuration, dataSourceSettings, minVersion, maxVersion);
        }

        /// <summary>
        /// Null settings count as restrictive, and settings with neither version valid count as not
        /// restrictive. Otherwise an invalid side counts as restrictive. Example: stored minimum
        /// 2023.1 with no maximum, upgrade minimum 2022.3: 2023.1 &gt;= 2022.3 and the missing
        /// maximum passes, so the result is true.
        /// </summary>
        private static bool IsConfiguredVersionManagementMoreRestrictiveThanProvidedValues(DataSourceSettings dataSourceSettings, Version minVersionFromDBUpgrade, Version maxVersionFromDBUpgrade)
        {
            if (dataSourceSettings == null)
            {
                return true;
            }

            // Both limits are read from the Linux fields of the settings.
            string minVersionFromSettings = GetRDMMinimalVersion(dataSourceSettings);
            string maxVersionFromSettings = GetRDMMaximalVersion(dataSourceSettings);

            if (!VersionUtils.IsValid(minVersionFromSettings) && !VersionUtils.IsValid(maxVersionFromSettings))
            {
                return false;
            }

            bool isMinVersionMoreRestrictive = !VersionUtils.IsValid(minVersionFromSettings) || new Version(minVersionFromSettings) >= minVersionFromDBUpgrade;
            bool isMaxVersionMoreRestrictive = !VersionUtils.IsValid(maxVersionFromSettings) || new Version(maxVersionFromSettings) <= maxVersionFromDBUpgrade;

            return isMinVersionMoreRestrictive && isMaxVersionMoreRestrictive;
        }
        /// <summary>
        /// Empty connection strings give null instead of a connection; overrides can return another
        /// provider's connection.
        /// </summary>
        public virtual IDbConnection CreateDbConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return null;

            return new SqlConnection(connectionString);
        }

        public virtual IDbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        public virtual IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection)
        {
            if (dbConnection == null)
                return null;

            IDbCommand dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = sql;

            return dbCommand;
        }

        /// <summary>
        /// Returns null without a transaction; the command is built on the transaction's own
        /// connection and then enlisted in it.
        /// </summary>
        public virtual IDbCommand CreateDbCommand(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters, int commandTimeout = -1, bool prepareCommand = true)
        {
            if (dbTransaction == null)
                return null;

            IDbCommand dbCommand = this.CreateDbCommand(sql, dbTransaction.Connection, parameters, commandTimeout, prepareCommand);
            dbCommand.Transaction = dbTransaction;

            return dbCommand;
        }

        /// <summary>
        /// A timeout of -1 leaves the provider's default in place, and parameters are attached
        /// before PrepareDbCommand so preparation sees them.
        /// </summary>
        public virtual IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters, int commandTimeout = -1, bool prepareCommand = true)
        {
            IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection);
            if (commandTimeout != -1)
                dbCommand.CommandTimeout = commandTimeout;

            if (!ArrayUtils.IsNullOrEmpty(parameters))
                AddParameters(dbCommand, parameters);

            if (prepareCommand)
                this.PrepareDbCommand(dbCommand);

            return dbCommand;
        }

        /// <summary>
        /// Always targets the configured database, never master.
        /// </summary>
        public IDbConnection CreateDbConnection(int? connectTimeout = null)
        {
            return this.CreateDbConnection(false, connectTimeout);
        }

        public virtual IDbConnection CreateDbConnection(bool master, int? connectTimeout = null)
        {
            // When master is true the connection string is rewritten to target the "master"
            // database, otherwise the database name is left to InjectConnectionString.
            string validConnectionString = this.InjectConnectionString(this.ConnectionString, master ? "master" : null, connectTimeout);
            IDbConnection dbConnection = this.CreateDbConnection(validConnectionString);

            if (dbConnection == null)
                return null;

            // Refreshes the shared readiness flag on every call, either from an already open
            // connection or by asking IsReadyToQueryDatabase.
            this.ReadyToQueryDatabase = dbConnection.State == ConnectionState.Open || this.IsReadyToQueryDatabase();

            return dbConnection;
        }

        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value)
        {
            IDbDataParameter parameter = this.CreateParameter(name, value);
            parameter.DbType = dbType;

            return parameter;
        }

        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value, int size)
        {
            IDbDataParameter parameter = this.CreateParameter(name, value);
            parameter.Size = size;
            parameter.DbType = dbType;

            return parameter;
        }

        /// <summary>
        /// A null value is stored as DBNull.Value, so callers can pass null for SQL NULL.
        /// </summary>
        public virtual IDbDataParameter CreateParameter(string name, object value)
        {
            IDbDataParameter parameter = this.CreateParameter();
            parameter.ParameterName = name;

            if (value == null)
                value = DBNull.Value;

            parameter.Value = value;

            return parameter;
        }

        public virtual void DatabaseVersionInit(int dbVersion)
        {
        }

        public override bool DeleteConnection(Connection connection)
        {
            if (connection == null)
                return false;

            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                if (dbConnection == null)
                    return false;

                this.OpenConnection(dbConnection);

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();
                try
                {
                    Todo.DeleteTodos(connection, dbTransaction);
                    this.DeleteConnection(connection, dbTransaction);
                    Attachment.DeleteAttachments(connection, dbTransaction);
                    dbTransaction.Commit();

                    return true;
                }
                catch (Exception exception)
                {
                    this.Rollback(dbTransaction);

                    LogManager.LogError(exception);
                    UIManager.ShowMessage(exception.ToString());
                }
            }

            return false;
        }

        public override bool DeleteDataSourceSettingHistory(int historyId)
        {
            string sql = "DELETE FROM " + this.SQLTablePrefix + "DataSourceSettingHistory WHERE ID = @ID";

            IDbDataParameter[] parameters = { this.CreateParameter("@ID", historyId) };

            // True only when exactly one row was deleted, so a missing ID returns false.
            if (this.ExecuteNonQuery(sql, parameters) == 1)
                return true;

            return false;
        }

        public int ExecuteNonQuery(string sql)
        {
            // The cast selects the parameter-array overload instead of recursing into this one.
            return this.ExecuteNonQuery(sql, (IDbDataParameter[])null);
        }

        public bool DatabaseBreakingChangeScriptsPrompt()
        {
            return UIManager.ShowConfirmationMessage(MsgResources.RunDatabaseBreakingChangeScripts, messageBoxIcon: MessageBoxIcon.Question);
        }
        
        public void HideWaitProgress()
        {
            UIManager.HideWaitProgress();
        }

        public bool IsControlKeyPressed
        {
            get
            {
                return UIService.ControlPressed;
            }
        }

        private void CheckEncryptionConfig()
        {
        }

        private string EncryptWithEncryptionConfig(string value)
        {
            return value;
        }

        private string DecryptWithEncryptionConfig(string value)
        {
            return value;
        }

        private static string GetRDMMaximalVersion(DataSourceSettings dataSourceSettings)
        {
            return dataSourceSettings.RDMMaximalVersionLinux;
        }

        private static string GetRDMMinimalVersion(DataSourceSettings dataSourceSettings)
        {
            return dataSourceSettings.RDMMinimalVersionLinux;
        }
        public void ShowUpgradeError(Exception ex, DatabaseUpgradeAction action)
        {
            UIService.ShowValidationMessage($"{MsgResources.ADatabaseUpgradeIsRequiredConnectTo}{ex.Message}");
        }
        public void ShowWaitProgress(bool silent)
        {
            // Silent runs show the initializing text instead of the upgrading text.
            UIManager.ShowWaitProgress(silent ? MsgResources.InitializingDataSource : MsgResources.UpgradingDatabase, 500);
        }

        public bool UpgradeConfirmationPrompt()
        {
            // The target version shown to the user is Upgrader.UpgradeActionCount.
            return UIService.ShowConfirmationMessage($"{UIResources.lblDatabaseUpgradeRequired}\n\n{UIResources.lblDataSourceName}: {Name}\n{UIResources.lblCurrentVersion}: {DatabaseVersion}\n{UIResources.lblTargetVersion}: {Upgrader.UpgradeActionCount}", messageBoxIcon: MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The base implementation accepts every database; subclasses override it to add checks.
        /// </summary>
        public virtual bool ValidateDatabase(Action<string> logInfo, IWindow parentWindow, bool showUpgrade)
        {
            return true;
        }

        protected virtual IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            IDbDataAdapter dbDataAdapter = new SqlDataAdapter();
            dbDataAdapter.SelectCommand = dbCommand;

            return dbDataAdapter;
        }

        protected virtual IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        protected DialogResult ShowUpgradeNotAvailable(IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true)
        {
            return UIService.ShowUpgradeNotAvailable(this, parentWindow, values, showUpgrade, useSchema);
        }

        /// <summary>
        /// Returns true without a query when detection is unsupported or there are no items, and
        /// false when no database connection could be created. Otherwise it returns false as soon
        /// as any batch of IDs counts a match.
        /// </summary>
        public override bool PreValidateImportedIDsForMoveVaultViolations(ConnectionEngine engine, List<Guid> items, bool isAdmin)
        {
            if (!IsMoveVaultDetectionSupported)
            {
                return true;
            }

            if (ArrayUtils.IsNullOrEmpty(items))
            {
                return true;
            }

            using (IDbConnection dbConnection = CreateDbConnection())
            {
                if (dbConnection != null)
                {
                    OpenConnection(dbConnection);
                    
                    // The SQL always names eight ID parameters, so one prepared command is reused
                    // for every batch of eight IDs.
                    const int maxParameters = 8;
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>(maxParameters);
                    // SetCount gives the list eight slots so the span can fill them by index;
                    // @RepositoryID, when added, becomes a ninth entry after them.
                    CollectionsMarshal.SetCount(parameters, maxParameters);
                    Span<IDbDataParameter> paramSpan = CollectionsMarshal.AsSpan(parameters);

                    int i = 0;
                    // Unused slots stay DBNull, and "IN" never matches NULL, so a first batch of
                    // fewer than eight IDs matches only the real ones.
                    paramSpan[i++] = CreateParameter("@ID1", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID2", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID3", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID4", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID5", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID6", DbType.Guid, DBNull.Value);
                    paramSpan[i++] = CreateParameter("@ID7", DbType.Guid, DBNull.Value);
                    paramSpan[i] = CreateParameter("@ID8", DbType.Guid, DBNull.Value);

                    string joinClause = string.Empty;
                    string whereClause = "u.ID IS NOT NULL";

                    // In Vault mode or for non-administrators, a match is a connection in a
                    // user-ID repository other than the current one, or in any existing or
                    // historical repository other than the current one. For administrators outside
                    // Vault mode, only connections whose RepositoryID matches a user ID count.
                    if (VaultMode == VaultMode.Vault || !isAdmin)
                    {
                        whereClause = "(u.ID IS NOT NULL AND u.ID <> @RepositoryID) OR (r.ID IS NOT NULL AND r.ID <> @RepositoryID)";
                        joinClause = $@"LEFT OUTER JOIN (SELECT ID FROM {SQLTablePrefix}Repository UNION SELECT RepositoryID FROM {SQLTablePrefix}RepositoryHistory) r ON r.ID = c.RepositoryID
    ";

                        parameters.Add(CreateParameter("@RepositoryID", GetGuidDBValue(engine.RepositoryID)));
                    }

                    IDbCommand dbCommand = CreateDbCommand($@"SELECT
    {SQLCount}
FROM
    (SELECT RepositoryID, ID FROM {SQLTablePrefix}Connections WHERE ID IN (@ID1, @ID2, @ID3, @ID4, @ID5, @ID6, @ID7, @ID8)
     UNION
     SELECT RepositoryID, ConnectionID FROM {SQLTablePrefix}ConnectionHistory WHERE ConnectionID IN (@ID1, @ID2, @ID3, @ID4, @ID5, @ID6, @ID7, @ID8)) c
    {joinClause}LEFT OUTER JOIN (SELECT ID FROM {SQLTablePrefix}UserSecurity UNION SELECT UserInfoID FROM {SQLTablePrefix}UserInfoHistory) u ON u.ID = c.RepositoryID
WHERE
    {whereClause};", dbConnection, parameters.ToArray());

                    PrepareDbCommand(dbCommand);

                    // The local list is replaced by its remainder on each pass, so the caller's
                    // list is left unchanged.
                    while (!ArrayUtils.IsNullOrEmpty(items))
                    {
                        Guid[] itemsSubList = items.Take(maxParameters).ToArray();
                        items = items.Skip(maxParameters).ToList();

                        // A short last batch overwrites only its own slots, so the remaining slots
                        // keep the previous batch's IDs. Those IDs already counted zero, so the
                        // total is unchanged. Example: ten IDs run as 1 to 8, then 9, 10 and 3 to
                        // 8.
                        for (int j = 0; j < maxParameters; j++)
                        {
                            if (j >= itemsSubList.Length)
                            {
                                break;
                            }

                            parameters[j].Value = GetGuidDBValue(itemsSubList[j]);
                        }

                        // A DBNull result is treated as no match.
                        object result = dbCommand.ExecuteScalar();

                        // make sure the connection is not visible outside the user scope 
                        if (result != DBNull.Value && Convert.ToInt32(result) > 0)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }
   }
}
