using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggles italic on the current selection. Caret-collapsed toggles flow into spring-loaded state.
/// </summary>
public sealed class ItalicAction : FormattingToggleAction<FontStyle>
{
	public override string Id => "Format.Italic";
	public override string DisplayName => "Italic";

	/// <summary>
	/// The command modifier depends on the platform, such as Ctrl or Cmd.
	/// </summary>
	public override KeyGesture? Gesture => new(Key.I, PlatformHotkeys.GetCommandModifiers(null));

	protected override Avalonia.StyledProperty<FontStyle> Property => RichTextElement.FontStyleProperty;
	protected override FontStyle OnValue => FontStyle.Italic;
	protected override FontStyle OffValue => FontStyle.Normal;
}
