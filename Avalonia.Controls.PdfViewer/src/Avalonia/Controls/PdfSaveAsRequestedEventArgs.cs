using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for <see cref="PdfViewer.SaveAsRequested"/>.
/// </summary>
public sealed class PdfSaveAsRequestedEventArgs : EventArgs
{
    /// <summary>
    /// Nullable delegate: the constructor accepts null, and GetDocumentBytesAsync then throws
    /// NullReferenceException. The null-forgiving operator there only silences the compiler.
    /// </summary>
    private readonly Func<CancellationToken, Task<byte[]>>? _getBytesAsync;

    /// <summary>
    /// Initializes a new instance of <see cref="PdfSaveAsRequestedEventArgs"/>.
    /// </summary>
    internal PdfSaveAsRequestedEventArgs(
        IPdfDocument document,
        string suggestedFileName,
        Func<CancellationToken, Task<byte[]>>? getBytesAsync)
    {
        Document = document;
        SuggestedFileName = suggestedFileName;
        _getBytesAsync = getBytesAsync;
    }

    /// <summary>
    /// Gets the suggested file name derived from the document metadata or URI.
    /// </summary>
    public string SuggestedFileName { get; }

    /// <summary>Gets the active document whose bytes may be saved.</summary>
    public IPdfDocument Document { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the save request has been handled.
    /// When set to <c>true</c>, the toolbar will not perform its default behavior.
    /// </summary>
    public bool Handled { get; set; }

    /// <summary>
    /// Gets a copy of the document's current PDF bytes for SaveAs handling.
    /// </summary>
    public Task<byte[]> GetDocumentBytesAsync(
        CancellationToken cancellationToken = default)
    {
        // Each call invokes the delegate again, so calling twice produces the bytes twice. The
        // token is passed through, and cancellation behaviour is whatever the delegate does.
        return _getBytesAsync!(cancellationToken);
    }
}
