/*
 * Removes the row resolved from the host as one document change. Execute reruns CanExecute, so a
 * read-only editor, a missing document or a missing target row returns without changes.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class DeleteTableRowAction : EditorAction
{
    public override string Id => "Table.DeleteRow";

    public override string DisplayName => "Delete Row";

    public override bool CanExecute(ITextEditorHost host)
    {
        // The document check runs first. The action then needs a writable editor and a target row.
        if (host.IsReadOnly || host.TextDocument == null)
            return false;

        return TableTargets.GetTargetRow(host) != null;
    }

    public override void Execute(ITextEditorHost host)
    {
        if (!CanExecute(host) || TableTargets.GetTargetRow(host)?.Model is not { } row)
            return;

        var document = host.TextDocument!;
        // A host with no selection passes null to using, which C# allows and skips on dispose.
        using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
        using (document.BeginChange())
            document.RemoveTableRow(row);
    }
}
