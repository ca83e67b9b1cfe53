using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// A property action on blocks, which may hold different values across a selection.
/// </summary>
public interface IBlockPropertyAction : IPropertyAction
{
	/// <summary>
	/// Whether every targeted block holds the same value.
	/// </summary>
	bool HasConsistentValue(ITextEditorHost host);
}

/// <summary>
/// A typed property action on blocks. Without a fixed list of values it offers none.
/// </summary>
public interface IBlockPropertyAction<T> : IPropertyAction<T>, IBlockPropertyAction
{
	IEnumerable<T> IPropertyAction<T>.GetAvailableValues() => null!;
}
