namespace Avalonia.Controls.Documents;

/// <summary>
/// A Markdown image: an image with the title of its link.
/// </summary>
public class MarkdownImage : RichImage
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<MarkdownImage, string?>(nameof(Title));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
