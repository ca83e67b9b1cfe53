using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Describes the result of a chart export operation.
/// </summary>
public sealed class ChartExportResult
{
    /// <summary>
    /// Succeeded and Canceled are never both true; only the factory methods below create instances.
    /// </summary>
    private ChartExportResult(bool succeeded, bool canceled, string? target, Exception? exception)
    {
        Succeeded = succeeded;
        Canceled = canceled;
        Target = target;
        Exception = exception;
    }

    /// <summary>
    /// Gets a value indicating whether the export operation completed successfully.
    /// </summary>
    public bool Succeeded { get; }

    /// <summary>
    /// Gets a value indicating whether the export operation was canceled before it completed.
    /// </summary>
    public bool Canceled { get; }

    /// <summary>
    /// Gets the saved file path or the logically saved target path for stream-based exports.
    /// </summary>
    public string? Target { get; }

    /// <summary>
    /// Gets the exception that caused the export operation to fail.
    /// </summary>
    public Exception? Exception { get; }

    /// <summary>
    /// Success always has a target and never an exception.
    /// </summary>
    internal static ChartExportResult CreateSuccess(string target)
    {
        return new ChartExportResult(true, false, target, null);
    }

    /// <summary>
    /// Failure may have a null target when the destination was not resolved before the error.
    /// </summary>
    internal static ChartExportResult CreateFailure(string? target, Exception exception)
    {
        return new ChartExportResult(false, false, target, exception);
    }

    /// <summary>
    /// A canceled result is not a success, keeps the cancellation exception and may carry a null
    /// target.
    /// </summary>
    internal static ChartExportResult CreateCanceled(string? target, OperationCanceledException exception)
    {
        return new ChartExportResult(false, true, target, exception);
    }
}

/// <summary>
/// Provides data for the event raised after a chart export operation finishes successfully.
/// </summary>
public sealed class ChartExportCompletedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChartExportCompletedEventArgs"/> class.
    /// </summary>
    /// <param name="result">The successful export result.</param>
    public ChartExportCompletedEventArgs(ChartExportResult result)
    {
        Result = result;
    }

    /// <summary>
    /// Gets the successful export result.
    /// </summary>
    public ChartExportResult Result { get; }

    /// <summary>
    /// Gets the export target.
    /// </summary>
    public string? Target => Result.Target;
}

/// <summary>
/// Provides data for the event raised when a chart export operation fails.
/// </summary>
public sealed class ChartExportFailedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChartExportFailedEventArgs"/> class.
    /// </summary>
    /// <param name="target">The export destination, or <see langword="null"/> when it was unavailable.</param>
    /// <param name="exception">The exception that caused the failure.</param>
    public ChartExportFailedEventArgs(string? target, Exception exception)
    {
        Target = target;
        Exception = exception;
    }

    /// <summary>
    /// Gets the export destination path, or <see langword="null"/> for stream-based exports or when the
    /// destination path could not be resolved before the failure occurred.
    /// </summary>
    public string? Target { get; }

    /// <summary>
    /// Gets the exception that caused the export to fail.
    /// </summary>
    public Exception Exception { get; }
}
