namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a report descriptor.
    /// </summary>
    public enum ReportType
    {
        None,
        Connection,
        Export,
        ExpiredSoftware,
        ConnectionExpiredPassport,
        ConnectionWarrantyExpired,
        PasswordAnalyzer,
        EntrySecurityAnalyzer,
        UserActivity,
        SQLPermissions,
        AdministratorPermissions,
        SystemPermissions,
        VaultPermissions,
        ConnectionsPermissions,
        DaldevelGatewayPermissions,
        SecurityReport,
        SecurityDashboard,
        WebReport,
        SharedConnectionLog,
    }
}
