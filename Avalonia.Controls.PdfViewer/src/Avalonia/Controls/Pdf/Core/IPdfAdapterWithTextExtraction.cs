using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Extended PDF adapter interface for backends with text extraction and search support.
/// </summary>
public interface IPdfAdapterWithTextExtraction : IPdfAdapter
{
    /// <summary>
    /// Extracts all text from a page.
    /// </summary>
    /// <param name="page">The page to extract text from.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the page text.</returns>
    Task<string> ExtractTextAsync(IPdfPage page, CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches for text in a document.
    /// </summary>
    /// <param name="document">The document to search in.</param>
    /// <param name="query">The text to search for.</param>
    /// <param name="options">Search options.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the search results.</returns>
    Task<IReadOnlyList<PdfSearchResult>> SearchAsync(IPdfDocument document, string query, SearchOptions? options = null, CancellationToken cancellationToken = default);
}
