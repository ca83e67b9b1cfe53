namespace PririLix.IronVnc.Core;

/// <summary>
/// Dell iDRAC power control operations.
/// </summary>
public enum IDracPowerOperation
{
    /// <summary>
    /// Members have implicit values 0 to 4 in declaration order, so reordering or inserting entries
    /// changes any stored or cast integer value.
    /// </summary>
    GracefulShutdown,
    PowerOff,
    WarmBoot,
    ColdBoot,
    PowerOn,
}
