/*
 * Three shape subtype modes, with Auto first and so the default.
 */
namespace Avalonia.Controls;

public enum PdfShapeSubtypeMode
{
    Auto,
    Standard,
    Strict
}
