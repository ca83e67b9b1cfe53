using System.Collections;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// An action that reads and writes one value on the editor, for tools that do not know its type.
/// </summary>
public interface IPropertyAction : IEditorAction
{
	object? GetValueAsObject(ITextEditorHost host);

	void SetValueAsObject(ITextEditorHost host, object? value);

	void ClearValue(ITextEditorHost host);

	/// <summary>
	/// The values a picker offers; null when the action has no fixed list.
	/// </summary>
	IEnumerable? GetAvailableValuesAsObjects();
}
