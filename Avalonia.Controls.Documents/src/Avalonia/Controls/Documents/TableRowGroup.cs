/*
 * Groups table rows in a collection created on first access. Text length sums the rows and is 0
 * before that access, and materializing syncs Rows to the document.
 */
using System.ComponentModel;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents;

public class TableRowGroup : RichTextElement, IAddChild<TableRow>
{
    private RichTextElementCollection<TableRow>? _rows;

    public RichTextElementCollection<TableRow> Rows =>
        _rows ??= new RichTextElementCollection<TableRow>(this);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public Table? Table
    {
        get => Parent as Table;
        set
        {
            // The setter removes the group from its current parent table's RowGroups and adds it
            // to the new table's; null only removes it.
            if (Parent == value)
            {
                return;
            }

            (Parent as Table)?.RowGroups.Remove(this);
            value?.RowGroups.Add(this);
        }
    }

    void IAddChild<TableRow>.AddChild(TableRow tableRow) => Rows.Add(tableRow);

    internal override int GetTextLength() => _rows?.GetTotalLength() ?? 0;

    protected override void MaterializePendingChildren()
    {
        Rows.SyncToDocument();
    }
}
