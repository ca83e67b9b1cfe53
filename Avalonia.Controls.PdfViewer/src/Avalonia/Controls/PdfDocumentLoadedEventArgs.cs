using System;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for <see cref="PdfViewer.DocumentLoaded"/>.
/// </summary>
public sealed class PdfDocumentLoadedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfDocumentLoadedEventArgs"/> class.
    /// </summary>
    /// <param name="pageCount">The total number of pages in the document.</param>
    /// <param name="metadata">The metadata parsed from the document's information dictionary.</param>
    public PdfDocumentLoadedEventArgs(int pageCount, PdfMetadata metadata)
    {
        // No range check on pageCount, and metadata is not validated. Handlers see whatever the
        // caller passed, so a zero or negative count is not rejected here.
        PageCount = pageCount;
        Metadata = metadata;
    }

    /// <summary>
    /// Gets the total number of pages in the document.
    /// </summary>
    public int PageCount { get; }

    /// <summary>
    /// Gets the metadata parsed from the document's information dictionary.
    /// </summary>
    public PdfMetadata Metadata { get; }
}
