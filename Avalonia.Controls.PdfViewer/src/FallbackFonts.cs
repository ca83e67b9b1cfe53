/*
 * Picks a TrueType font that can draw the characters of a string lying outside the WinAnsi range
 * this class accepts. Text is first reduced to codepoints that are not below 0x80, not in
 * 0xA0–0xFF and not in the extra set. FindFontForText then walks candidate fonts lazily, in order:
 * an optional injected resolver, the platform font manager's match for the first such codepoint,
 * then a fixed per-OS list of font files. Faces obtained through the font manager are kept in a
 * small shared cache guarded by a lock.
 */
using System.IO;
using System.Text;
using Avalonia;
using Avalonia.Media;

internal static partial class FallbackFonts
{
    /// <summary>
    /// Codepoints above 0xFF that both checks below still treat as encodable; anything else outside
    /// 0x00–0x7F and 0xA0–0xFF needs a fallback font.
    /// </summary>
    private static readonly HashSet<int> WinAnsiExtraCodepoints = new()
    {
        0x20AC,
        0x201A,
        0x0192,
        0x201E,
        0x2026,
        0x2020,
        0x2021,
        0x02C6,
        0x2030,
        0x0160,
        0x2039,
        0x0152,
        0x017D,
        0x2018,
        0x2019,
        0x201C,
        0x201D,
        0x2022,
        0x2013,
        0x2014,
        0x02DC,
        0x2122,
        0x0161,
        0x203A,
        0x0153,
        0x017E,
        0x0178,
    };
    private static readonly object CacheLock = new();
    private static readonly Dictionary<string, TrueTypeFont?> FontCache = new(StringComparer.Ordinal);
    internal static Func<int, TrueTypeFont>? FallbackResolver { get; set; }
    /// <summary>
    /// Checks UTF-16 units one at a time, so each surrogate half of a character above U+FFFF fails
    /// the test; an empty string returns true.
    /// </summary>
    public static bool CanEncodeWinAnsi(string text)
    {
        foreach (char ch in text)
        {
            if (ch < 0x80)
            {
                continue;
            }
            if (ch >= 0xA0 && ch <= 0xFF)
            {
                continue;
            }
            if (WinAnsiExtraCodepoints.Contains(ch))
            {
                continue;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Unlike CanEncodeWinAnsi this enumerates runes, so a supplementary character yields one
    /// codepoint; text order and duplicates are kept, e.g. "é€中中" gives [0x4E2D, 0x4E2D].
    /// </summary>
    public static List<int> GetNonWinAnsiRunes(string text)
    {
        List<int> result = new();
        foreach (System.Text.Rune rune in text.EnumerateRunes())
        {
            int codepoint = rune.Value;
            if (codepoint < 0x80)
            {
                continue;
            }
            if (codepoint >= 0xA0 && codepoint <= 0xFF)
            {
                continue;
            }
            if (WinAnsiExtraCodepoints.Contains(codepoint))
            {
                continue;
            }
            result.Add(codepoint);
        }
        return result;
    }
    /// <summary>
    /// Returns null when nothing needs a fallback. Otherwise returns the first candidate covering
    /// every collected codepoint, else the one covering the most. The strict greater-than lets an
    /// earlier candidate win ties, and gives null when none covers any.
    /// </summary>
    public static TrueTypeFont? FindFontForText(string text, bool bold = false, bool italic = false)
    {
        List<int> codepoints = FallbackFonts.GetNonWinAnsiRunes(text);
        if (codepoints.Count == 0)
        {
            return null;
        }
        TrueTypeFont? best = null;
        int bestCount = 0;
        // Candidates are chosen from the first codepoint only, and the sequence is lazy, so file
        // loads further down run only while no earlier font has covered everything.
        foreach (TrueTypeFont? candidate in EnumerateCandidates(codepoints[0], bold, italic))
        {
            if (candidate is null)
            {
                continue;
            }
            int covered = 0;
            foreach (int codepoint in codepoints)
            {
                // Glyph id 0 is the missing-glyph slot, so a nonzero id means the font maps the
                // codepoint.
                if (candidate.GetGlyphId(codepoint) != 0)
                {
                    covered++;
                }
            }
            if (covered == codepoints.Count)
            {
                return candidate;
            }
            if (covered > bestCount)
            {
                best = candidate;
                bestCount = covered;
            }
        }
        return best;
    }
    private static IEnumerable<TrueTypeFont?> EnumerateCandidates(int codepoint, bool bold, bool italic)
    {
        if (FallbackFonts.FallbackResolver is { } resolver)
        {
            yield return resolver(codepoint);
        }
        yield return MatchSystemFont(codepoint, bold, italic);
        foreach (string path in FallbackFonts.GetSystemFontPaths())
        {
            yield return FallbackFonts.LoadFontFromPath(path, codepoint);
        }
    }
    private static TrueTypeFont? MatchSystemFont(int codepoint, bool bold, bool italic)
    {
        try
        {
            bool matched = FontManager.Current.TryMatchCharacter(codepoint, italic ? Avalonia.Media.FontStyle.Italic : Avalonia.Media.FontStyle.Normal, bold ? Avalonia.Media.FontWeight.Bold : Avalonia.Media.FontWeight.Normal, Avalonia.Media.FontStretch.Normal, null, null, out Typeface typeface);
            if (!matched)
            {
                return null;
            }
            GlyphTypeface glyphTypeface = typeface.GlyphTypeface;
            // The key holds family and style but not the codepoint, so a face picked from a
            // collection for one character is reused by later lookups that match the same family.
            string cacheKey = "avalonia:" + glyphTypeface.FamilyName + ":" + (bold ? "b" : "") + (italic ? "i" : "");
            // Only the lookup is locked, so two threads that miss together may both load, and the
            // later CacheFont call wins.
            lock (FallbackFonts.CacheLock)
            {
                if (FallbackFonts.FontCache.TryGetValue(cacheKey, out TrueTypeFont? cached))
                {
                    return cached;
                }
            }
            TrueTypeFont? font = null;
            Stream? stream;
            // When no stream is available, null is cached, and later lookups for that key return
            // null without retrying.
            if (glyphTypeface.PlatformTypeface.TryGetStream(out stream))
            {
                using (stream)
                {
                    using MemoryStream buffer = new();
                    stream.CopyTo(buffer);
                    font = FallbackFonts.LoadFaceWithGlyph(buffer.ToArray(), codepoint);
                }
            }
            FallbackFonts.CacheFont(cacheKey, font);
            return font;
        }
        catch (Exception ex)
        {
            // Any failure is logged and treated as no match, so the enumeration moves on to the
            // file list.
            PdfViewerLog.LogVerbose(null, "Font manager lookup for U+" + codepoint.ToString("X4") + " failed: " + ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Returns the first outline face containing the glyph, else the first outline face, else null;
    /// for a collection file this scans every face.
    /// </summary>
    private static TrueTypeFont? LoadFaceWithGlyph(byte[] data, int codepoint)
    {
        TrueTypeFont? first = null;
        int faceCount = TrueTypeFont.GetFontCount(data);
        for (int index = 0; index < faceCount; index++)
        {
            TrueTypeFont? face = TrueTypeFont.Load(data, index);
            if (face is null || !face.HasGlyphOutlines)
            {
                continue;
            }
            first ??= face;
            if (face.GetGlyphId(codepoint) != 0)
            {
                return face;
            }
        }
        return first;
    }
    private static void CacheFont(string key, TrueTypeFont? font)
    {
        lock (FallbackFonts.CacheLock)
        {
            // Caps the cache at six entries by clearing all of it when full rather than evicting
            // one; cached nulls count as entries.
            if (FallbackFonts.FontCache.Count >= 6)
            {
                FallbackFonts.FontCache.Clear();
            }
            FallbackFonts.FontCache[key] = font;
        }
    }
    /// <summary>
    /// Yields fixed paths for the current platform without checking that the files exist; the last
    /// branch serves every other platform and lists both /usr/share and /system/fonts locations.
    /// </summary>
    private static IEnumerable<string> GetSystemFontPaths()
    {
        if (OperatingSystem.IsWindows())
        {
            string fontsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts");
            yield return Path.Combine(fontsDir, "arial.ttf");
            yield return Path.Combine(fontsDir, "segoeui.ttf");
            yield return Path.Combine(fontsDir, "msyh.ttc");
            yield return Path.Combine(fontsDir, "msgothic.ttc");
            yield return Path.Combine(fontsDir, "malgun.ttf");
            yield return Path.Combine(fontsDir, "seguiemj.ttf");
        }
        else if (OperatingSystem.IsMacOS() || OperatingSystem.IsIOS())
        {
            yield return "/System/Library/Fonts/Supplemental/Arial Unicode.ttf";
            yield return "/System/Library/Fonts/Supplemental/Arial.ttf";
            yield return "/System/Library/Fonts/Geneva.ttf";
            yield return "/System/Library/Fonts/Supplemental/NotoSansCJKsc-Regular.otf";
        }
        else
        {
            yield return "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
            yield return "/usr/share/fonts/truetype/noto/NotoSans-Regular.ttf";
            yield return "/usr/share/fonts/opentype/noto/NotoSansCJK-Regular.ttc";
            yield return "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf";
            yield return "/system/fonts/Roboto-Regular.ttf";
            yield return "/system/fonts/NotoSansCJK-Regular.ttc";
        }
    }
}
