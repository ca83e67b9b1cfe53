using Avalonia.Controls.Documents;

/// <summary>
/// One page of a <see cref="ContentFlow"/>: the vertical window of the flow it shows, the lines
/// placed on it and the shapes, links, markers and footnotes that fall inside it.
/// </summary>
internal sealed class PageSlice
{
    /// <summary>
    /// Null until set, so the margin getters fall back to Section.
    /// </summary>
    private double? _contentTop;
    private double? _contentBottom;

    public PageSlice(double top, double height, List<LineLayout> lines, double? reservedHeight = null)
    {
        Top = top;
        Height = height;
        Lines = lines;
        // Without an explicit bound, the page reaches the end of its full content area.
        ReservedHeight = reservedHeight ?? top + height;
    }

    /// <summary>The Y in flow coordinates at which this page's content starts.</summary>
    public double Top { get; }

    /// <summary>The height of the page's content area.</summary>
    public double Height { get; }

    /// <summary>The page size and margins this page was laid out against.</summary>
    public LayoutConstraint Section { get; set; }

    /// <summary>The top margin used for this page; falls back to the section's margin.</summary>
    public double ContentTop
    {
        get => _contentTop ?? Section.Margin.Top;
        set => _contentTop = value;
    }

    /// <summary>The bottom margin used for this page; falls back to the section's margin.</summary>
    public double ContentBottom
    {
        get => _contentBottom ?? Section.Margin.Bottom;
        set => _contentBottom = value;
    }

    public double BandDistance { get; set; } = PageBandPolicy.DefaultDistance;

    /// <summary>The Y in flow coordinates below which nothing belongs to this page.</summary>
    public double ReservedHeight { get; }

    public List<LineLayout> Lines { get; }

    public List<AnchoredShape> Anchors { get; } = new();

    public List<HyperlinkRegion> Boxes { get; } = new();

    public List<LineLayout> KeptLines { get; } = new();

    public List<PdfListMarker> Decorations { get; } = new();

    /// <summary>The height reserved at the bottom of the page for footnotes.</summary>
    public double Offset { get; set; }

    /// <summary>The footnotes placed on this page.</summary>
    public List<BandBlock> Bands { get; } = new();
}
