/*
 * Mutable pair of W and H integers; Deconstruct lets callers write var (w, h) = count.
 */
namespace Daldevel.Protocols;

public struct CellCount
{
    public int W;
    public int H;

    public readonly void Deconstruct(out int w, out int h)
    {
        w = W;
        h = H;
    }
}
