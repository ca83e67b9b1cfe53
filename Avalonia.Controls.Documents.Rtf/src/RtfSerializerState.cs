using Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// Every member is nullable and init-only, so null marks a setting the source never gave and an
/// instance cannot change after creation.
/// </summary>
internal sealed record BlockMetadata : RtfNodeMetadata
{
    /// <summary>
    /// Record equality compares this array by reference, so two instances with equal tab stops in
    /// separate arrays are not equal.
    /// </summary>
    public RtfTabStopMetadata[]? TabStops { get; init; }

    public RtfBorderMetadata? BorderTop { get; init; }
    public RtfBorderMetadata? BorderLeft { get; init; }
    public RtfBorderMetadata? BorderRight { get; init; }
    public RtfBorderMetadata? BorderBottom { get; init; }

    public int? ShadingPattern { get; init; }
    public int? ShadingForegroundColorIndex { get; init; }
    public int? ShadingBackgroundColorIndex { get; init; }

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

    // The names the writer reads these values by.
    public int? ShadingPercent { get => ShadingPattern; init => ShadingPattern = value; }
    public int? IndentFirstLine { get => FirstLineIndentTwips; init => FirstLineIndentTwips = value; }
    public int? IndentLeft { get => LeftIndentTwips; init => LeftIndentTwips = value; }
    public int? IndentRight { get => RightIndentTwips; init => RightIndentTwips = value; }
    public int? SpaceBefore { get => SpaceBeforeTwips; init => SpaceBeforeTwips = value; }
    public int? SpaceAfter { get => SpaceAfterTwips; init => SpaceAfterTwips = value; }
    public int? LineHeightMult { get => LineSpacingTwips; init => LineSpacingTwips = value; }
    public int? LineHeightRule { get => LineSpacingRule; init => LineSpacingRule = value; }
    public int? StyleId { get => StyleIndex; init => StyleIndex = value; }
    public int? ListLeftIndent { get => MarkerIndentTwips; init => MarkerIndentTwips = value; }
    public int? ListFirstLineIndent { get => TextIndentTwips; init => TextIndentTwips = value; }
}

internal sealed record ListMetadata : RtfNodeMetadata
{
    public int? ListId { get; init; }
    public int? OverrideId { get; init; }
    public int? TemplateId { get; init; }
    public int? Level { get; init; }
    public int? OriginalNumberingType { get; init; }

    // The names the writer reads and sets these by: the list override index (\ls) and the list id.
    public int? StyleIndex { get => OverrideId; init => OverrideId = value; }
    public int? RtfListId { get => ListId; init => ListId = value; }
}
