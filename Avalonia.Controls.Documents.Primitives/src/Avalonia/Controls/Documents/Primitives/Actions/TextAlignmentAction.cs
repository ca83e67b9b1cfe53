using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Set the text alignment of the selected block.
/// </summary>
public class TextAlignmentAction : BlockPropertyAction<TextAlignment>
{
    /// <inheritdoc/>
    public override string Id => "Block.TextAlignment";

    /// <inheritdoc/>
    public override string DisplayName => "Text Alignment";

    /// <inheritdoc/>
    public override KeyGesture? Gesture => null;

    /// <inheritdoc/>
    protected override StyledProperty<TextAlignment> Property => Block.TextAlignmentProperty;
}
