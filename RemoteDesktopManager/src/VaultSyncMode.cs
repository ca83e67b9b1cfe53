namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which vaults a "synchronize all vaults" refreshes; Default defers to the data source's DefaultVaultSyncMode.
    /// </summary>
    public enum VaultSyncMode
    {
        Default,
        UserVault,
        Partial,
        Connection,
        Last30Days,
        Manual,
        Never,
    }
}
