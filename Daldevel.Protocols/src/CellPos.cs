/*
 * Mutable value pair of an X integer and a Line integer, carrying no logic.
 */
namespace Daldevel.Protocols;

public struct CellPos
{
    public int X;
    public int Line;
}
