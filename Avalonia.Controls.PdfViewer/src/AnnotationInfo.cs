/*
 * Holds the full description of one annotation on a page as an immutable internal record: its
 * place on the page, its colors and text, geometry such as quads, ink strokes, line ends and
 * polygon vertices, font settings and stamp data. The constructor sets every property once, and
 * nothing changes them afterwards. PdfAnnotationInfo reads a subset of these properties to build
 * the public view. It turns each FloatExtent point into a PdfPoint, with Width as x and Height as
 * y.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// Sayfadaki bir anotasyonun iç tarif kaydı.
/// </summary>
internal sealed class AnnotationInfo
{
    /// <summary>
    /// Stores every value as given, with no validation. Lists are kept by reference, and a null
    /// list or point means the annotation has none. Only pageIndex through borderWidth are
    /// required. The optional values default to no rotation, a 0.5 inner ratio, Classic stamp
    /// style, left alignment and editing allowed.
    /// </summary>
    public AnnotationInfo(
        int pageIndex,
        int annotationIndex,
        OperationCode annotationType,
        OptionFlags appearance,
        FloatRect bounds,
        PdfAnnotationColor? color,
        PdfAnnotationColor? interiorColor,
        string? contents,
        string? author,
        IReadOnlyList<FloatQuad>? paths,
        IReadOnlyList<IReadOnlyList<FloatExtent>>? inkStrokes,
        float? borderWidth,
        FloatExtent? lineStart = null,
        FloatExtent? lineEnd = null,
        bool hasArrowHead = false,
        FloatExtent? arrowTip = null,
        double rotation = 0d,
        int? sides = null,
        double offset = 0d,
        double opacity = 0.5,
        bool isStar = false,
        string? fontName = null,
        float fontSize = 0f,
        FontAttributes fontStyle = FontAttributes.None,
        TextAnnotationAlignment textAlignment = TextAnnotationAlignment.Left,
        PdfAnnotationColor? backgroundColor = null,
        IReadOnlyList<FloatExtent>? vertices = null,
        string? caption = null,
        PdfStampStyle stampStyle = PdfStampStyle.Classic,
        string? name = null,
        IReadOnlyDictionary<string, string>? attributes = null,
        bool isVisible = true)
    {
        PageIndex = pageIndex;
        AnnotationIndex = annotationIndex;
        AnnotationType = annotationType;
        // The appearance argument is stored as Flags, which the public PdfAnnotationInfo does not
        // carry.
        Flags = appearance;
        Bounds = bounds;
        Color = color;
        InteriorColor = interiorColor;
        Contents = contents;
        Author = author;
        Paths = paths;
        InkStrokes = inkStrokes;
        BorderWidth = borderWidth;
        LineStart = lineStart;
        LineEnd = lineEnd;
        HasArrowHead = hasArrowHead;
        ArrowTip = arrowTip;
        Rotation = rotation;
        Sides = sides;
        // The offset and opacity arguments land in CornerRadius and InnerRatio, so a caller that
        // passes them by name must use these parameter names, not the property names.
        CornerRadius = offset;
        InnerRatio = opacity;
        IsStar = isStar;
        FontName = fontName;
        FontSize = fontSize;
        FontStyle = fontStyle;
        TextAlignment = textAlignment;
        // The backgroundColor argument is stored as TextColor.
        TextColor = backgroundColor;
        Vertices = vertices;
        // Stamp text comes from two arguments: caption fills StampLabel here, and name fills
        // StampDetail below.
        StampLabel = caption;
        StampStyle = stampStyle;
        StampDetail = name;
        // The attributes argument becomes ExtraStrings, and isVisible becomes AllowsEdit.
        ExtraStrings = attributes;
        AllowsEdit = isVisible;
    }

    public int PageIndex { get; }
    public IReadOnlyDictionary<string, string>? ExtraStrings { get; }
    public bool AllowsEdit { get; }
    public string? StampLabel { get; }
    public PdfStampStyle StampStyle { get; }
    public string? StampDetail { get; }
    public int AnnotationIndex { get; }
    public OperationCode AnnotationType { get; }
    public OptionFlags Flags { get; }
    public FloatRect Bounds { get; }
    public PdfAnnotationColor? Color { get; }
    public PdfAnnotationColor? InteriorColor { get; }
    public string? Contents { get; }
    public string? Author { get; }
    public IReadOnlyList<FloatQuad>? Paths { get; }
    /// <summary>
    /// Each inner list is one stroke. PdfAnnotationInfo copies each stroke into its own list of
    /// PdfPoint and keeps the order of strokes and points.
    /// </summary>
    public IReadOnlyList<IReadOnlyList<FloatExtent>>? InkStrokes { get; }
    public float? BorderWidth { get; }
    public FloatExtent? LineStart { get; }
    public FloatExtent? LineEnd { get; }
    public bool HasArrowHead { get; }
    public FloatExtent? ArrowTip { get; }
    public double Rotation { get; }
    /// <summary>
    /// Sides is nullable, and PdfAnnotationInfo passes a null value through unchanged.
    /// </summary>
    public int? Sides { get; }
    public double CornerRadius { get; }
    public double InnerRatio { get; }
    public bool IsStar { get; }
    public string? FontName { get; }
    public float FontSize { get; }
    public FontAttributes FontStyle { get; }
    public TextAnnotationAlignment TextAlignment { get; }
    public PdfAnnotationColor? TextColor { get; }
    public IReadOnlyList<FloatExtent>? Vertices { get; }

    /// <summary>The annotation's origin, the left and top of its bounds (x in Width, y in Height).</summary>
    public FloatExtent Size => new() { Width = Bounds.Left, Height = Bounds.Top };
}
