using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

/// <summary>
/// Every property is nullable so that null means unset rather than zero or false. Default leaves
/// all of them null.
/// </summary>
public readonly record struct BlockFormatting
{
    public TextAlignment? TextAlignment
    {
        get => _textAlignment;
        init => _textAlignment = value;
    }

    public double? LineHeight
    {
        get => _lineHeight;
        init => _lineHeight = value;
    }

    public double? TextIndent
    {
        get => _textIndent;
        init => _textIndent = value;
    }

    public Thickness? Margin
    {
        get => _margin;
        init => _margin = value;
    }

    public Thickness? Padding
    {
        get => _padding;
        init => _padding = value;
    }

    public Thickness? BorderThickness
    {
        get => _borderThickness;
        init => _borderThickness = value;
    }

    public FlowDirection? FlowDirection
    {
        get => _flowDirection;
        init => _flowDirection = value;
    }

    /// <summary>
    /// Record equality compares this array by reference. Two formattings with the same stops held
    /// in separate arrays are therefore unequal. The field is readonly, but the array's elements
    /// can still be changed through any held reference.
    /// </summary>
    public double[]? TabStopPositions
    {
        get => _tabStopPositions;
        init => _tabStopPositions = value;
    }

    public uint? BorderBrushArgb
    {
        get => _borderBrushArgb;
        init => _borderBrushArgb = value;
    }

    public CornerRadius? CornerRadius
    {
        get => _cornerRadius;
        init => _cornerRadius = value;
    }

    public VerticalAlignment? VerticalAlignment
    {
        get => _verticalAlignment;
        init => _verticalAlignment = value;
    }

    public double? MinHeight
    {
        get => _minHeight;
        init => _minHeight = value;
    }

    /// <summary>
    /// ColumnSpan and RowSpan are stored without range checks, so zero or negative spans pass
    /// through as given.
    /// </summary>
    public int? ColumnSpan
    {
        get => _columnSpan;
        init => _columnSpan = value;
    }

    public int? RowSpan
    {
        get => _rowSpan;
        init => _rowSpan = value;
    }

    public bool? PageBreakBefore
    {
        get => _pageBreakBefore;
        init => _pageBreakBefore = value;
    }

    public bool? KeepTogether
    {
        get => _keepTogether;
        init => _keepTogether = value;
    }

    public bool? KeepWithNext
    {
        get => _keepWithNext;
        init => _keepWithNext = value;
    }

    public bool? WidowControl
    {
        get => _widowControl;
        init => _widowControl = value;
    }

    public static BlockFormatting Default => default;

    private readonly TextAlignment? _textAlignment;
    private readonly double? _lineHeight;
    private readonly double? _textIndent;
    private readonly Thickness? _margin;
    private readonly Thickness? _padding;
    private readonly Thickness? _borderThickness;
    private readonly FlowDirection? _flowDirection;
    private readonly double[]? _tabStopPositions;
    private readonly uint? _borderBrushArgb;
    private readonly CornerRadius? _cornerRadius;
    private readonly VerticalAlignment? _verticalAlignment;
    private readonly double? _minHeight;
    private readonly int? _columnSpan;
    private readonly int? _rowSpan;
    private readonly bool? _pageBreakBefore;
    private readonly bool? _keepTogether;
    private readonly bool? _keepWithNext;
    private readonly bool? _widowControl;
}
