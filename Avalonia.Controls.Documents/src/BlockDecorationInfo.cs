using Avalonia.Controls.Documents;

/// <summary>
/// Pre-computed border and shading data for a block element.
/// </summary>
internal readonly record struct BlockDecorationInfo
{
    /// <summary>
    /// Style and colour are separate per edge; a null colour means none was given for that edge.
    /// </summary>
    public BorderLineStyle TopStyle { get; init; }
    public BorderLineStyle LeftStyle { get; init; }
    public BorderLineStyle RightStyle { get; init; }
    public BorderLineStyle BottomStyle { get; init; }
    public uint? TopColorArgb { get; init; }
    public uint? LeftColorArgb { get; init; }
    public uint? RightColorArgb { get; init; }
    public uint? BottomColorArgb { get; init; }
    /// <summary>
    /// Only values from 1 to 9999 count as a pattern; 0, negatives and 10000 or more do not.
    /// </summary>
    public int ShadingPattern { get; init; }
    public uint ShadingForegroundArgb { get; init; }
    public uint ShadingBackgroundArgb { get; init; }

    /// <summary>
    /// Gets whether any border edge requires custom rendering due to a non-solid style.
    /// </summary>
    public bool NeedsCustomBorderRendering =>
        IsCustomStyle(TopStyle) ||
        IsCustomStyle(LeftStyle) ||
        IsCustomStyle(RightStyle) ||
        IsCustomStyle(BottomStyle);

    /// <summary>
    /// Gets whether a non-default shading pattern is present.
    /// </summary>
    public bool HasShadingPattern => ShadingPattern is > 0 and < 10000;

    /// <summary>
    /// Gets whether any block decoration data is present.
    /// </summary>
    public bool IsEnabled => NeedsCustomBorderRendering || HasShadingPattern
                          || TopColorArgb is not null || LeftColorArgb is not null
                            || RightColorArgb is not null || BottomColorArgb is not null;
    /// <summary>
    /// None and Solid are left to standard border drawing; any other style needs custom drawing.
    /// </summary>
    static bool IsCustomStyle(BorderLineStyle style)
        => style != BorderLineStyle.None && style != BorderLineStyle.Solid;
}
