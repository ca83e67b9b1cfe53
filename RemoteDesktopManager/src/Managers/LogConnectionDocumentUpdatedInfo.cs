using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionDocumentUpdatedInfo : LogConnectionEditedInfo
    {
        public LogConnectionDocumentUpdatedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_DocumentUpdated;
        }
    }
}
