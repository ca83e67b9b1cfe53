/*
 * Splits a merged table cell, enabled only for a writable document whose target cell spans several
 * rows or columns. Execute repeats that check, then finds the cell's table and splits inside one
 * document change.
 */
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class SplitTableCellAction : EditorAction
{
	public override string Id => "Table.SplitCell";

	public override string DisplayName => "Split Cell";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly || ((IInteractiveTextHost)host).TextDocument == null)
		{
			return false;
		}
		TableCell cell = TableTargets.GetTargetCellNode(host)?.Materialize() as TableCell;
		if (cell != null)
		{
			// A cell can be split only if it spans more than one column or more than one row.
			if (cell.ColumnSpan <= 1)
			{
				return cell.RowSpan > 1;
			}
			return true;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
		// Execute also stops when the target node does not materialize to a TableCell or does not
		// sit inside a table.
		if (!CanExecute(host) || TableTargets.GetTargetCellNode(host) is not { } node || node.Materialize() is not TableCell cell
			|| TextDocument.FindTable(node) is not { } table)
			return;

		var document = ((IInteractiveTextHost)host).TextDocument!;
		// The selection context opens only when the host has a selection; a null in using is
		// allowed and is simply skipped.
		using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
		using (document.BeginChange())
			document.SplitCell(table, cell);
	}
}
