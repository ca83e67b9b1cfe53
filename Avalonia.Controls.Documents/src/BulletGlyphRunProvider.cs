/*
 * Builds the text that marks a list item: a bullet string, or the item number written as decimal,
 * Latin letters or Roman numerals, mostly followed by a period. ListMarker pairs that text source
 * with the width set aside for the marker. MarkerTextSource works out the marker text once, in its
 * constructor, using the paragraph's default run properties. The text formatter then reads it as
 * one run followed by an end of paragraph.
 */
using System;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Created once per list item; the caller supplies the width, and the constructor builds the
/// matching MarkerTextSource.
/// </summary>
internal class ListMarker
{
    private readonly double _markerWidth;
    private readonly ITextSource _textSource;

    public ListMarker(
        TextMarkerStyle textMarkerStyle,
        double markerWidth,
        int number,
        int totalItems,
        TextParagraphProperties textParagraphProperties)
    {
        _markerWidth = markerWidth;
        _textSource = new MarkerTextSource(textParagraphProperties, textMarkerStyle, number, totalItems);
    }

    public double MarkerWidth => _markerWidth;

    public ITextSource TextSource => _textSource;
}

internal class MarkerTextSource : ITextSource
{
    private char[] _markerText;
    private TextRunProperties _textRunProperties;
    private TextParagraphProperties _textParagraphProperties;

    private const char MarkerSuffix = '.';
    private const int MaxRomanNumber = 3999;

    internal MarkerTextSource(
        TextParagraphProperties textParagraphProperties,
        TextMarkerStyle textMarkerStyle,
        int number,
        int totalItems)
    {
        _textParagraphProperties = textParagraphProperties;

        TextRunProperties defaultTextRunProperties = _textParagraphProperties.DefaultTextRunProperties;
        string markerText = null;

        // Bullet text depends on the style and the total item count, while the numbered styles
        // ignore totalItems and use only number.
        if (IsBulletStyle(textMarkerStyle))
        {
            markerText = BulletGlyphs.GetBulletText(textMarkerStyle, totalItems);
            _textRunProperties = defaultTextRunProperties;
        }
        else if (IsNumberStyle(textMarkerStyle))
        {
            _textRunProperties = defaultTextRunProperties;
            switch (textMarkerStyle)
            {
                case TextMarkerStyle.Decimal:
                    // For example, number 12 gives "12." and number 3 in LowerLatin gives
                    // ToLatinLetters' result plus ".".
                    markerText = FootnoteNumbers.ToInvariantString(number) + MarkerSuffix;
                    break;
                case TextMarkerStyle.LowerLatin:
                    markerText = FootnoteNumbers.ToLatinLetters(number, false) + MarkerSuffix;
                    break;
                case TextMarkerStyle.UpperLatin:
                    markerText = FootnoteNumbers.ToLatinLetters(number, true) + MarkerSuffix;
                    break;
                case TextMarkerStyle.LowerRoman:
                    // The Roman styles go through the local ToRoman helper because the period is
                    // added there only within MaxRomanNumber.
                    markerText = ToRoman(number, false);
                    break;
                case TextMarkerStyle.UpperRoman:
                    markerText = ToRoman(number, true);
                    break;
            }
        }

        if (markerText != null)
        {
            _markerText = markerText.ToCharArray();
        }
    }

    /// <summary>
    /// Returns the whole marker as one run for any index inside it. For "12.", index 0 yields all
    /// three characters, and index 3 yields a one-character end of paragraph that ends the line.
    /// </summary>
    public TextRun GetTextRun(int textSourceIndex)
    {
        if (textSourceIndex < _markerText.Length)
        {
            return new TextCharacters(_markerText.AsMemory(), _textRunProperties);
        }

        return new TextEndOfParagraph(1);
    }

    /// <summary>
    /// Numbers up to 3999 get the '.' suffix; larger numbers return FootnoteNumbers.ToRoman's
    /// result unchanged.
    /// </summary>
    private static string ToRoman(int number, bool isUpper)
    {
        string result = FootnoteNumbers.ToRoman(number, isUpper);
        if (number <= MaxRomanNumber)
        {
            return result + MarkerSuffix;
        }

        return result;
    }

    /// <summary>
    /// The four bullet styles; the constructor checks this before IsNumberStyle to choose a path.
    /// </summary>
    internal static bool IsBulletStyle(TextMarkerStyle textMarkerStyle)
    {
        return textMarkerStyle == TextMarkerStyle.Disc
            || textMarkerStyle == TextMarkerStyle.Circle
            || textMarkerStyle == TextMarkerStyle.Square
            || textMarkerStyle == TextMarkerStyle.Box;
    }

    /// <summary>
    /// These five styles must match the switch cases in the constructor, or no marker text is set.
    /// </summary>
    internal static bool IsNumberStyle(TextMarkerStyle textMarkerStyle)
    {
        return textMarkerStyle == TextMarkerStyle.Decimal
            || textMarkerStyle == TextMarkerStyle.LowerLatin
            || textMarkerStyle == TextMarkerStyle.UpperLatin
            || textMarkerStyle == TextMarkerStyle.LowerRoman
            || textMarkerStyle == TextMarkerStyle.UpperRoman;
    }
}
