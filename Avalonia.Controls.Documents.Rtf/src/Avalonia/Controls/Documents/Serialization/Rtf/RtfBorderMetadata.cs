/*
 * Immutable value holding a border's type, its width and spacing in twips, and an optional color
 * index.
 */
namespace Avalonia.Controls.Documents.Serialization.Rtf;

public readonly record struct RtfBorderMetadata
{
    public string Type { get; init; }

    public int WidthTwips { get; init; }

    public int? ColorIndex { get; init; }

    public int SpaceTwips { get; init; }
}
