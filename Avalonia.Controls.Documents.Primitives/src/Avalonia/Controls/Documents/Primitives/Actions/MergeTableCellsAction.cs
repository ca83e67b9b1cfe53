/*
 * Merges two or more table cells into one. GetSelectedCells gathers the cells, and CanExecute
 * requires at least two of them. Execute then finds the table through the first cell and merges
 * inside a selection context and a change scope. Afterwards it moves the caret to the position
 * that the merge returns.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class MergeTableCellsAction : EditorAction
{
	public override string Id => "Table.MergeCells";

	public override string DisplayName => "Merge Cells";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly || ((IInteractiveTextHost)host).TextDocument == null)
		{
			return false;
		}
		return GetSelectedCells(host).Count >= 2;
	}

	/// <summary>
	/// An explicit cell selection wins. Otherwise the list holds the selection's start cell, then
	/// its end cell, then any other target cells, each added only once. With no selection it is
	/// empty.
	/// </summary>
	private static List<TableCell> GetSelectedCells(ITextEditorHost host)
	{
		List<TableCell> cells = new List<TableCell>();
		TextSelection selection = ((IInteractiveTextHost)host).Selection;
		if (selection == null)
		{
			return cells;
		}
		IReadOnlyList<TableCell> selectedCells = selection.CellSelection;
		if (selectedCells != null && selectedCells.Count > 0)
		{
			return new List<TableCell>(selectedCells);
		}
		TextDocument textDocument = ((IInteractiveTextHost)host).TextDocument;
		if (textDocument == null)
		{
			return cells;
		}
		TableSelectionHelpers.GetSelectionEndCells(textDocument, selection, out TableCell startCell, out TableCell endCell);
		if (startCell != null)
		{
			cells.Add(startCell);
		}
		if (endCell != null && !cells.Contains(endCell))
		{
			cells.Add(endCell);
		}
		foreach (RichTextElement element in TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.TableCell))
		{
			if (element is TableCell cell && !cells.Contains(cell))
			{
				cells.Add(cell);
			}
		}
		return cells;
	}

	public override void Execute(ITextEditorHost host)
	{
		var cells = GetSelectedCells(host);
		// CanExecute gathers the cells again, so this runs only when that second pass also finds
		// at least two.
		if (!CanExecute(host) || cells[0].Model is not { } first || TextDocument.FindTable(first) is not { } table)
			return;

		var document = ((IInteractiveTextHost)host).TextDocument!;
		var selection = ((IInteractiveTextHost)host).Selection!;
		TextPointer? caret;
		using (document.BeginSelectionContext(selection))
		using (document.BeginChange())
			caret = document.MergeCells(table, cells);
		// The caret moves only after both scopes have closed, and only when the merge reports a
		// position.
		if (caret != null)
			selection.MoveTo(caret);
	}
}
