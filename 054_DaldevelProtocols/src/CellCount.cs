namespace Daldevel.Protocols;

/// <summary>
/// Width and height in cell units.
/// </summary>
public struct CellCount
{
    public int W;
    public int H;
}
