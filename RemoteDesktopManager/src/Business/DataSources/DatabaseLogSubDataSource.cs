/*
 * Stores and reads connection logs, connection history, server log messages and session recordings
 * in the database of a parent DatabaseConnectionDataSource, which the DataSource property reaches.
 * Read methods build SQL text with the table prefix and a matching parameter list, run it through
 * the parent's GetData or ExecuteReader, and turn the DataTable rows into entity arrays;
 * ToConnectionLogEntities passes a test that lets administrators see every row and other users
 * only their own. Write methods fill SQL_INSERT or small UPDATE statements. The row written by
 * InsertLog(LogConnectionOpenedInfo) under its ResultID is what the opened-connection queries find
 * until LogConnectionClosed sets its end times. Most methods check OfflineManager.IsOffline first
 * and return an empty, false or null result without touching the database, and BackupLogs and
 * DeleteLogs share GetDeleteLogSql so both act on the same rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System.Linq.Expressions;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Members rely on Parent being a DatabaseConnectionDataSource. DataSource is only a cast of
    /// Parent and is null otherwise, so any member that dereferences it then throws a
    /// NullReferenceException; BackupLogs, DeleteLogs and SaveRecording test the cast before going
    /// on.
    /// </summary>
    public class DatabaseLogSubDataSource : LogSubDataSource
    {
        #region Constants

        /// <summary>
        /// Template for one ConnectionLog row with 31 fixed columns. {0} takes the table prefix,
        /// and {1} and {2} take the extra column names and placeholders returned by AddTarget.
        /// string.Format writes null arguments as empty text, so callers that pass null get only
        /// the fixed columns. The ? placeholders carry no names, so every caller must list its
        /// parameters in exactly this column order, and a new column has to be added at the same
        /// position in every InsertLog array.
        /// </summary>
        private const string SQL_INSERT =
                @"INSERT INTO {0}ConnectionLog (
            ID
           ,Username
           ,MachineName
           ,Message
           ,MessageType
           ,ConnectionName
           ,ConnectionTypeName
           ,ConnectionID
           ,StartDateTime
           ,EndDateTime
           ,StartDateTimeUTC
           ,EndDateTimeUTC
           ,GroupName
           ,Comment
           ,LoggedUserName
           ,ConnectionUserName
           ,Prompt
           ,Cost
           ,Data
           ,UserInfoID
           ,SupportClose
           ,CloseMode
           ,OpenMode
           ,HostName
           ,Application
           ,Version
           ,IsEmbedded
           ,RepositoryID
           ,TicketNumber
           ,CreationDate
           ,IsPrivate{1}
)
 VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?{2})"
            ;

        private const string SQL_INSERT_USER_SPECIFIC_SETTING_WITH_CONNECTION_ID_SQL =
                @"INSERT INTO {0}ConnectionLog (
            ID
            ,Username
            ,MachineName
            ,Message
            ,MessageType
            ,ConnectionName
            ,ConnectionID
            ,StartDateTime
            ,StartDateTimeUTC
            ,GroupName
            ,LoggedUserName
            ,ConnectionUserName
            ,HostName
            ,UserInfoID
            ,SupportClose
            ,Application
            ,Version
            ,IsEmbedded
            ,RepositoryID)
SELECT
            @ID
            ,@Username
            ,@MachineName
            ,@Message
            ,@MessageType
            ,c.Name
            ,c.ID AS ConnectionID
            ,@StartDateTime
            ,@StartDateTimeUTC
            ,c.GroupName
            ,@LoggedUserName
            ,@ConnectionUserName
            ,@HostName
            ,@UserInfoID
            ,0 AS SupportClose
            ,@Application
            ,@Version
            ,@IsEmbedded
            ,c.RepositoryID
FROM {0}Connections c
WHERE c.ID = @ConnectionID;"
            ;
        #endregion

        public override bool IsDeleteLogSupported { get; } = true;
        /// <summary>
        /// Follows the parent's repository support and is read on each access rather than stored.
        /// </summary>
        public override bool IsGetOpenedConnectionsFromAllVaultsSupported => (DataSource.Security.IsRepositorySupported);

        /// <summary>
        /// Parent cast to the database data source. It is null when Parent is another kind of data
        /// source, and the cast is done again on every use.
        /// </summary>
        private DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// Writes the rows that DeleteLogs would remove for the same engine and filter to an XML
        /// file, by asking GetDeleteLogSql for its SELECT form (backupMode true) instead of its
        /// DELETE form. Returns false when offline, when Parent is not a database data source, or
        /// when the file cannot be written for lack of access. Other exceptions from the query or
        /// the write reach the caller.
        /// </summary>
        public override bool BackupLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter, string backupPath)
        {
            if(OfflineManager.IsOffline)
                return false;

            var dataSource = Parent as DatabaseConnectionDataSource;
            if(dataSource == null)
                return false;

            // The connection opened here is disposed when the block ends. The query itself goes
            // through GetData, which receives only the SQL, the parameters and 6000, not this
            // connection.
            using (var conn = dataSource.CreateDbConnection())
            {
                DataSource.OpenConnection(conn);
                // parameters is filled by GetDeleteLogSql together with the SQL text. If the
                // engine's data source is not a database one, the SQL comes back empty with no
                // parameters.
                var sql = this.GetDeleteLogSql(engine, filter, true, out var parameters);

                // 6000 is the same third argument that DeleteLogs passes to ExecuteNonQuery, so
                // the backup read and the delete run with matching settings.
                var dt = dataSource.GetData(sql, parameters.ToArray(), 6000);
                try
                {
                    // DataTable.WriteXml creates or overwrites the file at backupPath. A path the
                    // process may not write raises UnauthorizedAccessException, which is handled
                    // below by showing the message and returning false.
                    dt.WriteXml(backupPath);
                    return true;
                }
                catch(UnauthorizedAccessException ex)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes ConnectionHistory rows with one DELETE built from the filter, run in a
        /// transaction together with a connection cache update. The table is joined to itself: ch
        /// is the row deleted and chD is a row of the same connection that the conditions test. In
        /// the default mode a condition on chD therefore removes every history row of each
        /// connection that has a matching chD row. Returns false when offline, when
        /// SinceLastDeleted has no ModifiedDate, or when the statement fails.
        /// </summary>
        public override bool DeleteHistory(ConnectionEngine engine, DeleteHistoryFilter filter)
        {
            if(OfflineManager.IsOffline)
                return false;

            // A null filter becomes a default one, whose Mode and Scope decide which of the
            // branches below run.
            if (filter == null)
                filter = new DeleteHistoryFilter();

            var systemParameters = new List<IDbDataParameter>();
            var systemJoin = string.Empty;

            // With repositories, r is a left join to every Repository ID plus the global
            // repository ID. r.ID is therefore null only for rows whose RepositoryID matches
            // neither, and the scope conditions below test r.ID against that.
            if (this.DataSource.Security.IsRepositorySupported)
            {
                systemJoin = @"
    LEFT OUTER JOIN (SELECT ID FROM " + this.DataSource.SQLTablePrefix + "Repository UNION ALL SELECT @GlobalRepositorySelect) r on ch.RepositoryID = r.ID";
                systemParameters.Add(this.DataSource.CreateParameter("@GlobalRepositorySelect", GlobalConnectionManager.GlobalRepositoryID));
            }

            // where holds the keyword for the next condition: "WHERE " until a condition has been
            // added, then " AND ". Each block appends where and then its own test, so blocks can
            // be added, removed or reordered without tracking which one comes first.
            var where = "WHERE ";
            var whereText = @"
DELETE ch
FROM {0}ConnectionHistory ch
    INNER JOIN {0}ConnectionHistory chD ON ch.ConnectionID = chD.ConnectionID{1}
";
            // SinceLastDeleted replaces the whole statement. The left join looks for each
            // connection's 'D' row, and chd.ConnectionID IS NULL keeps only connections that have
            // none, limited to rows modified on or before @ModifiedDate. For example, a connection
            // with rows at times 1, 5 and 9 and no 'D' row loses the first two when ModifiedDate
            // is 5.
            if (filter.Mode == DeleteHistoryMode.SinceLastDeleted)
            {
                if (!filter.ModifiedDate.HasValue)
                    return false;

                whereText = @"
DELETE ch
FROM {0}ConnectionHistory ch
    LEFT OUTER JOIN {0}ConnectionHistory chd ON ch.ConnectionID = chd.ConnectionID AND chd.HistoryType = 'D'{1}
WHERE chd.ConnectionID IS NULL AND ch.ModifiedDate <= @ModifiedDate";

                where = " AND ";
                // The date is moved into a parameter here. ModifiedDate, ConnectionID, HistoryID
                // and HistoryUuid are then cleared so that the later ConnectionID, HistoryID and
                // ModifiedDate blocks add nothing. Because the filter is a reference type, the
                // clearing changes the caller's own filter object.
                systemParameters.Add(this.DataSource.CreateParameter("@ModifiedDate", filter.ModifiedDate.Value));

                filter.ModifiedDate = null;
                filter.ConnectionID = null;
                filter.HistoryID = null;
                filter.HistoryUuid = null;
            }

            // Scope narrows the delete by repository. CurrentRepositoryOnly and
            // ExcludeDefaultRepository test r.ID from systemJoin. The two private-vault scopes add
            // a condition only when private vaults are repositories, and otherwise leave the
            // statement without a repository condition.
            switch (filter.Scope)
            {
                // r.ID = @RepositoryID matches rows joined to the engine's repository. Rows whose
                // RepositoryID is outside the joined set have a null r.ID and are never matched.
                case DeleteHistoryScope.CurrentRepositoryOnly:
                    whereText += where;
                    whereText += "r.ID = @RepositoryID";
                    where = " AND ";
                    systemParameters.Add(this.DataSource.CreateParameter("@RepositoryID", engine.RepositoryID));
                    break;
                // r.ID IS NOT NULL keeps rows whose RepositoryID is in the Repository table or
                // equals the global repository ID, and leaves out rows with no known repository.
                case DeleteHistoryScope.ExcludeDefaultRepository:
                {
                    whereText += where;
                    whereText += "r.ID IS NOT NULL";
                    where = " AND ";
                    break;
                }
                // The repository is the engine's own when it is in private vault mode. Otherwise
                // it is the repository of the user vault data source's engine, so the scope points
                // at the private vault whichever vault the engine shows.
                case DeleteHistoryScope.CurrentPrivateVaultHistory:
                {
                    if (this.DataSource.Security.IsPrivateVaultAsRepositorySupported)
                    {
                        whereText += where;
                        whereText += "ch.RepositoryID = @RepositoryID";
                        where = " AND ";
                        
                        if(engine.VaultMode == VaultMode.Private)
                            systemParameters.Add(this.DataSource.CreateParameter("@RepositoryID", engine.RepositoryID));
                        else
                            systemParameters.Add(this.DataSource.CreateParameter("@RepositoryID", this.DataSource.UserVaultDataSource.Engine.RepositoryID));
                    }
                    break;
                }
                // Keeps rows whose repository is neither a Repository row nor the global
                // repository, which is to say rows with a null r.ID.
                case DeleteHistoryScope.SharedHistory:
                {
                    if (this.DataSource.Security.IsPrivateVaultAsRepositorySupported)
                    {
                        whereText += where;
                        whereText += "r.ID IS NULL";
                        where = " AND ";
                    }
                    break;
                }
            }

            // With no connection or history ID in AllSinceExportDate mode, chD.HistoryType = 'D'
            // limits the delete to connections that have a 'D' row. Through the self-join, every
            // history row of those connections that passes the other conditions is removed.
            if (filter.ConnectionID == null && !filter.HistoryID.HasValue && filter.Mode == DeleteHistoryMode.AllSinceExportDate)
            {
                whereText += where;
                whereText += "chD.HistoryType = 'D'";
                where = " AND ";
            }

            // A ConnectionID restricts chD, and through the join also ch, to that one connection.
            if (filter.ConnectionID != null)
            {
                whereText += where;
                whereText += "chD.ConnectionID = @ConnectionID";
                where = " AND ";
                systemParameters.Add(this.DataSource.CreateParameter("@ConnectionID", filter.ConnectionID.Value));
            }

            // HistoryID picks one row by ch.ID. The join still needs a chD row of the same
            // connection, and the row itself always provides one.
            if(filter.HistoryID != null)
            {
                whereText += where;
                whereText += "ch.ID = @ID";
                where = " AND ";
                systemParameters.Add(this.DataSource.CreateParameter("@ID", filter.HistoryID.Value));
            }

            // With a ConnectionID the date limits the deleted rows themselves (ch). Without one it
            // limits chD, so a connection's whole history goes when any of its rows is old enough.
            // For example, with rows at times 3 and 8 and a ModifiedDate of 5, only the first row
            // is deleted when a ConnectionID is given, and both rows are deleted when it is not.
            if (filter.ModifiedDate != null)
            {
                whereText += where;
                whereText += filter.ConnectionID != null ? "ch.ModifiedDate <= @ModifiedDate" : "chD.ModifiedDate <= @ModifiedDate";
                systemParameters.Add(this.DataSource.CreateParameter("@ModifiedDate", filter.ModifiedDate.Value));
            }

            
            // If where still holds "WHERE " at this point, no condition was added and the DELETE
            // has no WHERE clause. Since every row joins to itself through chD, the statement then
            // matches every history row.
            using var conn = this.DataSource.CreateDbConnection();


            this.DataSource.OpenConnection(conn);
            // The delete and the cache step share this transaction, so either both take effect at
            // Commit or Rollback undoes both.
            using var tr = conn.BeginTransaction();

            try
            {   
                // string.Format is applied only now, once every condition is in place, to put the
                // table prefix into {0} and the repository join into {1}. Filter values stay in
                // systemParameters and never enter the SQL text.
                this.DataSource.ExecuteNonQuery(string.Format(whereText, DataSource.SQLTablePrefix, systemJoin), tr, systemParameters.ToArray());

                // When data source settings history is allowed, a stored procedure named with the
                // table prefix is executed. Otherwise DatabaseInfo.ConnectionCacheID is set to the
                // value of the data source's SQLNewGuid expression.
                if (this.Parent.AllowDataSourceSettingsHistory)
                    this.DataSource.ExecuteNonQuery("EXEC " + this.DataSource.SQLTablePrefix + "pr_UpdateAllConnectionCaches;", tr);
                else
                    this.DataSource.ExecuteNonQuery("UPDATE " + this.DataSource.SQLTablePrefix + "DatabaseInfo SET ConnectionCacheID = " + this.DataSource.SQLNewGuid, tr);

                tr.Commit();
            }
            catch (Exception ex)
            {
                // A failure in either the delete or the cache step undoes both and is logged only
                // at debug level. The caller gets false, not the exception.
                this.DataSource.Rollback(tr);
                LogManager.LogDebug(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the log rows chosen by GetDeleteLogSql in delete mode; BackupLogs with the same
        /// engine and filter reads that same selection. Returns false only when offline or when
        /// Parent is not a database data source. Errors from the statement propagate, and the
        /// result is true once it has run.
        /// </summary>
        public override bool DeleteLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter)
        {
            if(OfflineManager.IsOffline)
                return false;

            var dataSource = Parent as DatabaseConnectionDataSource;
            if(dataSource == null)
                return false;

            using (var conn = dataSource.CreateDbConnection())
            {
                DataSource.OpenConnection(conn);
                var sql = this.GetDeleteLogSql(engine, filter, false, out var parameters);

                dataSource.ExecuteNonQuery(sql, parameters.ToArray(), 6000);
                return true;
            }
        }

        /// <summary>
        /// Reads log rows that have no ConnectionID, newest first, narrowed by whichever filter
        /// fields are set. Each condition and its parameters are added together and in the same
        /// order, because the ? placeholders are matched to the list by position. For example,
        /// UserName "a" and MachineName "b" give the conditions (UserName = ? OR LoggedUserName =
        /// ?) and MachineName = ?, with the parameters a, a, b.
        /// </summary>
        public override ConnectionLogEntity[] GetAdministrationLog(LogAdministrationFilter filter)
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            List<string> predicateList = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();


            // StartDate and EndDate both bound the StartDateTime column, and the UTC pair bounds
            // StartDateTimeUTC. Either clock can be used, and both ends are inclusive.
            if (filter.StartDate.HasValue)
            {
                predicateList.Add("StartDateTime >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTime", filter.StartDate.Value));
            }
            if (filter.EndDate.HasValue)
            {
                predicateList.Add("StartDateTime <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTime", filter.EndDate.Value));
            }
            if (filter.StartDateUTC.HasValue)
            {
                predicateList.Add("StartDateTimeUTC >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTimeUTC", filter.StartDateUTC.Value));
            }
            if (filter.EndDateUTC.HasValue)
            {
                predicateList.Add("StartDateTimeUTC <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTimeUTC", filter.EndDateUTC.Value));
            }

            // One user name is checked against both the Windows user column and the logged user
            // column, so the same value is added twice, once for each ?.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicateList.Add("(UserName = ? OR LoggedUserName = ?)");
                parameters.Add(this.DataSource.CreateParameter("@UserName", filter.UserName));
                parameters.Add(this.DataSource.CreateParameter("@LoggedUserName", filter.UserName));
            }

            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                predicateList.Add("MachineName = ?");
                parameters.Add(this.DataSource.CreateParameter("@MachineName", filter.MachineName));
            }

            if (!string.IsNullOrEmpty(filter.TicketNumber))
            {
                predicateList.Add("TicketNumber = ?");
                parameters.Add(this.DataSource.CreateParameter("@TicketNumber", filter.TicketNumber));
            }

            // LoggedUserName can be set together with UserName. Two parameters then carry the name
            // @LoggedUserName, each matching its own ?.
            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                predicateList.Add("LoggedUserName = ?");
                parameters.Add(this.DataSource.CreateParameter("@LoggedUserName", filter.LoggedUserName));
            }

            // Message is matched with LIKE after LikeEscapeString puts % at both ends, so "copy"
            // finds any message that contains that text.
            if (!string.IsNullOrEmpty(filter.Message))
            {
                predicateList.Add("Message LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@Message", LikeEscapeString(filter.Message)));
            }

			// Added on every call, so only rows without a ConnectionID are read, whatever else the
			// filter holds.
			predicateList.Add("ConnectionID IS NULL");

			if (predicateList.Count == 0)
                return null;

            var data = this.DataSource.GetData(
				string.Format(@"SELECT * FROM {0}ConnectionLog WHERE {1} ORDER BY StartDateTime DESC", this.DataSource.SQLTablePrefix, DatabaseConnectionDataSource.BuildPredicates(predicateList)),
                parameters.ToArray());

            // Rows pass through ToConnectionLogEntities, so a user who is not an administrator
            // receives only rows logged under their own logged user name.
            return ToConnectionLogEntities(data);
        }

        /// <summary>
        /// Rebuilds a Connection from one ConnectionHistory row. Both the history ID and the
        /// connection ID must match; the stored Data text is decrypted and deserialized, and the
        /// row's RepositoryID is copied onto the result. Returns null when offline, when no row or
        /// no data is found, when deserializing gives nothing, or on any exception, which is logged
        /// at debug level.
        /// </summary>
        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if(OfflineManager.IsOffline)
                return null;

            // Listed in the order of the ? placeholders in the SELECT: the history ID first, then
            // ConnectionID.
            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@ID", historyID),
                                     this.DataSource.CreateParameter("@ConnectionID", connectionID)
                                 };

            using (var conn = this.DataSource.CreateDbConnection())
            {
                // The reader is created on this connection, so it has to be read before the using
                // block disposes the connection.
                DataSource.OpenConnection(conn);
                try
                {
                    var reader = this.DataSource.ExecuteReader(string.Format("SELECT Data, RepositoryID FROM {0}ConnectionHistory WHERE ID = ? AND ConnectionID = ?", this.DataSource.SQLTablePrefix), conn, parameters);
                    if (!reader.Read())
                        return null;

                    // Column 0 is Data. An empty value gives null before any decryption is tried.
                    string data = reader.GetString(0);
                    if (string.IsNullOrEmpty(data))
                        return null;

                    // Decrypt receives the parent data source and connectionID along with the
                    // stored text. Any failure there is caught below and yields null.
                    data = this.DataSource.Engine.SecurityProvider.Current.Decrypt((IConnectionDataSource)this.Parent, connectionID, data);

                    var connection = SerializationManager.LoadObjectFromString<Connection>(data, false);

                    if (connection == null)
                        return null;

                    // RepositoryID comes from column 1 of the history row, not from the serialized
                    // data, and is stored on the connection as text.
                    connection.RepositoryID = reader.GetGuid(1).ToString();
                    
                    return connection;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns one row per ConnectionID that sums up its log, across every repository since
        /// there is no repository condition. Each output column takes the latest StartDateTimeUTC
        /// among that connection's rows of the listed message types, except CreationDate, which
        /// takes the earliest type-5 row. The CASE expressions give null for other types, so MAX
        /// and MIN skip them, and a connection with no row of a type gets null in that column. For
        /// example, type-4 rows at times 2 and 7 give a LastOpenedOn of 7.
        /// </summary>
        public override ConnectionLastUsageEntity[] GetConnectionLastUsageLog()
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionLastUsageEntity>();

            string sql =
@"
SELECT
    ConnectionID,
    MAX(CASE WHEN MessageType in (6, 5) THEN StartDateTimeUTC ELSE null END) AS LastModifiedOn,
    MAX(CASE WHEN MessageType in (47) THEN StartDateTimeUTC ELSE null END) AS LastViewedOn,
    MAX(CASE WHEN MessageType in (4) THEN StartDateTimeUTC ELSE null END) AS LastOpenedOn,
    MIN(CASE WHEN MessageType in (5) THEN StartDateTimeUTC ELSE null END) AS CreationDate,
    MAX(CASE WHEN MessageType in (43) THEN StartDateTimeUTC ELSE null END) AS PasswordLastViewedOn
FROM {0}ConnectionLog
WHERE MessageType in (47, 6, 5, 4, 43)
GROUP BY ConnectionID";


            // The table prefix is the only format argument, and the query takes no parameters, so
            // null is passed for them.
            sql = string.Format(sql, this.DataSource.SQLTablePrefix);
            return LogConverterHelper.ToConnectionLastUsageEntities(this.DataSource.GetData(sql, null));
        }

        /// <summary>
        /// Distinct group names within the engine's repository, with no limit on the count.
        /// </summary>
        public override string[] GetGroupNames(ConnectionEngine engine)
        {
            return SelectDistinctFromLog(engine, "GroupName", -1);
        }

        /// <summary>
        /// Lists every history row of one connection, of all types, without the Data column. Unlike
        /// GetHistoryDeleted, a query error here reaches the caller.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionHistoryEntity>();

            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@ConnectionID", connectionID)
                                 };

            var sql =
                string.Format(@"SELECT HistoryType, ID, ConnectionID, ConnectionType, ConnectionSubType, GroupName, Name, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName, AttachmentHistoryID FROM {0}ConnectionHistory WHERE ConnectionID = ?", this.DataSource.SQLTablePrefix);

            return LogConverterHelper.ToConnectionHistoryEntities(this.DataSource.GetData(sql, parameters));
        }

        /// <summary>
        /// Lists the 'D' history rows of the engine's repository, which is converted through
        /// GetGuidDBValue with DefaultRepositoryID as its second argument. Returns an empty array
        /// when offline but null when the query fails, so callers have to handle both results.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionHistoryEntity>();

            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@HistoryType", "D"),                                     
                                     this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID))
                                 };

            string sql =
                string.Format(@"SELECT HistoryType, ID, ConnectionID, ConnectionType, ConnectionSubType, GroupName, Name,
       CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName
FROM {0}ConnectionHistory
WHERE HistoryType = @HistoryType
  AND RepositoryID = @RepositoryID", this.DataSource.SQLTablePrefix);

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(this.DataSource.GetData(sql, parameters));
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Searches ConnectionLog with whichever filter fields are set, newest first, and pairs
        /// each condition with its parameters in the order of the ? placeholders. When no field is
        /// set it returns an empty array instead of reading the whole table. GroupName, Message,
        /// Comment, Prompt and ClosePrompt use LIKE with % added at both ends, while the names and
        /// the ticket number must match exactly.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            List<string> predicateList = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            if (filter.ConnectionID != null)
            {
                predicateList.Add("ConnectionID = ?");
                parameters.Add(this.DataSource.CreateParameter("@ConnectionID", filter.ConnectionID.Value));
            }

            if (filter.StartDate.HasValue)
            {
                predicateList.Add("StartDateTime >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTime", filter.StartDate.Value));
            }
            if (filter.EndDate.HasValue)
            {
                predicateList.Add("StartDateTime <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTime", filter.EndDate.Value));
            }
            if (filter.StartDateUTC.HasValue)
            {
                predicateList.Add("StartDateTimeUTC >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTimeUTC", filter.StartDateUTC.Value));
            }
            if (filter.EndDateUTC.HasValue)
            {
                predicateList.Add("StartDateTimeUTC <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTimeUTC", filter.EndDateUTC.Value));
            }

            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicateList.Add("(UserName = ? OR LoggedUserName = ?)");
                parameters.Add(this.DataSource.CreateParameter("@UserName", filter.UserName));
                parameters.Add(this.DataSource.CreateParameter("@LoggedUserName", filter.UserName));
            }

            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                predicateList.Add("MachineName = ?");
                parameters.Add(this.DataSource.CreateParameter("@MachineName", filter.MachineName));
            }

            if (!string.IsNullOrEmpty(filter.TicketNumber))
            {
                predicateList.Add("TicketNumber = ?");
                parameters.Add(this.DataSource.CreateParameter("@TicketNumber", filter.TicketNumber));
            }

            if (!string.IsNullOrEmpty(filter.ConnectionName))
            {
                predicateList.Add("ConnectionName = ?");
                parameters.Add(this.DataSource.CreateParameter("@ConnectionName", filter.ConnectionName));
            }

            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                predicateList.Add("LoggedUserName = ?");
                parameters.Add(this.DataSource.CreateParameter("@LoggedUserName", filter.LoggedUserName));
            }

            if (!string.IsNullOrEmpty(filter.GroupName))
            {
                predicateList.Add("GroupName LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@GroupName", LikeEscapeString(filter.GroupName)));
            }

            if (!string.IsNullOrEmpty(filter.Message))
            {
                predicateList.Add("Message LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@Message", LikeEscapeString(filter.Message)));
            }
            
            if (!string.IsNullOrEmpty(filter.Comment))
            {
                predicateList.Add("Comment LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@Comment", LikeEscapeString(filter.Comment)));
            }
            if (!string.IsNullOrEmpty(filter.Prompt))
            {
                predicateList.Add("Prompt LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@Prompt", LikeEscapeString(filter.Prompt)));
            }
            if (!string.IsNullOrEmpty(filter.ClosePrompt))
            {
                predicateList.Add("ClosePrompt LIKE ?");
                parameters.Add(this.DataSource.CreateParameter("@ClosePrompt", LikeEscapeString(filter.ClosePrompt)));
            }


            // RepositoryID is a string here and is converted through GetGuidDBValue, with
            // DefaultRepositoryID as the second argument, before it is bound.
            if (!string.IsNullOrEmpty(filter.RepositoryID))
            {
                predicateList.Add("RepositoryID = ?");
                parameters.Add(this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(filter.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID)));
            }
            
            // Message types are cast to int and written straight into the SQL text, so this
            // condition adds no parameter and does not shift the positional order of the others.
            // For example, two types with the values 4 and 6 give MessageType IN (4,6).
            if (!ArrayUtils.IsNullOrEmpty(filter.MessageTypes))
            {
                predicateList.Add("MessageType IN (" + string.Join(",", filter.MessageTypes.Select(t => (int)t)) + ")");
            }

            // Checked after every block, including the message type list, so a filter that holds
            // only message types still runs a query.
            if (predicateList.Count == 0)
                return Array.Empty<ConnectionLogEntity>();

            var data = this.DataSource.GetData(
				string.Format(@"SELECT * FROM {0}ConnectionLog WHERE {1} ORDER BY StartDateTime DESC", this.DataSource.SQLTablePrefix, DatabaseConnectionDataSource.BuildPredicates(predicateList)),
                parameters.ToArray());

            return ToConnectionLogEntities(data);
        }

        /// <summary>
        /// Distinct machine names within the engine's repository, with no limit on the count.
        /// </summary>
        public override string[] GetMachineNames(ConnectionEngine engine)
        {
            return SelectDistinctFromLog(engine, "MachineName", -1);
        }

        /// <summary>
        /// Finds the still-open sessions of one connection: rows of the open-connection type that
        /// support closing, have neither EndDateTime nor ManualEndDateTime, started after the
        /// cutoff, and belong to the engine's repository. LogConnectionClosed fills in the end
        /// columns, which removes the row from this result. Returns null when offline, where the
        /// sibling queries return an empty array.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
        {
            if(OfflineManager.IsOffline)
                return null;

            // Parameter order follows the ? placeholders: message type, connection, start cutoff,
            // repository. The cutoff is DateUtils.GetStartOfDay applied to local time seven days
            // back and is compared with the local StartDateTime column, so a row started at or
            // before it is not reported even if it was never closed.
            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@MessageType", (int) ConnectionLogMessage.OpenConnection),
                                     this.DataSource.CreateParameter("@ConnectionID", connectionID),
                                     this.DataSource.CreateParameter("@StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7))),
                                     this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID))
                                 };

            string sql =
                string.Format(@"SELECT * FROM {0}ConnectionLog
WHERE SupportClose = 1
  AND MessageType = ?
  AND ConnectionID = ?
  AND EndDateTime IS NULL
  AND ManualEndDateTime IS NULL
  AND StartDateTime > ?
  AND RepositoryID = ?
ORDER BY StartDateTime DESC", this.DataSource.SQLTablePrefix);

            return ToConnectionLogEntities(this.DataSource.GetData(sql, parameters));
        }

        /// <summary>
        /// The same open-session query as GetOpenedConnectionInfo, for every connection of the
        /// engine's repository. The ? order here is message type, start cutoff, repository,
        /// matching the WHERE clause.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@MessageType", (int) ConnectionLogMessage.OpenConnection),
                                     this.DataSource.CreateParameter("@StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7))),
                                     this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(engine.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID))
                                 };

            string sql =
                string.Format(@"SELECT *
FROM {0}ConnectionLog
WHERE SupportClose = 1
  AND EndDateTime IS NULL
  AND ManualEndDateTime IS NULL
  AND MessageType = ?
  AND StartDateTime > ?
  AND RepositoryID = ?
ORDER BY StartDateTime DESC", this.DataSource.SQLTablePrefix);
            
            return ToConnectionLogEntities(this.DataSource.GetData(sql, parameters));
        }

        /// <summary>
        /// Drops the repository condition, so open sessions from every repository in the table are
        /// returned. The two parameters follow the ? order of message type, then start cutoff.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            if(OfflineManager.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@MessageType", (int) ConnectionLogMessage.OpenConnection),
                                     this.DataSource.CreateParameter("@StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7))),
                                 };

            string sql =
                string.Format(@"SELECT *
FROM {0}ConnectionLog
WHERE SupportClose = 1
  AND EndDateTime IS NULL
  AND ManualEndDateTime IS NULL
  AND MessageType = ?
  AND StartDateTime > ?
ORDER BY StartDateTime DESC", this.DataSource.SQLTablePrefix);

            return ToConnectionLogEntities(this.DataSource.GetData(sql, parameters));
        }

        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            if (filter == null)
                return Array.Empty<LogMessageEntity>();

            List<string> predicateList = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();


            if (filter.Category != null)
            {
                predicateList.Add("(Category = @Category)");
                var parameter = this.DataSource.CreateParameter("@Category", DbType.Int32, filter.Category.Value);
                parameters.Add(parameter);
            }

            if (filter.MessageType != null)
            {
                predicateList.Add("(MessageType = @MessageType)");
                var parameter = this.DataSource.CreateParameter("@MessageType", DbType.Int32, filter.MessageType.Value);
                parameters.Add(parameter);
            }

            // UserName is matched with LIKE after % is added at both ends, so "adm" finds any user
            // name that contains it.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicateList.Add("(UserName LIKE @UserName)");
                var parameter = this.DataSource.CreateParameter("@UserName", DbType.String, LikeEscapeString(filter.UserName), 256);
                parameters.Add(parameter);
            }

            if (!string.IsNullOrEmpty(filter.Text))
            {
                predicateList.Add("(Message LIKE @text OR Title LIKE @text)");
                var parameter = this.DataSource.CreateParameter("@text", DbType.String, LikeEscapeString(filter.Text), 1000);
                parameters.Add(parameter);
            }

            // With both ends set, BETWEEN is used; otherwise there is a single bound. ToDate is
            // moved to one millisecond before the next day, so a ToDate at 00:00 includes every
            // entry up to 23:59:59.999 of that day. FromDate is used as given.
            if (filter.FromDate != null)
            {
                if (filter.ToDate != null)
                {
                    predicateList.Add("(CreationDate BETWEEN @fromDate AND @toDate)");
                    var parameter = this.DataSource.CreateParameter("@fromDate", DbType.DateTime, filter.FromDate.Value);
                    parameters.Add(parameter);
                    parameter = this.DataSource.CreateParameter("@toDate", DbType.DateTime, filter.ToDate.Value.AddDays(1).AddMilliseconds(-1));
                    parameters.Add(parameter);
                }
                else
                {
                    predicateList.Add("(CreationDate >= @fromDate)");
                    var parameter = this.DataSource.CreateParameter("@fromDate", DbType.DateTime, filter.FromDate.Value);
                    parameters.Add(parameter);
                }
            }
            else if (filter.ToDate != null)
            {
                predicateList.Add("(CreationDate <= @toDate)");
                var parameter = this.DataSource.CreateParameter("@toDate", DbType.DateTime, filter.ToDate.Value.AddDays(1).AddMilliseconds(-1));
                parameters.Add(parameter);
            }

            // Extra conditions from this virtual hook join the list before the WHERE clause is
            // built. They must use named @ parameters like the rest of this query.
            this.AddCustomWhereFilters(filter, predicateList, parameters);

            // {0} stays in this text while the WHERE clause is added, because the first Format
            // receives it as an argument value and does not parse it again. The final Format then
            // fills in the table prefix.
            string sql = "SELECT * FROM {0}LogMessage";

            if (predicateList.Count > 0)
            {
                // Aggregate needs at least one item, which the Count check guarantees. The items
                // are joined with AND, for example (Category = @Category) AND (UserName LIKE
                // @UserName).
                sql = string.Format("{0} WHERE {1}", sql, (from line in predicateList
                                                           select line).Aggregate((current, next) => current + " AND " + next));
            }

            return ToLogMessageEntities(this.DataSource.GetData(string.Format(sql, DataSource.SQLTablePrefix), parameters.ToArray()));
        }

        /// <summary>
        /// Distinct Windows user names from the UserName column within the engine's repository,
        /// with no limit on the count.
        /// </summary>
        public override string[] GetUserNames(ConnectionEngine engine)
        {
            return SelectDistinctFromLog(engine, "UserName", -1);
        }

        /// <summary>
        /// Completes an open log row by setting its end times, close details and recording flag on
        /// the row whose ID equals info.ResultID. Once EndDateTime is set, the row no longer
        /// matches the opened-connection queries. Errors are logged only when HandleException is
        /// set, but they are always rethrown.
        /// </summary>
        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            object closedBy = DBNull.Value;
            string manualClosedBy = null;
            // Any close mode other than ClosedNormally also records the end time as
            // ManualEndDateTime and the current Windows user as ManualClosedBy. A normal close
            // leaves them as DBNull and null.
            if (info.CloseMode != LogConnectionClosedMode.ClosedNormally)
            {
                closedBy = info.EndDateTime;
                manualClosedBy = SecurityManager.CurrentWindowsUserName;
            }

            // The array follows the order of the SET list with ID last, matching the ?
            // placeholders one to one.
            var parameters = new IDbDataParameter[]
				{ 
                    this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                    this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                    this.DataSource.CreateParameter("@ManualEndDateTime", closedBy),
                    this.DataSource.CreateParameter("@ManualClosedBy", ToDBString(manualClosedBy, 256)),
                    this.DataSource.CreateParameter("@CloseMode", info.CloseMode),
                    this.DataSource.CreateParameter("@ClosePrompt", info.ClosePrompt),
                    this.DataSource.CreateParameter("@ActiveTime", info.ActiveTime),
                    this.DataSource.CreateParameter("@TicketNumber", info.TicketNumber),
                    this.DataSource.CreateParameter("@HasRecording", info.HasSessionRecording),
                    this.DataSource.CreateParameter("@ProcessExitCode", info.ProcessExitCode),
					this.DataSource.CreateParameter("@ID", info.ResultID)
				};

            string sql =
                string.Format(@"UPDATE {0}ConnectionLog
SET
  EndDateTime = ?,
  EndDateTimeUTC = ?,
  ManualEndDateTime = ?,
  ManualClosedBy = ?,
  CloseMode = ?,
  ClosePrompt = ?,
  ActiveTime = ?,
  TicketNumber = ?,
  HasRecording = ?,
  ProcessExitCode = ?
WHERE ID = ?", this.DataSource.SQLTablePrefix);

            try
            {
                this.DataSource.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Inserts one SessionRecording row from the attributes of info, converting HashValue from
        /// Base64 to bytes and stamping CreationDate with the current UTC time. Returns false when
        /// offline, when info is null, when Parent is not a database data source, or when anything
        /// fails, including a HashValue that is not valid Base64. Failures are logged silently and
        /// not thrown.
        /// </summary>
        public override bool SaveRecording(SessionRecordingInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return false;

            var dataSource = this.Parent as DatabaseConnectionDataSource;
            if(dataSource == null)
                return false;

            try
            {
                // Each value is passed as GetAttribute returns it, except HashValue. The order
                // matches the column list and the ? placeholders of the INSERT.
                var parameters = new IDbDataParameter[]
				{
                    dataSource.CreateParameter("@ConnectionLogID", info.GetAttribute("ConnectionLogID")),
                    dataSource.CreateParameter("@RecordingType", info.GetAttribute("RecordingType")),
                    dataSource.CreateParameter("@FileSize", info.GetAttribute("FileSize")),
                    dataSource.CreateParameter("@ConnectionID", info.GetAttribute("ConnectionID")),
                    dataSource.CreateParameter("@ItemIndex", info.GetAttribute("ItemIndex")),
                    dataSource.CreateParameter("@Folder", info.GetAttribute("Folder")),
                    dataSource.CreateParameter("@StartTime", info.GetAttribute("StartTime")),
                    dataSource.CreateParameter("@Duration", info.GetAttribute("Duration")),
                    dataSource.CreateParameter("@HashValue", Convert.FromBase64String(info.GetAttribute("HashValue"))),
                    dataSource.CreateParameter("@Flags", info.GetAttribute("Flags")),
                    dataSource.CreateParameter("@StorageType", info.GetAttribute("StorageType")),
                    dataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
				};

                var sql =
                    string.Format(@"INSERT INTO {0}SessionRecording (ConnectionLogID, RecordingType, FileSize, ConnectionID, ItemIndex, Folder, StartTime, Duration, HashValue, Flags, StorageType, CreationDate) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", dataSource.SQLTablePrefix);
                dataSource.ExecuteNonQuery(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Updates only Status, Comment, Prompt, ClosePrompt and TicketNumber on the row with
        /// connectionLog.ID, and leaves the times and identity columns untouched. Failures are
        /// logged silently and not rethrown, unlike in LogConnectionClosed.
        /// </summary>
        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            if(OfflineManager.IsOffline || connectionLog == null)
                return;

            var parameters = new IDbDataParameter[]
				{ 
                    this.DataSource.CreateParameter("@Status", ToDBString(connectionLog.Status, 50)),
                    this.DataSource.CreateParameter("@Comment", connectionLog.Comment),
                    this.DataSource.CreateParameter("@Prompt", connectionLog.Prompt),
                    this.DataSource.CreateParameter("@ClosePrompt", connectionLog.ClosePrompt),
                    this.DataSource.CreateParameter("@TicketNumber", connectionLog.TicketNumber),
					this.DataSource.CreateParameter("@ID", connectionLog.ID)
				};

            string sql =
                string.Format(@"UPDATE {0}ConnectionLog
SET
  Status = ?,
  Comment = ?,
  Prompt = ?,
  ClosePrompt = ?,
  TicketNumber = ?
WHERE ID = ?", this.DataSource.SQLTablePrefix);

            try
            {
                this.DataSource.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        #region Protected members

        /// <summary>
        /// Wraps a value in % wildcards for LIKE. startTag appends % at the end and endTag prepends
        /// % at the start, each only when the value does not already have it there: "abc" gives
        /// "%abc%", "abc%" also gives "%abc%", and startTag false gives "%abc". An empty or null
        /// value gives "%", which matches everything, unless both flags are false, which gives an
        /// empty string. Wildcard characters already inside value are kept as they are.
        /// </summary>
        protected static string LikeEscapeString(string value, bool startTag = true, bool endTag = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (!(startTag || endTag))
                    return string.Empty;

                return "%";
            }

            if (startTag && value.EndsWith('%') == false)
                value += "%";

            if (endTag && value.StartsWith('%') == false)
                value = "%" + value;

            return value;
        }

        /// <summary>
        /// Turns each row into a LogMessageEntity through FromDataRow, in table order. A null table
        /// gives an empty array.
        /// </summary>
        protected static LogMessageEntity[] ToLogMessageEntities(DataTable dataTable)
        {
            if (dataTable == null)
                return Array.Empty<LogMessageEntity>();

            List<LogMessageEntity> list = new List<LogMessageEntity>();
            foreach (DataRow row in dataTable.Rows)
            {
                LogMessageEntity entity = new LogMessageEntity();
                entity.FromDataRow(row);
                list.Add(entity);
            }

            return list.ToArray();

        }

        /// <summary>
        /// Default extra condition for GetServerLogs: a RepositoryID filter, converted through
        /// GetGuidDBValue with DefaultRepositoryID. Overrides add to conditions and
        /// dbDataParameters together and must keep the named @ form used by that query.
        /// </summary>
        protected virtual void AddCustomWhereFilters(LogServerFilter filter, List<string> conditions, List<IDbDataParameter> dbDataParameters)
        {
            if (string.IsNullOrEmpty(filter.RepositoryID))
                return;

            conditions.Add("RepositoryID = @RepositoryID");
            dbDataParameters.Add(this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(filter.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID)));
        }

        /// <summary>
        /// Writes one LogMessage row stamped with the Windows user, the machine name and the UTC
        /// time. Skips the write when offline or when Message is null. Any failure is logged
        /// silently and swallowed, so a failed write does not reach the caller.
        /// </summary>
        protected override void InsertLog(LogServerInfo info)
        {
            if(OfflineManager.IsOffline || info.Message == null)
                return;

            try
            {
                // UserName and ServerName come from this process's Windows user and machine, not
                // from info. UserID is null when the context has no UserInfoID.
                var parameters = new IDbDataParameter[]
                {
                    this.DataSource.CreateParameter("@Message", info.Message),
                    this.DataSource.CreateParameter("@UserName", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                    this.DataSource.CreateParameter("@Title", ToDBString(info.Title, 100)),
                    this.DataSource.CreateParameter("@Category", info.MessageCategory),
                    this.DataSource.CreateParameter("@MessageType", info.MessageType),
                    this.DataSource.CreateParameter("@ServerName", ToDBString(Environment.MachineName, 256)),
                    this.DataSource.CreateParameter("@UserID", string.IsNullOrEmpty(this.Context.UserInfoID) ? null : ToDBString(this.Context.User.UserID)),
                    this.DataSource.CreateParameter("@ContextID", info.ContextID),
                    this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow)
                };

                string sql =
                    string.Format(@"INSERT INTO {0}LogMessage (Message, UserName, Title, Category, MessageType, ServerName, UserID, ContextID, CreationDate) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)", this.DataSource.SQLTablePrefix);

                this.DataSource.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        /// <summary>
        /// Logs an execution entry of type MacroExecution against info.Connection through
        /// SQL_INSERT. It has no end time and SupportClose is false, so it never appears as an open
        /// session. Errors are logged when HandleException is set and always rethrown.
        /// </summary>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            // The capacity of 31 equals the template's fixed columns; AddTarget may add two more,
            // and the List grows to hold them. The order must follow SQL_INSERT because of the ?
            // placeholders.
            var parameters = new List<IDbDataParameter>(31)
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(System.Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.MacroExecution),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection, false, null), 256)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", ToDBString(connection.GetHostExpanded(), 256)),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", connection.IsPrivate)
            };

            // Runs after the fixed parameters are in place, since the target columns come last in
            // both the column list and the VALUES list.
            var target = AddTarget(info, parameters);

            try
            {
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                            SQL_INSERT,
                            this.DataSource.SQLTablePrefix,
                            target.Field,
                            target.ValuesVariable
                            ),
                    parameters.ToArray());
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Logs an administration action with no connection: ConnectionID and the other connection
        /// columns are DBNull, which is the condition GetAdministrationLog selects on. A non-empty
        /// Name is appended in brackets, so Message "Deleted" with Name "X" is stored as "Deleted
        /// [X]". Errors are logged when HandleException is set and always rethrown.
        /// </summary>
        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            string name = string.IsNullOrEmpty(info.Name) == false ? " [" + info.Name + "]" : string.Empty;
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message + name)),
                this.DataSource.CreateParameter("@MessageType", info.LogMessage),
                this.DataSource.CreateParameter("@ConnectionName", DBNull.Value),
                this.DataSource.CreateParameter("@ConnectionTypeName", DBNull.Value),
                this.DataSource.CreateParameter("@ConnectionID", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", DBNull.Value),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", DBNull.Value),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", DBNull.Value),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", false)
            };

            try
            {
                // Passing null for {1} and {2} makes string.Format leave out the target columns
                // and placeholders, so only the 31 fixed ones remain.
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                        SQL_INSERT,
                        this.DataSource.SQLTablePrefix,
                        null,
                        null),
                    parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Logs a general connection event whose message type the caller chooses, copying the start
        /// and end times from info. When logConnectionUsername is false, an empty string replaces
        /// the host user name and GetHostUserName is not called. SupportClose is false, so the row
        /// is not tracked as an open session.
        /// </summary>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage, bool logConnectionUsername = true)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            var connectionUsername = logConnectionUsername ? ConnectionTypeManager.GetHostUserName(connection, false, null) : string.Empty;
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", connectionLogMessage),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                this.DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(connectionUsername, 256)),
                this.DataSource.CreateParameter("@Prompt", info.Prompt),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", ToDBString(connection.GetHostExpanded(), 256)),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", info.TicketNumber),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", connection.IsPrivate)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                        SQL_INSERT,
                        this.DataSource.SQLTablePrefix,
                        null,
                        null),
                    parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Logs a VPN disconnection with both the start and end times taken from info. Apart from
        /// the message type and the end times, it writes the same values as the VPN-opened entry.
        /// </summary>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNDisconnection),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                this.DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection, false, null), 256)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", ToDBString(connection.GetHostExpanded(), 256)),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", connection.IsPrivate)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                        SQL_INSERT,
                        this.DataSource.SQLTablePrefix,
                        null,
                        null),
                    parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Logs a VPN connection with no end time. Because SupportClose is false, it is still not
        /// returned by the opened-connection queries.
        /// </summary>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNConnection),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection, false, null), 256)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", ToDBString(connection.GetHostExpanded(), 256)),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", connection.IsPrivate)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                        SQL_INSERT,
                        this.DataSource.SQLTablePrefix,
                        null,
                        null),
                    parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Writes the row that marks a session as open. Its ID is info.ResultID rather than a new
        /// GUID, so a later LogConnectionClosed call with the same ResultID updates this row.
        /// SupportClose comes from info, so only sessions logged with SupportClose true show up in
        /// GetOpenedConnections. Returns without writing when offline or when info or its
        /// Connection is null.
        /// </summary>
        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if(OfflineManager.IsOffline || info == null)
                return;

            if (info.Connection == null)
                return;

            var connection = info.Connection;
            // EndDateTime and EndDateTimeUTC start as DBNull, which is what the opened-connection
            // queries look for; LogConnectionClosed fills them in later.
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", info.ResultID),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", info.ConnectionLogMessage),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.ConnectionUserName, 256)),
                this.DataSource.CreateParameter("@Prompt", ToDBString(info.Prompt)),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", info.SupportClose),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", (int)info.OpenConnectionMode),
                this.DataSource.CreateParameter("@HostName", ToDBString(connection.GetHostExpanded(), 256)),
                this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                this.DataSource.CreateParameter("@IsEmbedded", info.IsEmbedded),
                this.DataSource.CreateParameter("@RepositoryID", ToDBGuid(info.RepositoryID)),
                this.DataSource.CreateParameter("@TicketNumber", info.TicketNumber),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@IsPrivate", connection.IsPrivate)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(
                    string.Format(
                        SQL_INSERT,
                        this.DataSource.SQLTablePrefix,
                        null,
                        null),
                    parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex, true);

                throw;
            }
        }

        /// <summary>
        /// Logs an edit of user-specific settings with a fixed resource message. The connection's
        /// name, group and repository come from the Connections table through the INSERT ... SELECT
        /// template. Nothing is written if that connection ID is absent, and failures are logged
        /// silently rather than thrown.
        /// </summary>
        protected override void InsertLogUserSpecificSettingsWithConnectionID(Guid connectionID, ConnectionLogMessage connectionLogMessage)
        {
            if(OfflineManager.IsOffline)
                return;

            // StartDateTime takes the local time and StartDateTimeUTC the UTC time, each read when
            // the array is built.
            var parameters = new IDbDataParameter[]
                                 {
                                     this.DataSource.CreateParameter("@ID", Guid.NewGuid().ToString()),
                                     this.DataSource.CreateParameter("@ConnectionID", connectionID),
                                     this.DataSource.CreateParameter("@StartDateTime", DateTime.Now),
                                     this.DataSource.CreateParameter("@StartDateTimeUTC", DateTime.UtcNow),
                                     this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                                     this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName, 256)),
                                     this.DataSource.CreateParameter("@Message", ToDBString(BusinessResources.ConnectionLogMessage_EditedUserSpecificSettings, 0)),
                                     this.DataSource.CreateParameter("@MessageType", connectionLogMessage),
                                     this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                                     this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                                     this.DataSource.CreateParameter("@Application", ToDBString(ApplicationManager.Descriptor.ClientApplication.ToString(), 100)),
                                     this.DataSource.CreateParameter("@Version", ToDBString(ApplicationManager.Version, 100)),
                                     this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                                     this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                                     this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(string.Empty, 256)),
                                     this.DataSource.CreateParameter("@HostName", ToDBString(string.Empty, 256))
                                 };

            // Only the table prefix is formatted in, since the template has no other placeholders.
            string sql = string.Format(SQL_INSERT_USER_SPECIFIC_SETTING_WITH_CONNECTION_ID_SQL, this.DataSource.SQLTablePrefix);

            try
            {
                this.DataSource.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Appends a repository test to sql: " WHERE " or " AND " as the where flag chooses, then
        /// RepositoryID IS NULL when ToDBGuid gives DBNull, because = with a null never matches in
        /// SQL, or else RepositoryID = ? with one parameter added. For example, "SELECT ... FROM
        /// prefixConnectionLog" with a repository becomes "... WHERE RepositoryID = ?".
        /// </summary>
        private string AddRepositoryCondition(ConnectionEngine engine, string sql, List<IDbDataParameter> dbDataParameters, bool where = true)
        {
            var repoId = ToDBGuid(engine.RepositoryID);
            sql += where ? " WHERE " : " AND ";
            sql += repoId == DBNull.Value ? "RepositoryID IS NULL" : "RepositoryID = ?";
            if (repoId != DBNull.Value)
                dbDataParameters.Add(this.DataSource.CreateParameter("@RepositoryID", repoId));

            return sql;
        }

        /// <summary>
        /// Adds TargetName and TargetID parameters only when the security settings support target
        /// logging, and returns the column text and placeholders to splice into SQL_INSERT.
        /// Otherwise it adds nothing and returns nulls, which format as empty text. Both returned
        /// strings begin with a comma so that they follow IsPrivate directly, and TargetID is null
        /// when info.Target is null.
        /// </summary>
        private (string Field, string ValuesVariable) AddTarget(LogMacroScriptToolExecutionInfo info, List<IDbDataParameter> dbDataParameters)
        {
            if(!DataSource.Security.IsTargetLogSupported)
                return (null, null);

            dbDataParameters.AddRange(
                new []{
                    this.DataSource.CreateParameter("@TargetName", ToDBString(GetConnectionNameWithHost(info.Target), 512)),
                    this.DataSource.CreateParameter("@TargetID", info.Target?.ID)
                }
            );

            return (@"
           ,TargetName
           ,TargetID
", @", ?, ?");
        }

        private string GetDeleteLogSql(ConnectionEngine engine, DeleteConnectionLogFilter filter, bool backupMode, out List<IDbDataParameter> parameters)
        {
            parameters = new List<IDbDataParameter>();
            // Uses the engine's own data source rather than Parent. When it is not a database data
            // source, the result is an empty string with an empty parameter list.
            if ((engine?.DataSource is not DatabaseConnectionDataSource ds))
                return string.Empty;

            if (filter == null)
                filter = new DeleteConnectionLogFilter();

            string join = string.Empty;

            // With repository support, the table gets the alias cl and the Repository join.
            // Without it, both the alias and the prefix are empty, so the text reads SELECT * or
            // DELETE FROM prefixConnectionLog with bare column names.
            var cl = "cl";
            var prefix = cl + ".";
            if (ds.Security.IsRepositorySupported)
            {
                join = @"
    LEFT OUTER JOIN " + ds.SQLTablePrefix + "Repository r on cl.RepositoryID = r.ID";
            }
            else
            {
                cl = string.Empty;
                prefix = string.Empty;
            }

            // Only the first line differs by mode, SELECT cl.* for a backup and DELETE cl
            // otherwise, so the rest of the statement, and the rows it selects, are the same in
            // both modes.
            var sql = $@"{(backupMode ? "SELECT " + prefix + "*" : "DELETE " + cl)}
FROM {ds.SQLTablePrefix}ConnectionLog {cl}{join}
WHERE ({prefix}CreationDate <= @Date)";

            // @Date is always the first parameter; @RepositoryID follows it when a scope needs
            // one.
            parameters.Add(ds.CreateParameter("@Date", filter.Date));

            switch (filter.Scope)
            {
                //Get all history from current repository
                case DeleteHistoryScope.CurrentRepositoryOnly:
                    if (ds.Security.IsRepositorySupported)
                    {
                        sql += $" AND (({prefix}RepositoryID = @RepositoryID AND {prefix}ConnectionID IS NOT NULL)";

                        parameters.Add(this.DataSource.CreateParameter("@RepositoryID", engine.RepositoryID));
                    }
                    else
                        sql += " AND ((" + prefix + "ConnectionID IS NOT NULL)";
                    break;
                // r.ID IS NOT NULL keeps rows whose RepositoryID has a Repository row. Unlike the
                // join in DeleteHistory, this join has no global repository entry.
                case DeleteHistoryScope.ExcludeDefaultRepository: //Exclude shared history (eg Vault History)
                    sql += " AND ((r.ID IS NOT NULL AND cl.ConnectionID IS NOT NULL)";
                    break;
                // AdminOnly returns at once. With IncludeAdministrationLogs only the date limits
                // the rows; otherwise only rows with a ConnectionID are kept. The closing step
                // below is skipped because no parenthesis was opened.
                case DeleteHistoryScope.AdminOnly:
                    if (filter.IncludeAdministrationLogs)
                        return sql;

                    return sql + " AND cl.ConnectionID IS NOT NULL";
                // Targets the engine's repository in private vault mode, and otherwise the
                // repository of the user vault data source's engine. Without private-vault
                // repositories the scope becomes 1 = 0, which matches no connection rows, so only
                // administration rows can remain, and only when they are included.
                case DeleteHistoryScope.CurrentPrivateVaultHistory:
                    if (ds.Security.IsPrivateVaultAsRepositorySupported)
                    {
                        sql += " AND ((cl.RepositoryID = @RepositoryID AND cl.ConnectionID IS NOT NULL)";

                        if(engine.VaultMode == VaultMode.Private)
                            parameters.Add(this.DataSource.CreateParameter("@RepositoryID", engine.RepositoryID));
                        else
                            parameters.Add(this.DataSource.CreateParameter("@RepositoryID", engine.DataSource.UserVaultDataSource.Engine.RepositoryID));
                    }
                    else
                        sql += " AND ((1 = 0)";
                    break;
                // Keeps rows whose RepositoryID has no Repository row (a null r.ID). Without
                // private-vault repositories, every row with a ConnectionID qualifies.
                case DeleteHistoryScope.SharedHistory:
                    if (ds.Security.IsPrivateVaultAsRepositorySupported)
                    {
                        sql += " AND ((r.ID IS NULL AND cl.ConnectionID IS NOT NULL)";
                    }
                    else
                        sql += " AND ((" + prefix + "ConnectionID IS NOT NULL)";
                    break;
            }

            // Closes the scope parentheses. With IncludeAdministrationLogs, rows without a
            // ConnectionID are ORed in, and they are still bound by the date test outside the
            // parentheses.
            if (!filter.IncludeAdministrationLogs)
                return sql + ")";

            return sql + $" OR {prefix}ConnectionID IS NULL)";
        }

        /// <summary>
        /// Returns the distinct values of one ConnectionLog column within the engine's repository.
        /// fieldName is written into the SQL text, so it has to be a column name. A maxItems of -1
        /// adds nothing; any other value puts SQLTop text before the column and SQLLimit text after
        /// the condition. For example, GroupName gives SELECT DISTINCT GroupName FROM
        /// prefixConnectionLog WHERE RepositoryID = ?.
        /// </summary>
        private string[] SelectDistinctFromLog(ConnectionEngine engine, string fieldName, int maxItems = -1)
        {
            string sql = string.Format("SELECT DISTINCT {2}{1} FROM {0}ConnectionLog", this.DataSource.SQLTablePrefix, fieldName, maxItems != -1 ? this.DataSource.SQLTop(maxItems) : string.Empty);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            sql = AddRepositoryCondition(engine, sql, parameters);
            if (maxItems != -1)
                sql += this.DataSource.SQLLimit(maxItems);

            return this.DataSource.GetDataStrings(sql, parameters.ToArray());
        }

        /// <summary>
        /// Passes a row test to LogConverterHelper: administrators accept every row, and other
        /// users only rows whose LoggedUserName equals their current logged user name. The ?. keeps
        /// a null row from throwing in that comparison.
        /// </summary>
        private ConnectionLogEntity[] ToConnectionLogEntities(DataTable dataTable)
        {
            return LogConverterHelper.ToConnectionLogEntities(dataTable, p => this.Context.IsAdministrator || p?.LoggedUserName == this.Context.User.CurrentLoggedUserName);
        }

        #endregion
    }
}
