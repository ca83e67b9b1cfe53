using System.Collections;
using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// An action accesses a singular generic property.
/// </summary>
public interface IPropertyAction<T> : IPropertyAction
{
	/// <summary>
	/// Gets the current value of the action.
	/// </summary>
	T GetValue(ITextEditorHost host);

	/// <summary>
	/// Sets the current value of the action.
	/// </summary>
	void SetValue(ITextEditorHost host, T value);

	/// <summary>
	/// Gets a collection of values supported by this action.
	/// </summary>
	IEnumerable<T> GetAvailableValues();

	object? IPropertyAction.GetValueAsObject(ITextEditorHost host)
	{
		return GetValue(host);
	}

	void IPropertyAction.SetValueAsObject(ITextEditorHost host, object? value)
	{
		// A value of the wrong type is ignored without error; null is ignored too, since "is T"
		// never matches null.
		if (value is T t)
			SetValue(host, t);
	}

	/// <summary>
	/// Clears the current value of the action.
	/// </summary>
	new void ClearValue(ITextEditorHost host)
	{
		((IPropertyAction)this).ClearValue(host);
	}

	/// <summary>
	/// Returns null whenever GetAvailableValues does, as it does for the foreground colour action.
	/// </summary>
	IEnumerable? IPropertyAction.GetAvailableValuesAsObjects()
	{
		return GetAvailableValues();
	}
}
