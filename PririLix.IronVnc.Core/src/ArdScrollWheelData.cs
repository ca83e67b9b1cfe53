/*
 * Immutable scroll-wheel event values: short per-axis deltas, int point deltas, and phase, count
 * and flag words, each set once by the constructor and never changed afterwards.
 */
namespace PririLix.IronVnc.Core;

internal readonly struct ArdScrollWheelData
{
    public readonly short DeltaX;
    public readonly short DeltaY;
    public readonly int PointDeltaX;
    public readonly int PointDeltaY;
    public readonly uint ScrollPhase;
    public readonly uint MomentumPhase;
    public readonly uint ScrollCount;
    public readonly uint Flags;

    /// <summary>
    /// Arguments map one-to-one, in order, onto the fields, with no range checks.
    /// </summary>
    public ArdScrollWheelData(short deltaX, short deltaY, int pointDeltaX, int pointDeltaY,
                             uint scrollPhase, uint momentumPhase, uint scrollCount, uint flags)
    {
        DeltaX = deltaX;
        DeltaY = deltaY;
        PointDeltaX = pointDeltaX;
        PointDeltaY = pointDeltaY;
        ScrollPhase = scrollPhase;
        MomentumPhase = momentumPhase;
        ScrollCount = scrollCount;
        Flags = flags;
    }
}
