/*
 * Immutable event payloads for the viewer: old and new page, old and new zoom with the zoom mode
 * that applied, a search query with its match count, and the index of a page that finished
 * rendering.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls;


/// <summary>
/// Both values are fixed at construction from the primary constructor parameters and cannot change
/// afterwards.
/// </summary>
public sealed class PdfPageChangedEventArgs(int oldPage, int newPage) : EventArgs
{
    public int OldPage { get; } = oldPage;
    public int NewPage { get; } = newPage;
}

public sealed class PdfZoomChangedEventArgs(double oldZoom, double newZoom, PdfZoomMode mode) : EventArgs
{
    public double OldZoom { get; } = oldZoom;
    public double NewZoom { get; } = newZoom;
    public PdfZoomMode Mode { get; } = mode;
}

public sealed class PdfSearchCompletedEventArgs(string query, int matchCount) : EventArgs
{
    public string Query { get; } = query;
    public int MatchCount { get; } = matchCount;
}
/// <summary>
/// Event args for the PageRendered event.
/// </summary>
public sealed class PdfPageRenderedEventArgs : EventArgs
{
    /// <summary>0-based page index.</summary>
    public PdfPageRenderedEventArgs(int pageIndex)
    {
        PageIndex = pageIndex;
    }
    public int PageIndex { get; }
    /// <summary>
    /// Computed on each read from the zero-based PageIndex, so index 0 reports page 1.
    /// </summary>
    public int PageNumber => PageIndex + 1;
}
