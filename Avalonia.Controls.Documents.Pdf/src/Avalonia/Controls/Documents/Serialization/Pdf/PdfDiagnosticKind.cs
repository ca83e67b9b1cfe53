/*
 * Lists the kinds of diagnostic reported for PDF output, each with a fixed numeric value.
 */
namespace Avalonia.Controls.Documents.Serialization.Pdf;

public enum PdfDiagnosticKind
{
    FontNotEmbedded = 0,
    FontFidelity = 1,
    EncodingExhausted = 2,
}
