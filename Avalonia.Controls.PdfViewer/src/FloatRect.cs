/*
 * Holds a rectangle as four edges, with Top expected to be the smaller vertical value, so Height
 * is Bottom minus Top. Normalize returns a copy with the edges swapped into that order when
 * needed.
 */
using System;

/// <summary>
/// Rectangle in PDF page coordinates.
/// </summary>
internal struct FloatRect
{
    public float Left;
    public float Bottom;
    public float Right;
    public float Top;

    public float Width => Right - Left;

    public float Height => Bottom - Top;

    public bool IsNormalized => Left <= Right && Top <= Bottom;

    public FloatRect Normalize()
    {
        if (!IsNormalized)
        {
            return new FloatRect
            {
                Left = Math.Min(Left, Right),
                Right = Math.Max(Left, Right),
                Top = Math.Min(Top, Bottom),
                Bottom = Math.Max(Top, Bottom)
            };
        }

        return this;
    }
}
