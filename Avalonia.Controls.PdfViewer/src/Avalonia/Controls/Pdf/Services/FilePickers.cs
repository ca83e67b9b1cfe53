/*
 * Holds caller-set print settings and a 1-based, inclusive page range; both types only store
 * values and do no printing themselves.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Platform.Storage;
using System;
namespace Avalonia.Controls.Pdf.Services;

/// <summary>Options for printing a document.</summary>
public sealed class PrintOptions
{
    public string? Title { get; set; }
    /// <summary>
    /// Defaults are one copy, color on and fit-to-page scaling.
    /// </summary>
    public int Copies { get; set; } = 1;
    public bool Color { get; set; } = true;
    public PageRange? PageRange { get; set; }
    public PageOrientation Orientation { get; set; }
    public DuplexMode Duplex { get; set; }
    public PageScaling Scaling { get; set; } = PageScaling.FitToPage;
    public TopLevel? Owner { get; set; }
    public Avalonia.Visual? Anchor { get; set; }
}

/// <summary>A 1-based, inclusive page range.</summary>
public sealed class PageRange
{
    /// <summary>
    /// Values are stored as given, with no check on sign or order.
    /// </summary>
    public PageRange(int startPage, int endPage)
    {
        StartPage = startPage;
        EndPage = endPage;
    }

    public int StartPage { get; }
    public int EndPage { get; }

    /// <summary>
    /// int.MaxValue serves as an open-ended last page; Single(3) gives the range 3..3.
    /// </summary>
    public static PageRange All => new(1, int.MaxValue);
    public static PageRange Single(int page) => new(page, page);
}
