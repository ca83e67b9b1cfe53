namespace Avalonia.Controls;

/// <summary>
/// Defines how the PDF should be zoomed/scaled to fit the view.
/// </summary>
public enum PdfZoomMode
{
    /// <summary>
    /// Manual zoom at a specific zoom level (1.0 = 100%).
    /// </summary>
    Manual,

    /// <summary>
    /// Fit the width of the page to the viewer width.
    /// </summary>
    FitWidth,

    /// <summary>
    /// Fit the entire page within the viewer.
    /// </summary>
    FitPage,

    /// <summary>
    /// Fit the height of the page to the viewer height.
    /// </summary>
    FitHeight,

    /// <summary>
    /// Show the page at its actual size (100%).
    /// </summary>
    ActualSize
}
