/*
 * Base for actions that read and write one styled property over the selection. GetValue reports
 * the value to show in the UI, SetValue applies a value to the selection, and ClearValue removes
 * it. An empty selection works on pending (springloaded) formatting, and a non-empty one works on
 * the range.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public abstract class PropertyAction<T> : EditorAction, IPropertyAction<T>, IPropertyAction, IEditorAction
{
	protected abstract StyledProperty<T> Property { get; }

	public abstract IEnumerable<T> GetAvailableValues();

	public override bool CanExecute(ITextEditorHost host)
	{
		if (((IInteractiveTextHost)host).Selection != null)
		{
			return !host.IsReadOnly;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
	}

	/// <summary>
	/// Tried in order: the pending value of an empty selection, the range's value, the value of the
	/// element around the caret, the root owner's value, and finally default(T).
	/// </summary>
	public virtual T GetValue(ITextEditorHost host)
	{
		TextSelection selection = ((IInteractiveTextHost)host).Selection;
		if (selection != null)
		{
			T value;
			if (((TextRange)selection).IsEmpty && selection.TryGetSpringloadProperty(Property, out value))
			{
				return value;
			}
			T selectionValue;
			if (((TextRange)selection).TryGetPropertyValue(Property, out selectionValue))
			{
				return selectionValue;
			}
			T caretValue;
			if (((TextRange)selection).IsEmpty && TryGetPropertyFromCaretElement(selection, out caretValue))
			{
				return caretValue;
			}
		}
		AvaloniaObject? owner = ((IInteractiveTextHost)host).TextDocument?.RootNode?.Owner;
		if (owner != null)
		{
			return owner.GetValue(Property);
		}
		return default(T)!;
	}

	/// <summary>
	/// False only when there is no caret or no containing element. Otherwise the element's value is
	/// used even if it was never set locally.
	/// </summary>
	private bool TryGetPropertyFromCaretElement(TextSelection selection, out T? value)
	{
		value = default(T);
		TextPointer caretPosition = selection.CaretPosition;
		if (caretPosition == null)
		{
			return false;
		}
		RichTextElement containingElement = caretPosition.GetContainingElement();
		if (containingElement == null)
		{
			return false;
		}
		value = containingElement.GetValue(Property);
		return true;
	}

	/// <summary>
	/// Null values are ignored, so this can't be used to clear the property. ClearValue does that.
	/// </summary>
	public virtual void SetValue(ITextEditorHost host, T value)
	{
		TextSelection selection = ((IInteractiveTextHost)host).Selection;
		if (selection != null && value != null)
		{
			((TextRange)selection).ApplyPropertyValue(Property, value);
		}
	}

	public override object? GetState(ITextEditorHost host)
	{
		return GetValue(host);
	}

	/// <summary>
	/// An empty selection clears only pending formatting. A non-empty one clears the property
	/// across the range.
	/// </summary>
	public virtual void ClearValue(ITextEditorHost host)
	{
		TextSelection selection = ((IInteractiveTextHost)host).Selection;
		if (selection != null)
		{
			if (((TextRange)selection).IsEmpty)
			{
				selection.ClearSpringloadProperty((AvaloniaProperty)Property);
			}
			else
			{
				((TextRange)selection).ClearPropertyValue((StyledProperty<T>)Property);
			}
		}
	}
}
