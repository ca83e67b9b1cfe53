namespace PririLix.IronVnc.Core;

/// <summary>
/// Classification of a drive root advertised by the server through UVNC ListDrives.
/// </summary>
public enum VncDriveKind
{
    /// <summary>
    /// Implicit values follow declaration order, so Fixed is 0 and is the default.
    /// </summary>
    Fixed,
    Removable,
    CdRom,
    Remote,
}
