using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// Converts between WordprocessingML properties and the document model's formatting. Lengths in
/// the model are device-independent pixels (96 per inch); WordprocessingML uses twips (1440 per
/// inch), half-points for font sizes and EMUs (914400 per inch) for drawings. Colours are ARGB in
/// the model and RRGGBB hex in the file.
/// </summary>
internal static class DocxFormatConverter
{
    private const double TwipsPerDip = 15d;
    private const double EmuPerDip = 9525d;
    private const string ListPaddingAttributeName = "list-padding";
    private const string ExtensionNamespaceUri = "urn:avalonia:docx";
    private const string ExtensionPrefix = "acd";

    // ── Units ────────────────────────────────────────────────────────────────

    /// <summary>
    /// Twips to model units (15 twips per unit, so 1440 twips, one inch, become 96).
    /// </summary>
    public static double TwipsToPoints(int twips) => twips / TwipsPerDip;

    public static double TwipsToPoints(long twips) => twips / TwipsPerDip;

    /// <summary>
    /// Model units to twips, rounded to the nearest twip.
    /// </summary>
    public static int ToTwips(double value)
    {
        if (double.IsNaN(value) || double.IsInfinity(value))
            return 0;
        return (int)Math.Round(value * TwipsPerDip, MidpointRounding.AwayFromZero);
    }

    public static double FromEmu(long emu) => emu / EmuPerDip;

    public static long ToEmu(double value) =>
        double.IsFinite(value) ? (long)Math.Round(value * EmuPerDip, MidpointRounding.AwayFromZero) : 0L;

    /// <summary>
    /// Half-points to model units: 24 half-points (12 pt) become 16.
    /// </summary>
    private static double HalfPointsToSize(int halfPoints) => halfPoints / 2d * 96d / 72d;

    private static int SizeToHalfPoints(double size) =>
        (int)Math.Round(size * 72d / 96d * 2d, MidpointRounding.AwayFromZero);

    private static int? ParseInt(string? value) =>
        value is not null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
            ? result
            : null;

    private static bool IsOn(W.OnOffType? element) => element is not null && (element.Val is null || element.Val.Value);

    private static bool? OnOff(W.OnOffType? element) => element is null ? null : element.Val is null || element.Val.Value;

    // ── Colours ──────────────────────────────────────────────────────────────

    /// <summary>
    /// Reads an RRGGBB value as opaque ARGB. "auto", an empty value or anything that is not six
    /// hex digits gives null.
    /// </summary>
    public static uint? ParseHexColor(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;
        var text = value.Trim();
        if (text.StartsWith('#'))
            text = text[1..];
        if (text.Length != 6 ||
            !uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
            return null;
        return 0xFF000000u | rgb;
    }

    /// <summary>
    /// Writes the colour part of an ARGB value as RRGGBB; the alpha is dropped.
    /// </summary>
    public static string ToHexColor(uint argb) =>
        (argb & 0x00FFFFFFu).ToString("X6", CultureInfo.InvariantCulture);

    private static readonly (string Name, uint Argb)[] s_highlightColors =
    [
        ("black", 0xFF000000u), ("blue", 0xFF0000FFu), ("cyan", 0xFF00FFFFu), ("green", 0xFF00FF00u),
        ("magenta", 0xFFFF00FFu), ("red", 0xFFFF0000u), ("yellow", 0xFFFFFF00u), ("white", 0xFFFFFFFFu),
        ("darkBlue", 0xFF000080u), ("darkCyan", 0xFF008080u), ("darkGreen", 0xFF008000u),
        ("darkMagenta", 0xFF800080u), ("darkRed", 0xFF800000u), ("darkYellow", 0xFF808000u),
        ("darkGray", 0xFF808080u), ("lightGray", 0xFFC0C0C0u),
    ];

    /// <summary>
    /// Maps a w:highlight colour name to ARGB; "none" and unknown names give false.
    /// </summary>
    public static bool TryParseHighlightColor(string? name, out uint argb)
    {
        foreach (var (colorName, value) in s_highlightColors)
        {
            if (string.Equals(colorName, name, StringComparison.OrdinalIgnoreCase))
            {
                argb = value;
                return true;
            }
        }

        argb = 0;
        return false;
    }

    // ── Footnote and list numbering ─────────────────────────────────────────

    public static FootnoteNumberFormat FromNumberFormatValues(W.NumberFormatValues? value)
    {
        if (value is not { } format)
            return FootnoteNumberFormat.Decimal;
        if (format == W.NumberFormatValues.LowerRoman)
            return FootnoteNumberFormat.LowerRoman;
        if (format == W.NumberFormatValues.UpperRoman)
            return FootnoteNumberFormat.UpperRoman;
        if (format == W.NumberFormatValues.LowerLetter)
            return FootnoteNumberFormat.LowerLatin;
        if (format == W.NumberFormatValues.UpperLetter)
            return FootnoteNumberFormat.UpperLatin;
        if (format == W.NumberFormatValues.Chicago)
            return FootnoteNumberFormat.Symbols;
        return FootnoteNumberFormat.Decimal;
    }

    public static W.NumberFormatValues ToFootnoteNumberFormatValues(FootnoteNumberFormat format) => format switch
    {
        FootnoteNumberFormat.LowerRoman => W.NumberFormatValues.LowerRoman,
        FootnoteNumberFormat.UpperRoman => W.NumberFormatValues.UpperRoman,
        FootnoteNumberFormat.LowerLatin => W.NumberFormatValues.LowerLetter,
        FootnoteNumberFormat.UpperLatin => W.NumberFormatValues.UpperLetter,
        FootnoteNumberFormat.Symbols => W.NumberFormatValues.Chicago,
        _ => W.NumberFormatValues.Decimal,
    };

    public static bool IsBulletMarker(TextMarkerStyle style) =>
        style is TextMarkerStyle.Disc or TextMarkerStyle.Circle or TextMarkerStyle.Square or TextMarkerStyle.Box;

    /// <summary>
    /// The bullet character as Word writes it, in the font <see cref="GetBulletFontNames"/> gives.
    /// </summary>
    public static string GetBulletSymbol(TextMarkerStyle style) => style switch
    {
        TextMarkerStyle.Circle => "o",
        TextMarkerStyle.Square => "\uF0A7",
        TextMarkerStyle.Box => "\uF071",
        _ => "\uF0B7",
    };

    public static (string Ascii, string HighAnsi) GetBulletFontNames(TextMarkerStyle style) => style switch
    {
        TextMarkerStyle.Circle => ("Courier New", "Courier New"),
        TextMarkerStyle.Square or TextMarkerStyle.Box => ("Wingdings", "Wingdings"),
        _ => ("Symbol", "Symbol"),
    };

    public static W.NumberFormatValues ToMarkerNumberFormat(TextMarkerStyle style) => style switch
    {
        TextMarkerStyle.LowerRoman => W.NumberFormatValues.LowerRoman,
        TextMarkerStyle.UpperRoman => W.NumberFormatValues.UpperRoman,
        TextMarkerStyle.LowerLatin => W.NumberFormatValues.LowerLetter,
        TextMarkerStyle.UpperLatin => W.NumberFormatValues.UpperLetter,
        TextMarkerStyle.None => W.NumberFormatValues.None,
        _ => W.NumberFormatValues.Decimal,
    };

    /// <summary>
    /// The marker of a numbering level: numbered formats map directly; a bullet is told by its
    /// character (Word's private-use Symbol/Wingdings characters or their Unicode look-alikes),
    /// with the symbol font name deciding between a Courier "o" circle and a letter.
    /// </summary>
    public static TextMarkerStyle ToTextMarkerStyle(W.NumberFormatValues? numberFormat, string? levelText, string? legacyToken)
    {
        if (numberFormat is { } format && format != W.NumberFormatValues.Bullet)
        {
            if (format == W.NumberFormatValues.LowerRoman)
                return TextMarkerStyle.LowerRoman;
            if (format == W.NumberFormatValues.UpperRoman)
                return TextMarkerStyle.UpperRoman;
            if (format == W.NumberFormatValues.LowerLetter)
                return TextMarkerStyle.LowerLatin;
            if (format == W.NumberFormatValues.UpperLetter)
                return TextMarkerStyle.UpperLatin;
            if (format == W.NumberFormatValues.None)
                return TextMarkerStyle.None;
            return TextMarkerStyle.Decimal;
        }

        switch (levelText)
        {
            case "o":
            case "\u25E6":
            case "\u25CB":
                return TextMarkerStyle.Circle;
            case "\uF0A7":
            case "\u25AA":
            case "\u25A0":
            case "\uF06E":
                return TextMarkerStyle.Square;
            case "\uF071":
            case "\u25A1":
            case "\u2610":
                return TextMarkerStyle.Box;
        }

        if (levelText is { Length: 1 } && string.Equals(legacyToken, "Courier New", StringComparison.OrdinalIgnoreCase))
            return TextMarkerStyle.Circle;

        return TextMarkerStyle.Disc;
    }

    // ── Runs ─────────────────────────────────────────────────────────────────

    /// <summary>
    /// The run's direct formatting, plus what the model cannot hold (a named highlight, language,
    /// kerning) as metadata, or null when there is none.
    /// </summary>
    public static (InlineFormatting Formatting, TextElementFormatting ElementFormatting, RunMetadata? Metadata) ParseRunProperties(
        W.RunProperties? properties, FontResolver? fonts)
    {
        if (properties is null)
            return (default, default, null);

        var (formatting, element) = ReadRunChildren(properties, fonts);
        var highlight = properties.Highlight?.Val?.InnerText;
        var language = properties.Languages?.Val?.Value;
        var kerning = properties.Kern?.Val?.Value is { } kern ? (int)kern : (int?)null;
        RunMetadata? metadata = highlight is not null || language is not null || kerning is not null
            ? new RunMetadata { HighlightColor = highlight, Language = language, Kerning = kerning }
            : null;
        return (formatting, element, metadata);
    }

    /// <summary>
    /// The text formatting of a paragraph mark's run properties.
    /// </summary>
    public static TextElementFormatting ToTextElementFormatting(OpenXmlCompositeElement? properties, FontResolver? fonts) =>
        properties is null ? default : ReadRunChildren(properties, fonts).Element;

    private static (InlineFormatting Formatting, TextElementFormatting Element) ReadRunChildren(
        OpenXmlCompositeElement properties, FontResolver? fonts)
    {
        var formatting = new InlineFormatting();
        var element = new TextElementFormatting();

        if (properties.GetFirstChild<W.Bold>() is { } bold)
            element.FontWeight = IsOn(bold) ? FontWeight.Bold : FontWeight.Normal;
        if (properties.GetFirstChild<W.Italic>() is { } italic)
            element.FontStyle = IsOn(italic) ? FontStyle.Italic : FontStyle.Normal;

        TextDecorationFlags? decorations = null;
        if (properties.GetFirstChild<W.Underline>() is { Val: { } underlineValue })
        {
            var style = ToUnderlineStyle(underlineValue.Value);
            if (style != UnderlineStyle.None)
            {
                decorations = TextDecorationFlags.Underline;
                if (style != UnderlineStyle.Single)
                    formatting.UnderlineStyle = style;
            }
            else
            {
                decorations = TextDecorationFlags.None;
            }
        }

        if (properties.GetFirstChild<W.Strike>() is { } strike)
        {
            decorations = IsOn(strike)
                ? (decorations ?? TextDecorationFlags.None) | TextDecorationFlags.Strikethrough
                : decorations ?? TextDecorationFlags.None;
        }

        formatting.TextDecorations = decorations;

        if (properties.GetFirstChild<W.VerticalTextAlignment>()?.Val?.Value is { } position)
        {
            if (position == W.VerticalPositionValues.Superscript)
                formatting.IsSuperscript = true;
            else if (position == W.VerticalPositionValues.Subscript)
                formatting.IsSubscript = true;
        }

        if (ParseHexColor(properties.GetFirstChild<W.Color>()?.Val?.Value) is { } foreground)
            element.ForegroundArgb = foreground;

        var highlightName = properties.GetFirstChild<W.Highlight>()?.Val?.InnerText;
        if (highlightName is not null && TryParseHighlightColor(highlightName, out var highlight))
            element.BackgroundArgb = highlight;
        else if (ParseHexColor(properties.GetFirstChild<W.Shading>()?.Fill?.Value) is { } fill)
            element.BackgroundArgb = fill;

        if (ParseInt(properties.GetFirstChild<W.FontSize>()?.Val?.Value) is { } halfPoints && halfPoints > 0)
            element.FontSize = HalfPointsToSize(halfPoints);

        if (FontResolver.ResolveFontName(properties.GetFirstChild<W.RunFonts>(), fonts) is { } family)
            element.FontFamily = family;

        if (properties.GetFirstChild<W.Spacing>()?.Val?.Value is { } spacing)
            element.LetterSpacing = TwipsToPoints(spacing);

        return (formatting, element);
    }

    private static UnderlineStyle ToUnderlineStyle(W.UnderlineValues value)
    {
        if (value == W.UnderlineValues.None)
            return UnderlineStyle.None;
        if (value == W.UnderlineValues.Double)
            return UnderlineStyle.Double;
        if (value == W.UnderlineValues.Dotted || value == W.UnderlineValues.DottedHeavy)
            return UnderlineStyle.Dotted;
        if (value == W.UnderlineValues.Dash || value == W.UnderlineValues.DashedHeavy ||
            value == W.UnderlineValues.DashLong || value == W.UnderlineValues.DashLongHeavy)
            return UnderlineStyle.Dashed;
        if (value == W.UnderlineValues.DotDash || value == W.UnderlineValues.DashDotHeavy)
            return UnderlineStyle.DashDot;
        if (value == W.UnderlineValues.DotDotDash || value == W.UnderlineValues.DashDotDotHeavy)
            return UnderlineStyle.DashDotDot;
        if (value == W.UnderlineValues.Thick)
            return UnderlineStyle.Thick;
        if (value == W.UnderlineValues.Wave || value == W.UnderlineValues.WavyDouble || value == W.UnderlineValues.WavyHeavy)
            return UnderlineStyle.Wave;
        if (value == W.UnderlineValues.Words)
            return UnderlineStyle.Word;
        return UnderlineStyle.Single;
    }

    private static W.UnderlineValues ToUnderlineValues(UnderlineStyle? style) => style switch
    {
        UnderlineStyle.Double => W.UnderlineValues.Double,
        UnderlineStyle.Dotted => W.UnderlineValues.Dotted,
        UnderlineStyle.Dashed => W.UnderlineValues.Dash,
        UnderlineStyle.DashDot => W.UnderlineValues.DotDash,
        UnderlineStyle.DashDotDot => W.UnderlineValues.DotDotDash,
        UnderlineStyle.Thick => W.UnderlineValues.Thick,
        UnderlineStyle.Wave => W.UnderlineValues.Wave,
        UnderlineStyle.Word => W.UnderlineValues.Words,
        _ => W.UnderlineValues.Single,
    };

    /// <summary>
    /// The formatting of a resolved run style (the style chain with the direct properties merged).
    /// </summary>
    public static (InlineFormatting Formatting, TextElementFormatting ElementFormatting) CreateInlineFormatting(StyleResolver.RunStyle style)
    {
        var formatting = new InlineFormatting();
        var element = new TextElementFormatting();
        if (style.Bold is { } bold)
            element.FontWeight = bold ? FontWeight.Bold : FontWeight.Normal;
        if (style.Italic is { } italic)
            element.FontStyle = italic ? FontStyle.Italic : FontStyle.Normal;

        TextDecorationFlags? decorations = null;
        if (style.Underline is { } underline)
        {
            decorations = underline ? TextDecorationFlags.Underline : TextDecorationFlags.None;
            if (underline && style.UnderlineStyle is { } underlineName &&
                !string.Equals(underlineName, "single", StringComparison.OrdinalIgnoreCase))
            {
                var parsed = ToUnderlineStyle(new W.UnderlineValues(underlineName));
                if (parsed != UnderlineStyle.Single && parsed != UnderlineStyle.None)
                    formatting.UnderlineStyle = parsed;
            }
        }

        if (style.Strike is { } strike)
        {
            decorations = strike
                ? (decorations ?? TextDecorationFlags.None) | TextDecorationFlags.Strikethrough
                : decorations ?? TextDecorationFlags.None;
        }

        formatting.TextDecorations = decorations;
        if (string.Equals(style.VerticalAlignment, "superscript", StringComparison.OrdinalIgnoreCase))
            formatting.IsSuperscript = true;
        else if (string.Equals(style.VerticalAlignment, "subscript", StringComparison.OrdinalIgnoreCase))
            formatting.IsSubscript = true;

        if (ParseHexColor(style.Color) is { } color)
            element.ForegroundArgb = color;
        if (style.Highlight is { } highlight)
            element.BackgroundArgb = highlight;
        if (style.FontSize is { } halfPoints && halfPoints > 0)
            element.FontSize = HalfPointsToSize(halfPoints);
        if (!string.IsNullOrEmpty(style.FontFamily))
            element.FontFamily = style.FontFamily;
        if (style.Spacing is { } spacing)
            element.LetterSpacing = TwipsToPoints(spacing);
        return (formatting, element);
    }

    /// <summary>
    /// Field by field, a value set in <paramref name="direct"/> wins over the style's.
    /// </summary>
    public static InlineFormatting MergeInlineFormatting(InlineFormatting direct, InlineFormatting style)
    {
        var result = style;
        if (direct.TextDecorations.HasValue)
            result.TextDecorations = direct.TextDecorations;
        if (direct.UnderlineStyle.HasValue)
            result.UnderlineStyle = direct.UnderlineStyle;
        if (direct.BaselineAlignment.HasValue)
            result.BaselineAlignment = direct.BaselineAlignment;
        if (direct.IsSuperscript || direct.IsSubscript)
        {
            result.IsSuperscript = direct.IsSuperscript;
            result.IsSubscript = direct.IsSubscript;
        }

        if (result.TextDecorations == TextDecorationFlags.None)
            result.TextDecorations = null;
        return result;
    }

    public static TextElementFormatting MergeTextElementFormatting(TextElementFormatting direct, TextElementFormatting style)
    {
        var result = style;
        if (direct.FontWeight.HasValue)
            result.FontWeight = direct.FontWeight;
        if (direct.FontStyle.HasValue)
            result.FontStyle = direct.FontStyle;
        if (direct.FontStretch.HasValue)
            result.FontStretch = direct.FontStretch;
        if (direct.FontSize.HasValue)
            result.FontSize = direct.FontSize;
        if (direct.FontFamily is not null)
            result.FontFamily = direct.FontFamily;
        if (direct.ForegroundArgb.HasValue)
            result.ForegroundArgb = direct.ForegroundArgb;
        if (direct.BackgroundArgb.HasValue)
            result.BackgroundArgb = direct.BackgroundArgb;
        if (direct.LetterSpacing.HasValue)
            result.LetterSpacing = direct.LetterSpacing;
        if (direct.FontFeatures is not null)
            result.FontFeatures = direct.FontFeatures;

        // Normal weight and style are what an unformatted run has anyway.
        if (result.FontWeight == FontWeight.Normal)
            result.FontWeight = null;
        if (result.FontStyle == FontStyle.Normal)
            result.FontStyle = null;
        return result;
    }

    /// <summary>
    /// Run properties for the model's formatting: bold, italic, strike, colour, letter spacing,
    /// kerning, size, highlight (by name from the metadata) or shading, underline, vertical
    /// position and language, in schema order.
    /// </summary>
    public static W.RunProperties CreateRunProperties(InlineFormatting formatting, TextElementFormatting element, RunMetadata? metadata)
    {
        var properties = new W.RunProperties();
        AppendRunChildren(properties, formatting, element, metadata);
        return properties;
    }

    /// <summary>
    /// The paragraph mark's run properties for an empty paragraph, or null when it has no text
    /// formatting.
    /// </summary>
    public static W.ParagraphMarkRunProperties? CreateParagraphMarkRunProperties(TextElementFormatting element)
    {
        var properties = new W.ParagraphMarkRunProperties();
        AppendRunChildren(properties, default, element, null);
        return properties.HasChildren ? properties : null;
    }

    private static void AppendRunChildren(OpenXmlCompositeElement target, InlineFormatting formatting, TextElementFormatting element, RunMetadata? metadata)
    {
        if (element.FontFamily is { Length: > 0 } family)
            target.Append(new W.RunFonts { Ascii = family, HighAnsi = family, ComplexScript = family });
        if (element.FontWeight is { } weight)
            target.Append(new W.Bold { Val = OnOffValue.FromBoolean(weight >= FontWeight.SemiBold) });
        if (element.FontStyle is { } fontStyle)
            target.Append(new W.Italic { Val = OnOffValue.FromBoolean(fontStyle != FontStyle.Normal) });
        if (formatting.TextDecorations is { } strikeFlags && (strikeFlags & TextDecorationFlags.Strikethrough) != 0)
            target.Append(new W.Strike());
        if (element.ForegroundArgb is { } foreground)
            target.Append(new W.Color { Val = ToHexColor(foreground) });
        if (element.LetterSpacing is { } letterSpacing && letterSpacing != 0)
            target.Append(new W.Spacing { Val = ToTwips(letterSpacing) });
        if (metadata?.Kerning is { } kerning)
            target.Append(new W.Kern { Val = (uint)Math.Max(0, kerning) });
        if (element.FontSize is { } size && size > 0)
        {
            var halfPoints = SizeToHalfPoints(size).ToString(CultureInfo.InvariantCulture);
            target.Append(new W.FontSize { Val = halfPoints });
            target.Append(new W.FontSizeComplexScript { Val = halfPoints });
        }

        if (element.BackgroundArgb is { } background)
        {
            // The named highlight read from the file is written back when it still matches.
            if (metadata?.HighlightColor is { } highlightName &&
                TryParseHighlightColor(highlightName, out var highlightArgb) && highlightArgb == background)
                target.Append(new W.Highlight { Val = new W.HighlightColorValues(highlightName) });
            else
                target.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = ToHexColor(background) });
        }

        if (formatting.TextDecorations is { } underlineFlags && (underlineFlags & TextDecorationFlags.Underline) != 0)
            target.Append(new W.Underline { Val = ToUnderlineValues(formatting.UnderlineStyle) });
        if (formatting.IsSuperscript || formatting.BaselineAlignment == BaselineAlignment.Superscript)
            target.Append(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Superscript });
        else if (formatting.IsSubscript || formatting.BaselineAlignment == BaselineAlignment.Subscript)
            target.Append(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Subscript });
        if (metadata?.Language is { } language)
            target.Append(new W.Languages { Val = language });
    }

    // ── Paragraphs ───────────────────────────────────────────────────────────

    /// <summary>
    /// The paragraph's direct formatting: alignment, indents and spacing as margins, the first-line
    /// indent, exact or minimum line height, keep and break flags, direction; the shading as
    /// text background; and what the model cannot hold as metadata.
    /// </summary>
    public static (BlockFormatting Block, TextElementFormatting Element, ParagraphFormatMetadata? Metadata) ParseBlockFormatting(
        W.ParagraphProperties? properties)
    {
        if (properties is null)
            return (default, default, null);

        var block = new BlockFormatting();
        var element = new TextElementFormatting();

        if (ToTextAlignment(properties.Justification?.Val?.InnerText) is { } alignment)
            block.TextAlignment = alignment;

        var spacing = properties.SpacingBetweenLines;
        var indentation = properties.Indentation;
        var before = ParseInt(spacing?.Before?.Value);
        var after = ParseInt(spacing?.After?.Value);
        var left = ParseInt(indentation?.Left?.Value ?? indentation?.Start?.Value);
        var right = ParseInt(indentation?.Right?.Value ?? indentation?.End?.Value);
        if (before.HasValue || after.HasValue || left.HasValue || right.HasValue)
        {
            block.Margin = new Thickness(
                TwipsToPoints(left ?? 0), TwipsToPoints(before ?? 0),
                TwipsToPoints(right ?? 0), TwipsToPoints(after ?? 0));
        }

        if (ParseInt(indentation?.FirstLine?.Value) is { } firstLine)
            block.TextIndent = TwipsToPoints(firstLine);
        else if (ParseInt(indentation?.Hanging?.Value) is { } hanging)
            block.TextIndent = -TwipsToPoints(hanging);

        var line = ParseInt(spacing?.Line?.Value);
        var lineRule = spacing?.LineRule?.InnerText;
        if (line is > 0 && lineRule is "exact" or "atLeast")
            block.LineHeight = TwipsToPoints(line.Value);

        if (OnOff(properties.KeepNext) is { } keepNext)
            block.KeepWithNext = keepNext;
        if (OnOff(properties.KeepLines) is { } keepLines)
            block.KeepTogether = keepLines;
        if (OnOff(properties.PageBreakBefore) is { } pageBreakBefore)
            block.PageBreakBefore = pageBreakBefore;
        if (OnOff(properties.WidowControl) is { } widowControl)
            block.WidowControl = widowControl;
        if (OnOff(properties.BiDi) is true)
            block.FlowDirection = FlowDirection.RightToLeft;

        var shadingFill = properties.Shading?.Fill?.Value;
        if (ParseHexColor(shadingFill) is { } background)
            element.BackgroundArgb = background;

        var metadata = new ParagraphFormatMetadata
        {
            StyleId = properties.ParagraphStyleId?.Val?.Value,
            SpacingBeforeLines = spacing?.BeforeLines?.Value,
            SpacingAfterLines = spacing?.AfterLines?.Value,
            SpacingBeforeTwips = before,
            SpacingAfterTwips = after,
            LineSpacingRule = line.HasValue ? lineRule ?? "auto" : null,
            LineSpacingTwips = line,
            BeforeAutospacing = spacing?.BeforeAutoSpacing is { } beforeAuto ? beforeAuto.Value : null,
            AfterAutospacing = spacing?.AfterAutoSpacing is { } afterAuto ? afterAuto.Value : null,
            ContextualSpacing = OnOff(properties.ContextualSpacing),
            SuppressAutoHyphens = OnOff(properties.SuppressAutoHyphens),
            MirrorIndents = OnOff(properties.MirrorIndents),
            SnapToGrid = OnOff(properties.SnapToGrid),
            OutlineLevel = properties.OutlineLevel?.Val?.Value,
            AdjustRightIndent = OnOff(properties.AdjustRightIndent),
            SuppressLineNumbers = OnOff(properties.SuppressLineNumbers),
            ShadingFill = shadingFill,
            LeftIndentChars = indentation?.LeftChars?.Value ?? indentation?.StartCharacters?.Value,
            RightIndentChars = indentation?.RightChars?.Value ?? indentation?.EndCharacters?.Value,
            FirstLineIndentChars = indentation?.FirstLineChars?.Value,
            HangingIndentChars = indentation?.HangingChars?.Value,
            LeftMargin = left,
            RightMargin = right,
        };
        return (block, element, metadata);
    }

    private static TextAlignment? ToTextAlignment(string? justification) => justification switch
    {
        "left" or "start" => TextAlignment.Left,
        "center" => TextAlignment.Center,
        "right" or "end" => TextAlignment.Right,
        "both" or "distribute" => TextAlignment.Justify,
        _ => null,
    };

    /// <summary>
    /// The formatting of a resolved paragraph style; the metadata keeps its line rule and
    /// contextual spacing.
    /// </summary>
    public static (BlockFormatting Block, TextElementFormatting Element, ParagraphFormatMetadata? Metadata) CreateBlockFormatting(
        StyleResolver.ParagraphStyle style)
    {
        var block = new BlockFormatting();
        var element = new TextElementFormatting();
        if (ToTextAlignment(style.Alignment) is { } alignment)
            block.TextAlignment = alignment;
        if (style.SpacingBefore.HasValue || style.SpacingAfter.HasValue || style.IndentLeft.HasValue || style.IndentRight.HasValue)
        {
            block.Margin = new Thickness(
                TwipsToPoints(style.IndentLeft ?? 0), TwipsToPoints(style.SpacingBefore ?? 0),
                TwipsToPoints(style.IndentRight ?? 0), TwipsToPoints(style.SpacingAfter ?? 0));
        }

        if (style.FirstLineIndent is { } firstLine)
            block.TextIndent = TwipsToPoints(firstLine);
        else if (style.HangingIndent is { } hanging)
            block.TextIndent = -TwipsToPoints(hanging);
        if (style.LineSpacing is > 0 && style.LineRule is "exact" or "atLeast")
            block.LineHeight = TwipsToPoints(style.LineSpacing.Value);
        block.KeepWithNext = style.KeepNext;
        block.KeepTogether = style.KeepLines;
        block.PageBreakBefore = style.PageBreakBefore;
        block.WidowControl = style.WidowControl;
        if (ParseHexColor(style.Shading?.Fill?.Value) is { } background)
            element.BackgroundArgb = background;

        ParagraphFormatMetadata? metadata = style.LineRule is not null || style.ContextualSpacing.HasValue
            ? new ParagraphFormatMetadata
            {
                LineSpacingRule = style.LineRule,
                LineSpacingTwips = style.LineSpacing,
                ContextualSpacing = style.ContextualSpacing,
            }
            : null;
        return (block, element, metadata);
    }

    /// <summary>
    /// Direct paragraph values win over the style's, field by field.
    /// </summary>
    public static ParagraphFormatMetadata? MergeParagraphOverrides(ParagraphFormatMetadata? direct, ParagraphFormatMetadata? style)
    {
        if (direct is null)
            return style;
        if (style is null)
            return direct;
        return new ParagraphFormatMetadata
        {
            StyleId = direct.StyleId ?? style.StyleId,
            SpacingBeforeLines = direct.SpacingBeforeLines ?? style.SpacingBeforeLines,
            SpacingAfterLines = direct.SpacingAfterLines ?? style.SpacingAfterLines,
            SpacingBeforeTwips = direct.SpacingBeforeTwips ?? style.SpacingBeforeTwips,
            SpacingAfterTwips = direct.SpacingAfterTwips ?? style.SpacingAfterTwips,
            LineSpacingRule = direct.LineSpacingRule ?? style.LineSpacingRule,
            LineSpacingTwips = direct.LineSpacingTwips ?? style.LineSpacingTwips,
            BeforeAutospacing = direct.BeforeAutospacing ?? style.BeforeAutospacing,
            AfterAutospacing = direct.AfterAutospacing ?? style.AfterAutospacing,
            ContextualSpacing = direct.ContextualSpacing ?? style.ContextualSpacing,
            SuppressAutoHyphens = direct.SuppressAutoHyphens ?? style.SuppressAutoHyphens,
            MirrorIndents = direct.MirrorIndents ?? style.MirrorIndents,
            SnapToGrid = direct.SnapToGrid ?? style.SnapToGrid,
            OutlineLevel = direct.OutlineLevel ?? style.OutlineLevel,
            AdjustRightIndent = direct.AdjustRightIndent ?? style.AdjustRightIndent,
            SuppressLineNumbers = direct.SuppressLineNumbers ?? style.SuppressLineNumbers,
            ShadingFill = direct.ShadingFill ?? style.ShadingFill,
            LeftIndentChars = direct.LeftIndentChars ?? style.LeftIndentChars,
            RightIndentChars = direct.RightIndentChars ?? style.RightIndentChars,
            FirstLineIndentChars = direct.FirstLineIndentChars ?? style.FirstLineIndentChars,
            HangingIndentChars = direct.HangingIndentChars ?? style.HangingIndentChars,
            LeftMargin = direct.LeftMargin ?? style.LeftMargin,
            RightMargin = direct.RightMargin ?? style.RightMargin,
        };
    }

    /// <summary>
    /// Direct block values win over the style's. A line rule of "auto" in the merged metadata
    /// leaves the line height to the text, so a fixed height from the style is dropped.
    /// </summary>
    public static BlockFormatting MergeBlockFormatting(BlockFormatting direct, BlockFormatting style, ParagraphFormatMetadata? metadata)
    {
        var result = style;
        if (direct.TextAlignment.HasValue) result.TextAlignment = direct.TextAlignment;
        if (direct.LineHeight.HasValue) result.LineHeight = direct.LineHeight;
        if (direct.TextIndent.HasValue) result.TextIndent = direct.TextIndent;
        if (direct.Margin.HasValue) result.Margin = direct.Margin;
        if (direct.Padding.HasValue) result.Padding = direct.Padding;
        if (direct.BorderThickness.HasValue) result.BorderThickness = direct.BorderThickness;
        if (direct.BorderBrushArgb.HasValue) result.BorderBrushArgb = direct.BorderBrushArgb;
        if (direct.FlowDirection.HasValue) result.FlowDirection = direct.FlowDirection;
        if (direct.TabStopPositions is not null) result.TabStopPositions = direct.TabStopPositions;
        if (direct.PageBreakBefore.HasValue) result.PageBreakBefore = direct.PageBreakBefore;
        if (direct.KeepTogether.HasValue) result.KeepTogether = direct.KeepTogether;
        if (direct.KeepWithNext.HasValue) result.KeepWithNext = direct.KeepWithNext;
        if (direct.WidowControl.HasValue) result.WidowControl = direct.WidowControl;
        if (metadata?.LineSpacingRule == "auto" && !direct.LineHeight.HasValue)
            result.LineHeight = null;
        return result;
    }

    /// <summary>
    /// Paragraph properties for a block: the style id and the values kept in the metadata, the
    /// keep and break flags, shading, direction, spacing, indentation and alignment.
    /// </summary>
    public static W.ParagraphProperties CreateParagraphProperties(
        BlockFormatting block, TextElementFormatting element, ParagraphFormatMetadata? metadata, DocumentSerializerOptions? options)
    {
        var properties = new W.ParagraphProperties();
        if (metadata?.StyleId is { } styleId)
            properties.ParagraphStyleId = new W.ParagraphStyleId { Val = styleId };
        if (block.KeepWithNext is true)
            properties.KeepNext = new W.KeepNext();
        if (block.KeepTogether is true)
            properties.KeepLines = new W.KeepLines();
        if (block.PageBreakBefore is true)
            properties.PageBreakBefore = new W.PageBreakBefore();
        if (block.WidowControl is { } widowControl)
            properties.WidowControl = new W.WidowControl { Val = OnOffValue.FromBoolean(widowControl) };
        if (metadata?.SuppressLineNumbers is true)
            properties.SuppressLineNumbers = new W.SuppressLineNumbers();
        if (element.BackgroundArgb is { } background)
            properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = ToHexColor(background) };
        else if (metadata?.ShadingFill is { } fill)
            properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = fill };
        if (metadata?.SuppressAutoHyphens is true)
            properties.SuppressAutoHyphens = new W.SuppressAutoHyphens();
        if (block.FlowDirection == FlowDirection.RightToLeft)
            properties.BiDi = new W.BiDi();
        if (metadata?.AdjustRightIndent is { } adjustRightIndent)
            properties.AdjustRightIndent = new W.AdjustRightIndent { Val = OnOffValue.FromBoolean(adjustRightIndent) };
        if (metadata?.SnapToGrid is { } snapToGrid)
            properties.SnapToGrid = new W.SnapToGrid { Val = OnOffValue.FromBoolean(snapToGrid) };

        var spacing = new W.SpacingBetweenLines();
        var margin = block.Margin;
        if (margin is { } m)
        {
            spacing.Before = ToTwips(m.Top).ToString(CultureInfo.InvariantCulture);
            spacing.After = ToTwips(m.Bottom).ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            if (metadata?.SpacingBeforeTwips is { } beforeTwips)
                spacing.Before = beforeTwips.ToString(CultureInfo.InvariantCulture);
            if (metadata?.SpacingAfterTwips is { } afterTwips)
                spacing.After = afterTwips.ToString(CultureInfo.InvariantCulture);
        }

        if (metadata?.SpacingBeforeLines is { } beforeLines)
            spacing.BeforeLines = beforeLines;
        if (metadata?.SpacingAfterLines is { } afterLines)
            spacing.AfterLines = afterLines;
        if (metadata?.BeforeAutospacing is { } beforeAuto)
            spacing.BeforeAutoSpacing = OnOffValue.FromBoolean(beforeAuto);
        if (metadata?.AfterAutospacing is { } afterAuto)
            spacing.AfterAutoSpacing = OnOffValue.FromBoolean(afterAuto);
        if (block.LineHeight is { } lineHeight && double.IsFinite(lineHeight) && lineHeight > 0)
        {
            spacing.Line = ToTwips(lineHeight).ToString(CultureInfo.InvariantCulture);
            spacing.LineRule = metadata?.LineSpacingRule == "atLeast" ? W.LineSpacingRuleValues.AtLeast : W.LineSpacingRuleValues.Exact;
        }
        else if (metadata?.LineSpacingTwips is { } lineTwips && metadata.LineSpacingRule is "auto" or null)
        {
            spacing.Line = lineTwips.ToString(CultureInfo.InvariantCulture);
            spacing.LineRule = W.LineSpacingRuleValues.Auto;
        }

        if (spacing.HasAttributes)
            properties.SpacingBetweenLines = spacing;

        var indentation = new W.Indentation();
        if (margin is { } im)
        {
            if (ToTwips(im.Left) != 0)
                indentation.Left = ToTwips(im.Left).ToString(CultureInfo.InvariantCulture);
            if (ToTwips(im.Right) != 0)
                indentation.Right = ToTwips(im.Right).ToString(CultureInfo.InvariantCulture);
        }

        if (block.TextIndent is { } textIndent && ToTwips(textIndent) != 0)
        {
            if (textIndent > 0)
                indentation.FirstLine = ToTwips(textIndent).ToString(CultureInfo.InvariantCulture);
            else
                indentation.Hanging = ToTwips(-textIndent).ToString(CultureInfo.InvariantCulture);
        }

        if (metadata?.LeftIndentChars is { } leftChars)
            indentation.LeftChars = leftChars;
        if (metadata?.RightIndentChars is { } rightChars)
            indentation.RightChars = rightChars;
        if (metadata?.FirstLineIndentChars is { } firstLineChars)
            indentation.FirstLineChars = firstLineChars;
        if (metadata?.HangingIndentChars is { } hangingChars)
            indentation.HangingChars = hangingChars;
        if (indentation.HasAttributes)
            properties.Indentation = indentation;

        if (metadata?.ContextualSpacing is true)
            properties.ContextualSpacing = new W.ContextualSpacing();
        if (metadata?.MirrorIndents is true)
            properties.MirrorIndents = new W.MirrorIndents();

        var justification = block.TextAlignment switch
        {
            TextAlignment.Center => W.JustificationValues.Center,
            TextAlignment.Right => W.JustificationValues.Right,
            TextAlignment.Justify => W.JustificationValues.Both,
            TextAlignment.Left => W.JustificationValues.Left,
            _ => (W.JustificationValues?)null,
        };
        if (justification is { } jc)
            properties.Justification = new W.Justification { Val = jc };
        if (metadata?.OutlineLevel is { } outlineLevel)
            properties.OutlineLevel = new W.OutlineLevel { Val = outlineLevel };
        return properties;
    }

    // ── List padding, kept in the extension namespace ───────────────────────

    /// <summary>
    /// Puts a list's own padding on its first paragraph as acd:list-padding="left,top,right,bottom";
    /// only exports that keep padding write it.
    /// </summary>
    public static void WriteListPaddingAttribute(W.ParagraphProperties properties, BlockFormatting listFormatting, DocumentSerializerOptions? options)
    {
        if (listFormatting.Padding is not { } padding || options is { PreservePadding: false })
            return;
        var value = string.Join(",",
            padding.Left.ToString("R", CultureInfo.InvariantCulture),
            padding.Top.ToString("R", CultureInfo.InvariantCulture),
            padding.Right.ToString("R", CultureInfo.InvariantCulture),
            padding.Bottom.ToString("R", CultureInfo.InvariantCulture));
        properties.SetAttribute(new OpenXmlAttribute(ExtensionPrefix, ListPaddingAttributeName, ExtensionNamespaceUri, value));
    }

    public static Thickness? ReadListPaddingAttribute(W.ParagraphProperties properties)
    {
        foreach (var attribute in properties.GetAttributes())
        {
            if (attribute.NamespaceUri != ExtensionNamespaceUri || attribute.LocalName != ListPaddingAttributeName)
                continue;
            var parts = attribute.Value?.Split(',');
            if (parts is not { Length: 4 })
                return null;
            var values = new double[4];
            for (var i = 0; i < 4; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return null;
            }

            return new Thickness(values[0], values[1], values[2], values[3]);
        }

        return null;
    }
}
