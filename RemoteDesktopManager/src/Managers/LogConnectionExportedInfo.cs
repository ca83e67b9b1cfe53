using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionExportedInfo : LogConnectionInfo
    {
        public LogConnectionExportedInfo(Connection connection, string dataSourceId, string repositoryId, LogConnectionExportedFormat format) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_ExportedConnection + " (" + format + ")";
        }
    }
}
