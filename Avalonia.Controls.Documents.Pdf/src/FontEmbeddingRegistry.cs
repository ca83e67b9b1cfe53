using System.Collections.Generic;
using Avalonia.Controls.Documents.Serialization.Pdf;
using Avalonia.Media;

/// <summary>
/// Deduplicates the fonts of a PDF export: each distinct glyph typeface becomes one font resource.
/// </summary>
internal sealed class FontEmbeddingRegistry
{
    private readonly PdfFontEmbedding _embedding;
    private readonly Dictionary<GlyphTypeface, FontProgram> _byTypeface = new();
    private readonly List<FontProgram> _fonts = new();

    public FontEmbeddingRegistry(PdfFontEmbedding embedding)
    {
        _embedding = embedding;
    }

    /// <summary>All fonts in resource-name order.</summary>
    public IReadOnlyList<FontProgram> Fonts => _fonts;

    /// <summary>Returns the font of <paramref name="glyphTypeface"/>, named F1, F2, … in first-use order.</summary>
    public FontProgram GetOrAddFont(GlyphTypeface glyphTypeface)
    {
        if (!_byTypeface.TryGetValue(glyphTypeface, out var font))
        {
            font = new FontProgram(glyphTypeface, $"F{_fonts.Count + 1}", _embedding);
            _byTypeface.Add(glyphTypeface, font);
            _fonts.Add(font);
        }

        return font;
    }
}
