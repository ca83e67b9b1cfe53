namespace Avalonia.Controls.Documents;

/// <summary>
/// A block of raw HTML in Markdown, kept as written.
/// </summary>
public class MarkdownHtmlBlock : Section
{
    public static readonly StyledProperty<string?> RawHtmlProperty =
        AvaloniaProperty.Register<MarkdownHtmlBlock, string?>(nameof(RawHtml));

    public string? RawHtml
    {
        get => GetValue(RawHtmlProperty);
        set => SetValue(RawHtmlProperty, value);
    }

    protected override System.Type StyleKeyOverride => typeof(Section);
}
