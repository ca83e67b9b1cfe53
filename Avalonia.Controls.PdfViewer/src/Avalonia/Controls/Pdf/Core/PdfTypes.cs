using System;
using System.Collections.Generic;
using Avalonia;

namespace Avalonia.Controls.Pdf.Core
{
/// <summary>
/// Event args for errors reported by the PDF core.
/// </summary>
public sealed class PdfErrorEventArgs : EventArgs
{
    /// <summary>
    /// Message is stored as given; null is not rejected here, so callers must supply a non-null
    /// message.
    /// </summary>
    public PdfErrorEventArgs(string message, Exception? exception = null)
    {
        Message = message;
        Exception = exception;
    }
    
    /// <summary>Error message</summary>
    public string Message { get; }
    
    /// <summary>Underlying exception, if any</summary>
    public Exception? Exception { get; }
}

/// <summary>
/// Search options for text search in PDF documents.
/// </summary>
public sealed class SearchOptions
{
    /// <summary>Match case sensitive</summary>
    public bool MatchCase { get; set; }
    
    /// <summary>Match whole word only</summary>
    public bool MatchWholeWord { get; set; }
    
    /// <summary>Start page index (0-based)</summary>
    public int StartPage { get; set; }
    
    /// <summary>Maximum results to return</summary>
    public int MaxResults { get; set; }
}

/// <summary>
/// Result from a text search operation.
/// </summary>
public sealed class PdfSearchResult
{
    /// <summary>
    /// Bounds is kept as the caller's list reference, so the caller must not mutate it after
    /// constructing the result.
    /// </summary>
    public PdfSearchResult(int pageIndex, int charIndex, int charCount, IReadOnlyList<Rect> bounds)
    {
        PageIndex = pageIndex;
        CharIndex = charIndex;
        CharCount = charCount;
        Bounds = bounds;
    }
    
    /// <summary>Page index (0-based)</summary>
    public int PageIndex { get; }
    
    /// <summary>Character index within page</summary>
    public int CharIndex { get; }
    
    /// <summary>Number of matched characters</summary>
    public int CharCount { get; }
    
    /// <summary>Bounding rectangles for the match (may span multiple lines)</summary>
    public IReadOnlyList<Avalonia.Rect> Bounds { get; }
}
}
