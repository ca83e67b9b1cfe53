namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The overall band of the security dashboard's average score, from worst to best.</summary>
    public enum SecurityDashboardLevelResult
    {
        Insecure,
        Risky,
        ModeratelySecure,
        VerySecure,
        OptimallySecure,
    }
}
