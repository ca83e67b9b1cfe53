using System.Collections.Generic;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;

/// <summary>
/// The formatting inherited down the snapshot tree while a document is laid out. It is a value:
/// a copy that is pushed onto leaves the original as it was.
/// </summary>
internal struct LayoutContext
{
    private TextElementFormatting _element;
    private uint? _background;
    private TextDecorationFlags? _decorations;
    private UnderlineStyle? _underlineStyle;
    private BaselineAlignment? _baselineAlignment;
    private bool _superscript;
    private bool _subscript;

    public readonly double? LetterSpacing => _element.LetterSpacing;

    /// <summary>Lays the formatting <paramref name="node"/> sets over the inherited one; the nearer node wins.</summary>
    public void Push(SnapshotNode node)
    {
        var format = node.TextElementFormatting;
        _element.FontWeight = format.FontWeight ?? _element.FontWeight;
        _element.FontStyle = format.FontStyle ?? _element.FontStyle;
        _element.FontStretch = format.FontStretch ?? _element.FontStretch;
        _element.FontSize = format.FontSize ?? _element.FontSize;
        _element.FontFamily = format.FontFamily ?? _element.FontFamily;
        _element.ForegroundArgb = format.ForegroundArgb ?? _element.ForegroundArgb;
        _element.LetterSpacing = format.LetterSpacing ?? _element.LetterSpacing;

        if (format.FontFeatures is { Length: > 0 })
            _element.FontFeatures = format.FontFeatures;

        // Only inline nodes carry a run background and decorations; blocks paint their background
        // as chrome.
        if (node is InlineSnapshotNode inline)
        {
            _background = format.BackgroundArgb ?? _background;
            var inlineFormat = inline.InlineFormatting;
            _decorations = inlineFormat.TextDecorations ?? _decorations;
            _underlineStyle = inlineFormat.UnderlineStyle ?? _underlineStyle;
            _baselineAlignment = inlineFormat.BaselineAlignment ?? _baselineAlignment;
            _superscript |= inlineFormat.IsSuperscript;
            _subscript |= inlineFormat.IsSubscript;
        }
    }

    /// <summary>The run properties of the pushed formatting, with <paramref name="defaults"/> for what none sets.</summary>
    public readonly TextRunProperties Resolve(TextRunProperties defaults, ref Dictionary<uint, ImmutableSolidColorBrush>? brushCache)
    {
        var typeface = defaults.Typeface;

        if (_element.FontFamily != null || _element.FontWeight.HasValue || _element.FontStyle.HasValue || _element.FontStretch.HasValue)
        {
            typeface = new Typeface(
                _element.FontFamily != null ? new FontFamily(_element.FontFamily) : typeface.FontFamily,
                _element.FontStyle ?? typeface.Style,
                _element.FontWeight ?? typeface.Weight,
                _element.FontStretch ?? typeface.Stretch);
        }

        // Superscript wins over subscript, and both over an explicit baseline.
        var baseline = _superscript ? BaselineAlignment.Superscript
            : _subscript ? BaselineAlignment.Subscript
            : _baselineAlignment ?? defaults.BaselineAlignment;
        var size = _element.FontSize ?? defaults.FontRenderingEmSize;

        // Raised and lowered text is set at two thirds of its size.
        if (baseline is BaselineAlignment.Superscript or BaselineAlignment.Subscript)
            size *= NumberMarkerHelper.TwoThirdsRatio;

        var foreground = _element.ForegroundArgb is { } foregroundArgb
            ? TextDecorationCache.GetSolidBrush(foregroundArgb, ref brushCache)
            : defaults.ForegroundBrush;
        var background = _background is { } backgroundArgb
            ? TextDecorationCache.GetSolidBrush(backgroundArgb, ref brushCache)
            : defaults.BackgroundBrush;
        var decorations = _decorations is { } flags
            ? TextDecorationCache.GetStyledDecorations(flags, _underlineStyle)
            : defaults.TextDecorations;
        var features = _element.FontFeatures is { Length: > 0 } fontFeatures
            ? new FontFeatureCollection(fontFeatures)
            : defaults.FontFeatures;

        return new GenericTextRunProperties(typeface, size, decorations, foreground, background, baseline, null, features);
    }
}
