namespace Avalonia.Controls.Documents;

/// <summary>
/// A Markdown code block: a paragraph of code with the language of its fence, if any.
/// </summary>
public class MarkdownCodeBlock : Paragraph
{
    public static readonly StyledProperty<string?> LanguageIdProperty =
        AvaloniaProperty.Register<MarkdownCodeBlock, string?>(nameof(LanguageId));

    public static readonly StyledProperty<string?> InfoArgumentsProperty =
        AvaloniaProperty.Register<MarkdownCodeBlock, string?>(nameof(InfoArguments));

    public string? LanguageId
    {
        get => GetValue(LanguageIdProperty);
        set => SetValue(LanguageIdProperty, value);
    }

    /// <summary>The rest of the fence's info string after the language.</summary>
    public string? InfoArguments
    {
        get => GetValue(InfoArgumentsProperty);
        set => SetValue(InfoArgumentsProperty, value);
    }

    protected override System.Type StyleKeyOverride => typeof(Paragraph);
}
