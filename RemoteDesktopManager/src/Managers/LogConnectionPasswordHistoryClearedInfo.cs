/*
 * Builds the log entry recorded when a connection's password history is cleared, reusing the base
 * connection log setup.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionPasswordHistoryClearedInfo : LogConnectionInfo
    {
        public LogConnectionPasswordHistoryClearedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            // Assigned after the base constructor runs, so this text replaces any Message the base
            // set.
            Message = LogAuditInfo.FormatMessage(Properties.BusinessResources.ConnectionLogMessage_PasswordHistoryCleared, connection);
        }
    }
}
