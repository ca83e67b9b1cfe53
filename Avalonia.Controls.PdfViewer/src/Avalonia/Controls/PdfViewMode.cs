namespace Avalonia.Controls;

/// <summary>
/// Controls how PDF pages are displayed.
/// </summary>
public enum PdfViewMode
{
    /// <summary>
    /// Display one page at a time.
    /// </summary>
    SinglePage,

    /// <summary>
    /// Display all pages in a continuous scrolling view.
    /// </summary>
    Continuous,

    /// <summary>
    /// Display two pages side by side.
    /// </summary>
    TwoPages,

    /// <summary>
    /// Display two pages side by side in continuous scrolling view.
    /// </summary>
    TwoPagesContinuous
}
