/*
 * Models one table row. Its cells live in a collection created on first access to Cells, and
 * IAddChild adds to that collection. Height is a styled property, flagged Dirty in
 * PropertyValueStore when the type is first used. Text length sums the cells and is 0 while no
 * cell collection exists, and materializing syncs Cells to the document.
 */
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents;

public class TableRow : RichTextElement, IAddChild<TableCell>
{
    private RichTextElementCollection<TableCell>? _cells;

    public static readonly StyledProperty<double> HeightProperty =
        AvaloniaProperty.Register<TableRow, double>(nameof(Height));

    static TableRow()
    {
        PropertyValueStore.Set(HeightProperty, AttachmentFlags.Dirty);
    }

    public double Height
    {
        get => GetValue(HeightProperty);
        set => SetValue(HeightProperty, value);
    }

    public RichTextElementCollection<TableCell> Cells =>
        _cells ??= new RichTextElementCollection<TableCell>(this);

    internal TableRowGroup? RowGroup { get; set; }

    void IAddChild<TableCell>.AddChild(TableCell tableCell) => Cells.Add(tableCell);

    internal override int GetTextLength() => _cells?.GetTotalLength() ?? 0;

    protected override void MaterializePendingChildren()
    {
        Cells.SyncToDocument();
    }
}
