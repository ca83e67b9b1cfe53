/*
 * Maps a caller-supplied transparent data encryption flag to a high severity dashboard entry in
 * the server configuration category. Enabled gives 40 and true, and disabled gives 0 and false.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessTransparentDataEncryptionEnabled : SecurityWeakness
    {
        public SecurityWeaknessTransparentDataEncryptionEnabled(bool sqlTransparentEncryptionEnabled) : base(SecurityDashboardWeakness.SqlTransparentEncryption, sqlTransparentEncryptionEnabled ? 40 : 0, 40, SeverityLevel.High, sqlTransparentEncryptionEnabled,  Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_EnableSQTDERecommendation, "NIST SP 800-53r5 (SC-8)", SecurityReportCategory.ServerConfiguration)
        {
        }
    }
}
