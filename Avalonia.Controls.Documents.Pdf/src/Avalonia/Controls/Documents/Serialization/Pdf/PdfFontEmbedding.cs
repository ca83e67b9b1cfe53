/*
 * Lists the font embedding modes for PDF output (full, subset or none), each with a fixed numeric
 * value.
 */
namespace Avalonia.Controls.Documents.Serialization.Pdf;

public enum PdfFontEmbedding
{
    Full = 0,
    Subset = 1,
    None = 2,
}
