using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using Avalonia.Controls.Documents.Serialization.Pdf;
using Avalonia.Media;
using Avalonia.Media.Fonts;
using Avalonia.Media.TextFormatting;

/// <summary>
/// One font of a PDF export: the glyphs and characters drawn with it, their codes and widths, and
/// the font file to embed. An embedded font is drawn by glyph index; one that is not is drawn with
/// single-byte codes over WinAnsi, at most 255 characters.
/// </summary>
internal sealed class FontProgram
{
    /// <summary>The slant of a synthetic oblique, in degrees: the writer shears by 0.25.</summary>
    private const double ObliqueAngle = -14;

    private readonly byte[]? _program;
    private readonly double _unitsPerEm;
    private readonly Dictionary<ushort, string> _glyphText = new();
    private readonly Dictionary<int, byte> _codes = new();
    private readonly SortedDictionary<byte, (int CodePoint, ushort Glyph)> _singleByteGlyphs = new();

    public FontProgram(GlyphTypeface glyphTypeface, string resourceName, PdfFontEmbedding embedding)
    {
        GlyphTypeface = glyphTypeface;
        ResourceName = resourceName;
        _unitsPerEm = Math.Max((ushort)1, glyphTypeface.Metrics.DesignEmHeight);
        IsCff = TryGetTable("CFF ", out _) || TryGetTable("CFF2", out _);
        var family = glyphTypeface.FamilyName;

        if (embedding == PdfFontEmbedding.None)
        {
            NotEmbeddedReason = $"Font embedding is off, so '{family}' is not embedded";
        }
        else if (!TryReadProgram(out _program))
        {
            NotEmbeddedReason = $"'{family}' has no font file to embed";
        }
        else if (_program!.Length >= 4 && _program[0] == (byte)'t' && _program[1] == (byte)'t' && _program[2] == (byte)'c' && _program[3] == (byte)'f')
        {
            _program = null;
            NotEmbeddedReason = $"'{family}' comes from a font collection, which a PDF cannot embed";
        }
        else if (TryGetTable("OS/2", out var os2) && os2.Length >= 10 && IsEmbeddingRestricted(BinaryPrimitives.ReadUInt16BigEndian(os2.Span.Slice(8))))
        {
            _program = null;
            NotEmbeddedReason = $"The licence of '{family}' does not permit embedding";
        }
    }

    public GlyphTypeface GlyphTypeface { get; }

    /// <summary>The name the content streams select the font by, e.g. "F1".</summary>
    public string ResourceName { get; }

    /// <summary>Whether the font's outlines are CFF rather than TrueType.</summary>
    public bool IsCff { get; }

    /// <summary>Whether the font file is embedded, so glyphs are written by index.</summary>
    public bool IsEmbeddable => _program != null;

    /// <summary>Why the font file is not embedded; null when it is.</summary>
    public string? NotEmbeddedReason { get; }

    /// <summary>Whether characters were dropped because all 255 single-byte codes were taken.</summary>
    public bool EncodingExhausted { get; private set; }

    /// <summary>The text each drawn glyph stands for; a glyph that shares its cluster with an earlier one stands for none.</summary>
    public IReadOnlyDictionary<ushort, string> GlyphText => _glyphText;

    /// <summary>The single-byte codes handed out, in ascending order, with their character and glyph.</summary>
    public IReadOnlyDictionary<byte, (int CodePoint, ushort Glyph)> SingleByteGlyphs => _singleByteGlyphs;

    public byte[]? GetEmbeddedProgram() => _program;

    /// <summary>Records the source text of every glyph of <paramref name="buffer"/>.</summary>
    public void MapGlyphsToText(ShapedBuffer buffer)
    {
        var text = buffer.Text.Span;
        var clusters = new SortedSet<int>();

        foreach (var glyph in buffer)
        {
            clusters.Add(glyph.GlyphCluster);
        }

        if (clusters.Count == 0)
        {
            return;
        }

        // Clusters count from the start of the buffer's text, which the smallest one marks; each
        // cluster's text reaches to the next cluster or the end of the text.
        var first = clusters.Min;
        var bounds = new List<int>(clusters);
        var named = new HashSet<int>();

        foreach (var glyph in buffer)
        {
            var index = bounds.BinarySearch(glyph.GlyphCluster);
            var start = Math.Clamp(glyph.GlyphCluster - first, 0, text.Length);
            var end = index + 1 < bounds.Count ? Math.Clamp(bounds[index + 1] - first, start, text.Length) : text.Length;
            var value = named.Add(glyph.GlyphCluster) ? text.Slice(start, end - start).ToString() : string.Empty;

            if (!_glyphText.TryGetValue(glyph.GlyphIndex, out var known) || known.Length == 0)
            {
                _glyphText[glyph.GlyphIndex] = value;
            }
        }
    }

    /// <summary>The advance of <paramref name="glyph"/> in thousandths of an em.</summary>
    public int GetAdvance(ushort glyph) =>
        GlyphTypeface.TryGetHorizontalGlyphAdvance(glyph, out var advance) ? (int)Math.Round(advance * 1000 / _unitsPerEm) : 0;

    /// <summary>
    /// The single-byte code of <paramref name="codePoint"/>: its WinAnsi byte while that is free,
    /// else the first free code; false once all codes are taken.
    /// </summary>
    public bool TryGetCode(int codePoint, out byte code)
    {
        if (_codes.TryGetValue(codePoint, out code))
        {
            return true;
        }

        if (!Win1252Codec.TryEncodeWin1252(codePoint, out code) || _singleByteGlyphs.ContainsKey(code))
        {
            var candidate = 1;

            while (candidate <= byte.MaxValue && _singleByteGlyphs.ContainsKey((byte)candidate))
            {
                candidate++;
            }

            if (candidate > byte.MaxValue)
            {
                EncodingExhausted = true;
                code = 0;
                return false;
            }

            code = (byte)candidate;
        }

        GlyphTypeface.CharacterToGlyphMap.TryGetGlyph(codePoint, out var glyph);
        _codes[codePoint] = code;
        _singleByteGlyphs[code] = (codePoint, glyph);
        return true;
    }

    /// <summary>The width of single-byte <paramref name="code"/> in thousandths of an em; 0 for a code not handed out.</summary>
    public int GetWidth(byte code) => _singleByteGlyphs.TryGetValue(code, out var entry) ? GetAdvance(entry.Glyph) : 0;

    /// <summary>Every drawn glyph with its width, by ascending glyph index.</summary>
    public List<(int, int)> GetCidWidths()
    {
        var glyphs = new List<ushort>(_glyphText.Keys);
        glyphs.Sort();
        var widths = new List<(int, int)>(glyphs.Count);

        foreach (var glyph in glyphs)
        {
            widths.Add((glyph, GetAdvance(glyph)));
        }

        return widths;
    }

    /// <summary>The family name with its style, as a PDF name without spaces or delimiters.</summary>
    public string GetBaseFontName()
    {
        var bold = GlyphTypeface.Weight >= FontWeight.SemiBold || (GlyphTypeface.FontSimulations & FontSimulations.Bold) != 0;
        var italic = GlyphTypeface.Style != FontStyle.Normal || (GlyphTypeface.FontSimulations & FontSimulations.Oblique) != 0;
        var name = new System.Text.StringBuilder();

        foreach (var c in GlyphTypeface.FamilyName)
        {
            if (c > ' ' && c < 127 && "()<>[]{}/%#".IndexOf(c) < 0)
            {
                name.Append(c);
            }
        }

        if (name.Length == 0)
        {
            name.Append(ResourceName);
        }

        if (bold || italic)
        {
            name.Append(bold && italic ? "-BoldItalic" : bold ? "-Bold" : "-Italic");
        }

        return name.ToString();
    }

    /// <summary>
    /// The font descriptor's values in thousandths of an em; an embedded font is described as
    /// symbolic, since it is drawn by glyph index rather than by a standard encoding.
    /// </summary>
    public FontMetrics GetMetrics(bool embedded)
    {
        var scale = 1000 / _unitsPerEm;
        var metrics = GlyphTypeface.Metrics;
        var ascent = Math.Abs(metrics.Ascent) * scale;
        var descent = -Math.Abs(metrics.Descent) * scale;
        double xMin = 0, yMin = descent, xMax = 1000, yMax = ascent;

        if (TryGetTable("head", out var head) && head.Length >= 44)
        {
            var span = head.Span;
            xMin = BinaryPrimitives.ReadInt16BigEndian(span.Slice(36)) * scale;
            yMin = BinaryPrimitives.ReadInt16BigEndian(span.Slice(38)) * scale;
            xMax = BinaryPrimitives.ReadInt16BigEndian(span.Slice(40)) * scale;
            yMax = BinaryPrimitives.ReadInt16BigEndian(span.Slice(42)) * scale;
        }

        var italicAngle = TryGetTable("post", out var post) && post.Length >= 8
            ? BinaryPrimitives.ReadInt32BigEndian(post.Span.Slice(4)) / 65536.0
            : 0;

        if (italicAngle == 0 && (GlyphTypeface.FontSimulations & FontSimulations.Oblique) != 0)
        {
            italicAngle = ObliqueAngle;
        }

        var capHeight = ascent;

        if (TryGetTable("OS/2", out var os2) && os2.Length >= 90 && BinaryPrimitives.ReadUInt16BigEndian(os2.Span) >= 2)
        {
            capHeight = BinaryPrimitives.ReadInt16BigEndian(os2.Span.Slice(88)) * scale;
        }

        // Flags: 1 fixed pitch, 4 symbolic, 32 nonsymbolic, 64 italic.
        var flags = (metrics.IsFixedPitch ? 1 : 0) | (embedded ? 4 : 32) | (italicAngle != 0 || GlyphTypeface.Style != FontStyle.Normal ? 64 : 0);
        // The stem width follows the weight: 80 for a regular face, 140 for a bold one.
        var stemV = (int)GlyphTypeface.Weight / 5;
        return new FontMetrics(flags, xMin, yMin, xMax, yMax, italicAngle, ascent, descent, capHeight, stemV);
    }

    /// <summary>The ways the output differs from the face the text was laid out with.</summary>
    public IEnumerable<string> GetFidelityNotes()
    {
        var family = GlyphTypeface.FamilyName;

        if ((GlyphTypeface.FontSimulations & FontSimulations.Bold) != 0)
        {
            yield return $"'{family}' has no bold face; its outlines are stroked to embolden them.";
        }

        if ((GlyphTypeface.FontSimulations & FontSimulations.Oblique) != 0)
        {
            yield return $"'{family}' has no italic face; its glyphs are slanted instead.";
        }
    }

    /// <summary>
    /// fsType bit 1 alone means restricted-licence embedding, and bit 9 allows bitmaps only; both
    /// forbid embedding the outlines.
    /// </summary>
    private static bool IsEmbeddingRestricted(ushort fsType) => (fsType & 0x000F) == 0x0002 || (fsType & 0x0200) != 0;

    private bool TryGetTable(string tag, out ReadOnlyMemory<byte> table)
    {
        table = default;

        try
        {
            return GlyphTypeface.PlatformTypeface.TryGetTable(OpenTypeTag.Parse(tag), out table);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private bool TryReadProgram(out byte[]? program)
    {
        program = null;

        if (!GlyphTypeface.PlatformTypeface.TryGetStream(out var stream) || stream is null)
        {
            return false;
        }

        using var copy = new MemoryStream();

        if (stream.CanSeek)
        {
            stream.Position = 0;
        }

        stream.CopyTo(copy);
        program = copy.ToArray();
        return program.Length > 0;
    }
}
