/*
 * Restores one page setup change by handing saved DocumentFormatting back to the document's
 * ApplyPageSetup. Undo applies the formatting from before the change and Redo the formatting after
 * it. Both values are fixed at construction, and the unit never merges with another.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Undo unit for page setup action on a <see cref="TextDocument"/>.
/// </summary>
internal sealed class PageSetupUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly TextDocument _document;
    private readonly DocumentFormatting _oldFormatting;
    private readonly DocumentFormatting _newFormatting;

    public PageSetupUndoUnit(TextDocument document, DocumentFormatting oldFormatting, DocumentFormatting newFormatting)
    {
        _document = document;
        _oldFormatting = oldFormatting;
        _newFormatting = newFormatting;
    }

    public string Description => "Change Page Setup";

    public void Undo() => _document.ApplyPageSetup(_oldFormatting);

    public void Redo() => _document.ApplyPageSetup(_newFormatting);

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;
}
