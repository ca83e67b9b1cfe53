namespace Avalonia.Controls.Pdf.Core;
/// <summary>
/// Sayfa uzayında PDF-puan koordinatı.
/// </summary>
/// <param name="X">X-ekseni PDF-puanı.</param>
/// <param name="Y">Y-ekseni PDF-puanı.</param>
public readonly record struct PdfPoint(double X, double Y);
