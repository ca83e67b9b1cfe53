/*
 * Reads and writes a hub-backed vault's activity logs, entry version history, deleted entries and
 * opened-session records by calling DaldevelHubDataSourceManager with the parent data source's ID
 * and a vault GUID. Most methods first check Parent.IsOffline and return a neutral value (empty
 * array, null, false or 0) without touching the network. Inside their try blocks, exceptions go to
 * HandleException, which passes them to the parent when it can handle them, and a neutral value is
 * returned. Methods scoped to one connection look it up in the parent engine to learn its
 * RepositoryID. Log lists are filtered on the client by PassesFilter, and the non-batch ones are
 * sorted newest first.
 */
using System;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubLogSubDataSource : LogSubDataSource
    {
        /// <summary>
        /// These capability flags tell callers which log and history operations this source can
        /// perform; the false ones mark operations callers should not offer for a hub vault.
        /// </summary>
        public override bool IsCustomResurrectSupported { get { return true; } }
        public override bool IsCustomRevertSupported { get { return true; } }
        public override bool IsDeleteLogSupported { get { return false; } }
        public override bool IsFlagAsClosedAutomaticallySupported { get { return true; } }
        public override bool IsFlagAsClosedPermissionSupported { get { return true; } }
        public override bool IsGetOpenedConnectionsFromAllVaultsSupported { get { return false; } }
        public override bool IsHistoryCleanUpOnAllEntriesSupported { get { return false; } }
        public override bool IsInsertLogCommentSupported { get { return false; } }
        /// <summary>
        /// Relies on DataSource, so Parent must be a HubConnectionDataSource here; for any other
        /// parent the cast yields null and reading IsHubPersonal throws.
        /// </summary>
        public override bool IsSupported { get { return !DataSource.IsHubPersonal; } }
        public override bool IsUserSpecificSettingsLogsSupported { get { return false; } }
        public override bool IsVersionHistoryDeleteSupported { get { return false; } }
        public override bool IsVersionHistorySupported { get { return true; } }

        /// <summary>
        /// Uses an "as" cast, so this is null rather than an exception when Parent is another kind
        /// of data source.
        /// </summary>
        protected HubConnectionDataSource DataSource { get { return Parent as HubConnectionDataSource; } }

        /// <summary>
        /// Neither engine nor filter is read: the call clears every deleted entry of the parent's
        /// own vault and returns the manager's result, or false when offline or on error.
        /// </summary>
        public override bool DeleteHistory(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryFilter filter)
        {
            if (Parent.IsOffline)
                return false;

            try
            {
                return DaldevelHubDataSourceManager.ClearAllDeletedEntries(Parent.ID, Parent.RepositoryID.ToGuid());
            }
            catch (Exception e)
            {
                HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds a past version of an entry by fetching the history record and deserializing its
        /// Data string into a Connection; returns null when offline, when the entry is not in the
        /// engine, or on error.
        /// </summary>
        public override Business.Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (Parent.IsOffline)
                return null;

            var session = GetConnectionFromID(connectionID);

            if (session == null)
                return null;

            var parentID = Parent.ID;
            // Guid.Parse runs before the try block, so a malformed RepositoryID throws to the
            // caller instead of reaching HandleException.
            var repositoryID = Guid.Parse(session.RepositoryID);

            try
            {
                var history = DaldevelHubDataSourceManager.GetConnectionHistory(parentID, repositoryID, connectionID, historyID);

                var connection = (Business.Connection)SerializationManager.LoadObjectFromString(history.Data, typeof(Business.Connection), false);

                // The rebuilt connection takes its vault ID from the history record rather than
                // from the serialized data.
                connection.RepositoryID = history.RepositoryID.ToString();
                return connection;
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// Needs filter.ConnectionID; without it, or when the entry is not found in the engine, an
        /// empty array is returned. lastTick is passed unchanged to the manager.
        /// </summary>
        public ConnectionLogEntity[] GetConnectionLogs(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline) return Array.Empty<ConnectionLogEntity>();
            var parentID = Parent.ID;
            var connectionId = filter.ConnectionID;

            if (!connectionId.HasValue)
                return Array.Empty<ConnectionLogEntity>();

            var connectionID = connectionId.Value;
            var session = GetConnectionFromID(connectionID);

            if (session == null)
                return Array.Empty<ConnectionLogEntity>();

            var repositoryID = Guid.Parse(session.RepositoryID);
            
            try
            {
                // Logs with no StartDateTime sort as DateTime.MinValue, so they end up last in the
                // descending order.
                return DaldevelHubDataSourceManager.GetConnectionLogs(parentID, repositoryID, connectionID, session, lastTick)
                    .Where(l => PassesFilter(l, filter))
                    .OrderByDescending(l => l.StartDateTime.GetValueOrDefault())
                    .ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// Returns the logs together with the manager's bool and string unchanged; unlike
        /// GetConnectionLogs, no PassesFilter step or re-sorting is applied.
        /// </summary>
        public (ConnectionLogEntity[], bool,string) GetConnectionLogsBatch(Connection connection,
            DateTime? startTime, DateTime? endTime, string lastTick)
        {
            if (Parent.IsOffline)
                return (Array.Empty<ConnectionLogEntity>(), false,"");
            try
            {
                // Parsing happens inside the try block here, so a bad RepositoryID ends in
                // HandleException and the empty tuple.
                var repositoryID = Guid.Parse(connection.RepositoryID);

                return DaldevelHubDataSourceManager.GetSortedEntryLogs(Parent.ID, repositoryID, connection.ID, connection, startTime, endTime, lastTick);
            }
            catch (Exception e)
            {
                HandleException(e);
                return (Array.Empty<ConnectionLogEntity>(), false,"");
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when offline, when the entry is missing or on
        /// error, so callers must check for null.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (Parent.IsOffline)
                return null;

            var session = GetConnectionFromID(connectionID);
            if (session == null)
                return null;

            var parentID = Parent.ID;
            var repositoryID = Guid.Parse(session.RepositoryID);

            try
            {
                return DaldevelHubDataSourceManager.GetConnectionHistories(parentID, repositoryID, connectionID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// The vault comes from the engine's RepositoryID, not from the parent's own RepositoryID
        /// as in DeleteHistory.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            if (Parent.IsOffline)
                return Array.Empty<ConnectionHistoryEntity>();

            var repoID = Parent.ID;
            var vaultID = Guid.Parse(engine.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetDeletedEntries(repoID, vaultID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionHistoryEntity>();
            }
        }

        /// <summary>
        /// The filter-based query always yields nothing; the log lists in this class come from the
        /// methods that take a lastTick.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return Array.Empty<ConnectionLogEntity>();
        }

        /// <summary>
        /// Lists the open sessions of one entry; null (not empty) is returned when offline, when
        /// the entry is missing or on error.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
        {
            if (Parent.IsOffline)
                return null;

            var session = GetConnectionFromID(connectionID);
            if (session == null)
                return null;

            var parentID = Parent.ID;
            var repositoryID = Guid.Parse(session.RepositoryID);

            try
            {
                var logs = DaldevelHubDataSourceManager.GetOpenedConnections(parentID, repositoryID, connectionID);
                return logs;
            }
            catch (Exception e)
            {
                HandleException(e);

                return null;
            }
        }

        /// <summary>
        /// Lists open sessions for the whole vault named by the engine.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
        {
            if (Parent.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            var parentID = Parent.ID;
            var repositoryID = engine.RepositoryID.ToGuid();

            try
            {
                return DaldevelHubDataSourceManager.GetOpenedConnections(parentID, repositoryID);
            }
            catch (Exception e)
            {
                HandleException(e);

                return Array.Empty<ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// Queries by the parent ID alone, with no vault GUID, even though
        /// IsGetOpenedConnectionsFromAllVaultsSupported reports false.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            if (Parent.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            var parentID = Parent.ID;

            try
            {
                return DaldevelHubDataSourceManager.GetOpenedConnections(parentID);
            }
            catch (Exception e)
            {
                HandleException(e);

                return Array.Empty<ConnectionLogEntity>();
            }
        }

        public ConnectionLogEntity[] GetRepositoryLogs(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline)
                return Array.Empty<ConnectionLogEntity>();

            var parentID = Parent.ID;

            // A null or empty RepositoryID yields an empty result; a non-empty value that is not a
            // GUID throws from Guid.Parse, which sits outside the try block.
            if (string.IsNullOrEmpty(filter.RepositoryID))
                return Array.Empty<ConnectionLogEntity>();

            var repositoryID = System.Guid.Parse(filter.RepositoryID);

            try
            {
                return DaldevelHubDataSourceManager
                    .GetVaultLogs(parentID, repositoryID, lastTick)
                    .Where(l => PassesFilter(l, filter))
                    .OrderByDescending(l => l.StartDateTime.GetValueOrDefault())
                    .ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);

                return Array.Empty<ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// The manager receives filter.StartDate and filter.EndDate, and the returned page is then
        /// filtered again with PassesFilter. The page handed back can therefore hold fewer logs
        /// than the manager returned, while its bool and string are passed through untouched.
        /// </summary>
        public (ConnectionLogEntity[],  bool, string) GetRepositoryLogsBatch(LogFilter filter, string lastTick)
        {
            if (Parent.IsOffline)
                return (Array.Empty<ConnectionLogEntity>(), false,"");
               
            try
            {
                var resultBatch = DaldevelHubDataSourceManager.GetSortedVaultLogs(Parent.ID, filter.RepositoryID.ToGuid(),
                    filter.StartDate,
                    filter.EndDate, lastTick);

                return (resultBatch.Item1.Where(l => PassesFilter(l, filter)).ToArray(), resultBatch.Item2, resultBatch.Item3);
            }
            catch (Exception e)
            {
                HandleException(e);
                
                return (Array.Empty<ConnectionLogEntity>(), false,"");
            }
        }

        /// <summary>
        /// With a private vault current, access is always granted. Otherwise the answer is the
        /// ViewActivityLogs flag from the cached permissions of the parent's vault; this path has
        /// no offline check and no exception handling.
        /// </summary>
        public override bool HasAccess()
        {
            if (PrivateConnectionManager.IsCurrent)
                return true;

            var permission = DaldevelHubDataSourceManager.GetCachedVaultPermissions(Parent.ID, Parent.RepositoryID.ToGuid());
            return permission.ViewActivityLogs;
        }

        public override void LogConnectionClosed(LogConnectionClosedInfo log)
        {
            if (Parent.IsOffline)
                return;

            // Quick-connect and dynamic entries are never recorded as closed.
            if (log.Connection == null || log.Connection.IsQuickConnect || log.Connection.IsDynamic)
                return;

            var parentID = Parent.ID;
            var repositoryID = log.Connection.RepositoryID.ToGuid();
            var connectionId = log.Connection.ID;

            try
            {
                // The close record is sent before the entry is marked closed; if the first call
                // throws, the second is not made.
                DaldevelHubDataSourceManager.CloseConnection(parentID, log);
                DaldevelHubDataSourceManager.MarkAsClosed(parentID, repositoryID, connectionId);
            }
            catch (Exception e)
            {
                // A locked ApiException is only written to the local log and is not passed to
                // HandleException.
                if (e is ApiException apiException && apiException.IsLocked())
                {
                    LogManager.LogError(e);
                    return;
                }

                HandleException(e);
            }
        }

        /// <summary>
        /// Both send-log methods go through LogDaldeVelend, with the message value choosing the
        /// endpoint.
        /// </summary>
        public override void LogConnectionDaldevelSendEmailSent(LogConnectionDaldevelSendMessageSentInfo info)
        {
            LogDaldeVelend(info, ConnectionLogMessage.EmailSent);
        }

        public override void LogConnectionDaldevelSendLinkCreated(LogConnectionDaldevelSendLinkCreatedInfo info)
        {
            LogDaldeVelend(info, ConnectionLogMessage.LinkCreated);
        }

        /// <summary>
        /// Counts only the entries the manager reports as restored; for example, three entities of
        /// which two restore give 2. An entity with no RepositoryID is sent with Guid.Empty. An
        /// exception stops the loop and returns 0, however many entries were already restored.
        /// </summary>
        public override int ResurrectEntries(ConnectionHistoryEntity[] connectionsEntities)
        {
            if (Parent.IsOffline)
                return 0;

            var parentID = Parent.ID;

            try
            {
                int resurrectionCounter = 0;
                foreach (var entity in connectionsEntities)
                {
                    var repositoryID = entity.RepositoryID.GetValueOrDefault();

                    if (DaldevelHubDataSourceManager.RestoreDeletedEntry(parentID, repositoryID, entity.ConnectionID))
                        resurrectionCounter++;
                }

                return resurrectionCounter;
            }
            catch (Exception e)
            {
                HandleException(e);
                return 0;
            }
        }

        /// <summary>
        /// No try block here, so errors from RestoreEntry reach the caller; an entry without a
        /// RepositoryID is skipped silently.
        /// </summary>
        public override void RevertEntry(ConnectionHistoryEntity history)
        {
            if (Parent.IsOffline)
                return;

            var parentID = Parent.ID;

            if (history.RepositoryID == null)
                return;

            var repositoryID = history.RepositoryID.Value;
            var connectionID = history.ConnectionID;
            var historyId = history.ID;

            DaldevelHubDataSourceManager.RestoreEntry(parentID, repositoryID, connectionID, historyId);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (Parent.IsOffline)
                return;

            // Quick-connect entries and entries of type RemoteDesktopManagerInstance are not
            // logged on open.
            if (info.Connection == null || info.Connection.IsQuickConnect)
                return;

            if (info.Connection.ConnectionType == ConnectionType.RemoteDesktopManagerInstance)
                return;

            var parentID = Parent.ID;
            var repositoryID = info.Connection.RepositoryID.ToGuid();
            var connectionId = info.Connection.ID;

            try
            {
                // A SessionOpened message records the opening and, unless SkipMarkAsRunning is
                // set, marks the entry as running. Any other message is sent only when it carries
                // a TicketNumber or a Prompt; otherwise nothing is recorded.
                if (info.ConnectionLogMessage.Equals(ConnectionLogMessage.SessionOpened))
                {
                    DaldevelHubDataSourceManager.OpenConnection(parentID, info);

                    if (!info.SkipMarkAsRunning)
                        DaldevelHubDataSourceManager.MarkAsRunnning(parentID, repositoryID, connectionId);
                }
                else if (!string.IsNullOrEmpty(info.TicketNumber) || !string.IsNullOrEmpty(info.Prompt))
                    DaldevelHubDataSourceManager.InsertLog(parentID, repositoryID, connectionId, info);
            }
            catch (Exception e)
            {
                // A not-found ApiException is ignored without notifying the parent.
                if (e is ApiException apiException && apiException.IsNotFound())
                    return;

                HandleException(e);
            }
        }

        /// <summary>
        /// Keeps a log only if it matches every filter criterion that is set. Message and UserName
        /// use string.Contains, an ordinal, case-sensitive substring test. Each date bound rejects
        /// a log only when the log has the matching date: with StartDateUTC 10:00, a log starting
        /// at 09:30 UTC is rejected, while a log with no StartDateTimeUTC passes. The UTC and local
        /// bounds are checked independently.
        /// </summary>
        private static bool PassesFilter(ConnectionLogEntity log, LogFilter filter)
        {
            if (!string.IsNullOrEmpty(filter.Message) && !log.Message.Contains(filter.Message))
                return false;

            if (!string.IsNullOrEmpty(filter.UserName) && !log.Username.Contains(filter.UserName))
                return false;

            if (filter.StartDateUTC != null)
                if (log.StartDateTimeUTC != null)
                    if (log.StartDateTimeUTC.Value < filter.StartDateUTC.Value)
                        return false;

            if (filter.EndDateUTC != null)
                if (log.EndDateTimeUTC != null)
                    if (log.EndDateTimeUTC.Value > filter.EndDateUTC.Value)
                        return false;

            if (filter.StartDate != null)
                if (log.StartDateTime != null)
                    if (log.StartDateTime.Value < filter.StartDate.Value)
                        return false;

            if (filter.EndDate != null)
                if (log.EndDateTime != null)
                    if (log.EndDateTime.Value > filter.EndDate.Value)
                        return false;

            return true;
        }

        /// <summary>
        /// Looks the entry up in the parent's engine; null means the entry is not loaded there, and
        /// callers turn that into an empty or null result.
        /// </summary>
        private Connection GetConnectionFromID(Guid connectionID)
        {
            var session = Parent.Engine.FindConnection(connectionID);
            return session;
        }

        /// <summary>
        /// When the parent does not implement IHubExceptionHandler, the exception is dropped with
        /// no record.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler exceptionHandler)
                exceptionHandler.HandleException(e);
        }

        /// <summary>
        /// Besides being online, the parent must also be logged in, or the send event is skipped.
        /// </summary>
        private void LogDaldeVelend(LogConnectionDaldevelSendBase info, ConnectionLogMessage connectionLogMessage)
        {
            if(Parent.IsOffline || !Parent.IsLogged)
                return;

            try
            {
                // The enum values are compared as integers; LinkCreated posts to the link
                // endpoint, and every other message, including EmailSent, posts to the email
                // endpoint.
                if ((int)connectionLogMessage == (int)ConnectionLogMessage.LinkCreated)
                    DaldevelHubDataSourceManager.PostDaldevelSendLogByLink(Parent.ID, info);
                else
                    DaldevelHubDataSourceManager.PostDaldevelSendLogByEmail(Parent.ID, info);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
    }
}
