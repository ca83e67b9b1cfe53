/*
 * Builds and reads the SQL behind a database-backed connection data source: a search across
 * several vaults, helpers that fill a templated connection query, readers for its multi-result
 * output, and small per-user profile writes. The Inject methods share one command text.
 * InjectAdvancedDataSourceSql writes the template with curly-brace placeholders, and the other
 * Inject methods replace the rest, passing filterPrefix by ref so each WHERE fragment gets the
 * right joining word. ReadConnections then reads result sets in the order the template emits them:
 * connections, deleted entries, max version, cache ID, repository. Each Inject method returns
 * without touching the command when the source is not an advanced data source.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;

public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
{
    /// <summary>
    /// Returns an empty array when there are no vault IDs, when no search item yields a predicate,
    /// or when building or running the query throws. Rows from the current repository resolve to
    /// the engine's existing Connection objects. Rows from other vaults become new instances that
    /// carry only ID, vault, name and group.
    /// </summary>
    private Connection[] GetMultiVaultConnections(Guid[] vaultIDs, MultiVaultSearchItemParameters searchParameters)
    {
        List<Connection> connections = [];
        // The using declaration keeps the profiling scope open until the method returns, early
        // returns included.
        using var tot = DebugStopwatchManager.Create(nameof(GetMultiVaultConnections), true, ProfilerLevel.Verbose, false, false, "Database");

        // Builds an OR chain of vault IDs. For example, IDs A and B give "RepositoryID = 'A' OR
        // RepositoryID = 'B'". A null or empty array leaves the string empty, and the guard before
        // the query then returns an empty result.
        var vaultQuery = string.Empty;
        if (vaultIDs != null && vaultIDs.Length > 0)
        {
            foreach (var id in vaultIDs)
            {
                if (string.IsNullOrWhiteSpace(vaultQuery))
                {
                    vaultQuery = "RepositoryID = '" + id.ToString() + "'";
                }
                else
                {
                    vaultQuery += " OR RepositoryID = '" + id.ToString() + "'";
                }
            }
        }

        // {0} is the table prefix, {1} the vault OR chain and {2} the built predicates. Wrapping
        // {1} in parentheses keeps its ORs from binding against the surrounding ANDs.
        var queryBase =
            "select c.ID, c.Name, c.ConnectionType, c.GroupName, c.CreationDate, c.ModifiedDate, c.RepositoryID from {0}Connections c " +
            "WHERE ConnectionType <> 92 AND ({1}) AND ({2})";

        var predicates = new List<string>();
        var parameters = new List<IDbDataParameter>();

        // Every parameter name carries the loop index, so two items of the same type do not
        // collide. For example, Name items at index 0 and 3 produce @name0 and @name3. An item
        // whose type has no case, or whose text value is empty, adds no predicate.
        for (int i = 0; i < searchParameters.Data.Count; i++)
        {
            var filter = searchParameters.Data[i];
            switch (filter.SearchItemType)
            {
                case SearchItemType.SessionType:
                    predicates.Add($"c.{nameof(ConnectionInformation.ConnectionType)} = @connectionType{i}");
                    // Enum.Parse throws for text that names no ConnectionType member. This loop
                    // runs outside the try block, so that exception leaves the method rather than
                    // being logged.
                    parameters.Add(this.CreateParameter("@connectionType" + i, (int)Enum.Parse(typeof(ConnectionType), filter.Value)));
                    break;
                case SearchItemType.Creation_Date:
                    // BETWEEN includes both BeginDate and EndDate.
                    predicates.Add($"c.{nameof(ConnectionInformation.CreationDate)} BETWEEN @creationStartDate{i} AND @creationEndDate{i}");
                    parameters.Add(this.CreateParameter("@creationStartDate" + i, filter.BeginDate));
                    parameters.Add(this.CreateParameter("@creationEndDate" + i, filter.EndDate));
                    break;
                case SearchItemType.Group:
                    if (!string.IsNullOrEmpty(filter.Value))
                    {
                        // Exact compares with equality. Every other option goes through LIKE, with
                        // the value passed through LikeEscapeString.
                        if (filter.ExpressionOption == SearchItemText.Exact)
                        {
                            predicates.Add($"c.GroupName = @groupName{i}");
                            parameters.Add(this.CreateParameter("groupName" + i, filter.Value));
                        }
                        else
                        {
                            // Like sets both flags, StartsWith sets only replaceFirst and EndsWith
                            // sets only replaceLast. Any other non-Exact option leaves both false.
                            bool replaceFirst = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.StartsWith;
                            bool replaceLast = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.EndsWith;
                            predicates.Add($"c.GroupName like @groupName{i}");
                            parameters.Add(this.CreateParameter("@groupName" + i, LikeEscapeString(filter.Value, replaceFirst, replaceLast)));
                        }
                    }
                    break;
                case SearchItemType.Modified_Date:
                    predicates.Add($"c.{nameof(ConnectionInformation.ModifiedDate)} BETWEEN @modifiedStartDate{i} AND @modifiedEndDate{i}");
                    parameters.Add(this.CreateParameter("@modifiedStartDate" + i, filter.BeginDate));
                    parameters.Add(this.CreateParameter("@modifiedEndDate" + i, filter.EndDate));
                    break;
                case SearchItemType.Name:
                    if (!string.IsNullOrEmpty(filter.Value))
                    {
                        if (filter.ExpressionOption == SearchItemText.Exact)
                        {
                            predicates.Add($"c.{nameof(ConnectionInformation.Name)} = @name{i}");
                            parameters.Add(this.CreateParameter("name" + i, filter.Value));
                        }
                        else
                        {
                            bool replaceFirst = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.StartsWith;
                            bool replaceLast = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.EndsWith;
                            predicates.Add($"c.{nameof(ConnectionInformation.Name)} like @name{i}");
                            parameters.Add(this.CreateParameter("@name" + i, LikeEscapeString(filter.Value, replaceFirst, replaceLast)));
                        }
                    }
                    break;
                case SearchItemType.Description:
                    // Unlike Name and Group, a whitespace-only description adds no predicate.
                    if (!string.IsNullOrWhiteSpace(filter.Value))
                    {
                        // Only SQL Server and MySQL sources get a description predicate. Other
                        // source types silently drop this item.
                        switch (ConnectionManager.DataSource.DataSourceType)
                        {
                            case DataSourceType.SQLServer:
                                GenerateDescriptionSQLServer(filter);
                                break;
                            case DataSourceType.MySQL:
                                GenerateDescriptionMySQL(filter);
                                break;
                        }
                    }
                    break;
            }

            // This local function captures queryBase, predicates, parameters and i from the
            // enclosing method. It replaces queryBase with a CTE that converts each MetaData to
            // xml, pulls the first Description node into a descrip column, and joins back to
            // Connections. The same {0}, {1} and {2} slots are kept, so the later string.Format
            // call works unchanged.
            void GenerateDescriptionSQLServer(MultiVaultSearchItemData filter)
            {
                queryBase = "WITH xoutput AS (\r\n" +
                    "  SELECT CONVERT(xml, REPLACE(t.MetaData, 'encoding=\"utf-8\"', '')) AS col, t.ID\r\n" +
                    "    FROM {0}Connections t)\r\n\r\n" +
                    "SELECT c.ID, c.Name, c.ConnectionType, c.GroupName, c.CreationDate, c.ModifiedDate, c.RepositoryID, descrip FROM\r\n(\r\n" +
                    "  SELECT  ID,\r\n    col.value('(/RDMOConnectionMetaData/Description)[1]', 'nvarchar(max)') AS descrip\r\n" +
                    "  FROM xoutput\r\n) A\r\nINNER JOIN {0}Connections c\r\n  ON A.ID = c.ID\r\n" +
                    "WHERE ConnectionType <> 92 AND ({1}) AND ({2})";

                // The predicate targets descrip, a column that exists only in the rewritten SQL
                // Server query above.
                if (filter.ExpressionOption == SearchItemText.Exact)
                {
                    predicates.Add($"descrip = @descrip{i}");
                    parameters.Add(this.CreateParameter("@descrip" + i, filter.Value));
                }
                else
                {
                    bool replaceFirst = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.StartsWith;
                    bool replaceLast = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.EndsWith;
                    predicates.Add($"descrip like @descrip{i}");
                    parameters.Add(this.CreateParameter("@descrip" + i, this.LikeEscapeString(filter.Value, replaceFirst, replaceLast)));
                }
            }

            // MySQL needs no query rewrite. ExtractValue reads the Description element straight
            // from MetaData inside the WHERE clause.
            void GenerateDescriptionMySQL(MultiVaultSearchItemData filter)
            {
                if (filter.ExpressionOption == SearchItemText.Exact)
                {
                    predicates.Add($"ExtractValue(MetaData, '//{nameof(ConnectionInformation.Description)}') = @descrip{i}");
                    parameters.Add(this.CreateParameter("@descrip" + i, filter.Value));
                    return;
                }

                bool replaceFirst = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.StartsWith;
                bool replaceLast = filter.ExpressionOption == SearchItemText.Like || filter.ExpressionOption == SearchItemText.EndsWith;
                predicates.Add($"ExtractValue(MetaData, '//Description') like @descrip{i}");
                parameters.Add(this.CreateParameter("@descrip" + i, this.LikeEscapeString(filter.Value, replaceFirst, replaceLast)));
            }
        }

        DataTable result;
        try
        {
            // Without a predicate or a vault filter the query would not be restricted, so nothing
            // is fetched.
            if (predicates.Count < 1 || string.IsNullOrWhiteSpace(vaultQuery))
            {
                return [];
            }

            // For example, prefix "dbo.", vaults "RepositoryID = 'A'" and one Name predicate fill
            // {0}, {1} and {2} in queryBase, whichever version of it the filters left in place.
            string filterquery = string.Format(queryBase, this.SQLTablePrefix, vaultQuery, BuildPredicates(predicates));
            result = GetData(filterquery, [.. parameters]);
        }
        catch (Exception ex)
        {
            // Failures are logged without interrupting the user, and the caller just sees no
            // results.
            LogManager.LogSilentError(ex);
            return [];
        }

        if (result == null)
        {
            return [];
        }

        foreach (DataRow row in result.Rows)
        {
            if (row != null)
            {
                var vaultId = DataRowHelper.GetStringField(row, nameof(ConnectionInformation.RepositoryID));
                var connectionId = DataRowHelper.GetStringField(row, nameof(ConnectionInformation.ID));

                Connection connection;
                // FindConnection can return null for an ID the engine does not hold. Such rows are
                // dropped by the null check below.
                if (RepositoryManager.IsCurrentRepository(ConnectionManager.DataSourceID, vaultId))
                {
                    connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionId);
                }
                else
                {
                    // The connection type is read from the row, with 1 passed as the fallback
                    // argument. new Guid throws if the ID text is not a valid GUID, and this code
                    // runs outside the try block.
                    connection = ConnectionManager.CreateConnectionInstance((ConnectionType)DataRowHelper.GetIntField(row, nameof(ConnectionInformation.ConnectionType), 1));
                    connection.ID = new Guid(connectionId);
                    connection.RepositoryID = vaultId;
                    connection.Name = DataRowHelper.GetStringField(row, nameof(ConnectionInformation.Name));
                    connection.Group = DataRowHelper.GetStringField(row, "GroupName");
                }

                if (connection != null)
                {
                    connections.Add(connection);
                }
            }
        }

        return [.. connections];
    }

    /// <summary>
    /// Overwrites CommandText with the connection template, so it must run before the other Inject
    /// methods. The optional columns follow the capability flags. {TABLE-PREFIX}, {REPOSITORY},
    /// {VERSION-FILTER}, {DELETED}, {MAX-VERSION}, {CACHE-ID} and {REPOSITORYEXISTS} are left for
    /// other code to fill.
    /// </summary>
    private void InjectAdvancedDataSourceSql(IDbCommand dbCommand)
    {
        if (dbCommand == null)
            return;

        if (!this.IsAdvancedDataSource)
            return;

        // ReadConnections looks these columns up by name, using the same Support flags and
        // IsRepositorySupported. If a flag differed between the two places, GetOrdinal would fail
        // on a column that was not selected.
        var commandText = "SELECT c.ID, c.Data, c.ConnectionType{REPOSITORY-COLUMN}{ATTACHMENT-COUNT}{TODO-OPEN-COUNT}{HANDBOOK-COUNT} FROM {TABLE-PREFIX}Connections c{REPOSITORY}{VERSION-FILTER};{DELETED}{MAX-VERSION}{CACHE-ID}{REPOSITORYEXISTS}";

        commandText = commandText.Replace("{REPOSITORY-COLUMN}", this.Security.IsRepositorySupported ? ", c.RepositoryID" : string.Empty);
        commandText = commandText.Replace("{ATTACHMENT-COUNT}", this.SupportAttachmentCount ? ", c.AttachmentCount, c.AttachmentPrivateCount" : string.Empty);
        commandText = commandText.Replace("{TODO-OPEN-COUNT}", this.SupportTodoOpenCount ? ", c.TodoOpenCount" : string.Empty);
        commandText = commandText.Replace("{HANDBOOK-COUNT}", this.SupportHandbookCount ? ", c.HandbookCount" : string.Empty);

        dbCommand.CommandText = commandText;
    }

    /// <summary>
    /// With caching on and allEntries false, this restricts rows to versions newer than the
    /// engine's cache and appends the deleted-history, max-version and cache-ID queries. Otherwise
    /// it blanks those four placeholders. The deleted-entries query contains its own {REPOSITORY}
    /// placeholder, so this has to run before InjectRepositoryFilter, whose Replace fills every
    /// occurrence.
    /// </summary>
    private void InjectIntelligentCacheSql(ConnectionEngine engine, IDbCommand dbCommand, ref string filterPrefix, bool allEntries = false)
    {
        if (dbCommand == null)
            return;

        if (!this.IsAdvancedDataSource)
            return;

        if (this.IsIntelligentCachingEnabled && !allEntries)
        {
            var repoId = (this.Security != null && this.Security.IsRepositorySupported) ? ", ch.RepositoryID" : string.Empty;
            var deleteQuery = $"SELECT ch.ConnectionID as ID, ch.ConnectionType, ch.GroupName{repoId} FROM {this.SQLTablePrefix}ConnectionHistory ch WHERE ch.Version > @VersionDeleted AND ((ch.HistoryType = 'D'{"{REPOSITORY}"}));";

            var version = ConvertVersionFromBytes(engine.ConnectionCacheVersion);
            AddParameterIfMissing(dbCommand, "@Version", version);
            // When the engine's version still equals MinVersion, it has nothing cached to remove.
            // In that case deleted history is compared against MaxVersion instead of the cache
            // version.
            AddParameterIfMissing(dbCommand, "@VersionDeleted", engine.VersionEqual(ConnectionEngine.MinVersion) ? ConvertVersionFromBytes(MaxVersion) : version);

            // filterPrefix supplies the joining word in front of the version condition. It is
            // updated below so a following fragment is joined with AND.
            var commandText = dbCommand.CommandText.Replace("{VERSION-FILTER}", $"{filterPrefix}c.Version > @Version");
            commandText = commandText.Replace("{MAX-VERSION}", this.SQLMaxVersion);
            // This switch uses engine.VaultMode. UserSecurity reads the cache ID from UserAccount,
            // Global looks up the Cache row named by CacheName.Global, and every other mode reads
            // it from Repository. The first and last forms rely on @RepositoryID, which
            // InjectRepositoryExistsSql adds only if missing.
            commandText = engine.VaultMode switch
            {
                VaultMode.UserSecurity => commandText.Replace("{CACHE-ID}", "SELECT CacheID FROM " + this.SQLTablePrefix + "UserAccount WHERE ID = @RepositoryID;"),
                VaultMode.Global => commandText.Replace("{CACHE-ID}", $"SELECT ID FROM {this.SQLTablePrefix}Cache WHERE Name = '{CacheName.Global}';"),
                _ => commandText.Replace("{CACHE-ID}", "SELECT CacheID FROM " + this.SQLTablePrefix + "Repository WHERE ID = @RepositoryID;"),
            };

            commandText = commandText.Replace("{DELETED}", deleteQuery);
            dbCommand.CommandText = commandText;
            filterPrefix = " AND ";
        }
        else
        {
            // No cache, erase all placeholders
            var commandText = dbCommand.CommandText.Replace("{VERSION-FILTER}", string.Empty);
            commandText = commandText.Replace("{DELETED}", string.Empty);
            commandText = commandText.Replace("{MAX-VERSION}", string.Empty);
            commandText = commandText.Replace("{CACHE-ID}", string.Empty);
            dbCommand.CommandText = commandText;
        }
    }

    /// <summary>
    /// Fills {REPOSITORYEXISTS} with a single-row query. For UserSecurity and Global the absent
    /// columns are filled with NULL or constants, so every mode returns the same column shape. With
    /// allEntries set, or without repository support, the placeholder is simply removed.
    /// </summary>
    private void InjectRepositoryExistsSql(ConnectionEngine engine, IDbCommand dbCommand, bool allEntries = false)
    {
        if (dbCommand == null)
            return;

        if (!this.IsAdvancedDataSource)
            return;

        if (this.Security == null || !this.Security.IsRepositorySupported || allEntries)
        {
            dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORYEXISTS}", string.Empty);
            return;
        }

        // This switch uses this.VaultMode rather than the engine's mode.
        var repQuery = this.VaultMode switch
        {
            VaultMode.UserSecurity => string.Format("SELECT ID, Name, NULL AS ImageBytes, NULL AS ImageName, 1 AS IsAllowedOffline, NULL AS RepositorySettings FROM {0}UserSecurity WHERE ID = @RepositoryID;", this.SQLTablePrefix),
            VaultMode.Global => $"SELECT @RepositoryID AS ID, 'Global' AS Name, NULL AS ImageBytes, NULL AS ImageName, 1 AS IsAllowedOffline, NULL AS RepositorySettings;",
            _ => string.Format("SELECT ID, Name, ImageBytes, ImageName, IsAllowedOffline, RepositorySettings FROM {0}Repository WHERE ID = @RepositoryID;", this.SQLTablePrefix),
        };

        dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORYEXISTS}", repQuery);

        // GetGuidDBValue gets ConnectionDefinitionManager.DefaultRepositoryID as its second
        // argument. The parameter is added only if the command lacks it, so it can coexist with
        // the one InjectRepositoryFilter adds.
        AddParameterIfMissing(dbCommand, "@RepositoryID", GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
    }

    /// <summary>
    /// Without repository support the placeholder is removed and no parameter is bound. Otherwise a
    /// repository condition is appended after filterPrefix, and filterPrefix becomes " and " for
    /// any later fragment.
    /// </summary>
    private void InjectRepositoryFilter(IDbCommand dbCommand, ref string filterPrefix, Guid repositoryID)
    {
        if (dbCommand == null)
            return;

        if (!this.IsAdvancedDataSource)
            return;

        if (this.Security == null || !this.Security.IsRepositorySupported)
        {
            dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", string.Empty);
            return;
        }

        dbCommand.CommandText = dbCommand.CommandText.Replace("{REPOSITORY}", filterPrefix + "c.RepositoryID = ?");
        // This uses AddParameter, not AddParameterIfMissing, so the parameter is added on every
        // call.
        this.AddParameter(dbCommand, "@RepositoryID", GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
        filterPrefix = " and ";
    }

    /// <summary>
    /// Inserts one roaming-settings row for the current user, with a UTC creation time. The two
    /// user names go through ToDBString with a limit argument of 256.
    /// </summary>
    private void InsertRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
    {
        // The parameters are listed in the same order as the column list and the ? markers in the
        // INSERT below.
        IDbDataParameter[] parameters =
        [
            this.CreateParameter("@UserID", GetGuidDBValue(this.Context.User.UserID, null)),
            this.CreateParameter("@SettingType", (int)settingType),
            this.CreateParameter("@Setting", data),
            this.CreateParameter("@CacheID", cacheId),
            this.CreateParameter("@CreationDate", DateTime.UtcNow),
            this.CreateParameter("@CreatedByUserName", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
            this.CreateParameter("@CreatedByLoggedUserName", ToDBString(this.Context.User.CurrentLoggedUserName, 256)),
        ];

        var query = string.Format("INSERT INTO {0}UserRoamingSettings (UserID, SettingType, Setting, CacheID, CreationDate, CreatedByUserName, CreatedByLoggedUserName) values (?, ?, ?, ?, ?, ?, ?)", this.SQLTablePrefix);
        this.ExecuteNonQuery(query, parameters);
    }

    /// <summary>
    /// The result list includes the deleted-entry markers, so they are subtracted from the session
    /// count. For example, 12 entries with 2 deletions log "Fetched 10 sessions".
    /// </summary>
    private void LogGetConnectionsResult(ConnectionEngine engine, int deleteCount, List<Connection> result)
    {
        if (RunMultiThreaded)
        {
            ConnectionManager.LogConnectionCacheInfo(engine, this);
        }

        ProfileManager.LogDebug($"Fetched {result.Count - deleteCount} sessions", ProfilerLevel.ExtraVerbose, true);

        if (RunMultiThreaded && this.IsIntelligentCachingEnabled)
        {
            ProfileManager.LogDebug($"Fetched {deleteCount} removed sessions", ProfilerLevel.ExtraVerbose, true);
        }
    }

    /// <summary>
    /// Moves to the next result set unless readNextResult is false, then returns the first column
    /// of its first row as text. Returns null when caching is off, no result set or row follows, or
    /// the value is DBNull. With caching off the reader is not advanced, which matches the template
    /// having no cache queries in that case.
    /// </summary>
    private string ReadCacheID(IDataReader dataReader, bool readNextResult = true)
    {
        if (dataReader == null)
            return null;

        if (!this.IsIntelligentCachingEnabled)
            return null;

        if (readNextResult == false || dataReader.NextResult())
        {
            if (dataReader.Read())
            {
                if (dataReader[0] == DBNull.Value)
                    return null;
                return dataReader[0].ToString();
            }
        }

        return null;
    }

    /// <summary>
    /// Follows the same positioning rules as ReadCacheID, but falls back to
    /// ConnectionEngine.MinVersion. A missing value therefore looks like an empty cache, which
    /// later makes InjectIntelligentCacheSql compare deleted history against MaxVersion.
    /// </summary>
    private byte[] ReadCacheVersion(IDataReader dataReader, bool readNextResult = true)
    {
        if (dataReader == null)
            return ConnectionEngine.MinVersion;

        if (!this.IsIntelligentCachingEnabled)
        {
            return ConnectionEngine.MinVersion;
        }

        if (readNextResult == false || dataReader.NextResult())
        {
            if (dataReader.Read())
            {
                if (dataReader[0] == DBNull.Value)
                    return ConnectionEngine.MinVersion;

                return ConvertVersionToBytes(dataReader[0]);
            }
        }

        return ConnectionEngine.MinVersion;
    }

    /// <summary>
    /// Runs the command and reads its result sets in the order InjectAdvancedDataSourceSql lays
    /// them out. Each reader after the first advances with NextResult, so changing the order of the
    /// calls below would read the wrong set. A null command yields an empty result at MinVersion.
    /// </summary>
    private ReadConnectionResult ReadConnections(ConnectionEngine engine, IDbCommand dbCommand)
    {
        using var tot = DebugStopwatchManager.Create(nameof(ReadConnections), true, ProfilerLevel.Verbose, false, false);
        {
            using var inner = DebugStopwatchManager.Create(this.FormatLogSQL(dbCommand), true, ProfilerLevel.Trace, false, false);

            var res = new ReadConnectionResult
            {
                Items = [],
                Result = [],
                CacheVersion = ConnectionEngine.MinVersion
            };

            if (dbCommand == null)
                return res;

            // The reader is disposed when the method returns, after all result sets have been
            // read.
            using var dataReader = dbCommand.ExecuteReader();

            this.ReadConnections(engine, dataReader, res.Items);

            if (this.IsIntelligentCachingEnabled)
            {
                // Deletion markers go into res.Result, and DeleteCount records how many there are
                // so LogGetConnectionsResult can subtract them.
                this.ReadDeleteConnections(dataReader, res.Result);
                res.DeleteCount = res.Result.Count;
            }

            res.CacheVersion = this.ReadCacheVersion(dataReader);
            res.CacheID = this.ReadCacheID(dataReader);
            res.Repository = this.ReadRepository(dataReader);
            return res;
        }
    }

    /// <summary>
    /// Looks up column ordinals once before the loop. -1 marks a column the template did not
    /// select, and the same flags guard every read of those columns.
    /// </summary>
    private void ReadConnections(ConnectionEngine engine, IDataReader dataReader, List<DatabaseConnectionInformation> items)
    {
        if (dataReader == null)
            return;

        if (items == null)
            return;

        using var sw = DebugStopwatchManager.Create("Reading connections from database", true, ProfilerLevel.Verbose, false, false);
        sw.ShowRunCount = true;

        var idOrdinal = dataReader.GetOrdinal("ID");
        var dataOrdinal = dataReader.GetOrdinal("Data");
        var attachmentCountOrdinal = this.SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentCount") : -1;
        var attachmentPrivateCountOrdinal = this.SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentPrivateCount") : -1;
        var attachmentTodoOpenCountOrdinal = this.SupportTodoOpenCount ? dataReader.GetOrdinal("TodoOpenCount") : -1;
        var attachmentHandbookCountOrdinal = this.SupportHandbookCount ? dataReader.GetOrdinal("HandbookCount") : -1;
        var connectionTypeOrdinal = dataReader.GetOrdinal("ConnectionType");
        var repoIdOrdinal = this.Security.IsRepositorySupported ? dataReader.GetOrdinal("RepositoryID") : -1;

        while (dataReader.Read())
        {
            var val = new DatabaseConnectionInformation
            {
                ConnectionID = this.ReadGuid(dataReader, idOrdinal),
            };

            string xml;
            try
            {
                // GetString throws when Data is DBNull or not text. The row is then logged at
                // debug level and skipped, and is not added to items.
                xml = dataReader.GetString(dataOrdinal);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                continue;
            }

            val.Value = SerializationManager.RemoveBOM(xml);

            if (this.SupportAttachmentCount)
            {
                val.AttachmentCount = this.ReadInt(dataReader, attachmentCountOrdinal);
                val.AttachmentPrivateCount = this.ReadInt(dataReader, attachmentPrivateCountOrdinal);
            }

            if (!dataReader.IsDBNull(connectionTypeOrdinal))
            {
                try
                {
                    // A failed read or cast is swallowed, so the item keeps its default
                    // ConnectionType rather than aborting the whole read.
                    val.ConnectionType = (ConnectionType)this.ReadInt(dataReader, connectionTypeOrdinal);
                }
                catch { }
            }

            if (this.Security.IsRepositorySupported)
                val.RepositoryID = this.ReadNullGuid(dataReader, repoIdOrdinal)?.ToString();

            if (this.SupportTodoOpenCount)
                val.TodoOpenCount = this.ReadInt(dataReader, attachmentTodoOpenCountOrdinal);

            if (this.SupportHandbookCount)
                val.HandbookCount = this.ReadInt(dataReader, attachmentHandbookCountOrdinal);

            items.Add(val);
        }

        // Passes the number of rows read to the stopwatch so the profiling output reports it.
        sw.Count = items.Count;
    }

    /// <summary>
    /// Turns each deleted-history row into a Connection marked IntelligentCacheAction.Delete.
    /// RepositoryID is looked up with TryGetOrdinal because the delete query selects it only when
    /// repositories are supported. A negative ordinal skips it.
    /// </summary>
    private void ReadDeleteConnections(IDataReader dataReader, List<Connection> result, bool readNextResult = true)
    {
        if (dataReader == null)
            return;

        if (result == null)
            return;

        if (!this.IsIntelligentCachingEnabled)
            return;

        if (readNextResult == false || dataReader.NextResult())
        {
            var idOrdinal = dataReader.GetOrdinal("ID");
            var connectionTypeOrdinal = dataReader.GetOrdinal("ConnectionType");
            var groupNameOrdinal = dataReader.GetOrdinal("GroupName");
            var repoIdOrdinal = DataReaderUtils.TryGetOrdinal(dataReader, "RepositoryID");

            while (dataReader.Read())
            {
                var connection = new Connection
                {
                    ID = this.ReadGuid(dataReader, idOrdinal),
                    IntelligentCacheAction = IntelligentCacheAction.Delete,
                    ConnectionType = (ConnectionType)this.ReadInt(dataReader, connectionTypeOrdinal),
                    Group = ReadNullString(dataReader, groupNameOrdinal),
                };

                // For combined search
                if (repoIdOrdinal >= 0)
                {
                    var guid = this.ReadNullGuid(dataReader, repoIdOrdinal);
                    // An entry whose repository is the global repository is flagged as a shared
                    // template.
                    if (guid != null && guid == RepositoryManager.GlobalRepositoryID)
                        connection.SharedTemplate = true;
                }

                result.Add(connection);
            }
        }
    }

    /// <summary>
    /// Updates the current user's profile row. On failure it logs the error, shows the exception
    /// text to the user and returns false. It returns true even when no row matched, because the
    /// affected-row count is not checked.
    /// </summary>
    private bool UpdateSharedSettings(string sharedSettings)
    {
        var parameters = new List<IDbDataParameter>(2)
        {
            this.CreateParameter("@SharedSettings", sharedSettings),
            this.CreateParameter("@ID", GetGuidDBValue(this.Context.User.UserID, null)),
        };

        var query = string.Format("UPDATE {0}UserProfile SET SharedSettings = ? WHERE UserID = ?;", this.SQLTablePrefix);

        try
        {
            this.ExecuteNonQuery(query, [.. parameters]);
        }
        catch (Exception ex)
        {
            LogManager.LogError(ex);
            UIManager.ShowValidationMessage(Properties.MsgResources.UnableToSaveSharedSettingsCrLfCrLf + ex.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stores the usage profile as its integer enum value and uses the same error handling as
    /// UpdateSharedSettings. The result is true as long as the statement ran without throwing.
    /// </summary>
    private bool UpdateUsageProfile(UsageProfile usageProfile)
    {
        var parameters = new List<IDbDataParameter>(2)
        {
            this.CreateParameter("@UsageProfile", (int)usageProfile),
            this.CreateParameter("@ID", GetGuidDBValue(this.Context.User.UserID, null)),
        };

        var query = string.Format("UPDATE {0}UserProfile SET UsageProfile = ? WHERE UserID = ?;", this.SQLTablePrefix);

        try
        {
            this.ExecuteNonQuery(query, [.. parameters]);
        }
        catch (Exception ex)
        {
            LogManager.LogError(ex);
            UIManager.ShowValidationMessage(Properties.MsgResources.UnableToSaveUsageProfileCrLfCrLf + ex.Message);
            return false;
        }
        return true;
    }
}
