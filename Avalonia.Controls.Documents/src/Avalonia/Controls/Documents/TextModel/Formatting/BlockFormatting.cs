/*
 * Holds paragraph-level formatting as a mutable value type in which every property is nullable, so
 * a default instance has no value set for any of them. Each property is a plain get/set over a
 * private field with no validation, so values such as a negative MinHeight or a zero ColumnSpan
 * are stored unchecked. As a record struct, two instances are equal when all their fields are
 * equal.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public record struct BlockFormatting
{
    public TextAlignment? TextAlignment
    {
        get => _textAlignment;
        set => _textAlignment = value;
    }

    public double? LineHeight
    {
        get => _lineHeight;
        set => _lineHeight = value;
    }

    public double? TextIndent
    {
        get => _textIndent;
        set => _textIndent = value;
    }

    public Thickness? Margin
    {
        get => _margin;
        set => _margin = value;
    }

    public Thickness? Padding
    {
        get => _padding;
        set => _padding = value;
    }

    public Thickness? BorderThickness
    {
        get => _borderThickness;
        set => _borderThickness = value;
    }

    public FlowDirection? FlowDirection
    {
        get => _flowDirection;
        set => _flowDirection = value;
    }

    /// <summary>
    /// The array is held by reference, so copies of this struct share it and changes to its
    /// elements show through every copy. Record equality also compares it by reference, so two
    /// instances holding separately built but identical arrays are not equal.
    /// </summary>
    public double[]? TabStopPositions
    {
        get => _tabStopPositions;
        set => _tabStopPositions = value;
    }

    /// <summary>
    /// The value is stored as a raw unsigned integer, so record equality compares it as a plain
    /// number, unlike TabStopPositions.
    /// </summary>
    public uint? BorderBrushArgb
    {
        get => _borderBrushArgb;
        set => _borderBrushArgb = value;
    }

    public CornerRadius? CornerRadius
    {
        get => _cornerRadius;
        set => _cornerRadius = value;
    }

    public VerticalAlignment? VerticalAlignment
    {
        get => _verticalAlignment;
        set => _verticalAlignment = value;
    }

    public double? MinHeight
    {
        get => _minHeight;
        set => _minHeight = value;
    }

    public int? ColumnSpan
    {
        get => _columnSpan;
        set => _columnSpan = value;
    }

    public int? RowSpan
    {
        get => _rowSpan;
        set => _rowSpan = value;
    }

    public bool? PageBreakBefore
    {
        get => _pageBreakBefore;
        set => _pageBreakBefore = value;
    }

    public bool? KeepTogether
    {
        get => _keepTogether;
        set => _keepTogether = value;
    }

    public bool? KeepWithNext
    {
        get => _keepWithNext;
        set => _keepWithNext = value;
    }

    public bool? WidowControl
    {
        get => _widowControl;
        set => _widowControl = value;
    }

    /// <summary>
    /// Same as new BlockFormatting(): every field is null, which is also what any property returns
    /// until it is assigned.
    /// </summary>
    public static BlockFormatting Default => default;

    private TextAlignment? _textAlignment;
    private double? _lineHeight;
    private double? _textIndent;
    private Thickness? _margin;
    private Thickness? _padding;
    private Thickness? _borderThickness;
    private FlowDirection? _flowDirection;
    private double[]? _tabStopPositions;
    private uint? _borderBrushArgb;
    private CornerRadius? _cornerRadius;
    private VerticalAlignment? _verticalAlignment;
    private double? _minHeight;
    private int? _columnSpan;
    private int? _rowSpan;
    private bool? _pageBreakBefore;
    private bool? _keepTogether;
    private bool? _keepWithNext;
    private bool? _widowControl;
}
