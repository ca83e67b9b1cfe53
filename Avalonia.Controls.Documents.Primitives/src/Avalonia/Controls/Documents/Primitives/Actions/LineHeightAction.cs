using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Sets the line height of the block containing the caret or selection.
/// </summary>
public class LineHeightAction : BlockPropertyAction<double>
{
	public override string Id => "Block.LineHeight";
	public override string DisplayName => "Line Height";
	public override Avalonia.Input.KeyGesture? Gesture => null;

	protected override Avalonia.StyledProperty<double> Property => Block.LineHeightProperty;

	/// <summary>
	/// These are the preset values offered to the user; SetValue may still accept other values.
	/// </summary>
	public override IEnumerable<double>? GetAvailableValues() => new[] { 14.0, 16.0, 18.0, 20.0, 24.0, 28.0, 32.0 };
}
