/*
 * Builds the security dashboard entry for the legacy security setting, with warning severity in
 * the general security category and a fixed message and reference string.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessLegacySecurity : SecurityWeakness
    {
        public SecurityWeaknessLegacySecurity(bool useLegacySecurity) : base(
                SecurityDashboardWeakness.LegacySecurity,
                !useLegacySecurity ? (int)SecurityDashboardWeaknessScore.LegacySecurity : (int)SecurityDashboardWeaknessScore.NA,
                (int)SecurityDashboardWeaknessScore.LegacySecurity,
                SeverityLevel.Warning,
                !useLegacySecurity,
                MsgResources.SecurityWeakness_UsingLegacySecurityIsNotRecommended,
                "NIST SP 800-53r5 (CM-6)",
                SecurityReportCategory.GeneralSecurity)
        {

        }
    }
}
