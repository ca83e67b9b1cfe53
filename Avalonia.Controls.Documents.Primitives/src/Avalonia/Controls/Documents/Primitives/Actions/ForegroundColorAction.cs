using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Sets or clears the foreground color of the selection.
/// </summary>
public sealed class ForegroundColorAction : PropertyAction<IBrush>
{
	public override string Id => "Format.ForegroundColor";
	public override string DisplayName => "Text Color";

	/// <summary>
	/// The brush is applied to text elements, so it colours the text runs within the selection.
	/// </summary>
	protected override Avalonia.StyledProperty<IBrush> Property => RichTextElement.ForegroundProperty;

	/// <summary>
	/// No fixed palette is offered, so a caller has to supply any brush itself.
	/// </summary>
	public override IEnumerable<IBrush>? GetAvailableValues() => null;
}
