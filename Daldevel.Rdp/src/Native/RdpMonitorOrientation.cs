namespace Daldevel.Rdp.Native;

/// <summary>
/// A monitor's orientation, handed to the engine as its number.
/// </summary>
public enum RdpMonitorOrientation : uint
{
    Landscape = 0
}
