using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionDaldevelSendLinkCreatedInfo : LogConnectionDaldevelSendBase
    {
        public LogConnectionDaldevelSendLinkCreatedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_DaldevelSendLinkCreated;
        }
    }
}
