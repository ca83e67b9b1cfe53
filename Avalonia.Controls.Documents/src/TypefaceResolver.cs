/*
 * Turns a rich text element's font and line height properties into text formatting values; each
 * method reads the element's current property values and keeps no state.
 */
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

internal class TypefaceResolver
{
    /// <summary>
    /// Ignores the element and always returns the current UI culture.
    /// </summary>
    internal static System.Globalization.CultureInfo GetCulture(AvaloniaObject element) =>
        System.Globalization.CultureInfo.CurrentUICulture;

    internal static double GetLineHeight(AvaloniaObject element)
    {
        var lineHeight = element.GetValue(Block.LineHeightProperty);
        // A LineHeight of NaN means the height comes from the metrics of the element's family and
        // size at normal style, weight and stretch. With ascent -12, descent 4 and line gap 2,
        // that is 4 - (-12) + 2 = 18.
        if (double.IsNaN(lineHeight))
        {
            var fontFamily = element.GetValue(RichTextElement.FontFamilyProperty);
            var fontSize = (double)element.GetValue(RichTextElement.FontSizeProperty);

            var typeface = new Typeface(
                fontFamily,
                FontStyle.Normal,
                FontWeight.Normal,
                FontStretch.Normal);

            var textMetrics = new TextMetrics(typeface.GlyphTypeface, fontSize);
            lineHeight = textMetrics.Descent - textMetrics.Ascent + textMetrics.LineGap;
        }

        return lineHeight;
    }

    internal static Typeface CreateTypeface(AvaloniaObject element)
    {
        var fontFamily = element.GetValue(RichTextElement.FontFamilyProperty);
        var style = element.GetValue(RichTextElement.FontStyleProperty);
        var weight = element.GetValue(RichTextElement.FontWeightProperty);
        var stretch = element.GetValue(RichTextElement.FontStretchProperty);
        return new Typeface(fontFamily, style, weight, stretch);
    }

    internal static Typeface CreateTypefaceForFamily(AvaloniaObject element, FontFamily fontFamily)
    {
        // Works like CreateTypeface but uses the caller's family in place of the element's.
        var style = element.GetValue(RichTextElement.FontStyleProperty);
        var weight = element.GetValue(RichTextElement.FontWeightProperty);
        var stretch = element.GetValue(RichTextElement.FontStretchProperty);
        return new Typeface(fontFamily, style, weight, stretch);
    }
}
