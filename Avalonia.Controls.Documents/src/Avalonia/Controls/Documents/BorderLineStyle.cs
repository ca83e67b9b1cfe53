/*
 * Lists border line styles, from None at zero through two dash-dot variants.
 */
namespace Avalonia.Controls.Documents
{
    internal enum BorderLineStyle
    {
        None = 0,
        Solid = 1,
        Double = 2,
        Dotted = 3,
        Dashed = 4,
        DashDot = 5,
        DashDotDot = 6,
    }
}
