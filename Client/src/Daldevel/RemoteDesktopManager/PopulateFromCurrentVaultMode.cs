namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What filling an IP list from the current vault does with the list: add the hosts found to
    /// it as they are, or merge them with the hosts it already holds.
    /// </summary>
    public enum PopulateFromCurrentVaultMode
    {
        ListOfIpDefault,
        MergeWithCurrentList,
    }
}
