/*
 * Part of an abstract data source that keeps connections and settings in a relational database. It
 * clears credentials, saves connections, settings, overrides and roaming settings, checks
 * two-factor login, and supplies helpers for reading rows and building parameters. Each public
 * save opens its own database connection and begins a transaction. It then calls the overload that
 * takes the transaction, commits, and on failure rolls back and reports the error. Inside the
 * transaction, SaveConnections checks each connection's ID, handles root (MetaInformation) entries
 * first, then updates or inserts, and finally calls the AfterSaveConnections hook.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business.Exporters.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        #region Authentication
        /// <summary>
        /// Clears the cached password, user name and domain, resets the engine cache, drops the
        /// session state stored under IDString and logs this data source off. The password becomes
        /// an empty SecureString here, while BeforeLogoff sets it to null.
        /// </summary>
        public override void ResetCredentialCache(bool clearAuthContext = true)
        {
            ConnectionPassword = Daldevel.Utils.StringUtils.EmptySecureString;
            ConnectionUserName = string.Empty;
            ConnectionDomain = string.Empty;

            Engine.ResetCache();

            DataSourceManager.RemoveSessionState(IDString);
            DataSourceAuthenticationManager.Logoff(this);
        }
        #endregion
        #region Save

        /// <summary>
        /// Any exception thrown by the rollback itself is swallowed, so the callers' catch blocks
        /// can still log and report the original error. A null transaction does nothing.
        /// </summary>
        public void Rollback(IDbTransaction dbTransaction)
        {
            try
            {
                if (dbTransaction != null)
                {
                    dbTransaction.Rollback();
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null when the connection is null, when no database connection can be created, or
        /// after any error other than RootException, which is shown to the user. Otherwise it
        /// returns the result of SaveConnections: true when the connection already existed and was
        /// updated, false when it was inserted.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("SaveConnection", true, ProfilerLevel.NORMAL, false, false, "Database"))
            {
                if (connection == null)
                {
                    return null;
                }

                using (var dbConnection = CreateDbConnection())
                {
                    if (dbConnection == null)
                    {
                        return null;
                    }

                    // With no engine passed, the data source's own Engine is used, and its current
                    // security provider is what encrypts the saved data.
                    if (engine == null)
                    {
                        engine = Engine;
                    }

                    OpenConnection(dbConnection);

                    var dbTransaction = dbConnection.BeginTransaction();

                    try
                    {
                        // The single connection is wrapped in an array so it goes through the same
                        // insert-or-update path, root checks and AfterSaveConnections hook as a
                        // batch.
                        var ret = SaveConnections(new[] { connection }, dbTransaction, engine.SecurityProvider.Current);

                        dbTransaction.Commit();

                        return ret;
                    }
                    catch (RootException ex)
                    {
                        Rollback(dbTransaction);

                        LogManager.LogError(ex);

                        throw;
                    }
                    catch (Exception ex)
                    {
                        Rollback(dbTransaction);

                        LogManager.LogError(ex);
                        UIManager.ShowMessage(LogManager.ToStringExtendedStackTrace(ex, 5));

                        return null;
                    }
                    finally
                    {
                        // The transaction is disposed whether the save committed, rolled back or
                        // rethrew; the enclosing using then disposes the database connection.
                        dbTransaction?.Dispose();
                    }


                }
            }
        }

        /// <summary>
        /// When the context has no user ID yet, an internal user record is created first, and the
        /// method returns without saving if that fails.
        /// </summary>
        public override void SaveConnectionOverrides(string content)
        {
            if (Context.User.UserID == null)
            {
                if (!Security.CreateInternalUserInfo())
                {
                    return;
                }

                var tempContent = content;

                Engine.LoadSecurity();

                // This assignment comes after LoadSecurity, so whatever that call loads into the
                // override property is replaced by the content being saved.
                Context.UserOverride.ConnectionUserOverridesSaverString = tempContent;
            }

            UpdateUserOverrides(content);
        }

        /// <summary>
        /// Creates the internal user and reloads security when no user ID exists, then writes only
        /// the profile's SharedSettings. It returns false if the user cannot be created, or else
        /// whatever UpdateSharedSettings returns.
        /// </summary>
        public override bool SaveSharedSettings(UserProfileEntity userProfileEntity)
        {
            if (Context.User.UserID == null)
            {
                if (!Security.CreateInternalUserInfo())
                {
                    return false;
                }

                Engine.LoadSecurity();
            }

            return UpdateSharedSettings(userProfileEntity.SharedSettings);
        }

        /// <summary>
        /// Same user bootstrap as SaveSharedSettings, then stores the usage profile. It returns
        /// false when the internal user cannot be created.
        /// </summary>
        public override bool SaveUsageProfile(UsageProfile usageProfile)
        {
            if (Context.User.UserID == null)
            {
                if (!Security.CreateInternalUserInfo())
                {
                    return false;
                }

                Engine.LoadSecurity();
            }

            return UpdateUsageProfile(usageProfile);
        }


        /// <summary>
        /// Same flow as SaveConnectionOverrides but for the legacy override string, both in the
        /// context and in storage.
        /// </summary>
        public override void SaveConnectionOverridesLegacy(string content)
        {
            if (Context.User.UserID == null)
            {
                if (!Security.CreateInternalUserInfo())
                {
                    return;
                }

                var tempContent = content;

                Engine.LoadSecurity();

                Context.UserOverride.ConnectionUserOverridesSaverStringLegacy = tempContent;
            }

            UpdateUserOverridesLegacy(content);
        }

        /// <summary>
        /// Batch save in one transaction: true only when the commit succeeds. Null input, no
        /// database connection or any exception (shown as a message) all give false. Unlike
        /// SaveConnection, a RootException is not rethrown here.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            if (connections == null)
            {
                return false;
            }

            using (var dbConnection = CreateDbConnection())
            {
                if (dbConnection == null)
                {
                    return false;
                }

                OpenConnection(dbConnection);

                var dbTransaction = dbConnection.BeginTransaction();

                try
                {
                    SaveConnections(connections, dbTransaction, Engine.SecurityProvider.Current);

                    dbTransaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    Rollback(dbTransaction);

                    LogManager.LogError(ex);
                    UIManager.ShowMessage(ex.ToString());
                }
                finally
                {
                    dbTransaction?.Dispose();
                }

                return false;
            }
        }

        /// <summary>
        /// Must run inside the caller's transaction; it neither commits nor rolls back. The result
        /// is true if any connection already existed. For example, with two connections, one new
        /// and one existing, the result is false | true = true; an empty sequence gives false but
        /// still calls AfterSaveConnections.
        /// </summary>
        public bool SaveConnections(IEnumerable<Connection> connections, IDbTransaction dbTransaction, ISecurityProvider provider)
        {
            var ret = false;

            // Materialised once, so the sequence is not enumerated again when it is passed to
            // AfterSaveConnections.
            var connectionsList = connections.ToList();

            foreach (var conxn in connectionsList)
            {
                // The existence check runs before any write, so the root check and the
                // update-or-insert choice both use the row's state before this save.
                bool exists = ConnectionExists(conxn.ID, dbTransaction);
                if (conxn.ConnectionType == ConnectionType.MetaInformation)
                {
                    DetectExtraRootConnection(conxn, dbTransaction, exists);
                }
                if (exists)
                {
                    UpdateConnection(conxn, dbTransaction, provider);
                }
                else
                {
                    InsertConnection(conxn, dbTransaction, provider);
                }

                ret |= exists;
            }

            AfterSaveConnections(connectionsList, dbTransaction);

            return ret;

        }

        /// <summary>
        /// The SQL uses positional ? placeholders, so parameters must be added in the same order as
        /// the columns they fill. The UPDATE has no WHERE clause, so it writes every row of
        /// DatabaseInfo.
        /// </summary>
        public virtual void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, IDbTransaction dbTransaction)
        {
            List<IDbDataParameter> dataSourceParams =
            [
                CreateParameter("@Settings", SerializationManager.SaveObjectToString(dataSourceSettings))
            ];

            if (!AllowDataSourceSettingsHistory)
            {
                ExecuteNonQuery($"UPDATE {SQLTablePrefix}DatabaseInfo SET Settings = ?", dbTransaction, dataSourceParams.ToArray());
            }
            else
            {
                // With history enabled, the logged-in user and the Windows user are stored
                // alongside the settings. The same batch then runs pr_UpdateAllConnectionCaches
                // inside the same transaction.
                dataSourceParams.Add(CreateParameter("@DataSourceSettingModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName)));
                dataSourceParams.Add(CreateParameter("@DataSourceSettingModifiedUserName", ToDBString(SecurityManager.CurrentWindowsUserName)));

                ExecuteNonQuery($"UPDATE {SQLTablePrefix}DatabaseInfo\r\nSET Settings = ?\r\n    ,DataSourceSettingModifiedLoggedUserName = ?\r\n    ,DataSourceSettingModifiedUserName = ?;\r\n    \r\nEXEC {SQLTablePrefix}pr_UpdateAllConnectionCaches;", dbTransaction, dataSourceParams.ToArray());
            }
        }

        /// <summary>
        /// Uses an explicit connection string instead of the data source's default one. Failures
        /// are rolled back and shown but not logged, and nothing is returned, so the caller cannot
        /// tell whether the save happened.
        /// </summary>
        public void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, string connectionString)
        {
            using (var dbConnection = CreateDbConnection(connectionString))
            {
                if (dbConnection == null)
                {
                    return;
                }

                OpenConnection(dbConnection);

                using (var dbTransaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        SaveDataSourceSettings(dataSourceSettings, dbTransaction);

                        dbTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        Rollback(dbTransaction);

                        UIManager.ShowMessage(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Same as the connection-string overload but on the default connection; the transaction is
        /// disposed in the finally block.
        /// </summary>
        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            using (var dbConnection = CreateDbConnection())
            {
                if (dbConnection == null)
                {
                    return;
                }

                OpenConnection(dbConnection);

                var dbTransaction = dbConnection.BeginTransaction();

                try
                {
                    SaveDataSourceSettings(dataSourceSettings, dbTransaction);

                    dbTransaction.Commit();
                }
                catch (Exception ex)
                {
                    Rollback(dbTransaction);

                    UIManager.ShowMessage(ex.ToString());
                }
                finally
                {
                    dbTransaction?.Dispose();
                }
            }
        }

        /// <summary>
        /// Does nothing while offline. Empty or null data deletes the stored setting of that type
        /// instead of saving an empty value. A missing cacheId gets a fresh GUID; for example, a
        /// call with data and no cacheId inserts or updates the row under a new random ID.
        /// </summary>
        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            if (string.IsNullOrEmpty(data))
            {
                DeleteUserRoamingSettings(settingType);
                return;
            }

            if (string.IsNullOrEmpty(cacheId))
            {
                cacheId = Guid.NewGuid().ToString();
            }

            if (ExistsUserRoamingSettings(settingType))
            {
                UpdateUserRoamingSettings(settingType, cacheId, data);
            }
            else
            {
                InsertRoamingSettings(settingType, cacheId, data);
            }
        }

        /// <summary>
        /// The schema XML is built while the wait cursor shows, then sent. The thank-you message
        /// appears only when the send reports success, and any exception is logged silently and
        /// shown as an error containing its message.
        /// </summary>
        public void SendSchemaToSupport(string body = null)
        {
            try
            {
                string result;

                using (new WaitCursor())
                {
                    result = GetSchemaXml();
                }

                if (CloudManager.SendSchemaMessage(result, body))
                {
                    UIManager.ShowMessage(MsgResources.YourDatabaseSchemaWasSentToUsForAnalysisThankYou);
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);

                UIManager.ShowErrorMessage(string.Format(MsgResources.SchemaDumpFailedWithErrorXXY, Environment.NewLine, e.Message));
            }
        }

        /// <summary>
        /// Follows the .NET ShouldSerialize&lt;Property&gt; convention, so the value is left out of
        /// serialized output when null or empty.
        /// </summary>
        public bool ShouldSerializeAdvancedParameters()
        {
            return !string.IsNullOrEmpty(advancedParameters);
        }
        
        /// <summary>
        /// Same convention: the user name is serialized only when it has text.
        /// </summary>
        public virtual bool ShouldSerializeDBLoginUserName()
        {
            return !string.IsNullOrEmpty(DBLoginUserName);
        }

        /// <summary>
        /// Same convention: the password property is serialized only when it has text.
        /// </summary>
        public virtual bool ShouldSerializeSafeDBLoginPassword()
        {
            return !string.IsNullOrEmpty(SafeDBLoginPassword);
        }

        /// <summary>
        /// Builds the expression as text with no quoting. For example ("day", 7, "GETDATE()") gives
        /// "dateadd(day, 7, GETDATE())". It is virtual so other SQL dialects can supply their own
        /// syntax.
        /// </summary>
        public virtual string SQLGetDateAdd(string datepart, int number, string dateString)
        {
            return string.Format("dateadd({0}, {1}, {2})", datepart, number, dateString);
        }

        /// <summary>
        /// The base version returns null and runs no test; derived data sources override it.
        /// </summary>
        public virtual string TestConnection(string connectionString = null)
        {
            return null;
        }

        /// <summary>
        /// Shorthand for the three-argument overload with null and false.
        /// </summary>
        public bool ValidateDatabase(Action<string> logInfo)
        {
            return ValidateDatabase(logInfo, null, false);
        }

        /// <summary>
        /// Returns true when no two-factor method is in effect or the check already passed; it
        /// prompts only when forced, locked or not yet checked. For example, with None on both the
        /// data source and the user, it returns true and never prompts. A failed prompt returns
        /// false before anything is saved, so any values copied into the user settings stay only in
        /// memory.
        /// </summary>
        public bool ValidateTwoFactor(bool forcePrompt = false)
        {
            var mustSaveUserSettings = false;
            TwoFactorInfo effectiveTwoFactorInfo = null;

            var userSettings = Context.CustomSecurity.UserSettings;
            var userTwoFactorInfo = userSettings.TwoFactorInfo;

            // If the data source has a two-factor setup but the user has none, the data source's
            // setup and Duo fields are moved into the user's settings, and the user settings are
            // marked to be saved once the prompt succeeds.
            if (TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None && userTwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.None)
            {
                userTwoFactorInfo = TwoFactorInfo;
                userTwoFactorInfo.DuoIntegrationKey = DuoIntegrationKey;
                userTwoFactorInfo.DuoSecretKey = DuoSecretKey;
                userTwoFactorInfo.DuoApiHostname = DuoApiHostname;
                userTwoFactorInfo.DuoUsername = DuoUsername;

                userSettings.TwoFactorInfo = TwoFactorInfo;
                userSettings.TwoFactorInfo.DuoIntegrationKey = DuoIntegrationKey;
                userSettings.TwoFactorInfo.DuoSecretKey = DuoSecretKey;
                userSettings.TwoFactorInfo.DuoApiHostname = DuoApiHostname;
                userSettings.TwoFactorInfo.DuoUsername = DuoUsername;

                mustSaveUserSettings = true;
            }

            // For Duo with an incomplete key, secret or host, the data source settings' Duo values
            // fill the gaps. They are written onto the object returned by Clone, not onto the
            // user's own info.
            if (userTwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo)
            {
                if (string.IsNullOrEmpty(userTwoFactorInfo.DuoIntegrationKey) || string.IsNullOrEmpty(userTwoFactorInfo.DuoSecretKey) || string.IsNullOrEmpty(userTwoFactorInfo.DuoApiHostname))
                {
                    var dataSourceSettings = EngineCurrencyManager.DataSourceEngine.DataSourceSettings;

                    if (dataSourceSettings != null && dataSourceSettings.ValidateDuoSettings())
                    {
                        effectiveTwoFactorInfo = userTwoFactorInfo.Clone();
                        effectiveTwoFactorInfo.DuoIntegrationKey = dataSourceSettings.DuoIntegrationKey;
                        effectiveTwoFactorInfo.DuoSecretKey = dataSourceSettings.DuoSecretKey;
                        effectiveTwoFactorInfo.DuoApiHostname = dataSourceSettings.DuoAPIHostname;
                    }
                }
            }

            if (effectiveTwoFactorInfo == null)
            {
                effectiveTwoFactorInfo = userTwoFactorInfo;
            }

            if (effectiveTwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (forcePrompt || IsTwoFactorLocked || !IsTwoFactorChecked)
                {
                    if (!LockManager.EnsureDataSourceUnlockedTwoFactor(effectiveTwoFactorInfo))
                    {
                        return false;
                    }

                    // After a successful prompt, the data-source-level two-factor setup and Duo
                    // fields are cleared, since they now live in the user settings.
                    if (TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                    {
                        TwoFactorInfo = new TwoFactorInfo();
                        DuoIntegrationKey = null;
                        DuoSecretKey = null;
                        DuoApiHostname = null;
                        DuoUsername = null;
                    }

                    if (mustSaveUserSettings)
                    {
                        DataSourceManager.SaveUserSettings(Engine);
                    }

                    IsTwoFactorChecked = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a string for a parameter: null becomes DBNull.Value, and maxLength of zero or
        /// less means no limit. For example, ("abcdef", 4) gives "abcd", while ("abc", 4) gives
        /// "abc" unchanged.
        /// </summary>
        internal static object ToDBString(string value, int maxLength = 0)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            if (maxLength <= 0)
            {
                return value;
            }

            if (value.Length < maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Hook called inside the save transaction after every connection has been inserted or
        /// updated; the base version does nothing.
        /// </summary>
        internal virtual void AfterSaveConnections(IEnumerable<Connection> connections, IDbTransaction dbTransaction)
        {

        }

        /// <summary>
        /// Reads all entries of one repository on the transaction's connection. The command is
        /// enlisted in the transaction, as ADO.NET providers require while a transaction is pending
        /// on that connection. The reader is closed before decryption, and each raw row object is
        /// disposed once it has been deserialized.
        /// </summary>
        internal Connection[] GetAllRepositoryEntries(ConnectionEngine engine, Guid repositoryID, IDbTransaction transaction)
        {
            using (DebugStopwatchManager.Create("GetAllRepositoryEntries", true, ProfilerLevel.NORMAL, false, false, "Database"))
            {
                var ret = new List<Connection>();

                var connectionsData = new List<DatabaseConnectionInformation>();

                using (var command = CreateGetAllRepositoryEntriesCommand(transaction.Connection, repositoryID))
                {
                    command.Transaction = transaction;

                    using (DebugStopwatchManager.Create(FormatLogSQL(command.CommandText), true, ProfilerLevel.VERBOSE, false, false, ""))
                    using (var reader = command.ExecuteReader())
                    {
                        ReadConnections(engine, reader, connectionsData);
                    }
                }

                DecryptAndDeserializeConnections(engine, connectionsData, ret);

                foreach (var info in connectionsData)
                {
                    info.Dispose();
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// When offline, settings come from the offline copy loaded into the engine. Without
        /// stored-settings support, it returns fresh settings naming the default security provider.
        /// Otherwise it reads DatabaseInfo within the given transaction.
        /// </summary>
        internal virtual DataSourceSettings GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            var engine = Engine;

            if (IsOffline)
            {
                ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);

                return engine.DataSourceSettings;
            }

            if (!SupportStoredDataSourceSettings)
            {
                return new DataSourceSettings { SecurityProviderName = DefaultSecurityProvider.ProviderName };
            }

            var dataTable = GetData($"SELECT * FROM {SQLTablePrefix}DatabaseInfo", null, dbTransaction);

            return ProcessDataSourceSettings(dataTable);
        }

        /// <summary>
        /// The base message ignores the exception; overrides can build a message from it.
        /// </summary>
        internal virtual string GetProcessUnableToSaveUserInfoMesage(System.Exception exception)
        {
            return MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf;
        }

        /// <summary>
        /// The base version returns the connection string unchanged and ignores database and
        /// timeout.
        /// </summary>
        internal virtual string InjectConnectionString(string connectionString, string database = null, int? timeout = null)
        {
            return connectionString;
        }

        /// <summary>
        /// Returns a single space so it can be spliced into SQL text without changing it; count is
        /// ignored here, and dialects that support a row limit override it.
        /// </summary>
        internal virtual string SQLLimit(int count = 1)
        {
            return " ";
        }

        /// <summary>
        /// Same as SQLLimit, for dialects that place a row limit right after SELECT.
        /// </summary>
        internal virtual string SQLTop(int count = 1)
        {
            return " ";
        }

        /// <summary>
        /// Does nothing for a null command or a null or empty array. Parameters are added in array
        /// order, which must match the order of ? placeholders.
        /// </summary>
        protected static void AddParameters(IDbCommand dbCommand, IDbDataParameter[] dbParameters)
        {
            if (ArrayUtils.IsNullOrEmpty(dbParameters) || dbCommand == null)
            {
                return;
            }

            foreach (var parameter in dbParameters)
            {
                dbCommand.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Returns null unless the profiler is at VERBOSE, so no log text is built otherwise. Each
        /// parameter is appended on its own indented line as name:value, with byte arrays shown in
        /// hex.
        /// </summary>
        protected static string FormatLogSQL(IDbCommand command)
        {
            if (!BusinessManager.OptionService.IsProfilerLevel(ProfilerLevel.VERBOSE))
            {
                return null;
            }

            var sql = "--> " + command.CommandText;

            return command.Parameters.Cast<IDataParameter>().Aggregate(sql, (current, parameter) => string.Format("{0}{1}    {2}:{3}", current, Environment.NewLine, parameter.ParameterName, (parameter.Value is byte[] value ? value.ToHex(true) : parameter.Value)));
        }

        /// <summary>
        /// Unlike the command overload, this one formats the text at every profiler level.
        /// </summary>
        protected static string FormatLogSQL(string sql)
        {
            return "--> " + sql;
        }

        /// <summary>
        /// Gives Guid.Empty for a null reader, a DBNull value or an empty string, so callers never
        /// get null.
        /// </summary>
        protected static Guid ReadGuid(IDataReader dataReader, int columnIndex)
        {
            var result = ReadNullGuid(dataReader, columnIndex);

            if (result != null)
            {
                return result.Value;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Gives 0 for a null reader or a DBNull value.
        /// </summary>
        protected static int ReadInt(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return 0;
            }

            return dataReader.IsDBNull(columnIndex) ? 0 : dataReader.GetInt32(columnIndex);
        }

        /// <summary>
        /// Accepts a column that some providers return as a Guid and others as text. Text is parsed
        /// with new Guid, which throws FormatException when the text is not a valid GUID.
        /// </summary>
        protected static Guid? ReadNullGuid(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return null;
            }

            if (dataReader.IsDBNull(columnIndex))
            {
                return null;
            }

            var value = dataReader.GetValue(columnIndex);
            
            if (value is Guid guid)
            {
                return guid;
            }

            var guidString = value.ToString();

            if (string.IsNullOrEmpty(guidString))
            {
                return null;
            }

            return new Guid(guidString);
        }

        /// <summary>
        /// Gives null for a null reader or a DBNull value; otherwise reads the column with
        /// GetString.
        /// </summary>
        protected static string ReadNullString(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return null;
            }

            return dataReader.IsDBNull(columnIndex) ? null : dataReader.GetString(columnIndex);
        }

        /// <summary>
        /// A null command is ignored, and the parameter is always added, even if one with the same
        /// name exists.
        /// </summary>
        protected static void AddParameter(IDbCommand dbCommand, string name, object value)
        {
            if (dbCommand == null)
            {
                return;
            }

            var parameter = dbCommand.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            dbCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Keeps the first value added under a given name; later calls with that name change
        /// nothing.
        /// </summary>
        protected static void AddParameterIfMissing(IDbCommand dbCommand, string name, object value)
        {
            if (dbCommand.Parameters.Contains(name))
            {
                return;
            }

            AddParameter(dbCommand, name, value);
        }

        /// <summary>
        /// Clears the cached credentials to null before the base logoff runs.
        /// </summary>
        protected override void BeforeLogoff()
        {
            ConnectionPassword = null;
            ConnectionDomain = null;
            ConnectionUserName = null;
        }

        /// <summary>
        /// True when at least one row in Connections has this ID, checked inside the given
        /// transaction so rows written earlier in it are counted.
        /// </summary>
        protected virtual bool ConnectionExists(Guid connectionID, IDbTransaction transaction)
        {
            IDbDataParameter[] para = new[]
            {
                CreateParameter("@ID", GetGuidDBValue(connectionID))
            };

            var numResult = (long)ExecuteScalar($"SELECT COUNT(*) FROM {SQLTablePrefix}Connections WHERE ID=?", transaction, para);

            return numResult > 0;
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
        /// With version history supported, the row is first stamped with the UTC time and both user
        /// names, each cut to 256 characters, so it carries the deleting user at the moment it is
        /// removed. Both statements run in the caller's transaction.
        /// </summary>
        protected virtual void DeleteConnection(Connection connection, IDbTransaction dbTransaction)
        {
            if (Log.IsVersionHistorySupported)
            {

                string sql = $"update {SQLTablePrefix}Connections set ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID=?";
                List<IDbDataParameter> parameters =
                [
                    CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                    CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
                    CreateParameter("@ID", GetGuidDBValue(connection.ID))
                ];
                ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
            }

            IDbDataParameter[] lstDataParameters = new[]
            {
                CreateParameter("@ID", GetGuidDBValue(connection.ID))
            };

            string query = $"delete from {SQLTablePrefix}Connections WHERE ID = ?";

            ExecuteNonQuery(query, dbTransaction, lstDataParameters);
        }

        /// <summary>
        /// Looks for another root (MetaInformation) row with a different ID, scoped to the
        /// repository when repositories are supported, with DefaultRepositoryID as the fallback
        /// repository ID. It returns quietly when either argument is null or no other root exists.
        /// </summary>
        protected virtual void DetectDuplicateRoots(Connection root, IDbTransaction dbTransaction, string repositoryId, bool update)
        {
            if (root == null)
            {
                return;
            }

            if (dbTransaction == null)
            {
                return;
            }

            var sql = @"select ID
from {0}Connections c
where c.ID != ? and c.ConnectionType = ?{1}";

            var hasRepositorySupport = (Security != null && Security.IsRepositorySupported);
            var repoClause = hasRepositorySupport ? " and c.RepositoryID = ?" : string.Empty;

            sql = string.Format(sql, SQLTablePrefix, repoClause);
            List<IDbDataParameter> lstDataParameters =
            [
                CreateParameter("@ID", GetGuidDBValue(root.ID)),
                CreateParameter("@ConnectionType", (int)ConnectionType.MetaInformation),
            ];
            if (hasRepositorySupport)
            {
                lstDataParameters.Add(CreateParameter("@RepositoryID", GetGuidDBValue(repositoryId, ConnectionDefinitionManager.DefaultRepositoryID)));
            }

            var result = ExecuteScalar<object>(sql, dbTransaction, lstDataParameters.ToArray());

            if (result == null || result == DBNull.Value)
            {
                return;
            }

            // On insert, a second root is refused with a RootException, which rolls the save back;
            // SaveConnection rethrows it to its caller.
            if (!update)
            {
                throw new RootException($"Duplicate root creation detected!\r\n    DB : {result}\r\n    New : {root.ID}\r\n    Vault : {repositoryId}");
            }

            // On update, every other root in the same scope is deleted, leaving the root being
            // saved as the only one.
            sql = @"DELETE c
FROM {0}Connections c
WHERE c.ID != ? AND c.ConnectionType = ?{1}";

            repoClause = hasRepositorySupport ? " and c.RepositoryID = ?" : string.Empty;
            sql = string.Format(sql, SQLTablePrefix, repoClause);
            lstDataParameters =
            [
                CreateParameter("@ID", GetGuidDBValue(root.ID)),
                CreateParameter("@ConnectionType", (int)ConnectionType.MetaInformation),
            ];
            if (hasRepositorySupport)
            {
                lstDataParameters.Add(CreateParameter("@RepositoryID", GetGuidDBValue(repositoryId, ConnectionDefinitionManager.DefaultRepositoryID)));
            }

            ExecuteNonQuery(sql, dbTransaction, lstDataParameters.ToArray());
        }

        /// <summary>
        /// Uses its own connection from the given connection string, with no transaction, to read
        /// every root row. The connection is closed before decryption. It returns the first root
        /// that deserializes, or null when there is none or no connection can be created.
        /// </summary>
        protected Connection GetInitialConnectionRoot(ConnectionEngine engine, string connectionString)
        {
            using (DebugStopwatchManager.Create("GetInitialConnectionRoot", true, ProfilerLevel.NORMAL, false, false, ""))
            {
                var connections = new List<DatabaseConnectionInformation>();
                using (var dbConnection = CreateDbConnection(connectionString))
                {
                    if (dbConnection == null)
                    {
                        return null;
                    }

                    OpenConnection(dbConnection);

                    using (var dbCommand = CreateDbCommand($"SELECT * FROM {SQLTablePrefix}Connections WHERE ConnectionType = ?;", dbConnection))
                    {
                        AddParameter(dbCommand, "@ConnectionType", (int)ConnectionType.MetaInformation);

                        PrepareDbCommand(dbCommand);

                        using (DebugStopwatchManager.Create(FormatLogSQL(dbCommand.CommandText), true, ProfilerLevel.VERBOSE, false, false, ""))
                        using (var reader = dbCommand.ExecuteReader())
                        {
                            ReadConnections(engine, reader, connections);
                        }
                    }
                }

                var rootConnections = new List<Connection>();
                DecryptAndDeserializeConnections(engine, connections, rootConnections);

                foreach (var info in connections)
                {
                    info.Dispose();
                }

                if (rootConnections.Count > 0)
                {
                    return rootConnections[0];
                }

                return null;
            }
        }
        #endregion
    }
}
