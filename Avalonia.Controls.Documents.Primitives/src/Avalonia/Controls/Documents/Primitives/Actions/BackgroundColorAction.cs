/*
 * Sets a rich text element's background brush as the "Highlight Color" format action; it offers no
 * fixed list of values, so any brush may be chosen.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class BackgroundColorAction : PropertyAction<IBrush>
{
    public override string Id => "Format.BackgroundColor";
    public override string DisplayName => "Highlight Color";
    protected override StyledProperty<IBrush> Property => RichTextElement.BackgroundProperty;

    public override IEnumerable<IBrush>? GetAvailableValues() => null;
}
