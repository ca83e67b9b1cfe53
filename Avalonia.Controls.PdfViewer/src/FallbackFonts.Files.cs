using System;
using System.IO;

internal static partial class FallbackFonts
{
    /// <summary>
    /// The face in a font file that has the glyph, or its first face with outlines. A missing or
    /// unreadable file gives null. Results are cached per path.
    /// </summary>
    private static TrueTypeFont? LoadFontFromPath(string path, int codepoint)
    {
        string cacheKey = "file:" + path;
        lock (FallbackFonts.CacheLock)
        {
            if (FallbackFonts.FontCache.TryGetValue(cacheKey, out TrueTypeFont? cached))
            {
                return cached;
            }
        }
        TrueTypeFont? font = null;
        try
        {
            if (File.Exists(path))
            {
                font = FallbackFonts.LoadFaceWithGlyph(File.ReadAllBytes(path), codepoint);
            }
        }
        catch (Exception ex)
        {
            PdfViewerLog.LogVerbose(null, "Font file " + path + " could not be read: " + ex.Message);
        }
        FallbackFonts.CacheFont(cacheKey, font);
        return font;
    }
}
