namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Scores of the security dashboard checks that name theirs through this enum: NA gives no points,
    /// LegacySecurity is worth the same as the other low checks (SecurityWeakness's LOW score).
    /// </summary>
    public enum SecurityDashboardWeaknessScore
    {
        NA = 0,
        LegacySecurity = 20,
    }
}
