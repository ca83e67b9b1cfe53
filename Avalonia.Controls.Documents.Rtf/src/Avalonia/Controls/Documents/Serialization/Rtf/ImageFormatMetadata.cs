namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// RTF-specific metadata for ImageNode that preserves image control words
/// for lossless round-trip conversion.
/// </summary>
internal sealed record ImageFormatMetadata : RtfNodeMetadata {
    /// <summary>Raw picture format control word.</summary>
    public new string? UnknownControlWords { get; init; }
    /// <summary>Original picture width.</summary>
    public int? PicWidth { get; init; }
    /// <summary>Original picture height.</summary>
    public int? PicHeight { get; init; }
    /// <summary>Goal width in twips.</summary>
    public int? GoalWidthTwips { get; init; }
    /// <summary>Goal height in twips.</summary>
    public int? GoalHeightTwips { get; init; }
    /// <summary>Horizontal scale percentage.</summary>
    public int? ScaleXPercent { get; init; }
    /// <summary>Vertical scale percentage.</summary>
    public int? ScaleYPercent { get; init; }
}
