using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggle subscript formatting on the selection.
/// </summary>
public sealed class SubscriptAction : FormattingToggleAction<BaselineAlignment>
{
    /// <inheritdoc/>
    public override string Id => "Format.Subscript";

    /// <inheritdoc/>
    public override string DisplayName => "Subscript";

    /// <inheritdoc/>
    public override KeyGesture Gesture => new(Key.OemPlus, PlatformHotkeys.GetCommandModifiers(null));

    /// <inheritdoc/>
    protected override StyledProperty<BaselineAlignment> Property => RichInline.BaselineAlignmentProperty;

    /// <inheritdoc/>
    protected override BaselineAlignment OnValue => BaselineAlignment.Subscript;

    /// <inheritdoc/>
    protected override BaselineAlignment OffValue => BaselineAlignment.Baseline;
}
