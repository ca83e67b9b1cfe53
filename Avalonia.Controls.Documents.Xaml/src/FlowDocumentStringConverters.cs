/*
 * Holds the element and attribute names of the document XAML format, plus paired converters that
 * turn property values into attribute text and back. The writer side calls the `...ToString`
 * methods and the reader side calls the matching `Parse...` methods, so each pair must agree on
 * spelling and order for a value to survive a round trip. Numbers use the invariant culture, and
 * colors are hex text. Most enum parsers map unknown text to a fixed default rather than failing.
 * `ParseDouble`, `ParseFontWeight` and the six- and eight-digit color forms can throw on malformed
 * text. The class keeps no mutable state of its own.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;
using Avalonia.Media;

/// <summary>
/// Element / attribute names and value-text converters used by the documents XAML reader and writer.
/// </summary>
internal static class FlowDocumentStringConverters
{
    // Namespace.
    internal const string AvaloniaNamespaceUri = "https://github.com/avaloniaui";

    // Element names.
    internal const string FlowDocument = "FlowDocument";
    /// <summary>
    /// Each constant is the literal element name as it appears in the markup, so renaming one
    /// changes the serialized format itself, not just a code identifier.
    /// </summary>
    internal const string Paragraph = "Paragraph";
    internal const string Section = "Section";
    internal const string List = "List";
    internal const string ListItem = "ListItem";
    internal const string Table = "Table";
    internal const string TableColumn = "TableColumn";
    internal const string TableRowGroup = "TableRowGroup";
    internal const string TableRow = "TableRow";
    internal const string TableCell = "TableCell";
    internal const string RichRun = "RichRun";
    internal const string RichSpan = "RichSpan";
    internal const string RichBold = "RichBold";
    internal const string RichItalic = "RichItalic";
    internal const string RichUnderline = "RichUnderline";
    internal const string RichSuperscript = "RichSuperscript";
    internal const string RichSubscript = "RichSubscript";
    internal const string RichHyperlink = "RichHyperlink";
    internal const string RichLineBreak = "RichLineBreak";
    internal const string RichPageBreak = "RichPageBreak";
    internal const string RichInlineUIContainer = "RichInlineUIContainer";
    internal const string BlockUIContainer = "BlockUIContainer";
    internal const string RichImage = "RichImage";
    internal const string Text = "Text";

    // Attribute names.
    internal const string NavigateUri = "NavigateUri";
    /// <summary>
    /// Plain attribute names, written exactly as they appear on elements in the markup.
    /// </summary>
    internal const string Width = "Width";
    internal const string Height = "Height";
    internal const string MimeType = "MimeType";
    internal const string AltText = "AltText";
    internal const string SourceUri = "SourceUri";
    internal const string MarkerStyle = "MarkerStyle";
    internal const string StartIndex = "StartIndex";
    internal const string ColumnSpan = "ColumnSpan";
    internal const string RowSpan = "RowSpan";
    internal const string InsideBorderWidth = "InsideBorderWidth";
    internal const string InsideBorderBrush = "InsideBorderBrush";
    internal const string MinHeight = "MinHeight";
    internal const string VerticalAlignment = "VerticalAlignment";
    internal const string TextAlignment = "TextAlignment";
    internal const string LineHeight = "LineHeight";
    internal const string TextIndent = "TextIndent";
    internal const string Margin = "Margin";
    internal const string Padding = "Padding";
    internal const string BorderThickness = "BorderThickness";
    internal const string BorderBrush = "BorderBrush";
    internal const string Background = "Background";
    internal const string FlowDirection = "FlowDirection";
    /// <summary>
    /// The dotted form follows XAML property-element syntax (owner type, dot, property), so it
    /// names a child element that carries a property value rather than an ordinary attribute.
    /// </summary>
    internal const string FlowDocumentPageBands = "FlowDocument.PageBands";
    internal const string PageBand = "PageBand";
    internal const string Name = "Name";
    internal const string Header = "Header";
    internal const string Footer = "Footer";
    internal const string FirstPageHeader = "FirstPageHeader";
    internal const string FirstPageFooter = "FirstPageFooter";
    internal const string Role = "Role";
    internal const string Rule = "Rule";

    // Document-composition elements / attributes.
    internal const string RichPageNumberField = "RichPageNumberField";
    /// <summary>
    /// Names for page-composition features; the break and keep flags are paired with block
    /// elements.
    /// </summary>
    internal const string Kind = "Kind";
    internal const string BreakPageBefore = "BreakPageBefore";
    internal const string KeepTogether = "KeepTogether";
    internal const string KeepWithNext = "KeepWithNext";
    internal const string WidowControl = "WidowControl";
    internal const string TabStopPositions = "TabStopPositions";

    // TextElement character-format attributes.
    internal const string FontFamily = "FontFamily";
    /// <summary>
    /// Character-format attribute names; their values go through the enum, color and double
    /// converters further down.
    /// </summary>
    internal const string FontSize = "FontSize";
    internal const string FontWeight = "FontWeight";
    internal const string FontStyle = "FontStyle";
    internal const string FontStretch = "FontStretch";
    internal const string Foreground = "Foreground";
    internal const string TextDecorations = "TextDecorations";
    internal const string UnderlineStyle = "UnderlineStyle";
    internal const string BaselineAlignment = "BaselineAlignment";
    internal const string LetterSpacing = "LetterSpacing";

    // FlowDocument page-geometry attributes.
    internal const string PagePadding = "PagePadding";
    /// <summary>
    /// Page geometry is stored as plain doubles via `DoubleToString`, and `PagePadding` as a
    /// thickness.
    /// </summary>
    internal const string PageWidth = "PageWidth";
    internal const string PageHeight = "PageHeight";

    // Footnotes (FlowDocument-level).
    internal const string FootnoteNumberFormat = "FootnoteNumberFormat";
    /// <summary>
    /// Another property-element name in dotted owner.property form, like `FlowDocument.PageBands`.
    /// </summary>
    internal const string FlowDocumentFootnotes = "FlowDocument.Footnotes";
    internal const string Footnote = "Footnote";
    internal const string RichFootnoteReference = "RichFootnoteReference";
    internal const string NoteId = "NoteId";
    internal const string Label = "Label";

    // ---- converters ----

    /// <summary>
    /// <see cref="Thickness"/> ⇄ text: CSS shorthand — one value (all sides), two (horizontal, vertical),
    /// or four (left, top, right, bottom), comma-separated.
    /// </summary>
    internal static string ThicknessToString(Thickness thickness)
    {
        // Picks the shortest form that still rebuilds the same value. When all four sides match,
        // only one number is written, for example a uniform 4 becomes "4".
        if (thickness.Left == thickness.Top && thickness.Left == thickness.Right
            && thickness.Left == thickness.Bottom)
        {
            return DoubleToString(thickness.Left);
        }

        // When the sides are symmetric, the horizontal then vertical value is written, for example
        // left/right 4 and top/bottom 2 become "4,2". `ParseThickness` feeds these two parts to
        // the (horizontal, vertical) constructor, so the order here must stay the same.
        if (thickness.Left == thickness.Right && thickness.Top == thickness.Bottom)
        {
            return DoubleToString(thickness.Left) + "," + DoubleToString(thickness.Top);
        }

        // Otherwise all four sides are written in left, top, right, bottom order, for example
        // "1,2,3,4", matching the four-argument constructor used when parsing.
        return DoubleToString(thickness.Left) + "," + DoubleToString(thickness.Top) + ","
            + DoubleToString(thickness.Right) + "," + DoubleToString(thickness.Bottom);
    }

    internal static Thickness ParseThickness(string text)
    {
        // Splitting is on commas only. Spaces around each number are removed by `ParseDouble`, so
        // "1, 2" parses the same as "1,2". Three parts or five or more produce the all-zero
        // default thickness without an error. Text must not be null, and an empty or non-numeric
        // part throws from `ParseDouble`.
        string[] parts = text.Split(',');
        return parts.Length switch
        {
            1 => new Thickness(ParseDouble(parts[0])),
            2 => new Thickness(ParseDouble(parts[0]), ParseDouble(parts[1])),
            4 => new Thickness(
                ParseDouble(parts[0]),
                ParseDouble(parts[1]),
                ParseDouble(parts[2]),
                ParseDouble(parts[3])),
            _ => default,
        };
    }

    /// <summary>
    /// ARGB color value ⇄ text: <c>#RRGGBB</c> when fully opaque, <c>#AARRGGBB</c> otherwise.
    /// Parsing accepts the <c>#RGB</c>/<c>#RRGGBB</c>/<c>#AARRGGBB</c> hex forms and falls back to opaque black.
    /// </summary>
    internal static string ColorToString(uint argb)
    {
        // Alpha sits in the top byte. For example, 0xFF336699 is opaque, so the alpha is masked
        // off and "#336699" is written, while 0x80336699 is written in full as "#80336699". Hex
        // digits come out uppercase and zero-padded to the fixed width.
        return (argb >> 24) == 0xFF
            ? "#" + (argb & 0x00FFFFFFu).ToString("X6", CultureInfo.InvariantCulture)
            : "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
    }

    internal static uint ParseColor(string text)
    {
        // Null or empty text gives opaque black instead of throwing.
        if (string.IsNullOrEmpty(text))
        {
            return 0xFF000000u;
        }

        ReadOnlySpan<char> hex = text.AsSpan();
        // The leading '#' is optional, so "336699" and "#336699" parse alike.
        if (hex.Length > 0 && hex[0] == '#')
        {
            hex = hex[1..];
        }

        // Three-digit shorthand copies each digit into both nibbles of its byte. For "#F80": r=0xF
        // shifted to bits 20 and 16 gives 0xFF0000, g=8 gives 0x8800, b=0 gives 0, so the result
        // is 0xFFFF8800. Characters that are not hex digits become 0 here rather than raising an
        // error.
        if (hex.Length == 3)
        {
            uint r = HexNibble(hex[0]);
            uint g = HexNibble(hex[1]);
            uint b = HexNibble(hex[2]);
            return 0xFF000000u | (r << 20) | (r << 16) | (g << 12) | (g << 8) | (b << 4) | b;
        }

        if (hex.Length == 6)
        {
            // Six digits are RGB only, so alpha is forced to 0xFF. This mirrors `ColorToString`,
            // which drops the alpha byte only when it is 0xFF. A non-hex character makes
            // `uint.Parse` throw a `FormatException`.
            uint rgb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return 0xFF000000u | rgb;
        }

        if (hex.Length == 8)
        {
            // Eight digits already include alpha in the top byte and are used unchanged.
            return uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        // Any other digit count, such as five, seven, or a lone "#", falls back to opaque black.
        // Only these hex forms are recognized.
        return 0xFF000000u;
    }

    /// <summary>
    /// The invariant culture keeps '.' as the decimal separator whatever the machine locale, so 1.5
    /// is written as "1.5", never "1,5". Without it, a comma separator would collide with the
    /// comma-separated list formats in this class.
    /// </summary>
    internal static string DoubleToString(double value)
        => value.ToString("G", CultureInfo.InvariantCulture);

    /// <summary>
    /// Surrounding whitespace is trimmed before parsing with the invariant culture. Null text
    /// throws a `NullReferenceException` from `Trim`, and non-numeric text makes `double.Parse`
    /// throw a `FormatException`.
    /// </summary>
    internal static double ParseDouble(string text)
        => double.Parse(text.Trim(), CultureInfo.InvariantCulture);

    /// <summary>Reads a footnote number format name (case-insensitive), falling back to the decimal format
    /// for missing or unknown values.</summary>
    internal static Avalonia.Controls.Documents.FootnoteNumberFormat ParseFootnoteNumberFormat(string text)
        => text != null && Enum.TryParse<Avalonia.Controls.Documents.FootnoteNumberFormat>(text.Trim(), ignoreCase: true, out var format)
            ? format
            : Avalonia.Controls.Documents.FootnoteNumberFormat.Decimal;

    /// <summary>
    /// Enumeration values round-trip as their member names; unknown names parse to a default value
    /// (font weights fall back to their numeric value).
    /// </summary>
    internal static string TextAlignmentToString(Avalonia.Media.TextAlignment value)
        => value switch
        {
            Avalonia.Media.TextAlignment.Left => "Left",
            Avalonia.Media.TextAlignment.Center => "Center",
            Avalonia.Media.TextAlignment.Right => "Right",
            Avalonia.Media.TextAlignment.Justify => "Justify",
            _ => "Left",
        };

    /// <summary>
    /// Matching is exact and case-sensitive. "Left", null, lowercase spellings and anything
    /// unlisted all become Left, so this parser never throws.
    /// </summary>
    internal static Avalonia.Media.TextAlignment ParseTextAlignment(string text)
        => text switch
        {
            "Center" => Avalonia.Media.TextAlignment.Center,
            "Right" => Avalonia.Media.TextAlignment.Right,
            "Justify" => Avalonia.Media.TextAlignment.Justify,
            _ => Avalonia.Media.TextAlignment.Left,
        };

    /// <summary>
    /// Named weights are written by name, and any other numeric weight is written as its integer.
    /// For example, a weight cast from 450 becomes "450", which `ParseFontWeight` reads back
    /// through its `int.Parse` fallback.
    /// </summary>
    internal static string FontWeightToString(Avalonia.Media.FontWeight value)
        => value switch
        {
            Avalonia.Media.FontWeight.Thin => "Thin",
            Avalonia.Media.FontWeight.ExtraLight => "ExtraLight",
            Avalonia.Media.FontWeight.Light => "Light",
            Avalonia.Media.FontWeight.SemiLight => "SemiLight",
            Avalonia.Media.FontWeight.Normal => "Normal",
            Avalonia.Media.FontWeight.Medium => "Medium",
            Avalonia.Media.FontWeight.SemiBold => "SemiBold",
            Avalonia.Media.FontWeight.Bold => "Bold",
            Avalonia.Media.FontWeight.ExtraBold => "ExtraBold",
            Avalonia.Media.FontWeight.Black => "Black",
            Avalonia.Media.FontWeight.ExtraBlack => "ExtraBlack",
            _ => ((int)value).ToString(CultureInfo.InvariantCulture),
        };

    /// <summary>
    /// Unlike the other enum parsers here, unknown text is not mapped to a default. It goes to
    /// `int.Parse`, so "450" gives weight 450, but "bold" (wrong case) throws a `FormatException`
    /// and null throws an `ArgumentNullException`.
    /// </summary>
    internal static Avalonia.Media.FontWeight ParseFontWeight(string text)
        => text switch
        {
            "Thin" => Avalonia.Media.FontWeight.Thin,
            "ExtraLight" => Avalonia.Media.FontWeight.ExtraLight,
            "Light" => Avalonia.Media.FontWeight.Light,
            "SemiLight" => Avalonia.Media.FontWeight.SemiLight,
            "Normal" => Avalonia.Media.FontWeight.Normal,
            "Medium" => Avalonia.Media.FontWeight.Medium,
            "SemiBold" => Avalonia.Media.FontWeight.SemiBold,
            "Bold" => Avalonia.Media.FontWeight.Bold,
            "ExtraBold" => Avalonia.Media.FontWeight.ExtraBold,
            "Black" => Avalonia.Media.FontWeight.Black,
            "ExtraBlack" => Avalonia.Media.FontWeight.ExtraBlack,
            _ => (Avalonia.Media.FontWeight)int.Parse(text, CultureInfo.InvariantCulture),
        };

    /// <summary>
    /// Values outside the three named styles are written as "Normal", so they read back as Normal.
    /// </summary>
    internal static string FontStyleToString(Avalonia.Media.FontStyle value)
        => value switch
        {
            Avalonia.Media.FontStyle.Normal => "Normal",
            Avalonia.Media.FontStyle.Italic => "Italic",
            Avalonia.Media.FontStyle.Oblique => "Oblique",
            _ => "Normal",
        };

    /// <summary>
    /// Case-sensitive, and anything other than "Italic" or "Oblique" gives Normal, including null.
    /// </summary>
    internal static Avalonia.Media.FontStyle ParseFontStyle(string text)
        => text switch
        {
            "Italic" => Avalonia.Media.FontStyle.Italic,
            "Oblique" => Avalonia.Media.FontStyle.Oblique,
            _ => Avalonia.Media.FontStyle.Normal,
        };

    /// <summary>
    /// Unlisted stretch values are written as "Normal", so out-of-range numbers do not survive a
    /// round trip.
    /// </summary>
    internal static string FontStretchToString(Avalonia.Media.FontStretch value)
        => value switch
        {
            Avalonia.Media.FontStretch.UltraCondensed => "UltraCondensed",
            Avalonia.Media.FontStretch.ExtraCondensed => "ExtraCondensed",
            Avalonia.Media.FontStretch.Condensed => "Condensed",
            Avalonia.Media.FontStretch.SemiCondensed => "SemiCondensed",
            Avalonia.Media.FontStretch.Normal => "Normal",
            Avalonia.Media.FontStretch.SemiExpanded => "SemiExpanded",
            Avalonia.Media.FontStretch.Expanded => "Expanded",
            Avalonia.Media.FontStretch.ExtraExpanded => "ExtraExpanded",
            Avalonia.Media.FontStretch.UltraExpanded => "UltraExpanded",
            _ => "Normal",
        };

    /// <summary>
    /// Exact-case names only. Unknown or null text falls back to Normal.
    /// </summary>
    internal static Avalonia.Media.FontStretch ParseFontStretch(string text)
        => text switch
        {
            "UltraCondensed" => Avalonia.Media.FontStretch.UltraCondensed,
            "ExtraCondensed" => Avalonia.Media.FontStretch.ExtraCondensed,
            "Condensed" => Avalonia.Media.FontStretch.Condensed,
            "SemiCondensed" => Avalonia.Media.FontStretch.SemiCondensed,
            "Normal" => Avalonia.Media.FontStretch.Normal,
            "SemiExpanded" => Avalonia.Media.FontStretch.SemiExpanded,
            "Expanded" => Avalonia.Media.FontStretch.Expanded,
            "ExtraExpanded" => Avalonia.Media.FontStretch.ExtraExpanded,
            "UltraExpanded" => Avalonia.Media.FontStretch.UltraExpanded,
            _ => Avalonia.Media.FontStretch.Normal,
        };

    // Comma-separated list of "Underline"/"Strikethrough"/"Overline" flag names; "None" when empty.
    internal static string TextDecorationsToString(TextDecorationFlags flags)
    {
        // An empty flag set is written as "None" rather than as an empty string.
        // `ParseTextDecorations` accepts both spellings.
        if (flags == TextDecorationFlags.None)
        {
            return "None";
        }

        // Names are always emitted in Underline, Strikethrough, Overline order, whatever order the
        // flags were set in. For example, Underline|Overline becomes "Underline,Overline". Bits
        // other than these three are not written.
        System.Collections.Generic.List<string> parts = new(capacity: 3);
        if ((flags & TextDecorationFlags.Underline) != 0) parts.Add("Underline");
        if ((flags & TextDecorationFlags.Strikethrough) != 0) parts.Add("Strikethrough");
        if ((flags & TextDecorationFlags.Overline) != 0) parts.Add("Overline");
        return string.Join(",", parts);
    }

    internal static TextDecorationFlags ParseTextDecorations(string text)
    {
        // Null, empty and "None" all short-circuit to no decorations before any splitting.
        if (string.IsNullOrEmpty(text) || text == "None")
        {
            return TextDecorationFlags.None;
        }

        TextDecorationFlags flags = TextDecorationFlags.None;
        // Each part is trimmed, so "Underline, Overline" works. Unknown names, including a "None"
        // inside a list, are skipped silently, and repeated names are harmless because the flags
        // are ORed together.
        foreach (string part in text.Split(','))
        {
            string trimmed = part.Trim();
            if (trimmed == "Underline") flags |= TextDecorationFlags.Underline;
            else if (trimmed == "Strikethrough") flags |= TextDecorationFlags.Strikethrough;
            else if (trimmed == "Overline") flags |= TextDecorationFlags.Overline;
        }

        return flags;
    }

    /// <summary>
    /// Unknown style values are written as "Single", not "None", so they read back as a visible
    /// single underline.
    /// </summary>
    internal static string UnderlineStyleToString(Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle value)
        => value switch
        {
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.None => "None",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Single => "Single",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Double => "Double",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Dotted => "Dotted",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Dashed => "Dashed",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.DashDot => "DashDot",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.DashDotDot => "DashDotDot",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Thick => "Thick",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Wave => "Wave",
            Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Word => "Word",
            _ => "Single",
        };

    /// <summary>
    /// Unknown or null text falls back to Single, so a malformed value still yields an underline
    /// rather than removing it. Only the exact text "None" turns the style off.
    /// </summary>
    internal static Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle ParseUnderlineStyle(string text)
        => text switch
        {
            "None" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.None,
            "Single" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Single,
            "Double" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Double,
            "Dotted" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Dotted,
            "Dashed" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Dashed,
            "DashDot" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.DashDot,
            "DashDotDot" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.DashDotDot,
            "Thick" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Thick,
            "Wave" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Wave,
            "Word" => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Word,
            _ => Avalonia.Controls.Documents.TextModel.Formatting.UnderlineStyle.Single,
        };

    // BaselineAlignment.Center is written and read as "Center".
    internal static string BaselineAlignmentToString(Avalonia.Media.BaselineAlignment value)
        => value switch
        {
            Avalonia.Media.BaselineAlignment.Baseline => "Baseline",
            Avalonia.Media.BaselineAlignment.Superscript => "Superscript",
            Avalonia.Media.BaselineAlignment.Subscript => "Subscript",
            Avalonia.Media.BaselineAlignment.TextTop => "TextTop",
            Avalonia.Media.BaselineAlignment.TextBottom => "TextBottom",
            Avalonia.Media.BaselineAlignment.Center => "Center",
            Avalonia.Media.BaselineAlignment.Top => "Top",
            Avalonia.Media.BaselineAlignment.Bottom => "Bottom",
            _ => "Baseline",
        };

    /// <summary>
    /// "Baseline" has no case of its own and is reached through the default, along with null and
    /// any unknown or wrong-case text.
    /// </summary>
    internal static Avalonia.Media.BaselineAlignment ParseBaselineAlignment(string text)
        => text switch
        {
            "Superscript" => Avalonia.Media.BaselineAlignment.Superscript,
            "Subscript" => Avalonia.Media.BaselineAlignment.Subscript,
            "TextTop" => Avalonia.Media.BaselineAlignment.TextTop,
            "TextBottom" => Avalonia.Media.BaselineAlignment.TextBottom,
            "Center" => Avalonia.Media.BaselineAlignment.Center,
            "Top" => Avalonia.Media.BaselineAlignment.Top,
            "Bottom" => Avalonia.Media.BaselineAlignment.Bottom,
            _ => Avalonia.Media.BaselineAlignment.Baseline,
        };

    /// <summary>
    /// Unlisted marker styles are written as "Disc", the same default that `ParseTextMarkerStyle`
    /// uses for unknown text.
    /// </summary>
    internal static string TextMarkerStyleToString(TextMarkerStyle style)
        => style switch
        {
            TextMarkerStyle.None => "None",
            TextMarkerStyle.Disc => "Disc",
            TextMarkerStyle.Circle => "Circle",
            TextMarkerStyle.Square => "Square",
            TextMarkerStyle.Box => "Box",
            TextMarkerStyle.LowerRoman => "LowerRoman",
            TextMarkerStyle.UpperRoman => "UpperRoman",
            TextMarkerStyle.LowerLatin => "LowerLatin",
            TextMarkerStyle.UpperLatin => "UpperLatin",
            TextMarkerStyle.Decimal => "Decimal",
            _ => "Disc",
        };

    /// <summary>
    /// Exact-case names only. Null or unknown text gives Disc, not None, so a bad value still draws
    /// bullets.
    /// </summary>
    internal static TextMarkerStyle ParseTextMarkerStyle(string text)
        => text switch
        {
            "None" => TextMarkerStyle.None,
            "Disc" => TextMarkerStyle.Disc,
            "Circle" => TextMarkerStyle.Circle,
            "Square" => TextMarkerStyle.Square,
            "Box" => TextMarkerStyle.Box,
            "LowerRoman" => TextMarkerStyle.LowerRoman,
            "UpperRoman" => TextMarkerStyle.UpperRoman,
            "LowerLatin" => TextMarkerStyle.LowerLatin,
            "UpperLatin" => TextMarkerStyle.UpperLatin,
            "Decimal" => TextMarkerStyle.Decimal,
            _ => TextMarkerStyle.Disc,
        };

    /// <summary>
    /// Any value other than RightToLeft is written as "LeftToRight".
    /// </summary>
    internal static string FlowDirectionToString(Avalonia.Media.FlowDirection value)
        => value switch
        {
            Avalonia.Media.FlowDirection.LeftToRight => "LeftToRight",
            Avalonia.Media.FlowDirection.RightToLeft => "RightToLeft",
            _ => "LeftToRight",
        };

    /// <summary>
    /// Only the exact text "RightToLeft" selects right-to-left. Everything else, including null, is
    /// left-to-right.
    /// </summary>
    internal static Avalonia.Media.FlowDirection ParseFlowDirection(string text)
        => text == "RightToLeft" ? Avalonia.Media.FlowDirection.RightToLeft : Avalonia.Media.FlowDirection.LeftToRight;

    /// <summary>
    /// Top and any unlisted value share the "Top" output, so Top needs no case of its own.
    /// </summary>
    internal static string VerticalAlignmentToString(Avalonia.Layout.VerticalAlignment value)
        => value switch
        {
            Avalonia.Layout.VerticalAlignment.Center => "Center",
            Avalonia.Layout.VerticalAlignment.Bottom => "Bottom",
            Avalonia.Layout.VerticalAlignment.Stretch => "Stretch",
            _ => "Top",
        };

    /// <summary>
    /// Exact-case names only. Null or unknown text gives Top, the same default the writer uses.
    /// </summary>
    internal static Avalonia.Layout.VerticalAlignment ParseVerticalAlignment(string text)
        => text switch
        {
            "Center" => Avalonia.Layout.VerticalAlignment.Center,
            "Bottom" => Avalonia.Layout.VerticalAlignment.Bottom,
            "Stretch" => Avalonia.Layout.VerticalAlignment.Stretch,
            _ => Avalonia.Layout.VerticalAlignment.Top,
        };

    /// <summary>
    /// Comma-separated <see cref="double"/> list — the table column width list. An empty list is written
    /// as the empty string.
    /// </summary>
    internal static string DoublesToString(ReadOnlySpan<double> values)
    {
        // Each entry goes through `DoubleToString`, so the separator is always '.' and can't be
        // confused with the commas between entries. For example, [100, 50.5] becomes "100,50.5".
        string[] parts = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            parts[i] = DoubleToString(values[i]);
        }

        return string.Join(",", parts);
    }

    internal static double[] ParseDoubles(string text)
    {
        // One value is produced per comma-separated part, and each part is trimmed by
        // `ParseDouble`. For example, "100, 50.5" gives [100, 50.5]. A part that is not a number
        // throws a `FormatException`, and null text throws from `Split`.
        string[] parts = text.Split(',');
        double[] values = new double[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            values[i] = ParseDouble(parts[i]);
        }

        return values;
    }

    /// <summary>
    /// The four header/footer slot attribute names.
    /// </summary>
    internal static readonly string[] PageBandNames =
    {
        Header,
        Footer,
        FirstPageHeader,
        FirstPageFooter,
    };

    /// <summary>
    /// Maps one hex digit, in either case, to 0–15; for example, 'c' and 'C' both give 12. Any
    /// other character gives 0 rather than throwing. `ParseColor`'s three-digit form is its only
    /// caller here.
    /// </summary>
    private static uint HexNibble(char c)
    {
        return c switch
        {
            >= '0' and <= '9' => (uint)(c - '0'),
            >= 'A' and <= 'F' => (uint)(c - 'A' + 10),
            >= 'a' and <= 'f' => (uint)(c - 'a' + 10),
            _ => 0,
        };
    }
}
