/*
 * Builds vertex lists for regular polygons and stars inscribed in a rectangle, and turns them into
 * StreamGeometry figures with optional rounded corners and rotation. GetPolygonPoints and
 * GetStarPoints are also called by AnnotationHitTester to rebuild outlines for hit testing. The
 * two Create methods clamp their counts, generate vertices, then hand them to BuildGeometry, which
 * picks a sharp or rounded figure and applies rotation about the bounds center.
 */
using Avalonia;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Threading;
using System.Linq;
using Avalonia.Media;
using Avalonia.Controls.Pdf.Core;

internal static class ShapeGeometry
{
    /// <summary>
    /// Clamps sides to 3..15 and outlines a regular polygon from GetPolygonPoints; rotation is in
    /// radians.
    /// </summary>
    public static StreamGeometry CreateStar(Rect bounds, int sides, double cornerRadius = 0, double rotation = 0)
    {
        sides = Math.Clamp(sides, 3, 15);
        var vertices = GetPolygonPoints(bounds, sides);
        return BuildGeometry(vertices, cornerRadius, rotation, bounds.Center);
    }

    /// <summary>
    /// Clamps points to 3..14 and innerRatio to 0.1..0.9 before generating the alternating star
    /// vertices.
    /// </summary>
    public static StreamGeometry CreateRoundedStar(Rect bounds, int points, double innerRatio = 0.5, double cornerRadius = 0, double rotation = 0)
    {
        points = Math.Clamp(points, 3, 14);
        innerRatio = Math.Clamp(innerRatio, 0.1, 0.9);
        var vertices = GetStarPoints(bounds, points, innerRatio);
        return BuildGeometry(vertices, cornerRadius, rotation, bounds.Center);
    }

    public static Point[] GetPolygonPoints(Rect bounds, int sides)
    {
        var centerX = bounds.Center.X;
        var centerY = bounds.Center.Y;
        var radiusX = bounds.Width / 2.0;
        var radiusY = bounds.Height / 2.0;
        var result = new Point[sides];
        for (var index = 0; index < sides; index++)
        {
            // Starts at -π/2, top-center since Y grows downward, and steps 2π/sides; 4 sides in
            // (0,0,100,60) yield (50,0), (100,30), (50,60), (0,30).
            var angle = (-Math.PI / 2.0) + (index * 2.0 * Math.PI / sides);
            result[index] = new Point(centerX + radiusX * Math.Cos(angle), centerY + radiusY * Math.Sin(angle));
        }
        return result;
    }

    public static Point[] GetStarPoints(Rect bounds, int points, double innerRatio)
    {
        var centerX = bounds.Center.X;
        var centerY = bounds.Center.Y;
        var outerX = bounds.Width / 2.0;
        var outerY = bounds.Height / 2.0;
        var innerX = outerX * innerRatio;
        var innerY = outerY * innerRatio;
        // Twice as many vertices as points: even indices lie on the outer ellipse and odd ones on
        // the inner ellipse scaled by innerRatio, each π/points apart (36° for 5 points).
        var count = points * 2;
        var result = new Point[count];
        for (var index = 0; index < count; index++)
        {
            var angle = (-Math.PI / 2.0) + (index * Math.PI / points);
            if (index % 2 == 0)
            {
                result[index] = new Point(centerX + outerX * Math.Cos(angle), centerY + outerY * Math.Sin(angle));
            }
            else
            {
                result[index] = new Point(centerX + innerX * Math.Cos(angle), centerY + innerY * Math.Sin(angle));
            }
        }
        return result;
    }

    private static StreamGeometry BuildGeometry(Point[] vertices, double cornerRadius, double rotation, Point center)
    {
        var geometry = new StreamGeometry();
        using (var context = geometry.Open())
        {
            // Rounding needs at least three vertices and a corner radius above 0.001; otherwise
            // straight edges are drawn.
            if (cornerRadius > 0.001 && vertices.Length >= 3)
            {
                AddRoundedFigure(context, vertices, cornerRadius);
            }
            else
            {
                AddSharpFigure(context, vertices);
            }
            if (Math.Abs(rotation) > 0.001)
            {
                // Rotation arrives in radians while RotateTransform takes degrees, and it pivots
                // on the bounds center.
                geometry.Transform = new RotateTransform(rotation * 180.0 / Math.PI, center.X, center.Y);
            }
            // Returning inside the using block still disposes the context before the caller
            // receives the geometry.
            return geometry;
        }
    }

    private static void AddSharpFigure(StreamGeometryContext context, Point[] vertices)
    {
        // EndFigure(true) closes the outline from the last vertex back to the first.
        context.BeginFigure(vertices[0], true);
        for (var i = 1; i < vertices.Length; i++)
        {
            context.LineTo(vertices[i], true);
        }
        context.EndFigure(true);
    }

    private static void AddRoundedFigure(StreamGeometryContext context, Point[] vertices, double cornerRadius)
    {
        var count = vertices.Length;
        // cornerRadius acts as a fraction of half the shortest edge, so that edge bounds every
        // corner cut.
        var shortestEdge = double.MaxValue;
        for (var i = 0; i < count; i++)
        {
            var next = vertices[(i + 1) % count];
            var dx = next.X - vertices[i].X;
            var dy = next.Y - vertices[i].Y;
            var length = Math.Sqrt(dx * dx + dy * dy);
            if (length < shortestEdge)
            {
                shortestEdge = length;
            }
        }
        // Capped at 99% of half the shortest edge so the two cuts on that edge never meet: a
        // shortest edge of 40 gives 10 for cornerRadius 0.5, and 40 capped to 19.8 for
        // cornerRadius 2.
        var maxRadius = shortestEdge / 2.0 * 0.99;
        var radius = Math.Min(cornerRadius * shortestEdge / 2.0, maxRadius);
        // Radii under half a unit fall back to sharp corners.
        if (radius < 0.5)
        {
            AddSharpFigure(context, vertices);
            return;
        }
        // The figure starts at corner 0's entry point on the closing edge, which is why the loop
        // skips LineTo when i is 0.
        var start = OffsetToward(vertices[count - 1], vertices[0], radius);
        context.BeginFigure(start, true);
        for (var i = 0; i < count; i++)
        {
            var previous = vertices[(i - 1 + count) % count];
            var corner = vertices[i];
            var next = vertices[(i + 1) % count];
            var entry = OffsetToward(previous, corner, radius);
            var exit = OffsetToward(next, corner, radius);
            if (i > 0)
            {
                context.LineTo(entry, true);
            }
            // Control points sit 55% of the way from entry and exit toward the corner, bending the
            // curve around it.
            var control1 = new Point(entry.X + 0.55 * (corner.X - entry.X), entry.Y + 0.55 * (corner.Y - entry.Y));
            var control2 = new Point(exit.X + 0.55 * (corner.X - exit.X), exit.Y + 0.55 * (corner.Y - exit.Y));
            context.CubicBezierTo(control1, control2, exit, true);
        }
        // Closing draws the straight run from the last corner's exit back to the start point.
        context.EndFigure(true);
    }

    private static Point OffsetToward(Point target, Point origin, double distance)
    {
        var dx = target.X - origin.X;
        var dy = target.Y - origin.Y;
        var length = Math.Sqrt(dx * dx + dy * dy);
        // Coincident points have no direction, so the origin is returned instead of dividing by
        // zero.
        if (length < 0.001)
        {
            return origin;
        }
        return new Point(origin.X + dx / length * distance, origin.Y + dy / length * distance);
    }
}
