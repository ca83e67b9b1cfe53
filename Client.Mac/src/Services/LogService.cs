using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The log service Kernel hands out: debug, error and activity logging done by LogManager; a log entry's
    /// views and edits done by LogActions.
    /// </summary>
    public class LogService : ILogService
    {
        public string ServiceName => "LogService";

        public void EditLogEntryComment(ConnectionLogEntity connectionLog) => LogActions.EditLogEntryComment(connectionLog);

        public void FlagAsClosed(ConnectionLogEntity connectionLog) => LogActions.FlagAsClosed(connectionLog);

        /// <summary>
        /// A log column's value for display, as the activity report's rows give it: the two dates in the chosen
        /// kind, other values on one line, a null value as an empty string.
        /// </summary>
        public string GetLogPropertyToString(ConnectionLogEntity row, string dataPropertyName, ConnectionLogGridDateKind dateKind)
        {
            var value = ReflectionUtils.GetPropertyValue(row, dataPropertyName);
            if (value == null)
            {
                return string.Empty;
            }

            switch (dataPropertyName)
            {
                case "StartDateTime":
                    return LogManager.FormatDateTime(row.StartDateTime, row.StartDateTimeUTC, dateKind);
                case "EndDateTime":
                    return LogManager.FormatDateTime(row.EndDateTime, row.EndDateTimeUTC, dateKind);
                default:
                    return value.ToString()?.Replace("\r\n", " ");
            }
        }

        public void LogConnectionCheckedIn(Connection connection) => LogManager.LogConnectionCheckedIn(connection, connection.EngineOrDefault());

        public void LogConnectionCheckedOut(Connection connection, string comment, DateTime? expirationDate) => LogManager.LogConnectionCheckedOut(connection, comment, expirationDate, connection.EngineOrDefault());

        public void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo) => LogManager.LogConnectionClosed(logConnectionClosedInfo);

        public void LogConnectionInformation(Connection connection, string message) => LogManager.LogConnectionInformation(connection, message);

        public void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo) => LogManager.LogConnectionOpened(logConnectionOpenedInfo);

        public void LogConnectionShortcutAdded(Connection connection) => LogManager.LogConnectionShortcutAdded(connection);

        public void LogConnectionViewed(Connection connection, string message, string prompt, ConnectionLogMessage connectionLogMessage) => LogManager.LogConnectionViewed(connection, message, prompt == null ? null : new OpenSessionComment(prompt, string.Empty), connectionLogMessage);

        public void LogCredentialsSentToPlugin(Connection connection) => LogManager.LogCredentialsSentToPlugin(connection);

        public void LogDebug(Exception exception) => LogManager.LogDebug(exception);

        public void LogDebug(string message, DebugLevel level = DebugLevel.Debug) => LogManager.LogDebug(message, level);

        public bool LogError(Exception e) => LogManager.LogError(e);

        public void LogError(string error) => LogManager.LogError(error);

        public void LogInfo(string message) => LogManager.LogInfo(message);

        public void LogMacroScriptToolExecution(Connection connection, Connection scriptConnection, bool viaAgent = false) => LogManager.LogMacroScriptToolExecution(connection, scriptConnection, viaAgent);

        public void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo) => LogManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);

        public void LogRepositoryAdded(RepositoryEntity repository) => LogManager.LogRepositoryAdded(repository);

        public void LogRepositoryDeleted(RepositoryEntity repository) => LogManager.LogRepositoryDeleted(repository);

        public void LogRepositoryEdited(RepositoryEntity repository) => LogManager.LogRepositoryEdited(repository);

        public void LogRoleAdded(RoleEntity role) => LogManager.LogRoleAdded(role);

        public void LogRoleDeleted(RoleEntity role) => LogManager.LogRoleDeleted(role);

        public void LogRoleEdited(RoleEntity role) => LogManager.LogRoleEdited(role);

        public bool LogSilentError(Exception e) => LogManager.LogSilentError(e);

        public void LogSilentError(string error) => LogManager.LogSilentError(error);

        public bool LogSilentErrorWithoutErrorHandling(Exception e) => LogManager.LogSilentErrorWithoutErrorHandling(e);

        public void LogToFile(string path, string message) => LogManager.LogToFile(path, message);

        public void LogUserAdded(UserEntity user, string details = null) => LogManager.LogUserAdded(user, details);

        public void LogUserDeleted(UserEntity user) => LogManager.LogUserDeleted(user);

        public void LogUserEdited(UserEntity user) => LogManager.LogUserEdited(user);

        public void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo) => LogManager.LogVPNClosed(logVPNClosedInfo);

        public void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo) => LogManager.LogVPNOpened(logVpnOpenedInfo);

        public void ViewLogClosePrompt(ConnectionLogEntity connectionLog) => LogActions.ViewLogClosePrompt(connectionLog);

        public void ViewLogEntry(ConnectionLogEntity connectionLog) => LogActions.ViewLogEntry(connectionLog);

        public void ViewLogOpenPrompt(ConnectionLogEntity connectionLog) => LogActions.ViewLogOpenPrompt(connectionLog);

        public void WriteToFile(string fileName, string text) => LogManager.WriteToFile(fileName, text);

        public void HandleAction(Action action) => LogManager.HandleAction(action);

        public void HandleException(Exception exception) => LogManager.HandleException(exception);
    }
}
