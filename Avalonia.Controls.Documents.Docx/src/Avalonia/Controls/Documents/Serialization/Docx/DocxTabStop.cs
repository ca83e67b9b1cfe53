/*
 * Immutable value for one tab stop: a position, plus optional alignment and leader strings.
 */
namespace Avalonia.Controls.Documents.Serialization.Docx;

public readonly record struct DocxTabStop
{
    /// <summary>
    /// Twips are twentieths of a point, so 720 twips equals half an inch.
    /// </summary>
    public int PositionTwips { get; init; }

    public string? Alignment { get; init; }

    public string? Leader { get; init; }
}
