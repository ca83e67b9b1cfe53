/*
 * Picks the element whose font and brush style a list marker, and builds text run properties from
 * an element's font values. GetFirstElement looks only at the first block and descends through
 * nested spans to the first leaf inline. CreateRunProperties reads each value through GetValue and
 * scales the font size.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Helpers for resolving the element that supplies text styling and for building run properties.
/// </summary>
internal static class TextNodeHelpers
{
    public static RichTextElement? GetFirstElement(IEnumerable<Block> blocks)
    {
        Block? firstBlock = null;

        // Only the first block is considered; an empty sequence leaves it null and the method
        // returns null.
        foreach (var block in blocks)
        {
            firstBlock = block;
            break;
        }

        if (firstBlock is Paragraph paragraph)
        {
            var firstInline = GetFirstLeafInline(paragraph);

            if (firstInline != null)
            {
                return firstInline;
            }
        }

        return firstBlock;
    }

    public static TextRunProperties CreateRunProperties(AvaloniaObject element, FontFeatureCollection? fontFeatures = null, double fontSizeScale = 1)
    {
        var typeface = new Typeface(
            element.GetValue(RichTextElement.FontFamilyProperty),
            element.GetValue(RichTextElement.FontStyleProperty),
            element.GetValue(RichTextElement.FontWeightProperty),
            element.GetValue(RichTextElement.FontStretchProperty));

        return new GenericTextRunProperties(
            typeface,
            element.GetValue(RichTextElement.FontSizeProperty) * fontSizeScale,
            null,
            element.GetValue(RichTextElement.ForegroundProperty),
            null,
            BaselineAlignment.Baseline,
            null,
            fontFeatures);
    }

    private static RichInline? GetFirstLeafInline(Paragraph paragraph)
    {
        var inline = paragraph.Inlines.FirstOrNull();

        // Descends through first children of nested spans. An empty span stops the descent and is
        // returned itself; a paragraph with no inlines yields null.
        while (inline is RichSpan span)
        {
            var firstChild = span.Inlines.FirstOrNull();

            if (firstChild == null)
            {
                break;
            }

            inline = firstChild;
        }

        return inline;
    }
}
