namespace Avalonia.Controls.Documents;

/// <summary>
/// A GitHub alert block (<c>&gt; [!NOTE]</c>): a section with the alert's kind.
/// </summary>
public class MarkdownAlertBlock : Section
{
    public static readonly StyledProperty<string?> AlertKindProperty =
        AvaloniaProperty.Register<MarkdownAlertBlock, string?>(nameof(AlertKind));

    public string? AlertKind
    {
        get => GetValue(AlertKindProperty);
        set => SetValue(AlertKindProperty, value);
    }

    protected override System.Type StyleKeyOverride => typeof(Section);
}
