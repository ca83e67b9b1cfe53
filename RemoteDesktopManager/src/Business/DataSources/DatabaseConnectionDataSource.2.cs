/*
 * Runs SQL for the database-backed data source and builds its connection, cache-ID, access-request
 * and security-change queries on top of that. Each helper that runs SQL wraps its work in a
 * DebugStopwatchManager scope labelled with the formatted SQL. It then either creates, opens and
 * disposes its own connection, or runs on a caller's connection or transaction, which it does not
 * dispose. The higher-level reads use GetData, GetDataSet and ExecuteScalar, and every table name
 * is prefixed with SQLTablePrefix. GetConnections stores the cache ID it reads on the engine, and
 * HasSecurityChanged later compares that stored ID with the one GetConnectionCacheID returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.LogObject;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
	{
		/// <summary>
		/// Self-contained variant: the connection lives only for this one command, so nothing done
		/// here can join a caller's transaction.
		/// </summary>
		public int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, int commandTimeout)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var dbConnection = CreateDbConnection())
				{
					OpenConnection(dbConnection);

					using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters, commandTimeout))
					{
						return command.ExecuteNonQuery();
					}
				}
			}
		}

		public int ExecuteNonQuery(string sql, IDbTransaction dbTransaction)
		{
			// No parameters and the default timeout of -1 are passed through to CreateDbCommand.
			return ExecuteNonQuery(sql, dbTransaction, null);
		}

		public int ExecuteNonQuery(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters, int commandTimeout = -1)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var command = CreateDbCommand(sql, dbTransaction, parameters, commandTimeout))
				{
					return command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// The caller owns dbConnection and must open it first, because unlike the self-contained
		/// overload this one does not call OpenConnection.
		/// </summary>
		public int ExecuteNonQuery(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters, int commandTimeout = -1)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var command = CreateDbCommand(sql, dbConnection, parameters, commandTimeout))
				{
					return command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// The reader is returned to the caller, who must close it. The connection stays the
		/// caller's responsibility.
		/// </summary>
		public virtual IDataReader ExecuteReader(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var command = CreateDbCommand(sql, dbConnection, parameters))
				{
					return command.ExecuteReader();
				}
			}
		}

		public virtual IDataReader ExecuteReader(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters = null)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
				{
					return command.ExecuteReader();
				}
			}
		}

		public T ExecuteScalar<T>(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
				{
					object res = command.ExecuteScalar();
					// A database NULL becomes default(T), for example null for string or 0 for
					// int.
					return res == DBNull.Value ? default(T) : (T)res;
				}
			}
		}

		public T ExecuteScalar<T>(string sql)
		{
			// The null resolves to the two-argument IDbDataParameter[] overload, so this call runs
			// on its own fresh connection.
			return ExecuteScalar<T>(sql, null);
		}

		public virtual T ExecuteScalar<T>(string sql, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var dbConnection = CreateDbConnection())
				{
					OpenConnection(dbConnection);

					using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
					{
						// If CreateDbCommand yields no command, the result is default(T) instead
						// of an exception.
						if (command == null)
							return default(T);

						object res = command.ExecuteScalar();
						return res == DBNull.Value ? default(T) : (T)res;
					}
				}
			}
		}

		public T ExecuteScalar<T>(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
				{
					object res = command.ExecuteScalar();
					return res == DBNull.Value ? default(T) : (T)res;
				}
			}
		}

		public int ExecuteScalar(string sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
				{
					object res = command.ExecuteScalar();
					// Convert.ToInt32 widens any numeric scalar, such as a long COUNT of 5, to 5.
					// A null result also gives 0, just as DBNull does.
					return res == DBNull.Value ? 0 : Convert.ToInt32(res);
				}
			}
		}

		public int ExecuteScalar(string sql, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var dbConnection = CreateDbConnection())
				{
					OpenConnection(dbConnection);

					using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
					{
						object res = command.ExecuteScalar();
						return res == DBNull.Value ? 0 : Convert.ToInt32(res);
					}
				}
			}
		}

		public int ExecuteScalar(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
				{
					object res = command.ExecuteScalar();
					return res == DBNull.Value ? 0 : Convert.ToInt32(res);
				}
			}
		}

		/// <summary>
		/// Scripts get a longer timeout than single statements: 300 on a connection and 600 inside
		/// a transaction.
		/// </summary>
		public virtual int ExecuteScript(string script, IDbConnection dbConnection)
		{
			return ExecuteNonQuery(script, dbConnection, null, 300);
		}

		public virtual int ExecuteScript(string script, IDbTransaction dbTransaction)
		{
			return ExecuteNonQuery(script, dbTransaction, null, 600);
		}

		public DataTable GetData(string sql, IDbDataParameter[] parameters = null)
		{
			return GetData(sql, parameters, -1);
		}

		public DataSet GetDataSet(string sql, IDbDataParameter[] parameters = null)
		{
			return GetDataSet(sql, parameters, -1);
		}

		public DataTable GetData(string sql, IDbDataParameter[] parameters, int commandTimeout)
		{
			DataSet ds = GetDataSet(sql, parameters, commandTimeout);
			// Returns null when the batch produced no result set, for example a pure UPDATE. Only
			// the first table is kept when several are returned.
			return ds == null || ds.Tables.Count == 0 ? null : ds.Tables[0];
		}

		public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, int commandTimeout)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (var dbConnection = CreateDbConnection())
				{
					OpenConnection(dbConnection);

					using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters, commandTimeout))
					{
						IDbDataAdapter da = CreateDbDataAdapter(command);
						DataSet ds = new DataSet();
						// When either the command or the adapter is missing, an empty DataSet
						// comes back instead of a failure.
						if (command != null && da != null) da.Fill(ds);
						return ds;
					}
				}
			}
		}

		public DataTable GetData(string sql, IDbDataParameter[] parameters, string connectionString)
		{
			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				// The connection is built from the given string rather than the data source's own
				// settings. OpenConnection is not called before Fill.
				using (var dbConnection = CreateDbConnection(connectionString))
				{
					using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
					{
						IDbDataAdapter da = CreateDbDataAdapter(command);
						DataSet ds = new DataSet();
						da.Fill(ds);
						// Assumes the query returns at least one result set.
						return ds.Tables[0];
					}
				}
			}
		}

		public DataTable GetData(string sql, IDbDataParameter[] parameters, IDbConnection dbConnection)
		{
			// A null connection makes GetDataSet return null, and the null-conditional turns that
			// into a null table.
			return (GetDataSet(sql, parameters, dbConnection)?.Tables[0]);
		}

		public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, IDbTransaction dbTransaction)
		{
			if (dbTransaction == null)
				return null;

			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
				{
					IDbDataAdapter da = CreateDbDataAdapter(command);
					DataSet ds = new DataSet();
					da.Fill(ds);
					return ds;
				}
			}
		}

		public DataSet GetDataSet(string sql, IDbDataParameter[] parameters, IDbConnection dbConnection)
		{
			if (dbConnection == null)
				return null;

			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbConnection, parameters))
				{
					IDbDataAdapter da = CreateDbDataAdapter(command);
					DataSet ds = new DataSet();
					da.Fill(ds);
					return ds;
				}
			}
		}

		public DataTable GetData(string sql, IDbDataParameter[] parameters, IDbTransaction dbTransaction)
		{
			// Without a transaction, the query falls back to the self-contained GetData on a fresh
			// connection.
			if (dbTransaction == null)
				return GetData(sql, parameters);

			using (DebugStopwatchManager.Create(FormatLogSQL(sql)))
			{
				using (IDbCommand command = CreateDbCommand(sql, dbTransaction, parameters))
				{
					IDbDataAdapter da = CreateDbDataAdapter(command);
					DataSet ds = new DataSet();
					da.Fill(ds);
					return ds.Tables[0];
				}
			}
		}

		public override string GetConnectionCacheID(string repositoryID)
		{
            // Databases below version 984 keep a single cache value in DatabaseInfo instead of
            // per-repository cache IDs.
            bool IsCacheIDSupported() => DatabaseVersion >= 984;

            if (!IsCacheIDSupported())
			{
				string query = string.Format(
					"SELECT {1} AS ConnectionCacheID FROM {0}DatabaseInfo;", SQLTablePrefix, CacheFieldName);

				// Older schema: the repositoryID argument is ignored and the one database-wide
				// value is returned.
				return ExecuteScalar<string>(query);
			}

			if (string.IsNullOrEmpty(repositoryID))
				return null;

			// The global repository's cache ID comes from Security's UserAccount cache, so this
			// path does not query the database.
			if (RepositoryConsts.GlobalRepositoryID.ToString() == repositoryID)
				return Security.GetCacheID(CacheName.UserAccount);

			// The batch looks up the ID first in Repository, then in UserAccount, and finally
			// falls back to the DatabaseInfo field. Each RETURN stops the batch so only one value
			// is selected. Example: an ID with no Repository row but a UserAccount row yields that
			// account's CacheID.
			string query2 = $@"DECLARE @Result uniqueidentifier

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

SELECT {CacheFieldName} FROM {SQLTablePrefix}DatabaseInfo;";

			IDbDataParameter[] parameters = new[]
			{
				CreateParameter("@ID", DbType.Guid, repositoryID.ToGuidNullable())
			};

			object result2 = ExecuteScalar<object>(query2, parameters);
			// A null result becomes string.Empty, which is distinct from the null returned for an
			// empty repositoryID.
			return result2?.ToString() ?? string.Empty;
		}

		public override Connection[] GetPrivateConnections(ConnectionEngine engine, UserEntity userEntity, SharedPasswordSecurityProvider customProvider)
		{
			// Nothing is counted as deleted on this path, so 0 is logged.
			const int deleteCount = 0;
			using (DebugStopwatchManager.Create("Database.GetConnections", true, ProfilerLevel.Normal))
			{
				var connections = new List<Connection>();

				List<DatabaseConnectionInformation> cons;

				using (var dbConnection = CreateDbConnection())
				{
					if (dbConnection == null) return Array.Empty<Connection>();

					OpenConnection(dbConnection);

					// Rows are read while the connection is open. Decryption happens after the
					// connection has been disposed.
					using (IDbCommand command = CreateGetPrivateConnectionsCommand(dbConnection, userEntity.ID))
					{
						cons = ReadConnections(engine, command).Items;
					}
				}

				DecryptAndDeserializeConnections(engine, cons, connections, customProvider);

				LogGetConnectionsResult(engine, deleteCount, connections);

				// The raw row objects are disposed only after decryption has copied them into
				// Connection instances.
				cons.ForEach(i => i.Dispose());

				return connections.ToArray();
			}
		}

		public override Connection[] GetConnections(ConnectionEngine engine = null)
		{
			using (DebugStopwatchManager.Create("GetConnections", true, ProfilerLevel.Normal, category: "Database"))
			{
				engine ??= Engine;

				// The "none" repository needs no database read and returns one synthetic root
				// connection.
				if (RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID))
					return new[] { RootConnectionManager.CreateNoneRootConnection() };

				ReadConnectionResult ReadConnectionResult;

				using (var dbConnection = CreateDbConnection())
				{
					if (dbConnection == null) return Array.Empty<Connection>();

					OpenConnection(dbConnection);
					using (IDbCommand command = CreateGetConnectionsCommand(engine, dbConnection))
					{
						ReadConnectionResult = ReadConnections(engine, command);
					}
				}

				//No false to ensure repo version will be the latest version once we have refreshed connection
				engine.SetRepository(ReadConnectionResult.Repository);

				//We might need to refresh cached database info
				engine.ConnectionCacheVersion = ReadConnectionResult.CacheVersion;
				// Cache version and ID come from the same read as the connections, so a later
				// HasSecurityChanged compares against the state these connections reflect.
				engine.ConnectionCacheID = ReadConnectionResult.CacheID;

				CheckEncryptionConfig();

				DecryptAndDeserializeConnections(engine, ReadConnectionResult.Items, ReadConnectionResult.Result);

				LogGetConnectionsResult(engine, ReadConnectionResult.DeleteCount, ReadConnectionResult.Result);

				// The raw items are disposed only after DecryptAndDeserializeConnections has
				// filled ReadConnectionResult.Result.
				ReadConnectionResult.Items.ForEach(i => i.Dispose());

				// No repository was resolved for this user even though repositories are supported,
				// so the read connections are not returned.
				if (engine.Repository == null && Security.IsRepositorySupported)
				{
					engine.Context.RefreshRepositories(true);
					RepositoryEntity[] repos = RepositoryManager.Repositories;

					if (ArrayUtils.IsNullOrEmpty(repos))
					{
						string accessProviderInformation = "n/a";
						// Shown when the refreshed repository list is null or empty. The
						// access-provider placeholder is always "n/a".
						UIManager.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, engine.Context.User.CurrentLoggedUserName, accessProviderInformation));
					}
					else
					{
						//There are repos but none are available for us.
						DoChangeRepository(repos.OrderBy(r => RepositoryConsts.IsNoneRepositoryID(r.ID)).ThenBy(r => r.Name).First());
					}

					// Thrown on both branches, so the caller gets no connections from this call
					// even after DoChangeRepository.
					throw new UserCancelConnectionException();
				}

				return ReadConnectionResult.Result.ToArray();
			}
		}

		public override Connection[] GetConnectionsWithMultiVaultFilter(Guid[] vaultIDs, MultiVaultSearchItemParameters searchParameters)
		{
			if (!SupportMultiVaultSearch)
				return Array.Empty<Connection>();

			// Results are appended in a fixed order: multi-vault hits, then private, then system.
			// Duplicates are not removed.
			var connections = new List<Connection>();

			connections.AddRange(GetMultiVaultConnections(vaultIDs, searchParameters));

			if (searchParameters.IncludePrivateVault)
				connections.AddRange(GetPrivateConnections(searchParameters));

			if (searchParameters.IncludeSystemVault)
			{
				// System connections are added only when the search asks for them and the
				// GlobalConnectionManager allows editing for this source.
				if (GlobalConnectionManager.IsEditSupported(this))
					connections.AddRange(GetSystemConnections(searchParameters));
			}

			return connections.ToArray();
		}

		public override ConnectionType[] GetConnectionTypes(Guid[] vaultIDs)
		{
			if (!SupportMultiVaultSearch)
				return Array.Empty<ConnectionType>();

			string filter = string.Empty;
			// Builds one OR clause per vault ID. A null or empty array leaves the filter empty,
			// which returns an empty array below.
			if (vaultIDs != null && vaultIDs.Length != 0)
			{
				foreach (Guid guid in vaultIDs)
				{
					if (string.IsNullOrWhiteSpace(filter))
						filter = "RepositoryID = '" + guid + "'";
					else
						filter += "OR RepositoryID = '" + guid + "'";
				}
			}

			if (string.IsNullOrWhiteSpace(filter))
				return Array.Empty<ConnectionType>();

			DataTable table = GetData(
				string.Format(
					"SELECT DISTINCT c.ConnectionType, c.ConnectionSubType FROM {0}Connections c WHERE {1}",
					SQLTablePrefix, filter), null);

			var list = new List<ConnectionType>();
			// DISTINCT applies to the (type, subtype) pair but only the type is kept. Rows (1,0)
			// and (1,2) therefore give [1,1]. A NULL type reads as 0.
			foreach (DataRow row in table.Rows)
			{
				var connectionType = (ConnectionType)row.GetIntField("ConnectionType", 0);
				list.Add(connectionType);
			}

			return list.ToArray();
		}

		public override RepositoryAccessRequestEntity GetVaultAccessRequest(Guid id)
		{
			var parameters = new IDbDataParameter[] { CreateParameter("@ID", GetGuidDBValue(id)) };
			// The LEFT OUTER JOIN keeps requests whose vault row is missing, with VaultName left
			// NULL.
			var request = GetData($@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r
on a.RepositoryID = r.ID WHERE a.ID = @ID", parameters);

			// A null conversion result gives null. Otherwise the first entity is returned, which
			// also covers a match on no rows only if the converter returns null for an empty
			// table.
			return LogConverterHelper.ToVaultAccessRequestEntities(request)?[0];
		}

		public override AccessRequestEntity GetAccessRequest(Guid id)
		{
			var parameters = new IDbDataParameter[] { CreateParameter("@ID", GetGuidDBValue(id)) };
			var request = GetData($@"SELECT a.*, c.Name AS ConnectionName, c.RepositoryID
FROM {SQLTablePrefix}AccessRequest a
    LEFT OUTER JOIN {SQLTablePrefix}Connections c on a.ConnectionID = c.ID
WHERE a.ID = @ID", parameters);
			return LogConverterHelper.ToAccessRequestEntities(request)?[0];
		}

		public override AccessRequestEntity[] GetAccessRequests()
		{
			var request = GetData($@"SELECT a.*, c.Name AS ConnectionName, c.RepositoryID
FROM {SQLTablePrefix}AccessRequest a
    LEFT OUTER JOIN {SQLTablePrefix}Connections c on a.ConnectionID = c.ID", null);
			// Lists every access request with its connection's name and repository. Requests with
			// no matching connection keep NULL for both.
			return LogConverterHelper.ToAccessRequestEntities(request);
		}

		public override RepositoryAccessRequestEntity[] GetVaultAccessRequests()
		{
			var request = GetData($@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r on a.RepositoryID = r.ID");

			return LogConverterHelper.ToVaultAccessRequestEntities(request);
		}

		public override RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid userID)
		{
			var parameter = new IDbDataParameter[] {CreateParameter("@RequestedUserID", GetGuidDBValue(userID))};
			// Only rows with Status equal to 1 for the given requester are returned.
			var request = GetData($@"SELECT a.*, r.Name as VaultName FROM {SQLTablePrefix}RepositoryAccessRequest a LEFT OUTER JOIN {SQLTablePrefix}Repository r on a.RepositoryID = r.ID
WHERE a.RequestedUserID = @RequestedUserID AND a.Status = 1", parameter);

			return LogConverterHelper.ToVaultAccessRequestEntities(request);
		}

		public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
		{
			string sql = $"SELECT ID, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName, Data, EventProcessed FROM {SQLTablePrefix}DataSourceSettingHistory";

			DataTable dt = GetData(sql);
			// The table is renamed before mapping, and each row becomes one entity. A NULL ID maps
			// to 0 and a NULL EventProcessed maps to false.
			dt.TableName = "DataSourceSettingHistory";
			var res = new List<DataSourceSettingHistoryEntity>();
			foreach (DataRow row in dt.Rows)
			{
				res.Add(new DataSourceSettingHistoryEntity
				{
					ID = row.GetIntField("ID", 0),
					ModifiedDate = row.GetDateTimeField("ModifiedDate"),
					ModifiedUserName = row.GetStringField("ModifiedUserName"),
					ModifiedLoggedUserName = row.GetStringField("ModifiedLoggedUserName"),
					Data = row.GetStringField("Data"),
					EventProcessed = row.GetBoolField("EventProcessed", false)
				});
			}
			return res.ToArray();
		}

		/// <summary>
		/// Does nothing in this class. Overriding types can supply the behaviour.
		/// </summary>
		public virtual void SetUser(string username)
		{

		}

		/// <summary>
		/// Returns true when the caller should reload connections and security. Each early return
		/// below is one reason for a reload.
		/// </summary>
		public override bool HasSecurityChanged(ConnectionEngine engine)
		{
			engine ??= Engine;

			if (!engine.AllowOffline(OfflineMode.EmptyDataSource)) return true;

			BaseOfflineEngine offlineEngine = engine.OfflineEngine;

			// With no cache ID in memory, the offline cache can supply one, but only if an offline
			// engine exists, its CacheID is not empty and it has not expired.
			if (string.IsNullOrEmpty(engine.ConnectionCacheID))
			{
				if (offlineEngine == null)
					return true;

				if (offlineEngine.CacheID == Guid.Empty)
					return true;

				if (offlineEngine.IsExpired) return true;

				engine.ConnectionCacheID = offlineEngine.CacheID.ToString();
				engine.ConnectionCacheVersion = offlineEngine.Version;
			}

			if (string.IsNullOrEmpty(engine.ConnectionCacheID))
				return true;

			string dbCacheID = engine.GetConnectionCacheID();

			// The comparison ignores case, so GUID text in upper or lower case counts as the same
			// ID.
			if (!string.Equals(engine.ConnectionCacheID, dbCacheID, StringComparison.OrdinalIgnoreCase))
			{
				// Data source settings are refreshed here only when the source is not in a vault
				// mode. The method reports a change either way.
				if(VaultMode == VaultMode.None)
					ConnectionManager.RefreshDataSourceSettings(engine);

				return true;
			}

			if (offlineEngine != null)
			{
				string currentLoggedUserName = CurrentLoggedUserName;

				if (!string.IsNullOrEmpty(currentLoggedUserName))
				{
					SecurityInfo secInfo = offlineEngine.SecurityInfoObject;

					if (secInfo != null)
					{
						// A different user is now logged in, so the stored offline credentials are
						// cleared.
						if (!StringUtils.AreCaseInsensitiveEquals(currentLoggedUserName, secInfo.OfflineUser))
						{
							secInfo.OfflineHash = null;
							secInfo.OfflineUser = null;
							secInfo.OfflineUserEntity = null;

							// set the new security object to save the change
							offlineEngine.SecurityInfoObject = secInfo;
							return true;
						}
					}
				}
			}

			// With matching cache IDs and the same user, a reload is still reported when the
			// source is not a private vault and the engine has no root connection.
			return (engine.DataSource.VaultMode != VaultMode.Private && !engine.HasRootConnection);
		}
	}
}
