/*
 * Two sealed records derived from RtfNodeMetadata hold optional formatting values, one for blocks
 * and one for lists. Every property is nullable and init-only, so instances are set through object
 * initializers and changed only by copying with a with expression.
 */
using Avalonia.Controls.Documents.Serialization.Rtf;

internal sealed record BlockMetadata : RtfNodeMetadata
{
    public RtfTabStopMetadata[]? TabStops { get; init; }

    /// <summary>
    /// The four borders are separate properties, so each side can be set or left null on its own.
    /// </summary>
    public RtfBorderMetadata? BorderTop { get; init; }
    public RtfBorderMetadata? BorderLeft { get; init; }
    public RtfBorderMetadata? BorderRight { get; init; }
    public RtfBorderMetadata? BorderBottom { get; init; }

    public int? ShadingPattern { get; init; }
    public int? ShadingForegroundColorIndex { get; init; }
    public int? ShadingBackgroundColorIndex { get; init; }

    /// <summary>
    /// Values ending in Twips are in twentieths of a point, the RTF unit of length.
    /// </summary>
    public int? LineSpacingTwips { get; init; }
    public int? LineSpacingRule { get; init; }
    public int? FirstLineIndentTwips { get; init; }
    public int? LeftIndentTwips { get; init; }
    public int? RightIndentTwips { get; init; }
    public int? SpaceBeforeTwips { get; init; }
    public int? SpaceAfterTwips { get; init; }
    public int? MarkerIndentTwips { get; init; }
    public int? TextIndentTwips { get; init; }
    public int? StyleIndex { get; init; }

    public bool? KeepWithNext { get; init; }
    public bool? KeepTogether { get; init; }
    public bool? PageBreakBefore { get; init; }
    public bool? WidowControl { get; init; }
}

internal sealed record ListMetadata : RtfNodeMetadata
{
    /// <summary>
    /// All list values are nullable, so each can be left unset independently of the others.
    /// </summary>
    public int? ListId { get; init; }
    public int? OverrideId { get; init; }
    public int? TemplateId { get; init; }
    public int? Level { get; init; }
    public int? OriginalNumberingType { get; init; }
}
