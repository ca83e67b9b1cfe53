using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionEditedInfo : LogConnectionInfo
    {
        public LogConnectionEditedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_EditConnection;
        }
    }
}
