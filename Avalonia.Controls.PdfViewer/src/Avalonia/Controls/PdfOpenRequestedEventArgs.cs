using System;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for <see cref="PdfViewer.OpenRequested"/>.
/// </summary>
public sealed class PdfOpenRequestedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfOpenRequestedEventArgs"/> class.
    /// </summary>
    internal PdfOpenRequestedEventArgs()
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the open request has been handled.
    /// When set to <c>true</c>, the toolbar will not perform its default behavior.
    /// </summary>
    public bool Handled { get; set; }
}
