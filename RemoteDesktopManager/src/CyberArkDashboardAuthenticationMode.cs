namespace Daldevel.RemoteDesktopManager
{
    public enum CyberArkDashboardAuthenticationMode
    {
        Aam,
        AAMConnector,
        AAMUserVault,
        Custom,
        Invalid,
        Linked,
        MyAccountSettings,
        NoCredentials,
        PSM,
        UsernameAndPassword,
        AAM = Aam,
    }
}
