using Avalonia.Controls.Documents.Serialization.Docx;

/// <summary>
/// Base for the records below. Each redeclares Tags with new and its own type, so code holding an
/// ElementBase reference reads this string array, not the derived value, and the two are stored
/// independently.
/// </summary>
internal abstract class ElementBase
{
    public string[]? Tags { get; init; }
}

internal sealed class WriteFootnotesPart : ElementBase
{
    /// <summary>
    /// Hides the inherited array; an initializer on this type sets only this int, leaving the base
    /// Tags null.
    /// </summary>
    public new int? Tags { get; init; }
    public int? Bottom { get; init; }
    public int? Left { get; init; }
    public int? Right { get; init; }
    public int? Header { get; init; }
    public int? Footer { get; init; }
    public int? Gutter { get; init; }
    public int? Width { get; init; }
    public int? Height { get; init; }
    public bool? Landscape { get; init; }
}

internal sealed class CreateBandPart : ElementBase
{
    public new int? Tags { get; init; }
    public int? ColumnCount { get; init; }
    public int? CellSpacing { get; init; }
    public int? CellPadding { get; init; }
    public int? BorderWidth { get; init; }
    public int? BorderSpacing { get; init; }
    public int? MarginTop { get; init; }
    public int? MarginBottom { get; init; }
    public int? MarginLeft { get; init; }
    public bool? Bordered { get; init; }
}

internal sealed class GetEmptyBandId : ElementBase
{
    /// <summary>
    /// A single string here hides the base array; which Tags is read depends on the static type of
    /// the reference.
    /// </summary>
    public new string? Tags { get; init; }
    public string? AltFontFamily { get; init; }
    public byte? Charset { get; init; }
    public byte? Pitch { get; init; }
    public int? Size { get; init; }
    public int? Spacing { get; init; }
    public string? ColorHex { get; init; }
    public int? Kerning { get; init; }
    public string? HighlightColor { get; init; }
    public string? Language { get; init; }
}

internal sealed class ParagraphFormatMetadata : ElementBase
{
    public new string? Tags { get; init; }
    public int? LeftIndent { get; init; }
    public int? RightIndent { get; init; }
    public int? FirstLineIndent { get; init; }
    public string? StyleName { get; init; }
    public int? SpacingBefore { get; init; }
    public int? SpacingAfter { get; init; }
    public int? LineSpacing { get; init; }
    public int? OutlineLevel { get; init; }
    public int? NumberingId { get; init; }
    public int? FontSize { get; init; }
    public bool? Bold { get; init; }
    public bool? Italic { get; init; }
    public bool? Underline { get; init; }
    public bool? Strike { get; init; }
    public bool? Hidden { get; init; }
    public DocxTabStop[]? TabStops { get; init; }
    /// <summary>
    /// Unlike the signed indents and spacings above, these page values are unsigned and cannot hold
    /// a negative number.
    /// </summary>
    public uint? PageWidth { get; init; }
    public uint? PageHeight { get; init; }
    public uint? MarginTop { get; init; }
    public uint? MarginBottom { get; init; }
}

internal sealed class AddTitlePage : ElementBase
{
    public new string? Tags { get; init; }
    public int? Order { get; init; }
    public string? Alias { get; init; }
    public string? Title { get; init; }
    public int[]? Columns { get; init; }
    public int? Count { get; init; }
    public int[]? Widths { get; init; }
    public bool? IsHeader { get; init; }
}

internal sealed class WriteSettings : ElementBase
{
    public new int? Tags { get; init; }
    public string? Url { get; init; }
    public string? Target { get; init; }
    public int? Level { get; init; }
    public string? Tooltip { get; init; }
}

internal sealed class WriteChildren : ElementBase
{
    public new int? Tags { get; init; }
    public int? Id { get; init; }
    public DocxNumberingLevelDefinition[]? Levels { get; init; }
    public DocxLevelOverride[]? Overrides { get; init; }
}
