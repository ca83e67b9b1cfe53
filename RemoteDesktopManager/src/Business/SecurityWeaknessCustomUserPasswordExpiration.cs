/*
 * Builds a dashboard entry for custom user password expiration, with both the score and the pass
 * flag taken from one number. A value such as 30 passes 10 and true, while 0 or a negative value
 * passes 0 and false; the second number is always 10.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessCustomUserPasswordExpiration : SecurityWeakness
    {
        public SecurityWeaknessCustomUserPasswordExpiration(int passwordExpirationTime) : base(SecurityDashboardWeakness.CustomUserPasswordExpiration, passwordExpirationTime > 0 ? 10 : 0, 10, SeverityLevel.Low, (passwordExpirationTime > 0), Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_CustomUserPasswordExpiration, "PCI DSS 4.0 8.3.10", SecurityReportCategory.ServerConfiguration)
        {

        }
    }
}
