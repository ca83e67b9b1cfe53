/*
 * Block padding action with presets from 0 to 20 in steps of 5, applied to table cells.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public class PaddingAction : BlockPropertyAction<Thickness>
{
	public override string Id => "Block.Padding";

	public override string DisplayName => "Padding";

	public override KeyGesture? Gesture => null;

	protected override StyledProperty<Thickness> Property => Block.PaddingProperty;

	/// <summary>
	/// Targets table cells rather than the default targets, so padding changes the insets of cells.
	/// </summary>
	protected override RichTextElement[] ResolveTargetElements(ITextEditorHost host)
	{
		return TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.TableCell);
	}

	/// <summary>
	/// A fresh array is built on each call, matching the margin presets.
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
