/*
 * Holds list marker settings as an immutable record struct. Its properties are init-only over
 * readonly fields, so values are fixed through an object initializer or a with expression. Default
 * leaves all four properties null.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public readonly record struct ListFormatting
{
    public TextMarkerStyle? MarkerStyle
    {
        get => _markerStyle;
        init => _markerStyle = value;
    }

    /// <summary>
    /// Not range-checked, so zero or negative values are stored as given.
    /// </summary>
    public int? StartIndex
    {
        get => _startIndex;
        init => _startIndex = value;
    }

    public double? MarkerOffset
    {
        get => _markerOffset;
        init => _markerOffset = value;
    }

    public TextAlignment? MarkerAlignment
    {
        get => _markerAlignment;
        init => _markerAlignment = value;
    }

    public static ListFormatting Default => default;

    private readonly TextMarkerStyle? _markerStyle;
    private readonly int? _startIndex;
    private readonly double? _markerOffset;
    private readonly TextAlignment? _markerAlignment;
}
