namespace PririLix.IronVnc.Core;

/// <summary>
/// VNC color depth preset.
/// </summary>
public enum VncColorDepth
{
    /// <summary>
    /// Auto is 0, so it is the default value of an uninitialized field.
    /// </summary>
    Auto,
    TrueColor,
    HighColor,
}
