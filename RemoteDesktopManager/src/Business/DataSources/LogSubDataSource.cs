/*
 * Supplies the overridable base for a data source's activity log: capability flags, queries,
 * deletions and a family of Log methods. Most Log methods follow one pattern. They return early
 * when OfflineManager reports offline or when their argument is null or empty, then pass the info
 * to an InsertLog overload, usually with a matching ConnectionLogMessage. In this class every
 * InsertLog overload does nothing, and every query and deletion except HasAccess returns false,
 * zero, null or an empty collection. Nothing is stored or read until these members are overridden.
 * The overloads that take no engine read Parent's engine.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class LogSubDataSource : SubDataSource, ILogMessageManager
{
    #region Properties

    /// <summary>
    /// Capability flags that callers can read before using a feature. Most default to false; the
    /// flag-as-closed, history clean-up, log comment, folder and entry visibility, user-specific
    /// settings and legacy delete flags default to true.
    /// </summary>
    public virtual bool IsAdministrationLogSupported => false;
    public virtual bool IsCustomResurrectSupported => false;
    public virtual bool IsCustomRevertSupported => false;
    public virtual bool IsDeleteLogSupported => false;
    public virtual bool IsFlagAsClosedAutomaticallySupported => true;
    public virtual bool IsFlagAsClosedPermissionSupported => true;
    public virtual bool IsGetOpenedConnectionsFromAllVaultsSupported => false;
    public virtual bool IsHistoryCleanUpOnAllEntriesSupported => true;
    public virtual bool IsHistoryCleanUpSupported => true;
    public virtual bool IsInsertLogCommentSupported => true;
    public virtual bool IsRemoteProfilerSupported => false;
    public virtual bool IsServerLogSupported => false;
    public virtual bool IsSessionRecordingSupported => false;
    /// <summary>
    /// IsSupported also gates LogTemporaryAccessRequestSent, which logs nothing while this stays
    /// false.
    /// </summary>
    public virtual bool IsSupported => false;
    /// <summary>
    /// Whether the activity log grid shows the folder filter (and the folder and entry columns).
    /// </summary>
    public virtual bool IsFolderAndConnectionVisible => true;
    public virtual bool IsTicketNumberSupported => false;
    public virtual bool IsUserSpecificSettingsLogsSupported => true;
    public virtual bool IsVersionHistoryDeleteSupported => false;
    public virtual bool IsVersionHistorySupported => false;
    public virtual bool UseLegacyDeleteHistoryMethods => true;

    #endregion

    #region Methods

    public virtual bool BackupLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter, string backupPath)
    {
        return false;
    }

    public virtual bool DeleteEntryHistoryLegacy(DateTime date)
    {
        return false;
    }

    public virtual bool DeleteHistory(ConnectionEngine engine, DeleteHistoryFilter filter)
    {
        return false;
    }

    // The forms without an engine read the data source's own engine.
    public virtual string[] GetGroupNames() => this.GetGroupNames(this.Parent?.Engine);

    /// <summary>
    /// With no Parent, a null engine is passed on; the base overloads ignore the engine, and this
    /// one ends up returning null rather than an empty array.
    /// </summary>
    public virtual ConnectionHistoryEntity[] GetHistoryDeleted() => this.GetHistoryDeleted(this.Parent?.Engine);

    public virtual string[] GetMachineNames() => this.GetMachineNames(this.Parent?.Engine);

    public virtual ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID) => this.GetOpenedConnectionInfo(this.Parent?.Engine, connectionID);

    public virtual ConnectionLogEntity[] GetOpenedConnections() => this.GetOpenedConnections(this.Parent?.Engine);

    public virtual string[] GetUserNames() => this.GetUserNames(this.Parent?.Engine);

    /// <summary>Deletes the history the filter selects in the data source's own engine.</summary>
    public virtual bool DeleteHistory(DeleteHistoryFilter filter)
    {
        return this.DeleteHistory(this.Parent?.Engine, filter);
    }

    /// <summary>
    /// The three legacy delete overloads do nothing here; the parameterless and ID forms are also
    /// reached through EntriesDeleteHistoryLegacy.
    /// </summary>
    public virtual void DeleteHistoryLegacy()
    {
    }

    public virtual void DeleteHistoryLegacy(Guid connectionID)
    {
    }

    public virtual void DeleteHistoryLegacy(Guid connectionID, int historyID, Guid historyUuid)
    {
    }

    public virtual bool DeleteLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter)
    {
        return false;
    }

    /// <summary>
    /// Forwards to DeleteHistoryLegacy, so overriding that overload changes both calls.
    /// </summary>
    public virtual void EntriesDeleteHistoryLegacy()
    {
        DeleteHistoryLegacy();
    }

    public virtual void EntriesDeleteHistoryLegacy(Guid connectionID)
    {
        DeleteHistoryLegacy(connectionID);
    }

    public virtual ConnectionLogEntity[] GetAdministrationLog(LogAdministrationFilter filter)
    {
        return Array.Empty<ConnectionLogEntity>();
    }

    public virtual Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
    {
        return null;
    }

    /// <summary>
    /// Unlike GetLog and GetAdministrationLog, which return empty arrays, several queries here,
    /// such as this one, GetHistory and GetOpenedConnections, return null, so callers need a null
    /// check.
    /// </summary>
    public virtual ConnectionLastUsageEntity[] GetConnectionLastUsageLog()
    {
        return null;
    }

    public virtual string[] GetGroupNames(ConnectionEngine engine)
    {
        return ArrayUtils.Empty;
    }

    public virtual ConnectionHistoryEntity[] GetHistory(Guid connectionID)
    {
        return null;
    }

    public virtual ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
    {
        return null;
    }

    public virtual ConnectionLogEntity[] GetLog(LogFilter filter)
    {
        return Array.Empty<ConnectionLogEntity>();
    }

    public virtual LoginAttemptEntity[] GetLoginAttempt(LoginAttemptFilterEntity filter)
    {
        return null;
    }

    public virtual string[] GetMachineNames(ConnectionEngine engine)
    {
        return ArrayUtils.Empty;
    }

    public virtual ConnectionLogEntity[] GetOpenedConnectionInfo(ConnectionEngine engine, Guid connectionID)
    {
        return null;
    }

    public virtual ConnectionLogEntity[] GetOpenedConnections(ConnectionEngine engine)
    {
        return null;
    }

    public virtual ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
    {
        return null;
    }

    public virtual SortableBindingList<AttachmentItem> GetRecodings(Guid connectionLogID)
    {
        return new SortableBindingList<AttachmentItem>();
    }

    public virtual byte[] GetRecordingDocument(AttachmentItem attachmentItem)
    {
        return null;
    }

    public virtual SessionRecordingEpisodeEntity[] GetRecordingEpisodes(SessionRecordingFilter filter)
    {
        return Array.Empty<SessionRecordingEpisodeEntity>();
    }

    public virtual string[] GetRemoteProfilerLogs()
    {
        return null;
    }

    public virtual LogMessageEntity[] GetServerLogs(LogServerFilter filter)
    {
        return null;
    }

    public virtual string[] GetUserNames(ConnectionEngine engine)
    {
        return ArrayUtils.Empty;
    }

    /// <summary>
    /// The only real check in this class: it asks the engine's role for the log clear access right,
    /// and it needs Parent and Parent.Engine to be non-null because neither is null-checked.
    /// </summary>
    public virtual bool HasAccess()
    {
        return Parent.Engine.Role.HasAccess(SecurityRoleDataSourceRight.LogClearAccess);
    }

    /// <summary>
    /// Administration audits go to their own InsertLog overload, which takes no
    /// ConnectionLogMessage.
    /// </summary>
    public virtual void LogAdministrationAudit(LogAdministrationAuditInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }

    public virtual void LogConnectionAdded(LogConnectionAddedInfo info)
    {
        // When offline, nothing is logged and no error is raised; the same two guards open most of
        // the Log methods below.
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionAdded);
    }

    public virtual void LogConnectionCheckedIn(LogConnectionCheckedInInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionCheckedIn);
    }

    public virtual void LogConnectionCheckedOut(LogConnectionCheckedOutInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionCheckedOut);
    }

    /// <summary>
    /// Closing is not logged here at all: there is no guard and no InsertLog call, unlike the
    /// neighbouring methods.
    /// </summary>
    public virtual void LogConnectionClosed(LogConnectionClosedInfo log) { }

    public virtual void LogConnectionComment(LogConnectionCommentInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionComment);
    }

    public virtual void LogConnectionCopied(LogConnectionCopiedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionCopied);
    }

    public virtual void LogConnectionDeleted(LogConnectionDeletedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionDeleted);
    }

    /// <summary>
    /// The email variant reuses the message-sent path and logs the same
    /// ConnectionDaldevelSendMessageSent message.
    /// </summary>
    public virtual void LogConnectionDaldevelSendEmailSent(LogConnectionDaldevelSendMessageSentInfo info)
    {
        LogConnectionDaldevelSendMessageSent(info);
    }

    public virtual void LogConnectionDaldevelSendLinkCreated(LogConnectionDaldevelSendLinkCreatedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionDaldevelSendLinkCreated);
    }

    public virtual void LogConnectionDaldevelSendMessageSent(LogConnectionDaldevelSendMessageSentInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionDaldevelSendMessageSent);
    }

    /// <summary>
    /// The caller supplies the ConnectionLogMessage instead of a fixed one, as LogConnectionEdited
    /// also does.
    /// </summary>
    public virtual void LogConnectionDocumentationExported(LogConnectionDocumentationExportedInfo info, ConnectionLogMessage connectionLogMessage)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, connectionLogMessage);
    }

    public virtual void LogConnectionEdited(LogConnectionEditedInfo info, ConnectionLogMessage connectionLogMessage)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, connectionLogMessage);
    }

    public virtual void LogConnectionEditedUserSpecificSettings(LogConnectionEditedUserSpecificSettingsInfo info, ConnectionLogMessage connectionLogMessage)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        // Passes false for logConnectionUsername, so the InsertLog override is told not to log the
        // connection user name; LogConnectionRemovedUserSpecificSettings does the same, and every
        // other caller keeps the default true.
        InsertLog(info, connectionLogMessage, false);
    }

    public virtual void LogConnectionEditedUserSpecificSettingsThroughConnectionID(Guid connectionID, ConnectionLogMessage connectionLogMessage)
    {
        if (OfflineManager.IsOffline) return;
        // Here the guard is an empty Guid instead of a null info, and the write goes to a
        // dedicated overload that takes only the ID and the message.
        if (connectionID == Guid.Empty) return;

        InsertLogUserSpecificSettingsWithConnectionID(connectionID, connectionLogMessage);
    }

    public virtual void LogConnectionExported(LogConnectionExportedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionExported);
    }

    /// <summary>
    /// This method and the other non-virtual Log methods cannot be overridden, so subclasses change
    /// what they do through the InsertLog overloads they call.
    /// </summary>
    public void LogConnectionInformation(LogConnectionInformationInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionInformation);
    }
    
    public void LogConnectionOpened(LogConnectionOpenedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }

    public virtual void LogConnectionPasswordChanged(LogConnectionPasswordChangedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionPasswordChanged);
    }

    public virtual void LogConnectionPasswordHistoryCleared(LogConnectionPasswordHistoryClearedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionPasswordHistoryCleared);
    }

    public virtual void LogConnectionRemovedUserSpecificSettings(LogConnectionRemovedUserSpecificSettingsInfo info, ConnectionLogMessage connectionLogMessage)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, connectionLogMessage, false);
    }

    public virtual void LogConnectionShortcutAdded(LogConnectionShortcutAddedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionShortcutAdded);
    }

    public virtual void LogConnectionShortcutDeleted(LogConnectionShortcutDeletedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.ConnectionShortcutDeleted);
    }

    public void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.CredentialsSentToPlugin);
    }
    
    public void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }
    
    public virtual void LogRemoteRecordingInterrupted(LogRemoteRecordingInterruptedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info, ConnectionLogMessage.RemoteRecordingInterrupted);
    }

    /// <summary>
    /// Builds an administration audit entry from the request and returns without logging when the
    /// request is null or IsSupported is false; the offline check happens inside
    /// LogAdministrationAudit.
    /// </summary>
    public virtual void LogTemporaryAccessRequestSent(AccessRequestEntity request)
    {
        if (request is null || !IsSupported) return;

        // Parent must be set, because its IDString becomes the audit's first argument and is read
        // without a null check.
        var baseConnectionDataSource = Parent;

        // Joins the fields with " | ", for example "<sent text> | <entry label>: Web01 |
        // <permission label>: View | <duration label>: 1 hour | <request message>"; a null request
        // message leaves the text ending after the last separator.
        var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestSent + " | " +
                      UIResources.lblEntry + ": " + request.ConnectionName + " | " +
                      UIResources.lblRequestedPermission + ": " + request.RequestedPermissionDisplayName + " | " +
                      UIResources.lblRequestedDuration + ": " + request.RequestedDurationDisplay + " | " +
                      request.RequestMessage;

        var info = new LogAdministrationAuditInfo(baseConnectionDataSource.IDString,
            ConnectionLogMessage.TemporaryAccessRequestSent, string.Empty, message);
        LogAdministrationAudit(info);
    }

    public virtual void LogToServer(LogServerInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }

    public void LogVPNClosed(LogVPNClosedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }
    
    public void LogVPNOpened(LogVPNOpenedInfo info)
    {
        if (OfflineManager.IsOffline) return;
        if (info is null) return;

        InsertLog(info);
    }

    /// <summary>
    /// Returns 0, as no entries are restored here.
    /// </summary>
    public virtual int ResurrectEntries(ConnectionHistoryEntity[] connectionsEntities)
    {
        return 0;
    }

    public virtual void RevertEntry(ConnectionHistoryEntity connectionHistoryEntity)
    {
    }

    public virtual bool SaveRecording(SessionRecordingInfo item)
    {
        return false;
    }

    public virtual void UpdateLog(ConnectionLogEntity connectionLog)
    {
    }

    /// <summary>
    /// Returns the group of the connection, or of its parent for a legacy child when a parent is
    /// found; a null connection gives an empty string. The parent is looked up in
    /// EngineCurrencyManager's current engine, not in Parent's engine.
    /// </summary>
    protected static string GetConnectionGroup(Connection connection)
    {
        if (connection == null)
            return string.Empty;

        if (connection.IsChildLegacy)
        {
            var connectionParent = EngineCurrencyManager.DataSourceEngine.FindParent(connection, false);
            if (connectionParent != null)
                return connectionParent.GroupMain;
        }

        return connection.GroupMain;
    }

    /// <summary>
    /// Looks for a parent on every connection, unlike GetConnectionGroup, and prefixes the parent's
    /// expanded name when one is found: a child Web01 under Servers gives "Servers - Web01".
    /// </summary>
    protected static string GetConnectionName(Connection connection)
    {
        if (connection == null)
            return string.Empty;

        var connectionParent = EngineCurrencyManager.DataSourceEngine.FindParent(connection, false);
        if (connectionParent != null)
        {
            return connectionParent.GetNameExpanded() + " - " + connection.GetNameExpanded();
        }

        return connection.GetNameExpanded();
    }

    protected static string GetConnectionNameWithHost(Connection connection)
    {
        if (connection == null)
            return string.Empty;

        var name = connection.GetNameExpanded();
        var hostName = connection.GetHostExpanded();
        if (!string.IsNullOrEmpty(hostName))
            name += " (" + hostName + ")";

        var connectionParent = EngineCurrencyManager.DataSourceEngine.FindParent(connection, false);
        if (connectionParent != null)
        {
            return connectionParent.GetNameExpanded() + " - " + name;
        }

        return name;
    }

    /// <summary>
    /// Each InsertLog overload here is an empty hook; which one runs is chosen at compile time by
    /// the info type that the Log method passes.
    /// </summary>
    protected virtual void InsertLog(LogMacroScriptToolExecutionInfo info)
    {
    }

    protected virtual void InsertLog(LogAdministrationAuditInfo info)
    {
    }

    /// <summary>
    /// Receives most connection events with their message; logConnectionUsername defaults to true
    /// and only the user-specific settings methods pass false.
    /// </summary>
    protected virtual void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage,
        bool logConnectionUsername = true)
    {
    }

    protected virtual void InsertLog(LogVPNClosedInfo info)
    {
    }

    protected virtual void InsertLog(LogVPNOpenedInfo info)
    {
    }

    protected virtual void InsertLog(LogConnectionOpenedInfo info)
    {
    }

    protected virtual void InsertLog(LogServerInfo info)
    {
    }

    /// <summary>
    /// Empty hook for user-specific settings events that are known only by connection ID.
    /// </summary>
    protected virtual void InsertLogUserSpecificSettingsWithConnectionID(Guid connectionID,
        ConnectionLogMessage connectionLogMessage)
    {
    }

    #endregion
}
