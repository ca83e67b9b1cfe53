/*
 * List marker styles: None, four shapes, then roman, lettered and decimal numbering; each shape
 * sits one higher than in ListMarkerShapeKind.
 */
namespace Avalonia.Controls.Documents.Primitives.DocumentNodes
{
    public enum TextMarkerStyle
    {
        None = 0,
        Disc = 1,
        Circle = 2,
        Square = 3,
        Box = 4,
        LowerRoman = 5,
        UpperRoman = 6,
        LowerLatin = 7,
        UpperLatin = 8,
        Decimal = 9,

        // The editor's names for the lettered styles.
        LowerAlpha = LowerLatin,
        UpperAlpha = UpperLatin,
    }
}
