/*
 * Serves connection history, activity logs and open-session tracking for a Hub-backed data source
 * by forwarding each request to DaldevelHubDataSourceManager, keyed by the parent's ID and usually
 * a vault ID taken from the connection, engine or filter. Most operations first return an empty
 * value (empty array, null, false, 0 or nothing) when the parent is offline. Most wrap the remote
 * call so that any exception is passed to the parent's IHubExceptionHandler and the same empty
 * value is returned. Connection-scoped reads resolve the connection through the parent engine
 * before any remote call. Log queries are filtered on the client with PassesFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using LogManager = Daldevel.RemoteDesktopManager.Managers.LogManager;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The flag overrides report which history features this source offers: resurrect, revert,
    /// version history and both closed-flag modes are on, while log deletion, log comments,
    /// per-user settings logs, version deletion, all-entries cleanup and cross-vault opened
    /// connections are off.
    /// </summary>
    public class HubLogSubDataSource : LogSubDataSource
    {
        /// <summary>
        /// Can the history supports user resurrect entries
        /// </summary>
        public override bool IsCustomResurrectSupported => true;

        /// <summary>
        /// Can the history supports user prompted revert entries
        /// </summary>
        public override bool IsCustomRevertSupported => true;

        /// <summary>
        /// Can the history supports the DeleteLog
        /// </summary>
        public override bool IsDeleteLogSupported => false;

        /// <summary>
        /// Can the log entries be flagged as closed by the delegator
        /// </summary>
        public override bool IsFlagAsClosedAutomaticallySupported => true;

        /// <summary>
        /// Can the log entries be flagged as closed by user
        /// </summary>
        public override bool IsFlagAsClosedPermissionSupported => true;

        /// <summary>
        /// Can the logs return all workstation opened connection
        /// </summary>
        public override bool IsGetOpenedConnectionsFromAllVaultsSupported => false;

        /// <summary>
        /// Is the DeleteAllEntries will cleanup all entries or only matching the current user entries
        /// </summary>
        public override bool IsHistoryCleanUpOnAllEntriesSupported => false;

        /// <summary>
        /// Can the history supports InsertLogComment
        /// </summary>
        public override bool IsInsertLogCommentSupported => false;

        /// <summary>
        /// Hub Personal data sources report this sub data source as unsupported.
        /// </summary>
        public override bool IsSupported => !this.DataSource.IsHubPersonal;

        /// <summary>
        /// Can the UserSpecificSettings supports logs
        /// </summary>
        public override bool IsUserSpecificSettingsLogsSupported => false;

        /// <summary>
        /// Can the history supports delete
        /// </summary>
        public override bool IsVersionHistoryDeleteSupported => false;

        /// <summary>
        /// Version history is supported
        /// </summary>
        public override bool IsVersionHistorySupported => true;

        /// <summary>
        /// The 'as' cast yields null when the parent is not a HubConnectionDataSource, so members
        /// that read DataSource rely on the parent being that type.
        /// </summary>
        protected HubConnectionDataSource DataSource => this.Parent as HubConnectionDataSource;

        /// <summary>
        /// Delete from the history the deleted entries
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override bool DeleteHistory(ConnectionEngine engine, DeleteHistoryFilter filter)
        {
            if (Parent.IsOffline)
            {
                return false;
            }

            try
            {
                // Clears the deleted entries of the vault named by the parent's own RepositoryID,
                // and returns the manager's success flag as the result.
                return DaldevelHubDataSourceManager.ClearAllDeletedEntries(this.Parent.ID, this.Parent.RepositoryID.ToGuid());
            }
            catch (Exception e)
            {
                // Any failure is forwarded to the parent's handler and reported as false, the same
                // as the offline case.
                this.HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the connection with the history
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="historyID"></param>
        /// <param name="historyUuid"></param>
        /// <returns></returns>
        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (Parent.IsOffline)
            {
                return null;
            }

            // The connection is needed only for its RepositoryID, which selects the vault to
            // query; an ID the engine does not know returns null without a remote call.
            Connection connection = this.GetConnectionFromID(connectionID);

            if (connection == null)
            {
                return null;
            }

            Guid sourceId = this.Parent.ID;
            // Parsed before the try block, so a RepositoryID that is not a GUID raises
            // FormatException to the caller instead of going through HandleException.
            Guid repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                ConnectionHistoryEntity connectionHistoryEntity = DaldevelHubDataSourceManager
                    .GetConnectionHistory(sourceId, repositoryId, connectionID, historyID);
                // The stored Data string is deserialized into a Connection, then its RepositoryID
                // is overwritten with the history row's vault so the copy points at the vault that
                // row belongs to.
                Connection connectionFromHistory = (Connection)SerializationManager.LoadObjectFromString(connectionHistoryEntity.Data, typeof(Connection), false);
                connectionFromHistory.RepositoryID = connectionHistoryEntity.RepositoryID.ToString();
                return connectionFromHistory;
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// Returns all logs of one connection read from the lastTick position, filtered with
        /// PassesFilter and sorted newest first; every failure path returns an empty array, never
        /// null.
        /// </summary>
        public ConnectionLogEntity[] GetConnectionLogs(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid sourceId = this.Parent.ID;
            // ConnectionID is nullable; with no connection in the filter there is nothing to query
            // and an empty array is returned.
            if (filter.ConnectionID is not { } connectionId)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Connection connection = this.GetConnectionFromID(connectionId);
            if (connection == null)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                var connectionLogEntities = DaldevelHubDataSourceManager.GetConnectionLogs(
                    sourceId,
                    repositoryId,
                    connectionId,
                    connection,
                    lastTick);

                List<ConnectionLogEntity> result = new();

                // Entries without a StartDateTime sort as default(DateTime), which is
                // DateTime.MinValue, so they come last; a log started at 10:00 comes before one
                // started at 09:00, and both come before one with no start time.
                result.AddRange(
                    connectionLogEntities
                        .Where(l => PassesFilter(l, filter))
                        .OrderByDescending(l => l.StartDateTime ?? default));

                return result.ToArray();
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return Array.Empty<ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// Returns one page of logs as the manager sorts it, with a hasMore flag and the tick to
        /// pass back for the next page; on offline or failure it returns hasMore false and an empty
        /// tick, so a caller that loops while hasMore is true stops. Unlike GetRepositoryLogsBatch,
        /// this page is not passed through PassesFilter.
        /// </summary>
        public (ConnectionLogEntity[], bool hasMore, string lastTick) GetConnectionLogsBatch(
           Connection connection,
           DateTime? startTime,
           DateTime? endTime,
           string lastTick)
        {
            if (Parent.IsOffline)
            {
                return (Array.Empty<ConnectionLogEntity>(),false,string.Empty);
            }
            
            try
            {
                // Here the parse sits inside the try, so a malformed RepositoryID is handled by
                // HandleException and gives an empty page.
                Guid repositoryId = Guid.Parse(connection.RepositoryID);
                return DaldevelHubDataSourceManager.GetSortedEntryLogs(
                    Parent.ID, 
                    repositoryId,
                    connection.ID,
                    connection, 
                    startTime,
                    endTime, 
                    lastTick);
            }
            catch (Exception e)
            {
               this.HandleException(e);
               return (Array.Empty<ConnectionLogEntity>(),false,string.Empty);
            }
        }

        /// <summary>
        /// Fetches the history for the given connection
        /// </summary>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            // Returns null rather than an empty array when offline, unknown or failing, so callers
            // must check for null.
            if (Parent.IsOffline)
            {
                return null;
            }

            Connection connection = this.GetConnectionFromID(connectionID);

            if (connection == null)
            {
                return null;
            }

            Guid sourceId = this.Parent.ID;
            Guid repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetConnectionHistories(sourceId, repositoryId, connectionID);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// Return all delete entries
        /// </summary>
        /// <param name="engine"></param>
        /// <returns></returns>
        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<ConnectionHistoryEntity>();
            }

            Guid sourceId = this.Parent.ID;
            // The vault comes from the engine's RepositoryID, parsed inside the try, so a
            // malformed value goes to HandleException.
            Guid vaultId = Guid.Parse(engine.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetDeletedEntries(sourceId, vaultId);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return Array.Empty<ConnectionHistoryEntity>();
            }
        }

        /// <summary>
        /// Returns an empty array for any filter; log reads in this class go through
        /// GetConnectionLogs, GetRepositoryLogs and their batch forms.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return Array.Empty<ConnectionLogEntity>();
        }

        /// <summary>
        /// Get the opened with ConnectionLogEntity not null for a connection ID
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
        {
            if (Parent.IsOffline)
            {
                return null;
            }

            // Like GetHistory, an offline parent, unknown connection or failure gives null, not an
            // empty array.
            Connection connection = this.GetConnectionFromID(connectionID);
            if (connection == null)
            {
                return null;
            }

            Guid sourceId = this.Parent.ID;
            Guid repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                // The three-argument overload limits the open sessions to this one connection in
                // its own vault.
                return DaldevelHubDataSourceManager.GetOpenedConnections(sourceId, repositoryId, connectionID);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// Get the opened with ConnectionLogEntity not null
        /// </summary>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid sourceId = this.Parent.ID;
            // Uses the ToGuid extension here, whereas other methods use Guid.Parse.
            Guid vaultId = engine.RepositoryID.ToGuid();
            try
            {
                return DaldevelHubDataSourceManager.GetOpenedConnections(sourceId, vaultId);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return Array.Empty<ConnectionLogEntity>();
            }
        }

        public override ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid sourceId = this.Parent.ID;
            try
            {
                // Only the source ID is passed, so the query is not limited to one vault.
                return DaldevelHubDataSourceManager.GetOpenedConnections(sourceId);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return Array.Empty<ConnectionLogEntity>();
            }
        }

        public ConnectionLogEntity[] GetRepositoryLogs(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid sourceId = this.Parent.ID;

            // A filter without a RepositoryID gives an empty array; otherwise the ID is parsed
            // before the try, so a malformed value throws to the caller.
            if (string.IsNullOrEmpty(filter.RepositoryID))
            {
                return Array.Empty<ConnectionLogEntity>();
            }

            Guid repositoryId = Guid.Parse(filter.RepositoryID);

            try
            {
                IEnumerable<ConnectionLogEntity> logs =
                    DaldevelHubDataSourceManager.GetVaultLogs(sourceId,repositoryId, lastTick);
                var vaultLogsSorted = new List<ConnectionLogEntity>();
                // Entries with no start time sort as DateTime.MinValue and end up last, the same
                // order GetConnectionLogs uses.
                vaultLogsSorted.AddRange(logs.Where(l => PassesFilter(l, filter))
                    .OrderByDescending(l => l.StartDateTime ?? DateTime.MinValue));

                return vaultLogsSorted.ToArray();
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return Array.Empty<ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// The page is fetched with the filter's local start and end dates, and PassesFilter then
        /// runs on it. A page can therefore hold fewer entries than the server sent: if it sent 50
        /// and 10 fail the message filter, 40 are returned, and hasMore can be true while the page
        /// is empty.
        /// </summary>
        public (ConnectionLogEntity[] logs, bool hasMore, string lastTick) GetRepositoryLogsBatch(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline)
            {
                return (Array.Empty<ConnectionLogEntity>(), false, string.Empty);
            }

            try
            {
                var (logs, hasMore, responseTick) = DaldevelHubDataSourceManager.GetSortedVaultLogs(
                    Parent.ID,
                    filter.RepositoryID.ToGuid(),
                    filter.StartDate,
                    filter.EndDate,
                    lastTick);

                return (logs
                    .Where(l=>PassesFilter(l,filter))
                    .ToArray(),hasMore,responseTick);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return (Array.Empty<ConnectionLogEntity>(), false, string.Empty);
            }
        }

        /// <summary>
        /// Check if datasource has permission to see connection logs
        /// </summary>
        /// <returns></returns>
        public override bool HasAccess()
        {
            // When the current source is a private connection source, access is always granted.
            // Otherwise the answer comes from the vault permissions the manager has cached for the
            // parent's repository, and no offline check or try/catch is made.
            if (PrivateConnectionManager.IsCurrent)
            {
                return true;
            }
            var cachedVaultPermissions = DaldevelHubDataSourceManager.GetCachedVaultPermissions(Parent.ID, Parent.RepositoryID.ToGuid());

            return cachedVaultPermissions.ViewActivityLogs;
        }

        /// <summary>
        /// Persist log of a connection being closed
        /// </summary>
        /// <param name="log">Data used to record the information. May or may not be used.</param>
        public override void LogConnectionClosed(LogConnectionClosedInfo log)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            // Quick-connect and dynamic connections, and a missing connection, produce no closed
            // log.
            if (log.Connection == null || log.Connection.IsQuickConnect || log.Connection.IsDynamic)
            {
                return;
            }

            Guid sourceId = this.Parent.ID;
            Guid repositoryId = log.Connection.RepositoryID.ToGuid();
            Guid connectionId = log.Connection.ID;
            try
            {
                // The close log is written first, then the entry is marked closed; if
                // CloseConnection throws, MarkAsClosed is not called.
                DaldevelHubDataSourceManager.CloseConnection(sourceId, log);
                DaldevelHubDataSourceManager.MarkAsClosed(sourceId, repositoryId, connectionId);
            }
            catch (Exception e) when (e is ApiException exception && exception.IsLocked())
            {
                // A locked ApiException is only written to the application log and is not passed
                // to the parent's handler.
                LogManager.LogError(e);
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
        }

        /// <summary>
        /// end point for email sent notification
        /// </summary>
        /// <param name="info">Data used to record the information. May or may not be used.</param>
        public override void LogConnectionDaldevelSendEmailSent(LogConnectionDaldevelSendMessageSentInfo info)
        {
            // The ConnectionLogMessage passed here selects the email endpoint inside
            // LogDaldeVelend.
            this.LogDaldeVelend(info, ConnectionLogMessage.DaldevelSendEmailSent);
        }

        /// <summary>
        /// end point for send by link notification
        /// </summary>
        /// <param name="info">Data used to record the information. May or may not be used.</param>
        public override void LogConnectionDaldevelSendLinkCreated(LogConnectionDaldevelSendLinkCreatedInfo info)
        {
            // The DaldevelSendLinkCreated message selects the link endpoint inside LogDaldeVelend.
            this.LogDaldeVelend(info, ConnectionLogMessage.DaldevelSendLinkCreated);
        }

        /// <summary>
        /// Restores each deleted entry in turn and returns how many the manager confirmed. The
        /// whole loop shares one try, so an exception aborts it and returns 0: with three entries
        /// where the second throws, the result is 0 even though the first was restored.
        /// </summary>
        public override int ResurrectEntries(ConnectionHistoryEntity[] connectionsEntities)
        {
            if (Parent.IsOffline)
            {
                return 0;
            }

            Guid sourceId = this.Parent.ID;
            try
            {
                int totalSuccess = 0;
                foreach (ConnectionHistoryEntity history in connectionsEntities)
                {
                    // An entry without a RepositoryID is sent with Guid.Empty as its vault.
                    Guid repositoryId = history.RepositoryID ?? Guid.Empty;
                    if (DaldevelHubDataSourceManager.RestoreDeletedEntry(sourceId, repositoryId, history.ConnectionID))
                    {
                        totalSuccess++;
                    }
                }

                return totalSuccess;
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return 0;
            }
        }

        /// <summary>
        /// Without a RepositoryID nothing is restored. The restore call has no try/catch, so its
        /// exceptions reach the caller. history.ID names the version to restore.
        /// </summary>
        public override void RevertEntry(ConnectionHistoryEntity history)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            Guid sourceId = this.Parent.ID;
            if (history.RepositoryID == null)
            {
                return;
            }

            DaldevelHubDataSourceManager.RestoreEntry(sourceId, history.RepositoryID.Value,
                history.ConnectionID, history.ID);
        }

        /// <summary>
        /// Writes opened-connection logs and other log messages; DaldevelSend connections are
        /// skipped here.
        /// </summary>
        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            if (info.Connection == null || info.Connection.IsQuickConnect)
            {
                return;
            }

            // DaldevelSend entries are logged through LogDaldeVelend instead.
            if (info.Connection.ConnectionType == ConnectionType.DaldevelSend)
            {
                return;
            }

            Guid sourceId = this.Parent.ID;
            Guid repositoryId = info.Connection.RepositoryID.ToGuid();
            Guid connectionId = info.Connection.ID;
            // An ApiException that reports not found is swallowed without logging; any other
            // exception goes to HandleException.
            try
            {
                // For ConnectionOpened, the session log is opened first and then the entry is
                // marked running, unless the info asks to skip that step.
                if (info.ConnectionLogMessage.Equals(ConnectionLogMessage.ConnectionOpened))
                {
                    DaldevelHubDataSourceManager.OpenConnection(sourceId, info);
                    if (!info.SkipMarkAsRunning)
                    {
                        DaldevelHubDataSourceManager.MarkAsRunnning(sourceId, repositoryId, connectionId);
                    }
                }
                else
                {
                    // Other messages are sent only when they carry a ticket number or a prompt; a
                    // message with both empty is dropped.
                    if (!string.IsNullOrEmpty(info.TicketNumber) || !string.IsNullOrEmpty(info.Prompt))
                    {
                        DaldevelHubDataSourceManager.InsertLog(sourceId, repositoryId, connectionId, info);
                    }
                }
            }
            catch (Exception e) when (e is ApiException exception && exception.IsNotFound())
            {
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
        }

        /// <summary>
        /// Each criterion applies only when the filter sets it. The text matches use
        /// string.Contains, which is ordinal and case-sensitive. A date bound rejects a log only
        /// when the log has that date: with StartDate 2 and a log starting on day 1 it fails, but a
        /// log with no StartDateTime passes.
        /// </summary>
        private static bool PassesFilter(ConnectionLogEntity log, LogFilter filter)
        {
            if (!string.IsNullOrEmpty(filter.Message) && !log.Message.Contains(filter.Message))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(filter.UserName) && !log.Username.Contains(filter.UserName))
            {
                return false;
            }
            // The UTC and local bounds are checked separately, so a filter can set either pair or
            // both.
            if (filter.StartDateUTC != null && log.StartDateTimeUTC != null && log.StartDateTimeUTC < filter.StartDateUTC)
            {
                return false;
            }
            if (filter.EndDateUTC != null && log.EndDateTimeUTC != null && log.EndDateTimeUTC > filter.EndDateUTC)
            {
                return false;
            }
            if (filter.StartDate != null && log.StartDateTime != null && log.StartDateTime < filter.StartDate)
            {
                return false;
            }
            if (filter.EndDate != null && log.EndDateTime != null && log.EndDateTime > filter.EndDate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks the connection up in the parent engine; callers treat a null result as an unknown
        /// connection and return early.
        /// </summary>
        private Connection GetConnectionFromID(Guid connectionID)
        {
            return this.Parent.Engine.FindConnection(connectionID);
        }

        /// <summary>
        /// Does nothing when the parent does not implement IHubExceptionHandler, so the exception
        /// is silently dropped.
        /// </summary>
        private void HandleException(Exception e)
        {
            (this.Parent as IHubExceptionHandler)?.HandleException(e);
        }

        private void LogDaldeVelend(
            LogConnectionDaldevelSendBase info,
            ConnectionLogMessage connectionLogMessage)
        {
            // Unlike the other operations, this one also requires the parent to be logged in.
            if(this.Parent.IsOffline || !this.Parent.IsLogged)
            {
                return;
            }

            try
            {
                // Any message other than DaldevelSendLinkCreated is posted as an email log.
                if (connectionLogMessage == ConnectionLogMessage.DaldevelSendLinkCreated)
                {
                    DaldevelHubDataSourceManager.PostDaldevelSendLogByLink(this.Parent.ID, info);
                }
                else
                {
                    DaldevelHubDataSourceManager.PostDaldevelSendLogByEmail(this.Parent.ID, info);
                }
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
        }
    }
}
