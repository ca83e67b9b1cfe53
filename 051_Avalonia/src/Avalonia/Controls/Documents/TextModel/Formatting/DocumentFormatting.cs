using Avalonia;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public readonly record struct DocumentFormatting
{
    public Thickness? PagePadding
    {
        get => _pagePadding;
        init => _pagePadding = value;
    }

    public double? PageWidth
    {
        get => _pageWidth;
        init => _pageWidth = value;
    }

    /// <summary>
    /// Unlike the page sizes, IsPageWidthFixed and IsPageHeightFixed are not nullable. An unset
    /// flag reads as false and cannot be told apart from an explicit false.
    /// </summary>
    public bool IsPageWidthFixed
    {
        get => _isPageWidthFixed;
        init => _isPageWidthFixed = value;
    }

    public double? PageHeight
    {
        get => _pageHeight;
        init => _pageHeight = value;
    }

    public bool IsPageHeightFixed
    {
        get => _isPageHeightFixed;
        init => _isPageHeightFixed = value;
    }

    public double? PageBandDistance
    {
        get => _pageBandDistance;
        init => _pageBandDistance = value;
    }

    /// <summary>
    /// Also not nullable. Default holds this type's default value rather than an unset marker.
    /// </summary>
    public FootnoteNumberFormat FootnoteNumberFormat
    {
        get => _footnoteNumberFormat;
        init => _footnoteNumberFormat = value;
    }

    public static DocumentFormatting Default => default;

    private readonly Thickness? _pagePadding;
    private readonly double? _pageWidth;
    private readonly bool _isPageWidthFixed;
    private readonly double? _pageHeight;
    private readonly bool _isPageHeightFixed;
    private readonly double? _pageBandDistance;
    private readonly FootnoteNumberFormat _footnoteNumberFormat;
}
