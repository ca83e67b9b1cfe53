/*
 * Byte-level tokenizing helpers for PDF syntax. They classify bytes as whitespace, delimiters or
 * regular characters, skip whitespace and comments, and read name, number and keyword tokens. Each
 * reader advances a caller-owned position through a span and stops at the first byte that cannot
 * continue the token. PdfException2 is the error thrown here and by the object readers when input
 * cannot be interpreted.
 */
using System;
using System.Buffers;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.Cryptography;

using System.Runtime.CompilerServices;

/// <summary>Helpers for reading PDF lexical tokens.</summary>
internal static class PdfLexer
{
    /// <summary>
    /// Matches NUL, tab, line feed, form feed, carriage return and space.
    /// </summary>
    public static bool IsWhitespace(byte c) => c is 0 or 9 or 10 or 12 or 13 or 32;

    public static bool IsDelimiter(byte c) =>
        c is (byte) '(' or (byte) ')' or (byte) '<' or (byte) '>' or (byte) '['
            or (byte) ']' or (byte) '{' or (byte) '}' or (byte) '/' or (byte) '%';

    /// <summary>
    /// Regular bytes are the ones that can form part of a name, number or keyword.
    /// </summary>
    public static bool IsRegular(byte c) => !IsWhitespace(c) && !IsDelimiter(c);

    public static bool IsDigit(byte c) => c >= (byte) '0' && c <= (byte) '9';

    /// <summary>
    /// A leading dot counts, so ".5" starts a number.
    /// </summary>
    public static bool IsNumberStart(byte c) => IsDigit(c) || c is (byte) '+' or (byte) '-' or (byte) '.';

    /// <summary>
    /// A "%" comment runs to the next LF or CR. The line end is left in place and is consumed as
    /// whitespace on the next pass.
    /// </summary>
    public static void SkipWhitespaceAndComments(ReadOnlySpan<byte> buffer, ref int position)
    {
        while (position < buffer.Length)
        {
            byte c = buffer[position];
            if (IsWhitespace(c))
            {
                position++;
            }
            else if (c == (byte) '%')
            {
                position++;
                while (position < buffer.Length && buffer[position] is not (10 or 13))
                    position++;
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Reads a name token (<c>/Name</c>), resolving <c>#XX</c> escapes.
    /// </summary>
    public static string ReadName(ReadOnlySpan<byte> buffer, ref int position)
    {
        if (position >= buffer.Length || buffer[position] != (byte) '/')
            throw new PdfException2($"Expected '/' for name at offset {position}");
        position++;
        int start = position;
        // The name ends at the first whitespace or delimiter, so "/" alone yields an empty name.
        while (position < buffer.Length && IsRegular(buffer[position]))
            position++;
        return DecodeName(buffer.Slice(start, position - start));
    }

    /// <summary>
    /// Each byte becomes one char, and "#" followed by two hex digits becomes that code; for
    /// example, "A#42" gives "AB". A "#" without two valid hex digits after it is kept as a literal
    /// "#".
    /// </summary>
    private static string DecodeName(ReadOnlySpan<byte> raw)
    {
        char[] chars = new char[raw.Length];
        int length = 0;
        for (int i = 0; i < raw.Length; i++)
        {
            byte b = raw[i];
            if (b == (byte) '#' && i + 2 < raw.Length)
            {
                int high = HexValue(raw[i + 1]);
                int low = HexValue(raw[i + 2]);
                if (high >= 0 && low >= 0)
                {
                    chars[length++] = (char) ((high << 4) | low);
                    i += 2;
                    continue;
                }
            }
            chars[length++] = (char) b;
        }
        return new string(chars, 0, length);
    }

    private static int HexValue(byte c)
    {
        if (c >= (byte) '0' && c <= (byte) '9')
            return c - (byte) '0';
        if (c >= (byte) 'a' && c <= (byte) 'f')
            return 10 + (c - (byte) 'a');
        if (c >= (byte) 'A' && c <= (byte) 'F')
            return 10 + (c - (byte) 'A');
        // -1 marks a non-hex byte, which makes the caller keep the "#" literally.
        return -1;
    }

    /// <summary>
    /// Reads a number token (integer or real, possibly with sign and exponent) without
    /// materializing the string, and returns the raw bytes.
    /// </summary>
    public static ReadOnlySpan<byte> ReadNumber(ReadOnlySpan<byte> buffer, ref int position)
    {
        // Digits and dots are taken in any order, so the span's shape is not checked. When the
        // byte at position can start none of these parts, the span is empty and position is
        // unchanged.
        int start = position;
        if (position < buffer.Length && buffer[position] is (byte) '+' or (byte) '-')
            position++;
        while (position < buffer.Length && (IsDigit(buffer[position]) || buffer[position] == (byte) '.'))
            position++;
        if (position < buffer.Length && buffer[position] is (byte) 'e' or (byte) 'E')
        {
            position++;
            if (position < buffer.Length && buffer[position] is (byte) '+' or (byte) '-')
                position++;
            while (position < buffer.Length && IsDigit(buffer[position]))
                position++;
        }
        return buffer.Slice(start, position - start);
    }

    /// <summary>
    /// The keyword must end at the buffer end or at a non-regular byte, so "obj" matches in "obj\n"
    /// but not in "objx".
    /// </summary>
    public static bool MatchesKeyword(ReadOnlySpan<byte> buffer, int position, ReadOnlySpan<byte> keyword)
    {
        if (position + keyword.Length > buffer.Length)
            return false;
        if (!buffer.Slice(position, keyword.Length).SequenceEqual(keyword))
            return false;
        int end = position + keyword.Length;
        if (end == buffer.Length)
            return true;
        return !IsRegular(buffer[end]);
    }
}

/// <summary>Thrown when the PDF data cannot be interpreted as expected.</summary>
internal sealed class PdfException2(string message) : Exception(message);
