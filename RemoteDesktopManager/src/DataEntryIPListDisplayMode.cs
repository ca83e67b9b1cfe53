namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an IP list entry shows its addresses: the host alone, or with all its columns.
    /// </summary>
    public enum DataEntryIPListDisplayMode
    {
        Simple,
        Advanced,
    }
}
