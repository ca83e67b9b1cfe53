/*
 * Log entry recording that a connection's credentials were sent to a plugin; the message is a
 * fixed resource string, not formatted with the connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogCredentialsSentToPluginInfo : LogConnectionInfo
    {
        public LogCredentialsSentToPluginInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.LogMessage_CredentialsSentToPlugin;
        }
    }
}
