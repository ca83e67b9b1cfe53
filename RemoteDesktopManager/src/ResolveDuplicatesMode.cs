namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an IP list filled from the vault resolves a host found in several entries: the user
    /// chooses, the first entry found is taken, or only hosts without a duplicate are added.
    /// </summary>
    public enum ResolveDuplicatesMode
    {
        Selection,
        UsingFirstInList,
        HostWithNoDuplicate,
    }
}
