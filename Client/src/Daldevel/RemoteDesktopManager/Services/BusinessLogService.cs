/*
 * Sends business-layer logging to LogManager and supplies the fixed extra flags that each
 * LogManager call takes.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessLogService : BusinessLogServiceBase
{
    /// <summary>
    /// Uses DebugLevel.Error when no level is given.
    /// </summary>
    public override void LogDebug(string message, DebugLevel level = DebugLevel.Error)
        => LogManager.LogDebug(message, level, false);

    public override void LogDebug(Exception exception)
        => LogManager.LogDebug(exception, false, true);

    /// <summary>
    /// Joins category, title and message into one text: category C, title "Failed" and message
    /// "Timeout" give "C: Failed\r\nTimeout".
    /// </summary>
    public override void LogError(string title, string message, LogMessageCategory category, Guid? contextId)
        => LogManager.LogError(category.ToString() + ": " + title + "\r\n" + message);

    public override void LogInfo(string message)
        => LogManager.LogInfo(message);

    public override void LogSilentError(Exception exception)
        => LogManager.LogSilentError(exception, true);

    public override void LogSilentError(string message)
        => LogManager.LogSilentError(message, true);
}
