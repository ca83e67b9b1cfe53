namespace Avalonia.Controls.Documents.Serialization.Pdf;

/// <summary>A single diagnostic reported during serialization.</summary>
/// <param name="Kind">The diagnostic category.</param>
/// <param name="Message">The diagnostic message.</param>
public readonly record struct PdfDiagnostic(PdfDiagnosticKind Kind, string Message)
{
    /// <inheritdoc />
    public override string ToString() => Message;
}
