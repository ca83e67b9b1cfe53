/*
 * Mutable triple of Line, Start and End integers with no logic.
 */
namespace Daldevel.Protocols;

public struct SearchInfo
{
    public int Line;
    public int Start;
    public int End;
}
