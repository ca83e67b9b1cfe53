/*
 * Log entry for removing a connection's user-specific settings: the base constructor stores the
 * connection and identifiers, then the message is set from a formatted resource.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionRemovedUserSpecificSettingsInfo : LogConnectionInfo
    {
        public LogConnectionRemovedUserSpecificSettingsInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = LogAuditInfo.FormatMessage(Properties.BusinessResources.ConnectionLogMessage_RemovedUserSpecificSettings, connection);
        }
    }
}
