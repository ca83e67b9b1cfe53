/*
 * The four drawn list marker shapes, numbered from zero with Disc as default.
 */
namespace Avalonia.Controls.Documents.Primitives.DocumentNodes
{
    internal enum ListMarkerShapeKind
    {
        Disc = 0,
        Circle = 1,
        Square = 2,
        Box = 3,
    }
}
