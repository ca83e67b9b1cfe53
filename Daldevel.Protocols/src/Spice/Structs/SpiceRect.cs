namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// A rectangle as the display channel sends it: top, left, bottom, right (right and bottom
/// excluded).
/// </summary>
internal struct SpiceRect
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public readonly int Width => right - left;

    public readonly int Height => bottom - top;
}
