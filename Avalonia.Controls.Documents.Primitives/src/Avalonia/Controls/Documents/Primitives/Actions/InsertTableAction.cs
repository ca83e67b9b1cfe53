using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Inserts a new table at the current selection, or into the current cell when the selection is already
/// inside a table. The table is filled with <see cref="DefaultRowCount"/> rows of
/// <see cref="DefaultColumnCount"/> cells.
/// </summary>
public sealed class InsertTableAction : EditorAction
{
	private const int DefaultRowCount = 3;
	private const int DefaultColumnCount = 3;

	public override string Id => "Table.Insert";
	public override string DisplayName => "Insert Table";

	public override bool CanExecute(ITextEditorHost host)
	{
		return !host.IsReadOnly &&
			   ((IInteractiveTextHost)host).TextDocument != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		ExecuteWithSize(host, DefaultRowCount, DefaultColumnCount);
	}

	/// <summary>
	/// Inserts a new table at the current selection, or into the current cell when the selection is already
	/// inside a table, with the specified row and column counts.
	/// </summary>
	public void ExecuteWithSize(ITextEditorHost host, int rowCount, int colCount)
	{
		var doc = ((IInteractiveTextHost)host).TextDocument;
		if (doc == null)
			return;

		var selection = ((IInteractiveTextHost)host).Selection;
		// With no selection, a null disposable is passed to using, which is allowed, so the change
		// still runs.
		using (selection != null ? doc.BeginSelectionContext(selection) : null)
		using (doc.BeginChange())
		{
			var block = TableTargets.GetBlock(host);

			// Inside a table cell, the new table is nested in that cell instead of being placed at
			// the caret.
			if (block?.TableCell != null)
				// Already in a table, insert at current cell
				doc.InsertTable(block.TableCell, rowCount, colCount);
			else
				// Insert new table at current location
				doc.InsertTable(rowCount, colCount);

			// Pending changes are flushed before BeginChange ends.
			doc.FlushPendingReferences();
		}
	}
}
