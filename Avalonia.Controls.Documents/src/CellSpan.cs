using System.Text;

/// <summary>One cell's grid placement inside a table cell grid.</summary>
internal readonly record struct CellSpan(
    int Row, int Column, int RowSpan, int ColumnSpan)
{
    /// <summary>
    /// The output is labelled "TableCellSlot" rather than the record's type name, for example
    /// "TableCellSlot { Row = 0, Column = 1, RowSpan = 1, ColumnSpan = 2 }".
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("TableCellSlot");
        builder.Append(" { ");
        // PrintMembers returns true when it wrote members; with four positional members it always
        // does, so the space before the closing brace is always added.
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }
}
