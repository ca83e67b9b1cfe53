/*
 * Inventory log severities, numbered from Trace 0 to Error 5.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryLogLevels
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Alert = 3,
        Warning = 4,
        Error = 5
    }
}
