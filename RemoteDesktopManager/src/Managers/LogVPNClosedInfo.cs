/*
 * Log entry for closing a VPN; besides the message it stamps the end time, both local and UTC.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogVPNClosedInfo : LogConnectionInfo
    {
        public LogVPNClosedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_CloseVPN;
            // The two clocks are read separately, so they may differ by a tick.
            this.EndDateTime = System.DateTime.Now;
            this.EndDateTimeUtc = System.DateTime.UtcNow;
        }
    }
}
