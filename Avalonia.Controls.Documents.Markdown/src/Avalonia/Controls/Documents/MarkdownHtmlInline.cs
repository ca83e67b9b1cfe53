namespace Avalonia.Controls.Documents;

/// <summary>
/// Raw inline HTML in Markdown, kept as written.
/// </summary>
public class MarkdownHtmlInline : RichSpan
{
    public static readonly StyledProperty<string?> RawHtmlProperty =
        AvaloniaProperty.Register<MarkdownHtmlInline, string?>(nameof(RawHtml));

    public string? RawHtml
    {
        get => GetValue(RawHtmlProperty);
        set => SetValue(RawHtmlProperty, value);
    }
}
