namespace PririLix.IronVnc.Core;

/// <summary>
/// Mouse motion mode hint advertised by the VNC server.
/// </summary>
public enum VncPointerMotionMode
{
    /// <summary>
    /// Absolute is 0, so it is the default when no hint is set.
    /// </summary>
    Absolute,
    Relative,
}
