using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments raised when print service handling needs document bytes.
/// </summary>
public sealed class PdfPrintRequestedEventArgs : EventArgs
{
    /// <summary>
    /// Nullable delegate: the constructor accepts null, and GetDocumentBytesAsync then throws
    /// NullReferenceException. The null-forgiving operator there only silences the compiler.
    /// </summary>
    private readonly Func<CancellationToken, Task<byte[]>>? _getBytesAsync;

    /// <summary>
    /// Initializes a new instance of <see cref="PdfPrintRequestedEventArgs"/>.
    /// </summary>
    internal PdfPrintRequestedEventArgs(
        IPdfDocument document,
        PrintOptions options,
        Func<CancellationToken, Task<byte[]>>? getBytesAsync)
    {
        Document = document;
        Options = options;
        _getBytesAsync = getBytesAsync;
    }

    /// <summary>Gets the active document whose bytes may be printed.</summary>
    public IPdfDocument Document { get; }

    /// <summary>Gets the options for the print request.</summary>
    public PrintOptions Options { get; }

    /// <summary>Gets or sets a value indicating whether default print backend work was skipped.</summary>
    public bool Handled { get; set; }

    /// <summary>
    /// Gets a copy of the active document's complete bytes for printing.
    /// </summary>
    public Task<byte[]> GetDocumentBytesAsync(
        CancellationToken cancellationToken = default)
    {
        // Each call invokes the delegate again, so every call fetches a fresh set of bytes. The
        // cancellation token is forwarded unchanged.
        return _getBytesAsync!(cancellationToken);
    }
}
