namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a password server's credentials are looked up: its own service, or a vault of the
    /// local database.
    /// </summary>
    public enum CredentialVaultMode
    {
        Default,
        LocalDatabase,
    }
}
