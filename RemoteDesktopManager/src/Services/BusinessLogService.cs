using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's log, reached through BusinessManager.LogService: writes through
    /// LogManager.
    /// </summary>
    public class BusinessLogService
    {
        public virtual void LogDebug(string text, DebugLevel level = DebugLevel.Error) => LogManager.LogDebug(text, level);

        public virtual void LogDebug(Exception exception) => LogManager.LogDebug(exception);

        public virtual void LogError(Exception exception) => LogManager.LogError(exception);

        /// <summary>
        /// Logs the error with its details on the following line.
        /// </summary>
        public void LogError(string error, string details, LogMessageCategory category) => LogManager.LogError(string.IsNullOrEmpty(details) ? error : error + Environment.NewLine + details);

        public virtual void LogInfo(string message) => LogManager.LogInfo(message);

        public virtual void LogSilentError(string message) => LogManager.LogSilentError(message);

        public virtual void LogSilentError(Exception exception) => LogManager.LogSilentError(exception);
    }
}
