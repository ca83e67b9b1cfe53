/*
 * Immutable formatting for one list level, holding its marker style, starting number, three
 * indents and text alignment.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

internal readonly record struct ListLevel
{
    public TextMarkerStyle MarkerStyle { get; init; }

    public int StartIndex { get; init; }

    public double LeftIndent { get; init; }

    public double FirstLineIndent { get; init; }

    public double TextIndent { get; init; }

    public TextAlignment Alignment { get; init; }

    /// <summary>
    /// Prints all six properties in declaration order under the label ListLevelFormatting rather
    /// than the type's own name.
    /// </summary>
    public override string ToString()
    {
        return $"ListLevelFormatting {{ MarkerStyle = {MarkerStyle}, StartIndex = {StartIndex}, LeftIndent = {LeftIndent}, FirstLineIndent = {FirstLineIndent}, TextIndent = {TextIndent}, TextAlignment = {Alignment} }}";
    }
}
