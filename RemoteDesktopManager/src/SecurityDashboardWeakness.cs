namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityDashboardWeakness
    {
        AESForZipEncryption,
        AllowOffline,
        AllowPasswordVariable,
        ApplicationPasswordEncryption,
        CustomUserPasswordExpiration,
        ForceMfa,
        HttpsEnabled,
        IgnoreAppCertificateErrors,
        InsecureSshAlgorithms,
        InsecureSshKey,
        LegacySecurity,
        LogUserVaultActivities,
        MasterkeyConfigured,
        MinimalVersion,
        PasswordStrengthEngine,
        PasswordTemplate,
        RDPAuthenticationLevel,
        RestrictedVaultCreation,
        RiskyEvents,
        SecurityProvider,
        SqlEncryption,
        SqlTransparentEncryption,
    }
}
