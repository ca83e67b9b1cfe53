/*
 * Works side by side on Thickness values: clamping negative sides to zero, adding two thicknesses,
 * summing any number of them, and turning one into the Size its sides take up.
 */
using Avalonia;
using System;
using System.Linq;

internal static class ThicknessExtensions
{
    /// <summary>
    /// Sanitizes the thickness object.
    /// </summary>
    /// <param name="thickness">The thickness.</param>
    public static Thickness ClampNonNegative(this Thickness thickness)
    {
        // For example, (-2, 3, 0, -1) becomes (0, 3, 0, 0).
        return new Thickness(
            Math.Max(0, thickness.Left),
            Math.Max(0, thickness.Top),
            Math.Max(0, thickness.Right),
            Math.Max(0, thickness.Bottom));
    }

    public static Thickness Add(this Thickness thickness, Thickness value)
    {
        return new Thickness(
            thickness.Left + value.Left,
            thickness.Top + value.Top,
            thickness.Right + value.Right,
            thickness.Bottom + value.Bottom);
    }
    
    public static Size GetTotalSize(this Thickness thickness)
    {
        // Width adds left and right, and height adds top and bottom: (1, 2, 3, 4) gives 4 by 6.
        return new Size(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);
    }

    /// <summary>
    /// An empty array gives a zero thickness, since Sum over no items is 0.
    /// </summary>
    public static Thickness Sum(params Thickness[] thickness)
    {
        return new Thickness(
            thickness.Sum(x => x.Left),
            thickness.Sum(x => x.Top),
            thickness.Sum(x => x.Right),
            thickness.Sum(x => x.Bottom));
    }
}
