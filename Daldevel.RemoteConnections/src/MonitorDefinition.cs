/*
 * Holds one monitor's position, size, primary flag and an OrigScreen value.
 */
namespace Daldevel.RemoteConnections;

public struct MonitorDefinition {
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public bool IsPrimary;
    public uint OrigScreen;
}
