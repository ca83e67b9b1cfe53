/*
 * Builds standalone inline elements. Each formatting helper wraps the given text in one RichRun
 * inside a new RichBold, RichItalic, RichUnderline or RichHyperlink, and Span groups existing
 * inlines in array order. The results can be passed to FlowDocumentBuilder.AddInline or
 * AddParagraph.
 */
using System;

namespace Avalonia.Controls.Documents;

public static class InlineFactory
{
    public static RichRun Text(string text) =>
        new RichRun { Text = text };

    public static RichBold Bold(string text)
    {
        var inline = new RichBold();
        inline.Inlines.Add(new RichRun { Text = text });
        return inline;
    }

    public static RichItalic Italic(string text)
    {
        var inline = new RichItalic();
        inline.Inlines.Add(new RichRun { Text = text });
        return inline;
    }

    public static RichUnderline Underline(string text)
    {
        var inline = new RichUnderline();
        inline.Inlines.Add(new RichRun { Text = text });
        return inline;
    }

    public static RichHyperlink Hyperlink(string text, Uri? navigateUri = null)
    {
        var inline = new RichHyperlink { NavigateUri = navigateUri };
        inline.Inlines.Add(new RichRun { Text = text });
        return inline;
    }

    public static RichSpan Span(params RichInline[] children)
    {
        var inline = new RichSpan();
        inline.Inlines.AddRange(children);
        return inline;
    }
}
