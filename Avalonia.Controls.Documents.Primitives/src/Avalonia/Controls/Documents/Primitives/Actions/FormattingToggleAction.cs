using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Primitives.Actions;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Base for simple on/off formatting actions where two distinct values represent "on" and "off".
/// </summary>
public abstract class FormattingToggleAction<T> : EditorAction, IToggleAction
{
	/// <summary>
	/// Gets the property to toggle.
	/// </summary>
	protected abstract Avalonia.StyledProperty<T> Property { get; }

	/// <summary>
	/// Gets the value to use when toggling the property on.
	/// </summary>
	protected abstract T OnValue { get; }

	/// <summary>
	/// Gets the value to use when toggling the property off.
	/// </summary>
	protected abstract T OffValue { get; }

	/// <inheritdoc/>
	public override bool CanExecute(ITextEditorHost host)
	{
		// The host is cast to IInteractiveTextHost without a check, so a host that doesn't
		// implement it throws InvalidCastException.
		return ((IInteractiveTextHost)host).Selection != null &&
			host.IsReadOnly == false;
	}

	/// <inheritdoc/>
	public override void Execute(ITextEditorHost host)
	{
		var selection = ((IInteractiveTextHost)host).Selection;
		// Sets OnValue or OffValue on the selection depending on what it currently holds; a null
		// selection does nothing.
		selection?.TogglePropertyValue(Property, OnValue, OffValue);
	}

	/// <inheritdoc/>
	public bool IsChecked(ITextEditorHost host)
	{
		var selection = ((IInteractiveTextHost)host).Selection;
		if (selection == null)
			return false;

		if (selection.IsEmpty)
		{
			// With a collapsed selection, a pending spring-loaded value takes precedence, so
			// toggling before typing shows right away.
			if (selection.TryGetSpringloadProperty(Property, out var springloaded))
				return EqualityComparer<T>.Default.Equals(springloaded, OnValue);

			var current = selection.GetCurrentValue(Property);
			return EqualityComparer<T>.Default.Equals(current, OnValue);
		}

		// A mixed selection has no single value and reads as unchecked.
		return selection.TryGetPropertyValue(Property, out var value) &&
			EqualityComparer<T>.Default.Equals(value, OnValue);
	}

	/// <inheritdoc/>
	public override object GetState(ITextEditorHost host)
	{
		return IsChecked(host);
	}
}
