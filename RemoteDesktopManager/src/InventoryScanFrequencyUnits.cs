/*
 * Units for inventory scan frequency, numbered implicitly from Minutes 0 to Years 5.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryScanFrequencyUnits
    {
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
        Years,
    }
}
