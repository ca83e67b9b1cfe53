/*
 * Turns a caller-supplied SQL encryption flag into a high severity dashboard entry, passing 40 and
 * true when it is enabled and 0 and false when it is not.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessSqlEncryption : SecurityWeakness
    {
        public SecurityWeaknessSqlEncryption(bool sqlEncryptionEnabled) : base(SecurityDashboardWeakness.SqlEncryption, sqlEncryptionEnabled ? 40 : 0, 40, SeverityLevel.High, sqlEncryptionEnabled, Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_EnableSSLForSQLServerRecommendation, "NIST SP 800-53r5 (SC-8, SC-9)", SecurityReportCategory.ServerConfiguration)
        {

        }
    }
}
