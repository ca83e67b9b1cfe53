/*
 * Holds one level of a DOCX numbering definition as an immutable value compared by its fields:
 * marker style, start number, indents and justification.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

namespace Avalonia.Controls.Documents.Serialization.Docx;

public readonly record struct DocxNumberingLevelDefinition
{
    public int Level { get; init; }

    public TextMarkerStyle MarkerStyle { get; init; }

    public int StartIndex { get; init; }

    /// <summary>
    /// Indents are in twips (1/1440 inch), and nullable so an unset indent stays distinct from
    /// zero.
    /// </summary>
    public int? LeftIndentTwips { get; init; }
    public int? RightIndentTwips { get; init; }
    public int? FirstLineIndentTwips { get; init; }
    public int? HangingIndentTwips { get; init; }

    public string? Justification { get; init; }
    public string? MarkerJustification { get; init; }
}
