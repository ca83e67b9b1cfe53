/*
 * Recursive-descent parser that turns PDF syntax bytes into PdfObject trees and records each
 * value's start and exclusive end offsets. Every method takes the buffer and a position passed by
 * ref, which it moves past whatever it consumed; malformed input throws PdfException2. ParseValue
 * dispatches on the first byte, and dictionaries and arrays call it back with depth + 1 up to
 * MaxNestingDepth. ParseIndirectObject reads the "N G obj" wrapper and the value, finds an
 * optional stream body through /Length or by scanning for "endstream", and requires "endobj".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class PdfObjectParser
{
    /// <summary>
    /// ParseValue throws once depth exceeds this, so at most 65 nested levels, counted from 0, are
    /// accepted.
    /// </summary>
    public const int MaxNestingDepth = 64;

    public static PdfObject Parse(ReadOnlySpan<byte> d, ref int p)
        => ParseValue(d, ref p, 0);

    /// <summary>
    /// Leading whitespace and comments are skipped first, so Start points at the value's first
    /// byte, not at the gap before it.
    /// </summary>
    private static PdfObject ParseValue(ReadOnlySpan<byte> d, ref int p, int depth)
    {
        if (depth > MaxNestingDepth) throw new PdfException2($"Nesting deeper than {MaxNestingDepth} at offset {p}");
        PdfLexer.SkipWhitespaceAndComments(d, ref p);
        if (p >= d.Length) throw new PdfException2("Unexpected end of input while reading value");

        int lo = p;
        byte c = d[p];
        if (c == (byte)'n' && PdfLexer.MatchesKeyword(d, p, "null"u8)) { p += 4; return new PdfNull { Start = lo, End = p }; }
        if (c == (byte)'t' && PdfLexer.MatchesKeyword(d, p, "true"u8)) { p += 4; return new PdfBoolean { Start = lo, End = p, Value = true }; }
        if (c == (byte)'f' && PdfLexer.MatchesKeyword(d, p, "false"u8)) { p += 5; return new PdfBoolean { Start = lo, End = p, Value = false }; }
        if (c == (byte)'/') { var n = PdfLexer.ReadName(d, ref p); return new PdfName { Start = lo, End = p, Value = n }; }
        // A second '<' means a dictionary; a single '<' starts a hex string.
        if (c == (byte)'<')
            return p + 1 < d.Length && d[p + 1] == (byte)'<' ? ParseDictionary(d, ref p, depth) : ParseHexString(d, ref p);
        if (c == (byte)'(') return ParseLiteralString(d, ref p);
        if (c == (byte)'[') return ParseArray(d, ref p, depth);
        // Anything that is not a keyword, name, string, container or number start throws, naming
        // the byte and its offset.
        if (PdfLexer.IsNumberStart(c)) return ParseNumberOrRef(d, ref p);
        throw new PdfException2($"Unexpected byte 0x{c:X2} at offset {p}");
    }

    /// <summary>number [ WS number ] [ WS R ]  →  PdfInteger/PdfReal, or PdfReference when it is a reference.</summary>
    private static PdfObject ParseNumberOrRef(ReadOnlySpan<byte> d, ref int p)
    {
        // The look-ahead uses its own cursor q, so p moves past the generation and "R" only once a
        // reference is confirmed; otherwise it stops right after the first number.
        int start = p;
        var tok = PdfLexer.ReadNumber(d, ref p);
        int afterFirst = p;
        var text = Encoding.ASCII.GetString(tok);

        // Tentatively read a second integer and then the R keyword to recognise a reference.
        int q = afterFirst;
        PdfLexer.SkipWhitespaceAndComments(d, ref q);
        // Only a token beginning with a digit can be a generation. In "[1 2 3]", "1" is followed
        // by "2" and then "3", not "R", so 1 comes back as an integer and "2" is parsed next.
        if (q < d.Length && PdfLexer.IsDigit(d[q]))
        {
            var gen = PdfLexer.ReadNumber(d, ref q);
            PdfLexer.SkipWhitespaceAndComments(d, ref q);
            if (q < d.Length && d[q] == (byte)'R')
            {
                int after = q + 1;
                // The byte after "R" must be the end of the input or not a regular character, so
                // "1 0 RG" is not read as a reference.
                if (after == d.Length || !PdfLexer.IsRegular(d[after]))
                {
                    p = after;
                    return new PdfReference { Start = start, End = p,
                        Number = int.Parse(text, CultureInfo.InvariantCulture),
                        Gen = int.Parse(Encoding.ASCII.GetString(gen), CultureInfo.InvariantCulture) };
                }
            }
        }
        // A token counts as real when it contains '.', 'e' or 'E'; "3" gives PdfInteger and "-.5"
        // gives PdfReal.
        var nonIntegerToken = tok.IndexOf((byte)'.') >= 0 || tok.IndexOf((byte)'e') >= 0 || tok.IndexOf((byte)'E') >= 0;
        // not a reference – continue right after the first number
        bool isInt = !nonIntegerToken;
        p = afterFirst;
        if (isInt) return new PdfInteger { Start = start, End = p, Value = long.Parse(text, CultureInfo.InvariantCulture) };
        return new PdfReal { Start = start, End = p, Value = double.Parse(text, CultureInfo.InvariantCulture) };
    }

    private static PdfDictionary ParseDictionary(ReadOnlySpan<byte> d, ref int p, int depth)
    {
        int start = p;
        // Start is the first '<', so the recorded span includes both brackets.
        if (p + 1 >= d.Length || d[p] != '<' || d[p + 1] != '<') throw new PdfException2($"Expected '<<' at offset {p}");
        p += 2;
        var pairs = new List<KeyValuePair<string, PdfObject>>();
        while (true)
        {
            PdfLexer.SkipWhitespaceAndComments(d, ref p);
            // "/>>" is checked before the end-of-input test so a dictionary ending at the last
            // byte still closes.
            if (p + 1 < d.Length && d[p] == '>' && d[p + 1] == '>') { p += 2; break; }
            if (p >= d.Length) throw new PdfException2("Unexpected end of input in dict");
            // Keys must be names; the pairs go into a list, so duplicate keys are kept in source
            // order rather than merged.
            if (d[p] != '/') throw new PdfException2($"Expected '/' (name) in dict at offset {p}, got 0x{d[p]:X2}");
            var key = PdfLexer.ReadName(d, ref p);
            PdfLexer.SkipWhitespaceAndComments(d, ref p);
            // Values are parsed one level deeper, which is how nesting is counted toward
            // MaxNestingDepth.
            var value = ParseValue(d, ref p, depth + 1);
            pairs.Add(new KeyValuePair<string, PdfObject>(key, value));
        }
        return new PdfDictionary { Start = start, End = p, Pairs = pairs };
    }

    private static PdfArray ParseArray(ReadOnlySpan<byte> d, ref int p, int depth)
    {
        int start = p;
        if (p >= d.Length || d[p] != '[') throw new PdfException2($"Expected '[' at offset {p}");
        p++;
        var items = new List<PdfObject>();
        while (true)
        {
            PdfLexer.SkipWhitespaceAndComments(d, ref p);
            if (p >= d.Length) throw new PdfException2("Unexpected end of input in array");
            // The closing ']' is consumed so End is exclusive and the caller continues after the
            // array.
            if (d[p] == ']') { p++; break; }
            items.Add(ParseValue(d, ref p, depth + 1));
        }
        return new PdfArray { Start = start, End = p, Items = items };
    }

    private static PdfString ParseLiteralString(ReadOnlySpan<byte> d, ref int p)
    {
        int start = p;
        if (p >= d.Length || d[p] != '(') throw new PdfException2($"Expected '(' at offset {p}");
        p++;
        var bytes = new List<byte>();
        // Counts unescaped parentheses: a nested "(" or ")" stays in the bytes, and only the ')'
        // that brings the count to 0 ends the string, e.g. "(a(b)c)" gives a(b)c.
        int depth = 1;
        while (p < d.Length && depth > 0)
        {
            byte b = d[p];
            if (b == (byte)'\\')
            {
                if (p + 1 >= d.Length) throw new PdfException2("Truncated escape in literal string");
                byte e = d[p + 1];
                switch (e)
                {
                    case (byte)'n': bytes.Add((byte)0x0A); p += 2; break;
                    case (byte)'r': bytes.Add((byte)0x0D); p += 2; break;
                    case (byte)'t': bytes.Add((byte)0x09); p += 2; break;
                    case (byte)'b': bytes.Add((byte)0x08); p += 2; break;
                    case (byte)'f': bytes.Add((byte)0x0C); p += 2; break;
                    case (byte)'(': bytes.Add((byte)'('); p += 2; break;
                    case (byte)')': bytes.Add((byte)')'); p += 2; break;
                    case (byte)'\\': bytes.Add((byte)'\\'); p += 2; break;
                    // A backslash before an end of line joins lines: both are dropped and nothing
                    // is added.
                    case (byte)0x0A: p += 2; break; // line join
                    case (byte)0x0D:                // CRLF / CR line join: \ + CRLF (or + CR)
                        p += 2;
                        if (p < d.Length && d[p] == (byte)0x0A) p++;
                        break;
                    default:
                        // Up to three octal digits after the backslash; "\101" gives 65, "\0053"
                        // gives 5 followed by '3', and "\777" keeps only the low byte, 255.
                        if (e >= (byte)'0' && e <= (byte)'7')
                        {
                            int code = 0; int q = p + 1;
                            for (int i = 0; i < 3 && q < d.Length && d[q] >= (byte)'0' && d[q] <= (byte)'7'; q++, i++)
                                code = code * 8 + (d[q] - (byte)'0');
                            bytes.Add((byte)(code & 0xFF));
                            p = q;
                        }
                        else { bytes.Add(e); p += 2; }
                        break;
                }
            }
            else if (b == (byte)'(') { depth++; bytes.Add(b); p++; }
            else if (b == (byte)')') { depth--; if (depth == 0) { p++; break; } bytes.Add(b); p++; }
            else { bytes.Add(b); p++; }
        }
        // Reaching the end of the input with parentheses still open throws.
        if (depth > 0) throw new PdfException2("Unterminated literal string");
        return new PdfString { Start = start, End = p, Bytes = bytes.ToArray(), IsHex = false };
    }

    private static PdfString ParseHexString(ReadOnlySpan<byte> d, ref int p)
    {
        int start = p;
        if (p >= d.Length || d[p] != '<') throw new PdfException2($"Expected '<' at offset {p}");
        p++;
        var bytes = new List<byte>();
        bool hasHigh = false; int high = 0;
        while (p < d.Length)
        {
            byte b = d[p];
            // An odd number of digits pads the last nibble with zero, so "<ABC>" gives AB C0.
            if (b == (byte)'>') { p++; if (hasHigh) bytes.Add((byte)(high << 4)); break; }
            // Whitespace may appear anywhere between hex digits and is skipped.
            if (PdfLexer.IsWhitespace(b)) { p++; continue; }
            int h = HexVal(b);
            if (h < 0) throw new PdfException2($"Invalid hex digit 0x{b:X2} at offset {p}");
            if (!hasHigh) { high = h; hasHigh = true; }
            else { bytes.Add((byte)((high << 4) | h)); hasHigh = false; }
            p++;
        }
        return new PdfString { Start = start, End = p, Bytes = bytes.ToArray(), IsHex = true };
    }

    /// <summary>
    /// Returns -1 for anything that is not a hex digit, in either case, which the caller turns into
    /// an error.
    /// </summary>
    private static int HexVal(byte b)
        => b >= (byte)'0' && b <= (byte)'9' ? b - (byte)'0'
         : b >= (byte)'a' && b <= (byte)'f' ? 10 + (b - (byte)'a')
         : b >= (byte)'A' && b <= (byte)'F' ? 10 + (b - (byte)'A')
         : -1;

    /// <summary>
    /// Parses "N G obj … endobj" (with an optional stream body) at <paramref name="pos"/>; returns the
    /// value, the object number, the generation, the offset of the object header and the position
    /// just past "endobj".
    /// </summary>
    public static (PdfObject Value, int ObjNo, int Gen, int ObjStart, int EndPos) ParseIndirectObject(ReadOnlySpan<byte> d, int pos)
    {
        // ObjStart is taken after the leading whitespace, so it points at the object number's
        // first digit.
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        int objStart = pos;
        if (pos >= d.Length || !PdfLexer.IsDigit(d[pos])) throw new PdfException2($"Expected object number at offset {pos}");
        var number = PdfLexer.ReadNumber(d, ref pos);
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        if (pos >= d.Length || !PdfLexer.IsDigit(d[pos])) throw new PdfException2($"Expected generation at offset {pos}");
        var gen = PdfLexer.ReadNumber(d, ref pos);
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        if (!PdfLexer.MatchesKeyword(d, pos, "obj"u8)) throw new PdfException2($"Expected 'obj' keyword at offset {pos}");
        pos += 3;
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        // The body starts a fresh nesting count at depth 0.
        var value = ParseValue(d, ref pos, 0);
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        // Only a dictionary followed by "stream" becomes a PdfStream; any other value followed by
        // "stream" fails at the "endobj" check.
        if (value is PdfDictionary dictionary && PdfLexer.MatchesKeyword(d, pos, "stream"u8))
        {
            pos += 6;
            // exactly one EOL should follow "stream"; be liberal about CRLF vs LF
            if (pos < d.Length && d[pos] == (byte)0x0D) { pos++; if (pos < d.Length && d[pos] == (byte)0x0A) pos++; }
            else if (pos < d.Length && d[pos] == (byte)0x0A) pos++;
            int contentStart = pos;
            int len = GetLength(dictionary);
            int contentEnd;
            // A /Length is used only when it is non-negative and fits in the remaining bytes, and
            // then no scan is done, so "endstream" must follow it after optional whitespace.
            // Otherwise the content end is found by scanning.
            if (len >= 0 && len <= d.Length - contentStart)
            {
                contentEnd = contentStart + len;
                pos = contentEnd;
            }
            else
            {
                contentEnd = FindEndstream(d, contentStart);
                pos = contentEnd;
            }
            PdfLexer.SkipWhitespaceAndComments(d, ref pos);
            if (!PdfLexer.MatchesKeyword(d, pos, "endstream"u8)) throw new PdfException2($"Expected 'endstream' at offset {pos}");
            pos += 9;
            // Start stays at the dictionary's '<<' and End moves past "endstream"; the content is
            // the half-open range from ContentStart to StreamEnd.
            value = new PdfStream { Start = value.Start, End = pos, Dict = dictionary, ContentStart = contentStart, StreamEnd = contentEnd };
        }
        PdfLexer.SkipWhitespaceAndComments(d, ref pos);
        if (!PdfLexer.MatchesKeyword(d, pos, "endobj"u8)) throw new PdfException2($"Expected 'endobj' at offset {pos}");
        // EndPos is just past "endobj", matching the exclusive End convention.
        pos += 6;
        var nStr = Encoding.ASCII.GetString(number);
        var gStr = Encoding.ASCII.GetString(gen);
        return (value, int.Parse(nStr, CultureInfo.InvariantCulture), int.Parse(gStr, CultureInfo.InvariantCulture), objStart, pos);
    }

    /// <summary>
    /// Only a direct integer counts; an indirect /Length gives -1, which makes the caller scan for
    /// "endstream".
    /// </summary>
    private static int GetLength(PdfDictionary d)
    {
        if (d.Get("Length") is PdfInteger pn) return (int)pn.Value;
        return -1;
    }

    /// <summary>
    /// Find "endstream" at/after <paramref name="pos"/> (for broken Length fields), backing up over a
    /// single EOL (CR, LF or CRLF) in front of the keyword. Throws when no "endstream" appears at all.
    /// </summary>
    private static int FindEndstream(ReadOnlySpan<byte> d, int pos)
    {
        // Searches from the content start for the first "endstream". One EOL before it is removed:
        // LF first and then CR, so "data\r\nendstream" ends at the '\r'. Both checks stay at or
        // after pos, so an empty body gives pos.
        for (int i = pos; i + 9 <= d.Length; i++)
        {
            if (d[i] == (byte)'e' && d.Slice(i, 9).SequenceEqual("endstream"u8))
            {
                int stop = i;
                if (stop > pos && d[stop - 1] == (byte)0x0A) stop--;
                if (stop > pos && d[stop - 1] == (byte)0x0D) stop--;
                return stop;
            }
        }
        throw new PdfException2("Could not find 'endstream'");
    }
}
