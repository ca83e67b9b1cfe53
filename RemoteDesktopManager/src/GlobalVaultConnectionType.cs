namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which entries of the global vault the tree lists: every entry, or the contacts, the script
    /// tools or the VPNs (the lists ConnectionEngine keeps with their groups).
    /// </summary>
    public enum GlobalVaultConnectionType
    {
        All,
        Contacts,
        ScriptTools,
        VPNs,
    }
}
