/*
 * Inserts a table column beside the target cell's column, with one shared instance per direction.
 * CanExecute needs an editable host with a document and a resolvable target column. Execute
 * repeats that check, finds the target cell and its table, and inserts inside a document change
 * scope, which is wrapped in a selection scope when the host has a selection.
 */
using System.ComponentModel;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Inserts a table column before or after the current one.
/// </summary>
public sealed class InsertTableColumnAction : EditorAction
{
#pragma warning disable CS1591
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static readonly InsertTableColumnAction Before = new(false);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static readonly InsertTableColumnAction After = new(true);
#pragma warning restore

	/// <summary>
	/// Fixes the direction for this instance: it picks the Id, the display name and which document
	/// insert method Execute calls.
	/// </summary>
	private readonly bool _after;

	internal InsertTableColumnAction(bool after)
	{
		_after = after;
	}

	public override string Id => _after ? "Table.InsertColumnAfter" : "Table.InsertColumnBefore";

	public override string DisplayName => _after ? "Insert Column After" : "Insert Column Before";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly || ((IInteractiveTextHost)host).TextDocument == null)
			return false;

		return TableTargets.GetColumn(host) != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		// CanExecute is called again so a direct call does nothing when it isn't allowed; a
		// missing cell or table also ends the call without changes.
		if (!CanExecute(host) || TableTargets.GetTargetCellNode(host) is not { } cell || TextDocument.FindTable(cell) is not { } table)
			return;

		var document = ((IInteractiveTextHost)host).TextDocument!;
		// The column index comes from the target cell and says where the new column goes relative
		// to it.
		var column = TextDocument.GetCellColumnIndex(cell);
		// A using statement accepts null and disposes nothing, so with no selection only the
		// change scope is opened.
		using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
		using (document.BeginChange())
		{
			if (_after)
				document.InsertColumnAfter(table, column);
			else
				document.InsertColumnBefore(table, column);
		}
	}
}
