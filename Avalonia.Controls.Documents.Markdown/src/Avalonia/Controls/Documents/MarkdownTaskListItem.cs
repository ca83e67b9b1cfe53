/*
 * A list item with a styled IsChecked flag that still picks up ListItem styles, because its style
 * key is overridden.
 */
using Avalonia.Data;

namespace Avalonia.Controls.Documents;

public class MarkdownTaskListItem : ListItem
{
    public static readonly StyledProperty<bool> IsCheckedProperty =
        AvaloniaProperty.Register<MarkdownTaskListItem, bool>(nameof(IsChecked));

    public bool IsChecked
    {
        get => GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    protected override Type StyleKeyOverride => typeof(ListItem);
}
