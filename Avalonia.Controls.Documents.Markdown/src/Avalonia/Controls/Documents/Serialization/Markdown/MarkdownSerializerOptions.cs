/*
 * Holds init-only settings choosing which Markdown characters and hard-break style are used, with
 * one shared default instance.
 */
namespace Avalonia.Controls.Documents.Serialization.Markdown;

public sealed class MarkdownSerializerOptions
{
    /// <summary>
    /// With no initializer this defaults to Space, the enum's zero value.
    /// </summary>
    public MarkdownHardBreak HardBreak { get; init; }

    public char BulletMarker { get; init; } = '-';

    public char EmphasisChar { get; init; } = '*';

    public char FenceChar { get; init; } = '`';

    public char OrderedDelimiter { get; init; } = '.';

    public static MarkdownSerializerOptions Default { get; } = new();
}
