/*
 * Inserts a table row before or after the target row, with one shared instance per direction.
 * CanExecute and Execute both resolve the same target row. Execute passes that row's model node to
 * the document, inside a change scope and, when there is a selection, a selection scope.
 */
using System.ComponentModel;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Inserts a table row before or after the current one.
/// </summary>
public sealed class InsertTableRowAction : EditorAction
{
#pragma warning disable CS1591
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static readonly InsertTableRowAction Before = new(false);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static readonly InsertTableRowAction After = new(true);
#pragma warning restore

	/// <summary>
	/// Chooses the direction, which sets the Id, the display name and whether InsertRowAfter or
	/// InsertRowBefore runs.
	/// </summary>
	private readonly bool _after;

	internal InsertTableRowAction(bool after)
	{
		_after = after;
	}

	public override string Id => _after ? "Table.InsertRowAfter" : "Table.InsertRowBefore";

	public override string DisplayName => _after ? "Insert Row After" : "Insert Row Before";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly || ((IInteractiveTextHost)host).TextDocument == null)
			return false;

		return TableTargets.GetTargetRow(host) != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		// Returns with no change when the action isn't allowed or the target row has no model node
		// to hand to the document.
		if (!CanExecute(host) || TableTargets.GetTargetRow(host)?.Model is not { } row)
			return;

		var document = ((IInteractiveTextHost)host).TextDocument!;
		// The selection scope is opened only when a selection exists; a null using resource is
		// skipped.
		using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
		using (document.BeginChange())
		{
			if (_after)
				document.InsertRowAfter(row);
			else
				document.InsertRowBefore(row);
		}
	}
}
