using System;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

/// <summary>
/// Event arguments for <see cref="PdfViewer.LinkClicked"/>.
/// </summary>
public sealed class PdfLinkClickedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of <see cref="PdfLinkClickedEventArgs"/>.
    /// </summary>
    /// <param name="destination">The link destination that was clicked.</param>
    public PdfLinkClickedEventArgs(PdfLinkDestination destination)
    {
        // Destination is stored without a null check. Handled starts false, so the viewer's
        // default navigation runs unless a handler opts out.
        Destination = destination;
    }

    /// <summary>
    /// Gets the link destination that was clicked.
    /// </summary>
    public PdfLinkDestination Destination { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the link click has been handled.
    /// When set to <c>true</c>, the viewer will not navigate to internal pages
    /// or launch external URIs automatically.
    /// </summary>
    public bool Handled { get; set; }
}
