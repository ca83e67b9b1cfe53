/*
 * Builds single-line text layouts for formatted footnote numbers and measures their width. Decimal
 * numbers use tabular figures so that digits have equal widths. Text is fed to the layout through
 * a small ITextSource over a character array.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Shared helpers for laying out and measuring footnote numbers.
/// </summary>
internal static class NumberMarkerHelper
{
    public const double TwoThirdsRatio = 2.0 / 3.0;

    private static readonly FontFeatureCollection s_tabularFigures = new()
    {
        new FontFeature { Tag = "tnum" }
    };

    public static FontFeatureCollection? GetFeaturesForFormat(FootnoteNumberFormat format)
    {
        return format switch
        {
            FootnoteNumberFormat.Decimal => s_tabularFigures,
            _ => null,
        };
    }

    public static TextLayout CreateTextLayout(string text, TextRunProperties runProperties)
    {
        // Left-to-right, left-aligned and not wrapping, so the number always stays on one line.
        var paragraphProperties = new GenericTextParagraphProperties(
            FlowDirection.LeftToRight,
            TextAlignment.Left,
            true,
            false,
            runProperties,
            TextWrapping.NoWrap,
            double.NaN,
            0,
            0);

        return new TextLayout(
            new CharArrayTextSource(text, runProperties),
            paragraphProperties);
    }

    public static double MeasureNumberWidth(int number, FootnoteNumberFormat format, TextRunProperties runProperties)
    {
        // Numbers below 1 measure as zero width and no layout is created.
        if (number < 1)
        {
            return 0;
        }

        // The layout is disposed of as soon as its width has been read.
        using var layout = CreateTextLayout(FootnoteNumbers.Format(number, format), runProperties);
        return layout.Width;
    }

    private sealed class CharArrayTextSource : ITextSource
    {
        private readonly char[] _text;
        private readonly TextRunProperties _properties;

        public CharArrayTextSource(string text, TextRunProperties properties)
        {
            _text = text.ToCharArray();
            _properties = properties;
        }

        public TextRun? GetTextRun(int textSourceCharacterIndex)
        {
            // Any index inside the text returns the whole array as one run, and any index at or
            // past its end ends the paragraph. This relies on the formatter asking for index 0 and
            // then for the text length.
            if (textSourceCharacterIndex < _text.Length)
            {
                return new TextCharacters(_text, _properties);
            }

            return new TextEndOfParagraph();
        }
    }
}
