namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The WMI video architecture code of an inventoried video adapter, shown as a label for the raw number.
    /// </summary>
    public enum InventoryVideoArchitecture
    {
        Other = 1,
        Unknown = 2,
        CGA = 3,
        EGA = 4,
        VGA = 5,
        SVGA = 6,
        MDA = 7,
        HGC = 8,
        MCGA = 9,
        IBM8514A = 10,
        XGA = 11,
        LinearFrameBuffer = 12,
        PC98 = 160
    }
}
