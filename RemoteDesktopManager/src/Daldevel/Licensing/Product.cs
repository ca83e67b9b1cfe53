namespace Daldevel.Licensing.Enums
{
    /// <summary>
    /// The products and modules a licence can cover.
    /// </summary>
    public enum Product
    {
        RemoteDesktopManager,
        Platinum,
        Integration,
        CentrifyCredentialResolver,
        CyberArk,
        CyberArkDashboard,
        CyberArkPSM,
        CyberArkVault,
        PasswordSafe,
    }
}
