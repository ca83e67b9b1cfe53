/*
 * States of an inventory log entry: New, Seen, Archived or Important.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryLogStatus
    {
        New = 0,
        Seen = 1,
        Archived = 2,
        Important = 3
    }
}
