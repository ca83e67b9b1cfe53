using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Interface for PDF backend adapters.
/// </summary>
public interface IPdfAdapter : IDisposable
{
    /// <summary>
    /// Gets whether the adapter has been initialized and is ready for use.
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// Loads a PDF document from the specified path.
    /// </summary>
    /// <param name="path">The file path to the PDF document.</param>
    /// <param name="password">Optional password for encrypted documents.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the loaded PDF document.</returns>
    Task<IPdfDocument> LoadDocumentAsync(string path, string? password = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads a PDF document from the specified stream.
    /// </summary>
    /// <param name="stream">The stream containing the PDF document.</param>
    /// <param name="password">Optional password for encrypted documents.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the loaded PDF document.</returns>
    Task<IPdfDocument> LoadDocumentAsync(Stream stream, string? password = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads a PDF document from the specified memory.
    /// </summary>
    /// <param name="data">The memory containing the PDF document.</param>
    /// <param name="password">Optional password for encrypted documents.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the loaded PDF document.</returns>
    Task<IPdfDocument> LoadDocumentAsync(ReadOnlyMemory<byte> data, string? password = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Raised when an error occurs during PDF operations.
    /// </summary>
    event EventHandler<PdfErrorEventArgs>? Error;
}
