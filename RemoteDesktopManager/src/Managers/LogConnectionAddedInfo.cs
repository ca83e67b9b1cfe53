using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionAddedInfo : LogConnectionInfo
    {
        public LogConnectionAddedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_AddConnection;
        }
    }
}
