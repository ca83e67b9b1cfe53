/*
 * Builds the public, read-only view of an internal AnnotationInfo. It copies a subset of the
 * fields and converts the internal geometry into PdfRect and PdfPoint. Each FloatExtent point
 * becomes a PdfPoint, with Width as X and Height as Y. Ink strokes and vertices are copied into
 * new lists, so the view does not share list instances with the source. Flags, paths, arrow tip,
 * rotation, corner and ratio values, font settings, stamp data, extra strings and the edit flag
 * are not carried over.
 */
using Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Avalonia.Controls.Pdf.Core;
/// <summary>
/// Sayfa-üstü anotasyonun salt-okunur tarif kaydı; ham anotasyon tutamacı yayılmaz.
/// </summary>
public sealed class PdfAnnotationInfo
{
    internal PdfAnnotationInfo(global::AnnotationInfo annotation)
    {
        PageIndex = annotation.PageIndex;
        AnnotationIndex = annotation.AnnotationIndex;
        // The type comes from a direct cast of OperationCode, with no lookup or range check here.
        Type = (PdfAnnotationType)annotation.AnnotationType;
        Bounds = new PdfRect(annotation.Bounds.Left, annotation.Bounds.Top, annotation.Bounds.Right, annotation.Bounds.Bottom);
        Color = annotation.Color;
        InteriorColor = annotation.InteriorColor;
        Contents = annotation.Contents;
        Author = annotation.Author;
        BorderWidth = annotation.BorderWidth;
        var inkStrokes = annotation.InkStrokes;
        // Each stroke becomes its own list of PdfPoint. The cast to IReadOnlyList gives the outer
        // list the element type the property needs. Stroke order and point order are kept.
        InkStrokes = inkStrokes == null ? null : inkStrokes.Select(static st => (IReadOnlyList<PdfPoint>)st.Select(static c => new PdfPoint(c.Width, c.Height)).ToList()).ToList();
        var vertices = annotation.Vertices;
        Vertices = vertices == null ? null : vertices.Select(static c => new PdfPoint(c.Width, c.Height)).ToList();
        var lineStart = annotation.LineStart;
        // The pattern unwraps the nullable FloatExtent, so a missing start point stays null.
        // LineEnd below works the same way.
        LineStart = lineStart is global::FloatExtent ls ? new PdfPoint(ls.Width, ls.Height) : (PdfPoint?)null;
        var lineEnd = annotation.LineEnd;
        LineEnd = lineEnd is global::FloatExtent le ? new PdfPoint(le.Width, le.Height) : (PdfPoint?)null;
        HasArrowHead = annotation.HasArrowHead;
        IsStar = annotation.IsStar;
        Sides = annotation.Sides;
    }

    /// <summary>Sıfır-tabanlı sayfa indeksi.</summary>
    public int PageIndex { get; }

    /// <summary>Anotasyonun sayfa içindeki sıfır-tabanlı indeksi.</summary>
    public int AnnotationIndex { get; }

    public PdfAnnotationType Type { get; }
    public PdfRect Bounds { get; }
    public PdfAnnotationColor? Color { get; }
    public PdfAnnotationColor? InteriorColor { get; }
    public string? Contents { get; }
    public string? Author { get; }
    public float? BorderWidth { get; }

    /// <summary>Serbest-çizgi darbe öbekleri; yoksa <c>null</c>.</summary>
    public IReadOnlyList<IReadOnlyList<PdfPoint>>? InkStrokes { get; }

    /// <summary>Çokgen tepe noktaları; yoksa <c>null</c>.</summary>
    public IReadOnlyList<PdfPoint>? Vertices { get; }

    /// <summary>Çizgi başlangıcı; yoksa <c>null</c>.</summary>
    public PdfPoint? LineStart { get; }

    /// <summary>Çizgi bitişi; yoksa <c>null</c>.</summary>
    public PdfPoint? LineEnd { get; }

    /// <summary>Bitişte ok ucu olup olmadığı.</summary>
    public bool HasArrowHead { get; }

    /// <summary>Çokgenin yıldız olarak çizilip çizilmediği.</summary>
    public bool IsStar { get; }

    /// <summary>Çokgen kenar sayısı; yoksa <c>null</c>.</summary>
    public int? Sides { get; }
}
