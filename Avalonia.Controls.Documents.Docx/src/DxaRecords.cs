// The DOCX reader attaches these records as format metadata, so the writer can put back what the
// document model itself doesn't hold (raw twip values, style ids, numbering ids). The reader
// builds them under the names on the left, the writer reads them under the names on the right.
global using WriteFootnotesPart = BodySectionMetadata;
global using CreateBandPart = SectionMetadata;
global using GetEmptyBandId = RunMetadata;
global using AddTitlePage = TableMetadata;
global using WriteChildren = DocxListMetadata;

using Avalonia.Controls.Documents.Serialization.Docx;

/// <summary>
/// Page geometry of a w:sectPr in twips; a null value was absent in the document.
/// </summary>
internal abstract class SectionGeometryMetadata
{
    public int? PageWidthTwips { get; init; }
    public int? PageHeightTwips { get; init; }
    public int? Top { get; init; }
    public int? Bottom { get; init; }
    public int? Left { get; init; }
    public int? Right { get; init; }
    public int? Header { get; init; }
    public int? Footer { get; init; }
    public int? Gutter { get; init; }
    public bool? OrientLandscape { get; init; }

}

/// <summary>
/// The body's final w:sectPr, kept on the document root.
/// </summary>
internal sealed class BodySectionMetadata : SectionGeometryMetadata
{
}

/// <summary>
/// The w:sectPr of one section.
/// </summary>
internal sealed class SectionMetadata : SectionGeometryMetadata
{
}

/// <summary>
/// Run attributes with no equivalent in the document's formatting: the named highlight colour,
/// the language and the kerning threshold (half-points).
/// </summary>
internal sealed class RunMetadata
{
    public string? HighlightColor { get; init; }
    public string? Language { get; init; }
    public int? Kerning { get; init; }
}

/// <summary>
/// Paragraph attributes kept as written: style id, spacing in twips or hundredths of a line,
/// the line rule, flags, shading fill and indents in hundredths of a character.
/// </summary>
internal sealed class ParagraphFormatMetadata
{
    public string? StyleId { get; init; }
    public int? SpacingBeforeLines { get; init; }
    public int? SpacingAfterLines { get; init; }
    public int? SpacingBeforeTwips { get; init; }
    public int? SpacingAfterTwips { get; init; }
    public string? LineSpacingRule { get; init; }
    public int? LineSpacingTwips { get; init; }
    public bool? BeforeAutospacing { get; init; }
    public bool? AfterAutospacing { get; init; }
    public bool? ContextualSpacing { get; init; }
    public bool? SuppressAutoHyphens { get; init; }
    public bool? MirrorIndents { get; init; }
    public bool? SnapToGrid { get; init; }
    public int? OutlineLevel { get; init; }
    public bool? AdjustRightIndent { get; init; }
    public bool? SuppressLineNumbers { get; init; }
    public string? ShadingFill { get; init; }
    public int? LeftIndentChars { get; init; }
    public int? RightIndentChars { get; init; }
    public int? FirstLineIndentChars { get; init; }
    public int? HangingIndentChars { get; init; }

    /// <summary>
    /// Left and right indents in twips.
    /// </summary>
    public int? LeftMargin { get; init; }
    public int? RightMargin { get; init; }
}

/// <summary>
/// Table attributes kept as written: style id, width and its unit, layout, grid and cell spacing
/// and margins in twips.
/// </summary>
internal sealed class TableMetadata
{
    public string? StyleId { get; init; }
    public int? TableWidth { get; init; }
    public string? TableWidthType { get; init; }
    public string? TableLayout { get; init; }
    public int[]? GridColumnTwips { get; init; }
    public int? CellSpacing { get; init; }
    public int[]? CellMarginTwips { get; init; }

}

/// <summary>
/// A cell's width (value and unit) and vertical alignment as written.
/// </summary>
internal sealed class TableCellMetadata
{
    public int? WidthValue { get; init; }
    public string? WidthType { get; init; }
    public string? VerticalAlignment { get; init; }
}

/// <summary>
/// A list's numbering: the abstract definition, the instance id, its levels and overrides.
/// </summary>
internal sealed class DocxListMetadata
{
    public int? AbstractNumberId { get; init; }
    public int? NumberingId { get; init; }
    public DocxNumberingLevelDefinition[]? Levels { get; init; }
    public DocxLevelOverride[]? LevelOverrides { get; init; }
    public string? StyleName { get; init; }
}
