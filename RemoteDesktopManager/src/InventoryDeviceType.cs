/*
 * Inventory device kinds, with Unknown at 0 and so the default.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryDeviceType
    {
        Unknown = 0,
        Computer = 1
    }
}
