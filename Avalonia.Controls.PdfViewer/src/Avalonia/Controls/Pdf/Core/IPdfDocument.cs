using System;
using System.Collections.Generic;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Interface for a loaded PDF document.
/// </summary>
public interface IPdfDocument : IDisposable
{
    /// <summary>
    /// Gets the total number of pages in the document.
    /// </summary>
    int PageCount { get; }

    /// <summary>
    /// Gets a page by its zero-based index.
    /// </summary>
    /// <param name="index">The zero-based page index.</param>
    /// <returns>The PDF page at the specified index.</returns>
    IPdfPage GetPage(int index);

    /// <summary>
    /// Gets the size of a page at the specified index without fully loading it.
    /// </summary>
    /// <param name="index">The zero-based page index.</param>
    /// <returns>The width and height of the page in points.</returns>
    (double Width, double Height) GetPageSize(int index);

    /// <summary>
    /// Gets the document metadata.
    /// </summary>
    PdfMetadata Metadata { get; }

    /// <summary>
    /// Gets whether the document is password-protected.
    /// </summary>
    bool IsPasswordProtected { get; }

    /// <summary>
    /// Gets the document permissions.
    /// </summary>
    uint Permissions { get; }

    /// <summary>
    /// Gets the PDF version of the document.
    /// </summary>
    string Version { get; }

    /// <summary>
    /// Gets the document outline (bookmarks/table of contents).
    /// </summary>
    /// <returns>The document outline items.</returns>
    IReadOnlyList<PdfBookmark> GetOutline();

    /// <summary>
    /// Gets user-created bookmarks stored on this document instance (in-memory; not written to the PDF file).
    /// </summary>
    IReadOnlyList<PdfUserBookmark> GetUserBookmarks();
}
