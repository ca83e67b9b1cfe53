/*
 * Declares text annotation alignment choices and shape kinds; ShapeType starts with None as its
 * default.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls;

public enum TextAnnotationAlignment
{
    Left,
    Center,
    Right,
    Justified
}

public enum ShapeType
{
    None,
    Line,
    Rectangle,
    Circle,
    Arrow,
    Text,
    Polygon,
    Star
}
