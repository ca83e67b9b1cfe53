/*
 * Describes one layout level as a vertical span with a list of seams and indexed child levels.
 */
using System;

internal sealed class LayoutOwner
{
    public LineSpacing[] Seams { get; init; } = Array.Empty<LineSpacing>();

    public (int Index, LayoutOwner Owner)[] Children { get; init; } = Array.Empty<(int, LayoutOwner)>();

    public double Top { get; init; }

    public double Bottom { get; init; }

    /// <summary>
    /// Scans in order and returns the first child with a matching index, or null.
    /// </summary>
    public LayoutOwner? FindChild(int index)
    {
        foreach (var (childIndex, child) in Children)
        {
            if (childIndex == index)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds up every seam with this index, so repeated entries accumulate; no match gives 0.
    /// </summary>
    public double SumAdvance(int index)
    {
        double total = 0d;
        foreach (LineSpacing seam in Seams)
        {
            if (seam.Index == index)
            {
                total += seam.Advance;
            }
        }

        return total;
    }
}
