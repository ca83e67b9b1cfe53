namespace Avalonia.Controls.Pdf.Core;
/// <summary>
/// Sayfa uzayında PDF-puan dikdörtgeni.
/// </summary>
/// <param name="Left">Sol kenar.</param>
/// <param name="Bottom">Alt kenar.</param>
/// <param name="Right">Sağ kenar.</param>
/// <param name="Top">Üst kenar.</param>
public readonly record struct PdfRect(double Left, double Bottom, double Right, double Top)
{
    /// <summary>Dikdörtgenin genişliği, <c>right − left</c>.</summary>
    public double Width => Right - Left;

    /// <summary>Dikdörtgenin yüksekliği, <c>top − bottom</c>.</summary>
    public double Height => Top - Bottom;
}
