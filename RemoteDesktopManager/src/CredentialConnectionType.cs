namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialConnectionType
    {
        ActiveDirectory,
        IntegratedSecurity,
        Standard,
    }
}
