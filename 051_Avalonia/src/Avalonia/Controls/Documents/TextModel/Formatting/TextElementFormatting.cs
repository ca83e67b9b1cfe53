using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public readonly record struct TextElementFormatting
{
    /// <summary>
    /// Every property is nullable, and null means unset. Default has every property unset.
    /// </summary>
    public FontWeight? FontWeight { get; init; }
    public FontStyle? FontStyle { get; init; }
    public FontStretch? FontStretch { get; init; }
    public double? FontSize { get; init; }
    public string? FontFamily { get; init; }
    public uint? ForegroundArgb { get; init; }
    public uint? BackgroundArgb { get; init; }
    public double? LetterSpacing { get; init; }
    public FontFeature[]? FontFeatures { get; init; }

    public bool HasForeground => ForegroundArgb.HasValue;
    public bool HasBackground => BackgroundArgb.HasValue;

    /// <summary>
    /// Converts the packed ARGB value, for example 0xFF0000FF to opaque blue. Null when no
    /// foreground is stored.
    /// </summary>
    public Color? ForegroundColor =>
        ForegroundArgb.HasValue ? Color.FromUInt32(ForegroundArgb.Value) : null;

    public Color? BackgroundColor =>
        BackgroundArgb.HasValue ? Color.FromUInt32(BackgroundArgb.Value) : null;

    public static TextElementFormatting Default { get; } = new();
}
#pragma warning restore CA1815
