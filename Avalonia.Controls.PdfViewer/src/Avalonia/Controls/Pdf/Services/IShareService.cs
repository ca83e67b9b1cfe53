using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls.Pdf.Services;

/// <summary>
/// Service for sharing PDF documents.
/// </summary>
public interface IShareService
{
    /// <summary>
    /// Gets whether sharing is supported on the current platform.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// Shares a PDF document.
    /// </summary>
    /// <param name="document">The PDF document to share.</param>
    /// <param name="options">Share options.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that completes when sharing is done.</returns>
    Task ShareAsync(IPdfDocument document, ShareOptions? options = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Shares a PDF file from disk.
    /// </summary>
    /// <param name="filePath">Path to the PDF file.</param>
    /// <param name="options">Share options.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that completes when sharing is done.</returns>
    Task ShareFileAsync(string filePath, ShareOptions? options = null, CancellationToken cancellationToken = default);
}
