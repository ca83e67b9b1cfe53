/*
 * Defines the superscript toggle. It gives the generic formatting toggle base the inline
 * baseline-alignment property, Superscript as its on value and Baseline as its off value.
 */
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggle superscript formatting on the selection.
/// </summary>
public sealed class SuperscriptAction : FormattingToggleAction<BaselineAlignment>
{
    /// <inheritdoc/>
    public override string Id => "Format.Superscript";

    /// <inheritdoc/>
    public override string DisplayName => "Superscript";

    /// <inheritdoc/>
    public override KeyGesture Gesture
    {
        get
        {
            PlatformHotkeyConfiguration hotkeys = PlatformHotkeys.GetConfiguration(null);
            // The selection modifiers are added to the command modifiers so this chord differs
            // from subscript, which uses the same plus key with the command modifiers alone.
            return new(Key.OemPlus, hotkeys.CommandModifiers | hotkeys.SelectionModifiers);
        }
    }

    /// <inheritdoc/>
    protected override StyledProperty<BaselineAlignment> Property => RichInline.BaselineAlignmentProperty;

    /// <inheritdoc/>
    protected override BaselineAlignment OnValue => BaselineAlignment.Superscript;

    /// <inheritdoc/>
    protected override BaselineAlignment OffValue => BaselineAlignment.Baseline;
}
