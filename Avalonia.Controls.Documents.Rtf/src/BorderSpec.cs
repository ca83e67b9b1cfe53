/*
 * Immutable border description holding a style, a width, an ARGB color as a uint and a spacing
 * value.
 */
using Avalonia.Controls.Documents.Serialization.Rtf;

internal readonly record struct BorderSpec
{
    public BlockBorderStyle Style { get; init; }

    public double Width { get; init; }

    public uint ColorArgb { get; init; }

    public double Space { get; init; }

    /// <summary>
    /// Prints every property under the label BlockBorder rather than the type's own name.
    /// </summary>
    public override string ToString()
    {
        return $"BlockBorder {{ Style = {Style}, Width = {Width}, ColorArgb = {ColorArgb}, Space = {Space} }}";
    }
}
