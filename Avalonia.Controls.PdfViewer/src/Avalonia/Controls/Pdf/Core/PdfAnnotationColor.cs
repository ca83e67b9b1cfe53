namespace Avalonia.Controls.Pdf.Core;
/// <summary>
/// Anotasyon rengi (RGBA, her kanal bir bayt).
/// </summary>
public readonly record struct PdfAnnotationColor(byte R, byte G, byte B, byte A);
