/*
 * Runs SQL against the backing database through ADO.NET and builds the data source's higher-level
 * reads on top of that. The execute, scalar, reader and fill overloads come in two kinds. Some
 * open and dispose their own connection (CreateDbConnection, then OpenConnection, then
 * CreateDbCommand). Others run on a connection or transaction the caller passes in, which they
 * neither open, commit nor dispose. Every call is timed by a debug stopwatch labelled with the
 * formatted SQL. The connection, cache-ID and access-request readers use these helpers.
 * GetConnections stamps the engine with the cache ID that HasSecurityChanged later compares
 * against the live value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Exception = System.Exception;
using IDatabaseConnectionDataSource = Daldevel.RemoteDesktopManager.Business.DataSources.IDatabaseConnectionDataSource;

#pragma warning disable 1591 

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        /// <summary>
        /// Forwards to the own-connection overload with a timeout of -1; CreateDbCommand decides
        /// what that value means.
        /// </summary>
        public int ExecuteNonQuery(string sql, params IDbDataParameter[] parameters)
        {
            return ExecuteNonQuery(sql, parameters, -1);
        }

        public int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, int commandTimeout)
        {
            // The stopwatch wraps creating and opening the connection as well as executing, so the
            // logged time covers both.
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                // A fresh connection is created for each call and disposed when the method
                // returns, so nothing from it can be used afterwards.
                using (IDbConnection connection = CreateDbConnection())
                {
                    OpenConnection(connection);

                    using (IDbCommand cmd = CreateDbCommand(sql, connection, parameters, commandTimeout))
                    {
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Forwards with no parameters, so commandTimeout takes its default of -1.
        /// </summary>
        public int ExecuteNonQuery(string sql, IDbTransaction dbTransaction)
        {
            return ExecuteNonQuery(sql, dbTransaction, null);
        }

        /// <summary>
        /// The command is bound to the caller's transaction; commit or rollback stays with the
        /// caller.
        /// </summary>
        public int ExecuteNonQuery(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbTransaction, parameters, commandTimeout))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The caller's connection is used as given; it is not opened here and is not disposed when
        /// the command is.
        /// </summary>
        public int ExecuteNonQuery(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters = null,
            int commandTimeout = -1)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbCommand cmd = CreateDbCommand(sql, dbConnection, parameters, commandTimeout))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only the command is disposed on return; the reader goes back to the caller. The caller
        /// must dispose the reader and keep the connection open until reading ends.
        /// </summary>
        public virtual IDataReader ExecuteReader(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters = null)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbConnection, parameters))
                {
                    return cmd.ExecuteReader();
                }
            }
        }

        public virtual IDataReader ExecuteReader(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters = null)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbTransaction, parameters))
                {
                    return cmd.ExecuteReader();
                }
            }
        }

        /// <summary>
        /// DBNull becomes default(T). Any other value is unboxed with a direct cast, so T must
        /// match the provider's type exactly. For example, a long count read as int throws
        /// InvalidCastException, whereas the int overloads below convert it.
        /// </summary>
        public T ExecuteScalar<T>(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbTransaction, parameters))
                {
                    var val = cmd.ExecuteScalar();
                    return val == DBNull.Value ? default(T) : (T)val;
                }
            }
        }

        /// <summary>
        /// Passes null parameters to the own-connection overload below.
        /// </summary>
        public T ExecuteScalar<T>(string sql)
        {
            return ExecuteScalar<T>(sql, null);
        }

        /// <summary>
        /// Opens its own connection. If CreateDbCommand yields no command, it returns default(T)
        /// without querying.
        /// </summary>
        public virtual T ExecuteScalar<T>(string sql, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbConnection connection = CreateDbConnection())
                {
                    OpenConnection(connection);

                    using (IDbCommand cmd = CreateDbCommand(sql, connection, parameters))
                    {
                        if (cmd != null)
                        {
                            var val = cmd.ExecuteScalar();
                            return val == DBNull.Value ? default(T) : (T)val;
                        }

                        return default(T);
                    }
                }
            }
        }

        public T ExecuteScalar<T>(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbConnection, parameters))
                {
                    var val = cmd.ExecuteScalar();
                    return val == DBNull.Value ? default(T) : (T)val;
                }
            }
        }

        /// <summary>
        /// Uses Convert.ToInt32 rather than a cast, so any convertible result works. A long 42
        /// gives 42, a decimal 3.6 rounds to 4, and a value outside the int range throws
        /// OverflowException. DBNull gives 0.
        /// </summary>
        public int ExecuteScalar(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbTransaction, parameters))
                {
                    var val = cmd.ExecuteScalar();
                    return val == DBNull.Value ? default(int) : Convert.ToInt32(val);
                }
            }
        }

        /// <summary>
        /// The cast on null is needed: a bare null would be ambiguous between the parameter-array
        /// overload and those taking a transaction or connection.
        /// </summary>
        public int ExecuteScalar(string sql) => this.ExecuteScalar(sql, (IDbDataParameter[])null);

        public int ExecuteScalar(string sql, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbConnection connection = CreateDbConnection())
                {
                    OpenConnection(connection);

                    using (IDbCommand cmd = CreateDbCommand(sql, connection, parameters))
                    {
                        var val = cmd.ExecuteScalar();
                        return val == DBNull.Value ? default(int) : Convert.ToInt32(val);
                    }
                }
            }
        }

        public int ExecuteScalar(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters = null)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (var cmd = CreateDbCommand(sql, dbConnection, parameters))
                {
                    var val = cmd.ExecuteScalar();
                    return val == DBNull.Value ? default(int) : Convert.ToInt32(val);
                }
            }
        }


        /// <summary>
        /// Scripts run with a fixed timeout of 300 on a connection and 600 inside a transaction,
        /// passed through to CreateDbCommand.
        /// </summary>
        public virtual int ExecuteScript(string script, IDbConnection dbConnection)
        {
            return ExecuteNonQuery(script, dbConnection, null, commandTimeout: 300);
        }

        public virtual int ExecuteScript(string script, IDbTransaction dbTransaction)
        {
            return ExecuteNonQuery(script, dbTransaction, null, commandTimeout: 600);
        }

        /// <summary>
        /// Both optional-parameter shortcuts forward with a timeout of -1.
        /// </summary>
        public DataTable GetData(string sql, IDbDataParameter[] parameters = null)
        {
            return GetData(sql, parameters, -1);
        }

        public DataSet GetDataSet(string sql, IDbDataParameter[] parameters = null)
        {
            return GetDataSet(sql, parameters, -1);
        }

        /// <summary>
        /// Returns the cache ID that HasSecurityChanged compares against the one stamped on the
        /// engine. Older databases have one ID for the whole data source. Newer ones resolve it per
        /// repository, per user account, or fall back to the data-source ID.
        /// </summary>
        public override string GetConnectionCacheID(string repositoryID)
        {
            // Databases below version 984 take the first branch whatever repositoryID holds.
            bool IsCacheIDSupported() => DatabaseVersion >= 984;

            if (!IsCacheIDSupported())
                // get the whole datasource cacheid
                return ExecuteScalar<string>($"SELECT {CacheFieldName} AS ConnectionCacheID FROM {SQLTablePrefix}DatabaseInfo;", null);

            // An empty or null ID yields null. GetData-style callers should expect null here but
            // an empty string from the final query.
            if (string.IsNullOrEmpty(repositoryID))
                return null;

            // This is an ordinal string comparison. A GUID written in upper case or with braces
            // does not match the global ID and goes on to the SQL lookup.
            if (RepositoryConsts.GlobalRepositoryID.ToString() == repositoryID)
            {
                return Security.GetCacheID(CacheName.Datasource);
            }

            // The batch tries the Repository row first, then a UserAccount row with the same ID,
            // and finally the DatabaseInfo value. @@ROWCOUNT tells whether the assignment found a
            // row, and RETURN stops after the first hit so only one scalar comes back. Reading it
            // as object avoids the exact-type cast on the uniqueidentifier. A null result becomes
            // an empty string.
            return ExecuteScalar<object>($@"DECLARE @Result uniqueidentifier

SELECT @Result = CacheID FROM {SQLTablePrefix}Repository WHERE ID = @ID
IF (@@ROWCOUNT > 0)
BEGIN
	SELECT @Result;
	RETURN;
END;

SELECT @Result = CacheID FROM {SQLTablePrefix}UserAccount WHERE ID = @ID
IF (@@ROWCOUNT > 0)
BEGIN
	SELECT @Result;
	RETURN;
END;   

SELECT {CacheFieldName} FROM {SQLTablePrefix}DatabaseInfo;",
new[] { CreateParameter("@ID", DbType.Guid, repositoryID.ToGuidNullable())})?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Reads the connections filtered by the user's ID and closes the database connection
        /// before decrypting them.
        /// </summary>
        public override Connection[] GetPrivateConnections(ConnectionEngine engine, UserEntity userEntity, SharedPasswordSecurityProvider customProvider)
        {
            using (DebugStopwatchManager.Create("Database.GetConnections", true, ProfilerLevel.Level1))
            {
                int deleteCount = 0;
                var returnList = new List<Connection>();
                List<DatabaseConnectionInformation> tempList;
                using (var connection = CreateDbConnection())
                {
                    if (connection == null)
                        return Array.Empty<Connection>();

                    OpenConnection(connection);

                    using (IDbCommand cmd = CreateGetPrivateConnectionsCommand(connection, userEntity.ID))
                    {
                        // Only the raw items are taken. Unlike GetConnections, the repository and
                        // cache stamps in the result are not copied onto the engine.
                        ReadConnectionResult connectionResult = ReadConnections(engine, cmd);
                        tempList = connectionResult.Items;
                    }
                }

                // Decrypts and deserialises the raw items into returnList, using the supplied
                // custom provider.
                DecryptAndDeserializeConnections(engine, tempList, returnList, customProvider);

                LogGetConnectionsResult(engine, deleteCount, returnList);

                // The raw items are disposed only after deserialisation, because that step reads
                // them.
                tempList.ForEach(i => i.Dispose());
                return returnList.ToArray();
            }
        }

        /// <summary>
        /// Loads the engine's current repository and updates the engine state that later cache
        /// checks rely on. A null engine means the data source's own Engine.
        /// </summary>
        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("GetConnections", true, ProfilerLevel.Level1, false, false, "Database"))
            {
                if (engine == null)
                    engine = Engine;

                // The "none" repository never touches the database; it returns a single root
                // connection built in memory.
                if (RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID))
                    return new[] { RootConnectionManager.CreateNoneRootConnection() };

                ReadConnectionResult connectionResult;
                using (var connection = CreateDbConnection())
                {
                    if (connection == null)
                        return Array.Empty<Connection>();

                    OpenConnection(connection);
                    
                    using (var cmd = CreateGetConnectionsCommand(engine, connection))
                    {
                        connectionResult = ReadConnections(engine, cmd);
                    }
                }

                // These stamps are what HasSecurityChanged later compares with the live cache ID.
                // They are set before the connections are deserialised.
                engine.SetRepository(connectionResult.Repository);
                engine.ConnectionCacheVersion = connectionResult.CacheVersion;
                engine.ConnectionCacheID = connectionResult.CacheID;
                CheckEncryptionConfig();

                DecryptAndDeserializeConnections(engine, connectionResult.Items, connectionResult.Result);

                LogGetConnectionsResult(engine, connectionResult.DeleteCount, connectionResult.Result);

                // The raw items are disposed after their content has moved into
                // connectionResult.Result.
                connectionResult.Items.ForEach(i => i.Dispose());

                // The read found no repository for the engine. The repository list is refreshed
                // and the code either reports the missing access or switches to another
                // repository.
                if (engine.Repository == null && Security.IsRepositorySupported)
                {
                    engine.Context.RefreshRepositories(true);
                    RepositoryEntity[] repos = RepositoryManager.Repositories;

                    if (repos.IsNullOrEmpty())
                    {
                        var username = "n/a";
                        UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, engine.Context.User.CurrentLoggedUserName, username));
                    }
                    else
                    {
                        // Picks the first repository by name; for example, "Beta" and "Alpha"
                        // switch to "Alpha".
                        var repo = repos.OrderBy(r => r.Name).First();
                        DoChangeRepository(repo);
                    }

                    // Thrown in both branches, so in this case the call never returns connections
                    // and the caller must treat the load as cancelled.
                    throw new UserCancelConnectionException();
                }

                return connectionResult.Result.ToArray();
            }
        }

        /// <summary>
        /// Results are concatenated in order: the requested vaults, then the private vault, then
        /// the system vault. The system vault is added only when editing global connections is
        /// supported.
        /// </summary>
        public override Connection[] GetConnectionsWithMultiVaultFilter(Guid[] vaultIDs, MultiVaultSearchItemParameters searchParameters)
        {
            if (!SupportMultiVaultSearch)
                return Array.Empty<Connection>();

            var conns = new List<Connection>();
            conns.AddRange(GetMultiVaultConnections(vaultIDs, searchParameters));

            if (searchParameters.IncludePrivateVault)
                conns.AddRange(GetPrivateConnections(searchParameters));

            if (searchParameters.IncludeSystemVault && GlobalConnectionManager.IsEditSupported(this))
                conns.AddRange(GetSystemConnections(searchParameters));

            return conns.ToArray();
        }

        /// <summary>
        /// Null or empty vaultIDs, or an unsupported data source, yield an empty array without a
        /// query. Each ID adds one RepositoryID equality test joined by OR.
        /// </summary>
        public override ConnectionType[] GetConnectionTypes(Guid[] vaultIDs)
        {
            if (!SupportMultiVaultSearch)
                return Array.Empty<ConnectionType>();

            string whereClause = string.Empty;

            if (vaultIDs != null && vaultIDs.Length > 0)
            {
                foreach (var id in vaultIDs)
                {
                    if (string.IsNullOrWhiteSpace(whereClause))
                    {
                        whereClause = "RepositoryID = '" + id.ToString() + "'";
                    }
                    else
                    {
                        whereClause += "OR RepositoryID = '" + id.ToString() + "'";
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(whereClause))
                return Array.Empty<ConnectionType>();

            var con = $"SELECT DISTINCT c.ConnectionType, c.ConnectionSubType FROM {SQLTablePrefix}Connections c WHERE {whereClause}";

            var sqlResult = GetData(con);

            var connectionTypes = new List<ConnectionType>();

            // Only ConnectionType is read. Rows that differ only in subtype therefore give the
            // same type more than once in the result.
            foreach (DataRow row in sqlResult.Rows)
            {
                var connType = (ConnectionType)DataRowHelper.GetIntField(row, "ConnectionType");
                connectionTypes.Add(connType);
            }

            return connectionTypes.ToArray();
        }

        /// <summary>
        /// Returns null when there is no data set or it has no tables. That happens when the
        /// adapter could not be created, because GetDataSet then skips Fill and returns an empty
        /// DataSet.
        /// </summary>
        public DataTable GetData(string sql, IDbDataParameter[] parameters, int commandTimeout)
        {
            var dataSet = GetDataSet(sql, parameters, commandTimeout);
            
            if (dataSet == null || dataSet.Tables.Count == 0)
                return null;
            
            return dataSet.Tables[0];
        }

        /// <summary>
        /// Always returns a DataSet, never null. When the command or the adapter is missing, Fill
        /// is skipped and the set is empty.
        /// </summary>
        public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, int commandTimeout)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbConnection connection = CreateDbConnection())
                {
                    OpenConnection(connection);

                    using (IDbCommand command = CreateDbCommand(sql, connection, parameters, commandTimeout))
                    {
                        IDbDataAdapter adp = CreateDbDataAdapter(command);
                        DataSet dsReturn = new DataSet();

                        if (command != null && adp != null)
                            adp.Fill(dsReturn);
                        return dsReturn;
                    }
                }
            }
        }

        /// <summary>
        /// Not recommended shouldn't be used unless it is really necessary
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public DataTable GetData(string sql, IDbDataParameter[] parameters, string connectionString)
        {
            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                // Unlike the other own-connection overloads, this one does not call
                // OpenConnection. It also reads Tables[0] without checking, so a query with no
                // result set throws.
                using (IDbConnection connection = CreateDbConnection(connectionString))
                {
                    using (IDbCommand command = CreateDbCommand(sql, connection, parameters))
                    {
                        IDbDataAdapter adp = CreateDbDataAdapter(command);
                        DataSet dsReturn = new DataSet();
                        adp.Fill(dsReturn);
                        return dsReturn.Tables[0];
                    }
                }
            }
        }

        public DataTable GetData(string sql, IDbDataParameter[] parameters, IDbConnection dbConnection)
        {
            // A null connection gives null through the conditional access; otherwise the first
            // table is returned.
            return GetDataSet(sql, parameters, dbConnection)?.Tables[0];
        }

        public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, IDbTransaction dbTransaction)
        {
            // A missing transaction gives null. This differs from the GetData transaction
            // overload, which falls back to its own connection.
            if (dbTransaction == null)
                return null;

            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
                {
                    IDbDataAdapter adp = CreateDbDataAdapter(command);
                    DataSet dsReturn = new DataSet();
                    adp.Fill(dsReturn);
                    return dsReturn;
                }
            }
        }

        public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, IDbConnection dbConnection)
        {
            if (dbConnection == null)
                return null;

            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
                {
                    IDbDataAdapter adp = CreateDbDataAdapter(command);
                    DataSet dsReturn = new DataSet();
                    adp.Fill(dsReturn);
                    return dsReturn;
                }
            }
        }

        public DataTable GetData(string sql, IDbDataParameter[] parameters, IDbTransaction dbTransaction)
        {
            // Without a transaction, the query runs on a fresh connection and so sees only
            // committed data.
            if (dbTransaction == null)
                return GetData(sql, parameters);

            using (DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.Level2))
            {
                using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
                {
                    IDbDataAdapter adp = CreateDbDataAdapter(command);
                    DataSet dsReturn = new DataSet();
                    adp.Fill(dsReturn);
                    return dsReturn.Tables[0];
                }
            }
        }

        /// <summary>
        /// Empty here; derived data sources may override it.
        /// </summary>
        public virtual void SetUser(string username)
        {

        }


        #region History

        /// <summary>
        /// Loads every history row; the table is named before the rows are mapped into entities.
        /// </summary>
        public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            string cmd = "SELECT ID, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName, Data, EventProcessed FROM " + SQLTablePrefix + "DataSourceSettingHistory";

            DataTable result = GetData(cmd);
            result.TableName = "DataSourceSettingHistory";

            List<DataSourceSettingHistoryEntity> histories = new List<DataSourceSettingHistoryEntity>();
            foreach (DataRow row in result.Rows)
            {
                histories.Add(new DataSourceSettingHistoryEntity
                {
                    ID = DataRowHelper.GetIntField(row, "ID"),
                    ModifiedDate = DataRowHelper.GetDateTimeField(row, "ModifiedDate"),
                    ModifiedUserName = DataRowHelper.GetStringField(row, "ModifiedUserName"),
                    ModifiedLoggedUserName = DataRowHelper.GetStringField(row, "ModifiedLoggedUserName"),
                    Data = DataRowHelper.GetStringField(row, "Data"),
                    EventProcessed = DataRowHelper.GetBoolField(row, "EventProcessed"),
                });
            }

            return histories.ToArray();
        }

        public override AccessRequestEntity GetAccessRequest(Guid id)
        {
            // GetGuidDBValue converts the GUID to the value bound to @ID.
            var parameters = new[] { CreateParameter("@ID", this.GetGuidDBValue(id)) };

            // The LEFT OUTER JOIN keeps a request whose connection no longer exists;
            // ConnectionName and RepositoryID are then null.
            var cmd = $@"SELECT a.*, c.Name AS ConnectionName, c.RepositoryID
FROM {SQLTablePrefix}AccessRequest a
    LEFT OUTER JOIN {SQLTablePrefix}Connections c on a.ConnectionID = c.ID
WHERE a.ID = @ID";

            var result = GetData(cmd, parameters);

            // Takes the first entity, or null when the conversion itself returns null.
            return result.ToAccessRequestEntities()?[0];
        }

        public override RepositoryAccessRequestEntity GetVaultAccessRequest(Guid id)
        {
            var parameters = new[] { CreateParameter("@ID", this.GetGuidDBValue(id)) };

            var cmd = $@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r
on a.RepositoryID = r.ID WHERE a.ID = @ID";

            var result = GetData(cmd, parameters);

            // Takes the first vault request, or null when the conversion returns null.
            return result.ToVaultAccessRequestEntities()?[0];
        }

        public override AccessRequestEntity[] GetAccessRequests()
        {
            string cmd = $@"SELECT a.*, c.Name AS ConnectionName, c.RepositoryID
FROM {SQLTablePrefix}AccessRequest a
    LEFT OUTER JOIN {SQLTablePrefix}Connections c on a.ConnectionID = c.ID";

            var result = GetData(cmd);

            var requests = result.ToAccessRequestEntities();

            return requests;
        }

        public override RepositoryAccessRequestEntity[] GetVaultAccessRequests()
        {
            string cmd = $@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r on a.RepositoryID = r.ID";

            var result = GetData(cmd);

            var requests = result.ToVaultAccessRequestEntities();

            return requests;
        }

        public override RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid userID)
        {
            var parameters = new[] { CreateParameter("@RequestedUserID", this.GetGuidDBValue(userID)) };

            // Limits rows to the given requesting user and to Status = 1.
            string cmd = $@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r on a.RepositoryID = r.ID
WHERE a.RequestedUserID = @RequestedUserID AND a.Status = 1";

            var result = GetData(cmd, parameters);

            var requests = result.ToVaultAccessRequestEntities();

            return requests;
        }

        /// <summary>
        /// Returns true when the caller should treat the cached connections and security as stale.
        /// Unreachable remote data sources and missing or expired offline caches all count as
        /// changed.
        /// </summary>
        public override bool HasSecurityChanged(ConnectionEngine engine)
        {
            if (engine == null)
                engine = Engine;

            // If online/remote DS is not reachable, we can't get anything. Consider the cache updated as all is read-only during that time.
            if (engine.AllowOffline() == false)
                return true;

            var offlineEngine = engine.OfflineEngine;
            // With no cache ID from a live load, the offline cache's ID and version are borrowed.
            // This works only if that cache exists, has a non-empty ID and has not expired.
            if (string.IsNullOrEmpty(engine.ConnectionCacheID))
            {
                if (offlineEngine == null)
                    return true;

                if (offlineEngine.CacheID == Guid.Empty)
                    return true;

                if (offlineEngine.IsExpired)
                    return true;

                engine.ConnectionCacheID = offlineEngine.CacheID.ToString();
                engine.ConnectionCacheVersion = offlineEngine.Version;
            }

            if (string.IsNullOrEmpty(engine.ConnectionCacheID))
                return true;

            // Asks the server for the current cache ID, which goes through GetConnectionCacheID
            // above.
            var newCacheID = engine.GetConnectionCacheID();

            // Case is ignored, so "ABC…" and "abc…" count as the same ID. Any other difference
            // means a change.
            if (!string.Equals(engine.ConnectionCacheID, newCacheID, StringComparison.OrdinalIgnoreCase))
            {
                //need to refreh datasource setting each time that the cacheID changed
                if (this.VaultMode == VaultMode.Manage)
                {
                    ConnectionManager.RefreshDataSourceSettings(engine);
                }

                return true;
            }

            if (offlineEngine != null)
            {
                // Checks that the offline cache belongs to the user now logged in.
                var currentUser = CurrentLoggedUserName;
                if (!string.IsNullOrEmpty(currentUser))
                {
                    var info = offlineEngine.SecurityInfoObject;
                    if (info != null && !StringUtils.AreCaseInsensitiveEquals(currentUser, info.OfflineUser))
                    {
                        // The previous user's offline hash, user name and entity are cleared and
                        // the object is written back before a change is reported.
                        info.OfflineHash = null;
                        info.OfflineUser = null;
                        info.OfflineUserEntity = null;
                        offlineEngine.SecurityInfoObject = info;
                        return true;
                    }
                }
            }

            // Having passed all checks, the result is true only outside personal vault mode when
            // the engine has no root connection.
            return engine.DataSource.VaultMode != VaultMode.Personal && engine.HasRootConnection == false;
        }


        #endregion
    }
}
#pragma warning restore 1591 
