using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionDocumentationExportedInfo : LogConnectionInfo
    {
        public LogConnectionDocumentationExportedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_ExportedDocumentation;
        }
    }
}
