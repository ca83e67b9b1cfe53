namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which Bitwarden items a synchronizer imports.
    /// </summary>
    public enum BitwardenSyncType
    {
        All,
        SSHOnly,
        AccountsOnly,
    }
}
