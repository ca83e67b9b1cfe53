/*
 * Central logging hub: it turns exceptions into local error, silent-error and debug records, and
 * it turns entry and administration events into activity-log records. Most entry events first
 * append a timestamped line to the local connection log file when that option is FileOnly.
 * CanLogInDataSource and CanLogConnection then decide whether the active data source's log also
 * gets a typed info object. Several writers queue that object with OfflineManager while offline,
 * also store it there when the data source write fails, and rethrow only when offline logging is
 * disabled. Exception paths run through ErrorManager, OfflineManager and UIService in a fixed
 * order, fed by subscriptions made in the static constructor and Initialize.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Daldevel.Licensing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Business.ProductLicense;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.SpiceworksManagement;
using Microsoft.Data.SqlClient;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Being static, the class runs its static constructor before the first member access, so the
    /// event subscriptions made there are in place before any logging method body executes.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Runs the action inside a try and routes any exception to HandleException. The caller
        /// gets no result or exception back, so it cannot tell whether the action completed.
        /// </summary>
        public static void HandleAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Decides how far an exception travels. Known noise is logged at debug level or dropped.
        /// Otherwise LogError writes it and asks ErrorManager, then OfflineManager may switch to
        /// offline mode, and the user sees the detail dialog only when neither claims it. A failure
        /// anywhere in that sequence is written through LogDebug, and a failure of that write is
        /// swallowed, so no exception leaves this method.
        /// </summary>
        public static void HandleException(Exception exception)
        {
            try
            {
                // A disposed Icon is matched by its message text and goes only to the debug file.
                // Because force is false, it is written only when the Error debug level is on. The
                // method then stops without the error dialog or the offline switch.
                if (exception is ObjectDisposedException && exception.Message.Contains("Object name: 'Icon'."))
                {
                    string error = exception.ToString();

                    // With stack traces disabled, only the message is kept instead of the full
                    // ToString text with type, inner exceptions and trace.
                    if (OptionService.Options.DisableStackTrace)
                        error = exception.Message;

                    LogDebug(error, DebugLevel.Error, false);
                    return;
                }


                // && binds tighter than ||. The method returns both for the reentrant grid-cell
                // error and for any exception whose stack trace has no frame containing
                // "Daldevel". Exceptions raised entirely outside that code are dropped without any
                // log.
                if (exception is InvalidOperationException && exception.Message.Contains("Operation is not valid because it results in a reentrant call to the SetCurrentCellAddressCore function.")
                    || exception.StackTrace?.Contains("Daldevel") == false)
                {
                    return;
                }

                // LogError returns true for a null exception or when ErrorManager reports it
                // handled the error. In either case the offline switch and the dialog are skipped.
                if (LogError(exception))
                    return;

                // Reached only for errors ErrorManager did not handle. A true result means the
                // exception was taken as a cause to go offline, which replaces the dialog.
                if (OfflineManager.GoOfflineFromException())
                    return;

                // Last resort: the user sees the detail message only when neither ErrorManager nor
                // the offline switch took the exception.
                UIService.ShowErrorDetailMessage(exception);
            }
            catch (Exception ex)
            {
                // The inner try keeps a failing debug write from escaping the catch block.
                try
                {
                    LogDebug(ex);
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs once per application domain. It subscribes to the silent-log and API-error events
        /// of SpiceworksManager and then calls InitializeDaldevelLogging. Silent-log events from
        /// that manager end up in LogSilentError, with error handling and a prompt allowed.
        /// </summary>
        static LogManager()
        {
            Daldevel.SpiceworksManagement.SpiceworksManager.OnLogSilent += OnSpiceworksLogSilent;
            Daldevel.SpiceworksManagement.SpiceworksManager.OnApiError += OnSpiceworksApiError;
            InitializeDaldevelLogging();
        }

        /// <summary>
        /// Unhandled exceptions are routed here only after this call, because the subscription is
        /// not made in the static constructor. Each call adds another subscription, so calling it
        /// twice logs each unhandled exception twice.
        /// </summary>
        public static void Initialize()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
        }

        /// <summary>
        /// Writes an administration audit entry straight to the current data source. There is no
        /// CanLogInDataSource check and no offline fallback, so a missing data source or a failing
        /// write surfaces to the caller.
        /// </summary>
        public static void LogKeyAgentKeyUsed(string message)
        {
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.KeyAgentKeyUsed, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Returns false without trying when the engine is null or its user is neither
        /// administrator nor vault owner. A failed backup is written as a silent error, with
        /// ErrorManager handling and a prompt, and also becomes false. Otherwise the result is
        /// whatever the data source reports.
        /// </summary>
        public static bool BackupConnectionLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter, string backupPath)
        {
            if (engine == null || !engine.IsAdminOrVaultOwner)
                return false;

            try
            {
                return engine.DataSource.Log.BackupLogs(engine, filter, backupPath);
            }
            catch (Exception ex)
            {
                LogSilentError(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns false when there is no engine or data source, when that log cannot delete, or
        /// when the user lacks administrator or vault-owner rights. There is no try block here, so
        /// an exception from DeleteLogs reaches the caller instead of becoming false.
        /// </summary>
        public static bool DeleteConnectionLogs(ConnectionEngine engine, DeleteConnectionLogFilter filter)
        {
            var dataSource = engine?.DataSource;

            // The null-conditional above covers a null engine, so the engine is known to be
            // non-null when IsAdminOrVaultOwner is read last.
            if (dataSource == null ||
                !dataSource.Log.IsDeleteLogSupported ||
                !engine.IsAdminOrVaultOwner)
            {
                return false;
            }

            return dataSource.Log.DeleteLogs(engine, filter);
        }

        /// <summary>
        /// Appends the call stack at the point of this call to the exception's own stack trace. For
        /// an exception that was never thrown, StackTrace is null and the builder starts empty, so
        /// the result holds only the extended section.
        /// </summary>
        public static string ExtendedStackTrace(this Exception ex)
        {
            if (ex == null)
                return null;
            var sb = new StringBuilder(ex.StackTrace);
            InjectExtendedStackTrace(ex, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Picks which stored time to show. Local shows the local value as is, Utc converts the UTC
        /// value to local time, and ServerLocal shows the UTC value unconverted. Any other kind, or
        /// a null chosen value, gives an empty string. Formatting uses the original culture's
        /// date-time format, so that culture's general pattern applies rather than the current UI
        /// culture's.
        /// </summary>
        public static string FormatDateTime(DateTime? time, DateTime? timeUTC, ConnectionLogGridDateKind dateKind)
        {
            var format = LocalizationManager.OriginalCultureInfo.DateTimeFormat;

            DateTime? dateTime = null;
            switch (dateKind)
            {
                case ConnectionLogGridDateKind.Local:
                    dateTime = time;
                    break;
                case ConnectionLogGridDateKind.Utc:
                    dateTime = timeUTC.ConvertUtcToLocalTime();
                    break;
                case ConnectionLogGridDateKind.ServerLocal:
                    dateTime = timeUTC;
                    break;
            }

            return dateTime != null ? dateTime.Value.ToString(format) : string.Empty;
        }

        /// <summary>
        /// Resolves the close-logging options in three tiers. First comes the entry itself, when
        /// its close mode is Yes or it prompts for a comment. Next comes the first inherited group
        /// whose close mode is not Inherit, scanning the array from its last element back to its
        /// first. Last come the data source settings. For groups [A, B, C] where C is Inherit and B
        /// is set, B's flags are returned and A is never read. An entry mode other than Yes with no
        /// prompt defers to the groups.
        /// </summary>
        public static ConnectionLogOptions GetCloseLogOptions(Connection connection)
        {
            // Group entries and null give null instead of options, so callers must test the
            // result.
            if (connection == null || connection.ConnectionType == ConnectionType.Group)
                return null;

            if (connection.Events.CloseLogsMode == LogsMode.Yes || connection.Events.CloseCommentPrompt)
            {
                return new ConnectionLogOptions(connection.Events.CloseCommentPrompt,
                    connection.Events.CloseCommentIsRequired,
                    connection.Events.TicketNumberIsRequiredOnClose);
            }

            // The inherited groups are read with no engine here, unlike the open-options lookup,
            // which passes one.
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, null);
            for (var i = groups.Length - 1; i >= 0; i--)
            {
                var group = groups[i];
                if (group.Events.CloseLogsMode != LogsMode.Inherit)
                {
                    return new ConnectionLogOptions(group.Events.CloseCommentPrompt,
                        group.Events.CloseCommentIsRequired,
                        group.Events.TicketNumberIsRequiredOnClose);
                }
            }

            var dataSourceSettings = ConnectionManager.DataSource.Context.DataSourceSettings;
            return new ConnectionLogOptions(dataSourceSettings.CloseCommentPrompt, dataSourceSettings.CloseCommentIsRequired, dataSourceSettings.TicketNumberIsRequiredOnClose);
        }

        /// <summary>
        /// Same three-tier lookup as the close options, using the open mode, the open comment flags
        /// and the ticket requirement on open. Unlike the close lookup, group-type entries are not
        /// excluded.
        /// </summary>
        public static ConnectionLogOptions GetOpenLogOptions(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return null;

            if (connection.Events.OpenLogsMode == LogsMode.Yes || connection.Events.OpenCommentPrompt)
            {
                return new ConnectionLogOptions(connection.Events.OpenCommentPrompt,
                    connection.Events.OpenCommentIsRequired,
                    connection.Events.TicketNumberIsRequiredOnOpen);
            }

            // Without a caller engine, the entry's own engine (or the default) is used, so the
            // inherited groups come from that engine. LogConnectionViewed passes its engine
            // through here.
            engine ??= connection.EngineOrDefault();
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
            for (var i = groups.Length - 1; i >= 0; i--)
            {
                var group = groups[i];
                if (group.Events.OpenLogsMode != LogsMode.Inherit)
                {
                    return new ConnectionLogOptions(group.Events.OpenCommentPrompt,
                        group.Events.OpenCommentIsRequired,
                        group.Events.TicketNumberIsRequiredOnOpen);
                }
            }

            var dataSourceSettings = ConnectionManager.DataSource.Context.DataSourceSettings;
            return new ConnectionLogOptions(dataSourceSettings.OpenCommentPrompt, dataSourceSettings.OpenCommentIsRequired, dataSourceSettings.TicketNumberIsRequiredOnOpen);
        }

        /// <summary>
        /// Same three-tier lookup applied to credential views. ViewLogsMode decides whether a level
        /// is used, and the credential-viewed prompt, comment and ticket flags form the result.
        /// </summary>
        public static ConnectionLogOptions GetViewLogOptions(Connection connection)
        {
            if (connection == null)
                return null;

            if (connection.Events.ViewLogsMode == LogsMode.Yes || connection.Events.CredentialViewedPrompt)
            {
                return new ConnectionLogOptions(connection.Events.CredentialViewedPrompt,
                    connection.Events.CredentialViewedCommentIsRequired,
                    connection.Events.TicketNumberIsRequiredOnCredentialViewed);
            }

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, null);
            for (var i = groups.Length - 1; i >= 0; i--)
            {
                var group = groups[i];
                if (group.Events.ViewLogsMode != LogsMode.Inherit)
                {
                    return new ConnectionLogOptions(group.Events.CredentialViewedPrompt,
                        group.Events.CredentialViewedCommentIsRequired,
                        group.Events.TicketNumberIsRequiredOnCredentialViewed);
                }
            }

            var dataSourceSettings = ConnectionManager.DataSource.Context.DataSourceSettings;
            return new ConnectionLogOptions(dataSourceSettings.CredentialViewedPrompt, dataSourceSettings.CredentialViewedCommentIsRequired, dataSourceSettings.TicketNumberIsRequiredOnCredentialViewed);
        }

        /// <summary>
        /// Records the clear under the current data source, with the filter's date in brackets
        /// after the resource text, as in "&lt;cleared text&gt; [&lt;date&gt;]". A null filter
        /// writes nothing.
        /// </summary>
        public static void LogActivityLogCleared(DeleteConnectionLogFilter connectionLogFilter)
        {
            if (connectionLogFilter == null)
                return;

            var message = $"{BusinessResources.ConnectionLogMessage_ActivityLogCleared} [{connectionLogFilter.Date.FormatDate()}]";
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.ActivityLogCleared, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// An added attachment is recorded under the ConnectionAttachmentUpdated message kind. All
        /// four attachment events share LogAttachmentMessage and differ only in that kind.
        /// </summary>
        public static void LogAttachmentAdded(Connection connection, string attachmentName)
        {
            LogAttachmentMessage(ConnectionLogMessage.ConnectionAttachmentUpdated, connection, attachmentName);
        }

        public static void LogAttachmentDeleted(Connection connection, string attachmentName)
        {
            LogAttachmentMessage(ConnectionLogMessage.ConnectionAttachmentDeleted, connection, attachmentName);
        }

        public static void LogAttachmentDocumentUpdated(Connection connection, string attachmentName)
        {
            LogAttachmentMessage(ConnectionLogMessage.ConnectionAttachmentDocumentUpdated, connection, attachmentName);
        }

        public static void LogAttachmentEdited(Connection connection, string attachmentName)
        {
            LogAttachmentMessage(ConnectionLogMessage.ConnectionAttachmentEdited, connection, attachmentName);
        }

        // The front end's engine-first call forms: the entry names its data source.
        public static void LogAttachmentDeleted(ConnectionEngine engine, Connection connection, string attachmentName) => LogAttachmentDeleted(connection, attachmentName);

        /// <summary>
        /// The engine argument is not read. The call goes to the two-argument form and so logs
        /// under the current data source.
        /// </summary>
        public static void LogAttachmentDocumentUpdated(ConnectionEngine engine, Connection connection, string attachmentName) => LogAttachmentDocumentUpdated(connection, attachmentName);

        public static void LogAttachmentEdited(ConnectionEngine engine, Connection connection, string attachmentName) => LogAttachmentEdited(connection, attachmentName);

        /// <summary>
        /// Business-unit events pass the unit's name as the audit target through LogBusinessUnit. A
        /// null unit writes nothing.
        /// </summary>
        public static void LogBusinessUnitAdded(BusinessUnitEntity businessUnit)
        {
            LogBusinessUnit(businessUnit, ConnectionLogMessage.BusinessUnitAdded);
        }

        public static void LogBusinessUnitDeleted(BusinessUnitEntity businessUnit)
        {
            LogBusinessUnit(businessUnit, ConnectionLogMessage.BusinessUnitDeleted);
        }

        public static void LogBusinessUnitEdited(BusinessUnitEntity businessUnit)
        {
            LogBusinessUnit(businessUnit, ConnectionLogMessage.BusinessUnitEdited);
        }

        /// <summary>
        /// Needs both objects. The message puts the repository's display name first and the
        /// business unit's name second, matching the order of the resource string's placeholders.
        /// </summary>
        public static void LogBusinessUnitVaultAdded(BusinessUnitEntity businessUnit, RepositoryEntity repository)
        {
            if (businessUnit == null || repository == null)
                return;

            var message = string.Format(MsgResources.RepositoryXAddedToBusinessUnitY, repository.DisplayName, businessUnit.Name);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.BusinessUnitVaultAdded, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Mirror of the add case, with the removal resource text and message kind.
        /// </summary>
        public static void LogBusinessUnitVaultRemoved(BusinessUnitEntity businessUnit, RepositoryEntity repository)
        {
            if (businessUnit == null || repository == null)
                return;

            var message = string.Format(MsgResources.RepositoryXRemovedFromBusinessUnitY, repository.DisplayName, businessUnit.Name);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.BusinessUnitVaultRemoved, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The local file line is written before any data source check, so it appears even when the
        /// data source has no log or the entry is excluded. Root entries also trigger a debug
        /// record with the current call stack. Because force is false, that record is written only
        /// if the Error debug level is on.
        /// </summary>
        public static void LogConnectionAdded(Connection connection)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_AddConnection} - '{connection}' ({GetTypeName(connection)})");
            if (connection.ConnectionType == ConnectionType.Root) LogManager.LogDebug("Creating Root" + Environment.NewLine + Environment.StackTrace, DebugLevel.Error);

            // CanLogInDataSource is tested first, so the entry rules are evaluated only when the
            // current data source can log at all.
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionAddedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionAdded(info);
        }

        /// <summary>
        /// Records the check-in in the engine's data source and tags the info with that data
        /// source's ID string instead of the current one's.
        /// </summary>
        public static void LogConnectionCheckedIn(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_Checkin} - '{connection}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection, engine))
                return;
            var info = new LogConnectionCheckedInInfo(connection, engine.DataSource.IDString, connection.RepositoryID);
            engine.DataSource.Log.LogConnectionCheckedIn(info);
        }

        /// <summary>
        /// The expiration is stored twice: as given in the UTC field, and converted by ToLocalTime
        /// for the local field. ToLocalTime treats an Unspecified value as UTC and leaves a Local
        /// value unchanged. With an expiration of 12:00 UTC on a machine at UTC-5, EndDateTime
        /// becomes 07:00.
        /// </summary>
        public static void LogConnectionCheckedOut(Connection connection, string comment,
            DateTime? expirationDate, ConnectionEngine engine)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_Checkout} - '{connection}' ({GetTypeName(connection)})");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            // The comment typed at checkout is stored as the info's Prompt.
            var info = new LogConnectionCheckedOutInfo(connection, engine.DataSource.IDString, connection.RepositoryID)
            {
                Prompt = comment
            };
            if (expirationDate != null)
            {
                info.EndDateTimeUtc = expirationDate;
                info.EndDateTime = expirationDate.Value.ToLocalTime();
            }
            engine.DataSource.Log.LogConnectionCheckedOut(info);
        }

        /// <summary>
        /// Close events start with the local file line, then either leave the machine or go to a
        /// data source. On a jump session, unless forceLog is set, the info is wrapped in a
        /// JumpMessage and sent on the "RDMLog" virtual channel, and nothing is written to a data
        /// source here. Otherwise the data source is looked up by the ID carried in the info, not
        /// the current one, and an unknown ID writes nothing.
        /// </summary>
        public static void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo, bool forceLog = false)
        {
            var connection = logConnectionClosedInfo.Connection;
            if (connection != null)
            {
                WriteLocalLog($"{BusinessResources.LogMessage_Disconnected} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
                // The message carries the jump command's ID and local UTC time together with this
                // machine's current UTC time, so both times travel with the log information.
                if (!forceLog && connection.JumpCommand.IsJump)
                {
                    var message = new JumpMessage()
                    {
                        Type = JumpMessageType.LogMessage,
                        LogInfo = logConnectionClosedInfo.ToJumpMessageLogInformation(),
                        JumpID = connection.JumpCommand.ID.ToGuid(),
                        LocalDateTimeUtc = connection.JumpCommand.LocalDateTimeUtc,
                        ServerUtcDateTime = DateTime.UtcNow
                    };
                    VirtualChannelManager.SendMessage("RDMLog", message);
                    return;
                }
            }

            // A null connection passes CanLogConnection. Close infos without an entry, such as
            // those built by LogConnectionClosedManual for an entry no longer found, therefore
            // still reach the data source.
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            // new Guid throws FormatException when the stored ID is not a valid GUID string. That
            // exception is raised outside the try below and reaches the caller.
            var dataSource = DataSourceManager.FindDataSource(new Guid(logConnectionClosedInfo.DataSourceID));
            if (dataSource != null)
            {
                try
                {
                    // While offline, the close is queued by OfflineManager instead of sent.
                    if (OfflineManager.IsOffline)
                    {
                        OfflineManager.LogConnectionClosed(logConnectionClosedInfo);
                    }
                    else
                    {
                        dataSource.Log.LogConnectionClosed(logConnectionClosedInfo);
                    }
                }
                catch
                {
                    // On a failed write the info is still handed to the offline store first. The
                    // bare throw then rethrows the original exception, with its stack, only when
                    // offline logging is disabled; otherwise the failure is absorbed. If the
                    // offline write itself throws, that exception leaves instead.
                    OfflineManager.LogConnectionClosed(logConnectionClosedInfo);
                    if (OfflineManager.LogToOfflineDisabled)
                        throw;
                }
            }
        }

        /// <summary>
        /// Looks up the open log record by its ID in the engine's data source and closes only the
        /// first match. A null or empty result writes nothing.
        /// </summary>
        public static void LogConnectionClosedManual(ConnectionEngine engine, Guid connectionLogID)
        {
            ConnectionLogEntity[] connectionLogs = engine.DataSource.Log.GetOpenedConnectionInfo(engine, connectionLogID);
            if (connectionLogs == null || connectionLogs.Length == 0)
                return;

            LogConnectionClosedManual(connectionLogs[0]);
        }

        /// <summary>
        /// Rebuilds a close info for an open log record. The entry is searched for in the data
        /// source engine by the record's connection ID; when it is missing, the info carries no
        /// repository and no connection. Without a connection, LogConnectionClosed writes no local
        /// file line and skips the jump check. It still logs to the data source, because
        /// CanLogConnection accepts null.
        /// </summary>
        public static void LogConnectionClosedManual(ConnectionLogEntity connectionLog)
        {
            // A null record, or one without a connection ID, is ignored.
            if (connectionLog?.ConnectionID == null)
                return;

            string connectionIDString = connectionLog.ConnectionID.ToString();
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionIDString);
            var logConnectionClosedInfo = connection == null
                ? new LogConnectionClosedInfo(connectionLog.ID.ToString(), ConnectionManager.DataSource.ID.ToString(), null, null, null, false, null, null)
                : new LogConnectionClosedInfo(connectionLog.ID.ToString(), ConnectionManager.DataSource.IDString, connection.RepositoryID, connection, null, false, null, null);
            // Marks the close as done by hand before it is written.
            logConnectionClosedInfo.CloseMode = LogConnectionClosedMode.ClosedManually;
            LogConnectionClosed(logConnectionClosedInfo);
        }

        /// <summary>
        /// The local line adds the entry's main group in brackets, as in "&lt;copied text&gt; -
        /// '&lt;entry&gt;' (&lt;type&gt;) [&lt;group&gt;]".
        /// </summary>
        public static void LogConnectionCopied(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ConnectionCopied} - '{connection}' ({GetTypeName(connection)}) [{connection.GroupMain}]");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionCopiedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionCopied(info);
        }

        /// <summary>
        /// The local line uses the expanded name and is written even when the data source checks
        /// below stop the record.
        /// </summary>
        public static void LogConnectionDeleted(Connection connection)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_DeleteConnection} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            // Deletions are not logged from here when the data source is BRAROVAN.
            if (!CanLogInDataSource || !CanLogConnection(connection) || DataSourceManager.IsBrarovan)
                return;
            var info = new LogConnectionDeletedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionDeleted(info);
        }

        /// <summary>
        /// Gated by the engine's data source log support rather than by CanLogInDataSource. An
        /// export from an engine other than the current one is therefore logged when that engine's
        /// log works, even if the current one cannot log.
        /// </summary>
        public static void LogConnectionDocumentationExported(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ExportedDocumentation} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

            if (!engine.DataSource.Log.IsSupported || !CanLogConnection(connection, engine))
                return;
            var info = new LogConnectionDocumentationExportedInfo(connection, engine.DataSource.IDString, connection.RepositoryID);
            engine.DataSource.Log.LogConnectionDocumentationExported(info, ConnectionLogMessage.ConnectionDocumentationExported);
        }

        /// <summary>
        /// Edit events go to LogConnectionEdited with the EditConnection kind. Several events below
        /// reuse that same data source call with their own kind.
        /// </summary>
        public static void LogConnectionEdited(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_EditConnection} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionEditedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionEdited(info, ConnectionLogMessage.EditConnection);
        }

        /// <summary>
        /// When per-user overrides are disabled, nothing is written, not even the local file line.
        /// </summary>
        public static void LogConnectionEditedUserSpecificSettings(Connection connection)
        {
            if (connection == null || !ConnectionOverrideManager.ConnectionUserOverrideEnabled())
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_EditedUserSpecificSettings} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionEditedUserSpecificSettingsInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionEditedUserSpecificSettings(info, ConnectionLogMessage.ConnectionUserOverrideEdited);
        }

        /// <summary>
        /// ID-only form: an empty GUID is ignored. Because there is no entry object, the
        /// CanLogConnection rules are not applied, and the data source resolves the entry from the
        /// ID.
        /// </summary>
        public static void LogConnectionEditedUserSpecificSettings(Guid connectionID)
        {
            if (connectionID == Guid.Empty || !ConnectionOverrideManager.ConnectionUserOverrideEnabled())
                return;

            WriteLocalLog(BusinessResources.ConnectionLogMessage_EditedUserSpecificSettings + " - ID: " + connectionID);
            if (!CanLogInDataSource)
                return;
            ConnectionManager.DataSource.Log.LogConnectionEditedUserSpecificSettingsThroughConnectionID(connectionID, ConnectionLogMessage.ConnectionUserOverrideEdited);
        }

        /// <summary>
        /// The export format is passed into the info along with the entry, the current data source
        /// ID and the entry's repository.
        /// </summary>
        public static void LogConnectionExported(Connection connection, LogConnectionExportedFormat format)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ExportedConnection} - '{connection}' ({GetTypeName(connection)}) [{connection.GroupMain}]");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionExportedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, format);
            ConnectionManager.DataSource.Log.LogConnectionExported(info);
        }

        /// <summary>
        /// Here the resource text goes in the third argument, the one other audit calls use for a
        /// target name or an empty string, and the details are null.
        /// </summary>
        public static void LogConnectionHistoryVersionReset()
        {
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.ConnectionHistoryVersionReset,
                BusinessResources.ConnectionLogMessage_ConnectionHistoryVersionReset, null);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The macOS call form: a message about an entry, logged in the entry's data source and repository.
        /// </summary>
        public static void LogConnectionInformation(Connection connection, string message, bool handleException = true)
        {
            // Without an entry nothing is built. Otherwise the message is wrapped with the current
            // data source ID and the entry's repository.
            if (connection == null)
                return;

            LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message), handleException);
        }

        /// <summary>
        /// Writes the local line with the expanded name and the message, then the data source
        /// record, using the same offline queue and fallback as the other writers.
        /// </summary>
        public static void LogConnectionInformation(LogConnectionInformationInfo logConnectionInformationInfo, bool handleException = true)
        {
            if (logConnectionInformationInfo?.Connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_Info} - '{logConnectionInformationInfo.Connection.GetNameExpanded()}': {logConnectionInformationInfo.Message}");
            if (!CanLogInDataSource || !CanLogConnection(logConnectionInformationInfo.Connection))
                return;

            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogConnectionInformation(logConnectionInformationInfo);
                }
                else
                {
                    // The caller's handleException choice is applied only on the online path. The
                    // offline path keeps whatever the info already held.
                    logConnectionInformationInfo.HandleException = handleException;
                    ConnectionManager.DataSource.Log.LogConnectionInformation(logConnectionInformationInfo);
                }
            }
            catch
            {
                // Before the offline fallback, HandleException is forced to true regardless of the
                // caller's choice.
                logConnectionInformationInfo.HandleException = true;
                OfflineManager.LogConnectionInformation(logConnectionInformationInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
            
        }

        /// <summary>
        /// Open events follow the same pattern as LogConnectionClosed, with jump forwarding and the
        /// offline fallback. Unlike the close path, the record always goes to the current data
        /// source rather than to one found by the info's ID.
        /// </summary>
        public static void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo, bool forceLog = false)
        {
            var connection = logConnectionOpenedInfo.Connection;
            if (connection != null)
            {
                WriteLocalLog($"{BusinessResources.LogMessage_Connecting} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

                if (!forceLog && connection.JumpCommand.IsJump)
                {
                    var message = new JumpMessage()
                    {
                        Type = JumpMessageType.LogMessage,
                        LogInfo = logConnectionOpenedInfo.ToJumpMessageLogInformation(),
                        JumpID = connection.JumpCommand.ID.ToGuid(),
                        LocalDateTimeUtc = connection.JumpCommand.LocalDateTimeUtc,
                        ServerUtcDateTime = DateTime.UtcNow
                    };
                    VirtualChannelManager.SendMessage("RDMLog", message);
                    return;
                }
            }


            // A null connection in the info skips the file line but still reaches the data source,
            // since CanLogConnection returns true for null.
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogConnectionOpened(logConnectionOpenedInfo);
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogConnectionOpened(logConnectionOpenedInfo);
                }
            }
            catch
            {
                // Same rule as the close path: queue offline first, and rethrow only when offline
                // logging is disabled.
                OfflineManager.LogConnectionOpened(logConnectionOpenedInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }

        }

        /// <summary>
        /// Password changes use their own data source call. The local line shows the expanded entry
        /// name.
        /// </summary>
        public static void LogConnectionPasswordChanged(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_PasswordChanged} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionPasswordChangedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionPasswordChanged(info);
        }

        /// <summary>
        /// Writes to the engine's data source with no CanLogInDataSource or CanLogConnection check.
        /// Private, dynamic and PAM entries are therefore recorded too, and a failure reaches the
        /// caller.
        /// </summary>
        public static void LogConnectionPasswordHistoryCleared(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_PasswordHistoryCleared} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            var info = new LogConnectionPasswordHistoryClearedInfo(connection, engine.DataSource.IDString, connection.RepositoryID);
            engine.DataSource.Log.LogConnectionPasswordHistoryCleared(info);
        }

        /// <summary>
        /// The local line names the current repository instead of the entry type. Recipients are
        /// stored only when the data source is a hub; other data sources get the info without them.
        /// </summary>
        public static void LogConnectionPasswordSentByEmailWithDaldevelSend(Connection connection, string[] recipients = null)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_DaldevelSendMessageSent} - '{connection.GetNameExpanded()}' ({RepositoryManager.RepositoryName})");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            ConnectionManager.DataSource.Log.LogConnectionDaldevelSendEmailSent(DataSourceManager.IsHub ?
                new LogConnectionDaldevelSendMessageSentInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, recipients) :
                new LogConnectionDaldevelSendMessageSentInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID));
        }

        /// <summary>
        /// recipients must not be null, since string.Join throws ArgumentNullException for a null
        /// array before anything is written. The local line lists the recipients comma-separated,
        /// so two recipients give "alpha, beta" inside the RecipientsX text.
        /// </summary>
        public static void LogConnectionPasswordSentByInAppMessage(Connection connection, string[] recipients)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_DaldevelSendMessageSent} - {string.Format(MsgResources.RecipientsX, string.Join(", ", recipients))}");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionDaldevelSendMessageSentInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, recipients);
            ConnectionManager.DataSource.Log.LogConnectionDaldevelSendMessageSent(info);
        }

        /// <summary>
        /// Permission changes are stored through LogConnectionEdited under the PermissionChanged
        /// kind.
        /// </summary>
        public static void LogConnectionPermissionsChanged(Connection connection)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_PermissionChanged} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionPermissionsChangedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionEdited(info, ConnectionLogMessage.PermissionChanged);
        }

        /// <summary>
        /// The engine defaults to the entry's own. Both the private-vault rule and the record use
        /// that engine's data source.
        /// </summary>
        public static void LogConnectionPropertiesViewed(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return;

            engine ??= connection.EngineOrDefault();
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ConnectionViewed} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

            if (!CanLogInDataSource || !CanLogConnection(connection, engine))
                return;

            var info = new LogConnectionPropertiesViewedInfo(connection, engine.DataSource.IDString, connection.RepositoryID);
            engine.DataSource.Log.LogConnectionEdited(info, ConnectionLogMessage.ConnectionPropertiesViewed);
        }

        /// <summary>
        /// Unlike the edited form, this one does not check whether per-user overrides are enabled.
        /// </summary>
        public static void LogConnectionRemovedUserSpecificSettings(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_RemovedUserSpecificSettings} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionRemovedUserSpecificSettingsInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionRemovedUserSpecificSettings(info, ConnectionLogMessage.ConnectionUserOverrideRemoved);
        }

        /// <summary>
        /// The local line carries only the resource text, not the entry name.
        /// </summary>
        public static void LogConnectionShareableLinkCreatedWithDaldevelSend(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog(BusinessResources.ConnectionLogMessage_DaldevelSendLinkCreated);

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionDaldevelSendLinkCreatedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionDaldevelSendLinkCreated(info);
        }

        /// <summary>
        /// The local line uses the plain entry text plus its main group, while the delete case
        /// below uses the expanded name.
        /// </summary>
        public static void LogConnectionShortcutAdded(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ShortcutAdded} - '{connection}' ({GetTypeName(connection)}) [{connection.GroupMain}]");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionShortcutAddedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionShortcutAdded(info);
        }

        public static void LogConnectionShortcutDeleted(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_ShortcutDeleted} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)}) [{connection.GroupMain}]");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionShortcutDeletedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionShortcutDeleted(info);
        }

        /// <summary>
        /// Records a view-type event as an opened log entry, then may log a second one on the
        /// credential entry that the viewed entry uses. The target is taken from the entry's
        /// credential link. For macros it is replaced by the linked-connection or send-keys
        /// credential, and it is replaced again by a private-vault search when one is set. The
        /// second record is written only when the viewed entry is not itself a vault credential, a
        /// target was found, and the target's open options ask for a comment.
        /// </summary>
        public static void LogConnectionViewed(Connection connection, string message,
                                               OpenSessionComment prompt,
                                               ConnectionLogMessage connectionLogMessage, string username = null,
                                               ConnectionEngine engine = null)
        {
            if (connection == null)
                return;

            // The local line uses the message kind's enum text, so each viewed kind reads
            // differently.
            WriteLocalLog($"{connectionLogMessage.GetEnumText()} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");

            // Without an engine, the current data source engine is used for the checks, the
            // offline test and every write below.
            engine ??= EngineCurrencyManager.DataSourceEngine;
            if (!CanLogInDataSource || !CanLogConnection(connection, engine))
                return;

            var repositoryID = connection.RepositoryID;
            // A missing prompt gives empty comment and ticket strings rather than nulls. Both
            // values are reused for the credential record.
            var comment = prompt != null ? prompt.Comment : string.Empty;
            var ticketNumber = prompt != null ? prompt.TicketNumber : string.Empty;
            // Each record gets a fresh GUID from Guid.NewGuid as its log ID, and the username
            // falls back to an empty string.
            var logInfo = new LogConnectionOpenedInfo(connection, ConnectionManager.DataSourceID, repositoryID,
                                                      message,
                                                      username ?? string.Empty,
                                                      Guid.NewGuid(),
                                                      string.Empty)
            {
                SupportClose = false,
                ConnectionLogMessage = connectionLogMessage,
                Prompt = comment,
                TicketNumber = ticketNumber,
            };
            try
            {
                if (engine.IsOffline)
                {
                    // An offline engine whose data source cannot keep offline logs returns here.
                    // This also skips the credential-target record further down.
                    if (!engine.DataSource.Offline.IsOfflineLogsSupported)
                        return;
                    OfflineManager.LogConnectionOpened(logInfo, engine);
                }
                else
                {
                    engine.DataSource.Log.LogConnectionOpened(logInfo);
                }
            }
            catch
            {
                // A failed write is queued offline through the same engine and rethrown only when
                // offline logging is disabled. A rethrow also skips the credential-target record.
                OfflineManager.LogConnectionOpened(logInfo, engine);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }

            Connection targetCredentialConnection = null;
            // The entry's own credential link gives the first candidate target.
            if (!string.IsNullOrEmpty(connection.CredentialConnectionID))
            {
                targetCredentialConnection = engine.FindConnection(connection.CredentialConnectionID);
            }

            //If it's a macro we do the log on the target connection
            if (connection.ConnectionType == ConnectionType.Macro)
            {
                // For a macro, a linked-connection type takes precedence over a linked send-keys
                // type when both are present. Either one replaces the candidate found above.
                if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.LinkedConnection))
                {
                    targetCredentialConnection = engine.FindConnection(connection.DataEntry.CredentialConnectionID);
                }
                else if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.LinkedSendKeys))
                {
                    targetCredentialConnection = engine.FindConnection(connection.DataEntry.SendKeyCredentialConnectionID);
                }
            }

            // The private-vault search runs last. When a search string is set, its result replaces
            // every earlier candidate, even when the search finds nothing and a null ID is passed
            // to FindConnection.
            if (!string.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString))
            {
                var privateSearchStringResult = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter
                {
                    SearchString = connection.CredentialPrivateVaultSearchString,
                    ConnectionTypes = new[] { ConnectionType.VaultCredential }
                });

                targetCredentialConnection = engine.FindConnection(privateSearchStringResult?.GetConnectionID(false, false, false));
            }

            // GetOpenLogOptions gets the engine, so the target's inherited groups come from the
            // same engine. It returns null only for a null entry, which the check before it rules
            // out.
            if (connection.ConnectionType != ConnectionType.VaultCredential
                && targetCredentialConnection != null
                && GetOpenLogOptions(targetCredentialConnection, engine).PromptComment)
            {
                // The target record copies the first record's message, user, comment and ticket.
                // It gets its own log ID and keeps the viewed entry's repository ID.
                var logInfoTarget = new LogConnectionOpenedInfo(
                    targetCredentialConnection,
                    ConnectionManager.DataSourceID,
                    repositoryID,
                    logInfo.Message,
                    logInfo.ConnectionUserName,
                    Guid.NewGuid(),
                    string.Empty)
                {
                    Prompt = comment,
                    TicketNumber = ticketNumber,
                };
                // Unlike the first write, an offline engine here queues the record without
                // checking IsOfflineLogsSupported. Reaching this point with an offline engine
                // already required that support.
                try
                {
                    if (engine.IsOffline)
                    {
                        OfflineManager.LogConnectionOpened(logInfoTarget, engine);
                    }
                    else
                    {
                        engine.DataSource.Log.LogConnectionOpened(logInfoTarget);
                    }
                }
                catch
                {
                    OfflineManager.LogConnectionOpened(logInfoTarget, engine);
                    if (OfflineManager.LogToOfflineDisabled)
                        throw;
                }
            }

        }

        /// <summary>
        /// Besides the local line, the same text goes to the debug file when the Plugin debug level
        /// is enabled. The data source record then follows the usual offline rules, with the
        /// caller's handleException set on the info for every path.
        /// </summary>
        public static void LogCredentialsSentToPlugin(Connection connection, bool handleException = true)
        {
            if (connection == null)
                return;

            var message = $"{BusinessResources.LogMessage_CredentialsSentToPlugin} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})";
            WriteLocalLog(message);
            if (OptionManager.Options.IsDebugLevel(DebugLevel.Plugin))
                LogDebug(message, DebugLevel.Plugin);
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogCredentialsSentToPluginInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID)
            {
                HandleException = handleException
            };
            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogCredentialsSentToPlugin(info);
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogCredentialsSentToPlugin(info);
                }
            }
            catch
            {
                OfflineManager.LogCredentialsSentToPlugin(info);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// Wraps the text in a lambda so both overloads share one path. The string is already built
        /// by the caller, so no work is saved here.
        /// </summary>
        public static void LogDebug(string text, DebugLevel level = DebugLevel.Error, bool force = false)
        {
            LogDebug(() => text, level, force);
        }

        /// <summary>
        /// Builds the text lazily: getText runs at most once, and only if something consumes it.
        /// The debug file and the profile viewer receive the text when the level is enabled or
        /// force is set. Separately, when the viewer is visible and profiling is on, Trace messages
        /// at the Advanced profiler level and Profiler messages go to the profiler pane. With level
        /// Profiler, the debug level off, and the viewer visible with profiling on, getText runs
        /// once and the text appears only in the profiler pane.
        /// </summary>
        public static void LogDebug(Func<string> getText, DebugLevel level = DebugLevel.Error, bool force = false)
        {
            string text = null;

            if (OptionManager.Options.IsDebugLevel(level) || force)
            {
                // The lock keeps lines from different threads from interleaving in the debug file
                // and serializes the viewer call with the file write. No other writer in this
                // class takes it.
                lock (logDebugFileLock)
                {
                    // The ??= inside the interpolation calls getText and caches the result in text
                    // for the profiler branches below. Each line holds the date and time in
                    // brackets, then DEBUG and the text, then CRLF.
                    var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}]DEBUG {text ??= getText()}\r\n";
                    WriteToFile(FileManager.LogDebugFileName, error);

                    if (ProfileManager.Viewer?.Visible == true)
                        ProfileManager.Viewer.LogDebug(text);
                }
            }

            // The profiler pane is fed only while the viewer is visible, regardless of the debug
            // level or force above.
            if (ProfileManager.Viewer?.Visible != true)
                return;

            if (!DebugStopwatchManager.IsProfilingEnabled)
                return;
            // text ?? getText() reuses the string already built for the file when there is one, so
            // getText still runs at most once.
            if (level == DebugLevel.Trace && ProfileManager.IsProfilerLevel(ProfilerLevel.Advanced))
                ProfileManager.Viewer.LogProfiler(text = text ?? getText());
            else if (level == DebugLevel.Profiler)
                ProfileManager.Viewer.LogProfiler(text = text ?? getText());
        }

        /// <summary>
        /// The same, under the argument names the front end passes.
        /// </summary>
        public static bool LogDebug(Exception exception, bool showErrorMessage, bool showDebugMessage) => LogDebug(exception, handleError: showErrorMessage, showPrompt: showDebugMessage);

        /// <summary>
        /// An exception whose message may hold secrets (isSensible) is written by its type only, unless
        /// forceUseException asks for the exception itself.
        /// </summary>
        public static bool LogDebug(Exception exception, bool handleError = false, bool showPrompt = true, bool isSensible = false, bool forceUseException = false)
        {
            // The sensible case writes only the exception's full type name, at the Error debug
            // level. It returns false without ErrorManager handling or a prompt.
            if (isSensible && !forceUseException)
            {
                LogDebug(exception?.GetType().FullName);
                return false;
            }

            // Prompts are suppressed while the application is exiting, whatever the caller asked.
            showPrompt &= !ApplicationManager.IsExiting;

            // With the Error debug level or the profiler on, the exception goes to LogSilentError,
            // and the result tells whether ErrorManager handled it. Otherwise nothing is stored,
            // and a development computer only echoes the exception to the console.
            if (OptionManager.Options.IsDebugLevel(DebugLevel.Error) || ProfileManager.IsEnabled)
            {
                return LogSilentError(exception, handleError, showPrompt);
            }

            if (SystemManager.IsDevelopmentComputer)
                Console.WriteLine(exception.ToString());
            return false;
        }

        /// <summary>
        /// Logs through LogDebug with neither ErrorManager handling nor a prompt, so the result is
        /// always false.
        /// </summary>
        public static bool LogDebugErrorWithoutErrorHandling(Exception e)
        {
            return LogDebug(e, false, false);
        }

        /// <summary>
        /// Records that deleted entries were cleared, with the cut-off date in brackets, in the
        /// given data source's log. A null data source writes nothing.
        /// </summary>
        public static void LogDeletedEntryCleared(BaseConnectionDataSource dataSource, DateTime date)
        {
            if (dataSource == null)
                return;
            var message = $"{BusinessResources.ConnectionLogMessage_DeletedEntryCleared} [{date.FormatDate()}]";
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.DeletedEntryCleared, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogDocumentUpdated(Connection connection)
        {
            if (connection == null)
                return;
            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_DocumentUpdated} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;
            var info = new LogConnectionDocumentUpdatedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogConnectionEdited(info, ConnectionLogMessage.ConnectionDocumentUpdated);
        }

        /// <summary>
        /// Same form as the deleted-entry case, applied to entry history.
        /// </summary>
        public static void LogEntryHistoryCleared(BaseConnectionDataSource dataSource, DateTime date)
        {
            if (dataSource == null)
                return;
            var message = $"{BusinessResources.ConnectionLogMessage_EntryHistoryCleared} [{date.FormatDate()}]";
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.EntryHistoryCleared, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// All gates are checked up front, so a failed resurrection of an excluded entry leaves no
        /// trace, not even a local file line. The reason text follows the entry name.
        /// </summary>
        public static void LogEntryResurrectionFailed(Connection connection, string reason)
        {
            if (connection == null || !CanLogInDataSource || !CanLogConnection(connection))
                return;
            var message = $"{BusinessResources.ConnectionLogMessage_EntryResurrectionFailed} ({connection.GetNameExpanded()}) : {reason}";
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.EntryResurrectionFailed, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Returns whether the error counts as handled. A null exception counts as handled without
        /// any log. A user-cancel exception, as matched by IsException, goes straight to
        /// ErrorManager unlogged. Other exceptions are first written as an ERROR record, and then
        /// ErrorManager decides the result.
        /// </summary>
        public static bool LogError(Exception e)
        {
            if (e == null)
                return true;

            if (e.IsException<UserCancelConnectionException>())
                return ErrorManager.HandleError(e);

            string error = e.Message;
            // The full text includes the type, the message, inner exceptions and the thrown trace,
            // followed by the extended call stack of this logging call.
            if (!OptionService.Options.DisableStackTrace)
                error = e.ToStringExtendedStackTrace();

            // SQL errors get one block per SqlError after the main text. Each block has an 8-space
            // indent and a line of 30 asterisks, the word SqlError and 30 more asterisks. It then
            // has a Message line and, only when the procedure is not empty, a Procedure line. Two
            // SqlErrors without a procedure add two blocks of two lines each.
            if (e is SqlException sqlEx)
            {
                var indent = new string(' ', 8);
                var sb = new StringBuilder(error);
                sb.AppendLine();
                var sep = new string('*', 30);
                foreach (SqlError err in sqlEx.Errors)
                {
                    sb.AppendLine($"{indent}{sep}   SqlError   {sep}");
                    sb.AppendLine($"{indent}Message:{err.Message}");
                    if (!string.IsNullOrEmpty(err.Procedure))
                    {
                        sb.AppendLine($"{indent}Procedure:{err.Procedure}");
                    }
                }
                error = sb.ToString();
            }

            LogError(error);
            return ErrorManager.HandleError(e);
        }

        public static void LogError(string error)
        {
            if (string.IsNullOrEmpty(error))
                return;

            // The header carries the application version and the running bitness, unlike INFO and
            // silent records. The local log database receives the bare error without this header.
            string text = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()} - {ApplicationManager.Version} {SystemManager.RunningArchitectureBit}]ERROR {error}\r\n";

            try
            {
                // LocalLogRecord selects the targets: FileOnly writes the file, DBOnly the
                // database, and All both. Any other setting writes neither.
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.FileOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                    WriteToFile(FileManager.LogFileName, text);

                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.DBOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                    LocalLogManager.InsertLog(LocalLogType.Error, error);
            }
            catch (Exception e)
            {
                // A failure while writing is swallowed, and only a development computer shows it
                // in a message box. File failures do not reach here, because WriteToFile swallows
                // its own.
                if (SystemManager.IsDevelopmentComputer)
                    UIManager.ShowErrorMessage(e.ToString());
            }
        }

        /// <summary>
        /// The audit text lists the format and then optional flags, as in "[&lt;format&gt;;
        /// &lt;master key label&gt;; &lt;credentials label&gt;]" when both are set, or just
        /// "[&lt;format&gt;]" when neither is. The target is the user-vault label for a private
        /// engine and the current repository name otherwise.
        /// </summary>
        public static void LogExportAll(bool includeCredentials, bool masterKeyPotected, LogConnectionExportedFormat format, ConnectionEngine engine)
        {
            var masterKeyPotectedString = masterKeyPotected ? "; " + UIResources.lblMasterKey : string.Empty;
            var includesCredentialString = includeCredentials ? "; " + UIResources.lblCredentials : string.Empty;

            var text = $"{BusinessResources.ConnectionLogMessage_ExportedAllConnections} [{format}{masterKeyPotectedString}{includesCredentialString}]";
            var target = engine.IsPrivate ? BusinessResources.CredentialVaultMode_UserVault : RepositoryManager.RepositoryName;

            var info = new LogAdministrationAuditInfo(engine.DataSource.IDString, ConnectionLogMessage.ConnectionExportedAll, target, text);
            engine.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Audit entry for a documents export, written to the engine's data source with an empty
        /// target.
        /// </summary>
        public static void LogExportedDocuments(ConnectionEngine engine)
        {
            var text = BusinessResources.ConnectionLogMessage_ExportedDocuments;
            var info = new LogAdministrationAuditInfo(engine.DataSource.IDString, ConnectionLogMessage.ExportedDocuments, string.Empty, text);
            engine.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Needs both the user and the role. The message puts the user's display text first and the
        /// role's second.
        /// </summary>
        public static void LogGroupUserAdded(UserEntity user, RoleEntity role)
        {
            if (user == null || role == null)
                return;

            var message = string.Format(MsgResources.UserXAddedToUserGroupY, user.Display, role.Display);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.GroupUserAdded, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogGroupUserRemoved(UserEntity user, RoleEntity role)
        {
            if (user == null || role == null)
                return;

            var message = string.Format(MsgResources.UserXRemovedFromUserGroupY, user.Display, role.Display);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.GroupUserRemoved, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// string.Format runs before any check. A null format string throws ArgumentNullException,
        /// and placeholders beyond args throw FormatException. An empty result writes nothing.
        /// </summary>
        public static void LogInfo(string message, params object[] args)
        {
            LogInfo(string.Format(message, args));
        }

        /// <summary>
        /// Same routing by LocalLogRecord as LogError, tagged INFO and without the version header.
        /// There is no try here, so a failing database insert reaches the caller.
        /// </summary>
        public static void LogInfo(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}]INFO {message}\r\n";

            if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.FileOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                WriteToFile(FileManager.LogFileName, error);

            if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.DBOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                LocalLogManager.InsertLog(LocalLogType.Info, message);
        }

        /// <summary>
        /// Logs the not-licensed warning as an information record without a local file line and
        /// without CanLogInDataSource or CanLogConnection checks. The offline paths build fresh
        /// info objects rather than reusing the one made for the online write.
        /// </summary>
        public static void LogInvalidLicense(Connection connection, ProductLicense.ProductTypes productType)
        {
            if (connection == null)
                return;

            var message = RegistrationManager.GetNotLicensedWarningMessage(productType);
            var info = new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message);

            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message));
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogConnectionInformation(info);
                }
            }
            catch
            {
                OfflineManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message));
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// new Win32Exception() reads the last Win32 error code. This must therefore run right
        /// after the failing native call, before another call replaces that code. Only the message
        /// is logged, and only at an enabled level.
        /// </summary>
        public static void LogLastWin32Exception(DebugLevel level = DebugLevel.Error)
        {
            if (OptionManager.Options.IsDebugLevel(level))
            {
                LogDebug(new Win32Exception().Message, level);
            }
        }

        /// <summary>
        /// License events share LogLicense, which masks the serial. A null data source falls back
        /// to the current one.
        /// </summary>
        public static void LogLicenseAdded(BaseConnectionDataSource dataSource, DataSourceLicense license)
        {
            LogLicense(dataSource, license, ConnectionLogMessage.LicenseAdded);
        }

        public static void LogLicenseDeleted(BaseConnectionDataSource dataSource, DataSourceLicense license)
        {
            LogLicense(dataSource, license, ConnectionLogMessage.LicenseDeleted);
        }

        public static void LogLicenseEdited(BaseConnectionDataSource dataSource, DataSourceLicense license)
        {
            LogLicense(dataSource, license, ConnectionLogMessage.LicenseEdited);
        }

        /// <summary>
        /// Records a macro or script tool run, naming the entry it ran on when there is one and
        /// choosing the agent wording when viaAgent is set. One local line is written, then up to
        /// two data source records. One goes on the target entry with the full message; the other
        /// goes on the script entry with the generic tool text and the target passed along. Each
        /// record has its own CanLogConnection test, so an excluded target does not stop the script
        /// record.
        /// </summary>
        public static void LogMacroScriptToolExecution(Connection connection, Connection scriptConnection, bool viaAgent = false)
        {
            if (scriptConnection == null)
                return;

            string message;

            // With a target, the formatted names of both entries go into the message. Without one,
            // only the script's expanded name is used.
            if (connection != null)
            {
                message = string.Format(viaAgent ? MsgResources.MacroScriptToolXExecutedViaRDMAgentOnY : MsgResources.MacroScriptToolXExecutedOnY, scriptConnection.GetNameFormatted(), connection.GetNameFormatted());
            }
            else
            {
                message = string.Format(viaAgent ? BusinessResources.LogMessage_MacroScriptToolXExecutedViaRDMAgent : BusinessResources.LogMessage_MacroScriptToolXExecuted, scriptConnection.GetNameExpanded());
            }

            WriteLocalLog(message);

            if (!CanLogInDataSource)
                return;

            if (connection != null && CanLogConnection(connection))
            {
                LogMacroScriptToolExecution(new LogMacroScriptToolExecutionInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message, null, null));
            }

            if (CanLogConnection(scriptConnection))
            {
                LogMacroScriptToolExecution(new LogMacroScriptToolExecutionInfo(scriptConnection, ConnectionManager.DataSourceID, scriptConnection.RepositoryID, BusinessResources.ConnectionLogMessage_MacroScriptTool, null, connection));
            }
        }

        /// <summary>
        /// Sends a prepared info with no CanLog checks of its own; the callers in this class run
        /// those checks before calling. Offline queueing and the failure fallback match the other
        /// writers.
        /// </summary>
        public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
        {
            if (logMacroScriptToolExecutionInfo == null)
                return;

            try
            {
                if (OfflineManager.IsOffline)
                    OfflineManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
                else
                    ConnectionManager.DataSource.Log.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
            }
            catch
            {
                OfflineManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// Form with a caller-supplied message and comment. The local line quotes the entry's
        /// formatted name, and the comment is stored in the info beside the message.
        /// </summary>
        public static void LogMacroScriptToolExecution(Connection connection, string message, string comment)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_MacroScriptTool} '{connection.GetNameFormatted()}' : {message}");

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var logMacroScriptToolExecutionInfo = new LogMacroScriptToolExecutionInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, message, comment, null);
            try
            {
                if (OfflineManager.IsOffline)
                    OfflineManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
                else
                    ConnectionManager.DataSource.Log.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
            }
            catch
            {
                OfflineManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }

        }

        /// <summary>
        /// Records a timed-out pwned-password check as an information record. The online write sets
        /// HandleException to true, while the offline paths build new infos without setting it.
        /// </summary>
        public static void LogPwnedCheckFailed(Connection connection)
        {
            if (connection == null)
                return;

            var message = $"{BusinessResources.LogMessage_PwnedPasswordCheckTimedOut} - '{connection.GetNameExpanded()}' ({GetTypeName(connection)})";
            WriteLocalLog(message);

            if (OptionManager.Options.IsDebugLevel(DebugLevel.Plugin))
                LogDebug(message, DebugLevel.Plugin);

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, BusinessResources.LogMessage_PwnedPasswordCheckTimedOut));
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, BusinessResources.LogMessage_PwnedPasswordCheckTimedOut) { HandleException = true });
                }
            }
            catch
            {
                OfflineManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, BusinessResources.LogMessage_PwnedPasswordCheckTimedOut));
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// The local line uses the plain entry text, not the expanded name.
        /// </summary>
        public static void LogRemoteRecordingInterrupted(Connection connection)
        {
            if (connection == null)
                return;

            WriteLocalLog($"{BusinessResources.ConnectionLogMessage_RecordingInterrupted} - '{connection}' ({GetTypeName(connection)})");
            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var logRemoteRecordingInterruptedInfo = new LogRemoteRecordingInterruptedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID);
            ConnectionManager.DataSource.Log.LogRemoteRecordingInterrupted(logRemoteRecordingInterruptedInfo);
        }

        /// <summary>
        /// descriptor must not be null, since there is no check. Nothing gates the write on data
        /// source log support.
        /// </summary>
        public static void LogReportOpened(ReportDescriptor descriptor)
        {
            var message = string.Format(BusinessResources.LogMessage_ReportOpenedX, descriptor.Name);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.ReportOpened, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogRepositoryAdded(RepositoryEntity repository)
        {
            LogRepository(repository, ConnectionLogMessage.RepositoryAdded);
        }

        public static void LogRepositoryDeleted(RepositoryEntity repository)
        {
            LogRepository(repository, ConnectionLogMessage.RepositoryDeleted);
        }

        public static void LogRepositoryEdited(RepositoryEntity repository)
        {
            LogRepository(repository, ConnectionLogMessage.RepositoryEdited);
        }

        /// <summary>
        /// Role-to-repository changes are recorded under the GroupVault message kinds, with the
        /// role's display text first in the message.
        /// </summary>
        public static void LogRepositoryRoleAdded(RoleEntity role, RepositoryEntity repository)
        {
            if (role == null || repository == null)
                return;

            var message = string.Format(MsgResources.UserGroupXAddedToRepositoryY, role.Display, repository.DisplayName);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.GroupVaultAdded, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogRepositoryRoleRemoved(RoleEntity role, RepositoryEntity repository)
        {
            if (role == null || repository == null)
                return;

            var message = string.Format(MsgResources.UserGroupXRemovedFromRepositoryY, role.Display, repository.DisplayName);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.GroupVaultRemoved, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// User-to-repository changes use the UserVault kinds, with the user's display text first.
        /// </summary>
        public static void LogRepositoryUserAdded(UserEntity user, RepositoryEntity repository)
        {
            if (user == null || repository == null)
                return;

            var message = string.Format(MsgResources.UserXAddedToRepositoryY, user.Display, repository.DisplayName);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserVaultAdded, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogRepositoryUserRemoved(UserEntity user, RepositoryEntity repository)
        {
            if (user == null || repository == null)
                return;

            var message = string.Format(MsgResources.UserXRemovedFromRepositoryY, user.Display, repository.DisplayName);
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserVaultRemoved, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Role events pass the role's security name as the target and no details.
        /// </summary>
        public static void LogRoleAdded(RoleEntity role)
        {
            if (role == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RoleAdded, role.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogRoleDeleted(RoleEntity role)
        {
            if (role == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RoleDeleted, role.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogRoleEdited(RoleEntity role)
        {
            if (role == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RoleEdited, role.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Always asks ErrorManager first. A true result means ErrorManager handled the error and
        /// nothing was logged.
        /// </summary>
        public static bool LogSilentError(Exception e, bool showPrompt = true)
        {
            return LogSilentError(e, true, showPrompt);
        }

        /// <summary>
        /// Writes a silent-error record and may prompt. The profiler log gets the text before the
        /// empty check, so it receives even an empty one. With the profiler on, only the Silent
        /// debug level allows a prompt. With it off, the Silent level or a development computer
        /// allows one, and showPrompt must also be true. A development computer with the profiler
        /// off, Silent off and showPrompt true gets a prompt; the same machine with the profiler on
        /// does not.
        /// </summary>
        public static void LogSilentError(string message, bool showPrompt = true)
        {
            ProfileManager.LogDebug($"Silent: {message}");

            if (string.IsNullOrEmpty(message))
                return;

            var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}]ERROR SILENT {message}\r\n";
            // File and database targets follow LocalLogRecord exactly as in LogError, with records
            // tagged ERROR SILENT.
            if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.FileOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                WriteToFile(FileManager.LogFileName, error);

            if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.DBOnly || OptionManager.Options.LocalLogRecord == LocalLogRecordType.All)
                LocalLogManager.InsertLog(LocalLogType.ErrorSilent, message);

            if (ProfileManager.IsEnabled && OptionManager.Options.IsDebugLevel(DebugLevel.Silent) == false)
                return;

            if ((OptionManager.Options.IsDebugLevel(DebugLevel.Silent) || SystemManager.IsDevelopmentComputer) && showPrompt)
                ShowSilentErrorMessage(MsgResources.LogErrorSilent + message);
        }

        /// <summary>
        /// No ErrorManager handling and no prompt, so the result is always false.
        /// </summary>
        public static bool LogSilentErrorWithoutErrorHandling(Exception e)
        {
            return LogSilentError(e, false, false);
        }

        /// <summary>
        /// dataSource must not be null. The message is pipe-separated: resource text, entry name,
        /// authorized permission, authorized duration and authorization message. Nothing is written
        /// when the data source log is not supported.
        /// </summary>
        public static void LogTemporaryAccessRequestApproved(AccessRequestEntity request, BaseConnectionDataSource dataSource)
        {
            if (request == null || !dataSource.Log.IsSupported)
                return;

            var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestApproved + " | " + UIResources.lblEntry + ": " + request.ConnectionName + " | " + UIResources.lblAuthorizedPermission + ": " + request.AuthorizedPermissionDisplayName + " | " + UIResources.lblAuthorizedDuration + ": " + request.AuthorizedDurationDisplay + " | " + request.AuthorizationMessage;
            var info = new LogAdministrationAuditInfo(dataSource.IDString, ConnectionLogMessage.AccessRequestApproved, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Cancel and deny records use the requested permission and duration rather than the
        /// authorized ones. The cancel record omits the authorization message.
        /// </summary>
        public static void LogTemporaryAccessRequestCancelled(AccessRequestEntity request, BaseConnectionDataSource dataSource)
        {
            if (request == null || !dataSource.Log.IsSupported)
                return;

            var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestCancelled + " | " + UIResources.lblEntry + ": " + request.ConnectionName + " | " + UIResources.lblRequestedPermission + ": " + request.RequestedPermissionDisplayName + " | " + UIResources.lblRequestedDuration + ": " + request.RequestedDurationDisplay;
            var info = new LogAdministrationAuditInfo(dataSource.IDString, ConnectionLogMessage.AccessRequestCancelled, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogTemporaryAccessRequestDenied(AccessRequestEntity request, BaseConnectionDataSource dataSource)
        {
            if (request == null || !dataSource.Log.IsSupported)
                return;

            var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestDenied + " | " + UIResources.lblEntry + ": " + request.ConnectionName + " | " + UIResources.lblRequestedPermission + ": " + request.RequestedPermissionDisplayName + " | " + UIResources.lblRequestedDuration + ": " + request.RequestedDurationDisplay + " | " + request.AuthorizationMessage;
            var info = new LogAdministrationAuditInfo(dataSource.IDString, ConnectionLogMessage.AccessRequestDenied, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Same layout as the approved record, but the data source comes from the engine.
        /// </summary>
        public static void LogTemporaryAccessRequestGranted(AccessRequestEntity request, ConnectionEngine engine)
        {
            if (request == null || !engine.DataSource.Log.IsSupported)
                return;

            var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestGranted + " | " + UIResources.lblEntry + ": " + request.ConnectionName + " | " + UIResources.lblAuthorizedPermission + ": " + request.AuthorizedPermissionDisplayName + " | " + UIResources.lblAuthorizedDuration + ": " + request.AuthorizedDurationDisplay + " | " + request.AuthorizationMessage;
            var info = new LogAdministrationAuditInfo(engine.DataSource.IDString, ConnectionLogMessage.AccessRequestGranted, string.Empty, message);
            engine.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The revocation record lists the authorized permission and duration and omits the
        /// authorization message.
        /// </summary>
        public static void LogTemporaryAccessRequestRevoked(AccessRequestEntity request, BaseConnectionDataSource dataSource)
        {
            if (request == null || !dataSource.Log.IsSupported)
                return;

            var message = BusinessResources.ConnectionLogMessage_TemporaryAccessRequestRevoked + " | " + UIResources.lblEntry + ": " + request.ConnectionName + " | " + UIResources.lblAuthorizedPermission + ": " + request.AuthorizedPermissionDisplayName + " | " + UIResources.lblAuthorizedDuration + ": " + request.AuthorizedDurationDisplay;
            var info = new LogAdministrationAuditInfo(dataSource.IDString, ConnectionLogMessage.AccessRequestRevoked, string.Empty, message);
            dataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Builds no message; the request goes as is to the current data source's own logging call.
        /// </summary>
        public static void LogTemporaryAccessRequestSent(AccessRequestEntity request)
        {
            if (request == null || !CanLogInDataSource)
                return;

            ConnectionManager.DataSource.Log.LogTemporaryAccessRequestSent(request);
        }

        /// <summary>
        /// The local line includes logInfo in brackets only when it is not empty, as in
        /// "&lt;executed text&gt; [&lt;logInfo&gt;] - &lt;script type&gt; &lt;entry&gt;". Passing
        /// the data source checks writes no data source record. It only sends the same text to
        /// LogInfo, which writes to the general log file or local database.
        /// </summary>
        public static void LogTerminalScriptExecution(Connection connection, TerminalScriptType terminalScriptType, string logInfo)
        {
            if (connection == null)
                return;

            string message;

            if (!string.IsNullOrEmpty(logInfo))
            {
                message = $"{BusinessResources.ConnectionLogMessage_TerminalScriptExecuted} [{logInfo}] - {terminalScriptType} {connection.GetNameFormatted()}";
            }
            else
            {
                message = $"{BusinessResources.ConnectionLogMessage_TerminalScriptExecuted} - {terminalScriptType} {connection.GetNameFormatted()}";
            }

            WriteLocalLog(message);

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            LogInfo(message);
        }

        /// <summary>
        /// Appends message to path, first creating the folder and an empty file when they are
        /// missing. A bare file name such as "log.txt" has an empty directory part, so nothing is
        /// written, while a full path gets its folder created. IO errors, such as a denied folder,
        /// are not caught here, unlike in WriteToFile.
        /// </summary>
        public static void LogToFile(string path, string message)
        {
            string strDir = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(strDir))
                return;
            if (!System.IO.Directory.Exists(strDir))
            {
                System.IO.Directory.CreateDirectory(strDir);
                if (!System.IO.Directory.Exists(strDir) && !System.IO.Directory.CreateDirectory(strDir).Exists)
                    return;
            }
            if (path == null)
                return;

            if (!System.IO.File.Exists(path))
            {
                // Create returns an open stream, so it is disposed at once to let AppendText open
                // the file.
                using (var file = System.IO.File.Create(path))
                {
                    file.Close();
                }
                if (!System.IO.File.Exists(path))
                    return;
            }

            using (StreamWriter firstStream = System.IO.File.AppendText(path))
            {
                firstStream.Write(message);
                firstStream.Close();
            }
        }

        /// <summary>
        /// details is optional extra text, and the target is the user's security name.
        /// </summary>
        public static void LogUserAdded(UserEntity user, string details = null)
        {
            if (user == null)
                return;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserAdded, user.UserSecurity.Name, details);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogUserDeleted(UserEntity user)
        {
            if (user == null)
                return;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserDeleted, user.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The audit goes to the engine's data source when an engine is given and to the current
        /// one otherwise. The info carries that same data source's ID.
        /// </summary>
        public static void LogUserEdited(UserEntity user, ConnectionEngine engine = null)
        {
            if (user == null)
                return;

            var dataSource = engine?.DataSource ?? ConnectionManager.DataSource;
            var info = new LogAdministrationAuditInfo(dataSource.IDString, ConnectionLogMessage.UserEdited, user.UserSecurity.Name);
            dataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// With an old name, the target name is cleared and the details carry both names, as in
        /// "&lt;renamed text&gt; [alpha] =&gt; [beta]"; isSIDRename appends a fixed suffix to those
        /// details. Without an old name, the new name is the target and the details stay empty.
        /// </summary>
        public static void LogUserRenamed(UserEntity user, string oldName, bool isSIDRename)
        {
            if (user == null)
                return;

            var name = user.UserSecurity.Name;
            var details = string.Empty;
            if (!string.IsNullOrEmpty(oldName))
            {
                details = $"{BusinessResources.ConnectionLogMessage_UserRenamed} [{oldName}] => [{name}]";
                name = null;

                if (isSIDRename)
                    details += " (SID mismatch, SQL 15098)";
            }

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserRenamed, name, details);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogUserResetMFA(UserEntity user)
        {
            if (user == null)
                return;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserResetMFA, user.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogUserResetPassword(UserEntity user)
        {
            if (user == null)
                return;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.UserResetPassword, user.UserSecurity.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Sent to the server log under the ExternalApp category and the ValidationError type,
        /// using the message's title, text and ID. No support check is made.
        /// </summary>
        public static void LogValidationError(ValidationLogMessage logMessage)
        {
            ConnectionManager.DataSource.Log.LogToServer(new LogServerInfo(logMessage.GetTitle(), logMessage.GetMessage(), LogMessageCategory.ExternalApp, LogMessageType.ValidationError, logMessage.ID));
        }

        /// <summary>
        /// Vault request records are pipe-separated: resource text, vault name, request type text
        /// and, for approve and deny, the authorization message.
        /// </summary>
        public static void LogVaultAccessRequestApproved(RepositoryAccessRequestEntity request)
        {
            if (request == null || !CanLogInDataSource)
                return;

            var message = BusinessResources.ConnectionLogMessage_RepositoryAccessRequestApproved + " | " + UIResources.lblVault + ": " + request.VaultName + " | " + UIResources.lblType + ": " + request.AccessRequestType.GetEnumText() + " | " + request.AuthorizationMessage;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RepositoryAccessRequestApproved, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogVaultAccessRequestCancelled(RepositoryAccessRequestEntity request)
        {
            if (request == null || !CanLogInDataSource)
                return;

            var message = BusinessResources.ConnectionLogMessage_RepositoryAccessRequestCancelled + " | " + UIResources.lblVault + ": " + request.VaultName + " | " + UIResources.lblType + ": " + request.AccessRequestType.GetEnumText();
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RepositoryAccessRequestCancelled, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        public static void LogVaultAccessRequestDenied(RepositoryAccessRequestEntity request)
        {
            if (request == null || !CanLogInDataSource)
                return;

            var message = BusinessResources.ConnectionLogMessage_RepositoryAccessRequestDenied + " | " + UIResources.lblVault + ": " + request.VaultName + " | " + UIResources.lblType + ": " + request.AccessRequestType.GetEnumText() + " | " + request.AuthorizationMessage;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RepositoryAccessRequestDenied, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The sent record labels the vault with the repository label and ends with the requester's
        /// message.
        /// </summary>
        public static void LogVaultAccessRequestSent(RepositoryAccessRequestEntity request)
        {
            if (request == null || !CanLogInDataSource)
                return;

            var message = BusinessResources.ConnectionLogMessage_RepositoryAccessRequestSent + " | " + UIResources.lblRepository + ": " + request.VaultName + " | " + UIResources.lblType + ": " + request.AccessRequestType.GetEnumText() + " | " + request.RequestMessage;
            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.RepositoryAccessRequestSent, string.Empty, message);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The repository's name is the target, and no details are attached.
        /// </summary>
        public static void LogVaultMasterPasswordChanged(RepositoryEntity repository)
        {
            if (repository == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, ConnectionLogMessage.MasterPasswordChanged, repository.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// The local line for VPN events is built inline rather than through WriteLocalLog, with
        /// the same FileOnly condition. Either argument may be null. A null owner leaves the name
        /// suffix empty and passes CanLogConnection. The repository ID comes from the owner, else
        /// from the VPN entry, else stays null.
        /// </summary>
        public static void LogVPNClosed(Connection owner, Connection vpnConnection)
        {
            string ownerString = string.Empty;
            if (owner != null)
                ownerString = $" ({owner.GetNameExpanded()})";

            if (OptionManager.Options.LogConnection == LogConnectionType.FileOnly)
            {
                var vpnName = string.Empty;
                if (vpnConnection != null)
                    vpnName = vpnConnection.VPNName;
                var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}] {BusinessResources.ConnectionLogMessage_CloseVPN} {vpnName}{ownerString}\r\n";

                WriteToFile(FileManager.ConnectionLogFileName, error);
            }

            if (!CanLogInDataSource || !CanLogConnection(owner))
                return;

            string repositoryId = null;
            if (owner != null)
                repositoryId = owner.RepositoryID;
            else if (vpnConnection != null)
                repositoryId = vpnConnection.RepositoryID;

            LogVPNClosed(new LogVPNClosedInfo(owner, ConnectionManager.DataSourceID, repositoryId));
        }

        public static void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo)
        {
            if (logVPNClosedInfo == null)
                return;

            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogVPNClosed(logVPNClosedInfo);
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogVPNClosed(logVPNClosedInfo);
                }
            }
            catch
            {
                OfflineManager.LogVPNClosed(logVPNClosedInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// connection must not be null, because it is read for the local line and for the data
        /// source record. vpnName only overrides the name in the local line, which otherwise falls
        /// back to the entry's own VPN settings.
        /// </summary>
        public static void LogVPNOpened(Connection connection, string vpnName = null)
        {
            if (OptionManager.Options.LogConnection == LogConnectionType.FileOnly)
            {
                var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}] {BusinessResources.ConnectionLogMessage_OpenVPN} {connection.GetNameExpanded()} ({vpnName ?? connection.VPN.VPNName})\r\n";
                WriteToFile(FileManager.ConnectionLogFileName, error);
            }

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            LogVPNOpened(new LogVPNOpenedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID));
        }

        /// <summary>
        /// Unlike the close form, this form does not filter out a null info.
        /// </summary>
        public static void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
        {
            try
            {
                if (OfflineManager.IsOffline)
                {
                    OfflineManager.LogVPNOpened(logVpnOpenedInfo);
                }
                else
                {
                    ConnectionManager.DataSource.Log.LogVPNOpened(logVpnOpenedInfo);
                }
            }
            catch
            {
                OfflineManager.LogVPNOpened(logVpnOpenedInfo);
                if (OfflineManager.LogToOfflineDisabled)
                    throw;
            }
        }

        /// <summary>
        /// Returns the full exception text plus the current call stack. maxExtendedLines limits the
        /// extended part, with zero or a negative value meaning no limit.
        /// </summary>
        public static string ToStringExtendedStackTrace(this Exception ex, int maxExtendedLines = -1)
        {
            if (ex == null)
                return null;
            var sb = new StringBuilder(ex.ToString());
            InjectExtendedStackTrace(ex, sb, maxExtendedLines);
            return sb.ToString();
        }

        /// <summary>
        /// AppendAllText creates a missing file but not a missing folder. Any failure is swallowed,
        /// so a lost log line gives no sign. Only the call from LogDebug runs under a lock.
        /// </summary>
        public static void WriteToFile(string fileName, string text)
        {
            try
            {
                File.AppendAllText(fileName, text);
            }
            catch { }
        }

        /// <summary>
        /// Entry-level filter for data source records. Null means there is no entry to judge, so it
        /// passes. Dynamic entries are refused unless they are quick connects. Private-vault
        /// entries pass only when the engine's data source settings include private vault logs, and
        /// PAM-type entries never pass. For example, a private entry whose data source has
        /// IncludePrivateVaultLogs set to false gives false.
        /// </summary>
        private static bool CanLogConnection(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return true;

            if (connection.IsDynamic && !connection.IsQuickConnect)
                return false;

            engine ??= connection.EngineOrDefault();
            return (!connection.IsPrivate || engine.DataSourceSettings.IncludePrivateVaultLogs)
                && !connection.IsPamType();
        }

        /// <summary>
        /// Thread aborts go to LogDebug, which stores them only at the Error debug level or with
        /// the profiler on. Everything else goes to LogSilentError with ErrorManager handling and a
        /// prompt. A thrown object that is not an Exception becomes null and is ignored, and any
        /// failure inside is swallowed.
        /// </summary>
        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var exception = e.ExceptionObject as Exception;

                if (exception is ThreadAbortException)
                    LogDebug(exception);
                else
                    LogSilentError(exception);
            }
            catch { }
        }

        private static string GetTypeName(Connection connection)
        {
            return ConnectionTypeManager.GetTypeName(connection);
        }

        /// <summary>
        /// Appends a labelled section with the current call stack as lines, skipping its first four
        /// non-empty lines. A positive maxExtendedLines keeps only that many of the remaining
        /// lines. With ten lines after splitting and a limit of three, lines five to seven are
        /// appended.
        /// </summary>
        private static void InjectExtendedStackTrace(Exception ex, StringBuilder sb, int maxExtendedLines = -1)
        {
            if (ex == null || sb == null)
                return;
            string[] extended = Environment.StackTrace
                .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
                .Skip(4)
                .ToArray();
            if (maxExtendedLines > 0)
            {
                extended = extended
                    .Take(maxExtendedLines)
                    .ToArray();
            }
            // When the skip or the limit leaves nothing, the separator line is not added either.
            if (extended.IsNullOrEmpty())
                return;
            sb.AppendLine();
            sb.AppendLine("------------------------ extended stack ------------------------");
            extended.ForEach(f => sb.AppendLine(f));
        }

        /// <summary>
        /// Shared by the attachment events. It builds "&lt;kind text&gt; - '&lt;attachment&gt;'
        /// (&lt;entry&gt;)", writes it to the local file, and stores the same text through
        /// LogConnectionEdited with the given kind.
        /// </summary>
        private static void LogAttachmentMessage(ConnectionLogMessage connectionLogMessage, Connection connection, string attachmentName)
        {
            if (connection == null)
                return;

            var msg = $"{connectionLogMessage.GetEnumText()} - '{attachmentName}' ({connection.GetNameExpanded()})";
            WriteLocalLog(msg);

            if (!CanLogInDataSource || !CanLogConnection(connection))
                return;

            var info = new LogConnectionAttachmentUpdatedInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, msg);
            ConnectionManager.DataSource.Log.LogConnectionEdited(info, connectionLogMessage);
        }

        /// <summary>
        /// The unit's name is the target, and no details are attached.
        /// </summary>
        private static void LogBusinessUnit(BusinessUnitEntity businessUnit, ConnectionLogMessage logMessage)
        {
            if (businessUnit == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, logMessage, businessUnit.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Keeps only the part of the serial before the first hyphen and masks the rest, so
        /// "ABCDE-12345-67890-AAAAA-BBBBB" becomes "ABCDE-XXXXX-XXXXX-XXXXX-XXXXX". A serial
        /// without hyphens is kept whole, with the suffix added. The data source ID and the log
        /// both fall back to the current data source when none is given.
        /// </summary>
        private static void LogLicense(BaseConnectionDataSource dataSource, DataSourceLicense license, ConnectionLogMessage logMessage)
        {
            if (license == null)
                return;

            var licenseSerial = license.Serial.Split('-')[0] + "-XXXXX-XXXXX-XXXXX-XXXXX";
            var info = new LogAdministrationAuditInfo(dataSource?.ID.ToString() ?? ConnectionManager.DataSourceID, logMessage, licenseSerial);
            (dataSource ?? ConnectionManager.DataSource).Log.LogAdministrationAudit(info);
        }

        private static void LogRepository(RepositoryEntity repository, ConnectionLogMessage logMessage)
        {
            if (repository == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, logMessage, repository.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }

        /// <summary>
        /// Core of the silent-error path. With handleError set, ErrorManager gets the first chance,
        /// and a true result ends the call with nothing logged and no event raised. Otherwise
        /// LogSilentRaised fires before the text is written, so a handler that throws stops the
        /// write. The method returns false whenever it logs.
        /// </summary>
        private static bool LogSilentError(Exception e, bool handleError, bool showPrompt)
        {
            if (e == null)
                return false;

            if (handleError && ErrorManager.HandleError(e)) return true;

            string error = e.ToString();

            if (OptionService.Options.DisableStackTrace)
                error = e.Message;

            OnLogSilentRaised(e);

            LogSilentError(error, showPrompt);

            return false;
        }

        private static void OnLogSilentRaised(Exception ex)
        {
            LogSilentRaised?.Invoke(ex);
        }

        /// <summary>
        /// Raised with the exception for every silent error that gets past ErrorManager; handlers
        /// run synchronously on the logging thread.
        /// </summary>
        public static event LogSilentEventHandler LogSilentRaised;

        /// <summary>
        /// Recomputed on each read, so it follows the current data source. It is false when there
        /// is none or when its log is unsupported.
        /// </summary>
        private static bool CanLogInDataSource
        {
            get { return ConnectionManager.DataSource != null && ConnectionManager.DataSource.Log.IsSupported; }
        }

        /// <summary>
        /// Silent-log events from the management class are logged with ErrorManager handling and a
        /// prompt.
        /// </summary>
        private static void OnSpiceworksLogSilent(object sender, SpiceworksManager.LogEventArgs eventArgs)
        {
            LogSilentError(eventArgs.Exception);
        }

        /// <summary>
        /// Same sequence as HandleException, applied to the exception carried by the
        /// thread-exception arguments. A null stack trace does not trigger the drop test, because
        /// the &amp;&amp; short-circuits.
        /// </summary>
        private static void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                if (t.Exception is ObjectDisposedException && t.Exception.Message.Contains("Object name: 'Icon'."))
                {
                    string error = t.Exception.ToString();

                    if (OptionService.Options.DisableStackTrace)
                        error = t.Exception.Message;

                    LogDebug(error, DebugLevel.Error, false);
                    return;
                }


                if (t.Exception is InvalidOperationException && t.Exception.Message.Contains("Operation is not valid because it results in a reentrant call to the SetCurrentCellAddressCore function.")
                    || t.Exception.StackTrace != null && t.Exception.StackTrace.Contains("Daldevel") == false)
                {
                    return;
                }

                if (LogError(t.Exception))
                    return;

                if (OfflineManager.GoOfflineFromException())
                    return;

                UIService.ShowErrorDetailMessage(t.Exception);
            }
            catch (Exception ex)
            {
                try
                {
                    LogDebug(ex);
                }
                catch { }
            }
        }

        private static void OnSpiceworksApiError(object sender, SpiceworksManager.ApiEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Guards only the debug file and viewer writes in LogDebug.
        /// </summary>
        private static readonly object logDebugFileLock = new();

        /// <summary>
        /// Appends "[&lt;date&gt; &lt;time&gt;] &lt;text&gt;" with CRLF to the connection log file,
        /// and only when LogConnection is FileOnly. Other settings skip the local line entirely.
        /// </summary>
        private static void WriteLocalLog(string log)
        {
            if (OptionManager.Options.LogConnection != LogConnectionType.FileOnly)
                return;

            var error = $"[{DateTime.Now.FormatDate()} {DateTime.Now.FormatTime()}] {log}\r\n";
            WriteToFile(FileManager.ConnectionLogFileName, error);
        }

        /// <summary>
        /// Ignores a TryGoOfflineException while a certificate prompt is pending, unwraps one level
        /// of inner exception, and then hands the result to HandleException. A development computer
        /// also gets the detail dialog first, so it may see the dialog twice when HandleException
        /// shows its own.
        /// </summary>
        public static void OnUnhandledException(UnhandledExceptionEventArgs args)
        {
            var exception = args.ExceptionObject as Exception;

            // Skip Windows Certificate message
            if (exception is TryGoOfflineException && UIService.WillPromptForCertificate)
                return;

            // Only one level is unwrapped; an inner exception's own inner exception is kept as is.
            if (exception?.InnerException != null)
                exception = exception.InnerException;

            // A thrown object that is not an Exception becomes null here and makes this handler
            // throw ArgumentNullException.
            if (exception == null)
                throw new ArgumentNullException();

            if (SystemManager.IsDevelopmentComputer)
                UIService.ShowErrorDetailMessage(exception);
            HandleException(exception);
        }

        private static void ShowSilentErrorMessage(string message)
        {
            UIService.ShowSilentErrorMessage(message);
        }

        private static void InitializeDaldevelLogging()
        {
        }

        public delegate void LogMessageDelegate(string info);

        /// <summary>
        /// Signature of LogSilentRaised handlers, which receive the exception itself rather than
        /// the formatted text.
        /// </summary>
        public delegate void LogSilentEventHandler(Exception ex);
    }
}
#pragma warning restore 1591
