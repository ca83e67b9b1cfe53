/*
 * Builds, runs and reads back the SQL that loads connections from a database data source, plus a
 * few user-profile and roaming-setting writes. GetMultiVaultConnections turns a vault list and
 * search filters into one parameterized query and maps each row to a Connection. The Inject
 * methods fill placeholder tokens in a command text that InjectAdvancedDataSourceSql creates, so
 * that method must run first. The shared filterPrefix passed by ref lets each later condition join
 * with AND. ReadConnections then consumes the reader's result sets in template order: connections,
 * deletions, cache version, cache ID, then repository.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        /// <summary>
        /// Searches connections across several vaults and returns an empty array when no vault or
        /// no usable filter is given, or when the query fails. Connections from the current
        /// repository come from the loaded engine; the others are lightweight instances filled from
        /// the row.
        /// </summary>
        private Connection[] GetMultiVaultConnections(Guid[] vaultIDs, MultiVaultSearchItemParameters searchParameters)
        {
            List<Connection> connections = new List<Connection>();
            using (DebugStopwatchManager.Create(nameof(GetMultiVaultConnections), true, ProfilerLevel.Basic, false, false, "Database"))
            {
                // The vault IDs are joined with OR. For example, vaults A and B give "RepositoryID
                // = 'A' OR RepositoryID = 'B'", which is later wrapped in parentheses in the WHERE
                // clause.
                string vaultFilter = string.Empty;
                    
                if (vaultIDs != null && vaultIDs.Length != 0)
                {
                    foreach (Guid vaultID in vaultIDs)
                    {
                        if (string.IsNullOrWhiteSpace(vaultFilter))
                        {
                            vaultFilter = $"RepositoryID = '{vaultID.ToString()}'";
                        }
                        else
                        {
                            vaultFilter = $"{vaultFilter} OR RepositoryID = '{vaultID.ToString()}'";
                        }
                    }
                }

                // Default query for every search type except Description. {0} takes the table
                // prefix, {1} the vault filter and {2} the combined predicates when string.Format
                // runs after the loop.
                string sql = @"select c.ID, c.Name, c.ConnectionType, c.GroupName, c.CreationDate, c.ModifiedDate, c.RepositoryID from {0}Connections c WHERE ConnectionType <> 92 AND ({1}) AND ({2})";

                List<string> predicates = new List<string>();
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // Suffix shared by every parameter name that one filter creates, so two filters of
                // the same type don't collide, as in @name0 and @name2.
                int index = 0;

                // Replaces the captured sql with a query that reads the Description element out of
                // the MetaData XML, removing the utf-8 encoding text before the xml conversion.
                // Once any Description filter runs on SQL Server, the whole search uses this
                // query, and every other predicate still applies to the joined c columns.
                void GenerateDescriptionSQLServer(MultiVaultSearchItemData filter)
                {
                    sql = @"WITH xoutput AS (
  SELECT CONVERT(xml, REPLACE(t.MetaData, 'encoding=""utf-8""', '')) AS col, t.ID
    FROM {0}Connections t)

SELECT c.ID, c.Name, c.ConnectionType, c.GroupName, c.CreationDate, c.ModifiedDate, c.RepositoryID, descrip FROM
(
  SELECT  ID,
    col.value('(/RDMOConnectionMetaData/Description)[1]', 'nvarchar(max)') AS descrip
  FROM xoutput
) A
INNER JOIN {0}Connections c
  ON A.ID = c.ID
WHERE ConnectionType <> 92 AND ({1}) AND ({2})";

                    // Equals compares the extracted text directly, with no LIKE escaping, and then
                    // returns early.
                    if (filter.ExpressionOption == SearchItemText.Equals)
                    {
                        predicates.Add($"descrip = @descrip{index}");
                        parameters.Add(CreateParameter($"@descrip{index}", filter.Value));
                        return;
                    }

                    // Contained sets both flags, StartWith sets only the trailing one and
                    // NotContained only the leading one. Any other non-Equals option sets neither.
                    // The flags go to LikeEscapeString together with the raw value.
                    bool startWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.NotContained;
                    bool endWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.StartWith;

                    predicates.Add($"descrip like @descrip{index}");
                    parameters.Add(CreateParameter($"@descrip{index}", LikeEscapeString(filter.Value, startWithJoker, endWithJoker)));
                }

                // On MySQL the default query stays in use, and ExtractValue pulls the Description
                // node from MetaData inside the predicate itself.
                void GenerateDescriptionMySQL(MultiVaultSearchItemData filter)
                {
                    if (filter.ExpressionOption == SearchItemText.Equals)
                    {
                        predicates.Add($"ExtractValue(MetaData, '//Description') = @descrip{index}");
                        parameters.Add(CreateParameter($"@descrip{index}", filter.Value));
                        return;
                    }
                    
                    bool startWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.NotContained;
                    bool endWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.StartWith;

                    predicates.Add($"ExtractValue(MetaData, '//Description') like @descrip{index}");
                    parameters.Add(CreateParameter($"@descrip{index}", LikeEscapeString(filter.Value, startWithJoker, endWithJoker)));
                }

                // Each filter adds at most one predicate, plus one or two parameters whose names
                // end in the current index.
                foreach (MultiVaultSearchItemData filter in searchParameters.Data)
                {
                    switch (filter.SearchItemType)
                    {
                        case SearchItemType.ConnectionType:

                            predicates.Add($"c.ConnectionType = @connectionType{index}");
                            // The filter value must be a ConnectionType member name. An unknown
                            // name makes Enum.Parse throw here, outside the try below, so the
                            // exception reaches the caller.
                            parameters.Add(CreateParameter($"@connectionType{index}", (int)Enum.Parse(typeof(ConnectionType), filter.Value)));
                            break;
                        case SearchItemType.CreationDate:

                            // SQL BETWEEN includes both ends, so entries created exactly at
                            // BeginDate or EndDate match.
                            predicates.Add($"c.CreationDate BETWEEN @creationStartDate{index} AND @creationEndDate{index}");
                            parameters.Add(CreateParameter($"@creationStartDate{index}", filter.BeginDate));
                            parameters.Add(CreateParameter($"@creationEndDate{index}", filter.EndDate));
                            break;
                        case SearchItemType.GroupName:

                            // An empty value adds no predicate, but index still advances at the
                            // end of the loop.
                            if (!string.IsNullOrEmpty(filter.Value))
                            {
                                if (filter.ExpressionOption == SearchItemText.Equals)
                                {
                                    predicates.Add($"c.GroupName = @groupName{index}");
                                    parameters.Add(CreateParameter($"groupName{index}", filter.Value));
                                }
                                else
                                {
                                    bool startWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.NotContained;
                                    bool endWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.StartWith;

                                    predicates.Add($"c.GroupName like @groupName{index}");
                                    parameters.Add(CreateParameter($"@groupName{index}", LikeEscapeString(filter.Value, startWithJoker, endWithJoker)));
                                }
                            }
                            break;
                        case SearchItemType.ModifiedDate:

                            predicates.Add($"c.ModifiedDate BETWEEN @modifiedStartDate{index} AND @modifiedEndDate{index}");
                            parameters.Add(CreateParameter($"@modifiedStartDate{index}", filter.BeginDate));
                            parameters.Add(CreateParameter($"@modifiedEndDate{index}", filter.EndDate));
                            break;
                        case SearchItemType.Name:
                            
                            if (!string.IsNullOrEmpty(filter.Value))
                            {
                                if (filter.ExpressionOption == SearchItemText.Equals)
                                {
                                    predicates.Add($"c.Name = @name{index}");
                                    parameters.Add(CreateParameter($"name{index}", filter.Value));
                                }
                                else
                                {
                                    bool startWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.NotContained;
                                    bool endWithJoker = filter.ExpressionOption == SearchItemText.Contained || filter.ExpressionOption == SearchItemText.StartWith;

                                    predicates.Add($"c.Name like @name{index}");
                                    parameters.Add(CreateParameter($"@name{index}", LikeEscapeString(filter.Value, startWithJoker, endWithJoker)));
                                }
                            }
                            break;
                        case SearchItemType.Description:

                            // A Description predicate is added only for SQL Server and MySQL data
                            // sources. For any other type this filter contributes nothing.
                            if (!string.IsNullOrWhiteSpace(filter.Value))
                            {
                                switch (ConnectionManager.DataSource.DataSourceType)
                                {
                                    case DataSourceType.SqlServer:
                                        GenerateDescriptionSQLServer(filter);
                                        break;
                                    case DataSourceType.MySql:
                                        GenerateDescriptionMySQL(filter);
                                        break;
                                }
                            }

                            break;
                    }

                    // Incremented for every filter, whether it produced a predicate or not. With
                    // filters Name, GroupName and Name, the parameters are @name0, the groupName1
                    // parameter and @name2.
                    index++;
                }

                DataTable table;
                try
                {
                    // Without predicates or vaults the WHERE clause would hold empty parentheses,
                    // so no query is sent.
                    if (predicates.Count < 1 || string.IsNullOrWhiteSpace(vaultFilter))
                    {
                        return Array.Empty<Connection>();
                    }

                    string strSql = string.Format(sql, SQLTablePrefix, vaultFilter, BuildPredicates(predicates));

                    table = this.GetData(strSql, parameters.ToArray());
                }
                catch (Exception ex)
                {
                    // A failed query is logged without interrupting the user, and the search
                    // yields no results.
                    LogManager.LogSilentError(ex, true);
                    return Array.Empty<Connection>();
                }

                if (table == null)
                {
                    return Array.Empty<Connection>();
                }

                foreach (DataRow row in table.Rows)
                {
                    if (row is null)
                    {
                        continue;
                    }

                    string vaultID = DataRowHelper.GetStringField(row, "RepositoryID");
                    string sessionID = DataRowHelper.GetStringField(row, "ID");

                    Connection connection;
                    // Rows in the currently open repository resolve to the engine's already loaded
                    // instance. If the engine doesn't find the ID, the row is dropped below.
                    bool isCurrentRepository = RepositoryManager.IsCurrentRepository(ConnectionManager.DataSourceID, vaultID);

                    if (isCurrentRepository)
                    {
                        connection = EngineCurrencyManager.DataSourceEngine.FindConnection(sessionID);
                    }
                    else
                    {
                        // For other vaults, a fresh instance of the row's connection type is
                        // created, and only ID, vault, name and group are copied from the row.
                        connection = ConnectionManager.CreateConnectionInstance((ConnectionType)DataRowHelper.GetIntField(row, "ConnectionType", 1), false, true, null);
                        connection.ID = new Guid(sessionID);
                        connection.RepositoryID = vaultID;
                        connection.Name = DataRowHelper.GetStringField(row, "Name");
                        connection.Group = DataRowHelper.GetStringField(row, "GroupName");
                    }

                    if (connection is null)
                    {
                        continue;
                    }

                    connections.Add(connection);
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Writes the base command template for advanced data sources and leaves commands for other
        /// sources untouched. The optional count columns depend on the same Support flags that
        /// ReadConnections checks before looking up their ordinals, so those flags must stay the
        /// same between building and reading.
        /// </summary>
        private void InjectAdvancedDataSourceSql(IDbCommand dbCommand)
        {
            if (dbCommand == null)
            {
                return;
            }

            if (!IsAdvancedDataSource)
            {
                return;
            }

            bool addAttachmentCount = SupportAttachmentCount;
            bool addHandbookCount = SupportHandbookCount;
            bool addTodoOpenCount = SupportTodoOpenCount;
            string attachmentCount = addAttachmentCount ? ", c.AttachmentCount, c.AttachmentPrivateCount" : string.Empty;
            string todoOpenCount = addTodoOpenCount ? ", c.TodoOpenCount" : string.Empty;
            string handbookCount = addHandbookCount ? ", c.HandbookCount" : string.Empty;

            // The tokens after the first semicolon expand into extra statements, each producing
            // its own result set, in the order the readers expect: deleted entries, max version,
            // cache ID, then repository. Replacing a token with an empty string removes its result
            // set.
            string sql = @"SELECT c.ID, c.Data, c.ConnectionType{REPOSITORY-COLUMN}{ATTACHMENT-COUNT}{TODO-OPEN-COUNT}{HANDBOOK-COUNT} FROM {TABLE-PREFIX}Connections c{REPOSITORY}{VERSION-FILTER};{DELETED}{MAX-VERSION}{CACHE-ID}{REPOSITORYEXISTS}";

            // The RepositoryID column is selected only when repositories are supported, matching
            // the ordinal lookup in ReadConnections.
            sql = sql.Replace("{REPOSITORY-COLUMN}", Security.IsRepositorySupported ? ", c.RepositoryID" : string.Empty);
            sql = sql.Replace("{ATTACHMENT-COUNT}", attachmentCount);
            sql = sql.Replace("{TODO-OPEN-COUNT}", todoOpenCount);
            sql = sql.Replace("{HANDBOOK-COUNT}", handbookCount);

            dbCommand.CommandText = sql;
        }

        /// <summary>
        /// With intelligent caching and no request for all entries, this limits the main select to
        /// rows newer than the engine's cached version and fills the deletion, max-version and
        /// cache-ID statements. Otherwise it strips those tokens so the command returns every row
        /// and only the connection result set.
        /// </summary>
        private void InjectIntelligentCacheSql(ConnectionEngine engine, IDbCommand dbCommand, ref string filterPrefix, bool allEntries = false)
        {
            if (dbCommand == null)
            {
                return;
            }

            if (!IsAdvancedDataSource)
            {
                return;
            }

            if (IsIntelligentCachingEnabled && !allEntries)
            {
                string repositoryIDColumn = Security != null && Security.IsRepositorySupported ? ", ch.RepositoryID" : string.Empty;
                // The {REPOSITORY} token is kept inside this statement. Because Replace
                // substitutes every occurrence present at that time, InjectRepositoryFilter fills
                // it only if it runs after this method.
                string deletedConnectionListSql = string.Format(@"SELECT ch.ConnectionID as ID, ch.ConnectionType, ch.GroupName{0} FROM {1}ConnectionHistory ch WHERE ch.Version > @VersionDeleted AND ((ch.HistoryType = 'D'{2}));",
                    repositoryIDColumn,
                    SQLTablePrefix,
                    "{REPOSITORY}");

                object version = ConvertVersionFromBytes(engine.ConnectionCacheVersion);
                AddParameterIfMissing(dbCommand, "@Version", version);
                // An engine still at MinVersion has nothing cached yet, so deletions are compared
                // against MaxVersion instead of against its own version.
                AddParameterIfMissing(dbCommand, "@VersionDeleted", engine.VersionEqual(ConnectionEngine.MinVersion) ? ConvertVersionFromBytes(MaxVersion) : version);

                // filterPrefix joins this condition to any condition already placed in the clause.
                string sql = dbCommand.CommandText.Replace("{VERSION-FILTER}", filterPrefix + "c.Version > @Version");

                sql = sql.Replace("{MAX-VERSION}", SQLMaxVersion);

                // The source of the cache ID depends on the engine's vault mode: the user account
                // for a synchronized private vault, the named global cache row for the global
                // vault, and the repository row otherwise.
                switch (engine.VaultMode)
                {
                    case VaultMode.SynchronizedPrivateVault: sql = sql.Replace("{CACHE-ID}", $"SELECT CacheID FROM {SQLTablePrefix}UserAccount WHERE ID = @RepositoryID;"); break;
                    case VaultMode.GlobalVault: sql = sql.Replace("{CACHE-ID}", $"SELECT ID FROM {SQLTablePrefix}Cache WHERE Name = '{CacheName.GlobalVaultCache}';"); break;
                    default: sql = sql.Replace("{CACHE-ID}", $"SELECT CacheID FROM {SQLTablePrefix}Repository WHERE ID = @RepositoryID;"); break;
                }

                sql = sql.Replace("{DELETED}", deletedConnectionListSql);

                dbCommand.CommandText = sql;
                // Later conditions must be joined with AND now that the version condition is
                // present.
                filterPrefix = " AND ";
                return;
            }

            // This fallback leaves filterPrefix unchanged, because it adds no condition.
            string sqlIgnoreVersion = dbCommand.CommandText.Replace("{VERSION-FILTER}", string.Empty);
            sqlIgnoreVersion = sqlIgnoreVersion.Replace("{DELETED}", string.Empty);
            sqlIgnoreVersion = sqlIgnoreVersion.Replace("{MAX-VERSION}", string.Empty);
            sqlIgnoreVersion = sqlIgnoreVersion.Replace("{CACHE-ID}", string.Empty);
            dbCommand.CommandText = sqlIgnoreVersion;
        }

        /// <summary>
        /// Appends the statement that returns the current repository's row as the final result set,
        /// or removes the token when repositories aren't supported or all entries are requested.
        /// </summary>
        private void InjectRepositoryExistsSql(ConnectionEngine engine, IDbCommand dbCommand, bool allEntries = false)
        {
            if (dbCommand == null)
            {
                return;
            }

            if (!IsAdvancedDataSource)
            {
                return;
            }

            if (Security == null || !Security.IsRepositorySupported || allEntries)
            {
                dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORYEXISTS}", string.Empty);
                return;
            }

            string sql;
            // This switch uses the data source's VaultMode, not the engine's. Private and global
            // vaults return a row with the same column names built from constants, so one reader
            // handles all three modes.
            switch (VaultMode)
            {
                case VaultMode.SynchronizedPrivateVault: sql = $"SELECT ID, Name, NULL AS ImageBytes, NULL AS ImageName, 1 AS IsAllowedOffline, NULL AS RepositorySettings FROM {SQLTablePrefix}UserSecurity WHERE ID = @RepositoryID;"; break;
                case VaultMode.GlobalVault: sql = "SELECT @RepositoryID AS ID, 'Global' AS Name, NULL AS ImageBytes, NULL AS ImageName, 1 AS IsAllowedOffline, NULL AS RepositorySettings;"; break;
                default: sql = $"SELECT ID, Name, ImageBytes, ImageName, IsAllowedOffline, RepositorySettings FROM {SQLTablePrefix}Repository WHERE ID = @RepositoryID;"; break;
            }

            dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORYEXISTS}", sql);
            // The parameter is added only if it isn't already there, so it is shared with the
            // cache-ID statement that uses the same name.
            AddParameterIfMissing(dbCommand, "@RepositoryID", GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
        }

        /// <summary>
        /// Restricts the select, and the deletion statement if it is already injected, to one
        /// repository. After this call, filterPrefix makes the next condition start with AND.
        /// </summary>
        private void InjectRepositoryFilter(IDbCommand dbCommand, ref string filterPrefix, Guid repositoryID)
        {
            if (dbCommand == null)
            {
                return;
            }

            if (!IsAdvancedDataSource)
            {
                return;
            }

            if (Security == null || !Security.IsRepositorySupported)
            {
                dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", string.Empty);
                return;
            }

            // The condition uses a positional placeholder, so its value is matched by the order in
            // which parameters are added to the command.
            dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", filterPrefix + "c.RepositoryID = ?");
            AddParameter(dbCommand, "@RepositoryID", GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
            filterPrefix = " and ";
        }

        /// <summary>
        /// Inserts one roaming-setting row for the current user, stamped with the UTC time and both
        /// the Windows and logged-in user names. The parameters are listed in the same order as the
        /// seven positional placeholders.
        /// </summary>
        private void InsertRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            IDbDataParameter[] dbParameters =
            [
                CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID)),
                CreateParameter("@SettingType", (int) settingType),
                CreateParameter("@Setting", data),
                CreateParameter("@CacheID", cacheId),
                CreateParameter("@CreationDate", DateTime.UtcNow),
                CreateParameter("@CreatedByUserName", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                CreateParameter("@CreatedByLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256))
            ];

            ExecuteNonQuery($"INSERT INTO {SQLTablePrefix}UserRoamingSettings (UserID, SettingType, Setting, CacheID, CreationDate, CreatedByUserName, CreatedByLoggedUserName) values (?, ?, ?, ?, ?, ?, ?)", dbParameters);
        }

        /// <summary>
        /// Result holds only the deletion stubs here. Subtracting deleteCount reports just the
        /// non-deleted entries, so 10 entries with 3 deletions log "Fetched 7 sessions".
        /// </summary>
        private void LogGetConnectionsResult(ConnectionEngine engine, int deleteCount, List<Connection> result)
        {
            if (RunMultiThreaded)
            {
                ConnectionManager.LogConnectionCacheInfo(engine, this);
            }

            ProfileManager.LogDebug($"Fetched {result.Count - deleteCount} sessions", ProfilerLevel.Basic, true, false);

            if (RunMultiThreaded && IsIntelligentCachingEnabled)
            {
                ProfileManager.LogDebug($"Fetched {deleteCount} removed sessions", ProfilerLevel.Basic, true, false);
            }
        }

        /// <summary>
        /// Returns the first column of the next result set, the one produced by the {CACHE-ID}
        /// statement, as a string. With caching off it reads nothing and doesn't advance the
        /// reader, since those statements were stripped.
        /// </summary>
        private string ReadCacheID(IDataReader dataReader, bool readNextResult = true)
        {
            if (dataReader == null)
            {
                return null;
            }

            if (!IsIntelligentCachingEnabled)
            {
                return null;
            }

            // Passing readNextResult as false reads the current result set instead of moving to
            // the next one.
            if (!readNextResult || dataReader.NextResult())
            {
                if (dataReader.Read())
                {
                    if (dataReader[0] == DBNull.Value)
                    {
                        return null;
                    }

                    return dataReader[0].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the {MAX-VERSION} result set and converts it to the engine's byte form. MinVersion
        /// stands in for a disabled cache, a missing result set, no row or a NULL value.
        /// </summary>
        private byte[] ReadCacheVersion(IDataReader dataReader, bool readNextResult = true)
        {
            if (dataReader == null)
            {
                return ConnectionEngine.MinVersion;
            }

            if (!IsIntelligentCachingEnabled)
            {
                return ConnectionEngine.MinVersion;
            }

            if (!readNextResult || dataReader.NextResult())
            {
                if (dataReader.Read())
                {
                    if (dataReader[0] == DBNull.Value)
                    {
                        return ConnectionEngine.MinVersion;
                    }
                    return ConvertVersionToBytes(dataReader[0]);
                }
            }

            return ConnectionEngine.MinVersion;
        }

        /// <summary>
        /// Executes the prepared command and reads its result sets in template order. With caching
        /// off, no deletion set is read, and the version and cache-ID readers return their defaults
        /// without advancing, so the repository reader still lands on the correct set.
        /// </summary>
        private ReadConnectionResult ReadConnections(ConnectionEngine engine, IDbCommand dbCommand)
        {
            using (DebugStopwatchManager.Create(nameof(ReadConnections), true, ProfilerLevel.Basic, false, false, string.Empty))
            using (DebugStopwatchManager.Create(FormatLogSQL(dbCommand), true, ProfilerLevel.Verbose, false, false, string.Empty))
            {
                ReadConnectionResult result = new ReadConnectionResult()
                {
                    Items = new List<DatabaseConnectionInformation>(),
                    Result = new List<Connection>(),
                    CacheVersion = ConnectionEngine.MinVersion
                };

                if (dbCommand == null)
                {
                    return result;
                }

                using (var dataReader = dbCommand.ExecuteReader())
                {
                    // Connections are only collected as raw serialized data here. Result receives
                    // the deletion stubs, and DeleteCount records how many there are.
                    ReadConnections(engine, dataReader, result.Items);
                    if (IsIntelligentCachingEnabled)
                    {
                        this.ReadDeleteConnections(dataReader, result.Result);
                        result.DeleteCount = result.Result.Count;
                    }
                    result.CacheVersion = ReadCacheVersion(dataReader);
                    result.CacheID = ReadCacheID(dataReader);
                    result.Repository = ReadRepository(dataReader, true);
                    return result;
                }
            }
        }

        /// <summary>
        /// Reads every row of the current result set into DatabaseConnectionInformation. Column
        /// ordinals are looked up once, and -1 marks a column that isn't selected and is never
        /// read, because the same flags guard each read.
        /// </summary>
        private void ReadConnections(ConnectionEngine engine, IDataReader dataReader, List<DatabaseConnectionInformation> items)
        {
            if (dataReader == null)
            {
                return;
            }

            if (items == null)
            {
                return;
            }

            using (var logger = DebugStopwatchManager.Create("Reading connections from database", true, ProfilerLevel.Basic, false, false, string.Empty))
            {
                logger.ShowRunCount = true;
                int fieldOrdinalID = dataReader.GetOrdinal("ID");
                int fieldOrdinalData = dataReader.GetOrdinal("Data");
                int fieldOrdinalAttachmentCount = SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentCount") : -1;
                int fieldOrdinalAttachmentPrivateCount = SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentPrivateCount") : -1;
                int fieldOrdinalTodoOpenCount = SupportTodoOpenCount ? dataReader.GetOrdinal("TodoOpenCount") : -1;
                int fieldOrdinalHandbookCount = SupportHandbookCount ? dataReader.GetOrdinal("HandbookCount") : -1;
                int fieldOrdinalConnectionType = dataReader.GetOrdinal("ConnectionType");
                int fieldOrdinalRepositoryID = Security.IsRepositorySupported ? dataReader.GetOrdinal("RepositoryID") : -1;

                while (dataReader.Read())
                {
                    var item = new DatabaseConnectionInformation();
                    item.ConnectionID = ReadGuid(dataReader, fieldOrdinalID);

                    string connectionInfo;
                    // A row whose Data can't be read as a string is logged and skipped, so it
                    // never enters items.
                    try
                    {
                        connectionInfo = dataReader.GetString(fieldOrdinalData);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                        continue;
                    }
                    item.Value = SerializationManager.RemoveBOM(connectionInfo);

                    if (SupportAttachmentCount)
                    {
                        item.AttachmentCount = ReadInt(dataReader, fieldOrdinalAttachmentCount);
                        item.AttachmentPrivateCount = ReadInt(dataReader, fieldOrdinalAttachmentPrivateCount);
                    }

                    if (!dataReader.IsDBNull(fieldOrdinalConnectionType))
                    {
                        // A connection type value that can't be read leaves the item's default
                        // value instead of failing the whole read.
                        try { item.ConnectionType = (ConnectionType)ReadInt(dataReader, fieldOrdinalConnectionType); } catch { }
                    }

                    if (Security.IsRepositorySupported)
                    {
                        item.RepositoryID = ReadNullGuid(dataReader, fieldOrdinalRepositoryID)?.ToString();
                    }

                    if (SupportTodoOpenCount)
                    {
                        item.TodoOpenCount = ReadInt(dataReader, fieldOrdinalTodoOpenCount);
                    }

                    if (SupportHandbookCount)
                    {
                        item.HandbookCount = ReadInt(dataReader, fieldOrdinalHandbookCount);
                    }

                    items.Add(item);
                }

                logger.Count = items.Count;
            }
        }

        /// <summary>
        /// Reads the deletion result set into Connection stubs marked with the Delete cache action.
        /// Only ID, type, group and, for the global repository, the shared-template flag are set.
        /// </summary>
        private void ReadDeleteConnections(IDataReader dataReader, List<Connection> result, bool readNextResult = true)
        {
            if (dataReader == null)
            {
                return;
            }

            if (result == null)
            {
                return;
            }

            if (!IsIntelligentCachingEnabled)
            {
                return;
            }

            if (!readNextResult || dataReader.NextResult())
            {
                int fieldOrdinalID = dataReader.GetOrdinal("ID");
                int fieldOrdinalConnectionType = dataReader.GetOrdinal("ConnectionType");
                int fieldOrdinalGroup = dataReader.GetOrdinal("GroupName");
                // RepositoryID appears in the deletion set only when repositories are supported,
                // so its ordinal is optional, and a negative value skips it.
                int fieldOrdinalRepositoryID = DataReaderUtils.TryGetOrdinal(dataReader, "RepositoryID");

                while (dataReader.Read())
                {
                    Connection connection = new Connection()
                    {
                        ID = ReadGuid(dataReader, fieldOrdinalID),
                        IntelligentCacheAction = IntelligentCacheAction.Delete,
                        ConnectionType = (ConnectionType) ReadInt(dataReader, fieldOrdinalConnectionType),
                        Group = ReadNullString(dataReader, fieldOrdinalGroup)
                    };

                    if (fieldOrdinalRepositoryID >= 0)
                    {
                        Guid? repositoryID = ReadNullGuid(dataReader, fieldOrdinalRepositoryID);
                        // A deleted entry that belonged to the global repository is flagged as a
                        // shared template.
                        if (repositoryID != null && repositoryID == RepositoryManager.GlobalRepositoryID)
                        {
                            connection.SharedTemplate = true;
                        }
                    }

                    result.Add(connection);
                }
            }
        }

        /// <summary>
        /// Saves the user's shared settings on their profile row. The parameter order matches the
        /// SET value and then the UserID placeholder. On failure, it logs the error, shows the
        /// message to the user and returns false.
        /// </summary>
        private bool UpdateSharedSettings(string sharedSettings)
        {
            var dbParameters = new List<IDbDataParameter>(2)
                {
                    CreateParameter("@SharedSettings", sharedSettings),
                    CreateParameter("@ID", GetGuidDBValue(Context.User.UserID))
                };

            try
            {
                ExecuteNonQuery($"UPDATE {SQLTablePrefix}UserProfile SET SharedSettings = ? WHERE UserID = ?;", dbParameters.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowValidationMessage(MsgResources.UnableToSaveSharedSettingsCrLfCrLf + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the usage profile as its integer value on the current user's profile row, using
        /// the same positional order and the same failure handling as UpdateSharedSettings.
        /// </summary>
        private bool UpdateUsageProfile(UsageProfile usageProfile)
        {
            var dbParameters = new List<IDbDataParameter>(2)
                {
                    CreateParameter("@UsageProfile", (int)usageProfile),
                    CreateParameter("@ID", GetGuidDBValue(Context.User.UserID))
                };

            try
            {
                ExecuteNonQuery($"UPDATE {SQLTablePrefix}UserProfile SET UsageProfile = ? WHERE UserID = ?;", dbParameters.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowValidationMessage(MsgResources.UnableToSaveUsageProfileCrLfCrLf + ex.Message);
                return false;
            }

            return true;
        }
    }
}
