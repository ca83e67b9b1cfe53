/*
 * Builds a dashboard entry from a result the caller has already computed. True passes 70 and true,
 * false passes 0 and false, and 70 is always the second number.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessSecurityProvider : SecurityWeakness
    {
        public SecurityWeaknessSecurityProvider(bool securityProviderResult, DataSourceType datasourceType) : base(SecurityDashboardWeakness.SecurityProvider, securityProviderResult ? 70 : 0, 70, SeverityLevel.Moderate, securityProviderResult, Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_UsingASecurityProviderIsRecommended, "NIST SP 800-53r5 (SC-8)", SecurityReportCategory.ServerConfiguration)
        {

        }
    }
}
