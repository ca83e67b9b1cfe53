/*
 * Annotation and markup tools the viewer can select, with None as the default.
 */
namespace Avalonia.Controls;

public enum PdfViewerTool
{
    None,
    Highlight,
    Underline,
    Strikeout,
    Squiggly,
    Redact,
    Draw,
    Shape,
    Text,
    Note,
    Link,
    Stamp
}
