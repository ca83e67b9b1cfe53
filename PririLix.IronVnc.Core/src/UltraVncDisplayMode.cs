namespace PririLix.IronVnc.Core;

/// <summary>
/// UltraVNC server-side output display mode.
/// </summary>
public enum UltraVncDisplayMode
{
    /// <summary>
    /// Implicit values 0 to 3 follow declaration order; keep new entries at the end.
    /// </summary>
    PhysicalDisplay,
    VirtualDisplay,
    Extend,
    ExtendOnly,
}
