/*
 * Log entry for opening a VPN; unlike the closed entry it sets only the message and leaves end
 * times untouched.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogVPNOpenedInfo : LogConnectionInfo
    {
        public LogVPNOpenedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_OpenVPN;
        }
    }
}
