/*
 * Hands out shared Pen objects from a static dictionary keyed by brush, thickness, dash style,
 * line cap and line join, so equal requests return the same instance. At 300 entries, half the
 * entries are removed before a new pen is added.
 */
using System.Collections.Generic;
using Avalonia.Media;

internal static class PenCache
{
    private const int MaximumPenCount = 300;
    private static readonly Dictionary<(IBrush Brush, double Thickness, IDashStyle? DashStyle, PenLineCap LineCap, PenLineJoin LineJoin), Pen> Pens = new();

    public static int CachedCount => Pens.Count;

    /// <summary>
    /// Returns a cached pen for the given brush, thickness, dash style, line cap and line join.
    /// </summary>
    public static Pen GetPen(
        IBrush brush,
        double thickness = 1,
        IDashStyle? dashStyle = null,
        PenLineCap lineCap = PenLineCap.Flat,
        PenLineJoin lineJoin = PenLineJoin.Miter)
    {
        var key = (brush, thickness, dashStyle, lineCap, lineJoin);
        if (!Pens.TryGetValue(key, out var pen))
        {
            if (Pens.Count >= MaximumPenCount)
                CacheTrimmer.TrimHalf(Pens);

            // Every caller with this key shares the returned pen, so changing its properties
            // affects all of them.
            pen = new Pen(brush, thickness, dashStyle, lineCap, lineJoin);
            Pens[key] = pen;
        }

        return pen;
    }

    public static void ClearPens()
    {
        Pens.Clear();
    }
}
