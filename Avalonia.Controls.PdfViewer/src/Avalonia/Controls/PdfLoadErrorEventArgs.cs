using System;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for <see cref="PdfViewer.LoadError"/>.
/// </summary>
public sealed class PdfLoadErrorEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfLoadErrorEventArgs"/> class.
    /// </summary>
    /// <param name="message">A human-readable error message describing the failure.</param>
    /// <param name="exception">The underlying exception, if any; otherwise <c>null</c>.</param>
    public PdfLoadErrorEventArgs(string message, Exception? exception = null)
    {
        // No validation is done. Message may be null or empty despite being non-nullable.
        // Exception stays null when the load failed without a throw.
        Message = message;
        Exception = exception;
    }

    /// <summary>
    /// Gets a human-readable error message describing the failure.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// Gets the underlying exception, if available; otherwise <c>null</c>.
    /// </summary>
    public Exception? Exception { get; }
}
