using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggle underline formatting on the selection.
/// </summary>
public sealed class UnderlineAction : FormattingToggleAction<TextDecorationCollection>
{
    /// <inheritdoc/>
    public override string Id => "Format.Underline";

    /// <inheritdoc/>
    public override string DisplayName => "Underline";

    /// <inheritdoc/>
    public override KeyGesture Gesture => new(Key.U, PlatformHotkeys.GetCommandModifiers(null));

    /// <inheritdoc/>
    protected override StyledProperty<TextDecorationCollection?> Property => RichInline.TextDecorationsProperty;

    /// <inheritdoc/>
    protected override TextDecorationCollection? OnValue => TextDecorations.Underline;

    /// <inheritdoc/>
    protected override TextDecorationCollection? OffValue => null;
}
