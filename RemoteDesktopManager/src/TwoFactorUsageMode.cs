namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorUsageMode
    {
        DataSource,
        DataSourceMode,
        DuoMobileApp,
        DuoSecurity,
        ServerMode,
        Wak,
        WithSSOIfAvailable,
    }
}
