/*
 * Serializes PdfObject values to a stream, copying the source bytes for any value whose Start..End
 * range lies inside the original buffer and writing everything else in PDF syntax. WriteValue
 * chooses between the two paths. WriteDictionary and WriteArray always produce fresh syntax, but
 * they recurse through WriteValue, so children reused from parsed objects still echo their exact
 * original text. Names, strings, reals and integers each get their own escaping or formatting, and
 * stream objects throw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Writes a <see cref="PdfObject"/> tree, echoing the original bytes of any value whose recorded
/// range lies within the source and serializing everything else fresh.
/// </summary>
internal sealed class PdfObjectWriter(Stream stream, ReadOnlyMemory<byte> original)
{
    private readonly Stream _stream = stream;
    private readonly ReadOnlyMemory<byte> _original = original;

    public void WriteValue(PdfObject value, bool allowOriginal = true)
    {
        // allowOriginal false forces fresh output for this value only; nested values can still be
        // echoed because the containers pass true.
        if (allowOriginal && IsEligibleOriginalRange(value))
        {
            // The range is End-exclusive, copying bytes Start through End-1.
            _stream.Write(_original[value.Start..value.End].Span);
            return;
        }

        switch (value)
        {
            case PdfNull:
                _stream.Write("null"u8);
                break;
            case PdfBoolean b:
                _stream.Write(b.Value ? "true"u8 : "false"u8);
                break;
            case PdfInteger n:
                WriteAscii(n.Value.ToString(CultureInfo.InvariantCulture));
                break;
            case PdfReal real:
                WriteReal(real.Value);
                break;
            case PdfName n:
                WriteName(n.Value);
                break;
            case PdfString s:
                WriteString(s.Bytes);
                break;
            case PdfReference r:
                // Written as number, generation and R, e.g. "12 0 R".
                WriteAscii(r.Number.ToString(CultureInfo.InvariantCulture) + " " + r.Gen.ToString(CultureInfo.InvariantCulture) + " R");
                break;
            case PdfArray array:
                WriteArray(array);
                break;
            case PdfDictionary d:
                WriteDictionary(d);
                break;
            case PdfStream:
                throw new PdfException2("Stream values cannot be re-serialized by PdfDictWriter");
            default:
                throw new PdfException2("Unknown PdfValue type: " + value.GetType().Name);
        }
    }

    public void WriteDictionary(PdfDictionary dict)
    {
        // Each pair is written as a space, the name, a space and the value, so <</W 2>> comes out
        // as "<< /W 2 >>".
        _stream.Write("<<"u8);
        foreach (var (k, v) in dict.Pairs)
        {
            _stream.Write(" "u8);
            WriteName(k);
            _stream.Write(" "u8);
            WriteValue(v, true);
        }
        _stream.Write(" >>"u8);
    }

    public void WriteArray(PdfArray array)
    {
        // Items are separated by single spaces with none inside the brackets, e.g. "[0 0 1]".
        _stream.Write("["u8);
        for (int i = 0; i < array.Items.Count; ++i)
        {
            if (i > 0)
                _stream.Write(" "u8);
            WriteValue(array.Items[i], true);
        }
        _stream.Write("]"u8);
    }

    private void WriteName(string name)
    {
        _stream.Write("/"u8);
        Span<byte> temp = stackalloc byte[3];
        temp[0] = (byte)'#';
        // Parsed names hold one char per byte and are written back byte for byte; a name with a
        // char above 0xFF is written as UTF-8.
        bool wide = name.AsSpan().IndexOfAnyExceptInRange('\0', '\u00FF') >= 0;
        // A name containing any char above U+00FF is written as UTF-8; otherwise Latin-1 bytes are
        // used, so "Café" becomes /Caf#E9.
        foreach (byte c in wide ? Encoding.UTF8.GetBytes(name) : Encoding.Latin1.GetBytes(name))
        {
            byte b = (byte)c;
            // Delimiters, '#', '%' and bytes outside 33..126 become # followed by two uppercase
            // hex digits; a space becomes #20, so "A B" is written /A#20B.
            if (UseEscape(b))
            {
                temp[1] = RadixDigit(b >> 4);
                temp[2] = RadixDigit(b & 15);
                _stream.Write(temp);
            }
            else
            {
                _stream.WriteByte(b);
            }
        }
    }

    private static bool UseEscape(byte value) => value switch
    {
        (byte)'#' or (byte)'%' or (byte)'(' or (byte)')' or (byte)'/' or (byte)'<' or (byte)'>' or (byte)'[' or (byte)']' or (byte)'{' or (byte)'}' => true,
        < 33 or > 126 => true,
        _ => false
    };

    /// <summary>
    /// Maps 0..15 to '0'..'9' and 'A'..'F', e.g. 0x2F gives '2' and 'F'.
    /// </summary>
    private static byte RadixDigit(int digit) => (byte)(digit < 10 ? (byte)('0' + digit) : (byte)('A' + (digit - 10)));

    /// <summary>
    /// Writes a literal string: parentheses and backslash get a backslash, newline, CR and tab use
    /// their escape letters, and every other byte, non-ASCII included, is written raw.
    /// </summary>
    private void WriteString(byte[] bytes)
    {
        _stream.Write("("u8);
        foreach (byte value in bytes)
        {
            switch (value)
            {
                case (byte)'(' or (byte)')' or (byte)'\\':
                    _stream.WriteByte((byte)'\\');
                    _stream.WriteByte(value);
                    break;
                case (byte)'\n':
                    _stream.Write("\\n"u8);
                    break;
                case (byte)'\r':
                    _stream.Write("\\r"u8);
                    break;
                case (byte)'\t':
                    _stream.Write("\\t"u8);
                    break;
                default:
                    _stream.WriteByte(value);
                    break;
            }
        }
        _stream.Write(")"u8);
    }

    private void WriteReal(double value)
    {
        // Fixed-point with at most six decimals and no trailing zeros: 2.0 gives "2", 1.25 gives
        // "1.25" and 0.0000001 gives "0".
        var text = value.ToString("0.######", CultureInfo.InvariantCulture);
        // A tiny negative such as -0.0000001 formats as "-0", which is written as "0".
        if (text == "-0")
            text = "0";
        WriteAscii(text);
    }

    private void WriteAscii(string text)
    {
        var bytes = System.Text.Encoding.ASCII.GetBytes(text);
        _stream.Write(bytes);
    }

    /// <summary>
    /// A value is only echoed byte-for-byte if its recorded offsets point at valid source bytes.
    /// </summary>
    private bool IsEligibleOriginalRange(PdfObject value)
    {
        // A value whose End isn't past Start, or whose range falls outside the buffer, is
        // serialized fresh.
        if (value.End <= value.Start)
            return false;
        if (value.Start < 0)
            return false;
        if (value.End > _original.Length)
            return false;
        return true;
    }
}
