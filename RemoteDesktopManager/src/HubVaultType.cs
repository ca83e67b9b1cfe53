namespace Daldevel.RemoteDesktopManager
{
    public enum HubVaultType
    {
        Pam,
        Personal,
        SharedCloud,
        SharedPending,
        SharedTenant,
    }
}
