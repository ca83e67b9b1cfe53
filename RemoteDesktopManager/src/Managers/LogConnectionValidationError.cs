/*
 * Log entry for a connection validation failure, whose message is the caller's error text stored
 * as given.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionValidationError : LogConnectionInfo
    {
        public LogConnectionValidationError(Connection connection, string dataSourceId, string repositoryId, string errorMessage) : base(connection, dataSourceId, repositoryId)
        {
            Message = errorMessage;
        }
    }
}
