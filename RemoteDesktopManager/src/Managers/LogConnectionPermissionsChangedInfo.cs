/*
 * Log entry for a permissions change on a connection; it derives from the edited-connection entry
 * and replaces its message with the permission-changed text.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionPermissionsChangedInfo : LogConnectionEditedInfo
    {
        public LogConnectionPermissionsChangedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = LogAuditInfo.FormatMessage(Properties.BusinessResources.ConnectionLogMessage_PermissionChanged, connection);
        }
    }
}
