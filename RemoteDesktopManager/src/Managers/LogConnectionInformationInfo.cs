using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionInformationInfo : LogConnectionInfo
    {
        public LogConnectionInformationInfo(Connection connection, string dataSourceId, string repositoryId, string message) : base(connection, dataSourceId, repositoryId)
        {
            Message = message;
        }
    }
}
