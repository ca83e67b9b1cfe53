/*
 * Builds a drawable, hit-testable map region from polygons of projected points. The constructor
 * keeps only polygons that have at least one ring of three or more points and flattens their rings
 * into Paths. It then derives, in order, the bounds, a fill geometry, a vertex-average centroid
 * and a label point; the label search reads Bounds and calls Contains, so it must run last. In
 * each polygon, ring 0 is the outer boundary and later rings are holes. Contains and the label
 * search share a crossing-count ring test that treats edge points as inside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using SkiaSharp;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a GeoJSON feature with geographic paths and metadata.
/// </summary>
public class GeoJsonFeature
{
    /// <summary>
    /// Kept polygons; Contains, CreateGeometry and the label search read ring 0 of each as the
    /// outer boundary and any later rings as holes.
    /// </summary>
    private readonly List<FeaturePolygon> _polygonParts;
    private readonly Point _mapLabelPoint;

    public string Id { get; }
    /// <summary>
    /// Every ring of every kept polygon, holes included and in input order, so bounds and centroid
    /// also count hole vertices.
    /// </summary>
    public List<List<Point>> Paths { get; }
    public Rect Bounds { get; }
    public Geometry Geometry { get; }
    public Point Centroid { get; }
    internal Point InteriorPoint => _mapLabelPoint;
    public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

    /// <summary>
    /// Each path becomes its own one-ring polygon, so no path here is ever treated as a hole of
    /// another.
    /// </summary>
    public GeoJsonFeature(string id, List<List<Point>> paths, Dictionary<string, object>? properties = null)
        :this(id, new List<List<List<Point>>>(paths.Select(path => new List<List<Point>> {path})), properties)
    {
    }

    public GeoJsonFeature(string id, List<List<List<Point>>> polygons, Dictionary<string, object>? properties = null)
    {
        Id = id;
        // A polygon survives if any one of its rings has three or more points; shorter rings stay
        // inside it, ContainsRing and CreateGeometry skip them, and a short ring 0 gives zero
        // area.
        _polygonParts = polygons
            .Where(polygon => polygon.Any(ring => ring.Count >= 3))
            .Select(polygon => new FeaturePolygon(polygon))
            .ToList();
        Paths = _polygonParts.SelectMany(polygon => polygon.Rings).ToList();
        // A supplied dictionary replaces the default empty one as the same instance, not a copy.
        if (properties != null) Properties = properties;
        Bounds = CalculateBounds();
        Geometry = CreateGeometry();
        Centroid = CalculateCentroid();
        _mapLabelPoint = ResolveMapLabelPoint();
    }

    public bool Contains(Point point)
    {
        // Cheap rejection against the whole feature's bounds before any per-ring work.
        if (!Bounds.Contains(point))
            return false;

        foreach (var polygon in _polygonParts)
        {
            if (!polygon.Bounds2.Contains(point) || polygon.Rings.Count == 0 || !ContainsRing(point, polygon.Rings[0]))
                continue;

            // ContainsRing returns true for points on an edge, so a point lying on a hole's
            // boundary counts as inside the hole and therefore outside this polygon.
            var insideHole = false;
            for (var i = 1; i < polygon.Rings.Count; i++)
            {
                if (!ContainsRing(point, polygon.Rings[i]))
                    continue;

                insideHole = true;
                break;
            }

            // A point is inside when it lies within some polygon's outer ring and outside all of
            // that polygon's holes; if it falls in a hole, the loop still tries the remaining
            // polygons.
            if (!insideHole)
                return true;
        }

        return false;
    }

    private Rect CalculateBounds()
    {
        if (Paths.Count == 0) return new Rect();

        return CalculateBounds(Paths);
    }

    private static Rect CalculateBounds(IEnumerable<List<Point>> paths)
    {
        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        var hasPoints = false;

        foreach (var path in paths)
        {
            foreach (var point in path)
            {
                if (point.X < minX) minX = point.X;
                if (point.X > maxX) maxX = point.X;
                if (point.Y < minY) minY = point.Y;
                if (point.Y > maxY) maxY = point.Y;
                hasPoints = true;
            }
        }

        // With no points the result is an empty Rect at the origin, not the MaxValue/MinValue
        // extremes.
        return hasPoints ? new Rect(minX, minY, maxX - minX, maxY - minY) : new Rect();
    }

    private Geometry CreateGeometry()
    {
        var geometry = new StreamGeometry();
        using var ctx = geometry.Open();
        // Non-zero filling with outer rings wound one way and holes the other makes holes draw as
        // gaps whatever their input winding, while separate polygons overlap as a union.
        ctx.SetFillRule(FillRule.NonZero);
        foreach (var polygon in _polygonParts)
        for (var r = 0; r < polygon.Rings.Count; r++)
        {
            var path = polygon.Rings[r];
            if (path.Count < 3) continue;
            // Outer rings are reversed when their signed area is negative and holes when it is
            // positive, so outer rings end up positive and holes negative; for example, an outer
            // ring of area -4 is reversed and a hole of area 2 is reversed too.
            var reverse = (CalculateSignedArea(path) < 0) == (r == 0);
            // A reversed ring starts at its last point and walks back to index 0.
            ctx.BeginFigure(reverse ? path[^1] : path[0], true);
            for (var i = 1; i < path.Count; i++)
                ctx.LineTo(reverse ? path[path.Count - 1 - i] : path[i], true);
            ctx.EndFigure(true);
        }

        return geometry;
    }

    private Point CalculateCentroid()
    {
        // A plain average of vertices, not area-weighted: the square (0,0),(2,0),(2,2),(0,2) gives
        // (1,1), and a repeated closing point is counted twice.
        if (Paths.Count == 0) return new Point();

        double sumX = 0, sumY = 0;
        var count = 0;

        foreach (var path in Paths)
        {
            foreach (var point in path)
            {
                sumX += point.X;
                sumY += point.Y;
                count++;
            }
        }

        return count > 0 ? new Point(sumX / count, sumY / count) : new Point();
    }

    private Point ResolveMapLabelPoint()
    {
        // Tries, in order: the area centroid of the largest polygon's outer ring if it is inside
        // that polygon, then a scanline midpoint, then the bounds center, then the first vertex
        // that Contains accepts, and finally the bounds center unconditionally.
        var polygon = GetLargestPolygon();
        if (polygon != null)
        {
            if (TryCalculatePolygonCentroid(polygon.Rings[0], out var centroid) && ContainsPolygon(centroid, polygon))
                return centroid;

            if (TryCalculateScanlineCenter(polygon, out var scanlineCenter))
                return scanlineCenter;
        }

        if (Bounds.Width > 0 || Bounds.Height > 0)
        {
            var boundsCenter = new Point(Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height / 2);
            if (Contains(boundsCenter))
                return boundsCenter;
        }

        foreach (var point in Paths.SelectMany(path => path))
        {
            if (Contains(point))
                return point;
        }

        // Last resort, which may lie outside the shape or be the origin when the bounds are empty.
        return Bounds.Width > 0 || Bounds.Height > 0
            ? new Point(Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height / 2)
            : new Point();
    }

    private FeaturePolygon? GetLargestPolygon()
    {
        FeaturePolygon? best = null;
        var bestArea = 0.0;
        foreach (var polygon in _polygonParts)
        {
            if (polygon.Rings.Count == 0)
                continue;

            // Ranked by outer-ring area only. Ties keep the earlier polygon, and since bestArea
            // starts at 0, zero-area polygons are never chosen.
            var area = Math.Abs(CalculateSignedArea(polygon.Rings[0]));
            if (area <= bestArea)
                continue;

            bestArea = area;
            best = polygon;
        }

        return best;
    }

    private static double CalculateSignedArea(List<Point> ring)
    {
        if (ring.Count < 3)
            return 0;

        var area = 0.0;
        for (var i = 0; i < ring.Count; i++)
        {
            var current = ring[i];
            var next = ring[(i + 1) % ring.Count];
            // Shoelace sum: for the square (0,0),(2,0),(2,2),(0,2) the terms are 0, 4, 4, 0,
            // giving 8/2 = 4.
            area += current.X * next.Y - next.X * current.Y;
        }

        return area / 2.0;
    }

    private static bool TryCalculatePolygonCentroid(List<Point> ring, out Point point)
    {
        point = default;
        if (ring.Count < 3)
            return false;

        var area2 = 0.0;
        var x = 0.0;
        var y = 0.0;
        for (var i = 0; i < ring.Count; i++)
        {
            var current = ring[i];
            var next = ring[(i + 1) % ring.Count];
            var cross = current.X * next.Y - next.X * current.Y;
            area2 += cross;
            // Area-weighted centroid terms. For the same square, area2 = 8 and the x and y sums
            // are each 24, so the point is 24/(3*8) = (1,1).
            x += (current.X + next.X) * cross;
            y += (current.Y + next.Y) * cross;
        }

        // Near-zero area means a degenerate ring whose centroid formula would divide by about
        // zero.
        if (Math.Abs(area2) < 1e-12)
            return false;

        point = new Point(x / (3 * area2), y / (3 * area2));
        return double.IsFinite(point.X) && double.IsFinite(point.Y);
    }

    private static bool TryCalculateScanlineCenter(FeaturePolygon polygon, out Point point)
    {
        point = default;
        if (polygon.Rings.Count == 0 || polygon.Bounds2.Width <= 0 || polygon.Bounds2.Height <= 0)
            return false;

        var best = default(Point);
        var bestWidth = 0.0;
        const int sampleCount = 7;
        for (var i = 0; i < sampleCount; i++)
        {
            // Seven horizontal lines at 1/8 through 7/8 of the height, which avoids the top and
            // bottom edges.
            var t = (i + 1.0) / (sampleCount + 1.0);
            var y = polygon.Bounds2.Y + polygon.Bounds2.Height * t;
            // Only the outer ring is cut; holes are excluded later by the ContainsPolygon check on
            // each span midpoint.
            var intersections = EdgeIntersections(polygon.Rings[0], y);
            if (intersections.Count < 2)
                continue;

            intersections.Sort();
            // After sorting, consecutive pairs of crossings bound spans that lie inside the ring.
            for (var edge = 0; edge + 1 < intersections.Count; edge += 2)
            {
                var left = intersections[edge];
                var right = intersections[edge + 1];
                var width = right - left;
                // Keeps the widest span whose midpoint is inside the polygon, so the label sits
                // where it has the most horizontal room.
                if (width <= bestWidth)
                    continue;

                var candidate = new Point((left + right) / 2, y);
                if (ContainsPolygon(candidate, polygon))
                {
                    bestWidth = width;
                    best = candidate;
                }
            }
        }

        if (bestWidth <= 0)
            return false;

        point = best;
        return true;
    }

    private static List<double> EdgeIntersections(List<Point> ring, double y)
    {
        var values = new List<double>();
        if (ring.Count < 3)
            return values;

        var previous = ring[^1];
        foreach (var current in ring)
        {
            // Half-open comparison: a vertex exactly on y counts for only one of its two edges,
            // and horizontal edges never match, so the denominator below is never zero.
            var crosses = (current.Y > y) != (previous.Y > y);
            if (crosses)
            {
                var denominator = previous.Y - current.Y;
                var x = previous.X + (y - previous.Y) * (current.X - previous.X) / denominator;
                if (double.IsFinite(x))
                    values.Add(x);
            }

            previous = current;
        }

        return values;
    }

    private static bool ContainsPolygon(Point point, FeaturePolygon polygon)
    {
        // Inside the polygon's bounds and outer ring, and not inside any of its holes.
        return polygon.Bounds2.Contains(point) && polygon.Rings.Count > 0 && ContainsRing(point, polygon.Rings[0])
            ? !polygon.Rings.Skip(1).Any(ring => ContainsRing(point, ring))
            : false;
    }

    private static bool ContainsRing(Point point, List<Point> ring)
    {
        if (ring.Count < 3)
            return false;

        var inside = false;
        var previous = ring.Count - 1;
        for (var currentIndex = 0; currentIndex < ring.Count; currentIndex++)
        {
            var current = ring[currentIndex];
            var last = ring[previous];
            // Points on an edge count as inside and return immediately.
            if (IsPointOnSegment(point, last, current))
                return true;

            // Toggles once for each edge the horizontal ray from the point toward +x crosses; an
            // odd count means inside.
            if (current.Y > point.Y != last.Y > point.Y)
            {
                var edgeX = (last.X - current.X) * (point.Y - current.Y) / (last.Y - current.Y) + current.X;
                if (point.X < edgeX)
                    inside = !inside;
            }

            previous = currentIndex;
        }

        return inside;
    }

    private sealed class FeaturePolygon
    {
        public FeaturePolygon(List<List<Point>> rings)
        {
            Rings = rings;
            Bounds2 = CalculateBounds(rings);
        }

        public List<List<Point>> Rings { get; }
        /// <summary>
        /// Bounds of all this polygon's rings, used as a cheap pre-check before the ring tests.
        /// </summary>
        public Rect Bounds2 { get; }
    }

    private static bool IsPointOnSegment(Point point, Point a, Point b)
    {
        double dx = b.X - a.X, dy = b.Y - a.Y;
        double lengthSquared = dx * dx + dy * dy;

        // A near-zero-length segment is treated as a single point, compared by squared distance.
        if (lengthSquared <= 9.999999999999998e-15)
        {
            double px = point.X - a.X, py = point.Y - a.Y;
            return px * px + py * py <= 9.999999999999998e-15;
        }

        const double epsilon = 1e-7;
        // Collinearity test on the cross product, using an absolute tolerance that is not scaled
        // by segment length.
        if (Math.Abs((point.Y - a.Y) * dx - (point.X - a.X) * dy) > epsilon)
            return false;

        // The projection must fall between the two endpoints, within the tolerance.
        var dot = (point.X - a.X) * dx + (point.Y - a.Y) * dy;
        return dot >= -epsilon && dot <= lengthSquared + epsilon;
    }
}
