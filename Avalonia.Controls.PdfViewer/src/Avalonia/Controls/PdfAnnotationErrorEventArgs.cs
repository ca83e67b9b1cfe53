using System;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for errors occurring during the pdfium annotation
/// write path: committing an authored annotation or loading the editable
/// metadata of an existing one.
/// </summary>
public sealed class PdfAnnotationErrorEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfAnnotationErrorEventArgs"/> class.
    /// </summary>
    /// <param name="operation">The annotation operation that failed.</param>
    /// <param name="message">A human-readable error message describing the failure.</param>
    /// <param name="exception">The underlying exception, if any; otherwise <c>null</c>.</param>
    public PdfAnnotationErrorEventArgs(
        PdfAnnotationOperation operation,
        string message,
        Exception? exception = null)
    {
        // Stored as given with no null checks, so a null message or a null exception reaches
        // handlers unchanged. Exception is legitimately null when the failure was detected without
        // a throw.
        Operation = operation;
        Message = message;
        Exception = exception;
    }

    /// <summary>Gets the annotation operation that failed.</summary>
    public PdfAnnotationOperation Operation { get; }

    /// <summary>Gets a human-readable error message describing the failure.</summary>
    public string Message { get; }

    /// <summary>Gets the underlying exception, if available; otherwise <c>null</c>.</summary>
    public Exception? Exception { get; }
}
