/*
 * Forwards the business layer's debug, info, error and silent-error logging to LogManager.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessLogService : BusinessLogServiceBase
{
    public override void LogDebug(string message, DebugLevel level = DebugLevel.Info)
    {
        LogManager.LogDebug(message, level);
    }

    public override void LogDebug(Exception exception)
    {
        LogManager.LogDebug(exception);
    }

    /// <summary>
    /// Writes a single error entry with the category name before the title and the message on the
    /// next line; for example title "Save" and message "Failed" become "&lt;category name&gt;:
    /// Save", a CRLF, then "Failed".
    /// </summary>
    public override  void LogError(string title, string message, LogMessageCategory category, Guid? contextId)
    {
        LogManager.LogError($"{category}: {title}\r\n{message}");
    }

    public override void LogInfo(string message)
    {
        LogManager.LogInfo(message);
    }

    public override void LogSilentError(Exception exception)
    {
        LogManager.LogSilentError(exception);
    }

    public override void LogSilentError(string message)
    {
        LogManager.LogSilentError(message);
    }
}
