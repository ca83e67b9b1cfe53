using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// The laid-out content of a document: the composed blocks, lines, shapes and links, plus the
/// bookkeeping collected while splitting that content into pages.
/// </summary>
internal sealed class ContentFlow
{
    public ContentFlow(
        double pageWidth,
        double pageHeight,
        List<ParagraphLayout> blocks,
        List<LineLayout> lines,
        List<AnchoredShape> boxes,
        List<HyperlinkRegion> links)
    {
        PageWidth = pageWidth;
        PageHeight = pageHeight;
        Paragraphs = blocks;
        Lines = lines;
        Boxes = boxes;
        Links = links;
    }

    public double PageWidth { get; }
    public double PageHeight { get; }
    public List<ParagraphLayout> Paragraphs { get; }
    public List<LineLayout> Lines { get; }
    public List<AnchoredShape> Boxes { get; }
    public List<HyperlinkRegion> Links { get; }
    public List<LineLayout> PendingLines { get; } = new();
    public List<PdfListMarker> Markers { get; } = new();
    public HashSet<int> VisitedIds { get; } = new();
    public Dictionary<int, (double, double)> Offsets { get; } = new();
    public List<BlockKeepInfo> Spans { get; } = new();
    public List<(int, LayoutConstraint)> PageBreaks { get; } = new();
    public List<(int, int)> LineRanges { get; } = new();
    public Dictionary<int, BandBlock> PageContents { get; } = new();

    // The names the builder and the pager use for the lists above.
    public double Height => PageHeight;
    public List<BlockKeepInfo> Blocks => Spans;
    public List<BlockKeepInfo> BlockKeeps => Spans;
    public List<LineLayout> MarkerLines => PendingLines;
    public List<LineLayout> KeptLines => PendingLines;
    public List<PdfListMarker> MarkerShapes => Markers;
    public List<PdfListMarker> ListMarkers => Markers;
    public List<AnchoredShape> Anchors => Boxes;
    public List<HyperlinkRegion> Hyperlinks => Links;
    public HashSet<int> PageBreakLines => VisitedIds;
    public HashSet<int> ForcedBreaks => VisitedIds;
    public Dictionary<int, (double, double)> BandBounds => Offsets;
    public Dictionary<int, (double, double)> GroupExtents => Offsets;
    public List<(int, LayoutConstraint)> ConstraintStarts => PageBreaks;
    public List<(int, LayoutConstraint)> Sections => PageBreaks;
    public List<(int, int)> FootnoteReferences => LineRanges;
    public Dictionary<int, BandBlock> Footnotes => PageContents;
}

/// <summary>
/// The content placed into one band (page) of the output.
/// </summary>
internal sealed class BandBlock
{
    public double Width { get; set; }
    public double Height { get; set; }
    public List<LineLayout> Lines { get; } = new();
    public List<LineLayout> PendingLines { get; } = new();
    public List<PdfListMarker> Markers { get; } = new();
    public List<AnchoredShape> Boxes { get; } = new();
    public List<HyperlinkRegion> Links { get; } = new();
    public List<HyperlinkRegion> Hyperlinks => Links;
}

internal readonly record struct LayoutConstraint(Size PageSize, Thickness Margins)
{
    /// <summary>
    /// For a 600x800 page with 50 on every margin, this gives a content width of 500 and a band
    /// height of 700.
    /// </summary>
    public double ContentWidth => PageSize.Width - Margins.Left - Margins.Right;
    public double BandHeight => PageSize.Height - Margins.Top - Margins.Bottom;
    public Thickness Margin => Margins;
    public double ContentHeight => BandHeight;
}

/// <summary>
/// One entry in the list of block-runs. <paramref name="EndLine"/> is exclusive.
/// </summary>
internal readonly record struct BlockKeepInfo(
    int FirstLine, int EndLine, bool KeepTogether, bool KeepWithNext, bool ForcedBreak)
{
    public int Start => FirstLine;
    public int End => EndLine;
    public bool PageBreakBefore => ForcedBreak;
}

/// <summary>
/// One hyperlink hit window in flat coordinates: [<paramref name="Rect"/>] maps to a
/// <c>/Link</c> annotation that opens <paramref name="Uri"/>.
/// </summary>
internal record struct HyperlinkRegion(Rect Rect, string Uri)
{
    public Rect Bounds { readonly get => Rect; set => Rect = value; }
}

/// <summary>
/// A geometric list-marker shape (bullet or checkbox) recorded during layout.
/// </summary>
internal record struct PdfListMarker(
    ListMarkerShapeKind Kind, Rect Rect, uint Argb, double StrokeThickness)
{
    public Rect Bounds { readonly get => Rect; set => Rect = value; }
}

/// <summary>
/// A contiguous run of composed lines that belong to one snapshot node (e.g. one paragraph
/// that wrapped into three lines).
/// </summary>
internal sealed class ParagraphLayout
{
    public ParagraphLayout(SnapshotNode node, TextLayout layout, double width, double offset)
    {
        Node = node;
        Layout = layout;
        Width = width;
        Offset = offset;
    }

    public SnapshotNode Node { get; }
    public TextLayout Layout { get; }
    public double Width { get; }
    public double Offset { get; private set; }
    public double Left => Width;

    public void Advance(double delta) => Offset += delta;
}

/// <summary>
/// One line positioned in composed-flat space.
/// </summary>
internal readonly struct LineLayout
{
    public LineLayout(ParagraphLayout block, TextLine line, double top, int index = 0)
    {
        Block = block;
        Line = line;
        Top = top;
        Index = index;
    }

    public ParagraphLayout Block { get; }
    public TextLine Line { get; }
    public double Top { get; }
    public int Index { get; }

    public double Height => Line.Height;
    public double Bottom => Top + Line.Height;
    public double InlineStart => Block.Width + Line.Start;
    public double Left => InlineStart;
    public ParagraphLayout Paragraph => Block;
    /// <summary>The table band a line belongs to; 0 for a line outside any table.</summary>
    public int GroupId => Index;

    /// <summary>
    /// The struct is readonly, so moving or renumbering a line returns a copy rather than changing
    /// the stored entry.
    /// </summary>
    public LineLayout WithTop(double top) =>
        new(Block, Line, top, Index);

    public LineLayout WithIndex(int value) =>
        new(Block, Line, Top, value);

    public LineLayout WithBand(int value) => WithIndex(value);
}

/// <summary>
/// A recorded rectangle in composed-flat coordinates, painted either filled or as an outline.
/// </summary>
internal readonly struct AnchoredShape
{
    /// <summary>
    /// Callers go through CreateFilled or CreateOutline so the fill flag is always explicit.
    /// </summary>
    private AnchoredShape(Rect rect, uint argb, bool isFill)
    {
        Rect = rect;
        Argb = argb;
        IsFill = isFill;
    }

    public Rect Rect { get; }
    public uint Argb { get; }
    public bool IsFill { get; }

    public static AnchoredShape CreateFilled(Rect rect, uint argb) => new(rect, argb, true);
    public static AnchoredShape CreateOutline(Rect rect, uint argb) => new(rect, argb, false);
    public static AnchoredShape Fill(Rect rect, uint argb) => CreateFilled(rect, argb);
    public static AnchoredShape Frame(Rect rect, uint argb) => CreateOutline(rect, argb);
    public Rect Bounds => Rect;
}

/// <summary>
/// A <see cref="DrawableTextRun"/> for an inline image.
/// </summary>
internal sealed class ImageRun : DrawableTextRun
{
    public ImageRun(ImageSnapshotNode image, Size size, TextRunProperties properties)
    {
        Image = image;
        Size2 = size;
        Properties = properties;
    }

    public ImageSnapshotNode Image { get; }
    public Size Size2 { get; }

    public override TextRunProperties Properties { get; }
    public override Size Size => Size2;
    /// <summary>
    /// The baseline equals the full height, so the image's bottom edge sits on the text baseline.
    /// </summary>
    public override double Baseline => Size2.Height;
    public override void Draw(DrawingContext drawingContext, Point origin)
    {
    }

    /// <summary>
    /// Compute the display size for an image run with fit-to-available-width-and-aspect-ratio
    /// semantics: if only one Width/Height is authored, the other axis is derived from the
    /// available size's aspect ratio; if neither is authored, the available size is used.
    /// </summary>
    public static Size MeasureImage(
        ImageSnapshotNode node,
        Size? availablePaint,
        double availableWidth)
    {
        double w = node.Width;
        double h = node.Height;

        // A NaN, zero or negative Width or Height counts as unauthored, so only positive values
        // are kept as authored sizes.
        bool widthUnauthored = double.IsNaN(w) || w <= 0;
        bool heightUnauthored = double.IsNaN(h) || h <= 0;

        double availableW = availablePaint?.Width ?? 0;
        double availableH = availablePaint?.Height ?? 0;
        // The aspect ratio comes from the available paint size, not from the authored values.
        // Without a paint size, or with a zero paint height, it falls back to 1. For example, a
        // 200x100 paint size gives an aspect of 2.
        double aspect = availableH > 0 ? availableW / availableH : 1;

        if (widthUnauthored && heightUnauthored)
        {
            w = availableW;
            h = availableH;
        }
        else if (heightUnauthored)
        {
            // With an aspect of 2 and an authored width of 300, the height becomes 150. An aspect
            // of 0 (zero paint width with a positive height) would divide by zero, so the height
            // copies the width instead.
            h = aspect > 0 ? w / aspect : w;
        }
        else if (widthUnauthored)
        {
            // With an aspect of 2 and an authored height of 100, the width becomes 200.
            w = h * aspect;
        }

        // This scales the image down uniformly to fit the available width, keeping its ratio. An
        // infinite available width means no limit. For example, 400x200 in a width of 300 gives s
        // = 0.75 and a size of 300x150.
        if (!double.IsInfinity(availableWidth) && w > availableWidth && w > 0)
        {
            double s = availableWidth / w;
            w = availableWidth;
            h *= s;
        }

        // This clamps each axis so a negative derived value never becomes a negative Size.
        return new Size(System.Math.Max(0, w), System.Math.Max(0, h));
    }
}
