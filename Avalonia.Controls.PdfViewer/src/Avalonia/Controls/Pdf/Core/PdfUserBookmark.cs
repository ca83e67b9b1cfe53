namespace Avalonia.Controls.Pdf.Core;
/// Kullanıcı yer imi kaydı: sayfa + kimlik (`uuid`).
public sealed class PdfUserBookmark : System.IEquatable<PdfUserBookmark>
{
    public PdfUserBookmark(int pageIndex, string? uuid = null)
    {
        PageIndex = pageIndex;
        // A null, empty or whitespace uuid is replaced by a new uppercase GUID in "D" form: 36
        // characters with hyphens.
        Uuid = string.IsNullOrWhiteSpace(uuid) ? System.Guid.NewGuid().ToString("D").ToUpperInvariant() : uuid!;
    }

    /// Sıfır-tabanlı sayfa indeksi.
    public int PageIndex { get; }
    /// 1-tabanlı sayfa numarası.
    public int PageNumber => PageIndex + 1;
    /// Kararlı kimlik; verilmezse büyük-harfli yeni bir `GUID`.
    public string Uuid { get; }

    /// <summary>
    /// Equality and hashing use only PageIndex and ignore Uuid, so a hash set keeps one bookmark
    /// per page.
    /// </summary>
    public bool Equals(PdfUserBookmark? other) => other != null && other.PageIndex == PageIndex;
    public override bool Equals(object? obj) => Equals(obj as PdfUserBookmark);
    public override int GetHashCode() => PageIndex;
    public override string ToString() => $"Bookmark(page {PageNumber})";
}
