/*
 * Supports a database-backed connection store. It merges connection-string settings, fills
 * placeholders such as {TABLE-PREFIX}, {REPOSITORY} and {PERMISSION_CHANGED} in SQL templates,
 * writes connection rows, reads settings and repository rows, and stores licenses.
 * IsAdvancedDataSource and Security's repository and permission flags decide between a plain
 * ID/Data statement and a full metadata statement. InsertConnection and UpdateConnection both
 * encrypt the connection through the provider, then call SetUnsafePasswordParameter, which uses
 * EncryptUnsafePassword. Each template replaces its table prefix last, just before
 * ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;
using SaveInfoEntity = Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        /// <summary>
        /// Merges key=value parts, keeping the first value of each key. The connection string wins
        /// over AdvancedParameters, whose keys are compared ignoring case. Example:
        /// "Server=a;Server=b" with "Timeout=30\nServer=c" gives "Server=a;Timeout=30;".
        /// </summary>
        protected virtual string InjectAdvancedSettings(string connectionString)
        {
            // A trailing ';' is ensured before the string is split into parts.
            connectionString = StringUtils.EnsureTraillingString(connectionString, ";");
            
            // Parts without '=' are dropped. The key is the text before the first '=', kept
            // untrimmed, and the value is the whole part, so the output keeps the part's original
            // text.
            var parameters2 = SplitConnectionString(connectionString).Where(t => t.Contains('='))
                .Select(t => new KeyValuePair<string, string>(t.Split('=').FirstOrDefault() ?? string.Empty, t))
                .Where(t => !string.IsNullOrEmpty(t.Key)).ToList();
            
            // Starts an empty list with the same element type as parameters2.
            var output = parameters2.Where(_ => false).ToList();
            // Connection-string parts are compared to each other case-sensitively, so "Server=a"
            // and "server=b" both survive, while a repeated "Server" keeps only the first.
            parameters2.ForEach(i => { if (output.All(p => p.Key != i.Key)) output.Add(i); });
            
            var advancedSettings = (AdvancedParameters ?? string.Empty).Split(['\n'], StringSplitOptions.RemoveEmptyEntries)
                .Select(g => g.Trim()).ToArray();
            
            // With no advanced lines, the kept parts are joined unchanged. Aggregate needs at
            // least one kept part and throws InvalidOperationException on an empty sequence.
            if (ArrayUtils.IsNullOrEmpty(advancedSettings))
            {
                return StringUtils.EnsureTraillingString(output.Select(p => p.Value).Aggregate((p, n) => p + ";" + n), ";");
            }
            
            // Advanced lines are trimmed. A line without '=' gets the whole line as its key, so it
            // is still kept unless it matches an existing key ignoring case.
            advancedSettings.Select(t => new KeyValuePair<string, string>(t.Split('=').FirstOrDefault() ?? string.Empty, t))
                .Where(t => !string.IsNullOrEmpty(t.Key)).ToList()
                .ForEach(i => { if (output.All(p => !string.Equals(p.Key, i.Key, StringComparison.OrdinalIgnoreCase))) output.Add(i); });
            
            return StringUtils.EnsureTraillingString(output.Select(p => p.Value).Aggregate((p, n) => p + ";" + n), ";");
        }

        protected virtual void InjectRepositorySql(ConnectionEngine engine, IDbCommand dbCommand, ref string filterPrefix,
            bool allEntries = false, string tableAlias = "c", bool includeMovedToOtherRepo = false)
        {
            // On this return and the next one, the command text keeps its {REPOSITORY} marker
            // unchanged.
            if (dbCommand == null)
            {
                return;
            }
            
            if (!IsAdvancedDataSource)
            {
                return;
            }

            // With no repository support, or when allEntries is requested, the marker is removed
            // so the query is not filtered by repository.
            if (!(Security?.IsRepositorySupported ?? false) || allEntries)
            {
                dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", string.Empty);
                return;
            }
            
            string filter = string.Empty;
            if (includeMovedToOtherRepo)
            {
                // The text closes and reopens parentheses, so the surrounding command must wrap
                // {REPOSITORY} in parentheses. This lets rows moved away from this repository ('M'
                // history) also match.
                filter = $") OR ({tableAlias}.HistoryType = 'M' AND {tableAlias}.OriginalRepositoryID = @RepositoryID";
            }

            dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}",
                $"{filterPrefix}{tableAlias}.RepositoryID = @RepositoryID{filter}");
            // @RepositoryID is added only when the command lacks it. GetGuidDBValue is given
            // engine.RepositoryID with ConnectionDefinitionManager.DefaultRepositoryID as its
            // second argument.
            AddParameterIfMissing(dbCommand, "@RepositoryID",
                GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
            filterPrefix = " AND ";
        }

        /// <summary>
        /// Writes a new connection row in the caller's transaction. If the provider returns empty
        /// data, nothing is written and no error is raised.
        /// </summary>
        protected void InsertConnection(Connection connection, IDbTransaction dbTransaction,
            ISecurityProvider provider)
        {
            // The serialization mode is set on the caller's connection object before Encrypt, and
            // it stays set after this method returns.
            connection.SerializationMode = SerializationMode.WEMPassword;
            string data = provider.Encrypt(this, connection);

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            // The plain form uses positional '?' markers, so the parameter list must stay in the
            // order ID, Data.
            string sql = "INSERT INTO {TABLE-PREFIX}Connections (ID, Data) VALUES (?, ?)";

            var parameters = new List<IDbDataParameter>
            {
                CreateParameter("@ID", GetGuidDBValue(connection.ID)),
                CreateParameter("@Data", data),
            };

            if (IsAdvancedDataSource)
            {
                sql =
                    @"INSERT INTO {TABLE-PREFIX}Connections
(ID, Data, Name, ConnectionType, ConnectionSubType, GroupName, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName, ParentID, UnsafePassword{REPOSITORY})
VALUES
(@ID, @Data, @Name, @ConnectionType, @ConnectionSubType, @GroupName, @CreationDate, @ModifiedDate, @ModifiedUsername, @ModifiedLoggedUserName, @ParentID, @UnsafePassword{REPOSITORY-VALUE})";

                // Name is passed through ToDBString with 200, and both user names with 256.
                parameters.Add(CreateParameter("@Name", ToDBString(connection.Name, 200)));
                parameters.Add(CreateParameter("@ConnectionType", connection.ConnectionType));
                parameters.Add(CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@GroupName", connection.Group));
                // CreationDate and ModifiedDate each read DateTime.UtcNow separately, so the two
                // values can differ slightly.
                parameters.Add(CreateParameter("@CreationDate", DateTime.UtcNow));
                parameters.Add(CreateParameter("@ModifiedDate", DateTime.UtcNow));
                parameters.Add(CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)));
                parameters.Add(CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)));
                parameters.Add(CreateParameter("@ParentID", GetGuidDBValue(connection.ParentID)));
                SetUnsafePasswordParameter(connection, parameters);

                // Both repository markers must be replaced together, or the column list and value
                // list would differ in length.
                if (this.Security?.IsRepositorySupported == true)
                {
                    sql = sql.Replace("{REPOSITORY}", ", RepositoryID");
                    sql = sql.Replace("{REPOSITORY-VALUE}", ", @RepositoryID");
                    parameters.Add(CreateParameter("@RepositoryID", ToDBGuid(connection.RepositoryID)));
                }
                else
                {
                    sql = sql.Replace("{REPOSITORY}", string.Empty);
                    sql = sql.Replace("{REPOSITORY-VALUE}", string.Empty);
                }
            }
            
            // The table prefix is replaced after all other markers, so no marker text remains in
            // the final statement.
            sql = sql.Replace("{TABLE-PREFIX}", this.SQLTablePrefix);
            ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// Default implementation returning false. Derived data sources can override it.
        /// </summary>
        protected virtual bool IsBRAROVANEncryptedDatabase()
        {
            return false;
        }

        /// <summary>
        /// Default implementation reporting the database as ready. Derived data sources can
        /// override it.
        /// </summary>
        protected virtual bool IsReadyToQueryDatabase()
        {
            return true;
        }

        /// <summary>
        /// Adds '%' wildcards. startTag appends a trailing '%' and endTag prepends a leading one,
        /// so "abc" with both gives "%abc%" and with only startTag gives "abc%". Characters inside
        /// value are left as they are.
        /// </summary>
        protected virtual string LikeEscapeString(string value, bool startTag = true, bool endTag = true)
        {
            // An empty or null value gives "%", which matches anything, unless both flags are
            // false, which gives "".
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
                value += "%";
            }
            
            if (endTag && !value.StartsWith('%'))
            {
                value = "%" + value;
            }
            
            return value;
        }

        /// <summary>
        /// Builds settings from the first row of dataTable. Missing Licenses or Settings columns
        /// are treated as empty.
        /// </summary>
        protected virtual DataSourceSettings ProcessDataSourceSettings(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return DataSourceManager.CreateNewDataSourceSettings();
            }

            DataRow row = dataTable.Rows[0];

            string strLicenses = string.Empty;
            if (dataTable.Columns.Contains("Licenses"))
            {
                strLicenses = row["Licenses"].ToString();
            }

            string settingsRaw = null;
            
            if (dataTable.Columns.Contains("Settings"))
            {
                settingsRaw = row["Settings"].ToString();    
            }
            
            // No stored settings: fresh settings are created and saved back before licenses are
            // injected into the returned object.
            if (string.IsNullOrEmpty(settingsRaw))
            {
                DataSourceSettings legacySettings = DataSourceManager.CreateNewDataSourceSettings();
                SaveDataSourceSettings(legacySettings);
                InjectLicense(legacySettings, strLicenses);
                return legacySettings;
            }

            try
            {
                DataSourceSettings internalSettings = SerializationManager.LoadObjectFromString<DataSourceSettings>(settingsRaw,false);

                // Settings stored without a DBID get a new upper-case GUID, which is saved
                // immediately so later loads see the same ID.
                if (string.IsNullOrEmpty(internalSettings.DBID))
                {
                    internalSettings.DBID = Guid.NewGuid().ToString().ToUpperInvariant();
                    SaveDataSourceSettings(internalSettings);
                }

                InjectLicense(internalSettings, strLicenses);
                return internalSettings;
            }
            catch (Exception e)
            {
                LogManager.LogError(e.ToString());
                if (OptionManager.Options.DebugLevel > 0)
                {
                    // The raw settings text is shown only when the debug level is above zero.
                    UIManager.ShowErrorMessage(settingsRaw);
                }
                return DataSourceManager.CreateNewDataSourceSettings();
            }
        }

        /// <summary>
        /// Reads a repository from the next result set by default. Pass readNextResult false when
        /// the reader is already on the right set.
        /// </summary>
        protected virtual RepositoryEntity ReadRepository(IDataReader dataReader, bool readNextResult = true)
        {
            if (dataReader == null)
            {
                return null;
            }

            // Security is dereferenced without a null check here, unlike in the other methods.
            if (!Security.IsRepositorySupported)
            {
                return null;
            }

            if (readNextResult && !dataReader.NextResult())
            {
                return null;
            }

            if (!dataReader.Read())
            {
                return null;
            }
            
            // A row whose first column is DBNull counts as no repository.
            if (dataReader[0] == DBNull.Value)
            {
                return null;
            }

            return RepositoryEntity.FromDataReader(dataReader);
        }

        /// <summary>
        /// Stores the license list in every row of DatabaseInfo, since the UPDATE has no WHERE
        /// clause, and reports Ok whenever no exception is thrown.
        /// </summary>
        protected override BaseResultEntity SaveLicense(DataSourceLicense[] licenses)
        {
            object value = DBNull.Value;
            if (!ArrayUtils.IsNullOrEmpty(licenses))
            {
                // ActiveUsersCount is cleared on the caller's license objects before serializing,
                // so it is never stored.
                licenses.ForEach(l => l.ActiveUsersCount = null);
                string obfuscatePassword = BusinessManager.EncryptionService.EncryptBasic(SerializationManager.SaveObjectToString(licenses), Key());
                // If encryption yields an empty string, DBNull is stored. The same happens for a
                // null or empty array, which clears the column.
                if (!string.IsNullOrEmpty(obfuscatePassword))
                {
                    value = obfuscatePassword;
                }
            }
           
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                this.OpenConnection(dbConnection);
                string sql = "UPDATE " + this.SQLTablePrefix + "DatabaseInfo SET Licenses = ?;";
                if (AllowDataSourceSettingsHistory)
                {
                    // The procedure call is appended to the same batch, so it runs right after the
                    // license update.
                    sql += "EXEC " + this.SQLTablePrefix + "pr_UpdateAllConnectionCaches;";
                }
                IDbDataParameter[] parameters = new IDbDataParameter[]
                {
                    CreateParameter("@Licenses", value)
                } ;
                this.ExecuteNonQuery(sql, parameters);
            }
            return new SaveInfoEntity(SaveResult.Ok);
        }

        protected void SetUnsafePasswordParameter(Connection connection, List<IDbDataParameter> parameters)
        {
            string obfuscatePassword = null;
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);
            if (!string.IsNullOrEmpty(engine.DataSourceSettings.ConnectionUnsafePassword))
            {
                obfuscatePassword = EncryptUnsafePassword(
                    ConnectionTypeManager.GetHostPassword(connection,CredentialResolveMode.None), engine);
            }

            parameters.Add(CreateParameter("@UnsafePassword", obfuscatePassword));
        }

        /// <summary>
        /// Rewrites an existing row. As in InsertConnection, empty encrypted data means nothing is
        /// written.
        /// </summary>
        protected virtual void UpdateConnection(Connection connection, IDbTransaction dbTransaction,
            ISecurityProvider provider)
        {
            connection.SerializationMode = SerializationMode.WEMPassword;
            string data = provider.Encrypt(this, connection);

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            string sql = "update {TABLE-PREFIX}Connections set Data=? where ID = ?";
            var parameters = new List<IDbDataParameter>
            {
               CreateParameter("@Data", data)
            };

            bool addIDParameter = true;
            if (IsAdvancedDataSource)
            {
                // The positional '?' markers require the parameters in this order: Data, Name,
                // ConnectionType, ConnectionSubType, GroupName, ModifiedDate, ModifiedUsername,
                // ModifiedLoggedUserName, ParentID, UnsafePassword, then optional
                // PermissionCacheID and RepositoryID, then ID.
                sql =
                    "UPDATE {TABLE-PREFIX}Connections SET Data = ?, Name = ? , ConnectionType = ?, ConnectionSubType = ?, GroupName = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ?, ParentID = ?, UnsafePassword = ?{PERMISSION_CHANGED}{REPOSITORY} WHERE ID = ?;";
                parameters.Add(CreateParameter("@Name", ToDBString(connection.Name, 200)));
                parameters.Add(CreateParameter("@ConnectionType", connection.ConnectionType));
                parameters.Add(CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@GroupName", connection.Group));
                parameters.Add(CreateParameter("@ModifiedDate", DateTime.UtcNow));
                parameters.Add(CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)));
                parameters.Add(CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)));
                parameters.Add(CreateParameter("@ParentID", GetGuidDBValue(connection.ParentID)));
                SetUnsafePasswordParameter(connection, parameters);

                // A fresh PermissionCacheID is written only when the provider supports it and the
                // connection reports a permission change.
                if (this.Security?.IsPermissionChangedSupported == true && connection.PermissionChanged)
                {
                    sql = sql.Replace("{PERMISSION_CHANGED}", $", {nameof(Connection.PermissionCacheID)} = ? ");
                    parameters.Add(CreateParameter("@PermissionCacheID", GetGuidDBValue(Guid.NewGuid())));         
                }
                else
                {
                    sql = sql.Replace("{PERMISSION_CHANGED}", string.Empty);
                }

                
                if (this.Security?.IsRepositorySupported == true)
                {
                    // The move check must run before {UPDATE}, because afterwards the row already
                    // holds the new repository. NULL repositories count as the default one on both
                    // sides, so NULL and the default ID do not count as a move.
                    string updateSql =
                        @"declare @movingRepository bit; set @movingRepository = 0;

if not exists (select 1 from {TABLE-PREFIX}Connections where ID = @ID and coalesce(RepositoryID, @DefaultRepositoryID) = coalesce(@RepositoryID, @DefaultRepositoryID))
begin
    set @movingRepository = 1;
end;

{UPDATE}

if (@movingRepository = 1)
begin
    declare @HistoryID int;
    select @HistoryID = max(ID) from {TABLE-PREFIX}ConnectionHistory where ConnectionID = @ID;

    update {TABLE-PREFIX}ConnectionHistory set HistoryType = 'M' where ID = @HistoryID;

    update {TABLE-PREFIX}ConnectionHistory
    set
        RepositoryID = @RepositoryID{SUPPORT-ORIGINAL-REPOSITORY-ID}
    where ConnectionID = @ID;

    update {TABLE-PREFIX}ConnectionLog
    set
        RepositoryID = @RepositoryID{SUPPORT-ORIGINAL-REPOSITORY-ID}
    where ConnectionID = @ID;
end;";

                    // When supported, OriginalRepositoryID keeps its first value: an existing
                    // value wins over the current RepositoryID, which wins over the default.
                    var supportOriginalRepo = IsOriginalRepositoryIDSupported
                        ? @",
        OriginalRepositoryID = coalesce(OriginalRepositoryID, RepositoryID, @DefaultRepositoryID)"
                        : string.Empty;
                    sql = updateSql.Replace("{SUPPORT-ORIGINAL-REPOSITORY-ID}", supportOriginalRepo).Replace("{UPDATE}", sql);
                    sql = sql.Replace("{REPOSITORY}", $", {nameof(connection.RepositoryID)} = ?");
                    // The batch uses @ID, @RepositoryID and @DefaultRepositoryID by name, so @ID
                    // is added here once, and addIDParameter stops a second copy below.
                    parameters.Add(CreateParameter("@RepositoryID", ToDBGuid(connection.RepositoryID)));
                    parameters.Add(CreateParameter("@ID", GetGuidDBValue(connection.ID)));
                    addIDParameter = false;
                    parameters.Add(CreateParameter("@DefaultRepositoryID", GetGuidDBValue(ConnectionDefinitionManager.DefaultRepositoryID)));
                }
                else
                {
                    sql = sql.Replace("{REPOSITORY}", string.Empty);
                }
            }

            if (addIDParameter)
            {
                parameters.Add(CreateParameter("@ID", GetGuidDBValue(connection.ID)));
            }

            sql = sql.Replace("{TABLE-PREFIX}", this.SQLTablePrefix);
      
            ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// ConnectionUnsafePassword from the engine's data source settings is the key for
        /// EncryptBasic. Without it, the result is an empty string.
        /// </summary>
        private static string EncryptUnsafePassword(string password, ConnectionEngine engine)
        {
            if (string.IsNullOrEmpty(engine.DataSourceSettings.ConnectionUnsafePassword))
            {
                return string.Empty;
            }

            return Managers.EncryptionManager.EncryptBasic(password, engine.DataSourceSettings.ConnectionUnsafePassword );
        }
    }
}
