namespace Daldevel.RemoteDesktopManager
{
    public enum CyberArkDashboardAuthenticationMode
    {
        Aam,
        AAM,
        AAMConnector,
        AAMUserVault,
        Custom,
        Invalid,
        Linked,
        MyAccountSettings,
        NoCredentials,
        PSM,
        UsernameAndPassword,
    }
}
