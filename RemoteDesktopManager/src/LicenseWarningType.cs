namespace Daldevel.RemoteDesktopManager
{
    public enum LicenseWarningType
    {
        DataSourceLicenseExpired,
        DataSourceLicenseExpiring,
        DataSourceSecurityGuardLicenseExpired,
        DataSourceSecurityGuardLicenseExpiringSoon,
        Expired,
        ExpiringSoon,
        LicenseExpired,
        LicenseExpiring,
        LicenseExpiringSoon,
        RegistrationExpired,
        RegistrationExpiring,
        UserLimitNearlyReached,
    }
}
