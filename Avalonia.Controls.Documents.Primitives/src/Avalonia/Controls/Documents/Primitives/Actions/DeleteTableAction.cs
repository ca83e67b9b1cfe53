/*
 * Removes the whole table resolved from the host as one document change. Execute calls CanExecute
 * first, so a read-only editor, a host without a document, or one with no target table leaves the
 * document untouched.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class DeleteTableAction : EditorAction
{
    public override string Id => "Table.DeleteTable";

    public override string DisplayName => "Delete Table";

    public override bool CanExecute(ITextEditorHost host)
    {
        // The document check runs first, so table lookup is never attempted without a document.
        if (host.IsReadOnly || host.TextDocument == null)
            return false;

        return TableTargets.GetTargetTable(host) != null;
    }

    public override void Execute(ITextEditorHost host)
    {
        if (!CanExecute(host) || TableTargets.GetTargetTable(host)?.Model is not { } table)
            return;

        var document = host.TextDocument!;
        // When there is no selection, the using statement receives null, which C# allows and skips
        // on dispose, so the change runs without a selection context.
        using (host.Selection is { } selection ? document.BeginSelectionContext(selection) : null)
        using (document.BeginChange())
            document.RemoveTable(table);
    }
}
