/*
 * Log entry for deleting a shortcut; built on the connection-deleted entry, it swaps in the
 * shortcut-deleted resource text without formatting it with the connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionShortcutDeletedInfo : LogConnectionDeletedInfo
    {
        public LogConnectionShortcutDeletedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_ShortcutDeleted;
        }
    }
}
