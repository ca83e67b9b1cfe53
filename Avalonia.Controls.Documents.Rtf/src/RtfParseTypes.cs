// The name the RTF writer uses for a table cell's place in the table grid.
global using TableCellSlot = TableCellPlacement;

/// <summary>
/// Whether a toggled character property (bold, italic, ...) is on.
/// </summary>
internal enum ToggleState
{
    Off,
    On,
}

/// <summary>
/// A paragraph's alignment in the reader's state.
/// </summary>
internal enum Justification
{
    Left,
    Center,
    Right,
    Justify,
}

/// <summary>
/// A side of a box, or none, in the reader's state.
/// </summary>
internal enum BorderSide
{
    None,
    Left,
    Top,
    Right,
    Bottom,
}

/// <summary>
/// How text aligns to a tab stop.
/// </summary>
internal enum TabStopAlignment
{
    Left,
    Center,
    Right,
    Decimal,
}

/// <summary>
/// What fills the space before a tab stop.
/// </summary>
internal enum TabStopLeader
{
    None,
    Dots,
    Hyphens,
    Underline,
    ThickLine,
    Equals,
}

/// <summary>
/// A tab stop of a paragraph, its position in twips.
/// </summary>
internal readonly record struct TabStop(int PositionTwips, TabStopAlignment Alignment, TabStopLeader Leader);

/// <summary>
/// The line style of a paragraph or cell border.
/// </summary>
internal enum BlockBorderStyle
{
    None,
    Single,
    Double,
    Dotted,
    Dashed,
    Thick,
}

/// <summary>
/// The character formatting flags a trace records.
/// </summary>
[System.Flags]
internal enum InlineFormattingFlags
{
    None = 0,
    Bold = 1,
    Italic = 2,
    Underline = 4,
    Superscript = 8,
    Subscript = 16,
    Strikethrough = 32,
    Overline = 64,
}

/// <summary>
/// The RTF control word of each underline style.
/// </summary>
internal static class UnderlineStyleWords
{
    public static string ToWord(Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle style) =>
        Avalonia.Controls.Documents.Serialization.Rtf.RtfFormatHelpers.UnderlineToRtfCode(style);
}
