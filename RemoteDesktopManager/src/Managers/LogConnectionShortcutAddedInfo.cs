/*
 * Log entry for adding a shortcut; it inherits from the connection-added entry but sets the plain
 * resource text, unformatted, as its message.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionShortcutAddedInfo : LogConnectionAddedInfo
    {
        public LogConnectionShortcutAddedInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_ShortcutAdded;
        }
    }
}
