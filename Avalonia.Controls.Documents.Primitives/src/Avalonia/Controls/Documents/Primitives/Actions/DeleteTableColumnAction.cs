/*
 * Removes the column that holds the target cell from its table, as one document change. Execute
 * runs CanExecute first and then looks up the cell node and the table that contains it, and if
 * either lookup fails nothing happens.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class DeleteTableColumnAction : EditorAction
{
    public override string Id => "Table.DeleteColumn";

    public override string DisplayName => "Delete Column";

    public override bool CanExecute(ITextEditorHost host)
    {
        // The document check runs first. The action then needs a writable editor and a target
        // cell.
        if (host.IsReadOnly || host.TextDocument == null)
            return false;

        return TableTargets.GetTargetCell(host) != null;
    }

    public override void Execute(ITextEditorHost host)
    {
        if (!CanExecute(host) || TableTargets.GetTargetCellNode(host) is not { } cell || TextDocument.FindTable(cell) is not { } table)
            return;

        var document = host.TextDocument!;
        // The column index is read from the cell itself. With no selection, the null using
        // resource is skipped and the removal still runs.
        using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
        using (document.BeginChange())
            document.RemoveColumn(table, TextDocument.GetCellColumnIndex(cell));
    }
}
