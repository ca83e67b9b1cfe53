using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Defines a command that can be executed against an <see cref="ITextEditorHost"/>.
/// </summary>
public interface IEditorAction
{
	/// <summary>
	/// Gets the unique identifier for this action.
	/// </summary>
	string Id { get; }

	/// <summary>
	/// Gets the display name for this action.
	/// </summary>
	string DisplayName { get; }

	/// <summary>
	/// Gets the key gesture for this action.
	/// </summary>
	KeyGesture? Gesture { get; }

	/// <summary>
	/// Determines whether this action can be executed.
	/// </summary>
	/// <param name="host">The host instance this action should be allowed to modify.</param>
	/// <returns><see langword="true" /> if this action can be performed, otherwise <see langword="false" />.</returns>
	bool CanExecute(ITextEditorHost host);

	/// <summary>
	/// Executes the action.
	/// </summary>
	/// <param name="host">The host instance this action should act upon.</param>
	void Execute(ITextEditorHost host);

	/// <summary>
	/// Executes the action asynchronously.
	/// </summary>
	/// <param name="host">The host instance this action should act upon.</param>
	Task ExecuteAsync(ITextEditorHost host);

	/// <summary>
	/// Gets the current state of the action for a given host. For a toggle-able action,
	/// may return boolean; for a property action, returns value of arbitrary type.
	/// </summary>
	/// <param name="host">The host instance to query this action for state.</param>
	/// <returns>The current action state.</returns>
	[EditorBrowsable(EditorBrowsableState.Never)]
	object? GetState(ITextEditorHost host) => null;
}
