/*
 * Toolbar layout choices (Auto, Mobile, Desktop) and an annotation mode of None or Draw.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls;

public enum PdfToolbarLayoutMode
{
    Auto,
    Mobile,
    Desktop
}

public enum AnnotationMode
{
    None,
    Draw
}
