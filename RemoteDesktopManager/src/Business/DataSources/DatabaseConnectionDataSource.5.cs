/*
 * Builds and runs the SQL that stores connections in a database data source. It merges connection
 * string entries with user-entered advanced parameters, inserts and updates encrypted connection
 * rows, fills the repository filter in queries, loads data source settings from a result table and
 * writes licenses. The SQL is written as templates with placeholders such as {TABLE-PREFIX} and
 * {REPOSITORY}, which are replaced before execution; {TABLE-PREFIX} is replaced last with
 * SQLTablePrefix. On an advanced data source, insert and update also fill plain columns beside the
 * encrypted Data value. Many statements use positional ? markers, so parameters must be added in
 * the same order as their markers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseUpdater, IDatabaseConnectionDataSource
	{
		protected virtual string InjectAdvancedSettings(string connectionString)
		{
			// The trailing ";" makes the last entry end like the others before the string is
			// split; entries without "=" or with an empty key are dropped, and the key is the text
			// before the first "=".
			connectionString = StringUtils.EnsureTraillingString(connectionString, ";");
			var entries = (
				from t in SplitConnectionString(connectionString)
				where t.Contains('=')
				select new { Key = t.Split('=', StringSplitOptions.None).FirstOrDefault(), Value = t } into t
				where !string.IsNullOrEmpty(t.Key)
				select t).ToList();
			// This yields an empty list of the same anonymous type as the entries, so matching
			// items can be added to it.
			var output = entries.Where(_ => false).ToList();
			// This keeps only the first entry for each key, compared case-sensitively, so a
			// repeated key later in the string is dropped.
			entries.ForEach(i => {
				if (output.All(e => {
					if (e.Key == null)
					{
						return i.Key != null;
					}
					return e.Key != i.Key;
				}))
				{
					output.Add(i);
				}
			});
			// Advanced parameters are one per line; trimming also removes a trailing "\r" from
			// Windows line ends.
			string[] array = (
				from g in (this.AdvancedParameters ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries)
				select g.Trim()).ToArray<string>();
			if (ArrayUtils.IsNullOrEmpty(array))
			{
				// With no advanced parameters, the result is the deduplicated entries joined with
				// ";" plus a trailing ";".
				return StringUtils.EnsureTraillingString(
					output.Select(p => p.Value).Aggregate((p, n) => p + ";" + n), ";");
			}
			(
				from t in array
				select new { Key = t.Split('=', StringSplitOptions.None).FirstOrDefault(), Value = t } into t
				where !string.IsNullOrEmpty(t.Key)
				select t).ToList().ForEach(i => {
				// An advanced parameter is added only if no kept key matches it ignoring case, so
				// the connection string wins. Example: "Server=a;Database=b" with lines
				// "database=c" and "Timeout=30" gives "Server=a;Database=b;Timeout=30;". Lines
				// without "=" are not filtered here and are appended whole.
				if (output.All(e => {
					if (e.Key == null)
					{
						return i.Key != null;
					}
					return !string.Equals(e.Key, i.Key, StringComparison.OrdinalIgnoreCase);
				}))
				{
					output.Add(i);
				}
			});
			return StringUtils.EnsureTraillingString(
				output.Select(p => p.Value).Aggregate((p, n) => p + ";" + n), ";");
		}

		/// <summary>
		/// filterPrefix is the text placed before the repository condition, and it is updated by
		/// ref so that later filters can be chained.
		/// </summary>
		protected virtual void InjectRepositorySql(ConnectionEngine engine, IDbCommand dbCommand, ref string filterPrefix, bool allEntries = false, string tableAlias = "c", bool includeMovedToOtherRepo = false)
		{
			if (dbCommand == null)
			{
				return;
			}
			if (!base.IsAdvancedDataSource)
			{
				return;
			}
			// When repository filtering does not apply, the placeholder is removed and
			// filterPrefix stays unchanged.
			if (this.Security == null || !this.Security.IsRepositorySupported || allEntries)
			{
				dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", string.Empty);
				return;
			}
			string str = string.Empty;
			if (includeMovedToOtherRepo)
			{
				// This text closes and reopens a parenthesis, so it only forms valid SQL where the
				// template wraps {REPOSITORY} in parentheses. It also matches rows marked 'M'
				// whose original repository is the current one.
				str = string.Format(") OR ({0}.HistoryType = 'M' AND {0}.OriginalRepositoryID = @RepositoryID", tableAlias);
			}
			dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", string.Format("{0}{1}.RepositoryID = @RepositoryID{2}", filterPrefix, tableAlias, str));
			this.AddParameterIfMissing(dbCommand, "@RepositoryID", this.GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
			// After a condition is inserted, any further condition must be joined with AND.
			filterPrefix = " AND ";
		}

		protected void InsertConnection(Connection connection, IDbTransaction dbTransaction, ISecurityProvider provider)
		{
			// The serialization mode is set before encryption so that the encrypted payload is
			// produced as JSON.
			connection.SerializationMode = SerializationMode.Json;
			string str = provider.Encrypt(this, connection.ID, connection);
			// If encryption yields nothing, no row is inserted and no error is raised.
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			string str1 = "INSERT INTO {TABLE-PREFIX}Connections (ID, Data) VALUES (?, ?)";
			List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>(2)
			{
				this.CreateParameter("@ID", this.GetGuidDBValue(connection.ID, null)),
				this.CreateParameter("@Data", str)
			};
			// Advanced sources also store searchable columns in named-parameter form; both dates
			// come from separate UtcNow calls.
			if (base.IsAdvancedDataSource)
			{
				str1 = "INSERT INTO {TABLE-PREFIX}Connections\r\n(ID, Data, Name, ConnectionType, ConnectionSubType, GroupName, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName, ParentID, UnsafePassword{REPOSITORY})\r\nVALUES\r\n(@ID, @Data, @Name, @ConnectionType, @ConnectionSubType, @GroupName, @CreationDate, @ModifiedDate, @ModifiedUsername, @ModifiedLoggedUserName, @ParentID, @UnsafePassword{REPOSITORY-VALUE})";
				dbDataParameters.Add(this.CreateParameter("@Name", this.ToDBString(connection.Name, new int?(200))));
				dbDataParameters.Add(this.CreateParameter("@ConnectionType", connection.ConnectionType));
				dbDataParameters.Add(this.CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
				dbDataParameters.Add(this.CreateParameter("@GroupName", connection.Group));
				dbDataParameters.Add(this.CreateParameter("@CreationDate", DateTime.UtcNow));
				dbDataParameters.Add(this.CreateParameter("@ModifiedDate", DateTime.UtcNow));
				dbDataParameters.Add(this.CreateParameter("@ModifiedUsername", this.ToDBString(SecurityManager.CurrentWindowsUserName, new int?(256))));
				dbDataParameters.Add(this.CreateParameter("@ModifiedLoggedUserName", this.ToDBString(this.Context.User.CurrentLoggedUserName, new int?(256))));
				dbDataParameters.Add(this.CreateParameter("@ParentID", this.GetGuidDBValue(connection.ParentID, null)));
				this.SetUnsafePasswordParameter(connection, dbDataParameters);
				// The RepositoryID column and value are added together or removed together, so the
				// column list and value list stay the same length.
				if (this.Security == null || !this.Security.IsRepositorySupported)
				{
					str1 = str1.Replace("{REPOSITORY}", string.Empty);
					str1 = str1.Replace("{REPOSITORY-VALUE}", string.Empty);
				}
				else
				{
					str1 = str1.Replace("{REPOSITORY}", ", RepositoryID");
					str1 = str1.Replace("{REPOSITORY-VALUE}", ", @RepositoryID");
					dbDataParameters.Add(this.CreateParameter("@RepositoryID", this.ToDBGuid(connection.RepositoryID)));
				}
			}
			str1 = str1.Replace("{TABLE-PREFIX}", this.SQLTablePrefix);
			this.ExecuteNonQuery(str1, dbTransaction, dbDataParameters.ToArray(), -1);
		}

		protected virtual bool IsBRAROVANEncryptedDatabase()
		{
			return false;
		}

		protected virtual bool IsReadyToQueryDatabase()
		{
			return true;
		}

		/// <summary>
		/// Despite their names, startTag appends a trailing "%" and endTag prepends a leading one.
		/// Example: "abc" with both flags gives "%abc%", and with only startTag gives "abc%". An
		/// empty value gives "%" unless both flags are false, which gives an empty string.
		/// </summary>
		protected virtual string LikeEscapeString(string value, bool startTag = true, bool endTag = true)
		{
			if (string.IsNullOrEmpty(value))
			{
				if (!startTag && !endTag)
				{
					return string.Empty;
				}
				return "%";
			}
			if (startTag && !value.EndsWith('%'))
			{
				value = string.Concat(value, "%");
			}
			if (endTag && !value.StartsWith('%'))
			{
				value = string.Concat("%", value);
			}
			return value;
		}

		protected virtual DataSourceSettings ProcessDataSourceSettings(DataTable dataTable)
		{
			// An empty or missing table returns fresh settings, which are not saved.
			if (dataTable == null || dataTable.Rows.Count == 0)
			{
				return DataSourceManager.CreateNewDataSourceSettings();
			}
			DataRow item = dataTable.Rows[0];
			string empty = string.Empty;
			// Only the first row is read; the Licenses and Settings columns are optional.
			if (dataTable.Columns.Contains("Licenses"))
			{
				empty = item["Licenses"].ToString();
			}
			string str = null;
			if (dataTable.Columns.Contains("Settings"))
			{
				str = item["Settings"].ToString();
			}
			// If no settings are stored yet, new ones are saved first and then receive the license
			// text.
			if (string.IsNullOrEmpty(str))
			{
				DataSourceSettings dataSourceSetting = DataSourceManager.CreateNewDataSourceSettings();
				this.SaveDataSourceSettings(dataSourceSetting);
				this.InjectLicense(dataSourceSetting, empty);
				return dataSourceSetting;
			}
			try
			{
				DataSourceSettings dataSourceSetting1 = SerializationManager.LoadObjectFromString<DataSourceSettings>(str, false);
				// A missing DBID gets a new uppercase GUID that is saved at once, so the same ID
				// is read on later loads.
				if (string.IsNullOrEmpty(dataSourceSetting1.DBID))
				{
					dataSourceSetting1.DBID = Guid.NewGuid().ToString().ToUpperInvariant();
					this.SaveDataSourceSettings(dataSourceSetting1);
				}
				this.InjectLicense(dataSourceSetting1, empty);
				return dataSourceSetting1;
			}
			catch (Exception exception)
			{
				// If deserialization fails, the error is logged and fresh settings are returned
				// without saving or license injection; the raw settings text is shown only when
				// DebugLevel is above zero.
				LogManager.LogError(exception.ToString());
				if (OptionManager.Options.DebugLevel > 0)
				{
					UIManager.ShowErrorMessage(str, null, false, null);
				}
                return DataSourceManager.CreateNewDataSourceSettings();
			}
		}

		protected virtual RepositoryEntity ReadRepository(IDataReader dataReader, bool readNextResult = true)
		{
			if (dataReader == null)
			{
				return null;
			}
			if (!this.Security.IsRepositorySupported)
			{
				return null;
			}
			// When readNextResult is true, the reader first moves to the next result set and
			// returns null if there is none; in every case one row must then be read.
			if ((readNextResult && !dataReader.NextResult() ? true : !dataReader.Read()))
			{
				return null;
			}
			// A row with a null first column counts as no repository.
			if (dataReader[0] == DBNull.Value)
			{
				return null;
			}
			return RepositoryEntity.FromDataReader(dataReader);
		}

		protected override BaseResultEntity SaveLicense(DataSourceLicense[] licenses)
		{
			object dBNull = DBNull.Value;
			string str;
			if (!ArrayUtils.IsNullOrEmpty(licenses))
			{
				// ActiveUsersCount is cleared on the caller's license objects before serializing,
				// so it is never persisted.
				licenses.ForEach<DataSourceLicense>((DataSourceLicense l) => l.ActiveUsersCount = null);
				str = BusinessManager.EncryptionService.EncryptBasic(SerializationManager.SaveObjectToString(licenses), this.Key());
				if (!string.IsNullOrEmpty(str))
				{
					// DBNull stays the value when the license array is empty or encryption returns
					// nothing, which clears the stored licenses.
					dBNull = str;
				}
			}
			using (IDbConnection dbConnection = this.CreateDbConnection(null))
			{
				this.OpenConnection(dbConnection);
				string str1 = string.Concat("UPDATE ", this.SQLTablePrefix, "DatabaseInfo SET Licenses = ?;");
				// When history is allowed, the connection caches are refreshed in the same batch
				// as the license update.
				if (this.AllowDataSourceSettingsHistory)
				{
					str1 = string.Concat(str1, "EXEC ", this.SQLTablePrefix, "pr_UpdateAllConnectionCaches;");
				}
				this.ExecuteNonQuery(str1, new IDbDataParameter[] { this.CreateParameter("@Licenses", dBNull) });
			}
			return new SaveInfoEntity(SaveResult.Success);
		}

		/// <summary>
		/// The parameter is always added, null when no unsafe-password key is set, so that the
		/// positional marker count stays fixed.
		/// </summary>
		protected void SetUnsafePasswordParameter(Connection connection, List<IDbDataParameter> parameters)
		{
			string str = null;
			ConnectionEngine connectionEngine = EngineCurrencyManager.EngineOrDefault(connection);
			if (!string.IsNullOrEmpty(connectionEngine.DataSourceSettings.ConnectionUnsafePassword))
			{
				// The host password is resolved in Dry mode and encrypted with the engine's
				// ConnectionUnsafePassword setting as the key.
				str = DatabaseConnectionDataSource.EncryptUnsafePassword(ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.Dry, null), connectionEngine);
			}
			parameters.Add(this.CreateParameter("@UnsafePassword", str));
		}

		protected virtual void UpdateConnection(Connection connection, IDbTransaction dbTransaction, ISecurityProvider provider)
		{
			connection.SerializationMode = SerializationMode.Json;
			string str = provider.Encrypt(this, connection.ID, connection);
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			if (string.IsNullOrEmpty(str))
			{
				return;
			}
			string str1 = "update {TABLE-PREFIX}Connections set Data=? where ID = ?";
			List<IDbDataParameter> dbDataParameters = new List<IDbDataParameter>(1)
			{
				this.CreateParameter("@Data", str)
			};
			// flag records whether @ID still has to be appended last for the WHERE ID = ? marker;
			// the repository branch adds it earlier itself.
			bool flag = true;
			if (base.IsAdvancedDataSource)
			{
				str1 = "UPDATE {TABLE-PREFIX}Connections SET Data = ?, Name = ? , ConnectionType = ?, ConnectionSubType = ?, GroupName = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ?, ParentID = ?, UnsafePassword = ?{PERMISSION_CHANGED}{REPOSITORY} WHERE ID = ?;";
				dbDataParameters.Add(this.CreateParameter("@Name", this.ToDBString(connection.Name, new int?(200))));
				dbDataParameters.Add(this.CreateParameter("@ConnectionType", connection.ConnectionType));
				dbDataParameters.Add(this.CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
				dbDataParameters.Add(this.CreateParameter("@GroupName", connection.Group));
				dbDataParameters.Add(this.CreateParameter("@ModifiedDate", DateTime.UtcNow));
				dbDataParameters.Add(this.CreateParameter("@ModifiedUsername", this.ToDBString(SecurityManager.CurrentWindowsUserName, new int?(256))));
				dbDataParameters.Add(this.CreateParameter("@ModifiedLoggedUserName", this.ToDBString(this.Context.User.CurrentLoggedUserName, new int?(256))));
				dbDataParameters.Add(this.CreateParameter("@ParentID", this.GetGuidDBValue(connection.ParentID, null)));
				this.SetUnsafePasswordParameter(connection, dbDataParameters);
				if (this.Security == null || !this.Security.IsPermissionChangedSupported || !connection.PermissionChanged)
				{
					str1 = str1.Replace("{PERMISSION_CHANGED}", string.Empty);
				}
				else
				{
					// A changed permission gets a fresh random PermissionCacheID.
					str1 = str1.Replace("{PERMISSION_CHANGED}", string.Format(", {0} = ? ", "PermissionCacheID"));
					dbDataParameters.Add(this.CreateParameter("@PermissionCacheID", this.GetGuidDBValue(Guid.NewGuid(), null)));
				}
				if (this.Security == null || !this.Security.IsRepositorySupported)
				{
					str1 = str1.Replace("{REPOSITORY}", string.Empty);
				}
				else
				{
					// This batch compares the stored repository with the new one, treating NULL as
					// the default repository. It then runs the update. On a move, it marks the
					// latest history row 'M' and rewrites RepositoryID in the history and log rows
					// of that connection.
					string str2 = "declare @movingRepository bit; set @movingRepository = 0;\r\n\r\nif not exists (select 1 from {TABLE-PREFIX}Connections where ID = @ID and coalesce(RepositoryID, @DefaultRepositoryID) = coalesce(@RepositoryID, @DefaultRepositoryID))\r\nbegin\r\n    set @movingRepository = 1;\r\nend;\r\n\r\n{UPDATE}\r\n\r\nif (@movingRepository = 1)\r\nbegin\r\n    declare @HistoryID int;\r\n    select @HistoryID = max(ID) from {TABLE-PREFIX}ConnectionHistory where ConnectionID = @ID;\r\n\r\n    update {TABLE-PREFIX}ConnectionHistory set HistoryType = 'M' where ID = @HistoryID;\r\n\r\n    update {TABLE-PREFIX}ConnectionHistory\r\n    set\r\n        RepositoryID = @RepositoryID{SUPPORT-ORIGINAL-REPOSITORY-ID}\r\n    where ConnectionID = @ID;\r\n\r\n    update {TABLE-PREFIX}ConnectionLog\r\n    set\r\n        RepositoryID = @RepositoryID{SUPPORT-ORIGINAL-REPOSITORY-ID}\r\n    where ConnectionID = @ID;\r\nend;";
					// With OriginalRepositoryID support, coalesce keeps the first recorded
					// original repository across repeated moves.
					string str3 = (this.IsOriginalRepositoryIDSupported ? ",\r\n        OriginalRepositoryID = coalesce(OriginalRepositoryID, RepositoryID, @DefaultRepositoryID)" : string.Empty);
					str1 = str2.Replace("{SUPPORT-ORIGINAL-REPOSITORY-ID}", str3).Replace("{UPDATE}", str1);
					// {REPOSITORY} is replaced after the update is embedded, so the replacement
					// lands inside the batch. RepositoryID is added before ID to match the marker
					// order "RepositoryID = ? WHERE ID = ?".
					str1 = str1.Replace("{REPOSITORY}", string.Format(", {0} = ?", "RepositoryID"));
					dbDataParameters.Add(this.CreateParameter("@RepositoryID", this.ToDBGuid(connection.RepositoryID)));
					dbDataParameters.Add(this.CreateParameter("@ID", this.GetGuidDBValue(connection.ID, null)));
					flag = false;
					dbDataParameters.Add(this.CreateParameter("@DefaultRepositoryID", this.GetGuidDBValue(ConnectionDefinitionManager.DefaultRepositoryID, null)));
				}
			}
			if (flag)
			{
				dbDataParameters.Add(this.CreateParameter("@ID", this.GetGuidDBValue(connection.ID, null)));
			}
			str1 = str1.Replace("{TABLE-PREFIX}", this.SQLTablePrefix);
			this.ExecuteNonQuery(str1, dbTransaction, dbDataParameters.ToArray(), -1);
		}

		private static string EncryptUnsafePassword(string password, ConnectionEngine engine)
		{
			// Without a key, the result is an empty string rather than the plain password.
			if (string.IsNullOrEmpty(engine.DataSourceSettings.ConnectionUnsafePassword))
			{
				return string.Empty;
			}
			return Managers.EncryptionManager.EncryptBasic(password, engine.DataSourceSettings.ConnectionUnsafePassword);
		}
	}
}
