/*
 * Mutable value pair of two integers, X and Y, with no behavior.
 */
namespace Daldevel.Protocols;

public struct CellCoord
{
    public int X;
    public int Y;
}
