using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionCheckedOutInfo : LogConnectionInfo
    {
        public LogConnectionCheckedOutInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_Checkout;
        }
    }
}
