/*
 * Kinds of annotation edit, with Other pinned to 0 as the default.
 */
namespace Avalonia.Controls;

public enum PdfAnnotationOperation
{
    Other = 0,
    AddShape,
    AddInk,
    AddMarkup,
    StickyNote,
    Link,
    EditText,
    Modify,
    Delete,
    Redact
}
