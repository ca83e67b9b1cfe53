namespace Avalonia.Controls.Documents;

/// <summary>
/// A Markdown heading: a paragraph with its level (1 to 6).
/// </summary>
public class MarkdownHeading : Paragraph
{
    public static readonly StyledProperty<int> LevelProperty =
        AvaloniaProperty.Register<MarkdownHeading, int>(nameof(Level), 1);

    public int Level
    {
        get => GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }

    protected override System.Type StyleKeyOverride => typeof(Paragraph);
}
