/*
 * Defines the plain data types handed out for a document: its metadata, a tree of outline
 * bookmarks, and clickable links that each carry a target. Link targets form a closed set of four
 * sealed kinds nested under PdfLinkDestination. Every value is fixed by the constructor or by
 * init.
 */
using System;
using System.Collections.Generic;
namespace Avalonia.Controls.Pdf.Core;
public sealed class PdfMetadata
{
    public string? Title { get; init; }
    public string? Author { get; init; }
    public string? Subject { get; init; }
    public string? Keywords { get; init; }
    public string? Creator { get; init; }
    public string? Producer { get; init; }
    public DateTime? CreationDate { get; init; }
    public DateTime? ModificationDate { get; init; }
}
public sealed class PdfBookmark
{
    public PdfBookmark(string title, int? pageIndex, IReadOnlyList<PdfBookmark>? children = null)
    {
        Title = title;
        PageIndex = pageIndex;
        // A null children list becomes an empty array, so Children is never null and code that
        // walks the tree needs no null check.
        Children = children ?? Array.Empty<PdfBookmark>();
    }

    public string Title { get; }

    public int? PageIndex { get; }

    public IReadOnlyList<PdfBookmark> Children { get; }

    public bool IsExpanded { get; init; }

    public PdfLinkDestination.PageDestination? Destination { get; init; }
}

public sealed class PdfLink
{
    public PdfLink(global::Avalonia.Rect bounds, PdfLinkDestination destination)
    {
        Bounds = bounds;
        Destination = destination;
    }

    public global::Avalonia.Rect Bounds { get; }

    public PdfLinkDestination Destination { get; }
}

public abstract class PdfLinkDestination
{
    /// <summary>
    /// The private constructor lets only the nested classes derive, so every destination is a page,
    /// URI, file or unsupported target, and a switch over these four covers all cases.
    /// </summary>
    private PdfLinkDestination()
    {
    }

    public sealed class PageDestination : PdfLinkDestination
    {
        /// <summary>
        /// Only pageIndex is required; X, Y and Zoom stay null unless they are given.
        /// </summary>
        public PageDestination(int pageIndex, double? x = null, double? y = null, double? zoom = null)
        {
            PageIndex = pageIndex;
            X = x;
            Y = y;
            Zoom = zoom;
        }

        public int PageIndex { get; }

        public double? X { get; }

        public double? Y { get; }

        public double? Zoom { get; }
    }

    public sealed class UriDestination : PdfLinkDestination
    {
        public UriDestination(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }

    public sealed class FileDestination : PdfLinkDestination
    {
        public FileDestination(string filePath, int? pageIndex = null)
        {
            FilePath = filePath;
            PageIndex = pageIndex;
        }

        public string FilePath { get; }

        public int? PageIndex { get; }
    }

    public sealed class UnsupportedDestination : PdfLinkDestination
    {
        /// <summary>
        /// Carries no data beyond its kind.
        /// </summary>
        public UnsupportedDestination()
        {
        }
    }
}
