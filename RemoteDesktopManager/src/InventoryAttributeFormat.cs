/*
 * Attribute formats; DiskSpace and DateTime follow Date as 3 and 4.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryAttributeFormat
    {
        Default = 0,
        Size = 1,
        Date = 2,
        DiskSpace,
        DateTime,
    }
}
