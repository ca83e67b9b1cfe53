namespace Avalonia.Controls.Documents.Serialization.Markdown;

/// <summary>
/// How a hard line break is written in Markdown output.
/// </summary>
public enum MarkdownHardBreak
{
    Space,
    Backslash,

    /// <summary>
    /// Two trailing spaces; the same as <see cref="Space"/>.
    /// </summary>
    TwoSpaces = Space,
}
