using Avalonia.Controls.Pdf.Core;
namespace Avalonia.Controls.Pdf.Core;
/// <summary>
/// Anotasyon olaylarının ortak argümanı.
/// </summary>
public sealed class PdfAnnotationEventArgs : System.EventArgs
{
    /// <summary>
    /// Builds a fresh PdfAnnotationInfo copy for each event argument instead of exposing the
    /// internal record.
    /// </summary>
    internal PdfAnnotationEventArgs(global::AnnotationInfo annotation) => Annotation = new PdfAnnotationInfo(annotation);
    /// <summary>Yayılan anotasyon tarif kaydı (ham handle yayılmaz).</summary>
    public PdfAnnotationInfo Annotation { get; }
}
