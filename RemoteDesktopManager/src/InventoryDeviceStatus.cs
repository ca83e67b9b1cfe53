/*
 * Inventory device status; Archived = 1 is the only member, so the default value 0 has no name.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryDeviceStatus
    {
        Archived = 1
    }
}
