namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// RTF-specific metadata for inline nodes that preserves formatting control words
/// that can't be directly mapped to Avalonia's inline model.
/// </summary>
internal sealed record InlineMetadata : RtfNodeMetadata {
    /// <summary>Original RTF underline control word.</summary>
    public new string? UnknownControlWords { get; init; }
    /// <summary>Original font table index.</summary>
    public int? FontIndex { get; init; }
    /// <summary>Original color table index.</summary>
    public int? ColorIndex { get; init; }
    /// <summary>Original background color table index.</summary>
    public int? BackgroundColorIndex { get; init; }
    /// <summary>Original font size in half-points.</summary>
    public int? OriginalFontSizeHalfPoints { get; init; }
    /// <summary>Character spacing value in twips.</summary>
    public int? CharacterSpacingTwips { get; init; }
    /// <summary>Kerning value in half-points.</summary>
    public int? KerningHalfPoints { get; init; }
    public string? UnderlineWord { get; init; }
}
