/*
 * Provides the shared SQL-backed behaviour of a connection data source: opening provider
 * connections, building commands and parameters, running the database-upgrade prompts and
 * version-management setup, and performing a few direct table operations. Connections come from
 * CreateDbConnection, which feeds the abstract ConnectionString through InjectConnectionString and
 * sets ReadyToQueryDatabase. That flag in turn decides whether DatabaseVersion is read from the
 * server or from OfflineEngine. Commands are built by layered CreateDbCommand overloads that
 * attach parameters and call PrepareDbCommand. The SQL dialect pieces (SQLGetUtcDate, SQLNewGuid,
 * SQLCount, SQLTablePrefix and others) default to SQL Server syntax and are virtual, so derived
 * sources can swap them while reusing the query text built here.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using Microsoft.Data.SqlClient;
using Daldevel.RemoteDesktopManager.Managers;
using System.Transactions;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Security;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Clients.Models;
using Core;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        private string advancedParameters;

        public abstract string ConnectionString { get; }

        private const string CONNECTIONCACHEID = "ConnectionCacheID";
        private const string INTELLIGENTCACHEID = "IntelligentCacheID";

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

        public bool DatabaseBreakingChangeScriptsPrompt() => UIManager.ShowConfirmationMessage(MsgResources.RunDatabaseBreakingChangeScripts, false, MessageBoxIcon.Question);

        public void HideWaitProgress()
        {
            UIManager.HideWaitProgress();
        }

        public void ShowWaitProgress(bool silent)
        {
            // The silent flag only picks the wait text: InitializingDataSource when silent,
            // UpgradingDatabase otherwise; the 500 is passed through unchanged to UIManager.
            UIManager.ShowWaitProgress(silent ? MsgResources.InitializingDataSource : MsgResources.UpgradingDatabase, 500);
        }

        /// <summary>
        /// Returns true when the stored settings already bound the version range at least as
        /// tightly as the upgrade's range, so no prompt is needed. Null settings count as
        /// restrictive, and settings with neither bound valid count as not restrictive. A missing
        /// bound on one side counts as restrictive on that side. Example: configured min 5.0
        /// against upgrade min 4.2 gives 5.0 &gt;= 4.2, true; if configured max 6.0 is also &lt;=
        /// upgrade max 6.1, the result is true.
        /// </summary>
        private static bool IsConfiguredVersionManagementMoreRestrictiveThanProvidedValues(DataSourceSettings dataSourceSettings, Version minVersionFromDBUpgrade, Version maxVersionFromDBUpgrade)
        {
            if (dataSourceSettings == null)
            {
                return true;
            }

            var dataSourceSettingsMinVersion = GetRDMMinimalVersion(dataSourceSettings);
            var dataSourceSettingsMaxVersion = GetRDMMaximalVersion(dataSourceSettings);

            if (!VersionUtils.IsValid(dataSourceSettingsMinVersion) && !VersionUtils.IsValid(dataSourceSettingsMaxVersion))
            {
                return false;
            }

            var isMinimumVersionMoreRestrictive = !VersionUtils.IsValid(dataSourceSettingsMinVersion) || new Version(dataSourceSettingsMinVersion) >= minVersionFromDBUpgrade;
            var isMaximumVersionMoreRestrictive = !VersionUtils.IsValid(dataSourceSettingsMaxVersion) || new Version(dataSourceSettingsMaxVersion) <= maxVersionFromDBUpgrade;

            return isMinimumVersionMoreRestrictive && isMaximumVersionMoreRestrictive;
        }

        public bool IsControlKeyPressed => Kernel.UIService.ControlPressed;

        /// <summary>
        /// After a successful upgrade, either shows the plain success message or asks how version
        /// management should be configured, then hands the choice to
        /// ProcessVersionManagementConfigurationResult.
        /// </summary>
        public void ConfigureVersionManagementPrompt(Version minVersion, Version maxVersion)
        {
            if (!IsConfigureVersionManagementPromptSupported)
            {
                return;
            }

            DataSourceSettings dataSourceSettings = null;
       
            // A failure to read settings is only logged at debug level; the null settings that
            // result lead to the plain success message instead of an exception.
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

            // Compares this source's ID with the active data source's ID; only for that source is
            // the SetToCurrent button given a label.
            bool isLocalDs = ID == ConnectionManager.DataSource?.ID;

            if (IsConfiguredVersionManagementMoreRestrictiveThanProvidedValues(dataSourceSettings, minVersion, maxVersion))
            {
                UIManager.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);
                return;
            }

            VersionManagementConfiguration result;
            // When settings are already automatic the dialog is skipped and Automatic is applied
            // directly with the new min and max versions.
            if (dataSourceSettings.VersionManagementSetToAutomatic)
            {
                result = VersionManagementConfiguration.Automatic;
            }
            else
            {
                var yesNoCancel = Kernel.UIService.ShowYesNoCancelMessage(ImageResources.RibbonCheckVersionLarge, UIResources.lblYourDatabaseUpgradeWasSuccessfulDoYouWantToConfigureVersionManagementForThisVersion, LocalizationManager.GetEnumText(VersionManagementConfiguration.Automatic), isLocalDs ? LocalizationManager.GetEnumText(VersionManagementConfiguration.SetToCurrent) : string.Empty, LocalizationManager.GetEnumText(VersionManagementConfiguration.NoneOffline));

                if (yesNoCancel == DialogResult.Cancel)
                {
                    return;
                }

                // Yes maps to Automatic, No to SetToCurrent, and any other non-cancel result to
                // NoneOffline.
                result = yesNoCancel switch {
                    DialogResult.Yes => VersionManagementConfiguration.Automatic,
                    DialogResult.No => VersionManagementConfiguration.SetToCurrent,
                    _ => VersionManagementConfiguration.NoneOffline
                };
            }

            ProcessVersionManagementConfigurationResult(result, dataSourceSettings, minVersion, maxVersion);
        }

        /// <summary>
        /// An empty or null connection string yields a null connection instead of an exception, and
        /// callers such as DeleteConnection check for that null. Derived sources override this to
        /// return their own provider type.
        /// </summary>
        public virtual IDbConnection CreateDbConnection(string connectionString)
        {
            return string.IsNullOrEmpty(connectionString) ? null : new SqlConnection(connectionString);
        }

        public void ShowUpgradeError(Exception ex, DatabaseUpgradeAction action)
        {
            Kernel.UIService.ShowValidationMessage(MsgResources.ADatabaseUpgradeIsRequiredConnectTo + ex.Message);
        }
        
        public bool UpgradeConfirmationPrompt()
        {
            // Builds a multi-line confirmation showing the data source name, DatabaseVersion and
            // Upgrader.UpgradeActionCount under the target-version label.
            return Kernel.UIService.ShowConfirmationMessage(
$"{UIResources.lblDatabaseUpgradeRequired}\n\n{UIResources.lblDataSourceName}: {Name}\n{UIResources.lblCurrentVersion}: {DatabaseVersion}\n{UIResources.lblTargetVersion}: {Upgrader.UpgradeActionCount}", false, MessageBoxIcon.Information);
        }

        #region Database Upgrade 

        public virtual bool ValidateDatabase(Action<string> logInfo, IWindow parentWindow, bool showUpgrade)
        {
            return true;
        }

        protected virtual IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            // The command becomes the adapter's SelectCommand, so the adapter only supports
            // filling data from that query.
            IDbDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = dbCommand;
            return adapter;
        }

        protected virtual IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        protected DialogResult ShowUpgradeNotAvailable(IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true)
        {
            return Kernel.UIService.ShowUpgradeNotAvailable(this, parentWindow, values, showUpgrade, useSchema);
        }

        /// <summary>
        /// Reads the Linux-specific maximum version field; the minimum getter below likewise reads
        /// the Linux field.
        /// </summary>
        private static string GetRDMMaximalVersion(DataSourceSettings dataSourceSettings)
        {
            return dataSourceSettings.RDMMaximalVersionLinux;
        }

        private static string GetRDMMinimalVersion(DataSourceSettings dataSourceSettings)
        {
            return dataSourceSettings.RDMMinimalVersionLinux;
        }

        #endregion

        #region Properties
        public string AdvancedParameters
        {
            get
            {
                // Normalises every line ending to a single LF, so "a\r\nb\rc" is returned as
                // "a\nb\nc"; null or empty gives an empty string. The stored field keeps the raw
                // value.
                return string.IsNullOrEmpty(advancedParameters) ? string.Empty : StringUtils.NullToEmpty(advancedParameters).Replace("\r\n", "\n").Replace("\r", "\n");
            }
            set
            {
                advancedParameters = value;
            }
        }

        [DefaultValue(false)]
        public bool AllowBetaDatabaseUpgrade { get; set; }

        public bool AllowNonUpgradedDataSource => Managers.OptionManager.Options.AllowNonUpgradedDataSource;

        /// <summary>
        /// The returned names match the DatabaseInfo columns that ForceSecurityChangeSQL resets,
        /// picking the intelligent cache column only for SessionCachingType.Intelligent.
        /// </summary>
        public string CacheFieldName => SessionCachingType == SessionCachingType.Intelligent ? INTELLIGENTCACHEID : CONNECTIONCACHEID;

        [XmlIgnore]
        public string ConnectionDomain { get; set; }

        [XmlIgnore]
        public SecureString ConnectionPassword { get; set; }

        public override bool SharedSettingsSupported => true;

        [XmlIgnore]
        public string ConnectionUserName { get; set; }

        public string CurrentLoggedUserName => Context.User.CurrentLoggedUserName;

        /// <summary>
        /// When offline, the local UTC clock stands in for the server clock; otherwise every read
        /// runs a query.
        /// </summary>
        public override DateTime CurrentServerUtcTime
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return DateTime.UtcNow;
                }
                return ExecuteScalar<DateTime>("SELECT " + SQLGetUtcDate);
            }
        }
        /// <summary>
        /// Uses a per-ID offset cached in SystemEventsManager, so the server is queried only once
        /// per data source. Offset = local minus server: with a local clock of 12:00:05 and a
        /// server clock of 12:00:00, the offset is 5 s and later reads return UtcNow minus 5 s. The
        /// first call returns the server time itself. Offline with no cached offset, the local
        /// clock is returned and nothing is cached.
        /// </summary>
        public override DateTime CurrentUtcTime
        {
            get
            {
                TimeSpan? offset = SystemEventsManager.GetTimeOffset(ID);
                if (offset.HasValue)
                {
                    return DateTime.UtcNow - offset.Value;
                }

                // Connection Data Source is not the same
                // Server query is necessary to compute offset
                if (OfflineManager.IsOffline)
                {
                    return DateTime.UtcNow;
                }

                DateTime baseDateTime = DateTime.UtcNow;
                DateTime serverDateTime = ExecuteScalar<DateTime>("SELECT " + SQLGetUtcDate);
                SystemEventsManager.SetTimeOffset(ID, baseDateTime - serverDateTime);
                return serverDateTime;
            }
        }

        public virtual string Database { get; set; }
        
        public override int DatabaseVersion
        {
            get
            {
                // ReadyToQueryDatabase is set by CreateDbConnection; until a usable connection
                // exists, the version comes from the offline engine.
                return ReadyToQueryDatabase ? base.DatabaseVersion : OfflineEngine.DatabaseVersion;
            }
        }

        private static bool RunMultiThreaded => !OptionManager.Options.DisableMultiThreadLoading;

        [XmlIgnore]
        public string DBLoginPassword
        {
            get
            {
                // The password lives only as an encrypted string in SafeDBLoginPassword, using
                // EncryptionManager with Key(); empty values stay empty on both read and write,
                // with no encryption call.
                return string.IsNullOrEmpty(SafeDBLoginPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeDBLoginPassword, Key());
            }

            set
            {
                SafeDBLoginPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Key()); ;
            }
        }

        public string DBLoginUserName { get; set; }

        /// <summary>
        /// Joins predicates with " AND " and adds no parentheses, so ["a = 1", "b = 2"] becomes "a
        /// = 1 AND b = 2"; null or an empty list gives an empty string.
        /// </summary>
        public static string BuildPredicates(List<string> predicates)
        {
            if (predicates == null || predicates.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < predicates.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(" AND ");
                }

                builder.Append(predicates[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates one new GUID and writes it to both cache ID columns of DatabaseInfo, to every
        /// Repository row and to the Appearance, Security and Global cache rows. It also stamps
        /// those rows with the server's UTC date and increments their counters.
        /// </summary>
        public virtual string ForceSecurityChangeSQL => $@"DECLARE @CacheID UNIQUEIDENTIFIER = {SQLNewGuid};

UPDATE {SQLTablePrefix}DatabaseInfo
SET {CONNECTIONCACHEID} = @CacheID
   ,{INTELLIGENTCACHEID} = @CacheID;
   
UPDATE {SQLTablePrefix}Repository
SET CacheID = @CacheID
   ,CacheIDDate = {SQLGetUtcDate}
   ,CacheIDCount = CacheIDCount + 1;

UPDATE {SQLTablePrefix}Cache
SET ID = @CacheID
   ,Date = {SQLGetUtcDate}
   ,Count = Count + 1
WHERE Name IN ('{CacheName.Appearance}', '{CacheName.Security}', '{CacheName.Global}');";

        public override bool HasTwoFactorConfigured
        {
            get
            {
                // && binds tighter than ||: true when custom-security user settings exist with a
                // two-factor type other than None, or when the base reports two-factor configured.
                return Context.CustomSecurity.UserSettings != null && Context.CustomSecurity.UserSettings.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None || base.HasTwoFactorConfigured;
            }
        }

        /// <summary>
        /// Access requests are ready only once both ConnectionPassword and ConnectionUserName are
        /// non-empty.
        /// </summary>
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

        protected bool HasValidatedCredentials => !ConnectionPassword.IsNullOrEmpty() && !string.IsNullOrEmpty(ConnectionUserName);

        [XmlIgnore]
        public override bool IsReady
        {
            get
            {
                // In a non-main vault mode with a parent source, readiness is read from the
                // parent, and the setter below ignores writes so that only the parent's state
                // counts.
                if (VaultMode != VaultMode.Main && VaultModeParentDataSource != null)
                {
                    return VaultModeParentDataSource.IsReady;
                }

                return base.IsReady;
            }
            set
            {
                if (VaultMode != VaultMode.Main && VaultModeParentDataSource != null)
                {
                    return;
                }

                base.IsReady = value;
            }
        }

        public virtual bool IsSystemAdministrator => false;

        public string SafeLucidClientApp { get; set; }

        public virtual int MaxUpgradeRetry => 0;

        public string SafeDBLoginPassword { get; set; }

        public virtual ServerType ServerType
        {
            get
            {
                return ServerType.DaldevelServer;
            }
        }

        [XmlIgnore]
        public bool SilentUpdate { get; set; }
        public virtual string SQLTablePrefix => string.Empty;

        [XmlIgnore]
        public int StopAtStep { get; set; }

        /// <summary>
        /// Get datasource support offline mode
        /// </summary>
        public override bool SupportOfflineMode => true;

        public virtual bool SupportResetConnectionHistorySQL => false;

        public virtual bool SupportStoredDataSourceSettings => true;

        public override bool SupportSubConnectionMigration => true;

        [DefaultValue(false)]
        public virtual bool UseDBLogin { get; set; }

        [DefaultValue(false)]
        public virtual bool UserNameEditable { get; set; }

        #endregion

        #region Accessible internally

        [XmlIgnore]
        internal bool ReadyToQueryDatabase { get; set; }

        /// <summary>
        /// These SQL fragments use SQL Server syntax by default and are virtual so derived sources
        /// can substitute their own dialect in shared query text.
        /// </summary>
        internal virtual string SQLGetDataSize => "DATALENGTH";

        internal virtual string SQLGetUtcDate => "GETUTCDATE()";

        internal virtual string SQLCount => "COUNT_BIG(*)";

        internal virtual string SQLIsNullSyntax => string.Empty;

        internal virtual string SQLNewGuid => "NEWID()";

        internal virtual string SQLVariableDeclare => "DECLARE";
        #endregion

        #region Accessible only to derived class

        protected virtual string SQLConcatSeparator => "+";

        protected virtual string SQLMaxVersion
        {
            get
            {
                if (!Security.IsRepositorySupported)
                {
                    return $@"SELECT MAX(Version) AS Version, {SQLServerCurrentVersion} AS [{SQLServerCurrentVersion}] FROM (
    SELECT MAX(c.Version) AS Version FROM {SQLTablePrefix}Connections c
    UNION ALL
    SELECT MAX(c.Version) AS VERSION FROM {SQLTablePrefix}ConnectionHistory c
) a;";
                }

                return $@"SELECT MAX(Version) AS Version, {SQLServerCurrentVersion} AS [{SQLServerCurrentVersion}] FROM (
    SELECT MAX(c.Version) AS Version FROM {SQLTablePrefix}Connections c{" WHERE  RepositoryID = @RepositoryID"}
    UNION ALL
    SELECT MAX(c.Version) AS VERSION FROM {SQLTablePrefix}ConnectionHistory c WHERE RepositoryID = @RepositoryID
    UNION ALL
    SELECT MAX(c.Version) AS Version FROM {SQLTablePrefix}ConnectionHistory c WHERE RepositoryID = @RepositoryID AND HistoryType = 'M'
) a;";
            }
        }

        protected virtual string SQLServerCurrentVersion => "@@DBTS";

        protected virtual bool SupportAttachmentCount => false;

        protected virtual bool SupportHandbookCount => false;

        protected virtual bool SupportTodoOpenCount => false;
        #endregion

        #region Static Methods

        /// <summary>
        /// Any text that Guid.TryParse rejects, including null or empty, becomes DBNull.Value, so
        /// it can be passed directly as a parameter value.
        /// </summary>
        public static object ToDBGuid(string value)
        {
            if (!Guid.TryParse(value, out Guid newGuidValue))
            {
                return DBNull.Value;
            }
            return newGuidValue;
        }

        /// <summary>
        /// Splits on semicolons that lie outside single or double quotes and keeps the quote
        /// characters in the pieces. For example, "Server=x;Password='a;b'" gives ["Server=x",
        /// "Password='a;b'"]. A trailing semicolon adds no empty entry, but ";;" in the middle
        /// does. Inside a quote only the same quote character closes it, so "'a\"b'" stays one
        /// quoted run.
        /// </summary>
        public static string[] SplitConnectionString(string connectionString)
        {
            System.Collections.Generic.List<string> output = new List<string>();
            bool insideQuote = false;
            char currentQuote = ' ';
            List<char> outputWord = new List<char>();

            foreach (char c in connectionString)
            {
                if (!insideQuote && (c == '\'' || c == '\"'))
                {
                    currentQuote = c;
                    outputWord.Add(c);
                    insideQuote = true;
                }
                else if (insideQuote && c == currentQuote)
                {
                    currentQuote = ' ';
                    insideQuote = false;
                    outputWord.Add(c);
                }
                else if (!insideQuote && c == ';')
                {
                    output.Add(new string(outputWord.ToArray()));
                    outputWord.Clear();
                }
                else
                {
                    outputWord.Add(c);
                }
            }

            if (outputWord.Count > 0)
            {
                output.Add(new string(outputWord.ToArray()));
            }

            return output.ToArray();
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Silent upgrades skip the success message; the version-management prompt shows its own
        /// success message on some of its paths.
        /// </summary>
        public virtual void AfterUpgrade(bool silent)
        {
            if (silent)
            {
                return;
            }
            UIManager.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);
        }

        /// <summary>
        /// Copies this source's DB-login settings onto the given source, in that direction, after
        /// the base assignment. The password is copied in its stored encrypted form. Sources that
        /// are not DatabaseConnectionDataSource receive only the base fields.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            base.Assign(dataSource);

            if (!(dataSource is DatabaseConnectionDataSource databgalvoTecSource))
            {
                return;
            }

            databgalvoTecSource.AllowBetaDatabaseUpgrade = AllowBetaDatabaseUpgrade;
           
            databgalvoTecSource.UseDBLogin = UseDBLogin;
            databgalvoTecSource.SafeDBLoginPassword = SafeDBLoginPassword;
            databgalvoTecSource.DBLoginUserName = DBLoginUserName;
        }

        public virtual void BeforeUpgrade(bool silent)
        {
        }

        /// <summary>
        /// True only when the scalar equals 1; an ID that is not found gives no row, and the result
        /// is false.
        /// </summary>
        public override bool ConnectionIDExists(Guid id)
        {
            string sql = "SELECT 1 FROM " + SQLTablePrefix + "Connections WHERE ID = @ID;";

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                CreateParameter("@ID", GetGuidDBValue(id)),
            };

            return ExecuteScalar(sql, parameters) == 1;
        }

        /// <summary>
        /// A null userID does nothing. Otherwise the user's PersonalConnections is set to NULL and
        /// PersonalConnectionCacheID is replaced with a freshly generated GUID.
        /// </summary>
        public override void ClearOldStyleUserVault(Guid? userID)
        {
            if (!userID.HasValue)
            {
                return;
            }

            string sql = "UPDATE " + SQLTablePrefix + @"UserAccount
SET PersonalConnections = @PersonalConnections,
    PersonalConnectionCacheID = @PersonalConnectionCacheID
WHERE ID = @ID;";

            IDbDataParameter[] parameters = new IDbDataParameter[3]
            {
                CreateParameter("@PersonalConnections", DBNull.Value),
                CreateParameter("@PersonalConnectionCacheID", GetGuidDBValue(Guid.NewGuid())),
                CreateParameter("@ID", userID.Value)
            };

            ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Returns false when any imported ID already belongs, in Connections or ConnectionHistory,
        /// to a user vault, or, when restricted, to another repository. True means no violation was
        /// found or detection is off.
        /// </summary>
        public override bool PreValidateImportedIDsForMoveVaultViolations(ConnectionEngine engine, List<Guid> items, bool isAdmin)
        {
            if (!IsMoveVaultDetectionSupported)
            {
                return true;
            }

            if (items.IsNullOrEmpty())
            {
                return true;
            }

            // If no connection can be created, the check fails with false rather than passing.
            using var connection = CreateDbConnection();
            if (connection == null)
            {
                return false;
            }

            OpenConnection(connection);

            // The query has exactly eight ID slots, matched one-to-one by the first eight
            // parameters and filled per batch. Further parameters such as @RepositoryID are
            // appended after index 7.
            const int batchSize = 8;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>(batchSize)
            {
                CreateParameter("@ID1", DbType.Guid, DBNull.Value),
                CreateParameter("@ID2", DbType.Guid, DBNull.Value),
                CreateParameter("@ID3", DbType.Guid, DBNull.Value),
                CreateParameter("@ID4", DbType.Guid, DBNull.Value),
                CreateParameter("@ID5", DbType.Guid, DBNull.Value),
                CreateParameter("@ID6", DbType.Guid, DBNull.Value),
                CreateParameter("@ID7", DbType.Guid, DBNull.Value),
                CreateParameter("@ID8", DbType.Guid, DBNull.Value)
            };

            string join = string.Empty;
            string filter = "u.ID IS NOT NULL";

            // Shared vaults and non-admins get the stricter filter: any match owned by a user or
            // repository other than the current RepositoryID counts. Admins in other modes are
            // flagged only for user-owned matches.
            if (VaultMode == VaultMode.Shared || !isAdmin)
            {
                filter = "(u.ID IS NOT NULL AND u.ID <> @RepositoryID) OR (r.ID IS NOT NULL AND r.ID <> @RepositoryID)";
                join = $@"LEFT OUTER JOIN (SELECT ID FROM {SQLTablePrefix}Repository UNION SELECT RepositoryID FROM {SQLTablePrefix}RepositoryHistory) r ON r.ID = c.RepositoryID
    ";

                parameters.Add(CreateParameter("@RepositoryID", GetGuidDBValue(engine.RepositoryID)));
            }

            IDbCommand command = CreateDbCommand(
$@"SELECT
    {SQLCount}
FROM
    (SELECT RepositoryID, ID FROM {SQLTablePrefix}Connections WHERE ID IN (@ID1, @ID2, @ID3, @ID4, @ID5, @ID6, @ID7, @ID8)
     UNION
     SELECT RepositoryID, ConnectionID FROM {SQLTablePrefix}ConnectionHistory WHERE ConnectionID IN (@ID1, @ID2, @ID3, @ID4, @ID5, @ID6, @ID7, @ID8)) c
    {join}LEFT OUTER JOIN (SELECT ID FROM {SQLTablePrefix}UserSecurity UNION SELECT UserInfoID FROM {SQLTablePrefix}UserInfoHistory) u ON u.ID = c.RepositoryID
WHERE
    {filter};", connection, parameters.ToArray());

            PrepareDbCommand(command);

            // Consumes items eight at a time, so 20 IDs run three queries of 8, 8 and 4. It stops
            // at the first batch whose count is above zero.
            while (!items.IsNullOrEmpty())
            {
                Guid[] batch = items.Take(batchSize).ToArray();
                items = items.Skip(batchSize).ToList();

                for (int i = 0; i < batchSize; i++)
                {
                    if (i >= batch.Length)
                    {
                        break;
                    }

                    parameters[i].Value = GetGuidDBValue(batch[i]);
                }

                object result = command.ExecuteScalar();

                // A DBNull result is treated as no match rather than passed to Convert.
                if (result != DBNull.Value && Convert.ToInt32(result) > 0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Virtual Methods (DB Access)
        /// <summary>
        /// Create IDbDataAdapter for database access
        /// </summary>
        public virtual IDbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }
        public virtual IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection)
        {
            if (dbConnection == null)
            {
                return null;
            }

            IDbCommand command = dbConnection.CreateCommand();
            command.CommandText = sql;
            return command;
        }
        /// <summary>
        /// Builds the command on the transaction's connection, then sets Transaction after
        /// parameters are added and any prepare step has run. A null transaction gives a null
        /// command.
        /// </summary>
        public virtual IDbCommand CreateDbCommand(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters, int commandTimeout = -1, bool prepareCommand = true)
        {
            if (dbTransaction == null)
            {
                return null;
            }

            IDbCommand command = CreateDbCommand(sql, dbTransaction.Connection, parameters, commandTimeout, prepareCommand);
            command.Transaction = dbTransaction;
            return command;
        }
        public virtual IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters, int commandTimeout = -1, bool prepareCommand = true)
        {
            IDbCommand command = CreateDbCommand(sql, dbConnection);
            // A timeout of -1 leaves the provider's default command timeout untouched.
            if (commandTimeout != -1)
            {
                command.CommandTimeout = commandTimeout;
            }
            if (!ArrayUtils.IsNullOrEmpty(parameters))
            {
                AddParameters(command, parameters);
            }
            if (prepareCommand)
            {
                PrepareDbCommand(command);
            }
            return command;
        }
        public IDbConnection CreateDbConnection(int? connectTimeout = null)
        {
            return CreateDbConnection(false, connectTimeout);
        }
        public virtual IDbConnection CreateDbConnection(bool master, int? connectTimeout = null)
        {
            // Passing master asks InjectConnectionString to target the "master" database; the
            // timeout, if given, is also injected there.
            string connectionString = InjectConnectionString(ConnectionString, master ? "master" : null, connectTimeout);

            IDbConnection dbConnection = CreateDbConnection(connectionString);
            if (dbConnection == null)
            {
                return null;
            }
            // Each new connection refreshes ReadyToQueryDatabase: true when the connection is
            // already open, otherwise whatever IsReadyToQueryDatabase reports.
            ReadyToQueryDatabase = dbConnection.State == ConnectionState.Open || IsReadyToQueryDatabase();
            return dbConnection;
        }

        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value)
        {
            IDbDataParameter parameter = CreateParameter(name, value);
            parameter.DbType = dbType;
            return parameter;
        }
        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value, int size)
        {
            // Size is set before DbType; both override the type inferred when Value was assigned.
            IDbDataParameter parameter = CreateParameter(name, value);
            parameter.Size = size;
            parameter.DbType = dbType;
            return parameter;
        }
        public virtual IDbDataParameter CreateParameter(string name, object value)
        {
            IDbDataParameter parameter = CreateParameter();
            parameter.ParameterName = name;
            // A null value is stored as DBNull.Value, so callers can pass null for SQL NULL.
            if (value == null)
            {
                value = DBNull.Value;
            }
            parameter.Value = value;
            return parameter;
        }

        public virtual void DatabaseVersionInit(int dbVersion)
        {
        }

        public override bool DeleteConnection(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            using IDbConnection dbConnection = CreateDbConnection();
            if (dbConnection == null)
            {
                return false;
            }

            OpenConnection(dbConnection);
            IDbTransaction transaction = dbConnection.BeginTransaction();
            try
            {
                Todo.DeleteTodos(connection, transaction);
                DeleteConnection(connection, transaction);
                Attachment.DeleteAttachments(connection, transaction);

                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back, the error is logged, the full
                // exception text is shown to the user, and the method returns false.
                Rollback(transaction);
                LogManager.LogError(ex);
                UIManager.ShowMessage(ex.ToString());
            }
            return false;
        }

        public override bool DeleteDataSourceSettingHistory(int historyId)
        {
            var sql = $"DELETE FROM {SQLTablePrefix}DataSourceSettingHistory WHERE ID = @ID";

            IDbDataParameter[] parameters =
            {
                    CreateParameter("@ID", historyId)
            };

            // Success requires exactly one deleted row; an ID that is not found returns false.
            if (ExecuteNonQuery(sql, parameters) == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute a query and do not expected any result
        /// </summary>
        /// <returns>Number of rows affected</returns>
        public int ExecuteNonQuery(string sql)
        {
            // Delegates with null parameters, so the SQL must not reference any parameter
            // placeholders.
            return ExecuteNonQuery(sql, null);
        }
        #endregion
    }
}
