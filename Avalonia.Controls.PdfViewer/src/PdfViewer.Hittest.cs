/*
 * Decides whether a point, in the same space as an annotation's bounds, lands on that annotation
 * within a tolerance distance. HitTest dispatches on the annotation type to one shape-specific
 * test, and types it does not list never hit. Filled shapes (non-zero interior alpha) hit anywhere
 * inside, while unfilled rectangles, ellipses and polygons hit only in a band around their
 * outline. Rotated rectangles, ellipses and polygons are tested by rotating the point about the
 * bounds center rather than the shape, while lines and ink are tested on their stored points
 * through segment distances. Polygons without stored vertices are rebuilt with ShapeGeometry's
 * point generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Avalonia;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Utilities;
using Avalonia.Media;
using Avalonia.Controls.Pdf.Core;

internal static class AnnotationHitTester
{
    /// <summary>
    /// Any annotation type outside the listed codes returns false, so it stays unclickable until a
    /// case is added here.
    /// </summary>
    public static bool HitTest(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        return annotation.AnnotationType switch
        {
            OperationCode.Code5 => HitTestRectangle(annotation, x, y, tolerance),
            OperationCode.Code6 => HitTestEllipse(annotation, x, y, tolerance),
            OperationCode.Code7 => HitTestPolygon(annotation, x, y, tolerance),
            OperationCode.Code4 => HitTestLine(annotation, x, y, tolerance),
            OperationCode.Code15 => HitTestInk(annotation, x, y, tolerance),
            OperationCode.Code3 => HitTestBounds(annotation, x, y, tolerance),
            OperationCode.Code13 => HitTestBlock(annotation, x, y, tolerance),
            _ => false
        };
    }

    /// <summary>
    /// A null InteriorColor also counts as unfilled, which switches the shape tests to outline-only
    /// mode.
    /// </summary>
    static bool HasFill(AnnotationInfo annotation)
    {
        // A fill counts when its color has non-zero alpha.
        return (annotation.InteriorColor.HasValue && annotation.InteriorColor.Value.A > 0);
    }
    /// <summary>
    /// Math.Abs keeps half-sizes positive even for flipped bounds; Left 80 and Right 20 give center
    /// 50 and half-width 30.
    /// </summary>
    static (double Cx, double Cy, double Hw, double Hh) GetCenterAndHalfSize(FloatRect rect)
    {
        var cx = (rect.Left + rect.Right) / 2.0;
        var cy = (rect.Top + rect.Bottom) / 2.0;
        var hw = Math.Abs(rect.Right - rect.Left) / 2.0;
        var hh = Math.Abs(rect.Bottom - rect.Top) / 2.0;
        return (cx, cy, hw, hh);
    }
    /// <summary>
    /// Applies the standard 2D rotation by angle radians about the center; (cx+10, cy) at π/2
    /// becomes (cx, cy+10).
    /// </summary>
    internal static (double X, double Y) RotatePoint(double x, double y, double centerX, double centerY, double angle)
    {
        // Angles under 0.001 rad skip the trigonometry and return the point unchanged.
        if (Math.Abs(angle) < 0.001)
        {
            return (x, y);
        }
        var dx = x - centerX;
        var dy = y - centerY;
        var cos = Math.Cos(angle);
        var sin = Math.Sin(angle);
        return (centerX + (dx * cos - dy * sin), centerY + (dx * sin + dy * cos));
    }
    /// <summary>
    /// Axis-aligned box test grown by tolerance on every side; Min/Max lets flipped bounds work,
    /// and rotation is ignored.
    /// </summary>
    static bool HitTestBounds(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var bounds = annotation.Bounds;
        var left = Math.Min(bounds.Left, bounds.Right);
        var right = Math.Max(bounds.Left, bounds.Right);
        var top = Math.Min(bounds.Top, bounds.Bottom);
        var bottom = Math.Max(bounds.Top, bounds.Bottom);
        return x >= left - tolerance && x <= right + tolerance && y >= top - tolerance && y <= bottom + tolerance;
    }
    /// <summary>
    /// Same expanded-box test as HitTestBounds, also ignoring rotation.
    /// </summary>
    static bool HitTestBlock(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var bounds = annotation.Bounds;
        var left = Math.Min(bounds.Left, bounds.Right);
        var right = Math.Max(bounds.Left, bounds.Right);
        var top = Math.Min(bounds.Top, bounds.Bottom);
        var bottom = Math.Max(bounds.Top, bounds.Bottom);
        return x >= left - tolerance && x <= right + tolerance && y >= top - tolerance && y <= bottom + tolerance;
    }
    /// <summary>
    /// The point, not the rectangle, is rotated about the bounds center, so the box checks below
    /// can stay axis-aligned.
    /// </summary>
    static bool HitTestRectangle(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var bounds = annotation.Bounds;
        var (cx, cy, hw, hh) = GetCenterAndHalfSize(bounds);
        var (localX, localY) = RotatePoint(x, y, cx, cy, annotation.Rotation);
        var left = Math.Min(bounds.Left, bounds.Right);
        var right = Math.Max(bounds.Left, bounds.Right);
        var top = Math.Min(bounds.Top, bounds.Bottom);
        var bottom = Math.Max(bounds.Top, bounds.Bottom);
        if (HasFill(annotation))
        {
            return localX >= left - tolerance && localX <= right + tolerance && localY >= top - tolerance && localY <= bottom + tolerance;
        }
        // Unfilled shapes hit only in a 2×tolerance band straddling the border: with bounds 0..100
        // and tolerance 3, x=1 hits (inside the outer box, outside the inner 3..97), but the
        // center (50,50) misses.
        var outer = localX >= left - tolerance && localX <= right + tolerance && localY >= top - tolerance && localY <= bottom + tolerance;
        var inner = localX > left + tolerance && localX < right - tolerance && localY > top + tolerance && localY < bottom - tolerance;
        return outer && !inner;
    }

    static bool HitTestEllipse(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var bounds = annotation.Bounds;
        var (cx, cy, hw, hh) = GetCenterAndHalfSize(bounds);
        var (localX, localY) = RotatePoint(x, y, cx, cy, annotation.Rotation);
        // Near-zero width or height never hits, which also keeps the divisions below finite.
        if (hw < 0.001 || hh < 0.001)
        {
            return false;
        }
        // Dividing by the half-axes maps the ellipse onto the unit circle, so ellipseDist is
        // exactly 1 on the outline.
        var nx = (localX - cx) / hw;
        var ny = (localY - cy) / hh;
        var ellipseDist = nx * nx + ny * ny;
        // Tolerance is scaled by the smaller half-axis: hw 50, hh 20 and tolerance 4 give sc 0.2,
        // so the hit band is 0.64 ≤ ellipseDist ≤ 1.44, and local point (cx+55, cy) gives 1.21 and
        // hits.
        var sc = tolerance / Math.Min(hw, hh);
        var outerBound = 1.0 + sc;
        if (HasFill(annotation))
        {
            return ellipseDist <= (outerBound * outerBound);
        }
        // Clamped at 0 so a tolerance larger than the half-axis turns the whole interior into a
        // hit.
        var innerBound = Math.Max(0, 1.0 - sc);
        return ellipseDist <= (outerBound * outerBound) && ellipseDist >= (innerBound * innerBound);
    }

    static bool HitTestPolygon(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var bounds = annotation.Bounds;
        var (cx, cy, hw, hh) = GetCenterAndHalfSize(bounds);
        var (localX, localY) = RotatePoint(x, y, cx, cy, annotation.Rotation);
        var vertices = annotation.Vertices;
        Point[] points;
        // Three or more stored vertices are used as given, reading Width as X and Height as Y,
        // without the reflection applied below.
        if (vertices != null && vertices.Count >= 3)
        {
            points = new Point[vertices.Count];
            for (var index = 0; index < vertices.Count; index++)
            {
                points[index] = new Point(vertices[index].Width, vertices[index].Height);
            }
        }
        else
        {
            // Without usable vertices the outline is regenerated from Sides (default 4) and IsStar
            // inside the normalized bounds.
            var sides = annotation.Sides ?? 4;
            var rect = new Rect(Math.Min(bounds.Left, bounds.Right), Math.Min(bounds.Top, bounds.Bottom), Math.Abs(bounds.Right - bounds.Left), Math.Abs(bounds.Bottom - bounds.Top));
            if (annotation.IsStar)
            {
                points = ShapeGeometry.GetStarPoints(rect, sides, annotation.InnerRatio);
            }
            else
            {
                points = ShapeGeometry.GetPolygonPoints(rect, sides);
            }
            // Generated points start at top-center (smallest Y); reflecting about the rect's
            // center Y flips them vertically, so the first vertex ends at the largest Y.
            var centerY = rect.Center.Y;
            for (var index = 0; index < points.Length; index++)
            {
                points[index] = new Point(points[index].X, 2 * centerY - points[index].Y);
            }
        }
        // The interior only counts when filled; otherwise, or on an interior miss, the
        // edge-distance test decides.
        if (HasFill(annotation) && IsPointInPolygon(localX, localY, points))
        {
            return true;
        }
        return IsNearPolygonEdge(localX, localY, points, tolerance);
    }

    /// <summary>
    /// Stored ink strokes take priority over LineStart/LineEnd, and neither branch rotates the
    /// point.
    /// </summary>
    static bool HitTestLine(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var paths = annotation.InkStrokes;
        if (paths != null && paths.Count > 0)
        {
            return IsNearAnyPath(x, y, annotation.InkStrokes, tolerance);
        }
        if (annotation.LineStart.HasValue && annotation.LineEnd.HasValue)
        {
            var start = annotation.LineStart.Value;
            var end = annotation.LineEnd.Value;
            // Hits when the distance to the nearest point of the segment, an end included, is
            // within tolerance.
            return DistanceToSegment(x, y, start.Width, start.Height, end.Width, end.Height) <= tolerance;
        }
        return false;
    }

    /// <summary>
    /// Only stroke segments count, so an annotation with no strokes never hits.
    /// </summary>
    static bool HitTestInk(AnnotationInfo annotation, double x, double y, double tolerance)
    {
        var paths = annotation.InkStrokes;
        if (paths != null && paths.Count > 0)
        {
            return IsNearAnyPath(x, y, annotation.InkStrokes, tolerance);
        }
        return false;
    }

    /// <summary>
    /// Even-odd ray casting: each edge crossing the horizontal line through y to the right of x
    /// toggles inside; an empty array returns false.
    /// </summary>
    static bool IsPointInPolygon(double x, double y, Point[] polygon)
    {
        var inside = false;
        var count = polygon.Length;
        // previous starts at the last vertex so the closing edge is tested first.
        int current = 0, previous = count - 1;
        while (current < count)
        {
            var currentY = polygon[current].Y;
            var previousY = polygon[previous].Y;
            // Only edges straddling y count, which also guarantees previousY differs from
            // currentY, so the division below never divides by zero.
            if ((currentY > y) != (previousY > y))
            {
                var currentX = polygon[current].X;
                var previousX = polygon[previous].X;
                // Computes the X where the edge meets the horizontal line; a crossing right of the
                // point flips the state.
                if (x < (previousX - currentX) * (y - currentY) / (previousY - currentY) + currentX)
                {
                    inside = !inside;
                }
            }
            previous = current++;
        }
        return inside;
    }

    static bool IsNearPolygonEdge(double x, double y, Point[] polygon, double tolerance)
    {
        var count = polygon.Length;
        for (var index = 0; index < count; index++)
        {
            // The modulo wraps the last vertex to the first, closing the polygon.
            var next = (index + 1) % count;
            if (DistanceToSegment(x, y, polygon[index].X, polygon[index].Y, polygon[next].X, polygon[next].Y) <= tolerance)
            {
                return true;
            }
        }
        return false;
    }

    static bool IsNearAnyPath(double x, double y, IReadOnlyList<IReadOnlyList<FloatExtent>> paths, double tolerance)
    {
        foreach (var path in paths)
        {
            // Only consecutive pairs form segments, so a single-point path never hits.
            for (var index = 0; index < path.Count - 1; index++)
            {
                if (DistanceToSegment(x, y, path[index].Width, path[index].Height, path[index + 1].Width, path[index + 1].Height) <= tolerance)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Projects the point onto the segment and measures the distance to the nearest point on it.
    /// </summary>
    static double DistanceToSegment(double x, double y, double startX, double startY, double endX, double endY)
    {
        var dx = endX - startX;
        var dy = endY - startY;
        var lengthSquared = dx * dx + dy * dy;
        // Near-zero-length segments are treated as a single point instead of dividing by a tiny
        // length.
        if (lengthSquared < 0.001)
        {
            return Math.Sqrt((x - startX) * (x - startX) + (y - startY) * (y - startY));
        }
        // Clamping t to [0,1] makes points beyond an end measure to that end: segment (0,0)-(10,0)
        // and point (15,3) give t 1.5 → 1, nearest (10,0), distance √34 ≈ 5.83.
        var t = Math.Clamp(((x - startX) * dx + (y - startY) * dy) / lengthSquared, 0, 1);
        var px = startX + t * dx;
        var py = startY + t * dy;
        return Math.Sqrt((x - px) * (x - px) + (y - py) * (y - py));
    }
}
