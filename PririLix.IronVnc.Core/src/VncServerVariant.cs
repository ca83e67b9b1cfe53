namespace PririLix.IronVnc.Core;

/// <summary>
/// Server-variant override.
/// </summary>
public enum VncServerVariant
{
    /// <summary>
    /// Auto is 0, the default, meaning no override is applied.
    /// </summary>
    Auto,
    Vmrc,
    Qemu,
}
