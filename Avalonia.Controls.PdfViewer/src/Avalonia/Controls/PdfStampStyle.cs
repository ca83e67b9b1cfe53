/*
 * Five visual styles for stamps, with Classic first and so the default.
 */
namespace Avalonia.Controls;

public enum PdfStampStyle
{
    Classic,
    Flat,
    Outline,
    Legal,
    Pill
}
