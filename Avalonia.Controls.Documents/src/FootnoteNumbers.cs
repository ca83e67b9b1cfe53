/*
 * Turns a positive footnote number into its display text in the chosen style: decimal digits,
 * lower or upper Roman numerals, bijective Latin letters, or a repeating symbol sequence. Format
 * is the entry point and sends numbers below one, and styles it does not list, to plain invariant
 * decimal. Each converter also checks its own range, so it can be called directly.
 */
using System;
using System.Globalization;
using System.Text;
using Avalonia.Controls.Documents;

internal static class FootnoteNumbers
{
    /// <summary>
    /// Each entry holds the one, five and ten characters for a decimal place, from thousands down
    /// to units. ToRoman caps input at 3999, so the thousands digit is at most 3 and only the first
    /// character of the first entry is ever appended.
    /// </summary>
    private static readonly string[] RomanDigits = ["m̅", "cdm", "xlc", "ivx"];
    private static readonly string[] UpperRomanDigits = ["M̄", "CDM", "XLC", "IVX"];
    private const string LatinLower = "abcdefghijklmnopqrstuvwxyz";
    private const string LatinUpper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private static readonly string[] SymbolSequence = ["*", "†", "‡", "§", "‖", "¶"];

    public const int MaxRomanValue = 3999;

    /// <summary>
    /// Zero and negative numbers have no letter, Roman or symbol form, so they come back as
    /// decimal: 0 gives "0" and -3 gives "-3".
    /// </summary>
    public static string Format(int number, FootnoteNumberFormat numberFormat)
    {
        if (number < 1)
        {
            return ToInvariantString(number);
        }

        return numberFormat switch
        {
            FootnoteNumberFormat.LowerRoman => ToRoman(number, uppercase: false),
            FootnoteNumberFormat.UpperRoman => ToRoman(number, uppercase: true),
            FootnoteNumberFormat.LowerLatin => ToLatinLetters(number, uppercase: false),
            FootnoteNumberFormat.UpperLatin => ToLatinLetters(number, uppercase: true),
            FootnoteNumberFormat.Symbols => ToSymbols(number),
            _ => ToInvariantString(number),
        };
    }

    public static string ToInvariantString(int number)
    {
        return number.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToLatinLetters(int number, bool uppercase)
    {
        if (number < 1)
        {
            return string.Empty;
        }

        string alphabet = uppercase ? LatinUpper : LatinLower;
        int radix = alphabet.Length;
        Span<char> stack = stackalloc char[16];
        int count = 0;
        // This is bijective base 26: decrementing before each division maps 1..26 to a..z and 27
        // to aa. Tracing 28: 27 % 26 = 1 gives 'b' and 27 / 26 = 1, then 0 gives 'a', for "ab".
        // Letters fill the buffer from its end backwards, and int.MaxValue needs only seven of the
        // 16 slots.
        while (number > 0)
        {
            number--;
            stack[stack.Length - 1 - count++] = alphabet[number % radix];
            number /= radix;
        }

        return new string(stack.Slice(stack.Length - count, count));
    }

    public static string ToRoman(int number, bool uppercase)
    {
        if (number < 1)
        {
            return string.Empty;
        }

        if (number > MaxRomanValue)
        {
            return ToInvariantString(number);
        }

        // Splits the number into decimal places: 1994 gives 1, 9, 9, 4 and so "m", "cm", "xc",
        // "iv", for "mcmxciv".
        string[] digits = uppercase ? UpperRomanDigits : RomanDigits;
        var builder = new StringBuilder();
        AppendRomanDigits(builder, number / 1000, digits[0]);
        number %= 1000;
        AppendRomanDigits(builder, number / 100, digits[1]);
        number %= 100;
        AppendRomanDigits(builder, number / 10, digits[2]);
        number %= 10;
        AppendRomanDigits(builder, number, digits[3]);
        return builder.ToString();
    }

    public static string ToSymbols(int number)
    {
        if (number < 1)
        {
            return string.Empty;
        }

        // Cycles through six symbols and repeats the symbol once more for each full cycle: 6 gives
        // "¶", 7 gives "**", and 13 gives index 12 % 6 = 0 repeated 12 / 6 + 1 = 3 times, "***".
        int symbolIndex = (number - 1) % SymbolSequence.Length;
        int repeatCount = ((number - 1) / SymbolSequence.Length) + 1;
        string symbol = SymbolSequence[symbolIndex];
        return repeatCount == 1 ? symbol : new StringBuilder().Insert(0, symbol, repeatCount).ToString();
    }

    private static void AppendRomanDigits(StringBuilder builder, int value, string digits)
    {
        if (value < 1 || value > 9)
        {
            return;
        }

        // For units, 4 gives "iv" (one then five) and 9 gives "ix" (one then ten). 7 gives "vii"
        // (five then 7 % 5 = 2 ones). The loop's i < 4 bound stops 4 from adding ones after "iv".
        if (value == 4 || value == 9)
        {
            builder.Append(digits[0]);
        }

        if (value == 9)
        {
            builder.Append(digits[2]);
            return;
        }

        if (value >= 4)
        {
            builder.Append(digits[1]);
        }

        for (int i = value % 5; i > 0 && i < 4; --i)
        {
            builder.Append(digits[0]);
        }
    }
}
