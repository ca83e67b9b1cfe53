/*
 * Holds a table column width as a plain value and grid unit that convert to and from GridLength
 * field by field.
 */
using Avalonia.Controls;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public readonly record struct TableColumnWidth(double Value, GridUnitType UnitType)
{
    public GridLength ToGridLength() => new(Value, UnitType);

    public static TableColumnWidth FromGridLength(GridLength gl) =>
        new(gl.Value, gl.GridUnitType);
}
#pragma warning restore CA1815
