/*
 * Log entry for viewing a connection's properties; although it derives from the edited-connection
 * entry, its constructor replaces the message with the viewed text.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionPropertiesViewedInfo : LogConnectionEditedInfo
    {
        public LogConnectionPropertiesViewedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = LogAuditInfo.FormatMessage(Properties.BusinessResources.ConnectionLogMessage_ConnectionViewed, connection);
        }
    }
}
