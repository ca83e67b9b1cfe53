namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryManagementType
    {
        Lansweeper,
    }
}
