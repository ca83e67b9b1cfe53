/*
 * Holds page-level layout settings for a whole document as a mutable record struct with value
 * equality. Sizes, padding and band distance are nullable. IsPageWidthFixed and IsPageHeightFixed
 * are plain bools, so they always have a value and start as false.
 */
using Avalonia;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public record struct DocumentFormatting
{
    public Thickness? PagePadding
    {
        get => _pagePadding;
        set => _pagePadding = value;
    }

    public double? PageWidth
    {
        get => _pageWidth;
        set => _pageWidth = value;
    }

    public bool IsPageWidthFixed
    {
        get => _isPageWidthFixed;
        set => _isPageWidthFixed = value;
    }

    public double? PageHeight
    {
        get => _pageHeight;
        set => _pageHeight = value;
    }

    public bool IsPageHeightFixed
    {
        get => _isPageHeightFixed;
        set => _isPageHeightFixed = value;
    }

    public double? PageBandDistance
    {
        get => _pageBandDistance;
        set => _pageBandDistance = value;
    }

    public FootnoteNumberFormat FootnoteNumberFormat
    {
        get => _footnoteNumberFormat;
        set => _footnoteNumberFormat = value;
    }

    /// <summary>
    /// All nullable sizes and the padding are null, both fixed flags are false, and
    /// FootnoteNumberFormat holds its enum's zero value.
    /// </summary>
    public static DocumentFormatting Default => default;

    private Thickness? _pagePadding;
    private double? _pageWidth;
    private bool _isPageWidthFixed;
    private double? _pageHeight;
    private bool _isPageHeightFixed;
    private double? _pageBandDistance;
    private FootnoteNumberFormat _footnoteNumberFormat;
}
