/*
 * Strikethrough toggle on the inline text-decorations property, bound to the command-shift minus
 * key.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class StrikethroughAction : FormattingToggleAction<TextDecorationCollection>
{
	public override string Id => "Format.Strikethrough";

	public override string DisplayName => "Strikethrough";

	public override KeyGesture? Gesture => new KeyGesture(Key.OemMinus, PlatformHotkeys.GetCommandShiftModifiers(null));

	protected override StyledProperty<TextDecorationCollection?> Property => RichInline.TextDecorationsProperty;

	protected override TextDecorationCollection OnValue => TextDecorations.Strikethrough;

	/// <summary>
	/// Turning the toggle off stores null rather than an empty collection.
	/// </summary>
	protected override TextDecorationCollection? OffValue => null;
}
