/*
 * Table-wide settings: optional column widths, plus the width and optional ARGB colour of the
 * borders between cells.
 */
namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public readonly record struct TableFormatting
{
    public TableColumnWidth[]? Columns { get; init; }
    /// <summary>
    /// Not nullable, so an unset width reads as zero.
    /// </summary>
    public double InsideBorderWidth { get; init; }
    public uint? InsideBorderArgb { get; init; }

    public static TableFormatting Default { get; } = new();
}
#pragma warning restore CA1815
