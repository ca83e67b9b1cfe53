/*
 * Turns a TrueType font plus the text to show into a native CID font handle that embeds only the
 * needed glyphs. Each handle is remembered with its font and codepoint set. A request that an
 * earlier handle for the same font instance already covers reuses that handle; otherwise a new
 * subset is built from the union of all earlier sets for that font.
 */
using System.Text;
using Avalonia;

internal sealed class FontSubsetFactory
{
    private readonly List<CacheEntry> cachedFonts = new();
    public nint CreateSubsetFont(nint document, TrueTypeFont font, string text)
    {
        HashSet<int> requested = new();
        foreach (System.Text.Rune rune in text.EnumerateRunes())
        {
            // Control characters below 0x20 are left out of the subset.
            if (rune.Value < 0x20)
            {
                continue;
            }
            requested.Add(rune.Value);
        }
        var codepoints = new HashSet<int>(requested);
        foreach (CacheEntry entry in cachedFonts)
        {
            // Matching is by object identity, so the same font loaded twice gets separate subsets.
            if (!object.ReferenceEquals(entry.Font, font))
            {
                continue;
            }
            if (entry.Codepoints.IsSupersetOf(requested))
            {
                return entry.Handle;
            }
            // The union makes the new handle cover every earlier request for this font; older
            // entries stay listed until ReleaseAllFonts.
            codepoints.UnionWith(entry.Codepoints);
        }
        // If subsetting returns null, the whole font is embedded.
        byte[] fontData = font.CreateSubset(codepoints) ?? font.FontData;
        TrueTypeFont subset = TrueTypeFont.Load(fontData, 0) ?? font;
        string toUnicode = FontSubsetFactory.BuildToUnicodeCMap(subset, codepoints);
        // This builds an identity CID-to-GID map with two big-endian bytes per glyph, so glyph 300
        // becomes 0x01, 0x2C at offset 600.
        byte[] cidToGid = new byte[subset.NumGlyphs * 2];
        for (int glyph = 0; glyph < subset.NumGlyphs; glyph++)
        {
            cidToGid[glyph * 2] = (byte)(glyph >> 8);
            cidToGid[glyph * 2 + 1] = (byte)glyph;
        }
        nint fontBuffer = NativeMemory.AllocCopy(fontData);
        nint cidToGidBuffer = NativeMemory.AllocCopy(cidToGid);
        nint handle;
        try
        {
            handle = NativeApi.LoadCidFont(document, fontBuffer, (uint)fontData.Length, toUnicode, cidToGidBuffer, (uint)cidToGid.Length);
        }
        finally
        {
            NativeMemory.Free(fontBuffer);
            NativeMemory.Free(cidToGidBuffer);
        }
        // A failed load is not cached, so the same request tries the native load again next time.
        if (handle == nint.Zero)
        {
            return nint.Zero;
        }
        cachedFonts.Add(new() { Font = font, Codepoints = codepoints, Handle = handle });
        return handle;
    }
    private static string BuildToUnicodeCMap(TrueTypeFont font, IEnumerable<int> codepoints)
    {
        // Entries are sorted by glyph id. TryAdd keeps only the first codepoint reached for a
        // glyph shared by several, in HashSet enumeration order.
        SortedDictionary<ushort, int> glyphMap = new();
        foreach (int codepoint in codepoints)
        {
            ushort glyphId = font.GetGlyphId(codepoint);
            if (glyphId != 0)
            {
                glyphMap.TryAdd(glyphId, codepoint);
            }
        }
        StringBuilder builder = new();
        builder.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
        builder.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> def\n");
        builder.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
        builder.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
        List<KeyValuePair<ushort, int>> entries = new(glyphMap);
        // Writes at most 100 mappings per bfchar block, so 250 entries become blocks of 100, 100
        // and 50.
        for (int start = 0; start < entries.Count; start += 100)
        {
            int count = Math.Min(100, entries.Count - start);
            builder.Append(count).Append(" beginbfchar\n");
            for (int index = start; index < start + count; index++)
            {
                builder.Append('<').Append(entries[index].Key.ToString("X4")).Append("> <");
                // Codepoints above U+FFFF are written as their UTF-16 surrogate pair, so U+1F600
                // becomes <D83DDE00>.
                string chars = char.ConvertFromUtf32(entries[index].Value);
                for (int charIndex = 0; charIndex < chars.Length; charIndex++)
                {
                    char ch = chars[charIndex];
                    builder.Append(((int)ch).ToString("X4"));
                }
                builder.Append(">\n");
            }
            builder.Append("endbfchar\n");
        }
        builder.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
        return builder.ToString();
    }
    public void ReleaseAllFonts()
    {
        if (cachedFonts.Count == 0)
        {
            return;
        }
        List<nint> handles = new(cachedFonts.Count);
        foreach (CacheEntry entry in cachedFonts)
        {
            handles.Add(entry.Handle);
        }
        // The list is emptied before closing, so no later CreateSubsetFont call can return a
        // handle that is being closed.
        cachedFonts.Clear();
        SerializedRunner.RunSerialized(() =>
        {
            foreach (nint handle in handles)
            {
                NativeApi.CloseFont(handle);
            }
        });
    }
    private sealed class CacheEntry
    {
        public required TrueTypeFont Font { get; init; }
        public required HashSet<int> Codepoints { get; init; }
        public required nint Handle { get; init; }
    }
}
