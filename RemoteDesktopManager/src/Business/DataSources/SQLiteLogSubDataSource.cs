/*
 * Stores and reads connection activity logs and saved connection history in a SQLite database
 * reached through the parent data source. Each kind of log event is written as one ConnectionLog
 * row through the shared SQL_INSERT statement, and LogConnectionClosed and UpdateLog later change
 * rows by ID. Read methods build parameterised queries and turn the resulting DataTable into
 * entities; log rows pass through a per-user visibility filter. History deletes run inside a
 * transaction that also writes a new random ConnectionCacheID to DatabaseInfo, so both changes
 * commit together. Most methods first check OfflineManager.IsOffline and then do nothing or return
 * an empty result.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// SQLite version of the database log sub data source. Every query reaches the database through
    /// the DataSource property, so the parent must be a SQLiteConnectionDataSource.
    /// </summary>
    public class SQLiteLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// Shared insert for every InsertLog overload. The placeholders are positional "?" markers,
        /// so each caller's parameter array must list its values in exactly this column order; the
        /// "@" names given to CreateParameter do not choose the column. Adding or moving a column
        /// means changing all six InsertLog parameter arrays in step.
        /// </summary>
        private const string SQL_INSERT = @"INSERT INTO ConnectionLog (
            [ID]
           ,[Username]
           ,[MachineName]
           ,[Message]
           ,[MessageType]
           ,[ConnectionName]
           ,[ConnectionTypeName]
           ,[ConnectionID]
           ,[ConnectionUserName]
           ,[StartDateTime]
           ,[EndDateTime]
           ,[StartDateTimeUTC]
           ,[EndDateTimeUTC]
           ,[GroupName]
           ,[Comment]
           ,[LoggedUserName]
           ,[Prompt]
           ,[TicketNumber]
           ,[Cost]
           ,[Data]
           ,[UserInfoID]
           ,[SupportClose]
           ,[CloseMode]
           ,[OpenMode]
           ,[HostName]
           ,[Application]
           ,[Version]
           ,[IsEmbedded]
           ,[TargetName]
           ,[TargetID]
)
 VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

        /// <summary>
        /// This source reports logging as available without checking anything first.
        /// </summary>
        public override bool IsSupported => true;

        public override bool IsVersionHistoryDeleteSupported => true;

        public override bool IsVersionHistorySupported => true;

        /// <summary>
        /// Uses an "as" cast, so it is null when Parent is another kind of data source. Every
        /// member that goes through DataSource would then throw a NullReferenceException.
        /// </summary>
        protected SQLiteConnectionDataSource DataSource => Parent as SQLiteConnectionDataSource;

        /// <summary>
        /// Deletes non-deleted history entries whose ModifiedDate is on or before the given date.
        /// Returns false when offline or when the transaction fails.
        /// </summary>
        public override bool DeleteEntryHistoryLegacy(DateTime date)
        {
            return this.InternalDeleteEntryHistory(date);
        }


        /// <summary>
        /// Only filter.ModifiedDate is used, and engine is ignored. A null ModifiedDate follows the
        /// no-argument path of InternalDeleteHistory, which removes the history of every deleted
        /// connection.
        /// </summary>
        public override bool DeleteHistory(ConnectionEngine engine, DeleteHistoryFilter filter)
        {
            // With no connection ID and a date, InternalDeleteHistory deletes the 'D' rows changed
            // on or before the date and the older entries of those deleted connections.
            return this.InternalDeleteHistory(null, null, filter.ModifiedDate);
        }

        public override void DeleteHistoryLegacy()
        {
            // No arguments: deletes every 'D' (deleted) history row together with all the other
            // history rows of those deleted connections.
            this.InternalDeleteHistory(null, null, null);
        }

        public override void DeleteHistoryLegacy(Guid connectionID)
        {
            // Deletes every history row for this connection, whatever its HistoryType.
            this.InternalDeleteHistory(connectionID, null, null);
        }

        /// <summary>
        /// historyUuid is not passed on. The row is matched by the integer historyID together with
        /// connectionID.
        /// </summary>
        public override void DeleteHistoryLegacy(Guid connectionID, int historyID, Guid historyUuid)
        {
            // Because connectionID is always given here, the WHERE clause built is "ConnectionID =
            // ? and ID = ?".
            this.InternalDeleteHistory(connectionID, historyID);
        }

        /// <summary>
        /// Loads one stored version of a connection. GetHistory returns only the metadata columns,
        /// and this method fetches the encrypted Data column for one of those entries, decrypts it
        /// and deserializes it. It returns null when offline, when there is no Data, or on any
        /// failure.
        /// </summary>
        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (OfflineManager.IsOffline)
                return null;

            // The parameters are added in the same order as the "?" markers in the query below: ID
            // first, then ConnectionID.
            var parameters = new List<IDbDataParameter>();
            parameters.Add(this.DataSource.CreateParameter("@ID", historyID));
            parameters.Add(this.DataSource.CreateParameter("@ConnectionID", connectionID));

            try
            {
                var history = DataSource.ExecuteScalar<string>("select Data from ConnectionHistory where ID = ? and ConnectionID = ?", parameters.ToArray());

                // A missing row and an empty Data value both end here without an exception.
                if (string.IsNullOrEmpty(history))
                    return null;

                // Data is stored encrypted. It is decrypted with the current security provider,
                // keyed on this parent data source and the connection ID, before it is
                // deserialized.
                history = DataSource.Engine.SecurityProvider.Current.Decrypt(this.Parent, connectionID, history);
                return (Connection)SerializationManager.LoadObjectFromString(history, typeof(Connection), false);
            }
            catch (Exception ex)
            {
                // Decrypt and deserialize failures are logged silently, and the caller sees a
                // plain null, the same as for a missing row.
                LogManager.LogSilentError(ex);
                return null;
            }
        }

        /// <summary>
        /// Gives the distinct group names for filter lists. There is no offline check or try block
        /// here, so database errors reach the caller.
        /// </summary>
        public override string[] GetGroupNames(ConnectionEngine engine)
        {
            return this.DataSource.GetDataStrings("SELECT DISTINCT [GroupName] FROM ConnectionLog");
        }

        /// <summary>
        /// Lists every history version of one connection. The Data column is left out, so the list
        /// stays light, and one version's content is loaded on demand with
        /// GetConnectionFromHistory.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionHistoryEntity[0];

            // The parameter is bound to the single "?" in the query below.
            var connectionIDParam = this.DataSource.CreateParameter("@ConnectionID", connectionID);

            IDbDataParameter[] parameters = new List<IDbDataParameter>() { connectionIDParam }.ToArray();

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(this.DataSource.GetData("select HistoryType, ID, ConnectionID, ConnectionType, ConnectionSubType, GroupName, Name, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName from ConnectionHistory where ConnectionID = ?", parameters));
            }
            catch (Exception ex)
            {
                // A query failure is logged and looks to the caller the same as a connection with
                // no history: an empty array.
                LogManager.LogError(ex);
                return new ConnectionHistoryEntity[0];
            }
        }

        /// <summary>
        /// Lists the history rows whose HistoryType is 'D', which the delete methods here treat as
        /// the marker for a deleted connection.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionHistoryEntity[0];

            // The value 'D' is passed as a parameter rather than written into the SQL text, unlike
            // in the delete statements.
            var historyTypeParam = this.DataSource.CreateParameter("@HistoryType", "D");

            IDbDataParameter[] parameters = new List<IDbDataParameter>() { historyTypeParam }.ToArray();

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(this.DataSource.GetData("select HistoryType, ID, ConnectionID, ConnectionType, ConnectionSubType, GroupName, Name, CreationDate, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName from ConnectionHistory where HistoryType = ?", parameters));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionHistoryEntity[0];
            }
        }

        /// <summary>
        /// Builds a WHERE clause from every filter field that has a value and returns the matching
        /// log rows, newest first. A filter with no fields set gives an empty result, not the whole
        /// table. A null filter throws, because filter is read before the try block.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[0];

            var where = new List<string>();
            var parameters = new List<IDbDataParameter>();

            // Each condition and its parameter are added together, so the "?" markers and the
            // parameter list stay in the same order. Adding a condition without its parameter, or
            // in a different place, would shift every later binding.
            if (filter.ConnectionID.HasValue)
            {
                where.Add("ConnectionID = ?");
                parameters.Add(this.DataSource.CreateParameter("@ConnectionID", filter.ConnectionID.Value));
            }
            if (filter.StartDate.HasValue)
            {
                where.Add("StartDateTime >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTime", filter.StartDate.Value));
            }
            // The end bound is also checked against StartDateTime, so the range selects sessions
            // that started within it. A session that started before StartDate and ran into the
            // range is left out.
            if (filter.EndDate.HasValue)
            {
                where.Add("StartDateTime <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTime", filter.EndDate.Value));
            }
            // The local and UTC ranges are separate conditions. Setting both narrows the result to
            // rows that satisfy all four bounds.
            if (filter.StartDateUTC.HasValue)
            {
                where.Add("StartDateTimeUTC >= ?");
                parameters.Add(this.DataSource.CreateParameter("@StartDateTimeUTC", filter.StartDateUTC.Value));
            }
            if (filter.EndDateUTC.HasValue)
            {
                where.Add("StartDateTimeUTC <= ?");
                parameters.Add(this.DataSource.CreateParameter("@EndDateTimeUTC", filter.EndDateUTC.Value));
            }
            // Text-identity fields (user, machine, connection, logged user) match exactly. The
            // free-text fields further down use LIKE.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                where.Add("UserName = ?");
                parameters.Add(this.DataSource.CreateParameter("@UserName", filter.UserName));
            }
            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                where.Add("MachineName = ?");
                parameters.Add(this.DataSource.CreateParameter("@MachineName", filter.MachineName));
            }
            if (!string.IsNullOrEmpty(filter.ConnectionName))
            {
                where.Add("ConnectionName = ?");
                parameters.Add(this.DataSource.CreateParameter("@ConnectionName", filter.ConnectionName));
            }
            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                where.Add("LoggedUserName = ?");
                parameters.Add(this.DataSource.CreateParameter("@LoggedUserName", filter.LoggedUserName));
            }
            // Group, message, comment, prompt and close-prompt values go through LikeEscapeString
            // before they are used with LIKE.
            if (!string.IsNullOrEmpty(filter.GroupName))
            {
                where.Add("GroupName like ?");
                parameters.Add(this.DataSource.CreateParameter("@GroupName", LikeEscapeString(filter.GroupName)));
            }
            if (!string.IsNullOrEmpty(filter.Message))
            {
                where.Add("Message like ?");
                parameters.Add(this.DataSource.CreateParameter("@Message", LikeEscapeString(filter.Message)));
            }
            if (!string.IsNullOrEmpty(filter.Comment))
            {
                where.Add("Comment like ?");
                parameters.Add(this.DataSource.CreateParameter("@Comment", LikeEscapeString(filter.Comment)));
            }
            if (!string.IsNullOrEmpty(filter.Prompt))
            {
                where.Add("Prompt like ?");
                parameters.Add(this.DataSource.CreateParameter("@Prompt", LikeEscapeString(filter.Prompt)));
            }
            if (!string.IsNullOrEmpty(filter.ClosePrompt))
            {
                where.Add("ClosePrompt like ?");
                parameters.Add(this.DataSource.CreateParameter("@ClosePrompt", LikeEscapeString(filter.ClosePrompt)));
            }

            try
            {
                // No condition means no WHERE clause could be built, so the method returns an
                // empty result instead of reading every row.
                if (where.Count == 0)
                    return new ConnectionLogEntity[0];

                // Rows pass through ToConnectionLogEntities, so a non-administrator only sees rows
                // logged under their own logged user name.
                return this.ToConnectionLogEntities(this.DataSource.GetData($"SELECT * From ConnectionLog WHERE {DatabaseConnectionDataSource.BuildPredicates(where)} ORDER BY StartDateTime DESC", parameters.ToArray()));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Distinct machine names from the log. Like the other name lists, it has no offline check
        /// and lets database errors through.
        /// </summary>
        public override string[] GetMachineNames(ConnectionEngine engine)
        {
            return this.DataSource.GetDataStrings("SELECT DISTINCT [MachineName] FROM ConnectionLog");
        }

        /// <summary>
        /// Finds log rows for one connection that were opened with close tracking and never closed.
        /// Such a row has SupportClose = 1, no EndDateTime and no ManualEndDateTime, and started
        /// after the start of the day seven days ago. Older open rows are never returned.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[0];
            // The parameter order follows the "?" markers: MessageType, ConnectionID, then the
            // start-time lower bound.
            var sqlParams = new IDbDataParameter[] {
                this.DataSource.CreateParameter("@MessageType", 4),
                this.DataSource.CreateParameter("@ConnectionID", connectionID),
                this.DataSource.CreateParameter("@StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };
            try
            {
                return this.ToConnectionLogEntities(this.DataSource.GetData("SELECT * From ConnectionLog WHERE SupportClose = 1 AND MessageType = ? AND ConnectionID = ? AND EndDateTime is null AND ManualEndDateTime is null AND StartDateTime > ? ORDER BY StartDateTime DESC", sqlParams));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Same open-session query as GetOpenedConnectionInfo but for every connection. When
        /// offline it returns an empty array, but when the query fails it returns null, so callers
        /// must handle both.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[0];
            var sqlParams = new IDbDataParameter[] {
                this.DataSource.CreateParameter("@MessageType", 4),
                this.DataSource.CreateParameter("@StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };
            try
            {
                return this.ToConnectionLogEntities(this.DataSource.GetData(@"SELECT * From ConnectionLog WHERE SupportClose = 1 AND MessageType = ? AND EndDateTime is null AND ManualEndDateTime is null AND StartDateTime > ? ORDER BY StartDateTime DESC", sqlParams));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the LogMessage table using a filter made from category, message type, user name,
        /// text and a date range. Unlike the other queries here, it uses named "@" parameters and
        /// has no offline check or try block, so errors reach the caller. A null filter returns an
        /// empty array, while a filter with no fields set returns every row.
        /// </summary>
        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            if (filter == null)
                return new LogMessageEntity[0];

            var where = new List<string>();
            var parameters = new List<IDbDataParameter>();

            if (filter.Category.HasValue)
            {
                where.Add("(category = @category)");

                var param = this.DataSource.CreateParameter("@category", SqlDbType.Int);
                param.Value = filter.Category.Value;
                parameters.Add(param);
            }

            if (filter.MessageType.HasValue)
            {
                where.Add("(messageType = @messageType)");

                var param = this.DataSource.CreateParameter("@messageType", SqlDbType.Int);
                param.Value = filter.MessageType.Value;
                parameters.Add(param);
            }

            // The user name match is a LIKE. A value without any '%' is wrapped as a substring
            // match, so "admin" becomes "%admin%". A value that already contains '%' is used as
            // given, so the caller controls the pattern.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                where.Add("(UserName like @UserName)");

                var param = this.DataSource.CreateParameter("@UserName", SqlDbType.NVarChar);
                var userName = filter.UserName;
                if (!userName.Contains('%'))
                {
                    if (!userName.StartsWith('%'))
                        userName = "%" + userName;
                    if (!userName.EndsWith('%'))
                        userName = userName + "%";
                }
                param.Value = userName;
                parameters.Add(param);
            }

            if (!string.IsNullOrEmpty(filter.Text))
            {
                where.Add("(Message like @text or Title like @text)");

                var param = this.DataSource.CreateParameter("@text", SqlDbType.NVarChar);
                var text = filter.Text;
                // Same wrapping rule as for the user name: a plain "error" becomes "%error%",
                // while "err%" is left unchanged.
                if (!text.Contains('%'))
                {
                    if (!text.StartsWith('%'))
                        text = "%" + text;
                    if (!text.EndsWith('%'))
                        text = text + "%";
                }
                param.Value = text;
                parameters.Add(param);
            }

            if (filter.FromDate.HasValue)
            {
                // With both bounds, the end is pushed to the last millisecond of ToDate's day. For
                // example, a ToDate at midnight becomes 23:59:59.999 of that same day, so BETWEEN
                // includes the whole day.
                if (filter.ToDate.HasValue)
                {
                    where.Add($"(CreationDate between @fromDate and @toDate)");

                    var fromDateParam = this.DataSource.CreateParameter("@fromDate", SqlDbType.DateTime);
                    fromDateParam.Value = filter.FromDate.Value;
                    parameters.Add(fromDateParam);

                    var toDateParam = this.DataSource.CreateParameter("@toDate", SqlDbType.DateTime);
                    toDateParam.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                    parameters.Add(toDateParam);
                }
                else
                {
                    where.Add($"(CreationDate >= @fromDate)");

                    var fromDateParam = this.DataSource.CreateParameter("@fromDate", SqlDbType.DateTime);
                    fromDateParam.Value = filter.FromDate.Value;
                    parameters.Add(fromDateParam);
                }
            }
            else if (filter.ToDate.HasValue)
            {
                where.Add($"(CreationDate <= @toDate)");

                var toDateParam = this.DataSource.CreateParameter("@toDate", SqlDbType.DateTime);
                toDateParam.Value = filter.ToDate.Value;
                parameters.Add(toDateParam);
            }

            var sql = "SELECT * From LogMessage";
            if (where.Count > 0)
            {
                // Aggregate joins the conditions with " and ". For example, the category and text
                // conditions give "(category = @category) and (Message like @text or Title like
                // @text)". It is only called when the list is not empty, because Aggregate throws
                // on an empty sequence.
                sql = $"{sql} where {where.Aggregate((current, next) => current + " and " + next)}";
            }

            return ToLogMessageEntities(this.DataSource.GetData(sql, parameters.ToArray()));
        }

        /// <summary>
        /// Distinct Windows user names from the log, with no offline check or error handling.
        /// </summary>
        public override string[] GetUserNames(ConnectionEngine engine)
        {
            return this.DataSource.GetDataStrings("SELECT DISTINCT [UserName] FROM ConnectionLog");
        }

        /// <summary>
        /// Closes an existing log row identified by info.ResultID, the same ID the
        /// connection-opened InsertLog overload wrote. ResultID is parsed with new Guid before the
        /// try block, so a missing or malformed value throws straight to the caller.
        /// </summary>
        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            // With CloseMode None, the manual end time and closed-by columns are written as
            // database nulls. Any other mode records EndDateTime as the manual end and the current
            // Windows user as the person who closed it.
            object manualTime = DBNull.Value, closeBy = DBNull.Value;
            if (info.CloseMode != LogConnectionClosedMode.None)
            {
                manualTime = info.EndDateTime;
                closeBy = SecurityManager.CurrentWindowsUserName;
            }

            // The order must match the SET list and then the WHERE: seven column values followed
            // by the row ID.
            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                this.DataSource.CreateParameter("@ManualEndDateTime", manualTime),
                this.DataSource.CreateParameter("@ManualClosedBy", closeBy),
                this.DataSource.CreateParameter("@CloseMode", info.CloseMode),
                this.DataSource.CreateParameter("@ClosePrompt", info.ClosePrompt),
                this.DataSource.CreateParameter("@ActiveTime", info.ActiveTime),
                this.DataSource.CreateParameter("@ID", new Guid(info.ResultID))
            };

            try
            {
                this.DataSource.ExecuteNonQuery(@"UPDATE ConnectionLog SET 
  [EndDateTime] = ?, 
  [EndDateTimeUTC] = ?, 
  [ManualEndDateTime] = ?, 
  [ManualClosedBy] = ?, 
  [CloseMode] = ?,
  [ClosePrompt] = ?,
  [ActiveTime] = ?
WHERE [ID] = ?", parameters);
            }
            catch (Exception ex)
            {
                // HandleException only decides whether the error is also logged. The exception is
                // rethrown in both cases.
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Updates only the status, comment and close prompt of the row with connectionLog.ID.
        /// Unlike the insert and close methods, it logs errors silently and never rethrows.
        /// </summary>
        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            if (OfflineManager.IsOffline || connectionLog == null)
                return;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@Status", connectionLog.Status),
                this.DataSource.CreateParameter("@Comment", connectionLog.Comment),
                this.DataSource.CreateParameter("@ClosePrompt", connectionLog.ClosePrompt),
                this.DataSource.CreateParameter("@ID", connectionLog.ID)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(@"UPDATE ConnectionLog SET 
  [Status] = ?, 
  [Comment] = ?, 
  [ClosePrompt] = ? 
WHERE [ID] = ?", parameters);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Writes a general connection log row whose message type is chosen by the caller. When
        /// logConnectionUsername is false, the connection user name column gets an empty string
        /// instead of the host user name. SupportClose is false, so the open-session queries never
        /// return rows written here.
        /// </summary>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage, bool logConnectionUsername = true)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            // GetHostUserName is only called when the user name is wanted. Otherwise it is
            // skipped.
            var connectionHostname = logConnectionUsername ? ConnectionTypeManager.GetHostUserName(connection) : string.Empty;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", connectionLogMessage),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection))),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(connectionHostname)),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                this.DataSource.CreateParameter("@GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", connection.GetHostExpanded()),
                this.DataSource.CreateParameter("@Application", ApplicationManager.ApplicationName),
                this.DataSource.CreateParameter("@Version", ApplicationManager.Version),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@TargetName", DBNull.Value),
                this.DataSource.CreateParameter("@TargetID", DBNull.Value),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes a VPN-closed row. Both start and end times come from info, and the message type
        /// is always VPNClosed. The connection is used without a null check, so a null Connection
        /// throws before the insert.
        /// </summary>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNClosed),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection))),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection))),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                this.DataSource.CreateParameter("@GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", connection.GetHostExpanded()),
                this.DataSource.CreateParameter("@Application", ApplicationManager.ApplicationName),
                this.DataSource.CreateParameter("@Version", ApplicationManager.Version),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@TargetName", DBNull.Value),
                this.DataSource.CreateParameter("@TargetID", DBNull.Value),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes a VPN-opened row. The end times are left null, and close tracking stays off, so
        /// this row never shows up as an open session.
        /// </summary>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNOpened),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection))),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection))),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", connection.GetHostExpanded()),
                this.DataSource.CreateParameter("@Application", ApplicationManager.ApplicationName),
                this.DataSource.CreateParameter("@Version", ApplicationManager.Version),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@TargetName", DBNull.Value),
                this.DataSource.CreateParameter("@TargetID", DBNull.Value),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes the row for a connection being opened. It is the only insert here that takes its
        /// row ID from info.ResultID, its SupportClose flag from info, and its prompt, ticket
        /// number, open mode and embedded flag from info. A later LogConnectionClosed with the same
        /// ResultID fills in the end fields of this row.
        /// </summary>
        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            // A null connection skips logging without an error, unlike the other overloads, which
            // dereference the connection directly.
            if (info.Connection == null)
                return;

            var connection = info.Connection;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", info.ResultID),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.Opened),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection))),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.ConnectionUserName, 256)),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName)),
                this.DataSource.CreateParameter("@Prompt", ToDBString(info.Prompt)),
                this.DataSource.CreateParameter("@TicketNumber", ToDBString(info.TicketNumber)),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", info.SupportClose),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", (int)info.OpenConnectionMode),
                this.DataSource.CreateParameter("@HostName", connection.GetHostExpanded()),
                this.DataSource.CreateParameter("@Application", ApplicationManager.ApplicationName),
                this.DataSource.CreateParameter("@Version", ApplicationManager.Version),
                this.DataSource.CreateParameter("@IsEmbedded", info.IsEmbedded),
                this.DataSource.CreateParameter("@TargetName", DBNull.Value),
                this.DataSource.CreateParameter("@TargetID", DBNull.Value),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes an administration audit row that is not tied to any connection, so every
        /// connection, group and host column is null. The message type comes from info.LogMessage.
        /// </summary>
        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            // When a name is given it is added to the message in brackets. For example, Message
            // "Deleted" with Name "Prod" is stored as "Deleted [Prod]". An empty name adds
            // nothing.
            string name = !string.IsNullOrEmpty(info.Name) ? " [" + info.Name + "]" : string.Empty;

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
                this.DataSource.CreateParameter("@ConnectionUserName", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", DBNull.Value),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName, 256)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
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
                this.DataSource.CreateParameter("@TargetName", DBNull.Value),
                this.DataSource.CreateParameter("@TargetID", DBNull.Value),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes a row for a macro, script or tool run against a connection, using the
        /// ExtensionScriptExecuted message type. The optional target is recorded by its name with
        /// host and by its ID.
        /// </summary>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", Guid.NewGuid()),
                this.DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                this.DataSource.CreateParameter("@MachineName", ToDBString(Environment.MachineName)),
                this.DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                this.DataSource.CreateParameter("@MessageType", ConnectionLogMessage.ExtensionScriptExecuted),
                this.DataSource.CreateParameter("@ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection))),
                this.DataSource.CreateParameter("@ConnectionTypeName", ToDBString(connection.ConnectionTypeName)),
                this.DataSource.CreateParameter("@ConnectionID", connection.ID),
                this.DataSource.CreateParameter("@ConnectionUserName", ToDBString(ConnectionTypeManager.GetHostUserName(info.Connection))),
                this.DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                this.DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                this.DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                this.DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                this.DataSource.CreateParameter("@GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                this.DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                this.DataSource.CreateParameter("@LoggedUserName", ToDBString(this.DataSource.Context.User.CurrentLoggedUserName)),
                this.DataSource.CreateParameter("@Prompt", DBNull.Value),
                this.DataSource.CreateParameter("@TicketNumber", DBNull.Value),
                this.DataSource.CreateParameter("@Cost", DBNull.Value),
                this.DataSource.CreateParameter("@Data", DBNull.Value),
                this.DataSource.CreateParameter("@UserInfoID", ToDBString(this.Context.User.UserID)),
                this.DataSource.CreateParameter("@SupportClose", false),
                this.DataSource.CreateParameter("@CloseMode", DBNull.Value),
                this.DataSource.CreateParameter("@OpenMode", DBNull.Value),
                this.DataSource.CreateParameter("@HostName", connection.GetHostExpanded()),
                this.DataSource.CreateParameter("@Application", ApplicationManager.ApplicationName),
                this.DataSource.CreateParameter("@Version", ApplicationManager.Version),
                this.DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                this.DataSource.CreateParameter("@TargetName", ToDBString(GetConnectionNameWithHost(info.Target))),
                this.DataSource.CreateParameter("@TargetID", info.Target?.ID)
            };

            try
            {
                this.DataSource.ExecuteNonQuery(SQL_INSERT, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                {
                    LogManager.LogSilentError(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Deletes every history row that does not mark a deletion and was modified on or before
        /// the date. It leaves the 'D' rows, so GetHistoryDeleted still lists deleted connections
        /// afterwards. A null date deletes nothing and returns false.
        /// </summary>
        private bool InternalDeleteEntryHistory(DateTime? date = null)
        {
            if (OfflineManager.IsOffline)
                return false;

            if (!date.HasValue)
                return false;

            // The connection is opened here and owns the transaction. Both statements run on that
            // transaction, so the delete and the cache-ID change commit or roll back together.
            using (var myCnn = this.DataSource.CreateDbConnection())
            {
                myCnn.Open();
                var transaction = myCnn.BeginTransaction();
                try
                {
                    // The "!=" condition keeps rows with HistoryType 'D', so pruning old versions
                    // never erases the record that a connection was deleted.
                    this.DataSource.ExecuteNonQuery("delete from ConnectionHistory where HistoryType != 'D' and ModifiedDate <= ?", transaction, new[] { this.DataSource.CreateParameter("@ModifiedDate", date) });
                    // wake up synchronization
                    this.DataSource.ExecuteNonQuery("UPDATE DatabaseInfo SET ConnectionCacheID = randomblob(16)", transaction);
                    // Commit happens only after both statements succeed. If either one throws, the
                    // catch below rolls back, so the cache ID never changes without the delete.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    this.DataSource.Rollback(transaction);
                    LogManager.LogDebug(ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one DELETE on ConnectionHistory from the arguments given. No arguments removes
        /// all deletion markers and every other version of those deleted connections. A connection
        /// ID limits the delete to that connection, further narrowed by a history ID. A date alone
        /// limits the cleanup of deleted connections to rows modified on or before it.
        /// </summary>
        private bool InternalDeleteHistory(Guid? connectionID, int? historyID, DateTime? date = null)
        {
            if (OfflineManager.IsOffline)
                return false;

            using (var myCnn = this.DataSource.CreateDbConnection())
            {
                myCnn.Open();
                var transaction = myCnn.BeginTransaction();
                try
                {
                    var parameters = new List<IDbDataParameter>();
                    var sql = "delete from ConnectionHistory";

                    // Each condition is added after the current separator, which starts as " where
                    // " and becomes " and " once a condition has been added, so the clause stays
                    // valid whichever arguments are present.
                    var separator = " where ";
                    // Full cleanup: the main DELETE is limited to the 'D' marker rows, and the
                    // statement just below first removes the other versions of those connections.
                    // That statement must run first, because it finds the deleted connections
                    // through the very markers the main DELETE removes.
                    if (!connectionID.HasValue && !historyID.HasValue && !date.HasValue)
                    {
                        sql += separator;
                        sql += "HistoryType = 'D'";
                        separator = " and ";

                        // A failure of this cascade step is logged and does not stop the main
                        // delete of the markers.
                        try
                        {
                            this.DataSource.ExecuteNonQuery("delete from ConnectionHistory where HistoryType != 'D' and ConnectionID in (select chD.ConnectionID from ConnectionHistory chD where chD.HistoryType = 'D')", transaction);
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentError(ex);
                        }
                    }

                    // A connection ID alone deletes every row of that connection, including its
                    // 'D' marker.
                    if (connectionID.HasValue)
                    {
                        sql += separator;
                        sql += "ConnectionID = ?";
                        separator = " and ";
                        parameters.Add(this.DataSource.CreateParameter("@ConnectionID", connectionID.Value));
                    }

                    if (historyID.HasValue)
                    {
                        sql += separator;
                        sql += "ID = ?";
                        parameters.Add(this.DataSource.CreateParameter("@ID", historyID.Value));
                    }

                    // With a date but no connection, only the markers modified on or before the
                    // date are removed, and the cascade statement below first removes those
                    // connections' other versions up to the same date.
                    if (date.HasValue)
                    {
                        if (!connectionID.HasValue)
                        {
                            sql += separator;
                            sql += "HistoryType = 'D'";
                            separator = " and ";

                            try
                            {
                                // This statement runs before the main DELETE for the same reason
                                // as in the full cleanup: it needs the 'D' markers to still exist
                                // so it can find the deleted connections.
                                this.DataSource.ExecuteNonQuery("delete from ConnectionHistory where HistoryType != 'D' and ConnectionID in (select chD.ConnectionID from ConnectionHistory chD where chD.HistoryType = 'D') and ModifiedDate <= ?", transaction, new[] { this.DataSource.CreateParameter("@ModifiedDate", date.Value) });
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogSilentError(ex);
                            }
                        }

                        // The date bound is added whenever a date is given, including after a
                        // connection ID, so "ConnectionID = ? and ModifiedDate <= ?" keeps only
                        // that connection's older versions.
                        sql += separator;
                        sql += "ModifiedDate <= ?";
                        parameters.Add(this.DataSource.CreateParameter("@ModifiedDate", date.Value));
                    }

                    try
                    {
                        // wake up synchronization
                        this.DataSource.ExecuteNonQuery("UPDATE DatabaseInfo SET ConnectionCacheID = randomblob(16)", transaction);
                        this.DataSource.ExecuteNonQuery(sql, transaction, parameters.ToArray());
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure of the cache update, the delete or the commit is logged here
                        // and returns false. Rollback is only called from the outer catch, which
                        // handles failures while the statement is being built.
                        LogManager.LogSilentError(ex);
                        return false;
                    }
                }
                catch
                {
                    this.DataSource.Rollback(transaction);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts log rows and applies a visibility filter: administrators keep every row, and
        /// other users keep only rows whose LoggedUserName equals their current logged user name.
        /// Every log read in this class goes through this method, so they all apply the same rule.
        /// </summary>
        private ConnectionLogEntity[] ToConnectionLogEntities(DataTable dataTable)
        {
            return LogConverterHelper.ToConnectionLogEntities(dataTable, connectionLogEntity => this.Context.IsAdministrator || connectionLogEntity?.LoggedUserName == this.Context.User.CurrentLoggedUserName);
        }
    }
}
