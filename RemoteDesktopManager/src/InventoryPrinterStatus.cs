namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The WMI printer status code of an inventoried printer, shown as a label for the raw number.
    /// </summary>
    public enum InventoryPrinterStatus
    {
        Other = 1,
        Unknown = 2,
        Idle = 3,
        Printing = 4,
        Warmup = 5,
        StoppedPrinting = 6,
        Offline = 7
    }
}
