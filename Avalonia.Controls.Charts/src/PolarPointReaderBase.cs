using Avalonia;

/// <summary>
/// Reads the (angle, radius) points of a polar series' list source by index, without boxing.
/// </summary>
internal abstract class PolarPointReaderBase
{
    /// <summary>Whether the source is an indexed list and both paths could be read.</summary>
    public abstract bool IsValid { get; }

    public abstract int Count { get; }

    public abstract bool TryGetPoint(int index, out Point point);

    public int Length => Count;

    public bool TryGetPointAtIndex(int index, out Point point) => TryGetPoint(index, out point);
}
