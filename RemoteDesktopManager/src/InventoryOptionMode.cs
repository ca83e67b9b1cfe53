/*
 * Option modes; an unset field reads as Default, value zero.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryOptionMode
    {
        Default = 0,
        Custom = 1,
        LastUsed = 2,
        CustomDefault,
    }
}
