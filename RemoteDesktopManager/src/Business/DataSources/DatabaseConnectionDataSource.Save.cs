/*
 * Persists connections, data source settings, per-user overrides, roaming settings and two-factor
 * state to a relational database, and supplies shared reader and parameter helpers. The connection
 * and data source settings entry points open their own database connection and begin a
 * transaction. They pass that transaction to an overload that does the SQL, commit on success, and
 * on failure call Rollback, which swallows its own errors. Connection saves go through an
 * existence check, then either update or insert, with root connections checked for duplicates
 * first. Credential fields are cleared with empty values by ResetCredentialCache and with null by
 * BeforeLogoff.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        /// <summary>
        /// Clears the cached password, user name and domain to empty values rather than null,
        /// resets the engine cache, drops the session state stored under IDString, and only then
        /// logs the data source off.
        /// </summary>
        public override void ResetCredentialCache(bool clearAuthContext = true)
        {
            this.ConnectionPassword = StringUtils.EmptySecureString;
            this.ConnectionUserName = string.Empty;
            this.ConnectionDomain = string.Empty;
            this.Engine.ResetCache();

            DataSourceManager.RemoveSessionState(IDString);
            DataSourceAuthenticationManager.Logoff(this);
        }

        /// <summary>
        /// A null transaction is a no-op, and any exception thrown by the rollback itself is
        /// discarded, so callers inside catch blocks still log or rethrow their original error
        /// instead of a rollback failure.
        /// </summary>
        public void Rollback(IDbTransaction dbTransaction)
        {
            try
            {
                dbTransaction?.Rollback();
            }
            catch { }
        }

        /// <summary>
        /// Returns null when the connection is null, when no database connection can be created, or
        /// after a non-root failure has been rolled back and shown. Otherwise it returns true if
        /// the row already existed and was updated, and false if it was inserted. The engine
        /// defaults to Engine, and its current security provider is passed down.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            using var frame = DebugStopwatchManager.Create(nameof(SaveConnection), true, ProfilerLevel.Normal, false, false, "Database");

            if (connection == null)
                return null;

            using var connectionDb = this.CreateDbConnection();

            if (connectionDb == null)
                return null;

            engine ??= Engine;

            this.OpenConnection(connectionDb);

            using var transaction = connectionDb.BeginTransaction();
            try
            {
                // The collection expression wraps the single connection so it can share the batch
                // overload and its duplicate-root checks.
                var retVal = this.SaveConnections([connection], transaction, engine.SecurityProvider.Current);
                transaction.Commit();
                return retVal;
            }
            catch (RootException root)
            {
                // This handler must stay ahead of the general Exception handler; it rolls back and
                // rethrows with its stack kept, so duplicate-root errors reach the caller instead
                // of becoming a message box.
                this.Rollback(transaction);
                LogManager.LogError(root);
                throw;
            }
            catch (Exception ex)
            {
                this.Rollback(transaction);
                LogManager.LogError(ex);
                UIManager.ShowMessage(LogManager.ToStringExtendedStackTrace(ex, 5));
                return null;
            }
        }

        /// <summary>
        /// When the context has no UserID yet, an internal user is created first; if that fails,
        /// nothing is saved.
        /// </summary>
        public override void SaveConnectionOverrides(string content)
        {
            if (!this.Context.User.UserID.HasValue)
            {
                if (!Security.CreateInternalUserInfo())
                    return;

                var tempContent = content;
                // The content is assigned to the override state after LoadSecurity, so the
                // assignment lands on whatever state that call leaves in Context before the
                // database update runs.
                this.Engine.LoadSecurity();
                this.Context.UserOverride.ConnectionUserOverridesSaverString = tempContent;
            }
            this.UpdateUserOverrides(content);
        }
        
        /// <summary>
        /// Uses the same user bootstrap as the override savers and returns false if the internal
        /// user cannot be created. Only the SharedSettings part of the entity is written.
        /// </summary>
        public override bool SaveSharedSettings(UserProfileEntity userProfileEntity)
        {
            if (!this.Context.User.UserID.HasValue)
            {
                if (!Security.CreateInternalUserInfo())
                    return false;

                this.Engine.LoadSecurity();
            }

            return this.UpdateSharedSettings(userProfileEntity.SharedSettings);
        }

        /// <summary>
        /// Same bootstrap as SaveSharedSettings; the result is whatever UpdateUsageProfile reports.
        /// </summary>
        public override bool SaveUsageProfile(UsageProfile usageProfile)
        {
            if (!this.Context.User.UserID.HasValue)
            {
                if (!Security.CreateInternalUserInfo())
                    return false;

                this.Engine.LoadSecurity();
            }

            return this.UpdateUsageProfile(usageProfile);
        }

        /// <summary>
        /// Legacy twin of SaveConnectionOverrides, differing only in the override property and the
        /// update method it targets.
        /// </summary>
        public override void SaveConnectionOverridesLegacy(string content)
        {
            if (!this.Context.User.UserID.HasValue)
            {
                if (!Security.CreateInternalUserInfo())
                    return;

                var tempContent = content;
                this.Engine.LoadSecurity();

                this.Context.UserOverride.ConnectionUserOverridesSaverStringLegacy = tempContent;
            }
            this.UpdateUserOverridesLegacy(content);
        }
        
        /// <summary>
        /// Returns false for a null array, a missing database connection or any exception, which is
        /// rolled back and shown. A RootException is swallowed here too, unlike in SaveConnection.
        /// True means the batch committed, whether rows were inserted or updated.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            if (connections == null)
                return false;

            using var connection = this.CreateDbConnection();

            if (connection == null)
                return false;

            this.OpenConnection(connection);

            using var transaction = connection.BeginTransaction();
            try
            {
                this.SaveConnections(connections, transaction, Engine.SecurityProvider.Current);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                this.Rollback(transaction);
                LogManager.LogError(ex);
                UIManager.ShowMessage(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// For every connection it checks whether its ID is already stored, runs the root duplicate
        /// check for root entries, then updates or inserts. It returns true if at least one row was
        /// an update. For example, [existing A, new B] updates A, inserts B and returns true, while
        /// an empty list only runs the after-save hook and returns false.
        /// </summary>
        public bool SaveConnections(IEnumerable<Connection> connections, IDbTransaction dbTransaction, ISecurityProvider provider)
        {
            var atLeastOneOcurrenceUpdated = false;

            // Materialising the sequence enumerates it once and lets the same list be handed to
            // AfterSaveConnections.
            var connectionList = connections.ToList();
            foreach (var con in connectionList)
            {
                // The lookup runs inside the same transaction, so rows inserted earlier in this
                // loop are visible. If the input holds the same ID twice, the first copy is
                // inserted and the second becomes an update.
                var isUpdate = this.ConnectionExists(con.ID, dbTransaction);

                if (con.ConnectionType == ConnectionType.Root)
                {
                    DetectExtraRootConnection(con, dbTransaction, isUpdate);
                }
                
                if (isUpdate)
                    this.UpdateConnection(con, dbTransaction, provider);
                else
                    this.InsertConnection(con, dbTransaction, provider);

                atLeastOneOcurrenceUpdated |= isUpdate;
            }

            // The hook runs before the caller commits, so anything it writes shares the
            // transaction's outcome.
            AfterSaveConnections(connectionList, dbTransaction);

            return atLeastOneOcurrenceUpdated;
        }

        /// <summary>
        /// Serialises the settings to a string and writes it to DatabaseInfo with positional "?"
        /// placeholders, so the parameters must be added in placeholder order. The UPDATE has no
        /// WHERE clause and so touches every row. With history enabled, the same batch also records
        /// both user names and executes pr_UpdateAllConnectionCaches.
        /// </summary>
        public virtual void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, IDbTransaction dbTransaction)
        {
            List<IDbDataParameter> paramList = [CreateParameter("@Settings", SerializationManager.SaveObjectToString(dataSourceSettings))];

            if (!AllowDataSourceSettingsHistory)
            {
                ExecuteNonQuery(string.Format("UPDATE {0}DatabaseInfo SET Settings = ?", this.SQLTablePrefix), dbTransaction, paramList.ToArray());
            }
            else
            {

                // These two parameters must follow @Settings because they bind to the second and
                // third placeholders. A maxLength of 0 means no truncation, and a null name
                // becomes DBNull.
                paramList.Add(CreateParameter("@DataSourceSettingModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 0)));
                paramList.Add(CreateParameter("@DataSourceSettingModifiedUserName", ToDBString(SecurityManager.CurrentWindowsUserName, 0)));

                ExecuteNonQuery(string.Format("UPDATE {0}DatabaseInfo\r\n" +
                    "SET Settings = ?\r\n" +
                    "    ,DataSourceSettingModifiedLoggedUserName = ?\r\n" +
                    "    ,DataSourceSettingModifiedUserName = ?;\r\n    \r\n" +
                    "EXEC {0}pr_UpdateAllConnectionCaches;", this.SQLTablePrefix), dbTransaction, paramList.ToArray());
            }
        }

        /// <summary>
        /// Targets an explicit connection string. Failures are rolled back and shown but not logged
        /// or rethrown, so the caller cannot tell whether the save succeeded.
        /// </summary>
        public void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, string connectionString)
        {
            using var connection = this.CreateDbConnection(connectionString);

            if (connection == null)
                return;

            this.OpenConnection(connection);

            using var transaction = connection.BeginTransaction();
            try
            {
                this.SaveDataSourceSettings(dataSourceSettings, transaction);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                this.Rollback(transaction);
                UIManager.ShowMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as the connection-string overload, but it uses the data source's default
        /// connection.
        /// </summary>
        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            using var connection = this.CreateDbConnection();

            if (connection == null)
                return;

            this.OpenConnection(connection);

            using var transaction = connection.BeginTransaction();
            try
            {
                this.SaveDataSourceSettings(dataSourceSettings, transaction);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                this.Rollback(transaction);
                UIManager.ShowMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing while offline. Null or empty data deletes the stored setting instead of
        /// saving it, and a missing cache id is replaced by a new GUID. The setting is then updated
        /// if it already exists and inserted otherwise.
        /// </summary>
        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            if (OfflineManager.IsOffline)
                return;

            if (string.IsNullOrEmpty(data))
            {
                this.DeleteUserRoamingSettings(settingType);
                return;
            }

            if (string.IsNullOrEmpty(cacheId))
                cacheId = Guid.NewGuid().ToString();

            if (this.ExistsUserRoamingSettings(settingType))
            {
                this.UpdateUserRoamingSettings(settingType, cacheId, data);
                return;
            }

            this.InsertRoamingSettings(settingType, cacheId, data);
        }
        
        public void SendSchemaToSupport(string body = null)
        {
            try
            {
                string xml;
                // The wait cursor covers only schema extraction and is restored before the message
                // is sent.
                using (new WaitCursor())
                {
                    xml = this.GetSchemaXml();
                }
                
                // The thank-you message appears only when sending reports success. Any exception
                // is logged silently and then shown with its message.
                if (CloudManager.SendSchemaMessage(xml, body))
                    UIManager.ShowMessage(MsgResources.YourDatabaseSchemaWasSentToUsForAnalysisThankYou);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(string.Format(MsgResources.SchemaDumpFailedWithErrorXXY, Environment.NewLine, ex.Message));
            }
        }

        /// <summary>
        /// Follows the ShouldSerializeX convention that XmlSerializer and designers consult, so an
        /// empty value is left out of serialised output.
        /// </summary>
        public bool ShouldSerializeAdvancedParameters()
        {
            return !string.IsNullOrEmpty(advancedParameters);
        }

        /// <summary>
        /// Builds dialect text with every argument inserted verbatim. For example, ("day", -7,
        /// "GETDATE()") yields "dateadd(day, -7, GETDATE())". Derived classes can override this for
        /// other SQL dialects.
        /// </summary>
        public virtual string SQLGetDateAdd(string datepart, int number, string dateString)
        {
            return string.Format("dateadd({0}, {1}, {2})", datepart, number, dateString);
        }

        /// <summary>
        /// The base implementation reports nothing; derived data sources supply their own
        /// connection test.
        /// </summary>
        public virtual string TestConnection(string connectionString = null)
        {
            return null;
        }

        public virtual bool ShouldSerializeDBLoginUserName()
        {
            return !string.IsNullOrEmpty(this.DBLoginUserName);
        }

        public virtual bool ShouldSerializeSafeDBLoginPassword()
        {
            return !string.IsNullOrEmpty(this.SafeDBLoginPassword);
        }

        public bool ValidateDatabase(Action<string> logInfo)
        {
            return this.ValidateDatabase(logInfo, null, false);
        }

        /// <summary>
        /// Returns false only when an unlock prompt is shown and fails. It returns true when no
        /// second factor applies, or when a prior check is still valid and the data source is not
        /// locked.
        /// </summary>
        public bool ValidateTwoFactor(bool forcePrompt = false)
        {
            var saveCustomSecurityCache = false;
            
            TwoFactorInfo tFactorInfoLock = null;
            var settings = this.Context.CustomSecurity.UserSettings;
            var twoFactorInfo = settings.TwoFactorInfo;

            // When two-factor is configured on the data source but not in the user's custom
            // security settings, the data source configuration and its Duo* values are moved into
            // the user settings. The flag marks those settings for saving later.
            if (this.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None && twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.None)
            {
                twoFactorInfo = this.TwoFactorInfo;
                twoFactorInfo.DuoIntegrationKey = DuoIntegrationKey;
                twoFactorInfo.DuoSecretKey = DuoSecretKey;
                twoFactorInfo.DuoApiHostname = DuoApiHostname;
                twoFactorInfo.DuoUsername = DuoUsername;

                settings.TwoFactorInfo = this.TwoFactorInfo;
                settings.TwoFactorInfo.DuoIntegrationKey = DuoIntegrationKey;
                settings.TwoFactorInfo.DuoSecretKey = DuoSecretKey;
                settings.TwoFactorInfo.DuoApiHostname = DuoApiHostname;
                settings.TwoFactorInfo.DuoUsername = DuoUsername;
                
                saveCustomSecurityCache = true;
            }

            if (twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo)
            {
                // A Duo setup missing its integration key, secret key or API host name falls back
                // to the data source settings' keys, but only if those pass ValidateDuoSettings.
                // The user name is not taken from them.
                if (string.IsNullOrEmpty(twoFactorInfo.DuoIntegrationKey) || string.IsNullOrEmpty(twoFactorInfo.DuoSecretKey) || string.IsNullOrEmpty(twoFactorInfo.DuoApiHostname))
                {
                    var dataSource = EngineCurrencyManager.DataSourceEngine.DataSourceSettings;
                    if (dataSource != null && dataSource.ValidateDuoSettings())
                    {
                        // Working on a clone means the fallback keys are used for this prompt only
                        // and never written into the user's stored settings.
                        tFactorInfoLock = twoFactorInfo.Clone();
                        tFactorInfoLock.DuoIntegrationKey = dataSource.DuoIntegrationKey;
                        tFactorInfoLock.DuoSecretKey = dataSource.DuoSecretKey;
                        tFactorInfoLock.DuoApiHostname = dataSource.DuoAPIHostname;
                    }
                }
            }

            if (tFactorInfoLock == null)
                tFactorInfoLock = twoFactorInfo;

            if (tFactorInfoLock.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                // The prompt is skipped once a check has passed, unless the data source is locked
                // again or the caller forces it.
                if (forcePrompt || this.IsTwoFactorLocked || !this.IsTwoFactorChecked)
                {
                    if (!LockManager.EnsureDataSourceUnlockedTwoFactor(tFactorInfoLock))
                        return false;

                    // The data source level configuration and keys are cleared only after a
                    // successful unlock, so a failed prompt leaves them in place for the next
                    // attempt.
                    if (this.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                    {
                        this.TwoFactorInfo = new TwoFactorInfo();
                        this.DuoIntegrationKey = null;
                        this.DuoSecretKey = null;
                        this.DuoApiHostname = null;
                        this.DuoUsername = null;
                    }

                    // The migrated user settings are persisted only after the user has passed the
                    // check.
                    if (saveCustomSecurityCache)
                        DataSourceManager.SaveUserSettings(Engine);

                    this.IsTwoFactorChecked = true;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns DBNull for null so the result can go straight into a parameter value. A
        /// maxLength of 0 or less leaves the text unchanged. Otherwise the text is cut to maxLength
        /// characters, so "abcdef" with 4 gives "abcd", while "abc" with 4 stays "abc".
        /// </summary>
        internal static object ToDBString(string value, int maxLength = 0)
        {
            if (value == null)
                return DBNull.Value;

            if (maxLength <= 0)
                return value;

            if (value.Length < maxLength)
                return value;

            return value.Substring(0, maxLength);
        }
        
        /// <summary>
        /// Empty hook that derived classes can use to run extra SQL inside the save transaction
        /// after all rows are written.
        /// </summary>
        internal virtual void AfterSaveConnections(IEnumerable<Connection> connections, IDbTransaction dbTransaction)
        {
        }

        internal Connection[] GetAllRepositoryEntries(ConnectionEngine engine, Guid repositoryID, IDbTransaction transaction)
        {
            using var frame = DebugStopwatchManager.Create(nameof(GetAllRepositoryEntries), true, ProfilerLevel.Normal, false, false, "Database");

            var connections = new List<Connection>();
            var databaseCons = new List<DatabaseConnectionInformation>();

            // The command is created on the transaction's own connection and must be enlisted in
            // it, because providers reject commands on a connection with a pending transaction
            // unless they are bound to it.
            using (var cmd = this.CreateGetAllRepositoryEntriesCommand(transaction.Connection, repositoryID))
            {
                cmd.Transaction = transaction;

                using var _ = DebugStopwatchManager.Create(FormatLogSQL(cmd.CommandText), true, ProfilerLevel.Verbose);

                using var reader = cmd.ExecuteReader();
                ReadConnections(engine, reader, databaseCons);
            }

            // Raw rows are gathered first and the reader is disposed before decryption runs. Each
            // info object is disposed afterwards, once its connection has been produced.
            DecryptAndDeserializeConnections(engine, databaseCons, connections);

            foreach (var conInfo in databaseCons)
                conInfo.Dispose();

            return connections.ToArray();
        }

        /// <summary>
        /// Offline, this loads the settings from the offline copy if not already loaded and returns
        /// the engine's instance. Data sources without stored settings get a fresh object naming
        /// the default security provider. Otherwise DatabaseInfo is read through the given
        /// transaction, so uncommitted writes in it are visible.
        /// </summary>
        internal virtual DataSourceSettings? GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            var engine = Engine;
            
            if (IsOffline)
            {
                ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);
                return engine.DataSourceSettings;
            }

            if (!this.SupportStoredDataSourceSettings)
                return new DataSourceSettings
                {
                    SecurityProviderName = DefaultSecurityProvider.ProviderName
                };

            var table = this.GetData("SELECT * FROM " + this.SQLTablePrefix + "DatabaseInfo", null, dbTransaction);
            return ProcessDataSourceSettings(table);
        }

        /// <summary>
        /// The base message ignores the exception; overrides can inspect it to produce something
        /// more specific.
        /// </summary>
        internal virtual string GetProcessUnableToSaveUserInfoMesage(Exception exception)
        {
            return MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf;
        }

        /// <summary>
        /// The base implementation returns the string untouched, ignoring the database and timeout
        /// arguments.
        /// </summary>
        internal virtual string InjectConnectionString(string connectionString, string database = null, int? timeout = null)
        {
            return connectionString;
        }

        /// <summary>
        /// Returns a single space, so SQL concatenation keeps a separator when a dialect has no
        /// row-limit clause. The count is ignored here.
        /// </summary>
        internal virtual string SQLLimit(int count = 1)
        {
            return " ";
        }

        /// <summary>
        /// Same placeholder behaviour as SQLLimit, for dialects that put the row limit before the
        /// column list.
        /// </summary>
        internal virtual string SQLTop(int count = 1)
        {
            return " ";
        }

        /// <summary>
        /// Silently does nothing for a null or empty array or a null command.
        /// </summary>
        protected static void AddParameters(IDbCommand dbCommand, IDbDataParameter[] dbParameters)
        {
            if (ArrayUtils.IsNullOrEmpty(dbParameters))
                return;

            if (dbCommand == null)
                return;

            foreach (var param in dbParameters)
                dbCommand.Parameters.Add(param);
        }

        protected static string FormatLogSQL(IDbCommand command)
        {
            if (!BusinessManager.OptionService.IsProfilerLevel(ProfilerLevel.Verbose))
                return null;
            
            const string newline = "--> ";
            var commandText = newline + command.CommandText;

            return command.Parameters.Cast<IDataParameter>().Aggregate(commandText, (current, parameter) => string.Format("{0}{1}    {2}:{3}", current, Environment.NewLine, parameter.ParameterName, ((parameter.Value is byte[] bytes) ? bytes.ToHex(true) : parameter.Value)));
        }

        /// <summary>
        /// Unlike the command overload, this formats the text regardless of profiler level; callers
        /// pass ProfilerLevel.Verbose to the stopwatch frame instead.
        /// </summary>
        protected static string FormatLogSQL(string sql)
        {
            return "--> " + sql;
        }

        /// <summary>
        /// Turns a null reader or a DBNull value into Guid.Empty instead of null.
        /// </summary>
        protected static Guid ReadGuid(IDataReader dataReader, int columnIndex)
        {
            return ReadNullGuid(dataReader, columnIndex) ?? Guid.Empty;
        }
        
        /// <summary>
        /// Because ?? binds tighter than ?:, a null reader and a DBNull value both give 0.
        /// </summary>
        protected static int ReadInt(IDataReader dataReader, int columnIndex)
        {
            return dataReader?.IsDBNull(columnIndex) ?? true ? 0 : dataReader.GetInt32(columnIndex);
        }

        /// <summary>
        /// Accepts columns that come back as native Guid values or as text. Empty text gives null,
        /// while malformed text makes the Guid constructor throw FormatException.
        /// </summary>
        protected static Guid? ReadNullGuid(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
                return null;

            if (dataReader.IsDBNull(columnIndex))
                return null;

            var value = dataReader.GetValue(columnIndex);

            if (value is Guid g)
                return g;

            var guidText = value.ToString();

            return string.IsNullOrEmpty(guidText) ? null : new Guid(guidText);
        }

        /// <summary>
        /// Returns null for a null reader or DBNull. GetString expects the column to hold text.
        /// </summary>
        protected static string ReadNullString(IDataReader dataReader, int columnIndex)
        {
            return dataReader?.IsDBNull(columnIndex) ?? true ? null : dataReader.GetString(columnIndex);
        }

        /// <summary>
        /// The parameter is created by the command itself so it is the provider's own parameter
        /// type. A null command is ignored.
        /// </summary>
        protected static void AddParameter(IDbCommand dbCommand, string name, object value)
        {
            if (dbCommand == null)
                return;

            var param = dbCommand.CreateParameter();
            param.ParameterName = name;
            param.Value = value;

            dbCommand.Parameters.Add(param);
        }

        /// <summary>
        /// Matching is by parameter name only, and unlike AddParameter this dereferences the
        /// command directly.
        /// </summary>
        protected static void AddParameterIfMissing(IDbCommand dbCommand, string name, object value)
        {
            if (dbCommand.Parameters.Contains(name))
                return;

            AddParameter(dbCommand, name, value);
        }

        /// <summary>
        /// Sets the credentials to null, whereas ResetCredentialCache sets them to empty values.
        /// </summary>
        protected override void BeforeLogoff()
        {
            this.ConnectionPassword = null;
            this.ConnectionDomain = null;
            this.ConnectionUserName = null;
        }
        
        /// <summary>
        /// Compares the count with zero; GetGuidDBValue converts the ID into the form the provider
        /// stores.
        /// </summary>
        protected virtual bool ConnectionExists(Guid connectionID, IDbTransaction transaction)
        {
            var parameters = new[] { this.CreateParameter("@ID", this.GetGuidDBValue(connectionID)) };
            return ExecuteScalar<int>($"SELECT COUNT(*) FROM {SQLTablePrefix}Connections WHERE ID=?", transaction, parameters) > 0;
        }

        protected override DatabaseUpdater CreateDatabaseUpdater()
        {
            return new DatabaseUpdater(this);
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new DatabaseSecuritySubDataSource();
        }
        
        /// <summary>
        /// When version history is supported, the row is first stamped with the UTC time and both
        /// user names, truncated to 256 characters, and then deleted. Both statements use the
        /// caller's transaction, so a rollback undoes both. Parameter order follows the
        /// placeholders: date, user name, logged user name, ID.
        /// </summary>
        protected virtual void DeleteConnection(Connection connection, IDbTransaction dbTransaction)
        {
            if (this.Log.IsVersionHistorySupported)
            {

                var sqlVersionString =
                    $"update {SQLTablePrefix}Connections set ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID=?";
                
                List<IDbDataParameter> parametersVersionString =
                    [
                        CreateParameter("@ModifiedDate", DateTime.UtcNow),
                        CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                        CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
                        CreateParameter("@ID", this.GetGuidDBValue(connection.ID))
                    ];

                ExecuteNonQuery(sqlVersionString, dbTransaction, parametersVersionString.ToArray());
            }

            var parameters = new[] { this.CreateParameter("@ID", this.GetGuidDBValue(connection.ID)) };

            ExecuteNonQuery($"delete from {SQLTablePrefix}Connections WHERE ID = ?", dbTransaction, parameters);
        }

        /// <summary>
        /// Looks for another root connection, limited to the same repository when repositories are
        /// supported and table-wide otherwise. A new root that finds one throws RootException. A
        /// root being updated removes every other root in that scope, keeping itself. A null root
        /// or transaction skips the check.
        /// </summary>
        protected virtual void DetectDuplicateRoots(Connection root, IDbTransaction dbTransaction, string repositoryId, bool update)
        {
            if (root == null)
                return;

            if (dbTransaction == null)
                return;

            // The doubled braces become single braces after interpolation, leaving {0} for the
            // table prefix and {1} for the optional repository filter in the string.Format call
            // below.
            var sql = "select ID\r\n" +
                            $"from {{0}}Connections c\r\n" +
                            $"where c.ID != ? and c.ConnectionType = ?{{1}}";

            var areRepositoriesSupported = this.Security != null && this.Security.IsRepositorySupported;
            var repositoriesParam = areRepositoriesSupported ? " and c.RepositoryID = ?" : string.Empty;

            sql = string.Format(sql, this.SQLTablePrefix, repositoriesParam);

            List<IDbDataParameter> parameters;

            parameters =
            [ 
                CreateParameter("@ID", this.GetGuidDBValue(root.ID)),
                CreateParameter("@ConnectionType", ConnectionType.Root)
            ];

            if (areRepositoriesSupported)
                parameters.Add(CreateParameter("@RepositoryID", this.GetGuidDBValue(repositoryId, ConnectionDefinitionManager.DefaultRepositoryID)));
                
            // Only the first matching ID is read, so the exception names one conflicting root even
            // when several exist.
            var dbID = this.ExecuteScalar<object>(sql, dbTransaction, parameters.ToArray());

            if (dbID == null || dbID == DBNull.Value)
                return;

            if (!update)
            {
                throw new RootException($"Duplicate root creation detected!\r\n    DB : {dbID}\r\n    New : {root.ID}\r\n    Vault : {repositoryId}");
            }

            sql = "DELETE c\r\n" +
                  $"FROM {{0}}Connections c\r\n" +
                  $"WHERE c.ID != ? AND c.ConnectionType = ?{{1}}";

            repositoriesParam = areRepositoriesSupported ? " and c.RepositoryID = ?" : string.Empty;
            sql = string.Format(sql, this.SQLTablePrefix, repositoriesParam);

            parameters =
            [
                CreateParameter("@ID", this.GetGuidDBValue(root.ID)),
                CreateParameter("@ConnectionType", ConnectionType.Root)
            ];

            if (areRepositoriesSupported)
                parameters.Add(CreateParameter("@RepositoryID", this.GetGuidDBValue(repositoryId, ConnectionDefinitionManager.DefaultRepositoryID)));
            
            ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// Opens its own connection on the given string, reads every root row across all
        /// repositories, and returns the first one that deserialises, or null. The reader and
        /// connection are closed before decryption starts.
        /// </summary>
        protected Connection GetInitialConnectionRoot(ConnectionEngine engine, string connectionString)
        {
            using var frame = DebugStopwatchManager.Create();

            var databaseCons = new List<DatabaseConnectionInformation>();

            using (var dbConnection = this.CreateDbConnection(connectionString))
            {
                if (dbConnection == null)
                    return null;

                this.OpenConnection(dbConnection);

                using var cmd = this.CreateDbCommand($"{"SELECT * FROM " + this.SQLTablePrefix + "Connections WHERE ConnectionType = ?;"}", dbConnection);

                AddParameter(cmd, "@ConnectionType", (int)ConnectionType.Root);

                PrepareDbCommand(cmd);

                using var _ = DebugStopwatchManager.Create(FormatLogSQL(cmd.CommandText), true, ProfilerLevel.Verbose);

                using var dataReader = cmd.ExecuteReader();
                ReadConnections(engine, dataReader, databaseCons);
            }

            var list = new List<Connection>();
            DecryptAndDeserializeConnections(engine, databaseCons, list);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Reads two version columns for the engine's repository through SQLMaxVersion. No row, or
        /// a null first column, gives MinVersion. If the second column compares lower than the
        /// first, the database is treated as inconsistent and the session is disconnected. The
        /// message chosen depends on SupportResetConnectionHistorySQL.
        /// </summary>
        protected virtual byte[] GetMaxSessionVersion(ConnectionEngine engine)
        {
            var parameters = new[] { this.CreateParameter("@RepositoryID", this.GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID)) };

            using var connection = this.CreateDbConnection();

            this.OpenConnection(connection);

            using var reader = this.ExecuteReader(this.SQLMaxVersion, connection, parameters);
            if (reader.Read())
            {
                var version = ConvertVersionToBytes(reader[0]);
                var compareVersion = ConvertVersionToBytes(reader[1]);

                if (version == null)
                    return ConnectionEngine.MinVersion;

                if (ByteArrayComparer.CompareArray(compareVersion, version) < 0)
                {
                    throw new DisconnectConnectionException(this.SupportResetConnectionHistorySQL
                        ? MsgResources.YourUnderlyingDatabaseHasInconsistencyIssuesFixIT
                        : MsgResources.YourUnderlyingDatabaseHasInconsistencyIssues, this, true);
                }

                return version;
            }

            return ConnectionEngine.MinVersion;
        }
    }
}
