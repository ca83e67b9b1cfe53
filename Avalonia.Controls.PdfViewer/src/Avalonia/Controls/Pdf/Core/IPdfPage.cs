using System;
using System.Collections.Generic;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Interface for a loaded PDF page.
/// </summary>
public interface IPdfPage : IDisposable
{
    /// <summary>
    /// Gets the zero-based page index.
    /// </summary>
    int Index { get; }

    /// <summary>
    /// Gets the page width in points.
    /// </summary>
    double Width { get; }

    /// <summary>
    /// Gets the page height in points.
    /// </summary>
    double Height { get; }

    /// <summary>
    /// Gets the page rotation in degrees (0, 90, 180, 270).
    /// </summary>
    int Rotation { get; }

    /// <summary>
    /// Gets the page label (may differ from index, e.g., "i", "ii", "1", "2").
    /// </summary>
    string Label { get; }

    /// <summary>
    /// Gets the links on this page.
    /// </summary>
    /// <returns>A collection of links found on the page.</returns>
    IReadOnlyList<PdfLink> GetLinks();
}
