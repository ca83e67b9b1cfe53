using System;

namespace Avalonia.Controls.Documents.Serialization.Html;

/// <summary>
/// Reads a tag the HTML reader does not know itself; registered by lowercase tag name in
/// <see cref="HtmlSerializerOptions.TagHandlers"/>.
/// </summary>
public interface IHtmlTagHandler
{
    void HandleOpenTag(HtmlReaderContext context, ReadOnlySpan<char> tagName, HtmlTagAttributes attributes);

    void HandleSelfClosingTag(HtmlReaderContext context, ReadOnlySpan<char> tagName, HtmlTagAttributes attributes);

    void HandleCloseTag(HtmlReaderContext context, ReadOnlySpan<char> tagName);
}
