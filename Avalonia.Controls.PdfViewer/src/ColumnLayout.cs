/*
 * Splits the characters of a native text page into horizontal text lines, called bands, so callers
 * can map a character index or a vertical page position to a line. Build reads each character's
 * loose box and groups boxes whose vertical midpoints match a line's first character. It then
 * records each line's bounds and its character indices in left-to-right order. Bands are sorted by
 * upper bound, highest first, and both lookup methods return indices into that sorted order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// UpperBound is never below LowerBound, because Build fills them from the maximum and minimum of
/// normalized boxes.
/// </summary>
internal readonly struct ColumnBand
{
    public readonly double UpperBound;
    public readonly double LowerBound;
    public readonly double MinX;
    public readonly double MaxX;
    /// <summary>
    /// Character indices of the native text page, ordered by each character's left edge.
    /// </summary>
    public readonly int[] Indices;

    public ColumnBand(double upperBound, double lowerBound, double minX, double maxX, int[] indices)
    {
        UpperBound = upperBound;
        LowerBound = lowerBound;
        MinX = minX;
        MaxX = maxX;
        Indices = indices;
    }

    public double Span => UpperBound - LowerBound;
    public double Midpoint => (UpperBound + LowerBound) / 2.0;
}

internal sealed class ColumnLayout
{
    private readonly ColumnBand[] _bands;

    private ColumnLayout(ColumnBand[] bands) => _bands = bands;

    public ReadOnlySpan<ColumnBand> Bands => _bands;

    public static ColumnLayout Build(nint textPage)
    {
        int count = NativeApi.FPDFText_CountChars(textPage);
        if (count <= 0)
            return new ColumnLayout(Array.Empty<ColumnBand>());

        var boxes = new List<(int charIndex, double left, double bottom, double right, double top)>();
        for (int i = 0; i < count; i++)
        {
            // Generated characters and characters without a loose box are skipped, so
            // FindBandIndex returns -1 for them.
            if (NativeApi.FPDFText_IsGenerated(textPage, i) != 0)
                continue;
            if (!NativeApi.FPDFText_GetLooseCharBox(textPage, i, out var b))
                continue;

            // Top and bottom are normalized so the later height and midpoint math never sees a
            // negative height.
            double bottom = Math.Min(b.Top, b.Bottom);
            double top = Math.Max(b.Top, b.Bottom);
            boxes.Add((i, b.Left, bottom, b.Right, top));
        }

        if (boxes.Count == 0)
            return new ColumnLayout(Array.Empty<ColumnBand>());

        // Group chars into lines: chars whose vertical midpoints lie within 0.6 of the height of the line's first character
        var lines = new List<List<(int charIndex, double left, double bottom, double right, double top)>>();
        foreach (var box in boxes)
        {
            double boxMid = (box.top + box.bottom) / 2.0;
            bool placed = false;
            for (int li = 0; li < lines.Count; li++)
            {
                var line = lines[li];
                var first = line[0];
                double firstHeight = first.top - first.bottom;
                // A line whose first character has near-zero height never accepts more characters,
                // so later boxes go to another line or start their own.
                if (firstHeight <= 0.01) continue;

                double firstMid = (first.top + first.bottom) / 2.0;
                // Example: a first character from 100 to 110 has height 10 and midpoint 105, so
                // the limit is 6. A box with midpoint 110 joins (difference 5), but one with
                // midpoint 111 does not. A box joins the first matching line in creation order.
                if (Math.Abs(boxMid - firstMid) < firstHeight * 0.6)
                {
                    line.Add(box);
                    placed = true;
                    break;
                }
            }

            if (!placed)
            {
                lines.Add(new List<(int, double, double, double, double)> { box });
            }
        }

        // Build bands and sort
        var bands = new ColumnBand[lines.Count];
        for (int li = 0; li < lines.Count; li++)
        {
            var line = lines[li];
            // Sorting by left edge puts Indices in left-to-right order within the line.
            line.Sort((a, b) => a.left.CompareTo(b.left));

            double top = double.MinValue;
            double bottom = double.MaxValue;
            double left = double.MaxValue;
            double right = double.MinValue;
            var chars = new int[line.Count];
            for (int ci = 0; ci < line.Count; ci++)
            {
                var item = line[ci];
                chars[ci] = item.charIndex;
                if (item.top > top) top = item.top;
                if (item.bottom < bottom) bottom = item.bottom;
                if (item.left < left) left = item.left;
                if (item.right > right) right = item.right;
            }

            bands[li] = new ColumnBand(top, bottom, left, right, chars);
        }

        // Topmost band first
        Array.Sort(bands, (a, b) => b.UpperBound.CompareTo(a.UpperBound));
        return new ColumnLayout(bands);
    }

    /// <summary>
    /// Scans every band's indices and returns the band's position in the sorted array, or -1 when
    /// no band holds the character.
    /// </summary>
    public int FindBandIndex(int charIndex)
    {
        for (int li = 0; li < _bands.Length; li++)
        {
            var band = _bands[li];
            foreach (int ci in band.Indices)
            {
                if (ci == charIndex)
                    return li;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first band whose vertical range contains pageY. Otherwise it returns the band
    /// whose nearer edge is closest, and ties keep the earlier band. Example: bands 200–210 and
    /// 180–190 with pageY 195 are both 5 away, so index 0 wins.
    /// </summary>
    public int FindNearestBand(double pageY)
    {
        if (_bands.Length == 0) return -1;

        int best = 0;
        double bestDistance = double.MaxValue;
        for (int li = 0; li < _bands.Length; li++)
        {
            if (pageY <= _bands[li].UpperBound && pageY >= _bands[li].LowerBound)
                return li;

            double distance = Math.Min(Math.Abs(pageY - _bands[li].UpperBound), Math.Abs(pageY - _bands[li].LowerBound));
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = li;
            }
        }

        return best;
    }
}
