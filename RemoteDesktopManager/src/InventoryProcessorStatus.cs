/*
 * Inventory processor status codes, numbered 0 to 7.
 */
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Excludes lists 3, 2 and 0, which are CPUDisabledByBIOSPOSTError,
    /// CPUDisabledByUserviaBIOSSetup and Unknown.
    /// </summary>
    [AngularModelGenerator(Excludes = new[] { 3, 2, 0 })]
    public enum InventoryProcessorStatus
    {
        Unknown = 0,
        CPUEnabled = 1,
        CPUDisabledByUserviaBIOSSetup = 2,
        CPUDisabledByBIOSPOSTError = 3,
        CPUIsIdle = 4,
        Reserved = 5,
        Reserved1 = 6,
        Other = 7
    }
}
