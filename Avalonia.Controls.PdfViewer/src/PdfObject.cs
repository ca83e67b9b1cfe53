using System.Collections.Generic;
using System.Text;

/// <summary>Base for all parsed PDF objects; Start/End delimit the object's source text.</summary>
internal abstract class PdfObject
{
    public int Start { get; set; } // offset of the first byte of the object's text
    public int End { get; set; }   // the end (exclusive) of its text
}

internal sealed class PdfNull : PdfObject { public static readonly PdfNull Instance = new PdfNull(); }
internal sealed class PdfBoolean : PdfObject { public bool Value { get; init; } }
internal sealed class PdfInteger : PdfObject { public long Value { get; init; } }
internal sealed class PdfReal : PdfObject { public double Value { get; init; } }
internal sealed class PdfName : PdfObject { public required string Value { get; init; } }
internal sealed class PdfString : PdfObject
{
    public required byte[] Bytes { get; init; }
    public bool IsHex { get; init; }
    public string ToText()
    {
        // A byte-order mark selects UTF-16; it is skipped so it never appears in the returned
        // text.
        if (Bytes.Length >= 2 && Bytes[0] == 0xFE && Bytes[1] == 0xFF)
            return Encoding.BigEndianUnicode.GetString(Bytes, 2, Bytes.Length - 2);
        if (Bytes.Length >= 2 && Bytes[0] == 0xFF && Bytes[1] == 0xFE)
            return Encoding.Unicode.GetString(Bytes, 2, Bytes.Length - 2);
        // Without a recognised mark every byte maps to one character, so an empty string gives
        // empty text.
        return Encoding.Latin1.GetString(Bytes); // PDFDocEncoding ≈ Latin‑1 for the printable range
    }
}
/// <summary>
/// Items keep source order; nested arrays and dictionaries appear as child objects here.
/// </summary>
internal sealed class PdfArray : PdfObject { public required List<PdfObject> Items { get; init; } }
