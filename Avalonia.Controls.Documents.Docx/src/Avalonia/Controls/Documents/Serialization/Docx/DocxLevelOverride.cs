/*
 * Pairs a list level index with an optional replacement start number.
 */
namespace Avalonia.Controls.Documents.Serialization.Docx;


public readonly record struct DocxLevelOverride
{
    public int Level { get; init; }
    public int? StartOverride { get; init; }
}
