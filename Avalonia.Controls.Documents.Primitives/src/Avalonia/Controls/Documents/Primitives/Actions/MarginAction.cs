/*
 * Block margin action whose preset choices are uniform thicknesses from 0 to 20 in steps of 5.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public class MarginAction : BlockPropertyAction<Thickness>
{
	public override string Id => "Block.Margin";

	public override string DisplayName => "Margin";

	public override KeyGesture? Gesture => null;

	protected override StyledProperty<Thickness> Property => Block.MarginProperty;

	/// <summary>
	/// A new array is built on each call, so callers can't change the shared presets.
	/// </summary>
	public override IEnumerable<Thickness> GetAvailableValues()
	{
		return new Thickness[5]
		{
			new Thickness(0.0),
			new Thickness(5.0),
			new Thickness(10.0),
			new Thickness(15.0),
			new Thickness(20.0)
		};
	}
}
