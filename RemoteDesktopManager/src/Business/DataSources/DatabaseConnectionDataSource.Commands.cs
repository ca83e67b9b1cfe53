/*
 * Builds the SQL commands and in-memory filters that this database-backed connection data source
 * uses to load, search and check connections, licenses and per-user roaming settings. Search
 * results come from an in-memory list, either the private or the global engine connections, which
 * is narrowed one filter at a time. Loaded rows are bulk decrypted and deserialized, then
 * profiled, logged and verified one by one before being added to a caller-supplied list. The SQL
 * builders start from a template with brace-delimited tokens, let helper methods insert their
 * clauses, replace the remaining tokens, and then prepare the command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        #region Private methode

        /// <summary>
        /// Applies each search filter in order, and each filter narrows the list left by the one
        /// before, so the filters combine as AND. Contains and Equal compare with current-culture
        /// case-insensitivity, while StartWith and EndWith use ordinal case-insensitivity.
        /// </summary>
        private static Connection[] GetFilteredConnections(List<Connection> connections,
            MultiVaultSearchItemParameters searchParameters)
        {
            // Counts the filters that reach the end of the loop body. A Name, Group or Description
            // filter with a blank value leaves through continue and is not counted. Tag, Custom1
            // and Custom2 are counted but remove nothing.
            var result = 0;
            foreach (var filter in searchParameters.Data)
            {
                switch (filter.SearchItemType)
                {
                    case SearchItemType.Type:
                        // Enum.Parse throws if the value does not name a ConnectionType, so an
                        // unknown type aborts the whole search.
                        var type = (ConnectionType)Enum.Parse(typeof(ConnectionType), filter.Value);
                        connections = connections.Where(x => x.ConnectionType == type).ToList();
                        break;
                    case SearchItemType.CreateTime:
                        // Both date bounds are inclusive.
                        connections = connections.Where(x =>
                            x.CreationDateTime >= filter.BeginDate && x.CreationDateTime <= filter.EndDate).ToList();
                        break;
                    case SearchItemType.UpdateTime:
                        connections = connections.Where(x =>
                            x.UpdateDateTime >= filter.BeginDate && x.UpdateDateTime <= filter.EndDate).ToList();
                        break;
                    case SearchItemType.Name:
                        if (string.IsNullOrWhiteSpace(filter.Value))
                            continue;
                        switch (filter.ExpressionOption)
                        {
                            case SearchItemText.Contains:
                                connections = connections.Where(x
                                    => x.Name.Contains(filter.Value, StringComparison.CurrentCultureIgnoreCase)).ToList();
                                break;
                            case SearchItemText.StartWith:
                                connections = connections.Where(x
                                    => x.Name.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.EndWith:
                                connections = connections.Where(x
                                    => x.Name.EndsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.Equal:
                                connections = connections.Where(x
                                    => string.Equals(x.Name, filter.Value,
                                        StringComparison.CurrentCultureIgnoreCase)).ToList();
                                break;
                        }

                        break;
                    case SearchItemType.Group:
                        if (string.IsNullOrWhiteSpace(filter.Value))
                            continue;
                        switch (filter.ExpressionOption)
                        {
                            case SearchItemText.Contains:
                                connections = connections.Where(x
                                    => x.Group.Contains(filter.Value, StringComparison.CurrentCultureIgnoreCase)).ToList();
                                break;
                            case SearchItemText.StartWith:
                                connections = connections.Where(x
                                    => x.Group.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.EndWith:
                                connections = connections.Where(x
                                    => x.Group.EndsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.Equal:
                                connections = connections.Where(x
                                    => string.Equals(x.Group, filter.Value,
                                        StringComparison.CurrentCultureIgnoreCase)).ToList();
                                break;
                        }

                        break;
                    case SearchItemType.Tag:
                        break;
                    case SearchItemType.Description:
                        if (string.IsNullOrWhiteSpace(filter.Value))
                            continue;
                        switch (filter.ExpressionOption)
                        {
                            case SearchItemText.Contains:
                                connections = connections.Where(x
                                    => x.Description.Contains(filter.Value, StringComparison.CurrentCultureIgnoreCase)).ToList()
                                    ;
                                break;
                            case SearchItemText.StartWith:
                                connections = connections.Where(x
                                    => x.Description.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.EndWith:
                                connections = connections.Where(x
                                    => x.Description.EndsWith(filter.Value, StringComparison.OrdinalIgnoreCase)).ToList();
                                break;
                            case SearchItemText.Equal:
                                connections = connections.Where(x
                                    => x.Description.Equals(filter.Value, StringComparison.CurrentCultureIgnoreCase)).ToList();
                                break;
                        }

                        break;
                    case SearchItemType.Custom1:
                        break;
                    case SearchItemType.Custom2:
                        break;
                }

                ++result;
            }

            // If nothing was counted, the result is empty even though no filter narrowed the list.
            // With no filters, or only a blank Name filter, result is 0 and no connections are
            // returned. A blank Name plus a Type filter gives result 1 and returns the connections
            // that match the type.
            return result <= 0 ? Array.Empty<Connection>() : connections.ToArray();
        }

        /// <summary>
        /// Copies the private connections into a new list before filtering.
        /// </summary>
        private static Connection[] GetPrivateConnections(MultiVaultSearchItemParameters searchParameters)
        {
            var connections = new List<Connection>();

            connections.AddRange(PrivateConnectionManager.Connections);

            return GetFilteredConnections(connections, searchParameters);
        }

        /// <summary>
        /// Same as the private variant, but the source is the global engine's connections.
        /// </summary>
        private static Connection[] GetSystemConnections(MultiVaultSearchItemParameters searchParameters)
        {
            var connections = new List<Connection>();

            connections.AddRange(EngineCurrencyManager.GlobalEngine.Connections);

            return GetFilteredConnections(connections, searchParameters);
        }

        /// <summary>
        /// With null settings the call does nothing. An empty license clears Licenses to an empty
        /// array. Otherwise the string is decrypted with Key() and deserialized as a
        /// DataSourceLicense array.
        /// </summary>
        private static void InjectLicense(DataSourceSettings dataSourceSettings, string license)
        {
            if (dataSourceSettings == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(license))
            {
                dataSourceSettings.Licenses = Array.Empty<DataSourceLicense>();
            }
            else
            {
                var decryptedLicenses = BusinessManager.EncryptionService.DecryptBasic(license, Key());
                dataSourceSettings.Licenses = (DataSourceLicense[])SerializationManager.LoadObjectFromString(decryptedLicenses, typeof(DataSourceLicense[]), true);
            }
        }

        /// <summary>
        /// Supplies the key passed to DecryptBasic when licenses are decrypted.
        /// </summary>
        private static string Key()
        {
            return "LICENSE-KEY-PLACEHOLDER";
        }

        /// <summary>
        /// Logs only in multi-threaded runs with the DataSourceCPU debug level on, and only for
        /// entries whose Connection is still null after the bulk pass.
        /// </summary>
        private static void LogDecryptAndDesrializeConnections(DatabaseConnectionInformation connectionInfoThread)
        {
            if (!RunMultiThreaded ||
                !OptionManager.Options.IsDebugLevel(DebugLevel.DataSourceCPU) ||
                connectionInfoThread.Connection != null)
            {
                return;
            }

            // The logged payload falls back from Data to Value, then to the literal <empty/>. The
            // message reports decrypt when Data was empty and deserialize otherwise.
            var connectionDataString = connectionInfoThread.Data;
            if (string.IsNullOrEmpty(connectionDataString))
            {
                connectionDataString = connectionInfoThread.Value;

                if (string.IsNullOrEmpty(connectionDataString))
                {
                    connectionDataString = "<empty/>";
                }
            }

            LogManager.LogDebug($"Connection [ID:{connectionInfoThread.ConnectionID}] did not multi-thread {(string.IsNullOrEmpty(connectionInfoThread.Data) ? "decrypt" : "deserialize")} [Data:{connectionDataString}]",
                DebugLevel.DataSourceCPU);
        }

        /// <summary>
        /// Logs a per-type count of the loaded rows, and runs only when the LoadConnections
        /// profiler level is active.
        /// </summary>
        private static void ProfileLoadDetails(List<DatabaseConnectionInformation> connectionInfos)
        {
            if (!ProfileManager.IsProfilerLevel(ProfilerLevel.LoadConnections))
            {
                return;
            }

            // Rows from the global repository are counted apart from the type table.
            var globalRepositoryID = RepositoryManager.GlobalRepositoryID.ToString();

            var globalCount = connectionInfos.Count(t => string.Equals(t.RepositoryID, globalRepositoryID, StringComparison.OrdinalIgnoreCase));

            // Groups the non-global rows by type and lists the ConnectionFolder group first, then
            // the others in alphabetical order of type name.
            var typeTable = connectionInfos
                .Where(t => !string.Equals(t.RepositoryID, globalRepositoryID, StringComparison.OrdinalIgnoreCase))
                .GroupBy(t => t.ConnectionType)
                .OrderBy(q => q.Key == ConnectionType.ConnectionFolder ? 0 : 1)
                .ThenBy( r => r.Key.ToString()).ToList();

            // Logs nothing when there are no non-global rows and no global rows.
            if (typeTable.Count == 0 && globalCount <= 0)
            {
                return;
            }

            ProfileManager.LogDebug("Connection Types", ProfilerLevel.LoadConnections);

            var acc = 0;
            foreach (var gr in typeTable)
            {
                var count = gr.Count();
                acc += count;

                if (gr.Key == ConnectionType.ConnectionFolder)
                {
                    // For folders, the ID of the first folder in the group is logged as well.
                    ProfileManager.LogDebug($"    {gr.Key} : {count} [{gr.First().ConnectionID}]", ProfilerLevel.LoadConnections);
                }
                else
                { 
                    ProfileManager.LogDebug($"    {gr.Key} : {count}", ProfilerLevel.LoadConnections);
                }
            }

            if (globalCount > 0)
            {
                ProfileManager.LogDebug($"    Global* : {globalCount}", ProfilerLevel.LoadConnections);
            }

            // For example, 3 folders and 5 RDP entries give acc 8, and with 2 global rows the
            // total logged is 10.
            ProfileManager.LogDebug($"Total: {acc + globalCount}", ProfilerLevel.LoadConnections);
        }

        /// <summary>
        /// Returns null without a connection. The query selects ID, Data and ConnectionType for one
        /// repository.
        /// </summary>
        private IDbCommand CreateGetAllRepositoryEntriesCommand(IDbConnection dbConnection, Guid repositoryID)
        {
            if (dbConnection == null)
            {
                return null;
            }

            var dbCommand = CreateDbCommand("SELECT c.ID, c.Data, c.ConnectionType FROM {TABLE-PREFIX}Connections c;", dbConnection);

            // Passed by ref so each injection helper can change the joiner used for the next
            // condition.
            var conditionLine = " WHERE ";

            // Injection runs before the tokens are replaced, so any tokens the helpers add are
            // also resolved below.
            InjectAdvancedDataSourceSql(dbCommand);
            InjectRepositoryFilter(dbCommand, ref conditionLine, repositoryID);

            var commandText = dbCommand.CommandText;
            // This query uses none of these tokens' filters, so they are replaced with nothing to
            // leave valid SQL.
            commandText = commandText.Replace("{VERSION-FILTER}", string.Empty);
            commandText = commandText.Replace("{DELETED}", string.Empty);
            commandText = commandText.Replace("{MAX-VERSION}", string.Empty);
            commandText = commandText.Replace("{CACHE-ID}", string.Empty);
            commandText = commandText.Replace("{REPOSITORYEXISTS}", string.Empty);
            commandText = commandText.Replace("{TABLE-PREFIX}", SQLTablePrefix);
            dbCommand.CommandText = commandText;

            PrepareDbCommand(dbCommand);
            return dbCommand;
        }

        private IDbCommand CreateGetPrivateConnectionsCommand(IDbConnection dbConnection, Guid repositoryID)
        {
            if (dbConnection == null)
            {
                return null;
            }

            const string query = "SELECT c.ID, c.Data, c.ConnectionType, c.RepositoryID, c.AttachmentCount, c.AttachmentPrivateCount, c.TodoOpenCount, c.HandbookCount " +
            "FROM {TABLE-PREFIX}Connections c WHERE c.RepositoryID = @RepositoryID";

            var dbCommand = CreateDbCommand(query, dbConnection);
            AddParameterIfMissing(dbCommand, "@RepositoryID", GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID));
            dbCommand.CommandText = dbCommand.CommandText.Replace("{TABLE-PREFIX}", SQLTablePrefix);

            PrepareDbCommand(dbCommand);
            return dbCommand;
        }

        /// <summary>
        /// Builds the main load query. allEntries is passed through to every injection helper.
        /// </summary>
        private IDbCommand CreateGetConnectionsCommand(ConnectionEngine engine, IDbConnection dbConnection, bool allEntries = false)
        {
            if (dbConnection == null)
            {
                return null;
            }

            var dbCommand = CreateDbCommand("SELECT c.ID, c.Data FROM {TABLE-PREFIX}Connections c;", dbConnection);

            var conditionLine = " WHERE ";

            InjectAdvancedDataSourceSql(dbCommand);
            InjectRepositorySql(engine, dbCommand, ref conditionLine, allEntries, "c");
            // The cache clause uses the same running joiner, so it follows the first repository
            // condition.
            InjectIntelligentCacheSql(engine, dbCommand, ref conditionLine, allEntries);

            // The second repository clause, for alias ch, is always added with AND after the
            // clauses before it.
            conditionLine = " AND ";
            InjectRepositorySql(engine, dbCommand, ref conditionLine, allEntries, "ch", true);

            // Only the table prefix is replaced here. Any other tokens are left to the injection
            // helpers.
            InjectRepositoryExistsSql(engine, dbCommand, allEntries);

            dbCommand.CommandText = dbCommand.CommandText.Replace("{TABLE-PREFIX}", SQLTablePrefix);

            PrepareDbCommand(dbCommand);
            return dbCommand;
        }

        /// <summary>
        /// The whole pass is timed by a debug stopwatch. Rows are profiled and bulk decrypted and
        /// deserialized before they are examined one by one.
        /// </summary>
        private void DecryptAndDeserializeConnections(ConnectionEngine engine, List<DatabaseConnectionInformation> connectionInfos, List<Connection> result, SharedPasswordSecurityProvider customProvider = null)
        {
            using (DebugStopwatchManager.Create("DecryptAndDeserializeConnections"))
            {
                ProfileLoadDetails(connectionInfos);

                DatabaseConnectionInformation.DecryptAndDeserializeData(engine, connectionInfos, customProvider);

                // Entries that fail verification or have no Connection are skipped. result is
                // appended to, not cleared, so a caller can collect several passes into one list.
                foreach (var connectionInfo in connectionInfos)
                {
                    LogDecryptAndDesrializeConnections(connectionInfo);

                    if (!VerifyDecryptAndDesrializeConnections(engine, connectionInfo) || connectionInfo.Connection == null)
                    {
                        continue;
                    }

                    result.Add(connectionInfo.Connection);
                }
            }
        }

        /// <summary>
        /// The SQL uses positional ? placeholders, so parameter order matters: UserID first, then
        /// SettingType. The names are not used to match them.
        /// </summary>
        private void DeleteUserRoamingSettings(UserRoamingSettingType settingType)
        {
            IDbDataParameter[] parameters =
            {
                CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID, null)),
                CreateParameter("@SettingType",(int)settingType)
            };

            ExecuteNonQuery(string.Format("DELETE {0}UserRoamingSettings WHERE UserID = ? AND SettingType = ?", SQLTablePrefix), parameters);
        }

        /// <summary>
        /// Only a non-null ConnectionFolder root goes on to the duplicate-root check, which is
        /// scoped to the root's repository.
        /// </summary>
        private void DetectExtraRootConnection(Connection root, IDbTransaction dbTransaction, bool update)
        {
            if (root == null)
            {
                return;
            }

            if (root.ConnectionType != ConnectionType.ConnectionFolder)
            {
                return;
            }

            DetectDuplicateRoots(root, dbTransaction, root.RepositoryID, update);
        }

        /// <summary>
        /// Same positional parameter order as the delete. Returns true when at least one row
        /// matches the current user and setting type.
        /// </summary>
        private bool ExistsUserRoamingSettings(UserRoamingSettingType settingType)
        {
            IDbDataParameter[] parameters =
            {
                CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID, null)),
                CreateParameter("@SettingType",(int)settingType)
            };

            var result = ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0}UserRoamingSettings WHERE UserID = ? AND SettingType = ?", SQLTablePrefix), parameters);

            return result > 0;
        }
        #endregion
    }
}
