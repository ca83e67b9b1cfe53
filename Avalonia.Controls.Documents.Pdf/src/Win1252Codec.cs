/*
 * Maps between Unicode code points and single Windows-1252 bytes, and formats code points as
 * glyph-name style escapes. Printable ASCII and 0xA0 to 0xFF map to themselves; 0x80 to 0x9F go
 * through a 32-entry table where '\0' marks unassigned slots.
 */
using System;

internal static class Win1252Codec
{
    public static bool TryEncodeWin1252(int cluster, out byte b)
    {
        if (cluster is >= 0x20 and <= 0x7E or >= 0xA0 and <= byte.MaxValue)
        {
            b = (byte)cluster;
            return true;
        }

        // Linear search of the table; for example, U+20AC matches index 0 and encodes as 0x80.
        // Control characters fail.
        for (int i = 0; i < WIN_ANSI_ENCODING.Length; i++)
        {
            if (WIN_ANSI_ENCODING[i] != 0 && WIN_ANSI_ENCODING[i] == cluster)
            {
                b = (byte)(0x80 + i);
                return true;
            }
        }

        b = 0;
        return false;
    }

    public static int DecodeWin1252(byte b)
    {
        if (b is >= 0x20 and <= 0x7E or >= 0xA0 and <= byte.MaxValue)
        {
            // ascii and latin1 supplement
            return b;
        }

        if (b >= 0x80)
        {
            // special cases 
            char ch = WIN_ANSI_ENCODING[b - 0x80];
            return ch != '\0' ? ch : -1;
        }

        return -1;
    }

    /// <summary>
    /// Code points above 0xFFFF get a "u" prefix and all their hex digits, so 0x1F600 gives u1F600;
    /// others get "uni" and four digits, so 0x41 gives uni0041.
    /// </summary>
    public static string FormatUnicodeEscape(int cp)
    {
        if (cp > 0xFFFF)
        {
            return FormattableString.Invariant($"u{cp:X}");
        }

        return FormattableString.Invariant($"uni{cp:X4}");
    }

    private static readonly char[] WIN_ANSI_ENCODING =
        { '€', '\0', '‚', 'ƒ', '„', '…', '†', '‡', 'ˆ', '‰', 'Š', '‹', 'Œ', '\0', 'Ž', '\0', '\0', '‘', '’', '“', '”', '•', '–', '—', '˜', '™', 'š', '›', 'œ', '\0', 'ž', 'Ÿ' };
}
