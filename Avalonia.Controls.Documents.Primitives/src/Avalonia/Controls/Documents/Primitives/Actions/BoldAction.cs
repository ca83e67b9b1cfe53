/*
 * Declares the bold toggle, which switches the rich-text font weight between Bold and Normal. The
 * shared toggle logic is inherited from the generic formatting toggle base, and this class only
 * supplies the property and its two values.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.TextFormatting.Unicode;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class BoldAction : FormattingToggleAction<FontWeight>
{
    public override string Id => "Format.Bold";

    public override string DisplayName => "Bold";

    /// <summary>
    /// A new gesture is built on each read: the B key plus whatever command modifier the platform
    /// hotkey helper reports.
    /// </summary>
    public override KeyGesture? Gesture => new(Key.B, PlatformHotkeys.GetCommandModifiers(null));

    protected override StyledProperty<FontWeight> Property => RichTextElement.FontWeightProperty;

    protected override FontWeight OnValue => FontWeight.Bold;

    protected override FontWeight OffValue => FontWeight.Normal;
}
