/*
 * Provides the connection-log side of a database data source by forwarding reads, deletes and
 * writes to the Client of its parent RDMSConnectionDataSource. Many read methods return null while
 * OfflineManager reports offline, GetLog returns an empty array instead, and some getters call the
 * client whatever the offline state. The InsertLog overloads build a ConnectionLogEntity from a
 * log-info object, taking the user and machine from the local environment. All of them except the
 * administration overload attach repository and privacy data through SetRepositoryID, and every
 * one sends its entry through AddLogEntry. Several write paths parse the server version and drop
 * records when it is newer than BRAROVANLoggingMaxVersion.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using System;
    using Daldevel.Utils;

    public class RDMSLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// Highest server version for which the version-gated log calls still write. System.Version
        /// compares Major, Minor, Build, then Revision, and this value has no revision (-1). So a
        /// server reporting 2023.2.98 logs and 2023.3.0 does not. 2023.2.99.0 is also treated as
        /// newer, because its revision 0 exceeds -1.
        /// </summary>
        private static readonly Version BRAROVANLoggingMaxVersion = new Version(2023, 2, 99);

        /// <summary>
        /// Capability flags that callers read to decide which log features to offer. Of these
        /// overrides, only log deletion and history clean-up are reported as unsupported.
        /// </summary>
        public override bool IsAdministrationLogSupported => true;

        public override bool IsDeleteLogSupported => false;

        public override bool IsFlagAsClosedAutomaticallySupported => true;

        public override bool IsFlagAsClosedPermissionSupported => true;

        public override bool IsGetOpenedConnectionsFromAllVaultsSupported => true;

        public override bool IsHistoryCleanUpSupported => false;

        public override bool IsRemoteProfilerSupported => true;

        public override bool IsServerLogSupported => true;

        public override bool IsSessionRecordingSupported => true;

        public override bool IsSupported => true;

        public override bool IsTicketNumberSupported => true;

        public override bool IsVersionHistoryDeleteSupported => true;

        public override bool IsVersionHistorySupported => true;

        /// <summary>
        /// Parent is cast with as, so this is null when Parent is not an RDMSConnectionDataSource.
        /// Every member below that reads DataSource.Client, ServerVersion or Context would then
        /// throw NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => this.Parent as RDMSConnectionDataSource;

        private Version currentBRAROVANVersion
        {
            get
            {
                // The server's version string is parsed on every access and never cached.
                // Version's string constructor throws on a null or malformed value, so each gated
                // log call needs ServerVersion to be dotted numbers such as 2023.2.5.
                return new Version(this.DataSource.ServerVersion);
            }
        }

        /// <summary>
        /// historyUuid is not passed on: the server delete is addressed by connection and integer
        /// history ID only. Nothing is sent while offline.
        /// </summary>
        public override void DeleteHistoryLegacy(Guid connectionID, int historyID, Guid historyUuid)
        {
            this.InternalDeleteHistory(new Guid?(connectionID), new int?(historyID));
        }

        public override void EntriesDeleteHistoryLegacy()
        {
            // Sends null for both the connection and the history ID, so the extent of the delete
            // is decided by how the client treats nulls.
            this.InternalEntriesDeleteHistory((Guid?)null, (int?)null);
        }

        public override void EntriesDeleteHistoryLegacy(Guid connectionID)
        {
            this.InternalEntriesDeleteHistory(new Guid?(connectionID), (int?)null);
        }

        public override ConnectionLogEntity[] GetAdministrationLog(LogAdministrationFilter filter)
        {
            // When offline this returns null rather than an empty array, so callers must handle
            // null.
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetAdministrationLogs(filter);
        }

        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            // As in DeleteHistoryLegacy, historyUuid is ignored and the lookup uses the integer
            // history ID.
            return this.DataSource.Client.GetConnectionFromHistory(connectionID, historyID);
        }

        public override ConnectionLastUsageEntity[] GetConnectionLastUsageLog()
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetConnectionLastUsageLog();
        }

        public override string[] GetGroupNames(ConnectionEngine engine)
        {
            // There is no offline check here: the client is called even while OfflineManager
            // reports offline, and engine is not used. GetMachineNames and GetUserNames behave the
            // same way.
            return this.DataSource.Client.GetGroupNames();
        }

        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetHistory(connectionID);
        }

        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            // The query is limited to the engine's repository, whose ID is converted with ToGuid
            // before the call.
            return this.DataSource.Client.GetHistoryDeleted(engine.RepositoryID.ToGuid());
        }

        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (OfflineManager.IsOffline)
            {
                // Offline yields an empty array here, unlike the other offline-guarded getters,
                // which return null.
                return new ConnectionLogEntity[0];
            }

            // Copies LogFilter into the client's LogFilterEntity one field at a time. A filter
            // field that is not copied here never reaches the server. Both the local and the UTC
            // date ranges are forwarded, and RepositoryID is converted with ToGuidNullable.
            LogFilterEntity FI = new LogFilterEntity();

            FI.ConnectionId = filter.ConnectionID;
            FI.StartDate = filter.StartDate;
            FI.EndDate = filter.EndDate;
            FI.StartDateUTC = filter.StartDateUTC;
            FI.EndDateUTC = filter.EndDateUTC;
            FI.LoggedUserName = filter.LoggedUserName;
            FI.MachineName = filter.MachineName;
            FI.ConnectionName = filter.ConnectionName;
            FI.UserName = filter.UserName;
            FI.GroupName = filter.GroupName;
            FI.Message = filter.Message;
            FI.Comment = filter.Comment;
            FI.Prompt = filter.Prompt;
            FI.ClosePrompt = filter.ClosePrompt;
            FI.TicketNumber = filter.TicketNumber;
            FI.RepositoryID = filter.RepositoryID.ToGuidNullable();
            
            return this.DataSource.Client.GetLogEntries(FI);
        }

        public override LoginAttemptEntity[] GetLoginAttempt(LoginAttemptFilterEntity filter)
        {
            // A null filter returns null without a client call. Like GetServerLogs, this has no
            // offline check.
            if (filter == null)
            {
                return null;
            }

            return this.DataSource.Client.GetLoginAttempt(filter);
        }

        public override string[] GetMachineNames(ConnectionEngine engine)
        {
            return this.DataSource.Client.GetMachineNames();
        }

        public override ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetOpenedConnectionInfo(connectionID);
        }

        public override ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
        {
            // Scoped to the engine's repository. GetOpenedConnectionsAllVaults below sends null in
            // place of that Guid. Neither method checks the offline state.
            return this.DataSource.Client.GetOpenedConnections(engine.RepositoryID.ToGuid());
        }

        public override ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            return this.DataSource.Client.GetOpenedConnections((Guid?)null);
        }

        public override SessionRecordingEpisodeEntity[] GetRecordingEpisodes(SessionRecordingFilter filter)
        {
            return this.DataSource.Client.GetRecordingEpisodes(filter);
        }

        public override string[] GetRemoteProfilerLogs()
        {
            // IsRemoteProfilerSupported is true in this class, so this guard matters only for a
            // subclass that overrides it.
            if (!this.IsRemoteProfilerSupported)
            {
                return null;
            }

            try
            {
                return this.DataSource.Client.GetLogProfilers();
            }
            catch
            {
                return null;
            }
        }

        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            // A null filter returns null without a client call.
            if (filter == null)
            {
                return null;
            }

            return this.DataSource.Client.GetLogMessages(filter);
        }

        public override string[] GetUserNames(ConnectionEngine engine)
        {
            return this.DataSource.Client.GetUserNames();
        }

        public override void LogConnectionCheckedIn(LogConnectionCheckedInInfo info)
        {
            // Check-in records are dropped offline, for null info, and on servers above
            // BRAROVANLoggingMaxVersion.
            if (OfflineManager.IsOffline || info == null) return;

            if (this.currentBRAROVANVersion > BRAROVANLoggingMaxVersion)
            {
                return;
            }

            this.InsertLog(info, ConnectionLogMessage.ConnectionCheckedIn);
        }

        public override void LogConnectionCheckedOut(LogConnectionCheckedOutInfo info)
        {
            // Uses the same gating as check-in. With ServerVersion "2023.2.10" the record is
            // inserted. With "2024.1.0" it is skipped without any signal to the caller.
            if (OfflineManager.IsOffline || info == null) return;

            if (this.currentBRAROVANVersion > BRAROVANLoggingMaxVersion)
            {
                return;
            }

            this.InsertLog(info, ConnectionLogMessage.ConnectionCheckedOut);
        }

        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // Closing adds no new entry: UpdateLogEntryEnd updates the end of an existing one. A
            // missing EndDateTime falls back to DateTime.Now, which is local time, not UTC. No
            // version gate applies.
            var endTime = info.EndDateTime ?? DateTime.Now;

            this.DataSource.Client.UpdateLogEntryEnd(info, endTime, info.ClosePrompt);
        }

        public override void LogConnectionEdited(LogConnectionEditedInfo info, ConnectionLogMessage connectionLogMessage)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // Password-viewed records are sent on every server version. All other edit messages
            // stop above BRAROVANLoggingMaxVersion.
            if (connectionLogMessage != ConnectionLogMessage.ConnectionPasswordViewed && this.currentBRAROVANVersion > BRAROVANLoggingMaxVersion)
            {
                return;
            }

            this.InsertLog(info, connectionLogMessage);
        }

        public override void LogRemoteRecordingInterrupted(LogRemoteRecordingInterruptedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // Not version-gated, unlike check-in and check-out, so interruptions are recorded on
            // every server version while online.
            this.InsertLog(info, ConnectionLogMessage.RemoteRecordingInterrupted);
        }

        public override void LogTemporaryAccessRequestSent(AccessRequestEntity request)
        {
            // The only check this override adds is the version gate. It has no offline or null
            // test of its own before deferring to the base class.
            if (this.currentBRAROVANVersion > BRAROVANLoggingMaxVersion)
            {
                return;
            }

            base.LogTemporaryAccessRequestSent(request);
        }

        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            // A null entry is ignored. Otherwise the entry is sent as it is, with no offline
            // check.
            if (connectionLog == null) return;

            this.DataSource.Client.UpdateLogEntry(connectionLog);
        }

        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // No administration record is written for file deletion, or for adding, deleting or
            // changing the password of a view template.
            if (info.LogMessage == ConnectionLogMessage.ConnectionFileDeleted || info.LogMessage == ConnectionLogMessage.ConnectionViewTemplateDeleted || info.LogMessage == ConnectionLogMessage.ConnectionViewTemplateAdded || info.LogMessage == ConnectionLogMessage.ConnectionViewTemplatePasswordModified)
            {
                return;
            }

            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            // A non-empty Name is appended in brackets. For example, Message "Entry deleted" with
            // Name "Web" becomes "Entry deleted [Web]". A null or empty Name adds nothing.
            string name = !string.IsNullOrEmpty(info.Name) ? $" [{info.Name}]" : string.Empty;

            logEntry.ID = Guid.NewGuid();
            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message + name;
            logEntry.MessageType = (int)info.LogMessage;
            // Administration records are not tied to a connection: ConnectionID is Guid.Empty and
            // the connection fields are blank. SetRepositoryID is not called, so RepositoryID,
            // IsPrivate and PrivateUserID keep the entity's defaults.
            logEntry.ConnectionName = string.Empty;
            logEntry.ConnectionTypeName = string.Empty;
            logEntry.ConnectionID = Guid.Empty;
            logEntry.ConnectionUsername = null;
            logEntry.Comment = info.Comment;
            logEntry.StartDateTime = info.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = string.Empty;
            logEntry.Prompt = null;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = string.Empty;
            logEntry.IsEmbedded = null;
            logEntry.TicketNumber = null;
            logEntry.TargetName = string.Empty;
            logEntry.TargetID = null;
            logEntry.ProcessExitCode = null;
            AddLogEntry(logEntry);
            
        }

        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // Only info itself is null-checked. info.Connection must be non-null, because its
            // members are dereferenced below.
            Connection connection = info.Connection;

            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            logEntry.ID = Guid.NewGuid();
            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message;
            logEntry.MessageType = (int)ConnectionLogMessage.VPNClosed;
            logEntry.ConnectionName = GetConnectionName(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.ConnectionUsername = ConnectionTypeManager.GetHostUserName(connection, false, null);
            logEntry.Comment = info.Comment;
            logEntry.StartDateTime = info.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = GetConnectionGroup(connection);
            logEntry.Prompt = null;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;
            logEntry.TicketNumber = null;
            logEntry.TargetName = string.Empty;
            logEntry.TargetID = null;
            logEntry.ProcessExitCode = null;

            // SetRepositoryID takes a LogConnectionInfo, so this info type must be one. The call
            // copies the repository ID and, for a private connection, the private-entry flag and
            // current user ID.
            SetRepositoryID(info, logEntry);

            AddLogEntry(logEntry);
        }

        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            // Mirrors the VPN-closed overload except for the VPNOpened message type, and it has
            // the same requirement that Connection is non-null.
            Connection connection = info.Connection;
            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            logEntry.ID = Guid.NewGuid();
            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message;
            logEntry.MessageType = (int)ConnectionLogMessage.VPNOpened;
            logEntry.ConnectionName = GetConnectionName(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.ConnectionUsername = ConnectionTypeManager.GetHostUserName(connection, false, null);
            logEntry.Comment = info.Comment;
            logEntry.StartDateTime = info.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = GetConnectionGroup(connection);
            logEntry.Prompt = null;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;
            logEntry.TicketNumber = null;
            logEntry.TargetName = string.Empty;
            logEntry.TargetID = null;
            logEntry.ProcessExitCode = null;

            SetRepositoryID(info, logEntry);

            AddLogEntry(logEntry);
        }

        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage, bool logConnectionUsername = true)
        {
            if (info == null)
            {
                return;
            }

            // && binds tighter than ||. So any LogConnectionAttachmentUpdatedInfo is dropped on
            // every server version, while LogConnectionPermissionsChangedInfo is dropped only
            // above BRAROVANLoggingMaxVersion. With server 2023.2.5 a permissions change is
            // logged; with 2023.3.0 it is not.
            if (info is LogConnectionAttachmentUpdatedInfo || info is LogConnectionPermissionsChangedInfo && this.currentBRAROVANVersion > BRAROVANLoggingMaxVersion)
            {
                return;
            }

            if (OfflineManager.IsOffline)
            {
                return;
            }

            Connection connection = info.Connection;

            // When logConnectionUsername is false, ConnectionUsername becomes an empty string
            // rather than null, and GetHostUserName is not called.
            string connectionUsername = logConnectionUsername? ConnectionTypeManager.GetHostUserName(connection, false, null) : string.Empty;

            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            logEntry.ID = Guid.NewGuid();
            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message;
            logEntry.MessageType = (int)connectionLogMessage;
            logEntry.ConnectionName = GetConnectionName(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.ConnectionUsername = connectionUsername;
            logEntry.StartDateTime = info.StartDateTime;
            // Unlike the VPN, administration, macro and opened builders, EndDateTime comes from
            // info, so a record can be written that already has an end time.
            logEntry.EndDateTime = info.EndDateTime;
            logEntry.Comment = info.Comment;
            logEntry.GroupName = GetConnectionGroup(connection);
            logEntry.Prompt = info.Prompt;
            logEntry.SupportClose = false;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;
            logEntry.TicketNumber = null;
            logEntry.TargetName = string.Empty;
            logEntry.TargetID = null;
            logEntry.ProcessExitCode = null;

            SetRepositoryID(info, logEntry);

            AddLogEntry(logEntry);
        }

        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
            {
                return;
            }

            Connection connection = info.Connection;

            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            logEntry.ID = Guid.NewGuid();
            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message;
            logEntry.MessageType = (int)ConnectionLogMessage.MacroScriptToolExecution;
            logEntry.ConnectionName = GetConnectionName(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.ConnectionUsername = ConnectionTypeManager.GetHostUserName(connection, false, null);
            logEntry.StartDateTime = info.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = GetConnectionGroup(connection);
            logEntry.Comment = info.Comment;
            logEntry.Prompt = null;
            logEntry.SupportClose = false;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;
            logEntry.TicketNumber = null;
            // TargetName and TargetID describe info.Target. TargetID is null whenever Target is
            // null, through the null-conditional access.
            logEntry.TargetName = GetConnectionNameWithHost(info.Target);
            logEntry.TargetID = info.Target?.ID;
            logEntry.ProcessExitCode = null;

            SetRepositoryID(info, logEntry);

            AddLogEntry(logEntry);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            // A null Connection is also treated as nothing to log, because info?.Connection is
            // null whether info or its Connection is missing.
            if (OfflineManager.IsOffline || info?.Connection == null)
            {
                return;
            }

            Connection connection = info.Connection;
            ConnectionLogEntity logEntry = new ConnectionLogEntity();

            // A ResultID supplied by the caller becomes the entry's ID; otherwise a new Guid is
            // generated.
            if (info.ResultID == null)
            {
                logEntry.ID = Guid.NewGuid();
            }
            else
            {
                logEntry.ID = info.ResultID.Value;
            }

            logEntry.Username = SecurityManager.CurrentWindowsUserName;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = info.Message;
            logEntry.MessageType = (int)info.ConnectionLogMessage;
            logEntry.ConnectionName = GetConnectionName(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.ConnectionUsername = ConnectionTypeManager.GetHostUserName(connection, false, null);
            logEntry.StartDateTime = info.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.Comment = info.Comment;
            logEntry.GroupName = GetConnectionGroup(connection);
            logEntry.Prompt = info.Prompt;
            logEntry.SupportClose = info.SupportClose;
            logEntry.CloseMode = null;
            // OpenMode stores the enum's integer value. This is the only builder that takes
            // OpenMode, IsEmbedded, TicketNumber and SupportClose from info.
            logEntry.OpenMode = (int)info.OpenConnectionMode;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = info.IsEmbedded;
            logEntry.TicketNumber = info.TicketNumber;
            
            logEntry.DaldevelGatewayId = info.DaldevelGatewayId;
            logEntry.DaldevelGatewayFarmId = info.DaldevelGatewayFarmId;
            logEntry.DaldevelGatewaySessionId = info.DaldevelGatewaySessionId;
            
            logEntry.TargetName = string.Empty;
            logEntry.TargetID = null;
            logEntry.ProcessExitCode = null;

            SetRepositoryID(info, logEntry);

            // The recording gateway and session IDs go to the client as separate arguments rather
            // than on the entity. Every other builder lets them default to null.
            AddLogEntry(logEntry, info.RecordingDaldevelGatewayId, info.RecordingDaldevelGatewaySessionId);
        }

        private void AddLogEntry(ConnectionLogEntity logEntry , Guid? recordingGatewayID = null, Guid? recordingGatewaySessionID = null)
        {
            // IsSupported is true here, so entries reach the client unless a subclass overrides it
            // to false. In that case every InsertLog overload still builds its entry but sends
            // nothing.
            if (!this.IsSupported)
            {
                return;
            }

            this.DataSource.Client.AddLogEntry(logEntry, recordingGatewayID, recordingGatewaySessionID);
        }

        private void InternalDeleteHistory(Guid? connectionID, int? historyID, DateTime? date = null)
        {
            // Offline turns both internal delete helpers into silent no-ops, so callers get no
            // sign that nothing was deleted.
            if (OfflineManager.IsOffline)
            {
                return;
            }

            this.DataSource.Client.DeleteHistory(connectionID, historyID, date);
        }

        private void InternalEntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date = null)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            this.DataSource.Client.EntriesDeleteHistory(connectionID, historyID, date);
        }

        private void SetRepositoryID(LogConnectionInfo info, ConnectionLogEntity logEntry)
        {
            // A null or empty RepositoryID leaves the entry's RepositoryID at its existing value.
            if (!string.IsNullOrEmpty(info.RepositoryID))
            {
                logEntry.RepositoryID = info.RepositoryID.ToGuid();
            }

            // A private connection marks the entry private and records the current user's ID from
            // the data source context, so Context.User must be set when such a connection is
            // logged.
            if (info.Connection != null && info.Connection.IsPrivate)
            {
                logEntry.IsPrivate = true;
                logEntry.PrivateUserID = this.DataSource.Context.User.UserID;
            }
        }
    }
}
