/*
 * Sends viewer diagnostics to Avalonia's structured logger under one area name, with one helper
 * per severity. Each helper asks Logger.TryGet for its level and logs only when a sink comes back,
 * so a disabled level skips the Log call entirely.
 */
using System;
using Avalonia.Logging;

/// <summary>
/// Lightweight gate around Avalonia's structured logger.
/// </summary>
internal static class PdfViewerLog
{
    /// <summary>
    /// Every helper passes this as the area, so log sinks can filter viewer messages by it.
    /// </summary>
    public const string LoggerName = "PdfViewer";

    public static void LogOperationFailure(object? source, string operation, Exception exception)
    {
        // The operation name and exception are passed as separate template properties, not as one
        // pre-built string.
        Logger.TryGet(LogEventLevel.Error, LoggerName)?.Log(
            source,
            "{Operation} failed: {Exception}",
            operation,
            exception);
    }

    public static void LogError(object? source, string message)
    {
        Logger.TryGet(LogEventLevel.Error, LoggerName)?.Log(
            source,
            "{Message}",
            message);
    }

    public static void LogWarning(object? source, string message)
    {
        Logger.TryGet(LogEventLevel.Warning, LoggerName)?.Log(
            source,
            "{Message}",
            message);
    }

    public static void LogVerbose(object? source, string message)
    {
        Logger.TryGet(LogEventLevel.Verbose, LoggerName)?.Log(
            source,
            "{Message}",
            message);
    }
}
