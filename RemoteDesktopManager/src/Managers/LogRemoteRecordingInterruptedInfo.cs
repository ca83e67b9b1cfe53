/*
 * Log entry for an interrupted remote recording; after the base setup it sets the message from a
 * resource formatted with the connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogRemoteRecordingInterruptedInfo : LogConnectionInfo
    {
        public LogRemoteRecordingInterruptedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = LogAuditInfo.FormatMessage(Properties.BusinessResources.ConnectionLogMessage_RecordingInterrupted, connection);
        }
    }
}
