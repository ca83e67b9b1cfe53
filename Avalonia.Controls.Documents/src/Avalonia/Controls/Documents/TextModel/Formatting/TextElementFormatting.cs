/*
 * Character formatting in which every value is nullable, so null means not set rather than a
 * default. Colours are stored as packed ARGB integers and turned into Color only when read.
 */
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public record struct TextElementFormatting
{
    public FontWeight? FontWeight { get; set; }
    public FontStyle? FontStyle { get; set; }
    public FontStretch? FontStretch { get; set; }
    public double? FontSize { get; set; }
    public string? FontFamily { get; set; }
    public uint? ForegroundArgb { get; set; }
    public uint? BackgroundArgb { get; set; }
    public double? LetterSpacing { get; set; }
    public FontFeature[]? FontFeatures { get; set; }

    /// <summary>
    /// These only check whether a value is set, so a stored zero still counts as set.
    /// </summary>
    public bool HasForeground => ForegroundArgb.HasValue;
    public bool HasBackground => BackgroundArgb.HasValue;

    /// <summary>
    /// Built with Color.FromUInt32 on each read, and null when no ARGB value is set.
    /// </summary>
    public Color? ForegroundColor =>
        ForegroundArgb.HasValue ? Color.FromUInt32(ForegroundArgb.Value) : null;

    public Color? BackgroundColor =>
        BackgroundArgb.HasValue ? Color.FromUInt32(BackgroundArgb.Value) : null;

    public static TextElementFormatting Default { get; } = new();
}
#pragma warning restore CA1815
