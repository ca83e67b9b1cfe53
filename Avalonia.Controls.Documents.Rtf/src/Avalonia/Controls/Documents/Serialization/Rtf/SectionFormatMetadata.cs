namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// RTF-specific metadata for SectionNode that preserves section layout control words
/// for lossless round-trip conversion.
/// </summary>
internal sealed record SectionFormatMetadata : RtfNodeMetadata {
    /// <summary>Section page width in twips.</summary>
    public int? PageWidthTwips { get; init; }
    /// <summary>Section page height in twips.</summary>
    public int? PageHeightTwips { get; init; }
    /// <summary>Section left margin in twips.</summary>
    public int? MarginLeftTwips { get; init; }
    /// <summary>Section top margin in twips.</summary>
    public int? MarginTopTwips { get; init; }
    /// <summary>Section right margin in twips.</summary>
    public int? MarginRightTwips { get; init; }
    /// <summary>Section bottom margin in twips.</summary>
    public int? MarginBottomTwips { get; init; }
    /// <summary>Section landscape orientation.</summary>
    public bool? Landscape { get; init; }
    /// <summary>Section has a different first page.</summary>
    public bool? TitlePage { get; init; }
    /// <summary>Header distance from page edge in twips.</summary>
    public int? HeaderDistanceTwips { get; init; }
    /// <summary>Footer distance from page edge in twips.</summary>
    public int? FooterDistanceTwips { get; init; }
}
