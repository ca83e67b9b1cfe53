using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls.Pdf.Services;

/// <summary>
/// Page orientation for printing.
/// </summary>
public enum PageOrientation
{
    /// <summary>
    /// Automatic orientation based on content.
    /// </summary>
    Auto,

    /// <summary>
    /// Portrait orientation.
    /// </summary>
    Portrait,

    /// <summary>
    /// Landscape orientation.
    /// </summary>
    Landscape
}

/// <summary>
/// Page scaling for printing.
/// </summary>
public enum PageScaling
{
    /// <summary>
    /// No scaling.
    /// </summary>
    None,

    /// <summary>
    /// Fit to printable area.
    /// </summary>
    FitToPage,

    /// <summary>
    /// Shrink to fit single page.
    /// </summary>
    ShrinkToFit
}

/// <summary>
/// Duplex printing mode.
/// </summary>
public enum DuplexMode
{
    /// <summary>
    /// Single-sided printing.
    /// </summary>
    None,

    /// <summary>
    /// Double-sided, flip on long edge.
    /// </summary>
    LongEdge,

    /// <summary>
    /// Double-sided, flip on short edge.
    /// </summary>
    ShortEdge
}

/// <summary>
/// Service for printing PDF documents.
/// </summary>
public interface IPrintService
{
    /// <summary>
    /// Gets whether printing is supported on the current platform.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// Shows the system print preview dialog.
    /// </summary>
    /// <param name="document">The PDF document to print.</param>
    /// <param name="options">Print options.</param>
    /// <returns>A task that completes when the dialog is closed.</returns>
    Task ShowPrintPreviewAsync(IPdfDocument document, PrintOptions? options = null);

    /// <summary>
    /// Prints the document with the specified options.
    /// </summary>
    /// <param name="document">The PDF document to print.</param>
    /// <param name="options">Print options.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that completes when printing is done.</returns>
    Task PrintAsync(IPdfDocument document, PrintOptions? options = null, CancellationToken cancellationToken = default);
}
